using TalreLia.uiutils.wpf;
using TalreLia.uiutils.drawing;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    /// <summary>
    /// Arrow and clues view above the board, painted by ArrowAndCluesTopViewDrawing.
    /// </summary>
    public class WpfArrowAndCluesTopViewRenderer : WpfBoardTopViewRenderer<WpfArrowAndCluesTopView, ArrowAndCluesTopViewDrawing> {
    }
}
