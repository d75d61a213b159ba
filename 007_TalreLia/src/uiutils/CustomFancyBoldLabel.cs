/*
 * Gives a bold label the default fancy font type instead of its inherited one.
 */
using TalreLia.tools;

namespace TalreLia.uiutils
{
    public class CustomFancyBoldLabel : CustomBoldLabel
    {
        protected override TextTool.FontType FontType => TextTool.DefaultFancyFontType;
    }
}
