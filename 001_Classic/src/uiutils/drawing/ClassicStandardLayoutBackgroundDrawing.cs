/*
 * Paints the standard layout's background as a rounded rectangle of radius 10, filled with a fixed
 * two-colour gradient and edged by a 4-wide border in the standard layout border colour; nothing
 * is painted at zero or negative size.
 */
using System.Diagnostics.CodeAnalysis;
using Classic.utils;
using TalreLia.uiutils;
using TalreLia.uiutils.drawing;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using Microsoft.Maui.Controls;

namespace Classic.uiutils.drawing
{
    public class ClassicStandardLayoutBackgroundDrawing : ViewDrawing
    {
        private Grid Model { get; }

        public ClassicStandardLayoutBackgroundDrawing(Grid layout)
        {
            Model = layout;
        }

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            if (baseWidth > 0 && baseHeight > 0)
            {
                // Ending at the bottom-right corner makes the gradient run diagonally: on a 200 by
                // 100 area the first colour sits at (0,0) and the second at (200,100).
                var gradientPointStart = new SKPoint(0, 0);
                var gradientPointEnd = new SKPoint((float)baseWidth, (float)baseHeight);

                canvas.DrawGradientRect(
                    left: 0,
                    top: 0,
                	width: baseWidth,
                    height: baseHeight,
                    startPoint: gradientPointStart,
                    endPoint: gradientPointEnd,
                    colorsGradient: BackgroundColorGradient,
                    strokeThickness: 4,
                    borderColor: ClassicColors.StandardLayoutBorderColor.ToSKColor(),
                    radius: 10);
            }
        }

        /// <summary>
        /// Static and free of state, so every Draw gets the same two colours in a new array.
        /// </summary>
        private static SKColor[] BackgroundColorGradient
        {
            get
            {
                return new SKColor[]
                {
                    Color.FromHex("5CFC23").ToSKColor(),
                    Color.FromHex("37A511").ToSKColor()
                };
            }
        }
    }
}
