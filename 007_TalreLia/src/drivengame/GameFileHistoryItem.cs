/*
 * Records of past plays of a game file, serialized with Newtonsoft.Json under the snake_case names
 * given in the attributes. The base class holds the date, time and settings, and each subclass
 * states through @is which PreciseTrainingMode it belongs to, compares two records and turns
 * itself into a score container. DrivenGame filters its history with @is, keeps the best record
 * with the static comparers, and then calls CreateGameScoreContainer on it. Free training ranks by
 * PlayerScore, and toppings rank by total time or by ToppingScore depending on IsTalreLiaTopping.
 */
using System;
using Newtonsoft.Json;
using TalreLia.game;
using TalreLia.utils;

namespace TalreLia.drivengame
{
    [System.Serializable]
    public abstract class GameFileHistoryItem
    {
        [JsonProperty("date")] public string Date { get; set; }
        [JsonProperty("time")] public string Time { get; set; }
        [JsonProperty("game_settings")] public GameSettings GameSettings { get; set; }
        [JsonProperty("time_settings")] public DuplicateTimeSettings DuplicateTimeSettings { get; set; }

        protected GameFileHistoryItem(string date, string time, GameSettings gameSettings,
            DuplicateTimeSettings timeSettings)
        {
            Date = date;
            Time = time;
            GameSettings = gameSettings;
            DuplicateTimeSettings = timeSettings;
        }

        /// <summary>
        /// DrivenGame keeps a history item only when this returns true for the mode being asked
        /// about.
        /// </summary>
        public abstract bool @is(PreciseTrainingMode preciseTrainingMode);
        /// <summary>
        /// gameTotalPoints is the game's total score from DrivenGame; only the free-training
        /// container uses it.
        /// </summary>
        public abstract GameScoreContainer CreateGameScoreContainer(int gameTotalPoints);
    }

    [System.Serializable]
    public class GameFileHistoryItemFreeTraining : GameFileHistoryItem
    {
        [JsonProperty("player_score")] public int PlayerScore { get; set; }

        public GameFileHistoryItemFreeTraining(string date, string time, GameSettings gameSettings,
            DuplicateTimeSettings timeSettings, int playerScore)
            : base(date, time, gameSettings, timeSettings)
        {
            PlayerScore = playerScore;
        }

        /// <summary>
        /// Strictly greater, so equal scores return false and the earlier record keeps its place.
        /// </summary>
        public static bool HasBetterScoreThan(GameFileHistoryItemFreeTraining @this, GameFileHistoryItemFreeTraining other)
        {
            return @this.PlayerScore > other.PlayerScore;
        }

        public override bool @is(PreciseTrainingMode preciseTrainingMode)
        {
            return preciseTrainingMode == PreciseTrainingMode.FREE_TRAINING;
        }

        public override GameScoreContainer CreateGameScoreContainer(int gameTotalPoints)
        {
            // The third argument is passed as null, and the game's total points go in next to the
            // player's score.
            return new FreeTrainingGameScoreContainer(GameSettings, DuplicateTimeSettings, null, gameTotalPoints,
                PlayerScore);
        }
    }

    /// <summary>
    /// Result of a topping challenge. A hinted TalreLia topping keeps only ToppingScore, while a
    /// classic topping keeps only its times; the unused fields hold -1.
    /// </summary>
    [System.Serializable]
    public class GameFileHistoryItemTopping : GameFileHistoryItem
    {
        [JsonProperty("average_time_ms")] public long AverageTimeMs { get; set; }
        [JsonProperty("topping_score")] public float ToppingScore { get; set; }
        [JsonProperty("total_time_ms")] public long TotalTimeMs { get; set; }
        [JsonProperty("is_talrelia_topping")] public bool IsTalreLiaTopping { get; set; }

        /// <summary>
        /// Classic topping: times are kept and ToppingScore is set to -1.
        /// </summary>
        public GameFileHistoryItemTopping(string date, string time, GameSettings gameSettings,
            DuplicateTimeSettings timeSettings, long averageTimeMs, long totalTimeMs)
            : this(date, time, gameSettings, timeSettings,
                -1, averageTimeMs, totalTimeMs, false)
        {
        }

        /// <summary>
        /// Hinted topping: only the score is kept and both times are set to -1.
        /// </summary>
        public GameFileHistoryItemTopping(string date, string time, GameSettings gameSettings,
            DuplicateTimeSettings timeSettings, float toppingScore)
            : this(date, time, gameSettings, timeSettings, toppingScore,
                -1L, -1L, true)
        {
        }

        private GameFileHistoryItemTopping(string date, string time, GameSettings gameSettings,
            DuplicateTimeSettings timeSettings, float toppingScore, long averageTimeMs, long totalTimeMs,
            bool isTalreLiaTopping)
            : base(date, time, gameSettings, timeSettings)
        {
            IsTalreLiaTopping = isTalreLiaTopping;
            ToppingScore = toppingScore;
            AverageTimeMs = averageTimeMs;
            TotalTimeMs = totalTimeMs;
        }

        public static bool HasBetterScoreThan(GameFileHistoryItemTopping @this, GameFileHistoryItemTopping other)
        {
            if (!@this.IsTalreLiaTopping)
            {
                return @this.TotalTimeMs < other.TotalTimeMs;
            }

            return @this.ToppingScore > other.ToppingScore;
        }

        /// <summary>
        /// The flag splits one class across two modes, so classic and hinted records are never
        /// mixed in one filtered list.
        /// </summary>
        public override bool @is(PreciseTrainingMode preciseTrainingMode)
        {
            if (!IsTalreLiaTopping)
            {
                return preciseTrainingMode == PreciseTrainingMode.CLASSIC_TOPPING;
            }

            return preciseTrainingMode == PreciseTrainingMode.TALRELIA_TOPPING;
        }

        /// <summary>
        /// The classic container receives both times; the hinted one receives only ToppingScore.
        /// gameTotalPoints is not used by either.
        /// </summary>
        public override GameScoreContainer CreateGameScoreContainer(int gameTotalPoints)
        {
            if (!IsTalreLiaTopping)
            {
                return new ClassicToppingGameScoreContainer(GameSettings, DuplicateTimeSettings, null, AverageTimeMs,
                    TotalTimeMs);
            }

            return new TalreLiaToppingGameScoreContainer(GameSettings, DuplicateTimeSettings, null, ToppingScore);
        }
    }
}
