/*
 * Builds a full-width button whose single horizontal row holds a bold title and an optional
 * one-line info text. Fonts are smaller on tiny screens, and the text is greyed when the button is
 * created disabled.
 */
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using TalreLia.pages;
using Classic.pages;
using Colors = TalreLia.utils.Colors;

namespace Classic.uiutils
{
    public class LocalBotButton : GridButton
    {
        public LocalBotButton(string topText, string infoText, bool isButtonEnabled) :
            base(true, true)
        {
            // Tiny screens use 16 and 15 for the two texts; other screens use 18 and 17.
            var isTinyScreen = BasePage.ScreenTool.IsTinyScreen();
            var firstFontSize = isTinyScreen ? 16 : 18;
            var secondFontsize = isTinyScreen ? 15 : 17;

            // The text colour is chosen once here from isButtonEnabled, and the info label repeats
            // the same choice.
            var topLabel = new CustomSpannableLabel
            {
                FontSize = firstFontSize,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = 3,
                SecureFormattedString = TextTool.MakeBold(TextTool.DefaultPlainTextFontType, topText, firstFontSize),
                TextColor = isButtonEnabled ? Colors.defaultTextColor : Colors.disabledTextColor
            };

            // The info label cuts its tail to stay on one line. It is hidden when infoText is
            // null, empty or whitespace, leaving only the title.
            var bottomLabel = new CustomRegularLabel
            {
                FontSize = secondFontsize,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(5, 2),
                Text = infoText,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = isButtonEnabled ? Colors.defaultTextColor : Colors.disabledTextColor,
                IsVisible = !string.IsNullOrWhiteSpace(infoText)
            };

            var text_stack = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 3,
                Children = {
                    topLabel,
                    bottomLabel
                }
            };
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Margin = new Thickness(3, 5);
            // Stores the same enabled flag that picked the label colours above on the base button.
            IsButtonEnabled = isButtonEnabled;
            Children.Add(text_stack);
        }
    }
}
