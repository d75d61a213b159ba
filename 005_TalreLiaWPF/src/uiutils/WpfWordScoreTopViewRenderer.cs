using TalreLia.uiutils.wpf;
using TalreLia.uiutils.drawing;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    /// <summary>
    /// Word score view above the board, painted by WordScoreTopViewDrawing.
    /// </summary>
    public class WpfWordScoreTopViewRenderer : WpfBoardTopViewRenderer<WpfWordScoreTopView, WordScoreTopViewDrawing> {
    }
}
