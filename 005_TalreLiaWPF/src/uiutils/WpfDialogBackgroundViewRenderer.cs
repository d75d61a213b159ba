using TalreLia.uiutils.wpf;
using TalreLia.uiutils.drawing;
using Xamarin.Forms.Platform.WPF;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    /// <summary>
    /// Dialog background, painted by DialogBackgroundViewDrawing through the base renderer.
    /// </summary>
    public class WpfDialogBackgroundViewRenderer : WpfDrawViewRenderer<WpfDialogBackgroundView, DialogBackgroundViewDrawing> {
    }
}
