using TalreLia.uiutils.wpf;
using TalreLia.uiutils.wpf.tilelayout;
using TalreLia.uiutils.drawing;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    /// <summary>
    /// Hand tile, painted onto a WpfCanvas by HandTileDrawing.
    /// </summary>
    public class WpfHandTileViewRenderer : WpfDrawViewRenderer<WpfHandTileLayout, HandTileDrawing> {
    }
}
