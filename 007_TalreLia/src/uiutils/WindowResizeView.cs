/*
 * Canvas view implementing IWindowResizeView whose drawing comes from a new
 * WindowResizeViewDrawing.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils
{
    public class WindowResizeView : SKBaseCanvasView<WindowResizeViewDrawing>, IWindowResizeView
    {
        public WindowResizeView() : base(new WindowResizeViewDrawing())
        {
        }
    }
}
