using TalreLia.tools;
using Newtonsoft.Json;
using static TalreLia.board.DirectionHelper;

namespace TalreLia.board;

/**
 * Square with direction.
 */
[Serializable]
public sealed class SquareMove : Square, IComparable<SquareMove>
{
    public SquareMove(int lineIndex, int colIndex, Direction direction) : base(lineIndex, colIndex)
    {
        Direction = direction;
    }

    // empty constructor for JSON deserialization
    public SquareMove()
    {
    }

    public SquareMove(SquareMove square) : this(square, square.Direction)
    {
    }

    /// <summary>
    /// Moves along the direction by offset. Horizontal shifts the column, vertical shifts the line,
    /// and the result is never bounds-checked.
    /// </summary>
    public SquareMove(SquareMove currentSquare, int offset) : this(currentSquare.Direction == Direction.HORIZONTAL ? currentSquare.LineIndex : currentSquare.LineIndex + offset,
                  currentSquare.Direction == Direction.VERTICAL ? currentSquare.ColIndex : currentSquare.ColIndex + offset, currentSquare.Direction)
    {
    }

    public SquareMove(Square square, Direction direction) : this(square.LineIndex, square.ColIndex, direction)
    {
    }

    /// <summary>
    /// Position along the word's axis: the column for horizontal words, the line for vertical ones.
    /// </summary>
    [JsonIgnore]
    public int IndexInRowOrCol => Direction == Direction.HORIZONTAL ? ColIndex : LineIndex;

    /// <summary>
    /// Warning: this has nothing to do with IsValid() !! This method never checks position validity.
    /// Use CrossingWord.FindNextValidMove() instead.
    /// </summary>
    [JsonIgnore]
    public SquareMove PreviousSquare
    {
        get
        {
            // Steps back one square along the direction only. It can go to -1 when the square sits
            // on the first row or column.
            int lineIndex = LineIndex - (Direction == Direction.HORIZONTAL ? 0 : 1);
            int colIndex = ColIndex - (Direction == Direction.VERTICAL ? 0 : 1);
            return new SquareMove(lineIndex, colIndex, Direction);
        }
    }

    /// <summary>
    /// Warning: this has nothing to do with IsValid() !! This method never checks position validity.
    /// Use CrossingWord.FindNextValidMove() instead.
    /// </summary>
    [JsonIgnore]
    public SquareMove NextSquare
    {
        get
        {
            // Can step to BoardSize on the last row or column. Callers must check IsValid before
            // using the result.
            int lineIndex = LineIndex + (Direction == Direction.HORIZONTAL ? 0 : 1);
            int colIndex = ColIndex + (Direction == Direction.VERTICAL ? 0 : 1);
            return new SquareMove(lineIndex, colIndex, Direction);
        }
    }

    [JsonProperty("direction")]
    public Direction Direction { get; set; }

    [JsonIgnore]
    public SquareMove OrthogonalSquare => new SquareMove(this, GetOrthogDirection(Direction));

    /// <summary>
    /// * To avoid wrongly comparing vertical word with a crossing horizontal word in observer, position is compared first
    /// * Here, compare must return 1/-1 in case of equal indexes with different directions (instead of 0) to preserve hashcode consistency with .equals().
    /// see https://www.logicbig.com/tutorials/core-java-tutorial/java-util-collection/java-util-treeset.html
    /// </summary>
    public int CompareTo(SquareMove? other)
    {
        // Direction is compared before position, so every horizontal move sorts ahead of every
        // vertical one. Equal positions with different directions never compare as 0.
        if (Direction != (other!.Direction))
        {
            return Direction == Direction.HORIZONTAL ? -1 : 1;
        }
        return base.CompareTo(other);
    }

    /**
     * parse the string: either "A1" or "1A" for clockwise
     */
    public static SquareMove ParseFromStringPosition(string positionString)
    {
        // A leading digit means vertical, as in "8H". A leading letter means horizontal, as in
        // "H8". An empty string throws here.
        Direction direction = char.IsDigit(positionString[0]) ? Direction.VERTICAL : Direction.HORIZONTAL;
        int lineIndex, colIndex;
        if (direction == Direction.HORIZONTAL)
        {   // letter first
            // The letter is the line and the number is the column, whichever order they appear in.
            lineIndex = positionString[0] - Board.FirstLineLetter;
            string colIndexString = positionString.Substring(1);
            // Converts the one-based number to a zero-based index. Text that isn't a number makes
            // int.Parse throw.
            colIndex = int.Parse(colIndexString) - 1;
        }
        else
        {   // letter last
            lineIndex = positionString[positionString.Length - 1] - Board.FirstLineLetter;
            string colIndexString = positionString.Substring(0, positionString.Length - 1);
            colIndex = int.Parse(colIndexString) - 1;
        }
        return new SquareMove(lineIndex, colIndex, direction);
    }

