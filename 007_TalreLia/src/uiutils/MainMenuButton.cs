/*
 * Menu button with a white background whose content is a horizontal row of a 30 by 30 icon and a
 * centered bold label. One constructor uses the shared ButtonWidth plus a bottom margin, the other
 * takes an optional width and font size. Both finish by calling InitButtonContent, which creates
 * the label that UpdateText later changes.
 */
using System;
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.uiutils
{
    /// <summary>
    /// A button with a text and an icon for main menu
    /// </summary>
    public class MainMenuButton : GridButton
    {
        #region constructors

        public MainMenuButton(string text, string iconName, double height, int marginBottom, Color backgroundColor = null) : base(true, true, backgroundColor)
        {
            HeightRequest = height;
            // ButtonWidth is 70 percent of the default screen width converted to dp, capped at
            // 320: a 400 dp width gives 280, while 600 dp would give 420, so 320 is used.
            WidthRequest = ButtonWidth;
            Margin = new Thickness(2, 2, 2, marginBottom);
            InitButtonContent(text, iconName);
        }

        public MainMenuButton(string text, string iconName, double height, double width = double.NaN, double fontSize = double.NaN) : base(true, true)
        {
            HeightRequest = height;
            // NaN is the default meaning no width was given, so the button stretches horizontally
            // instead.
            if (!double.IsNaN(width))
            {
                WidthRequest = width;
            }
            else
            {
                HorizontalOptions = LayoutOptions.FillAndExpand;
            }
            InitButtonContent(text, iconName, fontSize);
        }

        #endregion

        #region UI controls

        private Label Label { get; set; }

        #endregion

        /// <summary>
        /// The width of main menu buttons
        /// </summary>
        public static double ButtonWidth => Math.Min(ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Width) * 0.7, 320);

        /// <summary>
        /// Create the content of MainMenuButton
        /// </summary>
        private void InitButtonContent(string text, string iconName, double fontSize = double.NaN)
        {
            var stack = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 10
            };
            var btnImage = new CustomImage
            {
                ImageSourceName = iconName,
                WidthRequest = 30,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 10, 0)
            };
            // An explicit font size wins; otherwise phones use 18 and other devices 20.
            Label = new CustomBoldLabel
            {
                FontSize = !double.IsNaN(fontSize) ? fontSize : PlatformTool.IsPhone ? 18 : 20,
                Text = text,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = utils.Colors.defaultTextColor
            };
            stack.Children.Add(btnImage);
            stack.Children.Add(Label);
            // The row is appended after the background view that the base constructor inserted at
            // index 0, so it draws above that background.
            Children.Add(stack);
        }

        /// <summary>
        /// Updates label's text of the button
        /// </summary>
        /// <param name="text">The text to display</param>
        public void UpdateText(string text)
        {
            // Label is always set during construction, so this can be called at any time
            // afterwards.
            Label.Text = text;
        }
    }
}
