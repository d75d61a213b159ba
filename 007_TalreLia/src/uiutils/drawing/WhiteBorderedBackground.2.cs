/*
 * Skia canvas view that paints a GridButton background through a WhiteBorderedBackgroundDrawing
 * built from the constructor arguments, repainting when the model changes or its colours are
 * replaced.
 */
using TalreLia.uiutils.wpf;
using SkiaSharp;
using Xamarin.Forms;

namespace TalreLia.uiutils.drawing
{
    public class WhiteBorderedBackground : SKBaseCanvasView<WhiteBorderedBackgroundDrawing>, IWhiteBorderedBackground
    {
        public WhiteBorderedBackground (GridButton model, bool alwaysWhite, Color? backgroundColor, Color? clickedColor, bool drawBorder, double radius) : base (new WhiteBorderedBackgroundDrawing (model, alwaysWhite, backgroundColor, clickedColor, drawBorder, radius))
        {
            // The handler ignores its arguments, so a change to any property of the model triggers
            // a repaint.
            model.PropertyChanged += (sender, args) => { Invalidate(); };
        }
        public void UpdateBackgroundColor(Color? backgroundColor, Color? clickedColor)
        {
            // Both colours are replaced together, and a null argument stores null in the drawing.
            ViewDrawing.BackgroundColor = backgroundColor;
            ViewDrawing.ClickedColor = clickedColor;
            Invalidate();
        }
    }
}
