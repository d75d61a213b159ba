/*
 * Closes a match on the backup service, optionally as canceled, sending the ranked flag and the
 * two player ids. The response is handled on the UI thread. Success goes to the room's
 * BackupEndGameSuccess with the full response and the ranked flag.
 */
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupEndGame
    {
        public static async void Run(ClassicServer server, IClassicBaseGameRoom gameRoom,
            int matchId, bool isRanked, string playerId1, string playerId2,
            bool canceled = false)
        {
            EndMatchResponse endMatchResponse = await ServerBackupTool.EndGame(
                matchId, canceled, isRanked, playerId1, playerId2,
                server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, isRanked, endMatchResponse));
        }

        private static void OnPostExecute(ClassicServer server, IClassicBaseGameRoom gameRoom, bool isRanked,
            EndMatchResponse endMatchResponse)
        {
            if (endMatchResponse.ErrorMessage == null)
            {
                gameRoom.BackupEndGameSuccess(server, endMatchResponse, isRanked);
            }
            else
            {
                Logger.Log("ServerBackupEndGame error : " + endMatchResponse.ErrorMessage);
                // A failure in a delayed game goes to the server's Dg handler along with the room.
                // A live game lets the room handle the problem itself.
                if (gameRoom.IsDelayedGame)
                {
                    server.HandleDgBackupProblem("end game", endMatchResponse.ErrorMessage, gameRoom);
                }
                else
                {
                    gameRoom.HandleBackupProblem(server, "end game", endMatchResponse.ErrorMessage);
                }
            }
        }
    }
}
