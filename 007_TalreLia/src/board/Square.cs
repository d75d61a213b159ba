/*
 * Represents a board position as zero-based line and column indexes, serialized to JSON as
 * "line_index" and "col_index". Equality, hashing and ordering all use only those two indexes,
 * comparing line first and then column. The static and instance helpers apply only to squares that
 * share a line or a column; any other pair trips an assertion.
 */
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json;

namespace TalreLia.board;

[Serializable]
public class Square : IComparable<Square>
{
    public Square(int lineIndex, int colIndex)
    {
        LineIndex = lineIndex;
        ColIndex = colIndex;
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    public Square(Square square) : this(square.LineIndex, square.ColIndex)
    {
    }

    public Square()
    {
    }

    [JsonProperty("line_index")]
    public int LineIndex { get; set; }

    [JsonProperty("col_index")]
    public int ColIndex { get; set; }

    /// <summary>
    /// Both indexes must lie in the half-open range from 0 to BOARD_SIDE_TILES_NUMBER.
    /// </summary>
    [JsonIgnore]
    public bool IsValid => LineIndex is >= 0 and < Constants.BOARD_SIDE_TILES_NUMBER && ColIndex is >= 0 and < Constants.BOARD_SIDE_TILES_NUMBER;

    /// <summary>
    /// Integer division picks the middle index, which is exact only when the side count is odd.
    /// </summary>
    [JsonIgnore]
    public bool IsBoardCenter => LineIndex == Constants.BOARD_SIDE_TILES_NUMBER / 2 && ColIndex == Constants.BOARD_SIDE_TILES_NUMBER / 2;

    public virtual int CompareTo(Square? other)
    {
        // Subtraction gives the ordering sign: (2,5) against (2,9) gives 0 on lines, then -4 on
        // columns. A null other throws NullReferenceException.
        var compare = LineIndex - other!.LineIndex;
        if (compare == 0)
        {
            compare = ColIndex - other.ColIndex;
        }
        return compare;
    }

    public override string ToString()
    {
        // Line letters count from Board.FirstLineLetter and columns are shown one-based, so column
        // index 4 prints as "5".
        return GetLineLetter(LineIndex) + "" + (ColIndex + 1);
    }

    protected static char GetLineLetter(int lineIndex)
    {
        return (char)(Board.FirstLineLetter + lineIndex);
    }

    public override bool Equals(object? o)
    {
        if (this == o)
        {
            return true;
        }
        // The exact runtime type must match, so a Square never equals a subclass instance at the
        // same position.
        if (o == null || GetType() != o.GetType())
        {
            return false;
        }
        var square = (Square)o;
        if (LineIndex != square.LineIndex)
        {
            return false;
        }
        return ColIndex == square.ColIndex;
    }

    public override int GetHashCode()
    {
        var result = LineIndex;
        // Example: (3,4) hashes to 31*3+4 = 97, consistent with Equals.
        result = (31 * result) + ColIndex;
        return result;
    }

    public static Square GetWordStartSquare(Square square1, Square square2)
    {
        if (square1.LineIndex == square2.LineIndex)
        {   // line
            return square1.ColIndex < (square2.ColIndex) ? square1 : square2;
        }
        if (square1.ColIndex == square2.ColIndex)
        {   // col
            return square1.LineIndex < (square2.LineIndex) ? square1 : square2;
        }
        // Squares sharing neither a line nor a column have no word start; square1 is returned if
        // the assertion does not stop execution.
        AssertTool.ShouldNotBeCalled();
        return square1;
    }

    public bool IsAfter(Square square)
    {
        if (LineIndex == square.LineIndex)
        {
            return ColIndex > square.ColIndex;
        }
        if (ColIndex == square.ColIndex)
        {
            return LineIndex > square.LineIndex;
        }
        AssertTool.ShouldNotBeCalled();
        return false;
    }
}
