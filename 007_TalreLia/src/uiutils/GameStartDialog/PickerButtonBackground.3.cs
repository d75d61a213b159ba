/*
 * Repaints the picker button background by invalidating its surface in the handler for its
 * drawing's property changes.
 */
using System.ComponentModel;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.GameStartDialog;

public class PickerButtonBackground : SKBaseCanvasView<PickerButtonBackgroundDrawing>
{
    private void OnDrawingPropertyChanged(object? sender, PropertyChangedEventArgs args)
    {
        InvalidateSurface();
    }
}
