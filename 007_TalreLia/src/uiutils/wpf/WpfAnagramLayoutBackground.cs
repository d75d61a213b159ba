/*
 * WPF draw view whose content is painted by a new AnagramsLayoutBackgroundDrawing instance.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfAnagramLayoutBackground : WpfDrawView<AnagramsLayoutBackgroundDrawing>
    {
        public WpfAnagramLayoutBackground() : base(new AnagramsLayoutBackgroundDrawing())
        { }
    }
}
