/*
 * Records a match adjournment with the backup service. The resulting error message is then handled
 * on the UI thread, where a non-null message is logged and passed to the game room as an
 * adjournment problem. Success needs no follow-up.
 */
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupAdjournment
    {
        public static async void Run(ClassicServer server, ClassicGameRoom gameRoom, int matchId)
        {
            string errorMessage = await ServerBackupTool.MatchAdjourned(matchId, server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, errorMessage));
        }

        private static void OnPostExecute(IServer server, ClassicGameRoom gameRoom, string errorMessage)
        {
            if (errorMessage != null)
            {
                Logger.Log("ServerBackupAdjournment error : " + errorMessage);
                gameRoom.HandleBackupProblem(server, "adjournment", errorMessage);
            }
        }
    }
}
