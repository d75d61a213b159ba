/*
 * Tells the backup service that a player disconnected from a match, along with the time already
 * spent in the current round when known, or null otherwise. Any error is logged on the UI thread
 * and passed to the game room as a player disconnected problem.
 */
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupPlayerDisconnected
    {
        public static async void Run(IServer server, IClassicBaseGameRoom gameRoom, int matchId,
            int playerIndex, int? roundSpentTimeMs)
        {
            string errorMessage = await ServerBackupTool.PlayerDisconnected(matchId, playerIndex, roundSpentTimeMs, server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, errorMessage));
        }

        private static void OnPostExecute(IServer server, IClassicBaseGameRoom gameRoom, string errorMessage)
        {
            if (errorMessage != null)
            {
                Logger.Log("ServerBackupPlayerDisconnected error : " + errorMessage);
                gameRoom.HandleBackupProblem(server, "player disconnected", errorMessage);
            }
        }
    }
}
