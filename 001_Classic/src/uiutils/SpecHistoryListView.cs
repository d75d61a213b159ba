/*
 * A list of past rounds whose height request is recomputed each time its source is replaced or
 * UpdateHeight is called. The height is the total height of the round rows, capped by the space
 * ClassicLayoutTool allows for the top-words and history area. That cap depends on replay or
 * spectating, game ended, last-round result shown and match layout shown. A hidden view keeps its
 * previous height.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using Classic.connection;
using Classic.tools;
using Classic.pages;
using System;

namespace Classic.uiutils
{
    public class SpecHistoryListView : CustomListView
    {
        private static BoardPage BoardPage => (BoardPage)PlatformDependant.CurrentPage;
		
		public new HistoryListSource ItemsSource
        {
            get => base.ItemsSource as HistoryListSource;
            set
            {
                base.ItemsSource = value;
                UpdateHeight(value);
            }
        }

        public void UpdateHeight()
        {
            UpdateHeight(ItemsSource);
        }
	
		private void UpdateHeight(HistoryListSource source)
        {
            if (IsVisible)
            {
	            var separatorHeight = BasePage.PlatformDependant.ListViewSeparatorHeight;
				var additionalHeight = PlatformTool.IsMacOs ? 20 : 5;
				// Example: 4 rounds, row height 40, separator 1, not macOS: 4 × (40 + 1) + 5 =
				// 169. An empty list requests 0 with no padding.
				var listRequest = source.IsRoundsListEmpty ? 0 : source.RoundsNumber * (LayoutTool.GetHistoryListViewItemHeight() + separatorHeight) + additionalHeight;

				// The current page is cast to ClassicPage, so this view must only be visible on
				// such a page or the cast throws.
				var classicPage = (ClassicPage) BoardPage;
				var displayEndOfMatchScores = BasePage.CurrentClient != null && ((ClassicClient) BasePage.CurrentClient).IsGameEnded;
				var isSpectating = BasePage.CurrentClient != null && BasePage.CurrentClient.IsSpectating;
				var isInReplay = BoardPage.IsInReplay;
				var isLastRoundResultLayoutVisible = classicPage.LastRoundResultLayout.IsVisible;
				var topWordsAndHistoryListViewHeight = ClassicLayoutTool.GetTopWordsAndHistoryListViewHeight(BoardPage, isInReplay || isSpectating, displayEndOfMatchScores, isLastRoundResultLayoutVisible, classicPage.IsMatchLayoutDisplayed);
				HeightRequest = Math.Min(listRequest, topWordsAndHistoryListViewHeight);
	        }
        }
    }
}
