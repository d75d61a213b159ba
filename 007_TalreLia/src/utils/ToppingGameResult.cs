/*
 * A serializable record of one finished topping game. To the shared GameResult fields it adds time
 * totals, missed tops, the average topping score, the topping mode and the penalty length, each
 * stored by Newtonsoft.Json under a snake_case key. IsPenaltyEnabled is derived and kept out of
 * JSON, and ToString extends the base text with fields that depend on the mode.
 */
using System;
using TalreLia.game;
using Newtonsoft.Json;

namespace TalreLia.utils
{
    [Serializable]
    public class ToppingGameResult : GameResult
    {
        public ToppingGameResult(ToppingMode toppingMode, DuplicateTimeSettings timeSettings, GameSettings gameSettings, bool isJokerGame, int penaltySec, long endGameTime, int totalTimeMs, float averageTimeMs, int missedTopsNumber, float averageToppingScore, int userScore, int maxScore, int roundsNumber, int playedRoundsNumber, bool haveLettersBeenSelected) : base(gameSettings, isJokerGame, timeSettings, endGameTime, userScore, maxScore, roundsNumber, playedRoundsNumber, haveLettersBeenSelected)
        {
            this.TotalTimeMs = totalTimeMs;
            this.AverageTimeMs = averageTimeMs;
            this.MissedTopsNumber = missedTopsNumber;
            this.AverageToppingScore = averageToppingScore;
            this.ToppingMode = toppingMode;
            this.PenaltySec = penaltySec; 
        }

        [JsonProperty("total_time_ms")]
        public int TotalTimeMs { get; set; }

        [JsonProperty("average_time_ms")]
        public float AverageTimeMs { get; set; }

        [JsonProperty("missed_tops_number")]
        public int MissedTopsNumber {get; set; }

        [JsonProperty("average_topping_score")]
        public float AverageToppingScore { get; set; }

        [JsonProperty("topping_mode")]
        public ToppingMode ToppingMode { get; set; }

        [JsonProperty("penalty_sec")]
        public int PenaltySec { get; set; }

        /// <summary>
        /// This is true only for a positive PenaltySec, so zero or a negative value counts as no
        /// penalty.
        /// </summary>
        [JsonIgnore]
        public bool IsPenaltyEnabled => this.PenaltySec > 0;

        public override string ToString()
        {
            // Classic games append AverageTimeMs and PenaltySec, and other modes append
            // AverageToppingScore. For example, a classic result with PenaltySec 10 ends in
            // "|<mode key>|<average>|10".
            return base.ToString() + "|" + ToppingModeHelper.GetKey(ToppingMode) + "|" + ((ToppingMode == ToppingMode.CLASSIC) ? AverageTimeMs + "|" + PenaltySec : AverageToppingScore.ToString()); 
        }
    }
}
