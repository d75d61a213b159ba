/*
 * Label that sets the regular, non-bold, non-italic font when it is constructed.
 */
using TalreLia.tools;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace TalreLia.uiutils;

public class CustomRegularLabel : CustomLabel
{
    public CustomRegularLabel()
    {
        UpdateFontFamily(false, false);
    }
}
