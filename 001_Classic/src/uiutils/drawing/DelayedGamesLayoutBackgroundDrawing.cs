/*
 * Paints the delayed games area as a plain rectangle in the platform's chat background colour with
 * a black outline, skipping both at zero or negative size.
 */
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.uiutils.drawing;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace Classic.uiutils.drawing
{
    public class DelayedGamesLayoutBackgroundDrawing : ViewDrawing
    {
        public const int BACKGROUND_RECT_STROKE_THICKNESS = 1;

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            if (baseWidth > 0 && baseHeight > 0)
            {
                canvas.DrawRect(
                    left: 0,
                	top: 0,
                    width: baseWidth,
                    height: baseHeight,
                    color: BasePage.PlatformDependant.TchatBackgroundColor.ToSKColor());
                // The outline is drawn after the fill so the fill cannot cover it; its width comes
                // from the public constant above.
                canvas.DrawStrokedRect(
                    left: 0,
                    top: 0,
                    width: baseWidth,
                    height: baseHeight,
                    strokeThickness: BACKGROUND_RECT_STROKE_THICKNESS,
                    strokeColor: SKColors.Black);
            }
        }
    }
}
