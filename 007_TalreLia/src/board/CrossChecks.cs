/*
 * Stores, per board square and per direction, a map from character to int; a square with an entry
 * in either direction counts as an anchor. Horizontal entries are indexed by line and keyed by
 * column, and vertical entries by column and keyed by line, so every lookup swaps its indices for
 * the vertical case. Writers (copy, Clear, add, remove) take the shared lock, while getters read
 * without it.
 */
namespace TalreLia.board;

using System.Linq;

public sealed class CrossChecks
{
    /// <summary>
    /// Taken by the copy constructor, Clear, AddCrossCheckAtSquare and RemoveCrossCheckAt; the
    /// getters and anchor checks do not take it.
    /// </summary>
    private object CrossChecksLock { get; } = new();
    /// <summary>
    /// Fixed at 15 entries; every loop runs to utils.Constants.BOARD_SIDE_TILES_NUMBER, so the two must agree or
    /// indexing throws.
    /// </summary>
    private Dictionary<int, Dictionary<char, int>>[] HorizontalCrossChecks { get; } = new Dictionary<int, Dictionary<char, int>>[15];
    /// <summary>
    /// Indexed by column index and keyed by line index, the reverse of the horizontal array.
    /// </summary>
    private Dictionary<int, Dictionary<char, int>>[] VerticalCrossChecks { get; } = new Dictionary<int, Dictionary<char, int>>[15];

    public CrossChecks()
    {
        this.Clear();
    }

    public CrossChecks(CrossChecks crossChecks)
    {
        // Locks the source so it cannot be cleared or edited mid-copy; each row dictionary is new,
        // but the inner char maps are the same instances as the source's.
        lock (crossChecks.CrossChecksLock)
        {
            for (var i = 0; i < utils.Constants.BOARD_SIDE_TILES_NUMBER; i++)
            {
                this.HorizontalCrossChecks[i] =
                    crossChecks.HorizontalCrossChecks[i]
                        .ToDictionary(
                            entry => entry.Key,
                            entry => entry.Value);
                this.VerticalCrossChecks[i] = 
                    crossChecks.VerticalCrossChecks[i]
                        .ToDictionary(
                            entry => entry.Key,
                            entry => entry.Value);
            }
        }
    }

    private int Numbers
    {
        get
        {
            // Scans all 15x15 squares and counts those anchored in either direction.
            var totalAnchors = 0;
            for (var i = 0; i < utils.Constants.BOARD_SIDE_TILES_NUMBER; i++)
                for (var j = 0; j < utils.Constants.BOARD_SIDE_TILES_NUMBER; j++)
                    if (this.IsAnchor(i, j))
                        totalAnchors += 1;
            return totalAnchors;
        }
    }

    public void Clear()
    {
        lock (this.CrossChecksLock)
        {
            for (var i = 0; i < utils.Constants.BOARD_SIDE_TILES_NUMBER; i++)
            {
                // Every row gets a fresh empty dictionary; the parameterless constructor relies on
                // this to fill both arrays, which start as nulls.
                this.HorizontalCrossChecks[i] = [];
                this.VerticalCrossChecks[i] = [];
            }
        }
    }

    /// <summary>
    /// Returns the stored row itself, so changes made by the caller go straight into this object
    /// without the lock.
    /// </summary>
    public Dictionary<int, Dictionary<char, int>> GetCrossCheck(int lineColIndex, DirectionHelper.Direction direction)
    {
        if (direction == DirectionHelper.Direction.HORIZONTAL)
            return this.HorizontalCrossChecks[lineColIndex];
        else
            return this.VerticalCrossChecks[lineColIndex];
    }

    public void AddCrossCheckAtSquare(int lineIndex, int colIndex, DirectionHelper.Direction direction,
        Dictionary<char, int> scoreFromCharacter)
    {
        // Example: square (3, 7) horizontal is stored at HorizontalCrossChecks[3][7], vertical at
        // VerticalCrossChecks[7][3].
        var lineColInLineToAddCrossCheck = direction == DirectionHelper.Direction.HORIZONTAL ? lineIndex : colIndex;
        var lineColToAddCrossCheck = direction == DirectionHelper.Direction.HORIZONTAL ? colIndex : lineIndex;
        var toAddIn = direction == DirectionHelper.Direction.HORIZONTAL
            ? this.HorizontalCrossChecks
            : this.VerticalCrossChecks;

        lock (this.CrossChecksLock)
            toAddIn[lineColInLineToAddCrossCheck].Add(lineColToAddCrossCheck, scoreFromCharacter);
    }

