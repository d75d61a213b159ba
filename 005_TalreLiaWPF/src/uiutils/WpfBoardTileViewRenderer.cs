using TalreLia.uiutils.wpf;
using TalreLia.uiutils.wpf.tilelayout;
using TalreLia.uiutils.drawing;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    /// <summary>
    /// Board tile, painted onto a WpfCanvas by BoardTileDrawing.
    /// </summary>
    public class WpfBoardTileViewRenderer : WpfDrawViewRenderer<WpfBoardTileLayout, BoardTileDrawing> {
    }
}
