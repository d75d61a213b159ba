/*
 * Holds the state shared by every saved game: board letters, current and last-move hand letters,
 * user score and move count. These are stored under fixed snake_case JSON keys, while the derived
 * flags stay out of the JSON.
 */
using TalreLia.board;
using TalreLia.utils;
using Newtonsoft.Json;

namespace TalreLia.save
{
    [Serializable]
    public abstract class GameStorage<Smr> : IGameStorage where Smr : BaseStoredMoveResult {

        [JsonProperty("board_letters")]
        public BoardLetters BoardLetters { get; set; }

        [JsonProperty("hand_letters")]
        public HandLetters HandLetters { get; set; }

        [JsonProperty("last_history_move_hand_letters")]
        public HandLetters LastHistoryMoveHandLetters { get; set; }

        [JsonProperty("user_score")]
        public int UserScore { get; set; }

        [JsonProperty("moves_number")]
        public int MovesNumber { get; set; }

        /// <summary>
        /// Defaults to true; subclasses may override it.
        /// </summary>
        [JsonIgnore]
        public virtual bool HasLastHistoryMoveData => true;

        /// <summary>
        /// Requires BoardLetters to be set. A container that was created fresh and never filled has
        /// null BoardLetters, so reading this throws.
        /// </summary>
        [JsonIgnore]
        public bool AreBoardLettersValid => BoardLetters.IsValid;

        public abstract MoveResult BuildMoveResult();

    }

}
