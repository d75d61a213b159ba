/*
 * Draws a menu background on a canvas through a MenuBackgroundViewDrawing handed to the base
 * class. Changing the colour writes it into that drawing and then asks the canvas to repaint.
 */
using Microsoft.Maui;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using TalreLia.uiutils.drawing;
using CALVINEX.Gestures;

namespace TalreLia.uiutils;

public class MenuBackgroundView : SKBaseCanvasView < TalreLia . uiutils . drawing . MenuBackgroundViewDrawing > , IMenuBackgroundView
{
public MenuBackgroundView ( Microsoft . Maui . Graphics . Color backgroundColor , bool roundedCorners = true )
: base ( new MenuBackgroundViewDrawing ( backgroundColor , roundedCorners ) )
{

}

public void UpdateBackgroundColor ( Microsoft . Maui . Graphics . Color color )
{
ViewDrawing . BackgroundColor = color ;
// The drawing only holds the colour, so without this invalidation the new colour would not appear
// until something else forces a redraw.
Invalidate ( ) ;
}

}
