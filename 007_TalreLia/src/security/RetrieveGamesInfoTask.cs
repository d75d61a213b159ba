/*
 * Loads one week of a player's games for a calendar view. DoInBackgroundAsync shows a progress
 * dialog on the UI thread, then fetches the week's games and per-day errors on a thread-pool task
 * and sorts each day's games by number. Back on the UI thread, the progress dialog is dismissed
 * and either an error dialog or a calendar dialog built from both dictionaries is shown. Every UI
 * call goes through MenuPage, which reads the platform's current page on each access, so that page
 * must be a MenuPage both at construction and when the callbacks run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;

using TalreLia.ToppingTournament;

namespace TalreLia.security;

/**
 * A delegate that retrieves a list of games.
 */
public class RetrieveGamesInfoTask
{
    private DateTime WeekStartDayDateTime { get; }

    /// <summary>
    /// The cast runs on every read and throws if the current page is not a MenuPage.
    /// </summary>
    private static MenuPage MenuPage => (MenuPage)PlatformDependant.CurrentPage;
	private TournamentPlayer Player { get; }
    private string Password { get; }
    private ProgressDialog ProgressDialog { get; }

    public RetrieveGamesInfoTask(TournamentPlayer player, string password, DateTime weekStartDayDateTime)
    {
        Player = player;
        Password = password;
        WeekStartDayDateTime = weekStartDayDateTime;
        ProgressDialog = ProgressDialog.NewInstance(MenuPage, "Chargement du calendrier", "Veuillez patienter pendant le chargement du calendrier...", "calendar_loading_progress_dialog");
    }

    private void OnPreExecute()
    {
        MenuPage.ShowDialog(ProgressDialog);
    }

    /// <summary>
    /// An overall error takes precedence and discards any per-day results. Otherwise per-day errors
    /// are handed to the calendar dialog together with the games rather than being shown
    /// separately.
    /// </summary>
    private void OnPostExecute(string? errorMessage, Dictionary<int, string> gameErrorsByDay, Dictionary<int, List<DownloadedGameInfo>> gamesListByDay)
    {
        ProgressDialog.Dismiss();
        if (errorMessage != null)
        {
            string message = "Problème lors de la récupération des parties de la semaine du " + DateTools.DateToString(WeekStartDayDateTime, "dd/MM/yyyy") + ".\n" + errorMessage;
            MenuPage.ShowDialog(BaseOkDialog.NewInstance(MenuPage, "Erreur", message, "retrieve_games_list_error_dialog"));
            return;
        }

        BaseDialog dialog = GamesCalendarDialog.NewInstance(MenuPage, WeekStartDayDateTime, Player, Password, gamesListByDay, gameErrorsByDay);

        MenuPage.ShowDialog(dialog);
    }

    public async void DoInBackgroundAsync()
    {
        PlatformDependant.RunOnUiThread(delegate () { OnPreExecute(); });

        // Both dictionaries start empty and are handed to Run on the background task.
        // OnPostExecute reads them only after the await has completed.
        Dictionary<int, List<DownloadedGameInfo>> gamesListByDay = [];
        Dictionary<int, string> errorsListByDay = [];

        string? errorMessage = await Task.Run(() => Run(gamesListByDay, errorsListByDay));
        PlatformDependant.RunOnUiThread(delegate () { OnPostExecute(errorMessage, errorsListByDay, gamesListByDay); });
    }

    private async Task<string?> Run(Dictionary<int, List<DownloadedGameInfo>> gamesListByDay, Dictionary<int, string> errorsListByDay)
    {
        var errorMessage = await DownloadGameTool.GetWeekGamesList(gamesListByDay, errorsListByDay, Player.LicenseNumber, Password, WeekStartDayDateTime);
        // Each day's list is sorted before returning, so the UI thread receives it already in
        // ascending Num order.
        foreach (var day in gamesListByDay.Keys)
        {
            gamesListByDay[day].Sort(new DownloadedGamesComparer());
        }
		return errorMessage;
	}

    private class DownloadedGamesComparer : IComparer<DownloadedGameInfo>
    {
        public int Compare(DownloadedGameInfo? game1, DownloadedGameInfo? game2)
        {
            AssertTool.AssertNotNull(game1);
            AssertTool.AssertNotNull(game2);
            // Major: number
            return game1.Num.CompareTo(game2.Num);
        }
    }
}
