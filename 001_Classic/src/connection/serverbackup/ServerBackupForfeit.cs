/*
 * Records a player's forfeit with the backup service, sending the player index and the game's
 * remaining pull. Any error is routed on the UI thread according to whether the game is delayed.
 */
using System.Collections.Generic;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupForfeit
    {
        public static async void Run(ClassicServer server, IClassicBaseGameRoom gameRoom, int matchId, int playerIndex,
            List<char> gameLettersPull)
        {
            // A null pull is sent as an empty string; otherwise blanks become question marks.
            string gameLettersPullStr = gameLettersPull != null ? string.Join("", gameLettersPull).Replace(" ", "?") : "";
            string errorMessage = await ServerBackupTool.Forfeit(matchId, playerIndex, gameLettersPullStr, server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, errorMessage));
        }

        private static void OnPostExecute(ClassicServer server, IClassicBaseGameRoom gameRoom, string errorMessage)
        {
            // Nothing happens when there is no error or no room. Delayed games report through the
            // server's Dg handler, and live games through the room.
            if (errorMessage != null && gameRoom != null)
            {
                Logger.Log("ServerBackupForfeit error : " + errorMessage);
                if (gameRoom.IsDelayedGame)
                {
                    server.HandleDgBackupProblem("forfeit", errorMessage, gameRoom);
                }
                else
                {
                    gameRoom.HandleBackupProblem(server, "forfeit", errorMessage);
                }
            }
        }
    }
}
