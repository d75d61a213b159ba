/*
 * Button whose font is the bold variant returned by TextTool.GetFont(true).
 */
using TalreLia.tools;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils
{
    public class CustomBoldButton : CustomButton
    {
        public CustomBoldButton()
        {
            FontFamily = TextTool.GetFont(true);
        }
    }
}
