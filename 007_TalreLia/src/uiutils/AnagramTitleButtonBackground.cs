/*
 * A canvas view that paints the anagram title button's background and invalidates itself on every
 * property change of that button, which forces a redraw.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils;

public class AnagramTitleButtonBackground : SKBaseCanvasView<AnagramsTitleButtonBackgroundDrawing>
{
    public AnagramTitleButtonBackground(AnagramTitleButton model) : base(new AnagramsTitleButtonBackgroundDrawing(model))
    {
        model.PropertyChanged += (sender, args) =>
        {
            Invalidate();
        };
    }
}
