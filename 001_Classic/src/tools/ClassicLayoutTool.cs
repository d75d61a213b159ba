/*
 * Computes sizes and absolute popup positions in device-independent units for the board screens.
 * Each value starts from the default screen resolution, converted from pixels, and subtracts fixed
 * spacings plus sizes taken from LayoutTool and the page layouts. Results branch on platform:
 * tablet, phone, or neither. Some methods build on others: the reliquate popup's position uses the
 * mobile round-button spacing and the mobile top-words height, and the top-words height hands over
 * to the mobile version on any mobile platform.
 */
using Classic.pages;
using Classic.uiutils;
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui.Controls;

namespace Classic.tools
{
    public static class ClassicLayoutTool
    {
        public const double MAIN_MENU_COLUMN_ROW_SPACING = 20;
        public const double ROOM_MASTER_BUTTONS_HEIGHT = 100;
        public const double PLAYERS_LAYOUT_HEIGHT = 60;
        
        public static double SwitchButtonsHeight => 35;
        public static Thickness SwitchButtonsMargin => new Thickness(0, 15, 0, 0);
        
        public static double GetMobileRoundButtonsColumnSpacing(bool isGameEnded)
        {
            // 4 if game is NOT ended & 6 if game is ended
            // 5 if game is NOT ended & 7 if game is ended
            int numberOfRoundButtonsOnMobile = isGameEnded ? 6 : 4;
            // The spacing is the screen width in dp, minus the horizontal padding, the buttons at
            // 38 each, 70 and 1, divided by the number of gaps, then truncated to an int. For
            // example, with a width of 400, a padding of 20 and the game not ended: (400 - 20 -
            // 152 - 70 - 1) / 5 = 31.4, which gives 31.
            int numberOfRoundButtonsColumnsWithSpacingOnMobile = isGameEnded ? 7 : 5;
            
            return (int) ((ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Width) 
                            - LayoutTool.insideMobileMainLayoutPadding.HorizontalThickness - numberOfRoundButtonsOnMobile * 38
                            - 70 - 1) / numberOfRoundButtonsColumnsWithSpacingOnMobile);
        }

        public static double TchatContainerHeight(bool isGameInProgress)
        {
            // The height is 108 plus the hand tile width during a game, or plus the room master
            // button height otherwise, which gives 208.
            return 100 + 8 + (isGameInProgress ? LayoutTool.GetHandTileWidth() : ROOM_MASTER_BUTTONS_HEIGHT);
        }

        public static Point GetAbsoluteReliquatePopupLayoutLeftBottomMargin(
            BoardPage boardPage, bool isGameEnded, bool isMobileTopWordsListDisplayed)
        {
            var left = GetAbsoluteReliquatePopupLayoutLeftMargin(isGameEnded);
            double bottom;
            
            // The tablet case is tested first, so isMobileTopWordsListDisplayed only matters on
            // phones.
            if (PlatformTool.IsTablet)
                bottom = LayoutTool.insideMobileMainLayoutPadding.Bottom + 38;
            else if (PlatformTool.IsPhone & isMobileTopWordsListDisplayed)
                bottom = 10 + GetMobileTopWordsListViewHeight(boardPage) + 10 + 38;
            else
                bottom = LayoutTool.insideMobileMainLayoutPadding.VerticalThickness + 40 + 38;

            return new Point(left, bottom);
        }

