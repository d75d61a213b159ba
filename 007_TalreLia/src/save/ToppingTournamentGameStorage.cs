/*
 * Storage for a topping tournament game, filled by ToppingTournamentGameStorer.LoadGame from a
 * database row; its move history sits under its own JSON key, apart from the normal topping one.
 */
using TalreLia.utils;
using Newtonsoft.Json;
using SQLite;
using TalreLia.ToppingTournament;
using TalreLia.board;

namespace TalreLia.save;

[Serializable]
public class ToppingTournamentGameStorage : TrainingGameStorage<ToppingStoredMoveResult>
{
    // Properties
    [JsonProperty("topping_tournament_moves_history")]
    public ToppingMovesHistory? ToppingTournamentMovesHistory { get; set; }

    // Public methods
    public void Set(BoardLetters? boardLetters, HandLetters? lastHistoryMoveHandLetters,
        SolutionsList? lastHistoryMoveWordsList,
        int lastHistoryMoveChosenWordIndex, HandLetters? handLetters, int maxScore, int roundsNumber, int userScore,
        int userWordIndex, ToppingMovesHistory? movesHistory)
    {
        BoardLetters = boardLetters;
        HandLetters = handLetters;
        LastHistoryMoveHandLetters = lastHistoryMoveHandLetters;
        UserScore = userScore;
        // The row's round count is kept as MovesNumber.
        MovesNumber = roundsNumber;
        ToppingTournamentMovesHistory = movesHistory;
        UserWordIndex = userWordIndex;
        LastHistoryMoveWordsList = lastHistoryMoveWordsList;
        LastHistoryMoveChosenWordIndex = lastHistoryMoveChosenWordIndex;
        MaxScore = maxScore;
        // Set always clears the game file path and marks it relative, whatever was stored before.
        GameFilePath = null;
        IsPathRelative = true;
    }
}
