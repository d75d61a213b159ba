/*
 * Canvas view over a white-bordered background drawing; UpdateBackgroundColor writes the given
 * color into the drawing's BaseBackgroundColor without calling a redraw here.
 */
using TalreLia.utils;
using Microsoft.Maui.Graphics;
using System.ComponentModel;

namespace TalreLia.uiutils.drawing;

public partial class WhiteBorderedBackground : SKBaseCanvasView<WhiteBorderedBackgroundDrawing>
{
    public void UpdateBackgroundColor(Color backgroundColor, Color clickedColor)
    {
        Drawing!.BaseBackgroundColor = backgroundColor;
    }
    
    private void WhiteBorderedBackground_OnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
    }
}