        private static double GetAbsoluteReliquatePopupLayoutLeftMargin(bool isGameEnded)
        {
            // On a tablet the left edge is measured back from the right side of the screen, past
            // the board and fixed spacings. Elsewhere it sits right of the left padding, one round
            // button plus one column spacing in.
            return PlatformTool.IsTablet
                ? ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Width) - 10 - 38 - 10 - 
                  LayoutTool.GetBoardContainerSide() - 10 - 70
                : LayoutTool.insideMobileMainLayoutPadding.Left + 38 + GetMobileRoundButtonsColumnSpacing(isGameEnded);
        }
        
        public static Point GetAbsoluteSpecsPopupLayoutLeftBottomMargin()
        {
            var left = GetAbsoluteSpecsPopupLayoutLeftMargin();
            double bottom;
            
            if (PlatformTool.IsTablet)
                bottom = LayoutTool.insideMobileMainLayoutPadding.Bottom + 38;
            else
                bottom = LayoutTool.insideMobileMainLayoutPadding.VerticalThickness + 40 + 38;

            return new Point(left, bottom);
        }

        public static double GetAbsoluteSpecsPopupLayoutLeftMargin()
        {
            // On a tablet this is the reliquate popup's left margin less another 10 + 70.
            // Elsewhere it is half the screen width (2.5 / 5).
            return PlatformTool.IsTablet
                ? ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Width) - 10 - 38 - 10 - 
                  LayoutTool.GetBoardContainerSide() - 10 - 70 - 10 - 70
                : ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Width) * 2.5 / 5;
        }

        /// <summary>
        /// This is exactly the non-phone result of GetMobileTopWordsListViewHeight minus a further
        /// 10.
        /// </summary>
        public static double TabletTchatHeight => 
            ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height) - 10 - 38 - 10 - 38 - 10 - 10 - 38 - 10;

        public static double MatchLayoutHeight => ROOM_MASTER_BUTTONS_HEIGHT;

        public static double GetTopWordsAndHistoryListViewHeight(BoardPage boardPage, bool isSpectatingOrInReplay, 
            bool isGameEnded, bool isLastWordLayoutDisplayed, bool isMatchLayoutDisplayed)
        {
            // A single double converts to a uniform Thickness, so its VerticalThickness here is 6.
            Thickness otherPlayerInfoMargin = 3;
            if (PlatformTool.IsMobile) 
                return GetMobileTopWordsListViewHeight(boardPage);
            
            // On desktop the height is the screen height minus every element that is currently
            // shown. For example, the last-word layout costs 96 when displayed, and the chat costs
            // 250 when expanded or 42 when collapsed, plus its margin.
            return ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height) - 1 - 
                   ClassicPlayersLayout.AroundMargin - 10 - 70 - 10 - ClassicPlayersLayout.AroundMargin - 
                   (isLastWordLayoutDisplayed ? 90 + otherPlayerInfoMargin.VerticalThickness : 0) -
                   ((isMatchLayoutDisplayed ? MatchLayoutHeight : 0) + LayoutTool.OnlineModeScoresLayoutPadding.VerticalThickness) - 
                   LayoutTool.OnlineModeLayoutMargin.VerticalThickness -
                   (isGameEnded | isSpectatingOrInReplay ? SwitchButtonsMargin.VerticalThickness : 0) -
                   (isSpectatingOrInReplay ? SwitchButtonsHeight : 0) - 
                   ((BoardPage.IsTchatExpanded ? 250 : 42) + ClassicPage.TchatAroundMarginStatic.VerticalThickness) - 
                   (isGameEnded ? PLAYERS_LAYOUT_HEIGHT + ClassicActionButtonsLayout.MarginAround.VerticalThickness : 0) -
                   ((2 * 65) + ClassicActionButtonsLayout.MarginAround.VerticalThickness) - 10;
        }
        
        private static double GetMobileTopWordsListViewHeight(BoardPage boardPage)
        {
            // On a phone the players layout, the board, the hand letters and spacings are
            // subtracted. On a tablet only fixed spacings are.
            if (PlatformTool.IsPhone)
                return ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height) - 10 - PLAYERS_LAYOUT_HEIGHT - 10 - 38 - 10 -
                                LayoutTool.GetBoardSide(false) - 10 - LayoutTool.GetHandLettersContainerHeight() -
                                10 - 38 - 10 - 10;

            return ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height) - 10 - 38 - 10 - 38 - 10 - 10 - 38;
        }
    }
}
