/*
 * Draws the countdown text box. It clears the canvas, fills it with translucent white unless the
 * normal chrono style is on, strokes a black border, and centers Text in the box using TextTool
 * measurements. Font size and border width depend on the device and on the chrono style.
 */
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

using TextTool = TalreLia.tools.TextTool;
using PlatformTool = TalreLia.tools.PlatformTool;
using BasePage = TalreLia.pages.BasePage;

namespace TalreLia.uiutils.drawing
{
	public class TimerViewDrawing : ViewDrawing
	{
		#region Variables -------------------------------
		public string Text { get; set; } = "";

        public Color TextColor { get; set; }
		#endregion Variables -------------------------------

		#region Getters/Setters -------------------------------
		/// <summary>
		/// Phones always use 19; other devices use 22 in normal chrono style and 25 otherwise.
		/// </summary>
		private static int FontSize => PlatformTool.IsPhone ? 19 : (BasePage.ShowNormalChrono ? 22 : 25);
		#endregion Getters/Setters -------------------------------

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
		{
			base.Draw(canvas, baseWidth, baseHeight);

			// A zero or negative size skips all drawing after the clear.
			if (baseWidth > 0 && baseHeight > 0)
			{
				if (!BasePage.ShowNormalChrono)
				{
					canvas.DrawRect(0, 0, baseWidth, baseHeight, utils.Colors.transparentWhite.ToSKColor());
				}
				// The border is 1 wide in normal chrono style and 2 wide otherwise.
				canvas.DrawStrokedRect(0, 0, baseWidth, baseHeight, BasePage.ShowNormalChrono ? 1 : 2, SKColors.Black);

				//Display the text inside the control border, keep in 2 steps because we need the MEasure in the next step
				double textExtent = TextTool.GetTextExtent(Text, FontSize, true);
                SKPoint textPosition = TextTool.GetTextPositionInTile(baseWidth, baseHeight, textExtent, FontSize);
				// TextColor is read on each draw and must be set before the first draw; nothing
				// here gives it a default.
				canvas.DrawText(Text, textPosition, FontSize, TextColor.ToSKColor(), TextTool.GetFont());
			}
		}
	}
}
