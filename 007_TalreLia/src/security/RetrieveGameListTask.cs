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
public class RetrieveGameListTask
{
	/**
	 * Constructs an instance of {@link RetrieveGameListTask}.
	 * @param page A the page that will be notified when the games are available
	 * @param dialog The dialog that was used to ask for the playeer id and password
	 * @param player The player
	 * @param password The player's password
	 * @param gamesDayDateTime If not "today", the date to retrieve games for.  When null, retrieve
	 * "today" games.
	 * @param gamesInfo Games whose information was already retrieved
	 */
	public RetrieveGameListTask(MenuPage page, PlayerPasswordDialog? dialog, TournamentPlayer player, string password, DateTime? gamesDayDateTime = null, List<DownloadedGameInfo>? gamesInfo = null)
    {
        PlayerPasswordDialog = dialog;
        Player = player;
        Password = password;
        GamesDayDateTime = gamesDayDateTime;
		GamesInfo = gamesInfo;
		ProgressDialog = ProgressDialog.NewInstance(page, "Chargement de la liste", "Veuillez patienter pendant la récupération des parties du jour...", "retrieve_games_list_progress_dialog");
    }

    private PlayerPasswordDialog? PlayerPasswordDialog { get; }
    private TournamentPlayer Player { get; }
    private string Password { get; }
    private DateTime? GamesDayDateTime { get; }
    private ProgressDialog ProgressDialog { get; }

	private List<DownloadedGameInfo>? GamesInfo { get; set; }

    private void OnPreExecute(MenuPage page)
    {
        page.ShowDialog(ProgressDialog);
    }

    private void OnPostExecute(MenuPage page, string? errorMessage, List<DownloadedGameInfo> gamesList)
    {
        ProgressDialog.Dismiss();
        if (errorMessage != null)
        {
            // Clears the password field so the player has to retype it before trying again.
            PlayerPasswordDialog?.ResetPasswordField();
            // With no date the text reads "du jour"; otherwise it reads "du " followed by the date
            // in dd/MM/yyyy form.
            string message = "Problème lors de la récupération des parties " +
                (!GamesDayDateTime.HasValue ? "du jour" : "du " + DateTools.DateToString(GamesDayDateTime.Value, "dd/MM/yyyy")) + ".\n" + errorMessage;
			// Retry reopens the calendar action with the same player, password and date; it does
			// not rerun this task.
			void TryAgainAction() => OnlineGamesListDialog.OpenOnlineGamesCalendarAction(Player, Password, GamesDayDateTime);
			ServerLoginTask.DisplayConnexionErrorDialog(message, "retrieve_games_list_error_dialog", TryAgainAction);
		}
		else
        {
            // The login dialog is closed only when the games were retrieved.
            PlayerPasswordDialog?.Dismiss();

            page.GamesListRetrieved(gamesList, Player, Password, GamesDayDateTime);
        }
    }

    /// <summary>
    /// Exceptions thrown here are not seen by the caller, because an async void method cannot be
    /// awaited.
    /// </summary>
    public async void DoInBackgroundAsync(MenuPage page)
    {
        PlatformDependant.RunOnUiThread(() => { OnPreExecute(page); });

        List<DownloadedGameInfo> gamesList;
        string? errorMessage;
		// If games were supplied, nothing is downloaded and that list is passed on as it is,
		// without being sorted.
		if (GamesInfo == null)
		{
            gamesList = [];
            errorMessage = await Task.Run(() => Run(gamesList));
		}
		else
		{
            gamesList = GamesInfo;
            errorMessage = null;
		}

		PlatformDependant.RunOnUiThread(delegate () { OnPostExecute(page, errorMessage, gamesList); });
    }

    private async Task<string?> Run(List<DownloadedGameInfo> gamesList)
    {
        string? message = await DownloadGameTool.GetGamesList(gamesList, Player.LicenseNumber, Password, GamesDayDateTime);

        // The list is sorted even when an error message is returned, so any games already
        // downloaded are in Num order.
        gamesList.Sort(new DownloadedGamesComparer());
        return message;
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
