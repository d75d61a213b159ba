/*
 * Pairs the flash top view with its drawing via the board top-view renderer.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf;

namespace TalreLia.WPF.uiutils
{
    public class WpfFlashTopViewRenderer : WpfBoardTopViewRenderer<WpfFlashTopView, FlashTopViewDrawing>
    {
    }
}
