/*
 * Canvas view whose drawing is supplied by a new MainLayoutBackgroundViewDrawing passed to its
 * base.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils
{
    public class MainLayoutBackgroundView : SKBaseCanvasView<MainLayoutBackgroundViewDrawing>
    {
        public MainLayoutBackgroundView() : base(new MainLayoutBackgroundViewDrawing())
        {
        }
    }
}
