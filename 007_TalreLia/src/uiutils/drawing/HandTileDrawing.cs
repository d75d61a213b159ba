/*
 * Draws a hand tile sized from the board page's hand tile width. Its background is white while
 * empty, and its foreground shows unless a HandLettersPage turns it off.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.uiutils.drawing
{
    public class HandTileDrawing : TileDrawing
    {
        protected override double TileWidth() => BoardPage.GetHandTileWidth();

        protected override Microsoft.Maui.Graphics.Color GetBackgroundColor()
        {
            return IsFilled ? base.GetBackgroundColor() : Microsoft.Maui.Graphics.Colors.White;
        }

        /// <summary>
        /// Pages that are not a HandLettersPage fall back to true.
        /// </summary>
        protected override bool ShouldDisplayForeground => (BasePage as HandLettersPage)?.ShouldDisplayHandLettersForeground ?? true;

        protected override double GetBaseLetterLeftPosition(double tileWidth)
        {
            return Letter == ' ' && !PlatformTool.IsMobile ? GetInterrogationPointLeftPosition(tileWidth) : base.GetBaseLetterLeftPosition(tileWidth);
        }

        public static double GetInterrogationPointLeftPosition(double tileWidth)
        {
            // Both branches give 0.22 of the width, so a 50-wide tile puts the mark 11 from the
            // left.
            return PlatformTool.IsWindows ? tileWidth * 0.22 : tileWidth * 0.22;
        }

        protected override bool ShouldDrawBackground() => true;
    }
}
