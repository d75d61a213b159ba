/*
 * Sends an undo of the previous round to the backup service under the action
 * annuler_coup_precedent. The request carries the round number, every player's hand and the
 * remaining letters pull as strings. Run serializes these inputs and awaits
 * ServerBackupTool.CancelPreviousRound. Any error then goes to the game room on the UI thread.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupCancelPreviousRound
    {
        private const string ACTION = "annuler_coup_precedent";
        public static async void Run(ClassicServer server, IClassicBaseGameRoom gameRoom,
            int matchId, int roundNum, List<HandLetters> playerHandLetters, IEnumerable<char> lettersPull)
        {
            // Each hand becomes its question-mark string, and the strings are serialized as one
            // JSON array in the order of playerHandLetters.
            string playersHandLettersStr = JsonConvert.SerializeObject(playerHandLetters
                .Select(handLetters => handLetters.HandLettersStringQuestionMark).ToList());
            string lettersPullStr = LocalMatchTable.GetLettersPullStr(lettersPull);
            string errorMessage = await ServerBackupTool.CancelPreviousRound(ACTION, matchId,
                roundNum, playersHandLettersStr, lettersPullStr, server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, errorMessage));
        }

        private static void OnPostExecute(ClassicServer server, IClassicBaseGameRoom gameRoom, string errorMessage)
        {
            if (errorMessage != null)
            {
                Logger.Log("ServerBackupCancelPreviousRound error : " + errorMessage);
                // The same ACTION constant names the failed step, so the request and the error
                // report share one label.
                gameRoom.HandleBackupProblem(server, ACTION, errorMessage);
            }
        }
    }
}
