/*
 * Records the draw that opens a new round under the action pioche. It sends the new round's player
 * index, the drawing player's index, the picked letters and the remaining pull. Any error is
 * routed on the UI thread according to whether the game is delayed.
 */
using System.Collections.Generic;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupNextRound
    {
        private const string ACTION = "pioche";
        public static async void Run(ClassicServer server, IClassicBaseGameRoom gameRoom,
            int matchId, int newRoundPlayerIndex, int playerIndex, HandLetters pickedLetters,
            IEnumerable<char> lettersPull)
        {
            // pickedLetters must not be null, because its string form is read without a check.
            string pickedLettersStr = pickedLetters.HandLettersStringQuestionMark;
            string lettersPullStr = LocalMatchTable.GetLettersPullStr(lettersPull);
            string errorMessage = await ServerBackupTool.NextRound(ACTION, matchId,
                newRoundPlayerIndex, playerIndex, pickedLettersStr, lettersPullStr, server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, errorMessage));
        }

        private static void OnPostExecute(ClassicServer server, IClassicBaseGameRoom gameRoom, string errorMessage)
        {
            if (errorMessage != null)
            {
                Logger.Log("ServerBackupNextRound error : " + errorMessage);
                // Errors in delayed games go to the server's Dg handler with the room; live games
                // handle them in the room.
                if (gameRoom.IsDelayedGame)
                {
                    server.HandleDgBackupProblem(ACTION, errorMessage, gameRoom);
                }
                else
                {
                    gameRoom.HandleBackupProblem(server, ACTION, errorMessage);
                }
            }
        }
    }
}
