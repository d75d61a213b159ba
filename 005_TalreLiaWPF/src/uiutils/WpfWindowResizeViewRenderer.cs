using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    /// <summary>
    /// Window resize view, painted onto a WpfCanvas by WindowResizeViewDrawing.
    /// </summary>
    public class WpfWindowResizeViewRenderer : WpfDrawViewRenderer<WpfWindowResizeView, WindowResizeViewDrawing> {
    }
}
