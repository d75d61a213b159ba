/*
 * Tells the server that a tournament game has started, while a progress dialog is shown on the
 * current board page. DoInBackgroundAsync posts OnPreExecute, runs the server call on the thread
 * pool, then posts OnPostExecute with the result. A null result calls
 * TournamentGameStartServerAdvised, and any message goes to TournamentGameStartServerNotAdvised.
 */
using System.Threading.Tasks;
using TalreLia.ToppingTournament;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.security;

public sealed class AdviseTournamentGameStartedTask
{
    public AdviseTournamentGameStartedTask(int tournamentId, int gameNum, TournamentPlayer player)
    {
        TournamentId = tournamentId;
        GameNum = gameNum;
        Player = player;
        // The dialog is built against whichever page is current at construction, so the task must
        // be created while a BoardPage is displayed.
        ProgressDialog = ProgressDialog.NewInstance(BoardPage, "Démarrage de la partie...",
            "Veuillez patienter pendant le démarrage de la partie...", "advise_tournament_game_started_progress_dialog",
            null, null);
    }

    private int TournamentId { get; }

    private int GameNum { get; }

    private TournamentPlayer Player { get; }

    private ProgressDialog ProgressDialog { get; }

    /// <summary>
    /// Read again at each use, so the same BoardPage must still be current when OnPreExecute and
    /// OnPostExecute run.
    /// </summary>
    private static BoardPage BoardPage => (BoardPage)PlatformDependant.CurrentPage;

    private void OnPreExecute()
    {
        BoardPage.ShowDialog(ProgressDialog);
    }

    private void OnPostExecute(string errorMessage)
    {
        ProgressDialog.Dismiss(null);
        if (errorMessage == null)
        {
            BoardPage.TournamentGameStartServerAdvised();
        }
        else
        {
            BoardPage.TournamentGameStartServerNotAdvised(errorMessage);
        }
    }

    public async void DoInBackgroundAsync()
    {
        PlatformDependant.RunOnUiThread(OnPreExecute);
        // Of the player, only the license number is sent, together with the tournament id and game
        // number.
        var result = await Task.Run(() => Run(TournamentId, GameNum, Player));
        var errorMessage = result;
        PlatformDependant.RunOnUiThread(() => { OnPostExecute(errorMessage); });
    }

    private static string? Run(int tournamentId, int gameNum, TournamentPlayer player) => 
        DownloadGameTool.AdviseTournamentGameStarted(tournamentId, gameNum, player.LicenseNumber);
}
