/*
 * Canvas view drawn through ImageGridButtonForegroundDrawing, with a handler shaped for
 * property-change notifications.
 */
using TalreLia.uiutils.drawing;
using System.ComponentModel;

namespace TalreLia.uiutils.drawing;

public class ImageGridButtonForeground : SKBaseCanvasView<ImageGridButtonForegroundDrawing>
{
    private void ImageGridButtonForeground_OnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
    }
}
