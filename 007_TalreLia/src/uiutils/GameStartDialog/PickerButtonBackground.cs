/*
 * Draws a CustomPickerButton's background and invalidates on every property change of that button,
 * so changes such as IsChecked trigger a redraw.
 */
using TalreLia.utils;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.GameStartDialog
{
    public class PickerButtonBackground : SKBaseCanvasView<PickerButtonBackgroundDrawing>
    {
        public PickerButtonBackground(CustomPickerButton model) : base(new PickerButtonBackgroundDrawing(model))
        {
            model.PropertyChanged += (sender, args) =>
            {
                Invalidate();
            };
        }
    }
}
