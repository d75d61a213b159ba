using TalreLia.uiutils.wpf;
using TalreLia.uiutils.drawing;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    /// <summary>
    /// Drag hover layout, painted by DragHoverViewDrawing.
    /// </summary>
    public class WpfDragHoverViewRenderer : WpfDrawViewRenderer<WpfDragHoverLayout, DragHoverViewDrawing> {
    }
}
