/*
 * Connects the popup background view to its drawing through the generic draw-view renderer;
 * nothing added.
 */
using Classic.uiutils.wpf;
using TalreLia.WPF.uiutils;
using Classic.uiutils.drawing;

namespace Classic.WPF.uiutils
{
    public class
        WpfPopupBackgroundViewRenderer : WpfDrawViewRenderer<WpfPopupBackgroundView, PopupBackgroundViewDrawing>
    {
    }
}
