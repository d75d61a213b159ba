using Xamarin.Forms;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils
{
    public class SubscribeOfferOkButton : SimpleLabelButton
    {
        /// <summary>
        /// Underlined, bold and rounded, with a fixed pressed colour, no default background and no
        /// border.
        /// </summary>
        public SubscribeOfferOkButton() : base(true, true, true, Color.FromHex("#F1AAA8"), null, false, 4, Colors.defaultTextColor)
        { }
    }
}
