/*
 * Draws the round's time bar. While Show is set, it paints a secondary-color background, a
 * gradient bar whose width is Scale times the view width, black tick marks every 30 seconds of
 * TotalTimeMs and a bottom line. Otherwise it fills the view with the board page's word-entry
 * color. A black top line is drawn in both cases.
 */
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using SKMatrix = SkiaSharp.SKMatrix;

using TalreLia.pages;
using ColorTool = TalreLia.tools.ColorTool;
using PlatformDependant = TalreLia.tools.PlatformDependant;
using Colors = TalreLia.utils.Colors;
using SKPoint = SkiaSharp.SKPoint;
using SKColors = SkiaSharp.SKColors;

namespace TalreLia.uiutils.drawing
{
	public class TopTimeBarViewDrawing : GradientViewDrawing
	{
		#region Variables -------------------------------
		public int TotalTimeMs { get; set; }

		public bool Show { get; set; }

		public bool IsEnteringWord { get; set; }
		#endregion Variables -------------------------------

		#region Getters/Setters -------------------------------
		private static BoardPage BoardPage => PlatformDependant.CurrentPage as BoardPage;

        protected override Color LeftColor => Colors.startTimerColor;

        protected override Color FinalColor => Colors.boardTripleWordTileColor;
        #endregion Getters/Setters -------------------------------

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
		{
			base.Draw(canvas, baseWidth, baseHeight);

			if (baseWidth > 0 && baseHeight > 0)
			{
				if (Show)
				{
                    canvas.DrawRect(0, 0, baseWidth, baseHeight, BasePage.PlatformDependant.SecondaryColor.ToSKColor());

                    if (Scale > 0)
					{
						// The second gradient stop is recomputed on every draw from the first
						// stop, FinalRightColor and Scale, so the bar's far color shifts as Scale
						// changes.
						ColorsGradient[1] = ColorTool.GetIntermediateColor(Scale, ColorsGradient[0], FinalRightColor);

                        // Scale 0.5 on a 300-wide bar fills 150.
                        double timerWidth = baseWidth * Scale;
						double height = baseHeight - 1;

                        if (timerWidth > 0)
                        {
                            // Starts at y 1, so the top border line stays visible.
                            canvas.DrawGradientRect(0, 1, timerWidth, height - 1, new SKPoint(0, 1), new SKPoint((float)timerWidth, (float)height), ColorsGradient, 0, null, 0);
                        }
					}

					// Draw 30s marks
					float halfMarkSizeP = (float)System.Math.Round(baseHeight * 0.35f);

					int remainingTimeMs = TotalTimeMs;
					// With TotalTimeMs 90000 and width 300, ticks fall at 100 and 200; the loop
					// stops once 30000 remain, so no tick is drawn at the end. TotalTimeMs 0 skips
					// the loop, so the division never sees a zero.
					while (remainingTimeMs > 30 * 1000)
					{
						remainingTimeMs -= 30 * 1000;
                        double position = (double)(TotalTimeMs - remainingTimeMs) / TotalTimeMs * baseWidth;
                        
                        canvas.DrawLine(position, halfMarkSizeP, position, baseHeight - halfMarkSizeP, 1, SKColors.Black);
					}

                    canvas.DrawRect(0, baseHeight - 1, baseWidth, 1, SKColors.Black);
                }
				else
				{
					// The page is null when the current page is not a BoardPage; then only the top
					// line is drawn.
					if (BoardPage != null)
					{
                        canvas.DrawRect(0, 0, baseWidth, baseHeight, BoardPage.GetEnteringWordColor(IsEnteringWord).ToSKColor());
					}
				}

                canvas.DrawRect(0, 0, baseWidth, 1, SKColors.Black);
            }
		}
	}
}
