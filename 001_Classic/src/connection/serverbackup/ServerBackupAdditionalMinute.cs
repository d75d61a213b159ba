/*
 * Records an additional minute for a match with the backup service, passing the server's backup
 * flag. Run awaits ServerBackupTool, then moves the result to the UI thread. There OnPostExecute
 * logs any error message and hands it to the game room as an additional minute problem. A null
 * message does nothing.
 */
using System.Runtime.CompilerServices;
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupAdditionalMinute
    {
        public static async void Run(IServer server, ClassicGameRoom gameRoom, int matchId)
        {
            string errorMessage = await ServerBackupTool.AdditionalMinuteTriggered(matchId,
                server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, errorMessage));
        }

        private static void OnPostExecute(IServer server, ClassicGameRoom gameRoom, string errorMessage)
        {
            if (errorMessage != null)
            {
                Logger.Log("ServerBackupAdditionalMinute error : " + errorMessage);
                gameRoom.HandleBackupProblem(server, "additional minute", errorMessage);
            }
        }
    }
}
