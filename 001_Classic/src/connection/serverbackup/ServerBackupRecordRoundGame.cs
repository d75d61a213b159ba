/*
 * Records one played round to the backup server and routes any failure back to the game. Run
 * flattens the round's optional collections into strings, awaits ServerBackupTool.RecordRound,
 * then moves onto the UI thread. There OnPostExecute treats a null error message as success and
 * does nothing. A non-null message goes to the server for delayed games, or to the room otherwise.
 */
using TalreLia.battle;
using TalreLia.board;
using TalreLia.tools;
using TalreLia.utils;
using System;
using System.Collections.Generic;

namespace Classic.connection.serverbackup
{
	public static class ServerBackupRecordRoundGame
	{
		private const string ACTION = "enreg_coup";

		public static async void Run(ClassicServer server, IClassicBaseGameRoom gameRoom, int matchId, DateTime? startDate, int playerIndex, int roundNum, OnlineWord word, IEnumerable<string> invalidWords, IEnumerable<int> lettersIndicesOnBoardYet, IEnumerable<char> switchedHandLetters, bool roundSkipped, int timeMs, HandLetters reliquateHandLetters, bool hasTimeExpired)
		{
			string startDateStr = startDate?.ToString("yyyy-MM-dd HH:mm:ss");
			// A skipped round writes ">" in place of the switched letters. Otherwise the letters
			// are concatenated with spaces turned into "?", so 'A',' ','E' gives "A?E"; null gives
			// an empty string.
			string switchedHandLettersStr = roundSkipped ? ">" : (switchedHandLetters != null) ? string.Join("", switchedHandLetters).Replace(" ", "?") : "";
			// This is dereferenced with no null check, so callers must always pass a hand.
			string reliquateHandLettersStr = reliquateHandLetters.HandLettersStringQuestionMark;
			string invalidWordsStr = invalidWords == null ? "" : string.Join(",", invalidWords);
			// Null collections become empty strings; otherwise values are comma-joined, so indices
			// 3 and 7 give "3,7".
			string lettersIndicesOnBoardYetStr = lettersIndicesOnBoardYet == null ? "" : string.Join(",", lettersIndicesOnBoardYet);

			string errorMessage = await ServerBackupTool.RecordRound(ACTION, matchId, startDateStr, playerIndex, roundNum, word, invalidWordsStr, lettersIndicesOnBoardYetStr, switchedHandLettersStr, timeMs, reliquateHandLettersStr, hasTimeExpired, server.EnableRennetoServerBackup);

			// The error handlers touch server and room state, so they are run on the UI thread
			// after the await.
			PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, errorMessage));
		}

		private static void OnPostExecute(ClassicServer server, IClassicBaseGameRoom gameRoom, string errorMessage)
		{
			if (errorMessage != null)
			{
				Logger.Log("ServerBackupRecordRoundGame error : " + errorMessage);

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
