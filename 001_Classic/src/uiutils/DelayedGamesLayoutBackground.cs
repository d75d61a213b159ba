/*
 * SkiaSharp canvas that draws the delayed-games background; no model is watched, so nothing here
 * triggers a redraw.
 */
#region

using Classic.uiutils.drawing;
using TalreLia.uiutils;
using SkiaSharp;

#endregion

namespace Classic.uiutils
{
    public class DelayedGamesLayoutBackground :
        SKBaseCanvasView<DelayedGamesLayoutBackgroundDrawing>
    {
        public DelayedGamesLayoutBackground()
            : base(new DelayedGamesLayoutBackgroundDrawing())
        {
        }
    }
}
