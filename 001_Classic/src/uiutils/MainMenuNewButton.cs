/*
 * Builds a rounded main-menu button holding one horizontal row: a 20x20 icon, a title and, only
 * when text is given, a regular label. The constructor applies the size requests, then the
 * platform shadow if requested, then builds the content. Afterwards, each change of the base
 * enabled state fades or restores the whole button through IsEnabledValueUpdated.
 */
using Microsoft.Maui.Controls;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.pages;
using TalreLia.dialogs;
using Colors = TalreLia.utils.Colors;

namespace Classic.uiutils
{
    /*
     * Buttons in the main menu
     */
    public class MainMenuNewButton : GridButton
    {
        /// <summary>
        /// Corner radius passed to the base GridButton.
        /// </summary>
        private const double RADIUS = 4;
        private void InitShadow()
        {
            // Drawing is delegated to BasePage.PlatformDependant with fixed arguments, and this is
            // only called when hasShadow is true.
            BasePage.PlatformDependant.SetShadow(this, false, 5, 16);
        }
        /// <summary>
        /// A rounded, borderless menu button heightRequest high and widthRequest wide (-1: sized by
        /// its layout), on backgroundColor or, when null, the menu buttons' colour; hasShadow lifts
        /// it with the platform shadow.
        /// </summary>
        public MainMenuNewButton(string title, string text, string iconName, double heightRequest = -1, double widthRequest = -1,
            bool hasShadow = false, Color? backgroundColor = null)
            : base(true, true, backgroundColor ?? Colors.mainMenuNewButtonBackgroundColor, null, false, RADIUS)
        {
            HeightRequest = heightRequest;
            WidthRequest = widthRequest;
            if (hasShadow)
                InitShadow();
            InitButtonContent(title, text, iconName);
        }

        private Label Title { get; set; }
        /// <summary>
        /// Stays null when the constructor receives a null text.
        /// </summary>
        private Label Label { get; set; }

        private void InitButtonContent(string title, string text,
            string iconName)
        {
            var titleStackLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(8, 16)
            };

            var image = new CustomImage
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                ImageSourceName = iconName,
                Margin = new Thickness(0, 0, 0, 5),
                WidthRequest = 20,
                HeightRequest = 20
            };

            // The title size follows the dialog message font size, so menu titles match dialog
            // text.
            Title = new CustomFancyBoldLabel
            {
                FontSize = BaseDialogWithTitle.GetMessageFontSize(),
                Text = title,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 5),
                TextColor = Colors.defaultTextColor
            };

            titleStackLayout.Children.Add(image);
            titleStackLayout.Children.Add(Title);

            // Only null gives a title-only button; an empty string still adds an empty label.
            if (text != null)
            {
                Label = new CustomRegularLabel
                {
                    FontSize = BasePage.ScreenTool.IsTinyScreen() ? 15 : 18,
                    Text = text,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Colors.defaultTextColor
                };
                titleStackLayout.Children.Add(Label);
            }
            Children.Add(titleStackLayout);
        }

        /// <summary>
        /// Runs the base update first, then sets opacity to 1 when enabled and 0.4 when disabled,
        /// so a disabled entry stays visible but faded.
        /// </summary>
        protected override void IsEnabledValueUpdated()
        {
            base.IsEnabledValueUpdated();
            Opacity = IsButtonEnabled ? 1 : 0.4;
        }
    }
}
