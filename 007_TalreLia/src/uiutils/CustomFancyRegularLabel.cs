/*
 * Gives a regular label the default fancy font type instead of its inherited one.
 */
using TalreLia.tools;

namespace TalreLia.uiutils
{
    public class CustomFancyRegularLabel : CustomRegularLabel
    {
        protected override TextTool.FontType FontType => TextTool.DefaultFancyFontType;
    }
}
