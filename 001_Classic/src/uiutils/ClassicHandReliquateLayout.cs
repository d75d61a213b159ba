/*
 * Builds a clickable player-style block that stacks two given views vertically over a
 * platform-specific background. Through IClassicClickableLayout it reports a fixed state: not
 * highlighted, the standard border color, and a border thickness of 2.
 */
using Microsoft.Maui.Controls;
using TalreLia.uiutils;
using TalreLia.tools;
using TalreLia.pages;
using Classic.utils;

namespace Classic.uiutils
{
    public class ClassicHandReliquateLayout : GridButton, IClassicClickableLayout
    {
        public ClassicHandReliquateLayout(View aboveOrBelowHandLayout, GridButton handReliquateLayout)
        {
            // Runs before insideLayout is added, so the plain Add at the end of
            // HandleBackgroundView still leaves the background first and beneath the stacked
            // views.
            HandleBackgroundView();

            CustomStackLayout insideLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            insideLayout.Children.Add(aboveOrBelowHandLayout);
            insideLayout.Children.Add(handReliquateLayout);

            Children.Add(insideLayout);
        }

        private void HandleBackgroundView()
        {
            View background = PlatformTool.IsWpf ? (View)new Classic.uiutils.wpf.WpfClassicPlayerLayoutBackground(this)
                                                 : new ClassicPlayerLayoutBackground(this);
            background.HorizontalOptions = LayoutOptions.FillAndExpand;
            background.VerticalOptions = LayoutOptions.FillAndExpand;

            Children.Add(background);
        }

        /// <summary>
        /// These values are constants, so the border never changes with click or highlight state.
        /// </summary>
        public bool IsHighlighted => false;
        public Color BorderColor => ClassicColors.StandardLayoutBorderColor;
        public double BorderThickness => 2;
    }
}
