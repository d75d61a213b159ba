/*
 * Holds a single history step, the last played move (its hand and move result), plus a round
 * counter, and is written to JSON as last_history_move and round_num. AddMove replaces that step
 * and increments the counter, so earlier moves are not kept. ChooseWordAt and ChooseWord set the
 * chosen word on the last result and assert that a move exists. The copy constructor builds new
 * HandLetters and MoveResult instances from the source.
 */
using Newtonsoft.Json;

using static TalreLia.board.LettersHelper;

namespace TalreLia.board;

[Serializable]
public sealed class WordsHistory
{
    public WordsHistory()
    {
    }

    /// <summary>
    /// A source with no last move leaves LastHistoryMove null; a null hand stays null.
    /// </summary>
    public WordsHistory(WordsHistory wordsHistory)
    {
        HistoryMove lastHistoryMove = wordsHistory.LastHistoryMove;
        if (lastHistoryMove != null)
        {
            HandLetters handLetters = lastHistoryMove.HandLetters == null ? null : new(lastHistoryMove.HandLetters);
            LastHistoryMove = new(handLetters, new(lastHistoryMove.MoveResult));
        }

        RoundNumber = wordsHistory.RoundNumber;
    }

    public WordsHistory(HistoryMove lastHistoryMove, int roundNumber)
    {
        LastHistoryMove = lastHistoryMove;
        RoundNumber = roundNumber;
    }

    [JsonProperty("last_history_move")]
    public HistoryMove LastHistoryMove { get; set; }

    [JsonProperty("round_num")]
    public int RoundNumber { get; set; }

    /// <summary>
    /// Null when no move has been recorded.
    /// </summary>
    [JsonIgnore]
    public HandLetters PreviousHand => LastHistoryMove?.HandLetters;

    [JsonIgnore]
    public NewWord LastMove => LastMoveResult?.CurrentMove;

    [JsonIgnore]
    public MoveResult LastMoveResult => LastHistoryMove?.MoveResult;

    /// <summary>
    /// Overwrites the previous move and increments RoundNumber by one.
    /// </summary>
    public void AddMove(SolutionsList bestWords, HandLetters handLetters)
    {
        LastHistoryMove = new HistoryMove(handLetters, new(bestWords));
        RoundNumber++;
    }

    public NewWord ChooseWordAt(int i)
    {
        // A move must have been added first; otherwise the assertion fails.
        tools.AssertTool.AssertNotNull(LastMoveResult);
        LastMoveResult.ChosenWordIndex = i;
        // Read after setting the index, so it reflects the result's state after the choice.
        return LastMove;
    }

    public void ChooseWord(NewWord newWord)
    {
        tools.AssertTool.AssertNotNull(LastMoveResult);
        LastMoveResult.SetWordIndexFromNewWord(newWord);
    }
}
