/*
 * Backs a contextual menu button with its drawing, and flags a redraw whenever the button model
 * reports a change to any of its properties.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfContextualMenuButtonBackground : WpfDrawView<ContextualMenuButtonBackgroundDrawing>
    {
        public WpfContextualMenuButtonBackground(ContextualMenuButton model) 
            : base(new ContextualMenuButtonBackgroundDrawing(model))
        {
            model.PropertyChanged += (_, _) => Invalidate();
        }
    }
}
