/*
 * Label button fixed to a white, always-white background with a bold label. Every other argument
 * passes through to SimpleLabelButton.
 */
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.uiutils;

public class SimpleWhiteBoldLabelButton : SimpleLabelButton
{
    public SimpleWhiteBoldLabelButton(Color backgroundColor = null,
        Color clickedColor = null, bool drawBorder = true, int cornerRadius = 0, Color defaultTextColor = null): base(true, true, true, backgroundColor,
        clickedColor, drawBorder, cornerRadius, defaultTextColor)
    {

    }
}
