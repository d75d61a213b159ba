/*
 * Tells the backup service that a match is continuing. The error message is then handled on the UI
 * thread. Unlike several sibling tasks, this one accepts any IClassicBaseGameRoom, and the room
 * reports a failure as a continue match problem.
 */
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupContinueMatch
    {
        public static async void Run(IServer server, IClassicBaseGameRoom gameRoom, int matchId)
        {
            string errorMessage = await ServerBackupTool.MatchContinued(matchId, server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, errorMessage));
        }

        private static void OnPostExecute(IServer server, IClassicBaseGameRoom gameRoom, string errorMessage)
        {
            if (errorMessage != null)
            {
                Logger.Log("ServerBackupContinueMatch error : " + errorMessage);
                gameRoom.HandleBackupProblem(server, "continue match", errorMessage);
            }
        }
    }
}
