/*
 * Board tile grid that wraps a CommonBoardTileForegroundLayout as Content, adds a hidden highlight
 * box, and forwards updates to that layout. Selecting in a direction zeroes the tile background's
 * margin on that one side, while unselecting restores every margin at once. Each forwarding member
 * casts Content back to that type, so Content must stay the layout the constructor set.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.board;
using TalreLia.pages;
using TalreLia.uiutils.tilelayout;
using Microsoft.Maui.Graphics;
using static TalreLia.board.DirectionHelper;

namespace TalreLia.uiutils;

public partial class BoardTileForegroundLayout : HighlightableTileLayout<IBoardTileLayout> {
    public BoardTileForegroundLayout(BoardPage boardPage, int lineIndex, int colIndex, Color? tileTextColor = null) {
        Content = new CommonBoardTileForegroundLayout(boardPage, lineIndex, colIndex, tileTextColor);
        AddHighlightBoxView();
    }

    public void Update(BoardPage boardPage, int lineIndex, int colIndex, SquareMove? userWordStartSquare, Color? tileTextColor = null, double? tileSide = null) {
        ((CommonBoardTileForegroundLayout)Content).Update(boardPage, lineIndex, colIndex, userWordStartSquare, tileTextColor, tileSide);
    }

    /// <summary>
    /// Each call clears one side, so calling it for Right and then Down leaves both those margins
    /// at zero until SetUnselected. Any other Direction value leaves the margins untouched.
    /// </summary>
    public void SetSelected(Direction direction) {
        IBoardTileLayout tileLayout = ((CommonBoardTileForegroundLayout)Content).BackgroundLayout;
        switch (direction) {
            case Direction.Right:
                tileLayout.RightMargin = 0;
                break;
            case Direction.Left:
                tileLayout.LeftMargin = 0;
                break;
            case Direction.Up:
                tileLayout.TopMargin = 0;
                break;
            case Direction.Down:
                tileLayout.BottomMargin = 0;
                break;
        }
    }

    public void SetUnselected() {
        ((CommonBoardTileForegroundLayout)Content).BackgroundLayout.ResetMargin();
    }

    public void UpdateTileLayout(double? tileSide = null) {
        ((CommonBoardTileForegroundLayout)Content).UpdateTileLayout(tileSide);
    }
}
