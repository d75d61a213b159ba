/*
 * An image button type that adds nothing to CustomImageButton.
 */
namespace TalreLia.uiutils
{
    public class CustomWhiteBackgroundImageButton : CustomImageButton
    {
    }
}
