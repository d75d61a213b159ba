/*
 * Board tile canvas view whose drawing object is created with, and reports back, the tile's line
 * and column on the board.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public class BoardTileLayout : OverallBoardTileLayout<BoardTileDrawing>, IBoardTileLayout
{
    public BoardTileLayout(int lineIndex, int colIndex) : base(new BoardTileDrawing(lineIndex, colIndex)) { }

    public int LineIndex => ViewDrawing.LineIndex;
    public int ColIndex => ViewDrawing.ColIndex;
}