    public SquareMove GoNext()
    {
        if (Direction == Direction.HORIZONTAL)
        {
            // Changes this instance in place and returns it for chaining. Shared references see
            // the move too.
            ColIndex++;
        }
        else
        {
            LineIndex++;
        }
        return this;
    }

    /// <summary>
    /// Doesn't check whether the index has ever been valid.
    /// </summary>
    public SquareMove GoTo(int index)
    {
        // The index is taken as given. It sets the column for horizontal moves and the line for
        // vertical ones.
        if (Direction == Direction.HORIZONTAL)
        {
            ColIndex = index;
        }
        else
        {
            LineIndex = index;
        }
        return this;
    }

    public SquareMove GoBack()
    {
        if (Direction == Direction.HORIZONTAL)
        {
            ColIndex--;
        }
        else
        {
            LineIndex--;
        }
        return this;
    }

    public override bool Equals(object? o)
    {
        if (this == o)
        {
            return true;
        }
        if (o == null || GetType() != o.GetType())
        {
            return false;
        }
        if (!base.Equals(o))
        {
            return false;
        }
        var square = (SquareMove)o;
        return Direction == square.Direction;
    }

    public override int GetHashCode()
    {
        // Folds Direction into the base hash, so this stays consistent with Equals, which also
        // compares Direction.
        var result = base.GetHashCode();
        result = (31 * result) + Direction.GetHashCode();
        return result;
    }

    /// <summary>
    /// Returns a string representation of the square. Square is a one-based coordinate system:
    /// vertical position then horizontal for ScrabbleWord.FIRST_LETTER = 'A'; second argument for
    /// ScrabbleWord.FIRST_VALUE = 1
    /// </summary>
    public override string ToString()
    {
        string s = GetLineLetter(LineIndex) + "";
        int colNumber = ColIndex + 1;
        if (Direction == Direction.HORIZONTAL)
        {   // letter first
            // Horizontal prints letter first, as "A8". Vertical prints number first, as "8A",
            // matching ParseFromStringPosition.
            s += colNumber;
        }
        else
        {   // letter last
            s = colNumber + s;
        }
        return s;
    }

    public string ToStringLineFirst()
    {
        int colNumber = ColIndex + 1;
        return GetLineLetter(LineIndex) + "" + colNumber;
    }

    public string ToStringColFirst()
    {
        return (ColIndex + 1) + "" + GetLineLetter(LineIndex);
    }

    public string ToStringSpaced()
    {
        string s = ToString();
        // Only two-character forms get a space. "A8" becomes "A 8" and vertical "8A" becomes "
        // 8A". Longer forms such as "A10" are returned as is.
        if (s.Length == 2)
        {
            s = (Direction == Direction.VERTICAL ? " " : "") + s[0] + (Direction == Direction.HORIZONTAL ? " " : "") + s[1];
        }
        return s;
    }

    public string ToTts()
    {
        // The speech forms are chosen so a text-to-speech engine pronounces the line letter as its
        // letter name.
        string letter = GetTtsLineLetter(LineIndex);
        string colNumber = GetTtsColNumber(ColIndex + 1);
        if (Direction == Direction.HORIZONTAL)
        {
            letter += " " + colNumber;
        }
        else
        {
            letter = colNumber + " " + letter;
        }
        return letter;
    }

    private static string GetTtsLineLetter(int lineIndex)
    {
        return GetLineLetter(lineIndex) switch
        {
            'A' => "ah",
            'E' => "euh",
            'H' => "hache",
            'I' => "hi",
            'K' => "ka",
            'L' => "elle",
            'M' => "aime",
            'O' => "haut",
            _ => $"{GetLineLetter(lineIndex)}",
        };
    }

    private static string GetTtsColNumber(int colNumber)
    {
        // Only column 6 on Windows gets a spelled-out form. Every other number is spoken as
        // digits.
        return PlatformTool.IsWindows && colNumber == 6 ? "siss" : colNumber.ToString();
    }
}
