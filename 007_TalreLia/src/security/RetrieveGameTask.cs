/*
 * Downloads one game from the server on a background thread while a progress dialog is shown. It
 * then either shows an error dialog or hands the game's internal id to the menu page.
 * DoInBackgroundAsync sets the order: it posts OnPreExecute to the UI thread, awaits Run (which
 * calls DownloadGameTool.GetGame) on the thread pool, and posts OnPostExecute back with the pair's
 * two strings. The fields are set once in the constructor and only read afterwards.
 */
using System.Threading.Tasks;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.utils;

namespace TalreLia.security
{
    public sealed class RetrieveGameTask
    {
        public RetrieveGameTask(int gameId, TournamentPlayer player, string password,
            SynchronizedGameRole synchronizedGameRole)
        {
            GameId = gameId;
            Player = player;
            Password = password;
            SynchronizedGameRole = synchronizedGameRole;

            // Built once here so that OnPostExecute dismisses the same dialog OnPreExecute showed;
            // the cast in MenuPage requires the current page to be a TalreLiaMenuPage.
            ProgressDialog = ProgressDialog.NewInstance(MenuPage, "Téléchargement de la partie",
                "Veuillez patienter pendant le téléchargement de la partie...", "retrieve_game_progress_dialog");
        }

        private int GameId { get; }
        private TournamentPlayer Player { get; }
        private string Password { get; }
        private SynchronizedGameRole SynchronizedGameRole { get; }
        private ProgressDialog ProgressDialog { get; }

        /// <summary>
        /// This is re-read on each access, so it gives whichever page is current at that moment,
        /// not the page current at construction.
        /// </summary>
        private static TalreLiaMenuPage MenuPage => (TalreLiaMenuPage)PlatformDependant.CurrentPage;

        private void OnPreExecute()
        {
            MenuPage.ShowDialog(ProgressDialog);
        }

        /// <summary>
        /// A non-null errorMessage decides the outcome; gameInternalId is used only when
        /// errorMessage is null.
        /// </summary>
        private void OnPostExecute(string errorMessage, string gameInternalId)
        {
            ProgressDialog.Dismiss();
            if (errorMessage != null)
                MenuPage.ShowDialog(BaseOkDialog.NewInstance(MenuPage,
                    "Problème lors du téléchargement de la partie.\n" + errorMessage, "retrieve_game_error_dialog"));
            else
                MenuPage.OnlineTournamentOrGameFileRetrieved(gameInternalId, true);
        }

        /// <summary>
        /// Being async void, it gives callers no task to await and returns to them at the await;
        /// the pair's first element is the error message and the second is the game id.
        /// </summary>
        public async void DoInBackgroundAsync()
        {
            PlatformDependant.RunOnUiThread(OnPreExecute);
            var result = await Task.Run(() => Run(GameId, Player, Password, SynchronizedGameRole));
            var errorMessage = result.first;
            var gameInternalId = result.second;
            PlatformDependant.RunOnUiThread(() => OnPostExecute(errorMessage, gameInternalId));
        }

        private static async Task<Pair<string, string>> Run(int gameId, TournamentPlayer player,
            string password, SynchronizedGameRole synchronizedGameRole)
        {
            return await DownloadGameTool.GetGame(gameId, player, password, synchronizedGameRole);
        }
    }
}
