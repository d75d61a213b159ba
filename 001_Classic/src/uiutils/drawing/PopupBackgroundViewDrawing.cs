/*
 * Paints a speech-bubble popup: a rounded body that stops ARROW_HEIGHT above the bottom, plus a
 * downward triangle in the same colour so the two read as one shape. The arrow's horizontal place
 * comes from the popup's ArrowCenter and its tip from PopupHeight, both read on each Draw.
 */
using Classic.dialogs;
using TalreLia.uiutils;
using TalreLia.uiutils.drawing;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace Classic.uiutils.drawing
{
    public class PopupBackgroundViewDrawing : ViewDrawing
    {
        public const int RADIUS = 4;
        public const int ARROW_HEIGHT = 8;
        /// <summary>
        /// ArrowLeft and ArrowRight each sit ARROW_HEIGHT from the centre, so the drawn base has
        /// this width.
        /// </summary>
        public const int ARROW_WIDTH = ARROW_HEIGHT * 2;

        static readonly Color BackgroundColor = Color.FromArgb("BF000000");

        public PopupBackgroundViewDrawing(IPopup popup)
        {
            Popup = popup;
        }

        IPopup Popup { get; }

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            if (baseWidth > 0 && baseHeight > 0)
            {
                // Popup background:
                canvas.DrawRoundRect(
                    left: 0,
                    top: 0,
                    width: baseWidth,
                    height: baseHeight - ARROW_HEIGHT,
                    radius: RADIUS,
                    strokeThickness: 0,
                    borderColor: SKColors.Transparent,
                    fillColor: BackgroundColor.ToSKColor());

                // With the arrow shape:
                canvas.DrawTriangle(
                    ArrowLeft, ArrowTop,
                    ArrowRight, ArrowTop,
                    ArrowCenter, ArrowBottom,
                    BackgroundColor.ToSKColor());
            }
        }

        /// <summary>
        /// With ArrowCenter 100 and PopupHeight 120 the triangle is (92,112), (108,112), (100,120);
        /// its base lines up with the body's bottom edge only when PopupHeight equals baseHeight.
        /// </summary>
        double ArrowLeft => ArrowCenter - ARROW_HEIGHT;
        double ArrowRight => ArrowCenter + ARROW_HEIGHT;
        double ArrowCenter => Popup.ArrowCenter;
        double ArrowBottom => Popup.PopupHeight;
        double ArrowTop => ArrowBottom - ARROW_HEIGHT;
    }
}