    public void RemoveCrossCheckAt(Square square, DirectionHelper.Direction direction)
    {
        lock (this.CrossChecksLock)
        {
            // Removing a square with no entry leaves the row unchanged.
            if (direction == DirectionHelper.Direction.HORIZONTAL)
                this.HorizontalCrossChecks[square.LineIndex].Remove(square.ColIndex);
            else
                this.VerticalCrossChecks[square.ColIndex].Remove(square.LineIndex);
        }
    }

    public void RemoveCrossCheckAt(SquareMove square)
    {
        this.RemoveCrossCheckAt(square, square.Direction);
        // Clears the square in both its move direction and the orthogonal one.
        this.RemoveCrossCheckAt(square, DirectionHelper.GetOrthogDirection(square.Direction));
    }

    public bool IsAnchor(int lineIndex, int colIndex)
    {
        // Anchored if either direction has an entry; the vertical lookup passes column first to
        // match that array's layout.
        return (GetCrossCheckValue(this.HorizontalCrossChecks, lineIndex, colIndex) != null)
               || (GetCrossCheckValue(this.VerticalCrossChecks, colIndex, lineIndex) != null);
    }

    public bool IsAnchor(int lineIndex, int colIndex, DirectionHelper.Direction direction)
    {
        var crossChecks = direction == DirectionHelper.Direction.HORIZONTAL
            ? this.HorizontalCrossChecks
            : this.VerticalCrossChecks;
        var lineColInLineToCheckAnchor = direction == DirectionHelper.Direction.HORIZONTAL ? lineIndex : colIndex;
        var lineColToCheckAnchor = direction == DirectionHelper.Direction.HORIZONTAL ? colIndex : lineIndex;
        return GetCrossCheckValue(crossChecks, lineColInLineToCheckAnchor, lineColToCheckAnchor) != null;
    }

    private Dictionary<char, int> GetCrossCheckValue(Dictionary<int, Dictionary<char, int>>[] crossChecks, int lineIndex,
        int colIndex)
    {
        var line = crossChecks[lineIndex];

        // Gives null for a missing square instead of throwing, which the anchor checks test for.
        return line.ContainsKey(colIndex) ? line[colIndex] : null;
    }

    public bool IsAnchor(SquareMove square)
    {
        return this.IsAnchor(square.LineIndex, square.ColIndex);
    }

    private Dictionary<char, int> GetCrossCheckAt(SquareMove squareMove)
    {
        return this.GetCrossCheckAt(squareMove.LineIndex, squareMove.ColIndex, squareMove.Direction);
    }

    public Dictionary<char, int> GetCrossCheckAt(int lineIndex, int colIndex, DirectionHelper.Direction direction)
    {
        // The indexer throws KeyNotFoundException when the square has no entry in this direction;
        // check IsAnchor(line, col, direction) first.
        if (direction == DirectionHelper.Direction.HORIZONTAL)
            return this.HorizontalCrossChecks[lineIndex][colIndex];
        else
            return this.VerticalCrossChecks[colIndex][lineIndex];
    }

    public List<int> GetSortedAnchors(int lineColIndex, DirectionHelper.Direction direction)
    {
        var anchors = new List<int>();

        // Walks i in ascending order, so the list comes out sorted; it uses the either-direction
        // anchor test, not the one for the given direction.
        for (var i = 0; i < utils.Constants.BOARD_SIDE_TILES_NUMBER; i++)
            if (this.IsAnchor(direction == DirectionHelper.Direction.HORIZONTAL ? lineColIndex : i,
                    direction == DirectionHelper.Direction.VERTICAL ? lineColIndex : i))
                anchors.Add(i);

        return anchors;
    }
}
