/*
 * Hosts the window resize drawing and adds no behavior of its own.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfWindowResizeView : WpfDrawView<WindowResizeViewDrawing>, IWindowResizeView
    {
        public WpfWindowResizeView()
            : base(new WindowResizeViewDrawing())
        { }
    }
}
