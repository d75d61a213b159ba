/*
 * Renders WpfWhiteBorderedBackground through WhiteBorderedBackgroundDrawing using the shared
 * canvas renderer.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf;

namespace TalreLia.WPF.uiutils {
    public class WpfWhiteBorderedBackgroundRenderer : WpfDrawViewRenderer<WpfWhiteBorderedBackground, WhiteBorderedBackgroundDrawing> {
    }
}
