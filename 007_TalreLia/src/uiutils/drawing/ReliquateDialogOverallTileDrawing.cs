/*
 * Adds a count to a highlightable dialog tile. After the base draw, Draw writes the subclass's
 * text at the subclass's position, size and colour, so subclasses supply all four values and
 * choose their own layout.
 */
using TalreLia.dialogs;
using TalreLia.tools;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace TalreLia.uiutils.drawing;

public abstract class ReliquateDialogOverallTileDrawing(KeyboardDialog dialog, bool enableHighlight)
    : DialogHighlightableTileDrawing<KeyboardDialog>(dialog, enableHighlight)
{
    /// <summary>
    /// Written from outside and read only by subclasses to build their text and styling.
    /// </summary>
    public int StillLettersNumber { protected get; set; }

    protected abstract string StillLettersNumberText { get; }

    protected abstract SKColor StillLettersNumberTextColor { get; }

    protected abstract double StillLettersNumberFontSize { get; }

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);

        if (baseWidth <= 0 || baseHeight <= 0)
            return;

        // The size is read once and passed both to the position method and to DrawText, so the
        // text is placed for the size it is drawn at.
        double stillLettersNumberFontSize = StillLettersNumberFontSize;
        SKPoint stillLettersNumberTextPosition = GetStillLettersNumberTextPosition(
            StillLettersNumberText, stillLettersNumberFontSize, TileWidth());
        canvas.DrawText(StillLettersNumberText, stillLettersNumberTextPosition, stillLettersNumberFontSize,
            StillLettersNumberTextColor, TextTool.GetFont(directHeight: true, italic: false));
    }

    protected abstract SKPoint GetStillLettersNumberTextPosition(string stillLettersNumber,
        double stillLettersNumberFontSize, double tileWidth);
}
