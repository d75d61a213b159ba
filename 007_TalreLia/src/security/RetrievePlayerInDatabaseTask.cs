/*
 * Loads the currently licensed players from a read-only SQLite database off the UI thread, then
 * either picks one automatically or lets the user choose. When TryPickPlayerFromJwt is set, Run
 * looks up the license number held by SecurityTool in the loaded list. A match goes straight to
 * the choose-player handler, while no license or no match shows a selection dialog over the whole
 * list. DoInBackgroundAsync creates the list, Run fills it and OnPostExecute reads it after the
 * await, so all three share the same instance.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using SQLite;

namespace TalreLia.security
{
    public class RetrievePlayerInDatabaseTask
    {
        public RetrievePlayerInDatabaseTask(BasePage basePage, SQLiteConnection licensedPlayersSqLiteDb,
            IChoosePlayerHandler choosePlayerHandler, bool tryPickPlayerFromJwt,
            IdentificationType identificationType, bool trySkipPasswordStep = false)
        {
            LicensedPlayersSqLiteDb = licensedPlayersSqLiteDb;
            ChoosePlayerHandler = choosePlayerHandler;
            TryPickPlayerFromJwt = tryPickPlayerFromJwt;
            IdentificationType = identificationType;
            TrySkipPasswordStep = trySkipPasswordStep;

            ProgressDialog = ProgressDialog.NewInstance(basePage, "Récupération du joueur",
                "Veuillez patienter pendant que le joueur est récupéré dans la base de données...",
                "player_database_retrieving_progress_dialog");
        }

        private static BasePage BasePage => PlatformDependant.CurrentPage;
        private SQLiteConnection LicensedPlayersSqLiteDb { get; }
        private IChoosePlayerHandler ChoosePlayerHandler { get; }
        private bool TryPickPlayerFromJwt { get; }
        private IdentificationType IdentificationType { get; }
        private bool TrySkipPasswordStep { get; }
        private ProgressDialog ProgressDialog { get; }

        private void OnPreExecute()
        {
            BasePage.ShowDialog(ProgressDialog);
        }

        /// <summary>
        /// player is null both when no license was looked up and when the license matched nobody;
        /// in either case the user picks from tournamentPlayers.
        /// </summary>
        private void OnPostExecute(TournamentPlayer player, List<TournamentPlayer> tournamentPlayers)
        {
            ProgressDialog.Dismiss();
            if (player != null)
                ChoosePlayerHandler.PlayerChosen(player, IdentificationType, TrySkipPasswordStep);
            else
                BasePage.ShowDialog(TournamentChooseLicenciesPlayerDialog.NewInstance(BasePage, ChoosePlayerHandler,
                    tournamentPlayers, IdentificationType));
        }

        public async void DoInBackgroundAsync()
        {
            PlatformDependant.RunOnUiThread(OnPreExecute);
            var tournamentPlayers = new List<TournamentPlayer>();
            var player = await Task.Run(() => Run(tournamentPlayers));
            PlatformDependant.RunOnUiThread(() => OnPostExecute(player, tournamentPlayers));
        }

        private TournamentPlayer Run(List<TournamentPlayer> tournamentPlayers)
        {
            tournamentPlayers.AddRange(DatabaseTool.LoadCurrentlyLicensedPlayers(LicensedPlayersSqLiteDb));
            // The connection is closed before the license lookup because only the in-memory list
            // is needed from here on.
            DatabaseTool.CloseReadOnlyDatabase(LicensedPlayersSqLiteDb);
            // With TryPickPlayerFromJwt false the license stays null, so Run returns null and the
            // selection dialog is always shown.
            string license = TryPickPlayerFromJwt ? SecurityTool.CurrentPlayerLicenseNumber : null;
            if (license == null)
                return null;
            // Find returns the first player whose license number equals the license exactly, or
            // null if none does.
            return tournamentPlayers.Find(player => player.LicenseNumber.Equals(license));
        }
    }
}
