/*
 * Repaints the canvas by invalidating its surface when the drawing reports a property change.
 */
using System.ComponentModel;

namespace TalreLia.uiutils.drawing;

public class ImageGridButtonForeground : SKBaseCanvasView<ImageGridButtonForegroundDrawing>
{
    private void OnDrawingPropertyChanged(object? sender, PropertyChangedEventArgs args)
    {
        InvalidateSurface();
    }
}
