/*
 * Draws a rounded rectangle that fills the view, either filled with the given colour or as an
 * outline only. The radius and mode are fixed when the instance is built.
 */
using SkiaSharp.Views.Maui;

namespace TalreLia.uiutils.drawing
{
    public class RoundCornersBackgroundViewDrawing : ViewDrawing
    {
        public const int RADIUS = 4;

        private Color BackgroundColor { get; }
        private int Radius { get; }

        private bool OutlineOnly { get; }

        public RoundCornersBackgroundViewDrawing(Color backgroundColor, int radius, bool outlineOnly)
        {
            BackgroundColor = backgroundColor;
            Radius = radius;
            OutlineOnly = outlineOnly;
        }

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            if (baseWidth > 0 && baseHeight > 0)
            {
                // In outline mode the stroke is 1 wide with an empty fill; otherwise the stroke
                // width is 0 and the shape is filled. The same colour serves as both stroke and
                // fill.
                canvas.DrawRoundRect(0, 0, baseWidth, baseHeight, Radius, OutlineOnly ? 1 : 0,
                    BackgroundColor.ToSKColor(), OutlineOnly ? SkiaSharp.SKColor.Empty : BackgroundColor.ToSKColor());
            }
        }
    }
}
