/*
 * Paints the hover and pressed feedback for an enabled anagram title button as a translucent white
 * rectangle inset by one unit on each side.
 */
namespace TalreLia.uiutils.drawing;

using utils;
using SkiaSharp.Views.Maui;

public class AnagramsTitleButtonBackgroundDrawing(AnagramTitleButton model) : ViewDrawing
{
    private AnagramTitleButton Model { get; } = model;

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);

        if (baseWidth <= 0 || baseHeight <= 0 || !Model.IsButtonEnabled)
        {
            return;
        }

        // Two units come off the total size so the one-unit inset applies to both edges; a 40-wide
        // button gets a rectangle from x=1 of width 38.
        const int mouseOverThickness = 1, activeActiveStateThickness = mouseOverThickness + mouseOverThickness;
        var width = baseWidth - activeActiveStateThickness;
        var height = baseHeight - activeActiveStateThickness;

        // Pressed takes priority over hover; with neither state, or when disabled, only the base
        // drawing remains.
        if (Model.IsClicked)
        {
            canvas.DrawRect(mouseOverThickness, mouseOverThickness, width, height, Colors.bitTransparentWhite.ToSKColor());
        }
        else if (Model.IsMouseOver)
        {
            canvas.DrawRect(mouseOverThickness, mouseOverThickness, width, height, Colors.transparentWhite.ToSKColor());
        }
    }
}
