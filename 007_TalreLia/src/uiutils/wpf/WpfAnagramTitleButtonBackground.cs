/*
 * WPF draw view painted from an AnagramTitleButton model; any property change on the model,
 * whatever its name, triggers a redraw through Invalidate.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfAnagramTitleButtonBackground : WpfDrawView<AnagramsTitleButtonBackgroundDrawing>
    {
        public WpfAnagramTitleButtonBackground(AnagramTitleButton model) : base(new AnagramsTitleButtonBackgroundDrawing(model))
        {
            model.PropertyChanged += (sender, args) =>
            {
                Invalidate();
            };
        }
    }
}
