/*
 * Looks up a matchmaking game for a player through the backup service and reports the outcome to
 * the server on the UI thread. DoInBackgroundAsync returns an error result at once when the server
 * is in maintenance. Otherwise, Run queries ServerBackupTool.FindMatchmakingGame on a pool thread
 * with the game settings and Dg settings.
 */
using System.Threading.Tasks;
using TalreLia.connection.clientserver;
using TalreLia.game;
using TalreLia.tools;

namespace Classic.connection.serverbackup
{
    public class ServerBackupFindMatchmakingGameTask
    {
        private void OnPreExecute()
        {
        }

        private void OnPostExecute(ClassicServer server, string playerId, MatchmakingGameType gameType,
            ClassicDgSettings dgSettings, FindMatchmakingGameResult matchmakingGameResult)

        {
            // The checks run in order: an error wins, then a found match to join, then a retrieved
            // list of available settings. A result with none of these triggers no server call.
            if (matchmakingGameResult.ErrorMessage != null)
            {
                server.MatchmakingGameFindingFailed(playerId, matchmakingGameResult.ErrorMessage);
            }
            else if (matchmakingGameResult.HasMatchBeenFound)
            {
                server.MatchmakingGameFound(playerId, matchmakingGameResult.MatchToJoin);
            }
            else if (matchmakingGameResult.HasMatchsListBeenRetrieved)
            {
                server.MatchmakingGameSettingsListRetrieved(playerId, gameType, dgSettings,
                    matchmakingGameResult.AvailableGameSettings);
            }
        }

        /// <summary>
        /// gameSettings, isJokerGame and odsNum are used only in the query. gameType and dgSettings
        /// are also passed back to the server when a settings list is returned.
        /// </summary>
        public async void DoInBackgroundAsync(ClassicServer server, string playerId, MatchmakingGameType gameType,
            GameSettings gameSettings, bool isJokerGame, int odsNum, ClassicDgSettings dgSettings)
        {
            PlatformDependant.RunOnUiThread(OnPreExecute);
            FindMatchmakingGameResult result;
            if (server.IsRennetoServerInMaintenance)
            {
                result = new FindMatchmakingGameResult(
                    "Le serveur est en maintenance.\n\nVeuillez réessayer un peu plus tard.");
            }
            else
            {
                result = await Task.Run(() => Run(playerId, gameType, gameSettings, isJokerGame, odsNum, dgSettings));
            }
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, playerId, gameType, dgSettings, result));
        }

        private static async Task<FindMatchmakingGameResult> Run(string playerId, MatchmakingGameType gameType, GameSettings gameSettings,
            bool isJokerGame, int odsNum, ClassicDgSettings settings)
        {
            return await ServerBackupTool.FindMatchmakingGame<MatchDgSettingsBackupJson, ClassicDgSettings>(playerId,
                gameType, gameSettings, isJokerGame, odsNum, settings, true);
        }
    }
}
