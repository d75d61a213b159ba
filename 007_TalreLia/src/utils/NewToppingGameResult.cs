/*
 * A serializable result of a topping game that adds total and average time, missed tops, average
 * topping score, mode and penalty seconds to the shared result. ToString appends the mode key,
 * then either the average time and penalty for CLASSIC or the average topping score for other
 * modes, with fields separated by "|".
 */
using System;
using Newtonsoft.Json;
using TalreLia.game;

namespace TalreLia.utils
{
    [Serializable]
    public class NewToppingGameResult : NewOverallGameResult
    {
        public NewToppingGameResult(ToppingMode toppingMode, DuplicateTimeSettings timeSettings, GameSettings gameSettings, bool isJokerGame, int penaltySec, long endGameTime, int totalTimeMs, float averageTimeMs, int missedTopsNumber, float averageToppingScore, int userScore,
            int maxScore, int roundsNumber, int playedRoundsNumber, bool haveLettersBeenSelected)
            : base(gameSettings, isJokerGame, timeSettings, endGameTime, userScore, maxScore, roundsNumber, playedRoundsNumber, haveLettersBeenSelected)
        {
            // The integer total is stored in a float property, so large millisecond counts can
            // lose precision.
            TotalTimeMs = totalTimeMs;
            AverageTimeMs = averageTimeMs;
            MissedTopsNumber = missedTopsNumber;
            AverageToppingScore = averageToppingScore;
            ToppingMode = toppingMode;
            PenaltySec = penaltySec;
        }

        [JsonProperty("total_time_ms")]
        public float TotalTimeMs { get; set; }

        [JsonProperty("average_time_ms")]
        public float AverageTimeMs { get; set; }

        [JsonProperty("missed_tops_number")]
        public int MissedTopsNumber { get; set; }

        [JsonProperty("average_topping_score")]
        public float AverageToppingScore { get; set; }

        [JsonProperty("topping_mode")]
        public ToppingMode ToppingMode { get; set; }

        [JsonProperty("penalty_sec")]
        public int PenaltySec { get; set; }

        /// <summary>
        /// The penalty is enabled only for a positive PenaltySec; zero or a negative value disables
        /// it.
        /// </summary>
        [JsonIgnore]
        public bool IsPenaltyEnabled => PenaltySec > 0;

        public override string ToString()
        {
            // The base part is the default object text, the type's full name. For CLASSIC with an
            // average of 1500.5 and a penalty of 10, the tail is "|key|1500.5|10"; the floats use
            // the current culture, so a French culture writes "1500,5".
            return base.ToString() + "|" + ToppingModeHelper.GetKey(ToppingMode) + "|" + (ToppingMode == ToppingMode.CLASSIC ? AverageTimeMs + "|" + PenaltySec : AverageToppingScore.ToString());
        }
    }
}
