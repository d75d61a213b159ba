/*
 * Shared base for board overlays. It exposes the current page as a BoardPage, derives the tile
 * side and stroke width from the view size, and draws a rounded box around a run of tiles. The box
 * style depends on whether an overall canvas size is passed, on online mode and on the
 * quiet-highlight setting.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils.drawing;

using TalreLia.utils;
using SkiaSharp;
using SkiaSharp.Views.Maui;

/**
 * Draws the static elements related to the board (e.g.: clues)
 */
public class BoardTopViewDrawing : ViewDrawing
{
    /// <summary>
    /// Static and mutable, so one value is shared by every instance and subclass.
    /// </summary>
    protected static SKColor defaultClueColor = SKColors.Blue;
    private static readonly SKColor DefaultHighlightColor = Colors.TopHighlightBorderColor.ToSKColor();

    protected static BoardPage? BoardPage => BasePage as BoardPage;

    /// <summary>
    /// A stroke is a tenth of a tile, rounded: tileSide 40 gives 4.
    /// </summary>
    protected static int StandardStrokeThickness(double tileSide) => (int)Math.Round(tileSide * 0.1f);

    protected static double GetTileSide(double baseWidth, double baseHeight)
    {
        var minSize = Math.Min(baseWidth, baseHeight);
        // When either dimension is zero or negative, the size-free overload is used instead.
        return minSize > 0 ? LayoutTool.GetBoardTileSide(minSize) : LayoutTool.GetBoardTileSide();
    }

    internal static void DrawCluePositionOrLength(BaseCanvas canvas, Square startingSquare, DirectionHelper.Direction direction, int length, double tileSide, double? overallWidth = null, double? overallHeight = null, Color? highlightColor = null)
    {
        HighlightType highlightType;
        // Without an overall size, the box is always a clue highlight; with one, online mode takes
        // precedence over the quiet setting.
        if (overallWidth == null || overallHeight == null)
        {
            highlightType = HighlightType.HIGHLIGHT_CLUE;
        }
        else if (BasePage.IsInOnlineMode)
        {
            highlightType = HighlightType.BATTLE_WORD_SURROUND;
        }
        else if (BoardPage.ShouldHighlightTopQuietly)
        {
            // Reached only with both sizes given outside online mode, so the current page must be
            // a BoardPage here.
            highlightType = HighlightType.TINY_WORD_SURROUND;
        }
        else
        {
            highlightType = HighlightType.DARKEN_BACKGROUND;
        }
        
        var strokeThickness = highlightType switch
        {
            HighlightType.TINY_WORD_SURROUND => 2,
            HighlightType.BATTLE_WORD_SURROUND => 6,
            HighlightType.DARKEN_BACKGROUND or HighlightType.HIGHLIGHT_CLUE => StandardStrokeThickness(tileSide),
            _ => throw new ArgumentOutOfRangeException()
        };

        // Padding is the stroke width, plus the grid spacing for the darken and clue styles, so
        // the outline clears the tile gaps.
        double padding = strokeThickness;
        switch (highlightType)
        {
            case HighlightType.TINY_WORD_SURROUND:
            case HighlightType.BATTLE_WORD_SURROUND:
                padding += 0;
                break;
            case HighlightType.DARKEN_BACKGROUND:
            case HighlightType.HIGHLIGHT_CLUE:
                padding += LayoutTool.BoardGridViewColumnSpacing;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        double radius;
        switch (highlightType)
        {
            case HighlightType.TINY_WORD_SURROUND:
            case HighlightType.BATTLE_WORD_SURROUND:
                radius = TileDrawing.GetCornersRadius(tileSide);
                break;
            case HighlightType.DARKEN_BACKGROUND:
            case HighlightType.HIGHLIGHT_CLUE:
                radius = tileSide / Constants.CornerPositionClueTileSideScale;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        // The box spans length tiles with the gaps between them, plus padding on both sides. With
        // tileSide 40, spacing 2, stroke 4 and length 3 horizontally, padding is 6, width is
        // 3*42-2+12=136 and height is 52.
        double x = LayoutTool.GetTilePositionInBoard(tileSide, startingSquare.ColIndex) - padding;
        double y = LayoutTool.GetTilePositionInBoard(tileSide, startingSquare.LineIndex) - padding;
        var width = ((tileSide + LayoutTool.BoardGridViewColumnSpacing) * (direction == DirectionHelper.Direction.HORIZONTAL ? length : 1)) - LayoutTool.BoardGridViewColumnSpacing + (padding * 2);
        var height = ((tileSide + LayoutTool.BoardGridViewColumnSpacing) * (direction == DirectionHelper.Direction.VERTICAL ? length : 1)) - LayoutTool.BoardGridViewColumnSpacing + (padding * 2);
        if (highlightType == HighlightType.DARKEN_BACKGROUND)
        {
            // Darkens the whole overall area except for a rounded hole over the word, so both
            // overall sizes must be present.
            canvas.DrawHoledRectangle(x, y, width, height,
                (double)overallWidth!, (double)overallHeight!, strokeThickness, radius);
            return;
        }

        if (highlightType == HighlightType.BATTLE_WORD_SURROUND)
        {
            // The battle style needs highlightColor to be non-null; a thin black outline goes over
            // the thick coloured stroke.
            var color = highlightColor!.ToSKColor();
            canvas.DrawRoundRect(x, y, width, height, radius, strokeThickness, color, SKColors.Transparent);
            canvas.DrawRoundRect(x, y, width, height, radius, 1, SKColors.Black, SKColors.Transparent);
            canvas.DrawRoundRect(x, y, width, height, radius, 1, SKColors.Black, SKColors.Transparent);
            return;
        }

        if (highlightType == HighlightType.TINY_WORD_SURROUND || highlightType == HighlightType.HIGHLIGHT_CLUE)
        {
            // Quiet highlights use the top highlight border colour; clue boxes use the shared clue
            // blue.
            canvas.DrawRoundRect(x, y, width, height, radius, strokeThickness, highlightType == HighlightType.TINY_WORD_SURROUND ? DefaultHighlightColor : BoardTopViewDrawing.defaultClueColor, SKColors.Transparent);
        }
    }

    private enum HighlightType
    {
        TINY_WORD_SURROUND,
        BATTLE_WORD_SURROUND,
        DARKEN_BACKGROUND,
        HIGHLIGHT_CLUE
    }
}
