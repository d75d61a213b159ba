/*
 * A canvas view whose drawing paints a dialog background in a given color, with rounded corners by
 * default. Changing the color updates the drawing and then calls Invalidate so the view is
 * redrawn.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils
{
    public class DialogBackgroundView : SKBaseCanvasView<DialogBackgroundViewDrawing>, IDialogBackgroundView
    {
        public DialogBackgroundView(Color backgroundColor, bool roundedCorners = true) : base(new DialogBackgroundViewDrawing(backgroundColor, roundedCorners))
        {
        }

        public void UpdateBackgroundColor(Color color)
        {
            ViewDrawing.BackgroundColor = color;
            Invalidate();
        }
    }
}
