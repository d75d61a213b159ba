/*
 * Label preset to bold, non-italic text and matching font family.
 */
namespace TalreLia.uiutils;

public class CustomBoldLabel : CustomLabel {
    public CustomBoldLabel() {
        FontAttributes = FontAttributes.Bold;
        UpdateFontFamily(true, false);
    }
}
