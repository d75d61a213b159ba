/*
 * Base for drawings that paint a two-color gradient: it converts the subclass's left and final
 * MAUI colors to SkiaSharp once, at construction.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace TalreLia.uiutils.drawing
{
    public abstract class GradientViewDrawing : ViewDrawing
    {
        protected SKColor[] ColorsGradient { get; } = new SKColor[2];

        protected abstract Microsoft.Maui.Graphics.Color LeftColor { get; }

        protected abstract Microsoft.Maui.Graphics.Color FinalColor { get; }

        protected SKColor FinalRightColor { get; }

        protected GradientViewDrawing()
        {
            // Only slot 0 of the two-slot array is filled here; slot 1 keeps its default value.
            ColorsGradient[0] = LeftColor.ToSKColor();
            FinalRightColor = FinalColor.ToSKColor();
        }

        public float Scale { get; set; }
    }
}
