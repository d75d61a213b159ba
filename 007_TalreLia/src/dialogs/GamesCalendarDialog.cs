/*
 * Shows a week of online games as seven day buttons, built from per-day game lists and per-day
 * error messages that the caller passes in. NewInstance builds the dialog, then Init fills the
 * week title, the arrow buttons and the day buttons from those dictionaries. Both dictionaries use
 * the same key, the day's offset from StartWeekDay (0 to 6). Clicking a day either reports that
 * day's error or hands its games to TalreLiaMenuPage. The arrows close this dialog and start a
 * background retrieval for the week seven days earlier or later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Maui.Core;
using TalreLia.pages;
using TalreLia.security;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.dialogs;

public partial class GamesCalendarDialog : BaseDialogWithTitle
{
    /// <summary>
    /// Day N of the shown week is StartWeekDay.AddDays(N), and every label, enable check and lookup
    /// in this class derives its dates this way.
    /// </summary>
    private DateTime StartWeekDay { get; set; }
    private TournamentPlayer Player { get; }
    private string Password { get; }
    /// <summary>
    /// Keyed by day offset 0 (StartWeekDay) to 6. A missing key means no list for that day, which
    /// is different from an empty list.
    /// </summary>
    private Dictionary<int, List<DownloadedGameInfo>> GamesListByDay { get; }
    /// <summary>
    /// Same keys as GamesListByDay. A null or whitespace value means the day loaded without error.
    /// </summary>
    private Dictionary<int, string?> ErrorsByDay { get; }

    public GamesCalendarDialog(DateTime startWeekDay, TournamentPlayer player, string password, Dictionary<int, List<DownloadedGameInfo>> gamesListByDay, Dictionary<int, string?> errorsByDay) : base("Calendrier des parties en ligne",
        "games_calendar_dialog", true, BaseDialog.LeftOrRight.DEFAULT, true)
    {
        InitializeComponent();
        Player = player;
        Password = password;
        StartWeekDay = startWeekDay;
        GamesListByDay = gamesListByDay;
        ErrorsByDay = errorsByDay;
        // The dialog is marked non-cancelable, and ClickOnCross below asks for confirmation before
        // it closes.
        SetCancelable(false);
    }

    protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.NORMAL;

    public static GamesCalendarDialog NewInstance(BasePage? basePage, DateTime startWeekDay, TournamentPlayer player, string password, Dictionary<int, List<DownloadedGameInfo>> gamesListByDay, Dictionary<int, string?> errorsByDay)
    {
        var dialog = new GamesCalendarDialog(startWeekDay, player, password, gamesListByDay, errorsByDay);
        // Init fills the labels and buttons before AdjustSize, so the size is computed from the
        // final content.
        dialog.Init();
        dialog.AdjustSize();
        return dialog;
    }

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
        // Runs after base.Init because the layout code reads GetMessageFontSize and the named
        // views that the base sets up.
        InitLayout();
    }

    private void InitLayout()
    {
        UpdateTextLabel();
        UpdatePreviousNextWeekButtons();
        InitDayButtons();
    }

    private void InitDayButtons()
    {
        // All day buttons are compared against this one shifted time, so they are all judged
        // against the same instant.
        var nowDateThreeHoursAgo = OnlineGamesListDialog.GetOnlineGameShiftedDateTime(DateTime.Now);
        
        MondayButtonLabelVar.Text = "Lundi " + DateTools.DateToString(StartWeekDay, "dd/MM/yyyy") +
                                    GetPlayedGamesText(0);
        TuesdayButtonLabelVar.Text = "Mardi " + DateTools.DateToString(StartWeekDay.AddDays(1), "dd/MM/yyyy") +
                                     GetPlayedGamesText(1);
        WednesdayButtonLabelVar.Text = "Mercredi " + DateTools.DateToString(StartWeekDay.AddDays(2), "dd/MM/yyyy") +
                                       GetPlayedGamesText(2);
        ThursdayButtonLabelVar.Text = "Jeudi " + DateTools.DateToString(StartWeekDay.AddDays(3), "dd/MM/yyyy") +
                                      GetPlayedGamesText(3);
        FridayButtonLabelVar.Text = "Vendredi " + DateTools.DateToString(StartWeekDay.AddDays(4), "dd/MM/yyyy") +
                                    GetPlayedGamesText(4);
        SaturdayButtonLabelVar.Text = "Samedi " + DateTools.DateToString(StartWeekDay.AddDays(5), "dd/MM/yyyy") +
                                      GetPlayedGamesText(5);
        SundayButtonLabelVar.Text = "Dimanche " + DateTools.DateToString(StartWeekDay.AddDays(6), "dd/MM/yyyy") +
                                    GetPlayedGamesText(6);

        // A day label is black only when the day has at least one game and at least one of them
        // still has no stored online results. Days with no games, or with every game stored, use
        // the disabled colour.
        MondayButtonLabelVar.TextColor = IsThereAnyGames(0) && !AreAllGamesPlayed(0) ? Microsoft.Maui.Graphics.Colors.Black : Colors.disabledTextColor;
        TuesdayButtonLabelVar.TextColor = IsThereAnyGames(1) && !AreAllGamesPlayed(1) ? Microsoft.Maui.Graphics.Colors.Black : Colors.disabledTextColor;
        WednesdayButtonLabelVar.TextColor = IsThereAnyGames(2) && !AreAllGamesPlayed(2) ? Microsoft.Maui.Graphics.Colors.Black : Colors.disabledTextColor;
        ThursdayButtonLabelVar.TextColor = IsThereAnyGames(3) && !AreAllGamesPlayed(3) ? Microsoft.Maui.Graphics.Colors.Black : Colors.disabledTextColor;
        FridayButtonLabelVar.TextColor = IsThereAnyGames(4) && !AreAllGamesPlayed(4) ? Microsoft.Maui.Graphics.Colors.Black : Colors.disabledTextColor;
        SaturdayButtonLabelVar.TextColor = IsThereAnyGames(5) && !AreAllGamesPlayed(5) ? Microsoft.Maui.Graphics.Colors.Black : Colors.disabledTextColor;
        SundayButtonLabelVar.TextColor = IsThereAnyGames(6) && !AreAllGamesPlayed(6) ? Microsoft.Maui.Graphics.Colors.Black : Colors.disabledTextColor;

        MondayButtonLabelVar.FontSize = GetMessageFontSize();
        TuesdayButtonLabelVar.FontSize = GetMessageFontSize();
        WednesdayButtonLabelVar.FontSize = GetMessageFontSize();
        ThursdayButtonLabelVar.FontSize = GetMessageFontSize();
        FridayButtonLabelVar.FontSize = GetMessageFontSize();
        SaturdayButtonLabelVar.FontSize = GetMessageFontSize();
        SundayButtonLabelVar.FontSize = GetMessageFontSize();
        
        // A day is clickable once its date is not after the shifted now. For example, if
        // StartWeekDay is a Monday at midnight and the shifted now is Wednesday 10:00, Monday to
        // Wednesday are enabled and Thursday to Sunday are not.
        MondayButtonVar.IsButtonEnabled = StartWeekDay <= nowDateThreeHoursAgo;
        TuesdayButtonVar.IsButtonEnabled = StartWeekDay.AddDays(1) <= nowDateThreeHoursAgo;
        WednesdayButtonVar.IsButtonEnabled = StartWeekDay.AddDays(2) <= nowDateThreeHoursAgo;
        ThursdayButtonVar.IsButtonEnabled = StartWeekDay.AddDays(3) <= nowDateThreeHoursAgo;
        FridayButtonVar.IsButtonEnabled = StartWeekDay.AddDays(4) <= nowDateThreeHoursAgo;
        SaturdayButtonVar.IsButtonEnabled = StartWeekDay.AddDays(5) <= nowDateThreeHoursAgo;
        SundayButtonVar.IsButtonEnabled = StartWeekDay.AddDays(6) <= nowDateThreeHoursAgo;
    }

    /// <summary>
    /// A missing key and an empty list both give false.
    /// </summary>
    private bool IsThereAnyGames(int dayIndex)
    {
        GamesListByDay.TryGetValue(dayIndex, out var gamesListOfTheDay);
        return (gamesListOfTheDay?.Count ?? 0) > 0;
    }

    /// <summary>
    /// Returns an empty string when the day has no list. With 2 of 3 games stored it gives " (2/3
    /// jouées)", and the plural "s" is added only when the played count is above 1.
    /// </summary>
    private string GetPlayedGamesText(int dayIndex)
    {
        if (GamesListByDay.TryGetValue(dayIndex, out var gamesListOfTheDay))
        {
            int gameNumber = GetPlayedGamesNumber(dayIndex);
            return " (" + gameNumber + "/" + gamesListOfTheDay.Count + " jouée" + (gameNumber > 1 ? "s" : "") + ")";
        }
        else return "";
    }

    private int GetPlayedGamesNumber(int dayIndex)
    {
        if (!GamesListByDay.TryGetValue(dayIndex, out var gamesListOfTheDay))
            return 0;
        // A game counts as played when OnlineResultsStored is true.
        return gamesListOfTheDay.Count(gameInfo => gameInfo.OnlineResultsStored);
    }

    /// <summary>
    /// A missing day gives false. An empty list gives true, because All holds vacuously, but
    /// callers pair this check with IsThereAnyGames.
    /// </summary>
    private bool AreAllGamesPlayed(int dayIndex)
    {
        if (GamesListByDay.TryGetValue(dayIndex, out var gamesListOfTheDay))
        {
            return gamesListOfTheDay.All(gameInfo => gameInfo.OnlineResultsStored);
        }
        else return false;
    }
    
    private void UpdatePreviousNextWeekButtons()
    {
        var nowDateThreeHoursAgo = OnlineGamesListDialog.GetOnlineGameShiftedDateTime(DateTime.Now);
        // Going back is allowed while the shown week starts later than one year before the shifted
        // now.
        bool isPreviousWeekDayAfterOneYearAgo = StartWeekDay > nowDateThreeHoursAgo.AddYears(-1);
        // Going forward is allowed only while the shown week starts before the current week's
        // first day, so navigation stops at the current week.
        bool isNextWeekDayBeforeNow = StartWeekDay < OnlineGamesListDialog.GetFirstDayOfTheWeek(nowDateThreeHoursAgo);

        PreviousWeekButtonVar.IsButtonEnabled = isPreviousWeekDayAfterOneYearAgo;
        NextWeekButtonVar.IsButtonEnabled = isNextWeekDayBeforeNow;
        PreviousWeekLabelVar.Text = "<";
        NextWeekLabelVar.Text = ">";
        PreviousWeekLabelVar.FontSize = GetMessageFontSize();
        NextWeekLabelVar.FontSize = GetMessageFontSize();
    }

    private void UpdateTextLabel()
    {
        WeekLabelVar.FontSize = GetMessageFontSize();
        WeekLabelVar.Text = "Semaine du " + DateTools.DateToString(StartWeekDay, "dd/MM/yyyy");
    }

    /// <summary>
    /// The day handlers pass 1 to 7 (Monday to Sunday), and TryShowGamesOfDay subtracts 1 to get
    /// the 0 to 6 dictionary key.
    /// </summary>
    private void MondayButton_OnClicked(object sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(1);
    }

    private void TuesdayButton_OnClicked(object sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(2);
    }

    private void WednesdayButton_OnClicked(object sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(3);
    }
    
    private void ThursdayButton_OnClicked(object sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(4);
    }
    
    private void FridayButton_OnClicked(object sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(5);
    }
    
    private void SaturdayButton_OnClicked(object sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(6);
    }
    
    private void SundayButton_OnClicked(object sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(7);
    }
    
    /// <summary>
    /// If the day has a non-blank error, an OK dialog shows that day's date and the error, and the
    /// calendar stays open. Otherwise the day's date and list go to RetrieveGamesOfTheDay and the
    /// calendar closes.
    /// </summary>
    private void TryShowGamesOfDay(int dayNum)
    {
        ErrorsByDay.TryGetValue(dayNum - 1, out string? gamesListOfTheDayError);
        if (!string.IsNullOrWhiteSpace(gamesListOfTheDayError))
        {
            string message = "Problème lors de la récupération des parties du " + DateTools.DateToString(StartWeekDay.AddDays(dayNum-1), "dd/MM/yyyy") + ".\n" + gamesListOfTheDayError;
            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Erreur", message, "retrieve_games_list_error_dialog"));
            return;
        }
        DateTime day = StartWeekDay.AddDays(dayNum - 1);
        // gameInfoList stays null when the day has no entry, and it is passed on as null.
        GamesListByDay.TryGetValue(dayNum - 1, out List<DownloadedGameInfo>? gameInfoList);
        // BasePage must be a MenuPage, otherwise this cast throws before Dismiss runs.
        TalreLiaMenuPage.RetrieveGamesOfTheDay((MenuPage)BasePage, null, Player, Password, day, gameInfoList);
        Dismiss();
    }

    private void PreviousWeekButton_OnClicked(object? sender, EventArgs e)
    {
        // This dialog closes first, and then the retrieval for the week seven days earlier is
        // started without waiting for it.
        Dismiss();
        RetrieveGamesInfoTask retrieveGamesInfoTask = new(Player, Password, StartWeekDay.AddDays(-7));
        retrieveGamesInfoTask.DoInBackgroundAsync();
    }

    private void NextWeekButton_OnClicked(object? sender, EventArgs e)
    {
        Dismiss();
        // Same as the previous-week handler, but it moves seven days forward.
        RetrieveGamesInfoTask retrieveGamesInfoTask = new(Player, Password, StartWeekDay.AddDays(7));
        retrieveGamesInfoTask.DoInBackgroundAsync();
    }

    protected override void ClickOnCross()
    {
        BaseAskDialog dialog = SimpleAskDialog.NewInstance(BasePage, "Voulez-vous vraiment fermer la fenêtre des parties en ligne ?", "ask_quit_online_games_list_dialog", true);
        // Clearing IsClicking on dismissal of the confirmation lets the cross be clicked again
        // after "Annuler".
        dialog.DismissAction = () => { IsClicking = false; };
        dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler");
        // Only the positive button closes the calendar itself.
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Fermer", () => Dismiss());
        BasePage.ShowDialog(dialog);
    }

    /// <summary>
    /// These overrides hand the base dialog the named views from this dialog's layout so that it
    /// can size, scroll and title it.
    /// </summary>
    protected override Grid MainDialogLayout => GamesCalendarDialogMainLayoutVar!;
    protected override ScrollView DialogMainScrollView => GamesCalendarDialogMainScrollViewVar!;
    protected override Label DialogTitleLabel => GamesCalendarDialogTitleLabelVar!;
    protected override Grid CrossToQuitLayout => GamesCalendarDialogTitleLayoutVar!;
}
