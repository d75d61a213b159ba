/*
 * Abstract base for a finished game's result: settings, joker flag, time settings, end time, user
 * and maximum scores, round counts and whether letters were selected. Newtonsoft.Json writes each
 * property under a fixed snake_case key. IsValid is left out of the JSON and is true only when
 * both GameSettings and DuplicateTimeSettings are non-null.
 */
using System;
using Newtonsoft.Json;
using TalreLia.game;

namespace TalreLia.utils
{
    [Serializable]
    public abstract class NewOverallGameResult
    {
        /// <summary>
        /// The parameter order differs from the property order: playedRoundsNumber comes before
        /// haveLettersBeenSelected here, so positional calls must follow this list.
        /// </summary>
        protected NewOverallGameResult(GameSettings gameSettings, bool isJokerGame, DuplicateTimeSettings timeSettings, long endGameTime, int userScore, int maxScore, int roundsNumber, int playedRoundsNumber, bool haveLettersBeenSelected)
        {
            GameSettings = gameSettings;
            IsJokerGame = isJokerGame;
            DuplicateTimeSettings = timeSettings;
            EndGameTime = endGameTime;
            UserScore = userScore;
            MaxScore = maxScore;
            RoundsNumber = roundsNumber;
            PlayedRoundsNumber = playedRoundsNumber;
            HaveLettersBeenSelected = haveLettersBeenSelected;
        }

        /// <summary>
        /// These keys define the stored JSON format, so renaming one stops existing data under the
        /// old key from filling the property.
        /// </summary>
        [JsonProperty("game_settings")]
        public GameSettings GameSettings { get; set; }

        [JsonProperty("is_joker_game")]
        public bool IsJokerGame { get; set; }

        [JsonProperty("time_settings")]
        public DuplicateTimeSettings DuplicateTimeSettings { get; set; }

        [JsonProperty("end_game_time")]
        public long EndGameTime { get; set; }

        [JsonProperty("user_score")]
        public int UserScore { get; set; }

        [JsonProperty("max_score")]
        public int MaxScore { get; set; }

        [JsonProperty("rounds_number")]
        public int RoundsNumber { get; set; }

        [JsonProperty("have_letters_been_selected")]
        public bool HaveLettersBeenSelected { get; set; }

        [JsonProperty("played_rounds_number")]
        public int PlayedRoundsNumber { get; set; }

        /// <summary>
        /// A result read from JSON that lacks either settings object is reported as invalid; the
        /// other fields are not checked.
        /// </summary>
        [JsonIgnore]
        public bool IsValid => GameSettings != null && DuplicateTimeSettings != null;
    }
}
