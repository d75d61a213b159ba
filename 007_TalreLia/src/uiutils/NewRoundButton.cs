/*
 * A round GridButton of height 38 showing a 20x20 icon, optionally followed by a text label,
 * centered in a horizontal stack. The corner radius is half the height, so the default 38-wide
 * button is a circle and a wider one becomes a pill shape. UpdateText and UpdateImage change the
 * content after construction, and the button drops to 40% opacity while disabled.
 */
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils
{
    public class NewRoundButton : GridButton
    {
        public const double ROUND_BUTTON_HEIGHT = 38;
        public const double ICON_HEIGHT = 20;
        public const double ELONGATED_ROUND_BUTTON_WIDTH = 70;

        /// <summary>
        /// 38 / 2 = 19, which rounds the ends fully.
        /// </summary>
        private const double RADIUS = ROUND_BUTTON_HEIGHT / 2;

        private CustomImage Icon { get; set; }
        private CustomLabel Label { get; set; }

        private string IconName { get; set; }
        private string Text { get; }

        public NewRoundButton(string iconName, Color backgroundColor, Color clickedColor, string text = null, double width = double.NaN) : base(
            true, true, backgroundColor, clickedColor, false, RADIUS)
        {
            HeightRequest = ROUND_BUTTON_HEIGHT;
            // NaN means no width was given, which yields a 38x38 button; any other value sets the
            // width directly.
            WidthRequest = double.IsNaN(width) ? ROUND_BUTTON_HEIGHT : width;
            VerticalOptions = LayoutOptions.Center;
            IconName = iconName;
            Text = text;
            InitButtonContent(iconName, text);
        }

        private void InitButtonContent(string iconName, string text)
        {
            Icon = new CustomImage
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = ICON_HEIGHT,
                WidthRequest = ICON_HEIGHT,
                ImageSourceName = iconName,
            };
            CustomStackLayout stackLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    Icon,
                },
            };
            // With null text no label is created, and Label remains null.
            if (text != null)
            {
                Label = new CustomRegularLabel
                {
                    FontSize = GetFontSize,
                    Text = text,
                    Margin = new Thickness(3, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Colors.defaultTextColor,
                };
                stackLayout.Children.Add(Label);
            }

            Children.Add(stackLayout);
        }

        private static double GetFontSize => PlatformTool.IsMobile ? 17 : 18;

        public void UpdateText(string text)
        {
            // Requires the button to have been built with non-null text, since Label is only set
            // in that case.
            Label.Text = text;
        }

        protected override void IsEnabledValueUpdated()
        {
            base.IsEnabledValueUpdated();
            // Runs after the base update and reads IsButtonEnabled: enabled gives opacity 1,
            // disabled gives 0.4.
            Opacity = IsButtonEnabled ? 1 : 0.4;
        }

        public void UpdateImage(string iconName)
        {
            IconName = iconName;
            // Stores the new name, then pushes it to the image that is already shown.
            Icon.ImageSourceName = IconName;
        }
    }
}
