/*
 * Canvas view drawn through PickerButtonBackgroundDrawing, with a handler shaped for
 * property-change notifications.
 */
using TalreLia.board;
using TalreLia.uiutils.drawing;
using System.ComponentModel;

namespace TalreLia.uiutils.GameStartDialog;

public class PickerButtonBackground : SKBaseCanvasView<PickerButtonBackgroundDrawing>
{
    private void PickerButtonBackground_OnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
    }
}
