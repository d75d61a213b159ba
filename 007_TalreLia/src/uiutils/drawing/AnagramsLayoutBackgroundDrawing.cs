/*
 * Paints a view's background as a translucent white fill with a thin black outline around the full
 * bounds, skipping views whose width or height is zero or negative.
 */
using TalreLia.utils;

namespace TalreLia.uiutils.drawing;

using SkiaSharp;
using SkiaSharp.Views.Maui;
using Colors = TalreLia.utils.Colors;

public class AnagramsLayoutBackgroundDrawing : ViewDrawing
{
    public const int BACKGROUND_RECT_STROKE_THICKNESS = 1;

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);
        if (baseWidth <= 0 || baseHeight <= 0)
        {
            return;
        }

        canvas.DrawRect(0, 0, baseWidth, baseHeight, Colors.transparentWhite.ToSKColor());
        // The outline is drawn after the fill so it stays on top.
        canvas.DrawStrokedRect(0, 0, baseWidth, baseHeight, BACKGROUND_RECT_STROKE_THICKNESS, SKColors.Black);
    }
}
