/*
 * Paints the main layout background as a solid top colour blending into a fixed green tone toward
 * the bottom, split at 60 % of the height. WPF draws a solid rectangle for the top part and a
 * gradient rectangle below it, while other platforms draw one gradient rectangle over the whole
 * area whose gradient starts at the split.
 */
using System;
using TalreLia.tools;
using TalreLia.utils;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace TalreLia.uiutils.drawing
{
    public class MainLayoutBackgroundViewDrawing : ViewDrawing
    {
        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            if (baseWidth > 0 && baseHeight > 0)
            {
                // The split is rounded to whole pixels; for a height of 500, topHeight is 300 and
                // bottomHeight is 200.
                int topHeight = (int)Math.Round(baseHeight * 0.6);
                double bottomHeight = baseHeight - topHeight;

                // The gradient points are absolute here: from y = topHeight to the bottom of the
                // full rectangle.
                if (!PlatformTool.IsWpf)
                {
                    SkiaSharp.SKPoint linearPointStart = new SkiaSharp.SKPoint(0, topHeight);
                    SkiaSharp.SKPoint linearPointEnd = new SkiaSharp.SKPoint(0, (float)baseHeight);

                    canvas.DrawGradientRect(0, 0, baseWidth, baseHeight, linearPointStart,
                        linearPointEnd, BackgroundColorGradient, 0, null, 0);
                }
                else
                {
                    // Here the points run from 0 to bottomHeight, and the gradient rectangle
                    // starts at topHeight.
                    SkiaSharp.SKPoint linearPointStart = new SkiaSharp.SKPoint(0, 0);
                    SkiaSharp.SKPoint linearPointEnd = new SkiaSharp.SKPoint(0, (float)bottomHeight);

                    canvas.DrawRect(0, 0, baseWidth, topHeight, TopColor);

                    canvas.DrawGradientRect(0, topHeight, baseWidth, baseHeight - topHeight, linearPointStart,
                        linearPointEnd, BackgroundColorGradient, 0, null, 0);
                }
            }
        }

        private static SkiaSharp.SKColor TopColor =>
            utils.Colors.MobileMainLayoutBackgroundColor.ToSKColor();

        /// <summary>
        /// A new array is built on each access. Its first colour equals TopColor, so the gradient
        /// starts from the same colour as the solid top.
        /// </summary>
        private static SkiaSharp.SKColor[] BackgroundColorGradient => new[]
        {
            TopColor,
            Color.FromHex("73BDA8").ToSKColor()
        };
    }
}
