/*
 * Hosts the main layout's background drawing and adds no behavior of its own.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfMainLayoutBackgroundView : WpfDrawView<MainLayoutBackgroundViewDrawing>
    {
        public WpfMainLayoutBackgroundView() : base(new MainLayoutBackgroundViewDrawing())
        {
        }
    }
}
