/*
 * Container for a free-training game kept in the tournament database rather than in a file. The
 * tournament storer reads the database row and passes the values to Set in a single call, which
 * fills the inherited fields together with this class's own moves history.
 */
using TalreLia.board;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json;
using System;

namespace TalreLia.save
{
    [Serializable]
    public class FreeTrainingTournamentGameStorage : TrainingGameStorage<StoredMoveResult>
    {
        /// <summary>
        /// The JSON key differs from the non-tournament container's "free_training_moves_history",
        /// so the two serialized forms are not interchangeable.
        /// </summary>
        [JsonProperty("free_training_tournament_moves_history")]
        public FreeTrainingMovesHistory FreeFreeTrainingTournamentMovesHistory { get; set; }

        /// <summary>
        /// Assigns every field in one call, so nothing is left over from an earlier state.
        /// roundsNumber lands in MovesNumber. GameFilePath is cleared and IsPathRelative is set to
        /// true. Note the order: last-move hand letters are the second argument and current hand
        /// letters the fifth.
        /// </summary>
        public void Set(BoardLetters boardLetters, HandLetters lastHistoryMoveHandLetters, SolutionsList lastHistoryMoveWordsList, int lastHistoryMoveChosenWordIndex, HandLetters handLetters, int maxScore, int roundsNumber, 
            int userScore, int userWordIndex, FreeTrainingMovesHistory movesHistory)
        {
            BoardLetters = boardLetters;
            HandLetters = handLetters;
            LastHistoryMoveHandLetters = lastHistoryMoveHandLetters;
            UserScore = userScore;
            MovesNumber = roundsNumber;
            FreeFreeTrainingTournamentMovesHistory = movesHistory;
            UserWordIndex = userWordIndex;
            LastHistoryMoveWordsList = lastHistoryMoveWordsList;
            LastHistoryMoveChosenWordIndex = lastHistoryMoveChosenWordIndex;
            MaxScore = maxScore;
            GameFilePath = null;
            IsPathRelative = true;
        }
        
    }
}
