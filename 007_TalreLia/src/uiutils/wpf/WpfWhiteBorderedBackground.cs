/*
 * Bordered button background that takes its colors, border and radius from the constructor and
 * redraws on any property change of its grid button model. Callers can swap both colors or toggle
 * a new indicator, and each of these is followed by a redraw.
 */
using TalreLia.uiutils.drawing;
using Xamarin.Forms;

namespace TalreLia.uiutils.wpf
{
    public class WpfWhiteBorderedBackground : WpfDrawView<WhiteBorderedBackgroundDrawing>, IWhiteBorderedBackground
    {
        public WpfWhiteBorderedBackground(GridButton model, bool alwaysWhite, 
            Color? backgroundColor, Color? clickedColor, bool drawBorder, double radius)
            : base(new WhiteBorderedBackgroundDrawing(model, alwaysWhite, backgroundColor, clickedColor, drawBorder, radius))
        {
            model.PropertyChanged += (_, _) => Invalidate();
        }

        public void UpdateBackgroundColor(Color? backgroundColor, Color? clickedColor)
        {
            // Null colors are passed to the drawing unchanged.
            ViewDrawing.BackgroundColor = backgroundColor;
            ViewDrawing.ClickedColor = clickedColor;
            Invalidate();
        }

        public void EnableNewIndicator(bool enable)
        {
            ViewDrawing.NewIndicator = enable;
            Invalidate();
        }
    }
}
