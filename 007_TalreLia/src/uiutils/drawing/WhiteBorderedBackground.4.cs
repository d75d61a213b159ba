/*
 * Lets callers set the normal and clicked background colours on the drawing; the property-change
 * handler invalidates the surface so those changes get redrawn.
 */
using System.ComponentModel;

namespace TalreLia.uiutils.drawing;

public partial class WhiteBorderedBackground : SKBaseCanvasView<WhiteBorderedBackgroundDrawing>
{
    public void UpdateBackgroundColor(Color backgroundColor, Color clickedColor)
    {
        DrawingInstance.BackgroundColor = backgroundColor;
        DrawingInstance.ClickedBackgroundColor = clickedColor;
    }

    private void OnDrawingPropertyChanged(object? sender, PropertyChangedEventArgs args)
    {
        InvalidateSurface();
    }
}
