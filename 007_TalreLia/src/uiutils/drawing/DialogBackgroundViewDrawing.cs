/*
 * Paints a dialog's backdrop as one rectangle covering the whole view, outlined in black and
 * filled with a changeable background color, with rounded corners unless the constructor turns
 * them off.
 */
using TalreLia.tools;
using SkiaSharp.Views.Maui;

namespace TalreLia.uiutils.drawing
{
    public class DialogBackgroundViewDrawing : ViewDrawing
    {
        public DialogBackgroundViewDrawing(Color backgroundColor, bool roundedCorners = true)
        {
            BackgroundColor = backgroundColor;
            RoundedCorners = roundedCorners;
        }

        public Color BackgroundColor { get; set; }

        private bool RoundedCorners { get; }

        /// <summary>
        /// Evaluated once, when the type is first used: 4 on mobile, 10 elsewhere.
        /// </summary>
        public static readonly int DialogBackgroundCornerRadius = PlatformTool.IsMobile ? 4 : 10;

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);
            // When either size is zero or negative, only the base drawing runs.
            if (baseWidth > 0 && baseHeight > 0)
            {
                // The argument after the radius is 0 on mobile and 1 elsewhere; with
                // roundedCorners false the radius is 0 on every platform.
                canvas.DrawRoundRect(0, 0, baseWidth, baseHeight,
                    RoundedCorners ? DialogBackgroundCornerRadius : 0, PlatformTool.IsMobile ? 0 : 1, 
                    SkiaSharp.SKColors.Black, BackgroundColor.ToSKColor());
            }
        }
    }
}
