/*
 * Entry that sets the regular font from either constructor and lets IFontView set its text colour.
 */
using TalreLia.tools;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils;

public class CustomRegularEntry : CustomEntry, IFontView
{
    public CustomRegularEntry()
    {
        FontFamily = TextTool.GetFont(false, false);
    }

    /// <summary>
    /// Passes the background colour to CustomEntry, then applies the same regular font.
    /// </summary>
    public CustomRegularEntry(Color backgroundColor) : base(backgroundColor)
    {
        FontFamily = TextTool.GetFont(false, false);
    }

    Color IFontView.TextColor { set => TextColor = value; }
}
