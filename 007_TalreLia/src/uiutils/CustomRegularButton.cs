/*
 * Button that starts with TextTool's regular, non-bold, non-italic font.
 */
using TalreLia.tools;

namespace TalreLia.uiutils;

public class CustomRegularButton : CustomButton
{
    public CustomRegularButton()
    {
        FontFamily = TextTool.GetFont(false, false);
    }
}
