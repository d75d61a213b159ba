/*
 * On mobile, fills the players layout with a rounded rectangle of radius 16 in the players layout
 * background colour; on any other platform, or at zero or negative size, nothing is painted beyond
 * the base drawing.
 */
using Classic.utils;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.drawing;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace Classic.uiutils.drawing
{
    public class ClassicPlayersLayoutBackgroundDrawing : ViewDrawing
    {
        public ClassicPlayersLayoutBackgroundDrawing()
        {
        }

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            const int radius = 16;

            // The platform test sits beside the size test, so on desktop the fill is skipped
            // entirely.
            if (baseWidth > 0 && baseHeight > 0 && PlatformTool.IsMobile)
            {
                canvas.DrawRoundRect(
                	left: 0,
                	top: 0,
                    width: baseWidth,
                    height: baseHeight,
                    radius: radius,
                    strokeThickness: 0,
                    borderColor: SKColors.Transparent,
                    fillColor: ClassicColors.PlayersLayoutBackgroundColor.ToSKColor());
            }
        }
    }
}
