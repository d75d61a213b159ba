/*
 * An underlined SimpleLabelButton whose base settings are all fixed here, including the color
 * #F1AAA8 and the default text color.
 */
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils
{
    public class SubscribeOfferOkButton : SimpleLabelButton
    {
        public SubscribeOfferOkButton() : base(true, true, false, null, Color.FromArgb("#F1AAA8"), false, 4, Colors.defaultTextColor)
        { }

        protected override bool Underline => true;
    }
}
