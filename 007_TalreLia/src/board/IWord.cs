/*
 * Describes a word placed on the board: its text, points, which letters are jokers, its first and
 * last squares, and its direction. Points is the only member that can be set.
 */
using System.Collections.Generic;

namespace TalreLia.board;

public interface IWord
{

    public string Word { get; }

    public int Points { get; set; }

    public bool ContainsJoker { get; }

    public List<int> JokerReplacementLettersIndices { get; }

    public SquareMove StartingSquare { get; }

    public SquareMove LastSquare { get; }

    public DirectionHelper.Direction Direction { get; }

}
