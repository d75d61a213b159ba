/*
 * Downloads one tournament for a player. DoInBackgroundAsync shows a progress dialog on the UI
 * thread, runs the download on a thread-pool task, then passes the result to OnPostExecute back on
 * the UI thread. Run returns a pair whose first item is an error message and whose second is the
 * tournament's internal id. After a download with no error, Run also calls
 * AdviseTournamentDownloaded with the tournament id and license number. OnPostExecute dismisses
 * the progress dialog and either opens the retrieved tournament on the menu page or shows an error
 * dialog.
 */
using System.Threading.Tasks;

using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

using TalreLia.ToppingTournament;

namespace TalreLia.security;

/**
 * A delegate that retrieves a tournament file and install it as an asset file.
 */
public sealed class RetrieveTournamentTask
{
    private int TournamentId { get; }
    private TournamentPlayer Player { get; }
    private string Password { get; }
    private ProgressDialog ProgressDialog { get; }
    /// <summary>
    /// Resolved on every access, so it always means the current page; the cast throws if that page
    /// is not a TalreLiaMenuPage.
    /// </summary>
    private static TalreLiaMenuPage MenuPage => (TalreLiaMenuPage)PlatformDependant.CurrentPage;

    public RetrieveTournamentTask(int tournamentId, TournamentPlayer player, string password)
    {
        TournamentId = tournamentId;
        Player = player;
        Password = password;
        // The current page is read here, so the task must be created while a TalreLiaMenuPage is
        // displayed; otherwise the cast throws.
        ProgressDialog = ProgressDialog.NewInstance(MenuPage, "Téléchargement du tournoi", "Veuillez patienter pendant le téléchargement du tournoi...", "retrieve_tournament_progress_dialog");
    }

    private void OnPreExecute()
    {
		MenuPage.ShowDialog(ProgressDialog);
    }

    private void OnPostExecute(string? errorMessage, string? tournamentInternalId)
    {
        ProgressDialog.Dismiss();
        if (errorMessage == null)
        {
            // A null error is taken to mean the second item holds the id, which is why the
            // null-forgiving operator is used.
            MenuPage.OnlineTournamentOrGameFileRetrieved(tournamentInternalId!, false);
        }
        else
        {
			MenuPage.ShowDialog(BaseOkDialog.NewInstance(MenuPage, "Problème lors du téléchargement du tournoi.\n" + errorMessage, "retrieve_tournament_error_dialog", true));
        }
    }

    public async void DoInBackgroundAsync()
    {
		PlatformDependant.RunOnUiThread(delegate () { OnPreExecute(); });

        var errorAndFileName = await Task.Run(() => Run(TournamentId, Player, Password));
        string? errorMessage = errorAndFileName.first;
        string? tournamentInternalId = errorAndFileName.second;

        PlatformDependant.RunOnUiThread(delegate () { OnPostExecute(errorMessage, tournamentInternalId); });
    }

    /// <summary>
    /// Run is static and takes its inputs as arguments, so the background task reads no instance
    /// state.
    /// </summary>
    private static async Task<Pair<string?, string?>> Run(int tournamentId, TournamentPlayer player, string password)
    {
        Pair<string?, string?> errorAndFileName = await DownloadGameTool.GetTournament(tournamentId, player, password);
        if (errorAndFileName.first == null)
        {
            string? existingFileName = DownloadGameTool.AdviseTournamentDownloaded(tournamentId, player.LicenseNumber);
            if (existingFileName != null)
            {
                errorAndFileName = new Pair<string?, string?>(existingFileName, null);
            }
        }
        return errorAndFileName;
    }
}
