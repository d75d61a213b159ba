using TalreLia.uiutils.wpf;
using TalreLia.uiutils.drawing;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    /// <summary>
    /// Shared base that pairs board top views with their BoardTopViewDrawing.
    /// </summary>
    public abstract class WpfBoardTopViewRenderer<T, S> : WpfDrawViewRenderer<T, S> where T : WpfBoardTopView<S> where S : BoardTopViewDrawing {
    }
}
