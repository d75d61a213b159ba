/*
 * Keeps the in-memory list of a tournament's game results in step with the resultats table of the
 * tournament session database. The parameterless constructor prepares the table for a list that
 * starts empty, and the other constructor rebuilds the list from rows already read. Each
 * Add...Result method wraps a finished game in the matching result type, appends it and inserts an
 * encrypted row for it.
 */
using System.Collections;
using TalreLia.tools;
using TalreLia.board;
using TalreLia.utils;
using TalreLia.game;
using SQLite;
using Newtonsoft.Json;

namespace TalreLia.ToppingTournament
{
    /// <summary>
    /// Liste des résultats des parties d'un tournoi
    /// </summary>
    public class TournamentGameResults : List<TournamentGameResult>
    {
        public TournamentGameResults()
        {
            // sqlite-net's CreateTable only creates the table when it is missing, so rows from an
            // earlier run of the session are kept.
            TournamentDataHandler.TournamentSessionDatabase.CreateTable<TournamentGameResultDb>(CreateFlags.None);
        }

        /// <summary>
        /// Does not touch the database; it only converts the rows it is given, and ciphered must
        /// match how those rows were written.
        /// </summary>
        public TournamentGameResults(IEnumerable<TournamentGameResultDb> gameResultsDb, bool ciphered, out bool success)
        {
            success = true;
            foreach (TournamentGameResultDb gameResultDb in gameResultsDb)
            {
                TournamentGameResultJson resultJson = gameResultDb.ResultJson(ciphered);
                // A row that cannot be decrypted is skipped and reported through success = false,
                // but the remaining rows still load, so the list may be partial.
                if (resultJson == null)
                {
                    success = false;
                    continue;
                }
                // The game number comes from the row's column, since the JSON itself stores none.
                Add(resultJson.GetGameResult(gameResultDb.GameNumber));
            }
        }

        /// <summary>
        /// Ajoute et stocke en base les résultats d'un partie d'un tournoi de topping
        /// </summary>
        /// <param name="gameNumber"></param>
        /// <param name="toppingGameResult"></param>
        /// <param name="gameSettings"></param>
        /// <param name="isJokerGame"></param>
        /// <param name="gameStartTime"></param>
        /// <param name="gameEndTime"></param>
        public void AddToppingResult(int gameNumber, ToppingGameResult toppingGameResult, GameSettings gameSettings,
            bool isJokerGame, DateTime? gameStartTime, DateTime gameEndTime,
            Dictionary<string, int> penaltiesTotalNumberDetail,
            Dictionary<string, int> penaltiesTotalTimeSecDetail,
            Dictionary<int, TournamentGameRoundResultJson> tournamentGameRoundResultJsons)
        {
            TournamentGameResult tournamentGameResult = new ToppingTournamentGameResult(gameNumber,
                toppingGameResult.TotalTimeMs, toppingGameResult.RoundsNumber, toppingGameResult.PlayedRoundsNumber,
                toppingGameResult.MissedTopsNumber, toppingGameResult.UserScore, toppingGameResult.MaxScore,
                gameSettings, isJokerGame, gameStartTime, gameEndTime, penaltiesTotalNumberDetail, penaltiesTotalTimeSecDetail, tournamentGameRoundResultJsons);
            // Appended before the insert, so a failing insert leaves the game in the list without
            // a stored row.
            Add(tournamentGameResult);
            // Always written encrypted, so rows stored here must be read back with ciphered set to
            // true.
            TournamentGameResultDb gameResultDb = new TournamentGameResultDb(tournamentGameResult, true);
            TournamentDataHandler.TournamentSessionDatabase.Insert(gameResultDb);
        }

        /// <summary>
        /// Ajoute et stocke en base les résultats d'un partie d'un tournoi de training libre
        /// </summary>
        /// <param name="gameNumber"></param>
        /// <param name="freeTrainingGameResult"></param>
        /// <param name="gameSettings"></param>
        /// <param name="isJokerGame"></param>
        /// <param name="gameStartTime"></param>
        /// <param name="gameEndTime"></param>
        public void AddFreeTrainingResult(int gameNumber, FreeTrainingGameResult freeTrainingGameResult, GameSettings gameSettings,
            bool isJokerGame, DateTime? gameStartTime, DateTime gameEndTime,
      Dictionary<int, TournamentGameRoundResultJson> tournamentGameRoundResultJsons)
        {
            // Free-training results carry no timing or penalty data, so only counts, scores,
            // settings, times and rounds are passed on.
            TournamentGameResult tournamentGameResult = new FreeTrainingTournamentGameResult(gameNumber,
              freeTrainingGameResult.RoundsNumber, freeTrainingGameResult.PlayedRoundsNumber, freeTrainingGameResult.UserScore,
              freeTrainingGameResult.MaxScore, gameSettings, isJokerGame, gameStartTime, gameEndTime, tournamentGameRoundResultJsons); Add(tournamentGameResult);
            TournamentGameResultDb gameResultDb = new TournamentGameResultDb(tournamentGameResult, true);
            TournamentDataHandler.TournamentSessionDatabase.Insert(gameResultDb);
        }

        /// <summary>
        /// Checks only the in-memory list, not the table, so it sees games loaded or added through
        /// this instance.
        /// </summary>
        public bool IsStoredYet(int gameNum) => this.Any(gameResult => gameResult.GameNumber == gameNum);
    }
}
