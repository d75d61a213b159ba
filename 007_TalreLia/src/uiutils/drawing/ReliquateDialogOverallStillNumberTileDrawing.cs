/*
 * A count-tile variant that always counts as filled and has a transparent background. It writes
 * the count as "x" followed by StillLettersNumber in black, at 0.35 of the tile width.
 */
using TalreLia.dialogs;
using TalreLia.tools;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace TalreLia.uiutils.drawing;

public class ReliquateDialogOverallStillNumberTileDrawing(KeyboardDialog dialog)
    : ReliquateDialogOverallTileDrawing(dialog, false)
{
    protected override bool IsFilled => true;

    protected override Color GetBackgroundColor() => Colors.Transparent;

    protected override string StillLettersNumberText => $"x{StillLettersNumber}";

    protected override SKColor StillLettersNumberTextColor => SKColors.Black;

    protected override double StillLettersNumberFontSize => TileWidth() * 0.35f;

    /// <summary>
    /// Measures with directHeight true, the same flag the base Draw uses for the font, and centres
    /// the text through TextTool.
    /// </summary>
    protected override SKPoint GetStillLettersNumberTextPosition(string stillLettersNumber, double fontSize, double tileWidth)
    {
        double stillLettersNumberExtent = TextTool.GetTextExtent(stillLettersNumber, fontSize, directHeight: true, italic: false);
        return TextTool.GetTextPositionInTile(tileWidth, tileWidth, stillLettersNumberExtent, fontSize);
    }
}
