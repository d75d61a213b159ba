using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace TalreLia.uiutils.drawing
{
    public class ImageGridButtonForegroundDrawing : ViewDrawing
    {
        public ImageGridButtonForegroundDrawing(CustomImageGridButton model, double radius)
        {
            Model = model;
            Radius = radius;
        }

        private CustomImageGridButton Model { get; }

        private double Radius { get; }

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            // does not draw on invalid sized canvas
            if (baseWidth <= 0 || baseHeight <= 0)
            {
                return;
            }

            Draw(canvas, baseWidth, baseHeight, Model);
        }
        
        /// <summary>
        /// The overlay is drawn only in two cases: when the button is disabled and does not show
        /// its enabled look, or when it is enabled and hovered or clicked. Otherwise nothing is
        /// drawn.
        /// </summary>
        private void Draw(BaseCanvas canvas, double baseWidth, double baseHeight, CustomImageGridButton model)
        {
            // avoids generating the layout when the button disable doesn't display layout and is disabled too
            // or when the button is enabled and the mouse isn't over or clicked
            if ((!model.IsButtonEnabled && !model.DisplayEnabledLayoutIfDisabled) || (model.IsButtonEnabled && (model.IsMouseOver || model.IsClicked)))
            {
                // selects the color depending of the states of the button
                Color foregroundColor = model.IsClicked || (!model.IsButtonEnabled && !model.DisplayEnabledLayoutIfDisabled) ? model.ClickColor : model.HoverColor;

                DrawRect(canvas, baseWidth, baseHeight, foregroundColor);
            }
        }

        private void DrawRect(BaseCanvas canvas, double baseWidth, double baseHeight, Color foregroundColor)
        {
            canvas.DrawRoundRect(0, 0, baseWidth, baseHeight, Radius, 0f, Colors.Transparent.ToSKColor(), foregroundColor.ToSKColor());
        }
    }
}
