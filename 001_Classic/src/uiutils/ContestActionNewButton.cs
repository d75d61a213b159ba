/*
 * Newer-style contest button that stacks its title and a hidden time line in its own vertical
 * layout. SetTime reveals the time under a fixed title pushed toward the bottom. ResetTimer hides
 * the time and restores the default caption, font size and centering, undoing what SetTime set.
 */
#region

using Classic.utils;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Colors = TalreLia.utils.Colors;

#endregion

namespace Classic.uiutils
{
    public class ContestActionNewButton : ActionNewButton, IContestActionButton
    {
        private CustomLabel TimeLabel { get; set; }

        private CustomStackLayout MainLayout { get; set; }

        /// <summary>
        /// Starts with the shared default contest caption and this class's button colors; the
        /// remaining arguments go to the base as given.
        /// </summary>
        public ContestActionNewButton()
            : base(ContestActionButton.ContestButtonDefaultText, Colors.defaultTextColor,
                ClassicColors.newActionButtonsBackgroundColor, ClassicColors.newActionButtonsClickedColor, false,
                84)
        {
        }

        protected override void InitButtonContent(string title, Color textColor, bool isBold)
        {
            // Built and added before the base call so that ContentLayoutChildren, which returns
            // MainLayout.Children, already has a layout behind it when the base content is
            // created.
            MainLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            Children.Add(MainLayout);

            base.InitButtonContent(title, textColor, isBold);

            // Added after the base content, so it sits below the title in the vertical stack; it
            // stays hidden until SetTime.
            TimeLabel = new CustomFancyBoldLabel
            {
                FontSize = PlatformTool.IsMobile ? 13 : 15,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                TextColor = textColor,
                IsVisible = false,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            MainLayout.Children.Add(TimeLabel);
        }

        /// <summary>
        /// Sends children added through this property into MainLayout instead of the button itself.
        /// </summary>
        protected override IList<IView> ContentLayoutChildren => MainLayout.Children;

        public void SetTime(string timeText, Color textColor)
        {
            // Always uses the full caption here, even on mobile where the default caption is
            // shorter.
            TitleLabel.Text = "Contester";
            TitleLabel.FontSize = PlatformTool.IsMobile ? 15 : 15;
            TimeLabel.IsVisible = true;
            TimeLabel.Text = timeText;
            TimeLabel.TextColor = textColor;
            // The title is anchored to the bottom of its share of space and the time label to the
            // top of its share, so the two meet near the center.
            TitleLabel.VerticalOptions = LayoutOptions.EndAndExpand;
            TitleLabel.VerticalTextAlignment = TextAlignment.End;
        }

        public void ResetTimer()
        {
            // Restores the platform default caption, which on mobile differs from the caption
            // SetTime shows.
            TitleLabel.Text = ContestActionButton.ContestButtonDefaultText;
            TitleLabel.FontSize = ActionNewButton.BaseTitleFontSize;
            TimeLabel.IsVisible = false;
            TimeLabel.TextColor = Microsoft.Maui.Graphics.Colors.Black;
            TitleLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            TitleLabel.VerticalTextAlignment = TextAlignment.Center;
        }

        bool IActionButton.IsVisible
        {
            get => IsVisible;
            set => IsVisible = value;
        }
    }
}
