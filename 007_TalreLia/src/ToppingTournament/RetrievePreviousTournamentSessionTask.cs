/*
 * Looks up the tournament session stored by an earlier run and reports it to the menu page.
 * DoInBackgroundAsync shows a progress dialog on the UI thread and runs Run on the thread pool. It
 * then dismisses the dialog and passes the session id and start time to
 * PreviousTournamentSessionRetrieved.
 */
using System.Threading.Tasks;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using SQLite;

namespace TalreLia.ToppingTournament;

public sealed class RetrievePreviousTournamentSessionTask
{
    public RetrievePreviousTournamentSessionTask()
    {
        ProgressDialog = RetrievePreviousTournamentSessionProgressDialog.NewInstance();
    }

    private static TalreLiaMenuPage MenuPage => (TalreLiaMenuPage)PlatformDependant.CurrentPage;

    private RetrievePreviousTournamentSessionProgressDialog ProgressDialog { get; }

    private void OnPreExecute()
    {
        MenuPage.ShowDialog(ProgressDialog);
    }

    private void OnPostExecute(string previousSessionInternalId, string startTime)
    {
        ProgressDialog.Dismiss();
        MenuPage.PreviousTournamentSessionRetrieved(previousSessionInternalId, startTime);
    }

    public async void DoInBackgroundAsync()
    {
        PlatformDependant.RunOnUiThread(OnPreExecute);
        // The lambda captures these locals, so the values Run writes through out and ref are
        // visible after the await. Both stay null when nothing is found.
        string previousSessionInternalId = null;
        string startTime = null;
        await Task.Run(() =>
        {
            Run(out previousSessionInternalId, ref startTime);
        });
        PlatformDependant.RunOnUiThread(() =>
        { OnPostExecute(previousSessionInternalId, startTime); });
    }

    private static void Run(out string previousSessionInternalId, ref string startTime)
    {
        previousSessionInternalId = PreferencesHelper.GetStringFromPrefs("current_tournament_session_internal_id_key", null);
        // With no stored id, no connection is opened and startTime stays null. An id whose
        // database has no "session" table yields the id with a null start time.
        var databaseConnection = previousSessionInternalId != null
            ? TournamentDataHandler.GetDatabaseConnection(previousSessionInternalId, false, false).first
            : null;
        if (databaseConnection != null && DatabaseTool.DoesTableExist(databaseConnection, "session"))
        {
            // Only the first row is read; SessionInfo.UpdateSessionInfoTable rewrites this table
            // with a single row each time.
            var sessionInfoDb = databaseConnection.Table<SessionInfoDb>().ElementAt(0);
            DatabaseTool.CloseReadOnlyDatabase(databaseConnection);
            startTime = sessionInfoDb.StartTime;
        }
    }
}
