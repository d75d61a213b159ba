/*
 * Pairs the highlight word top view with its drawing via the board top-view renderer.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf;

namespace TalreLia.WPF.uiutils
{
    public class WpfHighlightWordTopViewRenderer : WpfBoardTopViewRenderer<WpfHighlightWordTopView, HighlightWordTopViewDrawing>
    {
    }
}
