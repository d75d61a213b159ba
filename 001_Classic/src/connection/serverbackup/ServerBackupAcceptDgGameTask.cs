/*
 * Accepts a delayed-game invitation through the server backup, waiting for the result. On the UI
 * thread it then either reports the failure to the server under the "accepter_match" label or
 * confirms the acceptance with the players' Elo. Run is async void, so callers cannot await it;
 * control returns to them at the first await.
 */
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupAcceptDgGameTask
    {
        public static async void Run(ClassicServer server, int matchId, string inviterPlayerId, string invitedPlayerId)
        {
            var result = await ServerBackupTool.AcceptDgGame(matchId, inviterPlayerId, invitedPlayerId, server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, matchId, inviterPlayerId, invitedPlayerId, result));
        }

        private static void OnPostExecute(ClassicServer server, int matchId, string inviterPlayerId,
            string invitedPlayerId, BaseMatchResponse result)
        {
            if (result.ErrorMessage != null)
            {
                Logger.Log("ServerBackupAcceptDgGameTask error : " + result.ErrorMessage);
                server.DgGameAcceptProblem(invitedPlayerId, "accepter_match", result.ErrorMessage);
            }
            else
                server.DgGameAccepted(matchId, inviterPlayerId, invitedPlayerId, result.PlayersElo);
        }
    }
}
