/*
 * Draws a picker button's background, passing a solo-mobile flag to the drawing, and flags a
 * redraw on every property change of the button model.
 */
using TalreLia.uiutils.GameStartDialog;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfPickerButtonBackground : WpfDrawView<PickerButtonBackgroundDrawing>
    {
        public WpfPickerButtonBackground(CustomPickerButton model, bool isSoloMobileButton)
            : base(new PickerButtonBackgroundDrawing(model, isSoloMobileButton))
        {
            model.PropertyChanged += (_, _) => Invalidate();
        }
    }
}
