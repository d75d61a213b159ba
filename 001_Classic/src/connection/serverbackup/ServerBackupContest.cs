/*
 * Records a contest in a match with the backup service. The request carries the contesting player,
 * that player's hand and the remaining letters pull, all as strings. Any error is logged and
 * passed to the game room on the UI thread as a contest problem.
 */
using System.Collections.Generic;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupContest
    {
        public static async void Run(IServer server, ClassicGameRoom gameRoom,
            int matchId, int contestingPlayerId, HandLetters handLetters,
            IEnumerable<char> lettersPull)
        {
            // Null inputs are sent as empty strings. For the pull, blanks become question marks,
            // so the letters A, space, B give "A?B".
            string playerHandLettersStr = handLetters != null ? handLetters.HandLettersStringQuestionMark : "";
            string lettersPullStr = lettersPull != null ?
                string.Join("", lettersPull).Replace(" ", "?") : "";
            string errorMessage = await ServerBackupTool.Contest(matchId, contestingPlayerId,
                playerHandLettersStr, lettersPullStr, server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, errorMessage));
        }

        private static void OnPostExecute(IServer server, IClassicBaseGameRoom gameRoom, string errorMessage)
        {
            if (errorMessage != null)
            {
                Logger.Log("ServerBackupContest error : " + errorMessage);
                gameRoom.HandleBackupProblem(server, "contest", errorMessage);
            }
        }
    }
}
