/*
 * Draws one square of the game board, identified by its line and column, on top of the tile
 * drawing of its base class. When the square holds no tile, the background comes from the bonus at
 * that position. It is painted as a flat colour, small triangles pointing in from each bonus
 * neighbour, a star on square (7,7) and, if the option is on, a two-letter bonus label. Callers
 * mark a played letter or joker through the setter methods and can request a word-insertion
 * indicator, which Draw paints after everything else so it stays on top. All sizes scale from the
 * width and height passed to Draw.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using Color = Microsoft.Maui.Graphics.Color;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils.drawing;

public abstract class OverallBoardTileDrawing : TileDrawing
{
    /// <summary>
    /// Coordinates are fixed at construction; the bonus lookups and the edge checks in
    /// DrawTriangles treat both as indices from 0 to 14.
    /// </summary>
    protected OverallBoardTileDrawing(int lineIndex, int colIndex)
    {
        LineIndex = lineIndex;
        ColIndex = colIndex;
    }

    public int LineIndex { get; }

    public int ColIndex { get; }

    /// <summary>
    /// Every board square uses the same side length from LayoutTool, so the tile width does not
    /// depend on position.
    /// </summary>
    protected override double TileWidth() => LayoutTool.GetBoardTileSide();

    /// <summary>
    /// A null tileTextColor falls back to the just-added text colour, so callers pass a colour only
    /// to override that look; isTemporary is handed on to SetTile unchanged.
    /// </summary>
    public void SetIsJustPlayed(char letter, bool isTemporary = false, Color tileTextColor = null)
    {
        SetTileTextColor(tileTextColor ?? Colors.justAddedTileTextColor);
        SetTile(letter, isTemporary);
    }

    /// <summary>
    /// Unlike SetIsJustPlayed, this also sets the background. A null backgroundColor falls back to
    /// the filled-tile colour for the given isTemporary flag, and a null jokerColor falls back to
    /// the joker text colour.
    /// </summary>
    public void SetIsPlayedJoker(char letter, bool isTemporary, Color jokerColor = null, Color backgroundColor = null)
    {
        SetTileTextColor(jokerColor ?? Colors.jokerTileTextColor);
        SetJoker(letter);
        SetBackgroundColor(backgroundColor ?? GetFilledTileColor(isTemporary));
    }

    /// <summary>
    /// Returns true only when the stored direction changes, so callers can skip a redraw otherwise.
    /// Passing the same direction twice returns false the second time. Passing null after a
    /// direction stores null and returns true, and Draw then paints no indicator even though
    /// DisplayInsertionIndicator is set.
    /// </summary>
    public bool DisplayWordInsertionIndicator(DirectionHelper.Direction? wordInsertionDirection)
    {
        if (WordInsertionIndicator != wordInsertionDirection)
        {
            WordInsertionIndicator = wordInsertionDirection;
            DisplayInsertionIndicator = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The indicator is drawn after the base tile so it lies over the letter and background. A zero
    /// or negative size, a cleared flag or a null direction each skip it.
    /// </summary>
    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);

        if (baseWidth <= 0 || baseHeight <= 0 || !DisplayInsertionIndicator)
            return;

        if (WordInsertionIndicator != null)
            canvas.DrawWordInsertionIndicator(WordInsertionIndicator.Value, baseWidth, baseHeight,
                BasePage.PlatformDependant.WordInsertionIndicatorColor);
    }

    /// <summary>
    /// Bonus colours show only on empty squares: once IsFilled is true, only the base background
    /// remains.
    /// </summary>
    protected override void DrawBackground(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.DrawBackground(canvas, baseWidth, baseHeight);

        if (IsFilled || baseWidth <= 0 || baseHeight <= 0)
            return;

        DrawBoardCaseBackground(canvas, baseWidth, baseHeight);
    }

    /// <summary>
    /// Paints, in order, the bonus colour over the whole square, the neighbour triangles, the star
    /// on (7,7) and the label, each layer covering the earlier ones. For example, a square whose
    /// own bonus is NONE but whose left neighbour is TRIPLE_WORD gets the normal colour with a
    /// triple-word triangle on its left edge.
    /// </summary>
    private void DrawBoardCaseBackground(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        var bonus = Points.GetBonusAt(LineIndex, ColIndex);
        Color caseColor;
        switch (bonus)
        {
            case Points.BoardCaseBonus.NONE:
                caseColor = Colors.GetBoardNormalTileColor;
                break;
            case Points.BoardCaseBonus.DOUBLE_LETTER:
                caseColor = Colors.boardDoubleLetterTileColor;
                break;
            case Points.BoardCaseBonus.TRIPLE_LETTER:
                caseColor = Colors.boardTripleLetterTileColor;
                break;
            case Points.BoardCaseBonus.DOUBLE_WORD:
                caseColor = Colors.boardDoubleWordTileColor;
                break;
            case Points.BoardCaseBonus.TRIPLE_WORD:
                caseColor = Colors.boardTripleWordTileColor;
                break;
            // A bonus value outside the five handled ones is reported through AssertTool, and the
            // colour is set to transparent for that case.
            default:
                AssertTool.ShouldNotBeCalled();
                caseColor = Microsoft.Maui.Graphics.Colors.Transparent;
                break;
        }
        canvas.DrawRect(0, 0, baseWidth, baseHeight, caseColor.ToSKColor());

        // The helpers take float sizes; DrawStar builds SKPoint values, which hold floats.
        DrawTriangles(canvas, (float)baseWidth, (float)baseHeight);
        if (LineIndex == 7 && ColIndex == 7)
            DrawStar(canvas, (float)baseWidth, (float)baseHeight);

        DrawBonusText(canvas, baseWidth);
    }

    /// <summary>
    /// Only squares with a bonus get a label, and the option must be enabled.
    /// </summary>
    private void DrawBonusText(BaseCanvas canvas, double tileSide)
    {
        if (!BoardPage.IsOptionEnabled(OptionsMenuItem.DISPLAY_BONUS_CASES_TEXT))
            return;

        var bonus = Points.GetBonusAt(LineIndex, ColIndex);
        // Square (7,7) never gets a label, because the star is drawn there instead.
        if (LineIndex == 7 && ColIndex == 7)
            return;

        if (bonus == Points.BoardCaseBonus.NONE)
            return;

        var bonusText = GetTextFromBonus(bonus);
        // The font is 0.32 of the tile side, e.g. 16 for a 50-unit tile. The extent is measured
        // with the same directHeight and italic flags as the font passed to DrawText, so the
        // computed position matches the drawn text.
        double fontSize = tileSide * 0.32;
        double extent = TextTool.GetTextExtent(bonusText, fontSize, directHeight: false, italic: false);

        SKPoint textPosition = TextTool.GetTextPositionInTile(tileSide, tileSide, extent, fontSize);
        canvas.DrawText(bonusText, textPosition, fontSize, SKColors.Black, TextTool.GetFont(directHeight: false, italic: false));
    }

    /// <summary>
    /// Maps each of the four bonus kinds to its two-letter label. NONE reaches the default branch,
    /// but DrawBonusText returns before calling here for NONE.
    /// </summary>
    private static string GetTextFromBonus(Points.BoardCaseBonus boardCaseBonus)
    {
        switch (boardCaseBonus)
        {
            case Points.BoardCaseBonus.DOUBLE_LETTER:
                return "LD";
            case Points.BoardCaseBonus.TRIPLE_LETTER:
                return "LT";
            case Points.BoardCaseBonus.DOUBLE_WORD:
                return "MD";
            case Points.BoardCaseBonus.TRIPLE_WORD:
                return "MT";
            default:
                AssertTool.ShouldNotBeCalled();
                return "";
        }
    }

    /// <summary>
    /// Checks the four neighbours in the order left, above, right, below. For each one inside the 0
    /// to 14 range that carries a bonus, it draws a triangle of that bonus colour on the shared
    /// edge. Neighbours with NONE match no case and draw nothing, so DrawTriangle never gets NONE
    /// from here. Edge squares skip the checks that would leave the board; square (0,0), for
    /// instance, looks only right and below.
    /// </summary>
    private void DrawTriangles(BaseCanvas canvas, float viewWidth, float viewHeight)
    {
        if (ColIndex > 0)
        {
            switch (Points.GetBonusAt(LineIndex, ColIndex - 1))
            {
                case Points.BoardCaseBonus.DOUBLE_LETTER:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.LEFT, Points.BoardCaseBonus.DOUBLE_LETTER);
                    break;

                case Points.BoardCaseBonus.TRIPLE_LETTER:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.LEFT, Points.BoardCaseBonus.TRIPLE_LETTER);
                    break;

                case Points.BoardCaseBonus.DOUBLE_WORD:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.LEFT, Points.BoardCaseBonus.DOUBLE_WORD);
                    break;

                case Points.BoardCaseBonus.TRIPLE_WORD:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.LEFT, Points.BoardCaseBonus.TRIPLE_WORD);
                    break;
            }
        }

        if (LineIndex > 0)
        {
            switch (Points.GetBonusAt(LineIndex - 1, ColIndex))
            {
                case Points.BoardCaseBonus.DOUBLE_LETTER:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.ABOVE, Points.BoardCaseBonus.DOUBLE_LETTER);
                    break;

                case Points.BoardCaseBonus.TRIPLE_LETTER:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.ABOVE, Points.BoardCaseBonus.TRIPLE_LETTER);
                    break;

                case Points.BoardCaseBonus.DOUBLE_WORD:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.ABOVE, Points.BoardCaseBonus.DOUBLE_WORD);
                    break;

                case Points.BoardCaseBonus.TRIPLE_WORD:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.ABOVE, Points.BoardCaseBonus.TRIPLE_WORD);
                    break;
            }
        }

        if (ColIndex < 14)
        {
            switch (Points.GetBonusAt(LineIndex, ColIndex + 1))
            {
                case Points.BoardCaseBonus.DOUBLE_LETTER:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.RIGHT, Points.BoardCaseBonus.DOUBLE_LETTER);
                    break;

                case Points.BoardCaseBonus.TRIPLE_LETTER:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.RIGHT, Points.BoardCaseBonus.TRIPLE_LETTER);
                    break;

                case Points.BoardCaseBonus.DOUBLE_WORD:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.RIGHT, Points.BoardCaseBonus.DOUBLE_WORD);
                    break;

                case Points.BoardCaseBonus.TRIPLE_WORD:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.RIGHT, Points.BoardCaseBonus.TRIPLE_WORD);
                    break;
            }
        }

        if (LineIndex < 14)
        {
            switch (Points.GetBonusAt(LineIndex + 1, ColIndex))
            {
                case Points.BoardCaseBonus.DOUBLE_LETTER:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.BELOW, Points.BoardCaseBonus.DOUBLE_LETTER);
                    break;

                case Points.BoardCaseBonus.TRIPLE_LETTER:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.BELOW, Points.BoardCaseBonus.TRIPLE_LETTER);
                    break;

                case Points.BoardCaseBonus.DOUBLE_WORD:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.BELOW, Points.BoardCaseBonus.DOUBLE_WORD);
                    break;

                case Points.BoardCaseBonus.TRIPLE_WORD:
                    DrawTriangle(canvas, viewWidth, viewHeight, TrianglePosition.BELOW, Points.BoardCaseBonus.TRIPLE_WORD);
                    break;
            }
        }
    }

    /// <summary>
    /// Each triangle sits on one edge, with a centred base 30% of that side long and its tip 15%
    /// into the square. For a 100 by 100 square, LEFT gives (0,35), (15,50), (0,65) and BELOW gives
    /// (35,100), (65,100), (50,85).
    /// </summary>
    private void DrawTriangle(BaseCanvas canvas, float viewWidth, float viewHeight,
        TrianglePosition position, Points.BoardCaseBonus neighborCaseBonus)
    {
        float x0, y0, x1, y1, x2, y2;
        switch (position)
        {
            case TrianglePosition.LEFT:
                x0 = x2 = 0;
                x1 = 0.15f * viewWidth;
                y0 = (viewHeight - 0.3f * viewHeight) * 0.5f;
                y1 = viewHeight * 0.5f;
                y2 = (viewHeight + 0.3f * viewHeight) * 0.5f;
                break;

            case TrianglePosition.ABOVE:
                x0 = (viewWidth - 0.3f * viewWidth) * 0.5f;
                x1 = viewWidth * 0.5f;
                x2 = (viewWidth + 0.3f * viewWidth) * 0.5f;
                y0 = y2 = 0;
                y1 = 0.15f * viewHeight;
                break;

            case TrianglePosition.RIGHT:
                x0 = x2 = viewWidth;
                x1 = viewWidth - 0.15f * viewWidth;
                y0 = (viewHeight - 0.3f * viewHeight) * 0.5f;
                y1 = viewHeight * 0.5f;
                y2 = (viewHeight + 0.3f * viewHeight) * 0.5f;
                break;

            case TrianglePosition.BELOW:
                x0 = (viewWidth - 0.3f * viewWidth) * 0.5f;
                x1 = (viewWidth + 0.3f * viewWidth) * 0.5f;
                x2 = viewWidth * 0.5f;
                y0 = y1 = viewHeight;
                y2 = viewHeight - 0.15f * viewHeight;
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(position), position, null);
        }

        // The colour comes from the neighbour's bonus, not this square's, and matches the flat
        // colour that neighbour paints when it is empty.
        Color color;
        switch (neighborCaseBonus)
        {
            case Points.BoardCaseBonus.DOUBLE_LETTER:
                color = Colors.boardDoubleLetterTileColor;
                break;
            case Points.BoardCaseBonus.TRIPLE_LETTER:
                color = Colors.boardTripleLetterTileColor;
                break;
            case Points.BoardCaseBonus.DOUBLE_WORD:
                color = Colors.boardDoubleWordTileColor;
                break;
            case Points.BoardCaseBonus.TRIPLE_WORD:
                color = Colors.boardTripleWordTileColor;
                break;
            case Points.BoardCaseBonus.NONE:
                AssertTool.ShouldNotBeCalled();
                color = Microsoft.Maui.Graphics.Colors.Transparent;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(neighborCaseBonus), neighborCaseBonus, null);
        }
        canvas.DrawTriangle(x0, y0, x1, y1, x2, y2, color.ToSKColor());
    }

    /// <summary>
    /// Ten points alternate between outer tips and inner corners, mirrored about the vertical
    /// centre line (x6 to x9 are viewWidth minus x4 to x1). On a 100 by 100 square the path runs
    /// (50,6), (39,39), (4,39), (32,60), (22,94), (50,73), (78,94), (68,60), (96,39), (61,39).
    /// </summary>
    private static void DrawStar(BaseCanvas canvas, float viewWidth, float viewHeight)
    {
        float x0 = viewWidth * 0.5f;
        float x1 = viewWidth * 0.39f;
        float x2 = viewWidth * 0.04f;
        float x3 = viewWidth * 0.32f;
        float x4 = viewWidth * 0.22f;
        float x5 = x0;
        float x6 = viewWidth - x4;
        float x7 = viewWidth - x3;
        float x8 = viewWidth - x2;
        float x9 = viewWidth - x1;
        float y0 = viewHeight * 0.06f;
        float y1 = viewHeight * 0.39f;
        float y2 = y1;
        float y3 = viewHeight * 0.6f;
        float y4 = viewHeight * 0.94f;
        float y5 = viewHeight * 0.73f;
        float y6 = y4;
        float y7 = y3;
        float y8 = y2;
        float y9 = y1;
        var p0 = new SKPoint(x0, y0);
        var p1 = new SKPoint(x1, y1);
        var p2 = new SKPoint(x2, y2);
        var p3 = new SKPoint(x3, y3);
        var p4 = new SKPoint(x4, y4);
        var p5 = new SKPoint(x5, y5);
        var p6 = new SKPoint(x6, y6);
        var p7 = new SKPoint(x7, y7);
        var p8 = new SKPoint(x8, y8);
        var p9 = new SKPoint(x9, y9);
        canvas.DrawPath(SKColors.Black, [p0, p1, p2, p3, p4, p5, p6, p7, p8, p9]);
    }

    /// <summary>
    /// The edge of the square on which a neighbour triangle is drawn.
    /// </summary>
    private enum TrianglePosition
    {
        LEFT,
        ABOVE,
        RIGHT,
        BELOW
    }
}
