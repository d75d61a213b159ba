/*
 * Enabled-aware white grid button with an image background; the image is inserted at index 0 so it
 * is drawn behind whatever the base button already holds.
 */
using TalreLia.tools;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace TalreLia.uiutils;

public class CheckWordActionButton : SimpleDisablingWhiteGridButton
{
    public CheckWordActionButton() : base(true, false)
    {
        var background = new CustomImage
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            ImageSourceName = "last_ods_dictionary_button_background"
        };

        this.Children.Insert(0, background);
    }
}
