using TalreLia.uiutils.wpf;
using TalreLia.uiutils.drawing;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    /// <summary>
    /// Top time bar, painted by TopTimeBarViewDrawing as a gradient view.
    /// </summary>
    public class WpfTopTimeBarViewRenderer : WpfGradientViewRenderer<WpfTopTimeBarView, TopTimeBarViewDrawing> {
    }
}
