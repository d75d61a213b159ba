/*
 * Label button fixed to a white, always-white background with a regular label. Background and
 * clicked colors must be given, and the rest pass through to SimpleLabelButton.
 */
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.uiutils;

public class SimpleWhiteRegularLabelButton: SimpleLabelButton
{
    public SimpleWhiteRegularLabelButton(Color backgroundColor, Color clickedColor, bool drawBorder = true, int cornerRadius = 0, Color defaultTextColor = null) : 
        base(true, false, true, backgroundColor, clickedColor, drawBorder, cornerRadius, defaultTextColor)
    {
        
    }
}
