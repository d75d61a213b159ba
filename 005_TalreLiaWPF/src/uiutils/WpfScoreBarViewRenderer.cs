using TalreLia.uiutils.wpf;
using TalreLia.uiutils.drawing;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    /// <summary>
    /// Score bar, painted by ScoreBarViewDrawing as a gradient view.
    /// </summary>
    public class WpfScoreBarViewRenderer : WpfGradientViewRenderer<WpfScoreBarView, ScoreBarViewDrawing> {
    }
}
