/*
 * Pairs a move's hand letters with its move result, both read-only.
 */
namespace TalreLia.board;

public class HistoryMove(HandLetters handLetters, MoveResult moveResult)
{
    public virtual HandLetters HandLetters { get; } = handLetters;
    public virtual MoveResult MoveResult { get; } = moveResult;
}
