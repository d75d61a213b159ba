/*
 * Label preset to regular, non-italic text and matching font family.
 */
namespace TalreLia.uiutils;

public class CustomRegularLabel : CustomLabel {
    public CustomRegularLabel() {
        FontAttributes = FontAttributes.None;
        UpdateFontFamily(false, false);
    }
}
