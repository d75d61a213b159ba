/*
 * Shows the online games downloaded on this device, one info layout per game stacked down the
 * dialog. It adds a bottom button that opens the online games calendar, but only when the
 * tournament files and player info can be loaded. It sets a bottom text that depends on whether
 * any games exist and whether there is internet. Each game layout gets Close as its callback.
 * Playing a game runs the reliquat handler behind a progress dialog. Closing with the cross also
 * runs QuitAction.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using Microsoft.Extensions.DependencyInjection;
using System.Runtime.CompilerServices;
using TalreLia.tools.ToppingTournament;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

namespace TalreLia.dialogs;

public partial class OnlineGamesListDialog : BaseDialogWithTitle
{
    protected override void Init(BasePage basePage)
    {
        var locallyDownloadedGamesInfo =
            LocalGamesManager.GetAllLocallyDownloadedGamesInfo(basePage);

        // Game i is placed at a vertical offset of i times its layout's height and spans the
        // layout's maximum width; with 120 px layouts the third game sits at 240.
        for (int i = 0; i < locallyDownloadedGamesInfo.Count; i++)
        {
            var newLayout = new DownloadedGamesInfoLayout(basePage, locallyDownloadedGamesInfo[i], Close);

            GamesLayoutVar.Add(newLayout);
            GamesLayoutVar.SetLayoutBounds(newLayout,
                new Rect(0, newLayout.HeightInPx * i, GamesLayoutVar.MaximumWidthRequest, newLayout.HeightInPx));
        }

        // The page's dictation label is hidden while this dialog is open.
        basePage.DictationLabelVar.IsVisible = false;

        InitBottomButton();
        UpdateTextLabel();
    }

    /// <summary>
    /// Bottom button opens the calendar of Online Games.
    /// </summary>
    private void InitBottomButton()
    {
        try
        {
            // Each result below is checked only for null. A null result throws, which skips the
            // button and goes to the tournament handler. The values themselves are discarded.
            _ = GamesHelper.ItIsValidDayToPlayOnlineGamesAndNotInACompetition() ??
                throw new Exception("We can't check online games condition if tournament info file does not exist.");

            _ = StringTools.LoadStringFromFile(TournamentConstants.UnnecessaryLocalGameInfoFile(basePage.App.Folders())) ??
                throw new Exception("We can't find unnecessary local game info file.");

            // Player info is required, but the password may be null.
            TournamentPlayer player = GetPlayerInfoFromFilesOrHandleException() ??
                                      throw new Exception("We can't initialize button to open calendar without player info.");

            string? password = StringTools.LoadStringFromFile(TournamentConstants.PasswordFile(basePage.App.Folders()));

            // The button captures the player and password read now, not at click time.
            BottomButtonsGridVar.Add(ButtonTools.CreateSimpleDialogButton(
                                         Strings.Online_game_button_open_online_games_calendar,
                                         () => OpenOnlineGamesCalendarAction(player, password, null)));
        }
        catch (Exception e)
        {
            // The rulesNextPage callback throws if invoked, so that path must not be reached while
            // online games are inactive.
            TournamentExceptionHandler.Handle(
                e: e,
                rulesNextPage: () => throw new Exception("This function must not be called while Online Games are inactive."),
                afterAction: null);
        }
    }

    /// <summary>
    /// Unlike the bottom button, this handler reads the player and password when it is clicked. A
    /// missing player throws here without being caught.
    /// </summary>
    private void OpenOnlineGamesCalendarAction(object? sender, EventArgs e)
    {
        TournamentPlayer player = GetPlayerInfoFromFilesOrHandleException() ??
                                  throw new Exception("We can't initialize button to open calendar without player info.");

        string? password = StringTools.LoadStringFromFile(TournamentConstants.PasswordFile(basePage.App.Folders()));

        OpenOnlineGamesCalendarAction(player, password, null);
    }

    /// <summary>
    /// Get Player info and password and open calendar of Online Games.
    /// </summary>
    public static void OpenOnlineGamesCalendarAction(TournamentPlayer player, string? password, DateTime? gamesDayDateTime)
    {
        // A null date falls back to today's date. The calendar reads the games list file from the
        // cache folder, gets a no-op callback and is shown on the current main page cast to
        // BasePage.
        new ToppingTournamentOnlineGamesCalendarDialog(gamesDayDateTime ?? DateTools.Now().Date, FileTools.OnlineGamesListFile(Folders.CacheDirectory),
            (_) => { }, player, password).Show(Application.Current!.MainPage!.CastTo<BasePage>());
    }

    /// <summary>
    /// UpdateTexts of bottom label after differents events
    /// </summary>
    private void UpdateTextLabel()
    {
        try
        {
            // The downloaded games list is queried again here rather than reused from Init.
            if (LocalGamesManager.GetAllLocallyDownloadedGamesInfo(basePage).Count == 0)
            {
                TextLabelVar.Text = Strings.No_local_Online_game_in_progress;
            }
            else
            {
                // Without internet, the offline variant of the text is shown, followed by a new
                // line and the internet issues message.
                TextLabelVar.Text = basePage.App.HasInternet() ? Strings.Cac4 : Strings.Cac4WithoutUpdate;

                if (!basePage.App.HasInternet())
                {
                    TextLabelVar.Text += "\n" + Strings.PasswordDialog_Internetissues;
                }
            }
        }
        catch (Exception e)
        {
            basePage.App.HandleException(e);
        }
    }

    /// <summary>
    /// Nothing awaits this async void, so errors from Play or the progress dialog are caught and
    /// passed to HandleException.
    /// </summary>
    private async void PlayButton_OnClicked(DownloadedGameInfo gameInfo)
    {
        try
        {
            var reliquatHandler = new ReliquatHandler();

            var loadingFinalizationTask = reliquatHandler.Play(basePage.App.Folders(), gameInfo);
            
            // The progress dialog stays up until the play task ends.
            await ProgressDialog.ShowUntilTaskFinish(basePage, loadingFinalizationTask);
        }
        catch (Exception e)
        {
            basePage.App.HandleException(e);
        }
    }

    /// <summary>
    /// The base close runs first, then QuitAction, and a failure in either goes to HandleException.
    /// </summary>
    protected override void ClickOnCross()
    {
        try
        {
            base.ClickOnCross();
            QuitAction();
        }
        catch (Exception e)
        {
            basePage.App.HandleException(e);
        }
    }
}
