/*
 * Records that a contest timed out in a match, using the server's backup flag. The result is then
 * moved to the UI thread. There a non-null error message is logged and passed to the game room as
 * a contest timeout problem, and success does nothing.
 */
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupContestTimeout
    {
        public static async void Run(IServer server, ClassicGameRoom gameRoom, int matchId)
        {
            string errorMessage = await ServerBackupTool.ContestTimeout(matchId, server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, errorMessage));
        }

        private static void OnPostExecute(IServer server, ClassicGameRoom gameRoom, string errorMessage)
        {
            if (errorMessage != null)
            {
                Logger.Log("ServerBackupContestTimeout error : " + errorMessage);
                gameRoom.HandleBackupProblem(server, "contest timeout", errorMessage);
            }
        }
    }
}
