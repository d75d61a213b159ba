/*
 * WPF view that paints a GridButton background through a WhiteBorderedBackgroundDrawing, taking
 * the same arguments as the Skia-based WhiteBorderedBackground.
 */
using Xamarin.Forms; 
using TalreLia.uiutils.drawing; 

namespace TalreLia.uiutils.wpf
{
    public class WpfWhiteBorderedBackground : WpfDrawView<WhiteBorderedBackgroundDrawing>, IWhiteBorderedBackground
    {
        public WpfWhiteBorderedBackground(GridButton model, bool alwaysWhite, Color? backgroundColor, Color? clickedColor, bool drawBorder, double radius) : base(new WhiteBorderedBackgroundDrawing(model, alwaysWhite, backgroundColor, clickedColor, drawBorder, radius))
        {
            // Each PropertyChanged raise invalidates the view, whichever property changed.
            model.PropertyChanged += (sender, args) =>
            {
                Invalidate();
            };
        }
        public void UpdateBackgroundColor(Color? backgroundColor, Color? clickedColor)
        {
            // Both colours are set on the drawing before Invalidate, so the repaint reads the new
            // values.
            ViewDrawing.BackgroundColor = backgroundColor;
            ViewDrawing.ClickedColor = clickedColor;
            Invalidate();
        }
    }
}
