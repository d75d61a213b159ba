/*
 * Shows one day's online games as a scrollable dialog and lets the user play or reopen a game, see
 * its results, or switch to the weekly calendar. NewInstance builds the dialog and runs Init,
 * which fills one four-column row per DownloadedGameInfo: number, mode summary, play button and
 * results button. The "game day" comes from GetOnlineGameShiftedDateTime, which converts to the
 * "Romance Standard Time" zone and treats hours before 6 as the previous day. The player, password
 * and optional day are kept so the play and calendar actions can pass them on to the retrieval
 * code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.security;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.ToppingTournament;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TimeZoneConverter;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.dialogs;

public partial class OnlineGamesListDialog : BaseDialogWithTitle
{
    /// <summary>
    /// The base class gets the title built from the optional day. A null day means the current
    /// shifted game day.
    /// </summary>
    public OnlineGamesListDialog(List<DownloadedGameInfo> gamesList, TournamentPlayer player, string password, DateTime? gamesDayDateTime = null) : base(GetTitleStr(gamesDayDateTime),
        "online_games_dialog", cancelable: true)
    {
        InitializeComponent();
        GamesList = gamesList;
        Player = player;
        Password = password;
        GamesDayDateTime = gamesDayDateTime;
        // Clicks outside the dialog do not close it. Closing goes through the cross, which asks
        // for confirmation.
        SetCancelable(false);
    }

    private List<DownloadedGameInfo> GamesList { get; }
    private TournamentPlayer Player { get; }
    private string Password { get; }
    private DateTime? GamesDayDateTime { get; }

    /// <summary>
    /// Builds the title from the given day, or from the current shifted game day when none is
    /// given. Any exception, such as a failed time zone lookup, is logged and gives an empty title
    /// instead of being thrown.
    /// </summary>
    private static string GetTitleStr(DateTime? dateTime)
    {
        try
        {
            if (dateTime != null)
            {
                return "Parties du " + DateTools.DateToString((DateTime) dateTime, "dd/MM/yyyy");
            }
            else
            {
                var tempDateTime = GetOnlineGameShiftedDateTime(DateTime.Now);
                return "Parties du jour (" + DateTools.DateToString(tempDateTime, "dd/MM/yyyy") + ")";
            }
        }
        catch (Exception exception)
        {

            Logger.Log("TimeZone error: " + exception);
        }

        return "";
    }
    
    /// <summary>
    /// Converts the moment into the "Romance Standard Time" zone and returns that local date at
    /// midnight. Hours 0 to 5 count as the previous day, so 03:00 local on the 15th gives the 14th,
    /// while 06:00 gives the 15th.
    /// </summary>
    public static DateTime GetOnlineGameShiftedDateTime(DateTime dateTime)
    {
        var timeZone = TZConvert.GetTimeZoneInfo("Romance Standard Time");
        var parisDateTime = TimeZoneInfo.ConvertTime(dateTime, timeZone);
        if (parisDateTime.Hour < 6)
        {
            parisDateTime = parisDateTime.AddDays(-1);
        }
        
        // Formatting to "dd/MM/yyyy" and parsing back drops the time of day, leaving a date at
        // midnight.
        return DateTools.ConvertToDateTime(DateTools.DateToString(parisDateTime, "dd/MM/yyyy"), "dd/MM/yyyy");
    }
    
    protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.MID_WIDE;

    /// <summary>
    /// Init must run before AdjustSize so that the size adjustment sees the game rows that Init
    /// adds.
    /// </summary>
    public static OnlineGamesListDialog NewInstance(List<DownloadedGameInfo> gamesList, TournamentPlayer player,
        string password, DateTime? gamesDayDateTime = null)
    {
        var dialog = new OnlineGamesListDialog(gamesList, player, password, gamesDayDateTime);
        dialog.Init();
        dialog.AdjustSize();

        return dialog;
    }

    protected override double DialogMaximumScrollViewHeightRatio => 0.8f;

    /// <summary>
    /// With an empty GamesList no rows are added, and only the text label and the calendar button
    /// appear.
    /// </summary>
    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);

        UpdateTextLabel();

        InitBottomButton();

        // The first two columns have fixed widths, which are smaller on phones. The play and
        // results buttons share the remaining width equally.
        var gameNumWidth = PlatformTool.IsPhone ? 25 : 35;
        var buttonWidth = PlatformTool.IsPhone ? 120 : 240;

        foreach (var gameInfo in GamesList)
        {
            var grid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 70,
                Margin = new Thickness(10, 5, 0, 0),
                ColumnSpacing = 5,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = gameNumWidth
                    },
                    new ColumnDefinition
                    {
                        Width = buttonWidth
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                }
            };

            // Each part below is empty when the game uses its default, so only the differences
            // from a plain game are listed.
            var normalGameModeText = gameInfo.GameSettings.IsNormalGame && !gameInfo.IsJokerGame
                ? ""
                : TrainingPage.GetGameModeCompleteDisplayText(gameInfo.GameSettings, gameInfo.IsJokerGame);

            // The time mode is only shown when its seconds differ from those of
            // BaseTimeMode.Normal.
            var normalTimeModeText = gameInfo.TimeSettings.Time !=
                                     TimeModeHelper.GetTimeSeconds(BaseTimeMode.Normal)
                ? gameInfo.TimeSettings.DisplayName
                : "";

            // T4YEARS and ADULT vocabulary levels are not shown. Any other level appears as "Voc "
            // plus its display name.
            var vocText = gameInfo.VocLevel != VocLevel.T4YEARS && gameInfo.VocLevel != VocLevel.ADULT
                ? "Voc " + VocLevelHelper.GetDisplayName(gameInfo.VocLevel, PlatformTool.IsMobile)
                : "";

            var truncatedText = gameInfo.TruncatedRoundsNum > 0
                ? TextTool.HandlePlural(gameInfo.TruncatedRoundsNum, true, PlatformTool.IsPhone ? "cp" : "coup")
                : "";

            // Synchronized games are only labelled when a tournament mode is set. With
            // TournamentGameMode.NONE this text stays empty even for synchronized games.
            var tournamentText = gameInfo.TournamentGameMode != TournamentGameMode.NONE
                ? gameInfo.IsSynchronizedGame
                    ? PlatformTool.IsPhone ? "Partie sync." : "Partie synchronisée"
                    : "Mode tournoi"
                : "";


            // Joins the game mode and time mode with " - " only when both are present, for example
            // "X - Y", or just "Y" when the game mode is normal.
            var modeText = (!string.IsNullOrEmpty(normalGameModeText) ? normalGameModeText : "") +
                           ((!string.IsNullOrEmpty(normalGameModeText) &&
                             !string.IsNullOrEmpty(normalTimeModeText))
                               ? " - "
                               : "") +
                           (!string.IsNullOrEmpty(normalTimeModeText) ? normalTimeModeText : "");

            // Same joining rule for the vocabulary level and the truncated-rounds count.
            var vocTruncatedText = (!string.IsNullOrEmpty(vocText) || !string.IsNullOrEmpty(truncatedText))
                ? (!string.IsNullOrEmpty(vocText) ? vocText : "") +
                  ((!string.IsNullOrEmpty(vocText) &&
                    !string.IsNullOrEmpty(truncatedText))
                      ? " - "
                      : "") +
                  truncatedText
                : "";

            // A game with nothing special to show gets the single word "Normale" instead of an
            // empty cell.
            if (string.IsNullOrEmpty(modeText) && string.IsNullOrEmpty(vocTruncatedText) &&
                string.IsNullOrEmpty(tournamentText))
            {
                modeText = "Normale";
            }

            var textSize = GetMessageFontSize() + 10;
            var smallTextSize = GetMessageFontSize() - 2;

            var label = new CustomBoldLabel
            {
                FontSize = textSize , 
                Text = gameInfo.Num.ToString(), WidthRequest = gameNumWidth,
                VerticalOptions = LayoutOptions.Center, TextColor = Colors.defaultTextColor
            };

            // Non-empty texts become separate lines in a fixed order: mode, then
            // vocabulary/rounds, then tournament.
            var lines = new List<string>();

            if (!string.IsNullOrEmpty(modeText))
            {
                lines.Add(modeText);
            }

            if (!string.IsNullOrEmpty(vocTruncatedText))
            {
                lines.Add(vocTruncatedText);
            }

            if (!string.IsNullOrEmpty(tournamentText))
            {
                lines.Add(tournamentText);
            }

            var modeLayout = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new MenuBackgroundView(Microsoft.Maui.Graphics.Colors.Transparent, false)
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    }, 
                    new CustomSpannableLabel()
                    {
                        FontSize = smallTextSize,
                        FormattedText = TextTool.MakeBold(string.Join('\n', lines), smallTextSize),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = Colors.defaultTextColor,
                        Margin = 5,
                    }
                }
            };

            grid.Add(label, 0);
            grid.Add(modeLayout, 1);
            grid.Add(CreatePlayButton(gameInfo), 2);
            grid.Add(CreateResultsButton(gameInfo), 3);
            GamesLayoutVar.Children.Add(grid);
        }
    }

    /// <summary>
    /// Adds the only bottom button, which opens the weekly calendar for the same player and day.
    /// </summary>
    private void InitBottomButton()
    {
        BottomButtonsGridVar.HeightRequest = 40;
        var button = BaseAskDialog.CreateButton(OpenOnlineGamesCalendarAction, "Afficher le calendrier");
        BottomButtonsGridVar.Add((View) button, 0);
    }

    /// <summary>
    /// Starts the calendar retrieval and then closes this list dialog.
    /// </summary>
    private void OpenOnlineGamesCalendarAction(object sender, EventArgs e)
    {
        OpenOnlineGamesCalendarAction(Player, Password, GamesDayDateTime);
        Dismiss();
    }

    /// <summary>
    /// Without a given day, the current shifted game day is used. The calendar starts on the Monday
    /// of that day's week.
    /// </summary>
    public static void OpenOnlineGamesCalendarAction(TournamentPlayer player, string password, DateTime? gamesDayDateTime)
    {
        var firstDay = GetFirstDayOfTheWeek(gamesDayDateTime ?? GetOnlineGameShiftedDateTime(DateTime.Now));
        // The returned task is not awaited, so this method returns before the games are retrieved.
        new RetrieveGamesInfoTask(player, password, firstDay).DoInBackgroundAsync();
    }

    /// <summary>
    /// Steps back one day at a time until Monday, then strips the time of day. A Thursday goes back
    /// 3 days, a Sunday 6, and a Monday is kept as is.
    /// </summary>
    public static DateTime GetFirstDayOfTheWeek(DateTime dayOfTheWeek)
    {
        var tempDateTime = dayOfTheWeek;
        while (tempDateTime.DayOfWeek != DayOfWeek.Monday)
        {
            tempDateTime = tempDateTime.AddDays(-1);
        }
        
        return DateTools.ConvertToDateTime(DateTools.DateToString(tempDateTime, "dd/MM/yyyy"), "dd/MM/yyyy");
    }

    /// <summary>
    /// The text says "d'aujourd'hui" when no day was given, otherwise it names the date.
    /// </summary>
    private void UpdateTextLabel()
    {
        TextLabelVar.FontSize = GetMessageFontSize();
        TextLabelVar.FormattedText =
            TextTool.MakeBold("Voici la liste des parties " +
                              (GamesDayDateTime == null
                                  ? "d'aujourd'hui"
                                  : "du " + DateTools.DateToString((DateTime) GamesDayDateTime, "dd/MM/yyyy") + "."),
                GetMessageFontSize());
    }

    /// <summary>
    /// The label's first line is the action: "Ouvrir" for finished or view-only games, "Jouer" if
    /// not started, "Continuer" otherwise. The second line shows the synchronized role if there is
    /// one, otherwise a status.
    /// </summary>
    private View CreatePlayButton(DownloadedGameInfo gameInfo)
    {
        var button = new SimpleLabelButton(true, !gameInfo.OnlineResultsStored, true)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            TextColor = Colors.defaultTextColor,
            FontSize = GetMessageFontSize(),
            HorizontalTextAlignment = TextAlignment.Center
        };
        // View-only means the results are already stored online for a game that is not
        // synchronized.
        var showOnly = gameInfo.OnlineResultsStored && !gameInfo.IsSynchronizedGame;
        var gameStatus = showOnly || gameInfo.Ended ? "Ouvrir" : !gameInfo.Started ? "Jouer" : "Continuer";
        var gameStatusFull = PlatformTool.IsPhone ? "" : "(résultats validés)";
        var gameStatusEndedFull = PlatformTool.IsPhone ? "" : "(résultats à envoyer)";
        // On phones the validated and to-send statuses are empty, so the button shows a single
        // line.
        var gameStatusText = showOnly ? gameStatusFull : !gameInfo.Started ? "" : gameInfo.Ended ? gameStatusEndedFull : "(en cours)";

        var role = gameInfo.SynchronizedGameRole != SynchronizedGameRole.NONE
            ? "(" + gameInfo.SynchronizedGameRole.GetRoleStr() + ")"
            : gameStatusText;

        button.Text = gameStatus + (!string.IsNullOrEmpty(role) ? "\n" + role : "");

        button.Clicked += (sender, args) => { PlayButton_OnClicked(gameInfo); };

        return button;
    }

    /// <summary>
    /// Results can be seen once they are stored online, or at any time by an arbiter or spectator.
    /// Otherwise the click shows a dialog asking the user to play first.
    /// </summary>
    private static View CreateResultsButton(DownloadedGameInfo gameInfo)
    {
        var seeResults = gameInfo.OnlineResultsStored ||
                         gameInfo.SynchronizedGameRole == SynchronizedGameRole.ARBITER ||
                         gameInfo.SynchronizedGameRole == SynchronizedGameRole.SPECTATOR;
        ISimpleLabelButton button = new SimpleLabelButton(true, seeResults, true)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = PlatformTool.IsPhone ? "Résult." : "Résultats",
            TextColor = Colors.defaultTextColor,
            Margin = new Thickness(2, 0),
            FontSize = GetMessageFontSize(),
            HorizontalTextAlignment = TextAlignment.Center
        };

        if (seeResults)
        {
            button.Clicked += (sender, args) =>
            {
                // Opens the public results page built from the game's PublicId.
                BasePage.PlatformDependant.OpenWebPage(TournamentDataHandler.GetSimultaneResultsUrl(gameInfo.PublicId));
            };
        }
        else
        {
            button.Clicked += (sender, args) =>
            {
                ToppingTournamentMenuPage.ShowPlayBeforeSeeResultsDialog(BasePage, gameInfo.Started, gameInfo.Ended);
            };
        }

        return (View) button;
    }

    /// <summary>
    /// The checks run in order, and the first one that applies shows its message and stops. Only a
    /// game that passes all of them is retrieved, and then this dialog closes.
    /// </summary>
    private void PlayButton_OnClicked(DownloadedGameInfo gameInfo)
    {
        var showOnly = gameInfo.OnlineResultsStored && !gameInfo.IsSynchronizedGame;
        // This is always false when the dialog shows today's games, meaning GamesDayDateTime is
        // null. Only dates are compared, against the shifted game day.
        var isFromPreviousDay = GamesDayDateTime != null &&
                                ((DateTime) GamesDayDateTime).Date < GetOnlineGameShiftedDateTime(DateTime.Now).Date;

        // An unfinished synchronized game from an earlier day cannot be opened.
        if (gameInfo.IsSynchronizedGame && isFromPreviousDay && !gameInfo.Ended)
        {
            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage,
                "Vous ne pouvez pas ouvrir une partie synchronisée d'un jour précédent qui n'a pas été jouée.",
                "synchronized_previous_day_game_cannot_open_dialog"));
            return;
        }

        // A synchronized game that has started but not ended cannot be resumed.
        if (gameInfo.IsSynchronizedGame && gameInfo.Started && !gameInfo.Ended)
        {
            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage,
                "Vous ne pouvez pas reprendre une partie synchronisée déjà en cours.",
                "synchronized_game_cannot_resume_dialog"));
            return;
        }
        
        // A view-only game that has not ended locally was played elsewhere, so it is refused. If
        // it has ended locally, it can still be opened.
        if (showOnly && !gameInfo.Ended)
        {
            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage,
                "La partie a déjà été jouée sur un autre appareil, vous ne pouvez donc pas l'ouvrir ici.",
                "game_played_on_another_device_dialog"));
            return;
        }
        
        // The game's synchronized role is passed along so the game is opened in that role.
        TalreLiaMenuPage.RetrieveOnlineGame(gameInfo.PublicId, Player, Password, gameInfo.SynchronizedGameRole);
        Dismiss();
    }

    /// <summary>
    /// The cross asks for confirmation instead of closing at once. Only the "Fermer" button
    /// dismisses this dialog.
    /// </summary>
    protected override void ClickOnCross()
    {
        var dialog = SimpleAskDialog.NewInstance(BasePage,
            "Voulez-vous vraiment fermer la fenêtre des parties en ligne ?",
            "ask_quit_online_games_list_dialog");
        dialog.DismissAction = () =>
        {
            // Resets IsClicking whenever the confirmation closes, so the cross can be clicked
            // again after "Annuler".
            IsClicking = false;
        };
        dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler");
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Fermer", () =>
        {
            Dismiss();
        } );
        BasePage.ShowDialog(dialog);
    }

    /// <summary>
    /// These overrides give the base dialog the layout, scroll view, title label and cross area
    /// defined in the XAML.
    /// </summary>
    protected override Grid MainDialogLayout => DownloadedGamesListDialogMainLayoutVar;
    protected override ScrollView DialogMainScrollView => DownloadedGamesListDialogMainScrollViewVar;
    protected override Label DialogTitleLabel => DownloadedGamesListDialogTitleLabelVar;
    protected override Grid CrossToQuitLayout => DownloadedGamesListDialogTitleLayoutVar;
}
