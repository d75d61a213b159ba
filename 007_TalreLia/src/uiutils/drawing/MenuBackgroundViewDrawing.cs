/*
 * Paints a dialog or menu background as a rectangle covering the whole view. It has a 1-unit black
 * border, a settable fill color, and corners rounded by 10 unless rounding is turned off.
 */
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace TalreLia.uiutils.drawing
{
    public class MenuBackgroundViewDrawing : ViewDrawing
    {
        public static readonly int DialogBackgroundCornerRadius = 10; // corner radius of dialogs

        public MenuBackgroundViewDrawing(Microsoft.Maui.Graphics.Color backgroundColor, bool roundedCorners = true)
        {
            BackgroundColor = backgroundColor;
            RoundedCorners = roundedCorners;
        }

        public Microsoft.Maui.Graphics.Color BackgroundColor { get; set; }
        private bool RoundedCorners { get; }

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            // Views with zero or negative size, such as before layout, draw nothing.
            if (baseWidth <= 0 || baseHeight <= 0)
            {
                return;
            }

            // A radius of 0 gives square corners.
            canvas.DrawRoundRect(0, 0, baseWidth, baseHeight, RoundedCorners ? DialogBackgroundCornerRadius : 0f, 1f, SKColors.Black, BackgroundColor.ToSKColor());
        }
    }
}
