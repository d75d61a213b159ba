/*
 * Tells the backup service that the player at playerIndex declined a request to cancel a Dg match.
 * On the UI thread, any error is logged and sent to the server's Dg problem handler with that
 * player's id, labelled refuser_annulation.
 */
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupDeclineCancelDg
    {
        public static async void Run(ClassicServer server, int matchId,
            string playerId, int playerIndex)
        {
            string errorMessage = await ServerBackupTool.DeclineCancelDg(matchId, playerIndex, server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, playerId, errorMessage));
        }

        private static void OnPostExecute(ClassicServer server, string playerId, string errorMessage)
        {
            if (errorMessage != null)
            {
                Logger.Log("ServerBackupDeclineCancelDg error : " + errorMessage);
                server.HandleDgBackupProblem("refuser_annulation", errorMessage, playerId);
            }
        }
    }
}
