using TalreLia.uiutils.wpf;
using TalreLia.uiutils.drawing;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    /// <summary>
    /// Base for views painted by a GradientViewDrawing.
    /// </summary>
    public abstract class WpfGradientViewRenderer<T, S> : WpfDrawViewRenderer<T, S> where T : WpfGradientView<S> where S : GradientViewDrawing {
    }
}
