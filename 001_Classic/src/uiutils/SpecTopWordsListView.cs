/*
 * Sizes a best-words list to its solution rows each time ItemsSource is set or UpdateHeight is
 * called. The height is capped by the space ClassicLayoutTool allows for the top-words and history
 * area, given replay or spectating, game ended, last-round result and match layout state.
 * Invisible views skip the computation and keep their current height.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Classic.connection;
using Classic.tools;
using Classic.pages;
using System;
using Colors = TalreLia.utils.Colors;

namespace Classic.uiutils
{
	public class SpecTopWordsListView : CustomListView
	{
		private static BoardPage BoardPage => (BoardPage)PlatformDependant.CurrentPage;
		
		public new BestWordsListSource ItemsSource
		{
			get => base.ItemsSource as BestWordsListSource;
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
	
		private void UpdateHeight(BestWordsListSource source)
		{
			if (IsVisible)
			{
				var separatorHeight = BasePage.PlatformDependant.ListViewSeparatorHeight;
				var additionalHeight = PlatformTool.IsMacOs ? 20 : 5;
				// Example with 3 solutions, row height 30, separator 1, on macOS: 3 × (30 + 1) +
				// 20 = 113. An empty list gives 0.
				var listRequest = source.IsSolutionsListEmpty ? 0 : source.SolutionsNumber * (LayoutTool.GetWordsListViewItemHeight() + separatorHeight) + additionalHeight;

				var classicPage = (ClassicPage) BoardPage;
				var displayEndOfMatchScores = BasePage.CurrentClient != null && ((ClassicClient) BasePage.CurrentClient).IsGameEnded;
				var isSpectating = BasePage.CurrentClient != null && BasePage.CurrentClient.IsSpectating;
				var isInReplay = BoardPage.IsInReplay;
				var isLastRoundResultLayoutVisible = classicPage.LastRoundResultLayout.IsVisible;
				var topWordsAndHistoryListViewHeight = ClassicLayoutTool.GetTopWordsAndHistoryListViewHeight(BoardPage, isInReplay || isSpectating, displayEndOfMatchScores, isLastRoundResultLayoutVisible, classicPage.IsMatchLayoutDisplayed);
				HeightRequest = Math.Min(listRequest, topWordsAndHistoryListViewHeight);
			}
		}
		
		/// <summary>
		/// Uses the platform secondary color while a temporary word is in the words list or during
		/// replay, and the best-word background color otherwise.
		/// </summary>
		public override Color ForcedBackgroundColor => BoardPage.IsTemporaryWordInWordsList || BoardPage.IsInReplay ? BasePage.PlatformDependant.SecondaryColor : Colors.toppingBestWordLayoutBackground;
    }
}
