/*
 * A rounded background whose color, radius and outline-only choice are fixed in the constructor
 * and are not changed here.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfRoundCornersBackgroundView : WpfDrawView<RoundCornersBackgroundViewDrawing>
    {
        public WpfRoundCornersBackgroundView(Color backgroundColor, int radius, bool outlineOnly = false)
            : base(new RoundCornersBackgroundViewDrawing(backgroundColor, radius, outlineOnly))
        { }
    }
}
