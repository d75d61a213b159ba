/*
 * Regular-weight entry whose text color can also be set through IFontView, forwarding to
 * Entry.TextColor.
 */
using TalreLia.pages;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;

namespace TalreLia.uiutils;

public class CustomRegularEntry : CustomEntry, IFontView {
    public CustomRegularEntry() {
        FontAttributes = FontAttributes.None;
        UpdateFontFamily(false, false);
    }
    
    Color IFontView.TextColor {
        set => TextColor = value;
    }
}
