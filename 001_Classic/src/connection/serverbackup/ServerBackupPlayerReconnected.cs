/*
 * Tells the backup service that the player at playerIndex reconnected to a match, using the
 * server's backup flag. On the UI thread, a non-null error is logged and handed to the game room
 * as a player reconnected problem.
 */
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupPlayerReconnected
    {
        public static async void Run(IServer server, IClassicBaseGameRoom gameRoom,
            int matchId, int playerIndex)
        {
            string errorMessage = await ServerBackupTool.PlayerReconnected(matchId, playerIndex, server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, errorMessage));
        }

        private static void OnPostExecute(IServer server, IClassicBaseGameRoom gameRoom, string errorMessage)
        {
            if (errorMessage != null)
            {
                Logger.Log("ServerBackupPlayerReconnected error : " + errorMessage);
                gameRoom.HandleBackupProblem(server, "player reconnected", errorMessage);
            }
        }
    }
}
