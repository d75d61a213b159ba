/*
 * WPF view that draws a dialog background through a DialogBackgroundViewDrawing, with corners
 * rounded unless told otherwise.
 */
using Xamarin.Forms;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfDialogBackgroundView : WpfDrawView<DialogBackgroundViewDrawing>, IDialogBackgroundView
    {
        public WpfDialogBackgroundView(Color backgroundColor, bool roundedCorners = true) : base(new DialogBackgroundViewDrawing(backgroundColor, roundedCorners))
        {
        }
        public void UpdateBackgroundColor(Color color)
        {
            // Invalidate follows the assignment so the next redraw uses the new colour.
            ViewDrawing.BackgroundColor = color;
            Invalidate();
        }
    }
}
