/*
 * Loads the player's match list for the menu page and shows a progress dialog while the request
 * runs on a pool thread. The constructor builds the dialog and OnPreExecute shows it.
 * OnPostExecute dismisses it before passing the list or the error to the menu page.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Classic.pages;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;

namespace Classic.connection.serverbackup
{
    public class ServerBackupMatchsListTask
    {
        public ServerBackupMatchsListTask()
        {
            ProgressDialog = ProgressDialog.NewInstance(PlatformDependant.CurrentPage, "Chargement des matchs",
                "Veuillez patienter pendant le chargement de vos matchs...", "retrieve_matchs_list_progress_dialog", null, null);
        }

        /// <summary>
        /// The current page is cast on each access. It must be a ClassicMenuPage both when the
        /// dialog is shown and when results arrive, or the cast throws InvalidCastException.
        /// </summary>
        private static ClassicMenuPage ClassicMenuPage =>
             (ClassicMenuPage)PlatformDependant.CurrentPage;

        private ProgressDialog ProgressDialog { get; }

        private void OnPreExecute()
        {
            ClassicMenuPage.ShowDialog(ProgressDialog);
        }

        private void OnPostExecute(List<IRetrievedBaseClassicMatchInfo> matchsList, string errorMessage)
        {
            ProgressDialog.Dismiss(">OnPostExecute");
            if (errorMessage == null)
            {
                ClassicMenuPage.MatchsListRetrieved(matchsList);
            }
            else
            {
                ClassicMenuPage.MatchsListRetrievingFailed(errorMessage);
            }
        }

        public async void DoInBackgroundAsync(string playerId, int[] states = null, int tournamentId = 0)
        {
            PlatformDependant.RunOnUiThread(OnPreExecute);
            List<IRetrievedBaseClassicMatchInfo> matchsList = new List<IRetrievedBaseClassicMatchInfo>();
            // matchsList is filled in place by Run, so the same instance carries the results into
            // OnPostExecute.
            string errorMessage = await Task.Run(() => Run(matchsList, playerId, states, tournamentId));
            PlatformDependant.RunOnUiThread(() => OnPostExecute(matchsList, errorMessage));
        }

        /// <summary>
        /// Requests matches using the MatchSettingsBackupJson and ClassicSettings types, filtered
        /// by states and tournamentId.
        /// </summary>
        private static async Task<string> Run(List<IRetrievedBaseClassicMatchInfo> matchsList,
            string playerId, int[] states, int tournamentId)
        {
            return await ServerBackupTool.GetMatchsList<MatchSettingsBackupJson, ClassicSettings>(
                matchsList, playerId, states, tournamentId, false, true);
        }
    }
}
