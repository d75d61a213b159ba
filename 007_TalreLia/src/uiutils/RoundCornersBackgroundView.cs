/*
 * Canvas view that passes its background color, corner radius and outline-only flag straight to a
 * new RoundCornersBackgroundViewDrawing.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils
{
    public class RoundCornersBackgroundView : SKBaseCanvasView<RoundCornersBackgroundViewDrawing>
    {
        public RoundCornersBackgroundView(Color backgroundColor, int radius, bool outlineOnly = false) : base(new RoundCornersBackgroundViewDrawing((Color)backgroundColor, radius, outlineOnly))
        { }
    }
}
