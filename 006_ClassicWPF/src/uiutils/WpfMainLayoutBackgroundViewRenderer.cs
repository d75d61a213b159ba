/*
 * Connects the main layout background view to its drawing through the generic draw-view renderer,
 * with no code added.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf;
using TalreLia.WPF.uiutils;

namespace Classic.WPF.uiutils
{
    public class
        WpfMainLayoutBackgroundViewRenderer : WpfDrawViewRenderer<WpfMainLayoutBackgroundView,
            MainLayoutBackgroundViewDrawing>
    {
    }
}
