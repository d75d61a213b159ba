/*
 * A label that takes the default plain-text font type and applies the light font weight when it is
 * constructed.
 */
using TalreLia.tools;

namespace TalreLia.uiutils
{
    public class CustomLightLabel : CustomLabel
    {
        public CustomLightLabel()
        {
            UpdateFontFamily(TextTool.CustomFontWeight.LIGHT, false);
        }

        protected override TextTool.FontType FontType => TextTool.DefaultPlainTextFontType;
    }
}
