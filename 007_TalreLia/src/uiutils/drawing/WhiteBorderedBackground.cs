/*
 * A Skia canvas view for a button background, with a drawer that paints it. The view redraws when
 * the button model raises PropertyChanged and when its colors or "new" marker change. The drawer
 * paints an idle fill and an optional border when set to always color, then a clicked or hover
 * overlay on enabled buttons, then the marker dot.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

using Microsoft.Maui;
using Microsoft.Maui.Graphics;

using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils.drawing
{
	public class WhiteBorderedBackground : SKBaseCanvasView<WhiteBorderedBackgroundDrawing>
	{
		#region Construction
		/// <summary>
		/// The model is cast to BindableObject to subscribe, so a model of another type throws
		/// InvalidCastException here.
		/// </summary>
		public WhiteBorderedBackground(GridButton model, bool alwaysWhite, Color backgroundColor, Color clickedColor, bool drawBorder, double radius) 
            : base(new(model, alwaysWhite, backgroundColor, clickedColor, drawBorder, radius))
		{
			// Watch for model changes
			((Microsoft.Maui.Controls.BindableObject)model).PropertyChanged += (sender, args) =>
			{
				// Any property change on the model triggers a full redraw, whatever the property.
				Invalidate();
			};
		}
        #endregion

        public void UpdateBackgroundColor(Color backgroundColor, Color clickedColor)
		{
			// The drawer reads these colors only when painting, so Invalidate is needed to show
			// them.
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

    public class WhiteBorderedBackgroundDrawing : ViewDrawing
    {
        public WhiteBorderedBackgroundDrawing(IButton model, bool alwaysColored, Color backgroundColor, Color clickedColor, bool drawBorder, double radius)
        {
            Model = model;
            AlwaysColored = alwaysColored;
            BackgroundColor = backgroundColor;
            ClickedColor = clickedColor;
            DrawBorder = drawBorder;
            Radius = radius;
        }

        #region Getters/Setters -------------------------------
        private IButton Model { get; }

        private bool AlwaysColored { get; }

        private bool DrawBorder { get; }

        public Color BackgroundColor { get; set; }

        public Color ClickedColor { get; set; }

        private double Radius { get; }

        public bool NewIndicator { get; set; }

        /// <summary>
        /// A null BackgroundColor falls back to a slightly transparent white.
        /// </summary>
        private Color GetIdleBackgroundColor => BackgroundColor ?? Colors.bitTransparentWhite;

        #endregion Getters/Setters -------------------------------

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            if (baseWidth > 0 && baseHeight > 0)
            {
                Draw(canvas, baseWidth, baseHeight, Model, AlwaysColored, DrawBorder);

                // The "new" marker: a dot in the top-right corner, a quarter of the smaller side.
                if (NewIndicator)
                {
                    // An 80x40 view gives side 10: a dot from x 70 to 80 and y 0 to 10, round
                    // because the radius is half the side.
                    double side = Math.Min(baseWidth, baseHeight) / 4;
                    canvas.DrawRoundRect(baseWidth - side, 0, side, side, side / 2, 0, SKColors.Transparent, Colors.newVersionButtonBackgroundColor.ToSKColor());
                }
            }
        }

        /// <summary>
        /// alwaysWhite receives the AlwaysColored flag; without it, disabled or idle buttons get no
        /// fill and no border.
        /// </summary>
        private void Draw(BaseCanvas canvas, double baseWidth, double baseHeight, IButton model, bool alwaysWhite, bool drawBorder)
        {
            if (alwaysWhite)
            {
                DrawRect(canvas, baseWidth, baseHeight, GetIdleBackgroundColor);

                if (drawBorder)
                {
                    Color borderColor = model.IsButtonEnabled ? Colors.defaultTextColor : Colors.disabledTextColor;
                    // A second pass with a transparent fill and a 1-wide stroke, so the border
                    // sits on top of the idle fill.
                    DrawRect(canvas, baseWidth, baseHeight, null, 1.0, borderColor);
                }
            }

            // Clicked takes precedence over hover; disabled buttons get no overlay, and an overlay
            // is drawn over any idle fill.
            if (model.IsButtonEnabled)
            {
                Color backgroundColor = null;
                if (model.IsClicked)
                {
                    backgroundColor = ClickedColor ?? Colors.bitTransparentWhite;
                }
                else if (model.IsMouseOver)
                {
                    backgroundColor = Colors.transparentWhite;
                }

                if (backgroundColor != null)
                {
                    DrawRect(canvas, baseWidth, baseHeight, backgroundColor);
                }
            }
        }

        private void DrawRect(BaseCanvas canvas, double baseWidth, double baseHeight, Color backgroundColor, double strokeThickness = 0.0, Color borderColor = null)
        {
            // A null border color becomes black and a null fill becomes transparent; with the
            // default stroke of 0 only the fill shows.
            canvas.DrawRoundRect(0, 0, baseWidth, baseHeight, Radius, strokeThickness, borderColor == null ? SKColors.Black : borderColor.ToSKColor(), backgroundColor == null ? SKColors.Transparent : backgroundColor.ToSKColor());
        }
    }
}
