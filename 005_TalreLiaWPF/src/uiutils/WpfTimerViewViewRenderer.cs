using TalreLia.uiutils.wpf;
using TalreLia.uiutils.drawing;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    /// <summary>
    /// Timer view, painted onto a WpfCanvas by TimerViewDrawing.
    /// </summary>
    public class WpfTimerViewViewRenderer : WpfDrawViewRenderer<WpfTimerView, TimerViewDrawing> {
    }
}
