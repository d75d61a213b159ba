/*
 * Label that switches its font family to bold when it is created.
 */
namespace TalreLia.uiutils;

public class CustomBoldLabel : CustomLabel
{
    public CustomBoldLabel()
    {
        UpdateFontFamily(true);
    }
}
