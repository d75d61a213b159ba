/*
 * Binds WpfBubbleLayoutBackground to BubbleLayoutBackgroundDrawing through WpfDrawViewRenderer and
 * adds no members.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf;

namespace TalreLia.WPF.uiutils
{
    public class WpfBubbleLayoutBackgroundRenderer : WpfDrawViewRenderer<WpfBubbleLayoutBackground, BubbleLayoutBackgroundDrawing>
    {
    }
}
