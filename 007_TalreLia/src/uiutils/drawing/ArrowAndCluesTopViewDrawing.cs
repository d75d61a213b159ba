/*
 * Draws the overlay above the board: an optional black arrow marking the entry point and direction
 * of a word, then the clues revealed for the board page's top word. DrawArrow and CancelArrow only
 * store or clear the arrow cell; nothing is painted until the next Draw, and a row or column of -1
 * means no arrow. The clue step reads the revealed clue list and picks among a one-tile position
 * box, a full-length box, boxes in both directions, or two fading direction lines. Nothing is
 * painted while the game is paused.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils.drawing;

using TalreLia.tools;
using SkiaSharp;

public sealed class ArrowAndCluesTopViewDrawing : BoardTopViewDrawing
{
    /// <summary>
    /// The arrow shaft plus head spans two tile sides.
    /// </summary>
    private const int ARROW_LENGTH_TILE_FACTOR = 2;
    private DirectionHelper.Direction arrowDirection;
    /// <summary>
    /// The gradient runs from blue to transparent and is used for the fading tails drawn by
    /// DrawClueDirection.
    /// </summary>
    private readonly SKColor[] directionColorsGradient = new SKColor[2];
    private readonly float[] directionGradientPosition = new float[2];
    /// <summary>
    /// Both indices must be above -1 for Draw to paint the arrow.
    /// </summary>
    private int arrowLineIndex = -1;
    private int arrowColIndex = -1;

    public ArrowAndCluesTopViewDrawing()
    {
        this.directionColorsGradient[0] = SKColors.Blue;
        this.directionColorsGradient[1] = SKColors.Transparent;
        this.directionGradientPosition[0] = 0.4f;
        this.directionGradientPosition[1] = 1.0f;
    }

    public void DrawArrow(int lineIndex, int colIndex, DirectionHelper.Direction direction)
    {
        this.arrowLineIndex = lineIndex;
        this.arrowColIndex = colIndex;
        this.arrowDirection = direction;
    }

    /// <summary>
    /// Only the indices are cleared; the stale direction is ignored until DrawArrow sets a new
    /// cell.
    /// </summary>
    public void CancelArrow()
    {
        this.arrowLineIndex = -1;
        this.arrowColIndex = -1;
    }

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);

        // The pause check comes after base.Draw, so the base drawing still runs while paused.
        if (BoardPage is { IsGameInPause: true })
        {
            return;
        }

        var tileSide = GetTileSide(baseWidth, baseHeight);

        if (this.arrowLineIndex > -1 && this.arrowColIndex > -1)
        {
            var x = LayoutTool.GetTilePositionInBoard(tileSide, this.arrowColIndex);
            var y = LayoutTool.GetTilePositionInBoard(tileSide, this.arrowLineIndex);
            // The arrow starts at the centre of its tile; with tileSide 40 and a tile at x=0,
            // xStarting is 20.
            var xStarting = (int)Math.Round(x + (tileSide * 0.5));
            var yStarting = (int)Math.Round(y + (tileSide * 0.5));
            // With tileSide 40, a horizontal arrow from (20,20) ends at (100,20), and the shaft
            // stops at (90,20) so the triangle head covers the tip.
            var arrowLength = tileSide * ARROW_LENGTH_TILE_FACTOR;
            var xEnding = xStarting + (this.arrowDirection == DirectionHelper.Direction.HORIZONTAL ? arrowLength : 0);
            var yEnding = yStarting + (this.arrowDirection == DirectionHelper.Direction.VERTICAL ? arrowLength : 0);
            var xBasisTriangle = xEnding - (this.arrowDirection == DirectionHelper.Direction.HORIZONTAL ? (tileSide * 0.25) : 0);
            var yBasisTriangle = yEnding - (this.arrowDirection == DirectionHelper.Direction.VERTICAL ? (tileSide * 0.25) : 0);
            // draws arrow horizontally from left to right or vertically from top to bottom
            canvas.DrawLine(xStarting, yStarting,
                xBasisTriangle, yBasisTriangle,
                StandardStrokeThickness(tileSide), SKColors.Black);

            // The four scales place the head's base corners 0.3 tile behind the tip and 0.15 tile
            // to each side. For a horizontal arrow with tileSide 40 and tip (100,20), the corners
            // are (88,14) and (88,26); for a vertical arrow they are (106,y-12) and (94,y-12).
            var scale1 = tileSide * (this.arrowDirection == DirectionHelper.Direction.HORIZONTAL ? 0.3f : -0.15f);
            var xTriangle1 = xEnding - scale1;

            var scale2 = tileSide * (this.arrowDirection == DirectionHelper.Direction.VERTICAL ? 0.3f : 0.15f);
            var yTriangle1 = yEnding - scale2;

            var scale3 = tileSide * (this.arrowDirection == DirectionHelper.Direction.HORIZONTAL ? 0.3f : 0.15f);
            var xTriangle2 = xEnding - scale3;

            var scale4 = tileSide * (this.arrowDirection == DirectionHelper.Direction.VERTICAL ? 0.3f : -0.15f);
            var yTriangle2 = yEnding - scale4;

            DrawTriangle(canvas, xTriangle1, yTriangle1, xTriangle2, yTriangle2, xEnding, yEnding);
        }
        
        // Clues are drawn whether or not an arrow is set; BoardPage is null when the current page
        // is not a board page.
        if (BoardPage != null)
        {
            TryDrawClues(BoardPage, canvas, tileSide);
        }
    }

    /// <summary>
    /// Every clue depends on POSITION being revealed and on a top word existing. The position box
    /// is always drawn first. Adding LENGTH draws the full word box, in the word's direction if
    /// DIRECTION is also known, or in both directions if it is not. DIRECTION without LENGTH draws
    /// the fading direction lines.
    /// </summary>
    private void TryDrawClues(BoardPage boardPage, BaseCanvas canvas, double tileSide)
    {
        var clueList = boardPage.RevealedClues; 
        if (!clueList.Contains(ClueType.POSITION))
        {
            return;
        }

        var topWord = boardPage.TopWord;
        // Position
        if (topWord == null)
        {
            return;
        }
        
        DrawCluePositionOrLength(canvas, topWord, length: 1, drawBothDirections: false, tileSide);

        if (clueList.Contains(ClueType.DIRECTION))
        {
            if (clueList.Contains(ClueType.LENGTH))
            {
                // Length
                DrawCluePositionOrLength(canvas, topWord, topWord.Word.Length, drawBothDirections: false, tileSide);
            }
            else
            {
                DrawClueDirection(canvas, topWord, tileSide);
            }
        }
        else if (clueList.Contains(ClueType.LENGTH))
        {
            // Length
            DrawCluePositionOrLength(canvas, topWord, topWord.Word.Length, drawBothDirections: true, tileSide);
        }
    }

    /// <summary>
    /// Forwards to the base overload without overall sizes, so every box drawn here uses the
    /// HIGHLIGHT_CLUE style.
    /// </summary>
    private static void DrawCluePositionOrLength(BaseCanvas canvas, NewWord topWord, int length, bool drawBothDirections, double tileSide)
    {
        var startingSquare = topWord.StartingSquare;
        var direction = topWord.Direction;
        if (drawBothDirections)
        {
            DrawCluePositionOrLength(canvas, startingSquare, DirectionHelper.Direction.HORIZONTAL, length, tileSide);
            DrawCluePositionOrLength(canvas, startingSquare, DirectionHelper.Direction.VERTICAL, length, tileSide);
            return;
        }

        DrawCluePositionOrLength(canvas, startingSquare, direction, length, tileSide);
    }

    /// <summary>
    /// Draws two parallel lines along the word direction, one on each side of the starting tile.
    /// Each starts at the tile's middle, runs solid for 1.5 tiles, then fades over one more tile
    /// through the blue-to-transparent gradient.
    /// </summary>
    private void DrawClueDirection(BaseCanvas canvas, NewWord topWord, double tileSide)
    {
        var startingSquare = topWord.StartingSquare;
        var direction = topWord.Direction;
        var strokeThickness = StandardStrokeThickness(tileSide);
        var strokeThicknessHalf = (strokeThickness / 2.0);
        // Offsets each line outside the tile by a stroke plus the grid spacing, less half a
        // stroke. With tileSide 40 the stroke is 4, so the offset is 2 plus the spacing.
        var widthToRemove = (strokeThickness + LayoutTool.BoardGridViewColumnSpacing) - strokeThicknessHalf;
        var x = LayoutTool.GetTilePositionInBoard(tileSide, startingSquare.ColIndex);
        var y = LayoutTool.GetTilePositionInBoard(tileSide, startingSquare.LineIndex);
        var xStart1 = x + (direction == DirectionHelper.Direction.HORIZONTAL ? (tileSide * 0.5) : -widthToRemove);
        var yStart1 = y + (direction == DirectionHelper.Direction.VERTICAL ? (tileSide * 0.5) : -widthToRemove);
        // For a horizontal word with tileSide 40 and x=0, the solid part spans x 20 to 80 and the
        // fading part 80 to 140.
        var xEnd1 = xStart1 + (direction == DirectionHelper.Direction.HORIZONTAL ? (tileSide * 1.5) : 0);
        var yEnd1 = yStart1 + (direction == DirectionHelper.Direction.VERTICAL ? (tileSide * 1.5) : 0);
        var xEnd2 = xStart1 + (direction == DirectionHelper.Direction.HORIZONTAL ? (tileSide * 2.5) : 0);
        var yEnd2 = yStart1 + (direction == DirectionHelper.Direction.VERTICAL ? (tileSide * 2.5) : 0);

        var xStart2 = x + (direction == DirectionHelper.Direction.HORIZONTAL ? (tileSide * 0.5) : (tileSide + widthToRemove));
        var yStart2 = y + (direction == DirectionHelper.Direction.VERTICAL ? (tileSide * 0.5) : (tileSide + widthToRemove));
        var xEnd3 = xStart2 + (direction == DirectionHelper.Direction.HORIZONTAL ? (tileSide * 1.5) : 0);
        var yEnd3 = yStart2 + (direction == DirectionHelper.Direction.VERTICAL ? (tileSide * 1.5) : 0);
        var xEnd4 = xStart2 + (direction == DirectionHelper.Direction.HORIZONTAL ? (tileSide * 2.5) : 0);
        var yEnd4 = yStart2 + (direction == DirectionHelper.Direction.VERTICAL ? (tileSide * 2.5) : 0);

        // These points are the gradient's start and end, so the fade follows each tail segment
        // exactly.
        var pos1 = new SKPoint((float)xEnd1, (float)yEnd1);
        var pos2 = new SKPoint((float)xEnd2, (float)yEnd2);
        var pos3 = new SKPoint((float)xEnd3, (float)yEnd3);
        var pos4 = new SKPoint((float)xEnd4, (float)yEnd4);

        canvas.DrawLine(xStart1, yStart1, xEnd1, yEnd1, strokeThickness, defaultClueColor);
        canvas.DrawLine(xStart2, yStart2, xEnd3, yEnd3, strokeThickness, defaultClueColor);
        canvas.DrawGradientLine(xEnd1, yEnd1, xEnd2, yEnd2, strokeThickness, pos1, pos2, this.directionColorsGradient);
        canvas.DrawGradientLine(xEnd3, yEnd3, xEnd4, yEnd4, strokeThickness, pos3, pos4, this.directionColorsGradient);
    }

    private static void DrawTriangle(BaseCanvas canvas, double x1, double y1, double x2, double y2, double x3, double y3)
    {
        canvas.DrawTriangle(x1, y1, x2, y2, x3, y3, SKColors.Black);
    }
}
