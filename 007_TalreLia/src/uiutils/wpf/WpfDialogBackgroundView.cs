/*
 * Hosts the dialog backdrop drawing. Changing the color writes it into the shared drawing object
 * first and then flags the view for redraw, so the next paint uses the new color.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfDialogBackgroundView : WpfDrawView<DialogBackgroundViewDrawing>, IDialogBackgroundView
    {
        public WpfDialogBackgroundView(Color backgroundColor, bool roundedCorners = true)
            : base(new DialogBackgroundViewDrawing(backgroundColor, roundedCorners))
        { }

        public void UpdateBackgroundColor(Color color)
        {
            ViewDrawing.BackgroundColor = color;
            Invalidate();
        }
    }
}
