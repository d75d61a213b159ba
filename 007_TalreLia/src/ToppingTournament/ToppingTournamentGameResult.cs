/*
 * Holds one game's result in this tournament mode. It adds the total time, the count of missed
 * tops and two penalty tables to the shared TournamentGameResult data. The per-round average is
 * computed on demand from TotalTimeMs and the inherited RoundsNumber.
 */
using TalreLia.game;
using System;
using System.Collections.Generic;

namespace TalreLia.ToppingTournament
{
    /// <summary>
    /// Represents the result of a game at a tournament
    /// </summary>
    public class ToppingTournamentGameResult : TournamentGameResult
    {
        /// <summary>
        /// Retrieves the total time in milliseconds passed in the game (including misses)
        /// </summary>
        public int TotalTimeMs { get; set; }

        public int MissedTopsNumber { get; set; }

        /// <summary>
        /// Retrieves the average time in milliseconds per round for the game (including misses)
        /// </summary>
        public int AverageTimeMs
        {
            get
            {
                // Divides as doubles and then rounds. For example, 45000 ms over 12 rounds gives
                // 3750, and 10000 over 3 gives 3333.33, which rounds to 3333. Math.Round rounds
                // halves to even, so 2.5 becomes 2.
                return (int)Math.Round(TotalTimeMs / (double)RoundsNumber);
            }
        }

        /// <summary>
        /// Maps each penalty key to the number of times it occurred. Its keys match
        /// PenaltiesTotalTimeSecDetail.
        /// </summary>
        public Dictionary<string, int> PenaltiesTotalNumberDetail { get; set; }

        /// <summary>
        /// Maps each penalty key to its total time in seconds, in contrast to the milliseconds used
        /// by TotalTimeMs.
        /// </summary>
        public Dictionary<string, int> PenaltiesTotalTimeSecDetail { get; set; }

        public ToppingTournamentGameResult(int gameNumber,
                                           int totalTimeMs,
                                           int roundsNumber,
                                           int playedRoundsNumber,
                                           int missedTopsNumber,
                                           int playerScore,
                                           int totalGameScore,
                                           GameSettings gameSettings,
                                           bool isJokerGame,
                                           DateTime? gameStartTime,
                                           DateTime gameEndTime,
                                           Dictionary<string, int> penaltiesTotalNumberDetail,
                                           Dictionary<string, int> penaltiesTotalTimeSecDetail,
                                           Dictionary<int, TournamentGameRoundResultJson> tournamentGameRoundResultJsons) : base(gameNumber, roundsNumber, playedRoundsNumber, playerScore, totalGameScore, gameSettings, isJokerGame, gameStartTime, gameEndTime, tournamentGameRoundResultJsons)
        {
            TotalTimeMs = totalTimeMs;
            MissedTopsNumber = missedTopsNumber;
            // Stores the dictionaries passed in by reference, so later changes made by the caller
            // are visible here.
            PenaltiesTotalNumberDetail = penaltiesTotalNumberDetail;
            PenaltiesTotalTimeSecDetail = penaltiesTotalTimeSecDetail;
        }
    }
}
