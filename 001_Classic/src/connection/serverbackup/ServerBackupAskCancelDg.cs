/*
 * Tells the backup service that the player at playerIndex asked to cancel a Dg match. On the UI
 * thread, any error is logged and sent to the server's Dg problem handler together with the player
 * id, so the failure is tied to that player.
 */
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupAskCancelDg
    {
        public static async void Run(ClassicServer server, int matchId,
            string playerId, int playerIndex)
        {
            string errorMessage = await ServerBackupTool.AskCancelDg(matchId, playerIndex, server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, playerId, errorMessage));
        }

        private static void OnPostExecute(ClassicServer server, string playerId, string errorMessage)
        {
            if (errorMessage != null)
            {
                Logger.Log("ServerBackupAskCancelDg error : " + errorMessage);
                server.HandleDgBackupProblem("annulation", errorMessage, playerId);
            }
        }
    }
}
