/*
 * Foreground layer of the board, where each cell is a BoardTileForegroundLayout showing a letter
 * and its state. The methods here find a tile by line and column and forward update, selection and
 * touch changes to it.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils.tilelayout;

namespace TalreLia.uiutils;

/**
 * This grid displays foreground layout for each board tile (i.e. text, canceled/joker/... icons)
 */
public class BoardLettersGrid : BoardGrid {

    public View BoardTileToDisplayBubble => GetTileAt(6, 7);
    
    protected override View InstantiateTile(BoardPage boardPage, int lineIndex, int colIndex, Color tileTextColor = null)
    {
        return new BoardTileForegroundLayout(boardPage, lineIndex, colIndex, tileTextColor);
    }

    /// <summary>
    /// Re-reads the board letter for one square and redraws it, passing the explicit tile side
    /// through.
    /// </summary>
    public void Update(BoardPage boardPage, int lineIndex, int colIndex, double tileSide, SquareMove userWordStartSquare, Color tileTextColor = null) {
        ((BoardTileForegroundLayout)GetTileAt(lineIndex, colIndex))?.Update(boardPage, lineIndex, colIndex, userWordStartSquare, tileTextColor, tileSide);
    }

    protected override void UpdateTile(View tile) {
        ((BoardTileForegroundLayout)tile).UpdateTileLayout();
    }

    /// <summary>
    /// Selection carries the word direction so the tile can show which way the word runs.
    /// </summary>
    public void SetSelected(SquareMove square, bool selected) {
        var layout = (BoardTileForegroundLayout)GetTileAt(square.LineIndex, square.ColIndex);
        if (layout == null)
        {
            return;
        }
        if (selected) {
            layout.SetSelected(square.Direction);
        } else {
            layout.SetUnselected();
        }
    }

    public void SetTouched(Square square, bool touched) {
        // Invalid squares are skipped silently; for valid ones a missing tile is asserted instead.
        if (square.IsValid) {
            var layout = (BoardTileForegroundLayout) GetTileAt(square.LineIndex, square.ColIndex);
            AssertTool.AssertNotNull(layout);
            if (touched) {
                layout.SetTouched();
            } else {
                layout.SetUntouched();
            }
        }
    }
}
