/*
 * An underlined SimpleLabelButton with no white background and a start-aligned label; the
 * parameterless form is not bold and uses the default text color.
 */
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils
{
    public class LinkButton : SimpleLabelButton
    {
        public LinkButton() : this(false, Colors.defaultTextColor)
        { }

        public LinkButton(bool isBold, Color? defaultTextColor) : base(
            hasWhiteBackground: false,
            isBold: isBold,
            defaultTextColor: defaultTextColor)
        { }

        protected override LayoutOptions LabelHorizontalOptions => LayoutOptions.Start;
        protected override bool Underline => true;
    }
}
