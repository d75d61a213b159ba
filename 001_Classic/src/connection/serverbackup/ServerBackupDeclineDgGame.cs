/*
 * Tells the backup service that an invited player declined a Dg game. On the UI thread, a failure
 * is logged and reported through the server's Dg handler for the invited player. On success,
 * DgInvitationDeclined is called with the match id, the inviter and the invited player.
 */
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupDeclineDgGame
    {
        public static async void Run(ClassicServer server, int matchId, string inviterPlayerId,
            string invitedPlayerId)
        {
            string errorMessage = await ServerBackupTool.DeclineDgGame(matchId, server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, matchId, inviterPlayerId, invitedPlayerId, errorMessage));
        }

        private static void OnPostExecute(ClassicServer server, int matchId, string inviterPlayerId,
            string invitedPlayerId, string errorMessage)
        {
            if (errorMessage != null)
            {
                Logger.Log("ServerBackupDeclineDgGame error : " + errorMessage);
                server.HandleDgBackupProblem("decline game", errorMessage, invitedPlayerId);
            }
            else
            {
                server.DgInvitationDeclined(matchId, inviterPlayerId, invitedPlayerId);
            }
        }
    }
}
