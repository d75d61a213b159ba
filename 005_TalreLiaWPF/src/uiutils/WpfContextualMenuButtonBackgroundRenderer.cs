using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf;

namespace TalreLia.WPF.uiutils
{
    /// <summary>
    /// Draws the contextual menu button background.
    /// </summary>
    public class WpfContextualMenuButtonBackgroundRenderer : WpfDrawViewRenderer<WpfContextualMenuButtonBackground, ContextualMenuButtonBackgroundDrawing>
    {
    }
}
