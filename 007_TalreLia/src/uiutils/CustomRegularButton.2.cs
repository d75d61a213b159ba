/*
 * Button preset to regular, non-bold, non-italic text and matching font family.
 */
using Microsoft.Maui.Controls.Shapes;

namespace TalreLia.uiutils;

public class CustomRegularButton : CustomButton {
    public CustomRegularButton() {
        FontAttributes = FontAttributes.None;
        UpdateFontFamily(false, false);
    }
}
