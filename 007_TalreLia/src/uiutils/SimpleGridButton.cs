/*
 * Grid button that passes its arguments straight through. The parameterless form means a white
 * background, not always white, no background or clicked color, and a border.
 */
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.uiutils;

public class SimpleGridButton : GridButton
{
    public SimpleGridButton(): this(true, false, null, true)
    {

    }

    public SimpleGridButton(bool hasWhiteBackground, bool alwaysWhite, Color? backgroundColor = null, bool drawBorder = true) 
        : base(hasWhiteBackground, alwaysWhite, backgroundColor, null, drawBorder)
    {

    }

}
