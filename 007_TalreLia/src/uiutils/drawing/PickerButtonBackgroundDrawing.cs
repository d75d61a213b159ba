/*
 * Paints the background of a picker button from the state of its model. A checked button gets a
 * filled rounded rectangle whose green shade depends on click and hover. If a checked button is
 * neither enabled nor locked-checked, it falls back to the idle look in the disabled colour.
 * Unchecked buttons always get the idle look: disabled-colour lines, or green lines with a
 * pressed, hover or transparent fill.
 */
using TalreLia.uiutils.GameStartDialog;
using TalreLia.utils;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils.drawing;

public class PickerButtonBackgroundDrawing(CustomPickerButton model): ViewDrawing
{
    private CustomPickerButton Model { get; } = model;

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);

        if (baseWidth <= 0 || baseHeight <= 0)
            return;

        if (Model.IsChecked)
        {
            if (Model.IsLockedCheckedEnabled || Model.IsButtonEnabled)
                DrawRoundRect(canvas, baseWidth, baseHeight, Model.IsClicked ? Colors.darkTransparentGreenColor :
                    Model.IsMouseOver ? Colors.darkBitTransparentGreenColor : Colors.darkGreenColor);
            else
                DrawIdleBackground(canvas, baseWidth, baseHeight, Colors.disabledPickerButtonColor);
            return;
        }

        if (!Model.IsButtonEnabled)
        {
            DrawIdleBackground(canvas, baseWidth, baseHeight, Colors.disabledPickerButtonColor);
            return;
        }

        if (Model.IsClicked)
        {
            DrawIdleBackground(canvas, baseWidth, baseHeight, Colors.darkGreenColor, Colors.pressedPickerButtonColor);
        }
        else
        {
            DrawIdleBackground(canvas, baseWidth, baseHeight, Colors.darkGreenColor,
                Model.IsMouseOver ? Colors.transparentWhite : Microsoft.Maui.Graphics.Colors.Transparent);
        }
    }

    static void DrawIdleBackground(BaseCanvas canvas, double baseWidth, double baseHeight,
        Microsoft.Maui.Graphics.Color lineColor, Microsoft.Maui.Graphics.Color rectColor = null)
    {
        if (rectColor != null)
            canvas.DrawRect(0, 5, baseWidth, baseHeight - 10, rectColor.ToSKColor());
        canvas.DrawLine(0, 5, baseWidth, 5, 2, lineColor.ToSKColor());
        canvas.DrawLine(0, baseHeight - 5, baseWidth, baseHeight - 5, 2, lineColor.ToSKColor());
    }

    static void DrawRoundRect(BaseCanvas canvas, double baseWidth, double baseHeight, Microsoft.Maui.Graphics.Color color)
    {
        canvas.DrawRoundRect(0, 0, baseWidth, baseHeight, 5, 0, SKColors.Black, color.ToSKColor());
    }
}
