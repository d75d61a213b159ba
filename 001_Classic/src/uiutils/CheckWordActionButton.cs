/*
 * Builds an action button whose first child is a full-size image, so the image sits behind the
 * button's other content.
 */
using Microsoft.Maui.Controls;
using TalreLia.uiutils;


namespace Classic.uiutils
{
    public class CheckWordActionButton : ActionButton
    {
        public CheckWordActionButton() : base(true)
        {
            CustomImage background = new CustomImage 
                { 
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ImageSourceName = "last_ods_dictionary_button_background"
                };
            // Inserting at index 0 rather than adding puts the image under any children the base
            // constructor already added, because earlier children are drawn first.
            this.Children.Insert(0, background);

        }
    }
}
