/*
 * Paints the background of a clickable player layout, reading its clicked, highlighted and
 * mouse-over state from the layout given at construction. On desktop every state gets a
 * left-to-right gradient with the layout's own border colour and thickness. On mobile only the
 * clicked and highlighted states are filled, each as a flat rounded rectangle, and any other state
 * leaves just what the base drawing paints.
 */
using Classic.dialogs;
using Classic.utils;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.drawing;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using Microsoft.Maui.Controls;

namespace Classic.uiutils.drawing
{
    public class ClassicPlayerLayoutBackgroundDrawing : ViewDrawing
    {
        /// <summary>
        /// Corner radius of the mobile fills only; the desktop gradient passes its own radius of
        /// 10.
        /// </summary>
        const int RADIUS = 14;

        /// <summary>
        /// Read on every Draw, so the picture follows state changes whenever Draw is called again
        /// after them.
        /// </summary>
        private IClassicClickableLayout Model { get; }

        public ClassicPlayerLayoutBackgroundDrawing(IClassicClickableLayout clickableLayout)
        {
            Model = clickableLayout;
        }

        /// <summary>
        /// The size check comes after base.Draw, so a zero or negative width or height still runs
        /// the base drawing but paints nothing here.
        /// </summary>
        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            if (baseWidth > 0 && baseHeight > 0)
            {
                if (PlatformTool.IsDesktop)
                {
                    // Both points sit at y 0, so the colours change along the width only: with
                    // baseWidth 300 the first colour is at x 0 and the second at x 300.
                    var gradientPointStart = new SKPoint(0, 0);
                    var gradientPointEnd = new SKPoint((float)baseWidth, 0);

                    canvas.DrawGradientRect(
                        left: 0,
                        top: 0,
                        width: baseWidth,
                        height: baseHeight,
                        startPoint: gradientPointStart,
                        endPoint: gradientPointEnd,
                        colorsGradient: BackgroundColorGradient,
                        strokeThickness: Model.BorderThickness,
                        borderColor: Model.BorderColor.ToSKColor(),
                        radius: 10);
                }
                else
                {
                    // Clicked is tested first, so a layout that is both clicked and highlighted
                    // gets the clicked fill.
                    if (Model.IsClicked)
                    {
                        canvas.DrawRoundRect(
                            left: 0,
                            top: 0,
                            width: baseWidth,
                            height: baseHeight,
                            radius: RADIUS,
                            strokeThickness: 0,
                            borderColor: SKColors.Transparent,
                            fillColor: Color.FromHex("E1E1E1").ToSKColor());
                    }
                    else if (Model.IsHighlighted)
                    {
                        canvas.DrawRoundRect(
                            left: 0,
                            top: 0,
                            width: baseWidth,
                            height: baseHeight,
                            radius: RADIUS,
                            strokeThickness: 0,
                            borderColor: SKColors.Transparent,
                            fillColor: SKColors.White);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new two-stop array on each read. The first stop is the same in every branch,
        /// and the second is chosen by highlight first, then clicked before mouse-over, so a
        /// clicked layout with the mouse over it uses the clicked colour.
        /// </summary>
        private SKColor[] BackgroundColorGradient
        {
            get
            {
                var gradientColors = new SKColor[2];

                if (Model.IsHighlighted)
                {
                    if (Model.IsClicked)
                    {
                        gradientColors[0] = Color.FromHex("DCFDDD").ToSKColor();
                        gradientColors[1] = Color.FromHex("E1E2D3").ToSKColor();
                    }
                    else if (Model.IsMouseOver)
                    {
                        gradientColors[0] = Color.FromHex("DCFDDD").ToSKColor();
                        gradientColors[1] = Color.FromHex("F2F29B").ToSKColor();
                    }
                    else
                    {
                        gradientColors[0] = Color.FromHex("DCFDDD").ToSKColor();
                        gradientColors[1] = Classic.utils.ClassicColors.highlightYellowColor.ToSKColor();
                    }
                }
                else
                {
                    if (Model.IsClicked)
                    {
                        gradientColors[0] = Color.FromHex("DCFDDD").ToSKColor();
                        gradientColors[1] = Color.FromHex("C2D6C2").ToSKColor();
                    }
                    else if (Model.IsMouseOver)
                    {
                        gradientColors[0] = Color.FromHex("DCFDDD").ToSKColor();
                        gradientColors[1] = Color.FromHex("ABD8AB").ToSKColor();
                    }
                    else
                    {
                        gradientColors[0] = Color.FromHex("DCFDDD").ToSKColor();
                        gradientColors[1] = Classic.utils.ClassicColors.secondaryColor.ToSKColor();
                    }
                }

                return gradientColors;
            }
        }
    }
}
