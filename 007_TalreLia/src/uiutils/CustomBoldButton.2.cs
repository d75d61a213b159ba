/*
 * Button preset to bold, non-italic text and matching font family.
 */
namespace TalreLia.uiutils;

public class CustomBoldButton : CustomButton {
    public CustomBoldButton() {
        FontAttributes = FontAttributes.Bold;
        UpdateFontFamily(true, false);
    }
}
