/*
 * Tile view for one board square. Its line and column are fixed in the drawing at construction and
 * are read back from there.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.tilelayout;

namespace TalreLia.uiutils.wpf.tilelayout
{
    public class WpfBoardTileLayout : WpfOverallBoardTileLayout<BoardTileDrawing>, IBoardTileLayout
    {
        public WpfBoardTileLayout(int lineIndex, int colIndex) 
            : base(new BoardTileDrawing(lineIndex, colIndex))
        { }

        public int LineIndex => ViewDrawing.LineIndex;
        public int ColIndex => ViewDrawing.ColIndex;
    }
}
