/*
 * Wraps a hand-letters view and a reliquate view in a grid that behaves differently by platform.
 * On desktop it adds a background view, stacks both views vertically, pads itself and ties its
 * width to the board container. On other platforms only the hand-letters view is shown, with no
 * padding. Update recomputes padding and width when the letters move above or below the board, and
 * the constructor calls it once at the end.
 */
using Microsoft.Maui.Controls;
using TalreLia.uiutils;
using TalreLia.tools;
using TalreLia.pages;

namespace Classic.uiutils
{
    public class ClassicHandLettersAndReliquateLayout : Grid
    {
        public static Thickness InsidePadding => PlatformTool.IsDesktop ? new Thickness(8, 5, 8, 8) : 0;

        private static BoardPage BoardPage => (BoardPage)PlatformDependant.CurrentPage;

        public static Thickness GetPadding(bool areLettersAboveBoard)
        {
            if (!PlatformTool.IsDesktop)
            {
                return 0;
            }

            // Example: letters above the board give (5, 5, 5, 0) and letters below give (5, 0, 5,
            // 5); left and right stay at 5.
            return new Thickness(5, areLettersAboveBoard ? 5 : 0, 5, areLettersAboveBoard ? 0 : 5);
        }

        public ClassicHandLettersAndReliquateLayout(View handLettersLayout, View reliquateLayout, bool areLettersAboveBoard)
        {
            HandleBackgroundView();

            CustomStackLayout insideLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = InsidePadding
            };

            insideLayout.Children.Add(handLettersLayout);

            // The reliquate view is dropped entirely off desktop, so callers can pass it on every
            // platform.
            if (PlatformTool.IsDesktop)
            {
                insideLayout.Children.Add(reliquateLayout);
            }

            Children.Add(insideLayout);

            Update(areLettersAboveBoard);
        }

        public void Update(bool areLettersAboveBoard)
        {
            Thickness padding = GetPadding(areLettersAboveBoard);

            if (PlatformTool.IsDesktop)
            {
                // The width request is the container board side minus 10, which is the left plus
                // right padding from GetPadding.
                WidthRequest = LayoutTool.GetContainerBoardSide() - padding.HorizontalThickness;
            }

            Padding = padding;
        }

        private void HandleBackgroundView()
        {
            if (PlatformTool.IsDesktop)
            {
                View background = PlatformTool.IsWpf ? (View)new Classic.uiutils.wpf.WpfClassicStandardLayoutBackground(this)
                                                     : new ClassicStandardLayoutBackground(this);
                background.HorizontalOptions = LayoutOptions.FillAndExpand;
                background.VerticalOptions = LayoutOptions.FillAndExpand;

                // This runs first in the constructor, so the background becomes the grid's first
                // child and lies beneath insideLayout in the same cell.
                Children.Insert(0, background);
            }
        }
    }
}
