/*
 * Computes, in dp, the sizes, margins and spacings of the game screen's board, hand letters and
 * side controls from the screen resolution, platform and user preferences. The board drives most
 * of it: GetBoardTileSide derives the tile side from the container side left after alphanumeric
 * strips, tile gaps and, when letters sit above the board, the hand row. Hand widths, control
 * areas and resize-grip limits are then built from that tile side. On desktop the split between
 * board and right panel comes from a user width kept in preferences, which GetContainerBoardSide
 * checks against the grip limits and discards when out of range. Expression-bodied members
 * recompute on each call, while static readonly fields are fixed once at type initialization.
 */
using TalreLia.pages;
using TalreLia.utils;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using static TalreLia.tools.ScreenTool;
using static TalreLia.pages.BasePage;
using static TalreLia.pages.TrainingPage;
using static TalreLia.pages.BoardPage;
using static TalreLia.pages.HandLettersPage;
using static TalreLia.utils.OptionsMenuItemHelper;
using static TalreLia.tools.PlatformTool;

namespace TalreLia.tools
{
	public static class LayoutTool
	{
		/// <summary>
		/// Fixed at type initialization: 1 dp, unless 1 dp is under one physical pixel, in which
		/// case the dp size of one pixel is used so gaps never vanish.
		/// </summary>
		private static readonly double BaseTilesSpacing = ComputeTilesSpacing;
		/// <summary>
		/// Recomputed on each read, so toggling the Android increase-tiles-space option adds 1 dp
		/// of gap without a restart.
		/// </summary>
		public static double BoardGridViewColumnSpacing => BaseTilesSpacing + (IsAndroid && PreferencesHelper.GetBooleanFromPrefs(GetPreferencesKey(OptionsMenuItem.INCREASE_TILES_SPACE), GetDefaultValue(OptionsMenuItem.INCREASE_TILES_SPACE)) ? 1 : 0);

		public static readonly double MainMenuButtonHeight = ScreenTool.IsTinyScreen() ? 50f : 55f;

		public const int TIME_VIEW_LAYOUT_RIGHT_MARGIN = 4;
		public const int SCORE_TIME_LAYOUT_LEFT_BOTTOM_MARGIN = 5;
		public const int SCORE_TIME_LAYOUT_TOP_RIGHT_MARGIN = 3;

		public const double INFORMATION_ICON_SIDE = 28;
		public const double STANDARD_BUTTON_WIDTH = 50;
		public const double STANDARD_BUTTON_HEIGHT = 40;
		public const double MAIN_MENU_BUTTON_WIDTH = 320;
		public const double TALL_MENU_BUTTON_HEIGHT = 100;
		public const double MAIN_MENU_INFO_BUTTON_WIDTH = 44;
		public const double HIDE_CLUES_BUTTON_MAX_WIDTH = 40;
		public const double HAND_LETTERS_CONTROL_BUTTONS_HEIGHT = 56;

		private const int DESKTOP_MAX_BOARD_TILE_SIDE = 75;
		private const int DESKTOP_RIGHT_CONTROLS_DEFAULT_MAX_WIDTH = 550;
		private const int DESKTOP_CLASSIC_RIGHT_CONTROLS_MIN_WIDTH = 455;
		public const double BASE_HAND_LETTERS_ABOVE_BOARD_INCREASED_SCALE = 1.2;

		/// <summary>
		/// Caps the tile side at 75 on desktop, which also caps the board's overall size; mobile
		/// has no cap.
		/// </summary>
		private static readonly int MaxTileSide = IsMobile ? int.MaxValue : DESKTOP_MAX_BOARD_TILE_SIDE; // reduce the board size on desktop to avoid having a too large panel
		private const int MIN_RIGHT_PANEL_WIDTH = 380; // on desktop

		public static readonly Thickness HandLettersContainerMargin = new Thickness(6f, 3f);
		public static readonly Thickness TopLeftAndRightLayoutsNotEmbeddedMargin = new Thickness(6f, 3f);
		public static readonly Thickness RightControlButtonsMargin = 4f;
		public static readonly Thickness DialogContentPadding = 10f;
		public static readonly Thickness OnlineModeLayoutMargin = new Thickness(3, 20, 3, 0);
		public static readonly Thickness OnlineModeScoresLayoutPadding = 5f;
		/// <summary>
		/// Padding inside Classic's mobile main layout (ClassicPage's MobileMainLayoutVar), which no page
		/// pads: none.
		/// </summary>
		public static readonly Thickness insideMobileMainLayoutPadding = 0;
		/// <summary>
		/// Padding of Classic's mobile players-and-menu grid (ClassicPage's MobilePlayersAndMenuLayoutVar),
		/// which no page pads: none.
		/// </summary>
		public static readonly Thickness mobilePlayersAndMenuLayoutPadding = 0;

		private static ScreenTool ScreenTool => DependencyService.Get<ScreenTool>();

		/// <summary>
		/// Passes 1 through ClampPxDpValue, so the base gap is 1 dp or one pixel, whichever is
		/// larger.
		/// </summary>
		private static double ComputeTilesSpacing => ClampPxDpValue(1);
		private static double ClampPxDpValue(double value) => DpToPx(value) < 1 ? PxToDp(1) : value;
		/// <summary>
		/// A row of 15 tiles has 14 gaps; with a spacing of 1 this is 14.
		/// </summary>
		private static double OverallBlankSpaceBetweenTiles => 14 * BoardGridViewColumnSpacing;

		public static int MobileBoardSideOffset { get; set; } = 0;

		public const int TRAINING_HAND_RELIQUATE_LAYOUT_HEIGHT = 20;
		public const int ClassicHandReliquateLayoutHeight = TRAINING_HAND_RELIQUATE_LAYOUT_HEIGHT;
		public static double TopLeftOrTopRightLayoutHeight() => GetHandTileWidth();
		public const double TOP_LEFT_OR_TOP_RIGHT_LAYOUT_WIDTH_HEIGHT_SCALE = 2.6;
		public static double TopLeftOrTopRightLayoutWidth() => GetHandTileWidth() * TOP_LEFT_OR_TOP_RIGHT_LAYOUT_WIDTH_HEIGHT_SCALE;
		public static Thickness TopLeftLayoutMargin => new(3, 0, 0, 0);
		public static Thickness TopRightLayoutMargin => new(0, 0, 3, 0);

		public const int EXPANDED_TCHAT_LAYOUT_HEIGHT = 250;
		public const int SHRINKED_TCHAT_LAYOUT_HEIGHT = 42;
		public const int DEFAULT_TOP_LEFT_AND_TOP_RIGHT_LAYOUTS_HEIGHT = 50;

		public static bool DisplayReliquateAboveBoard => IsDesktop;

		/// <summary>
		/// In landscape this equals the board container side, because the controls width is the
		/// screen width minus that side; in portrait it is the full screen width.
		/// </summary>
		public static double ResizeGripPosition() => PxToDp(ScreenTool.GetDefaultResolutionPx().Width) - GetControlsAvailableWidth();
		/// <summary>
		/// The grip cannot move left of the full board side, alphanumeric strips included.
		/// </summary>
		public static double MinResizeGripPosition => GetBoardSide(true);
		/// <summary>
		/// Keeps at least 455 dp for the right panel in classic mode, otherwise MinRightPanelWidth.
		/// </summary>
		public static double MaxResizeGripPosition => PxToDp(ScreenTool.GetDefaultResolutionPx().Width) - (Connector.IsClassic ? DESKTOP_CLASSIC_RIGHT_CONTROLS_MIN_WIDTH : MinRightPanelWidth());

		/// <summary>
		/// At least 380 dp, widened when the current hand of base-scale tiles plus margin needs
		/// more.
		/// </summary>
		public static double MinRightPanelWidth() => System.Math.Max(MIN_RIGHT_PANEL_WIDTH, MinHandWidth);

		public static double GetRightPanelUserWidth()
		{
			// Default is the width of 8 base-scale hand tiles plus the container's horizontal
			// margin.
			double defaultValue = GetMinHandWidth(8 /* when 'Change Equipment' is displayed */, true);
			try
			{
				return PreferencesHelper.GetDoubleFromPrefs(
					"right_panel_user_width_key", defaultValue);
			}
			catch (Exception)
			{
				// Fallback when the double read throws; SetRightPanelUserWidth stores the same key
				// as an int.
				return PreferencesHelper.GetIntFromPrefs("right_panel_user_width_key", (int)defaultValue);
			}
		}
		public static void SetRightPanelUserWidth(int value) => PreferencesHelper.StoreIntInPrefs("right_panel_user_width_key", value);

		public static readonly double CustomSettingsDialogItemHeight = IsAndroid ? 40 : 30;


		/// <summary>
		/// On desktop 51 plus the 6 dp vertical margin (3 top, 3 bottom) gives 57; mobile reserves
		/// nothing.
		/// </summary>
		private static double GetAboveHandReliquateLayoutHeight() => IsDesktop ? 51 + TopLeftAndRightLayoutsNotEmbeddedMargin.VerticalThickness : 0;

		public static double AboutDialogLogosHeight => IsTablet ? 60 : (IsDesktop ? DESKTOP_MAX_BOARD_TILE_SIDE : 60);


		/// <summary>
		/// Shorter screen side in dp, less 30 when the board is reduced; a 1080-dp short side gives
		/// 1050.
		/// </summary>
		public static double GetBoardContainerSide()
		{
			TalreLia.utils.Size resolutionPx = ScreenTool.GetDefaultResolutionPx();
			// Uses the smaller of height and width, so the square board fits in either
			// orientation.
			return PxToDp(System.Math.Min(resolutionPx.Height, resolutionPx.Width)) - (BoardPage.ReduceBoardSize ? 30 : 0);
		}

		private static bool IsBoardPanelWidthValid(double boardPanelWidth)
		{
			AssertTool.AssertIsTrue(IsDesktop);
			// Inclusive range between MinResizeGripPosition and MaxResizeGripPosition.
			return boardPanelWidth >= MinResizeGripPosition && boardPanelWidth <= MaxResizeGripPosition;
		}

		/// <summary>
		/// On desktop, the board panel takes the screen width minus the stored right panel width
		/// when that fits the grip limits. Otherwise the stored key is cleared and the -1 sentinel
		/// triggers a default split; on mobile it is the full board side.
		/// </summary>
		public static double GetContainerBoardSide()
		{
			double boardContainerSide;
			if (IsDesktop)
			{
				double rightPanelUserWidthDp = GetRightPanelUserWidth();
				double boardPanelWidth = PxToDp(ScreenTool.GetDefaultResolutionPx().Width) - rightPanelUserWidthDp;
				if (IsBoardPanelWidthValid(boardPanelWidth))
					boardContainerSide = boardPanelWidth;
				else
				{
					PreferencesHelper.RemoveKeys("right_panel_user_width_key");
					boardContainerSide = -1;
				}

				// Default split: 1600 dp screen and a 900 dp board leave 700, capped to 550, so
				// the board container gets 1050.
				if (boardContainerSide == -1)
				{
					// board side takes all the screen without any control
					boardContainerSide = GetBoardSide(true);

					// get expected board panel width by adding margin to board container side
					double expectedBoardPanelWidth = System.Math.Min(PxToDp(ScreenTool.GetDefaultResolutionPx().Width) - boardContainerSide, DESKTOP_RIGHT_CONTROLS_DEFAULT_MAX_WIDTH);

					// Any width left over beyond the capped right panel goes to the board
					// container rather than to the controls.
					boardContainerSide = PxToDp(ScreenTool.GetDefaultResolutionPx().Width) - expectedBoardPanelWidth;
				}
			}
			else
				boardContainerSide = GetBoardSide(true);

			return boardContainerSide;
		}

		/// <summary>
		/// Fifteen tiles plus the gaps, plus alphanumeric strips on request; tile 50 and spacing 1
		/// give 764.
		/// </summary>
		public static double GetBoardSide(bool includingPotentialAlphanumeric = false) => GetBoardTileSide() * 15 + OverallBlankSpaceBetweenTiles + (includingPotentialAlphanumeric ? GetAlphanumericLayoutOverallThickness() : 0);
		/// <summary>
		/// Inverse of GetBoardSide without strips: 764 gives (764 − 14) / 15 = 50; a non-positive
		/// result falls back to the screen-derived tile side.
		/// </summary>
		public static double GetBoardTileSide(double boardSide)
		{
			double boardTileSide = (boardSide - OverallBlankSpaceBetweenTiles) / 15;
			return boardTileSide > 0 ? boardTileSide : GetBoardTileSide();
		}
		/// <summary>
		/// The strip thickness is counted twice on desktop and once on mobile.
		/// </summary>
		private static double GetAlphanumericLayoutOverallThickness() => GetAlphanumericLayoutThickness() * (IsDesktop ? 2 : 1);

		public static double GetBoardTileSide()
		{
			double availableSpaceForBoardWithoutBlanks = GetAvailableSpaceForBoardWithoutBlanks();

			// When letters sit above the board, the hand row takes one tile times the hand scale
			// of height, so it is counted in the divisor: 900 dp with scale 1.2 gives 900 / 16.2 ≈
			// 55.6.
			double boardTileSide = availableSpaceForBoardWithoutBlanks / (15 + (AreLettersAboveBoard ? (IncreaseHandLettersSize ? HandLettersIncreasedScale : HandLettersBaseScale) : 0));

			return System.Math.Min((double)MaxTileSide, boardTileSide);
		}

		private static double GetAvailableSpaceForBoardWithoutBlanks()
		{
			// Everything stacked above the board when the hand letters are above it: reliquate and
			// time bar heights, the layout paddings and the container margin.
			double sizeAboveHandLetters = GetAboveHandLettersHeight() + HandLettersAndReliquateLayoutInsidePadding.VerticalThickness + HandLettersAndReliquateLayoutPadding.VerticalThickness + HandLettersContainerMargin.VerticalThickness;
			
			// one px as available space is no enough for Core.Tests/CoreUnitTests.SplitEndTest with small screens (default resolution) : [UnitTests.Tests_SplitEndTest_zoomToWideLargeScreen_InternalResolution] 
			return GetBoardContainerSide() - (AreLettersAboveBoard ? sizeAboveHandLetters : 0) - GetAlphanumericLayoutOverallThickness() - OverallBlankSpaceBetweenTiles - 1 + GetBoardSideOffset();
		}

		/// <summary>
		/// Left offset of a column or row: index 3 with side 50 and spacing 1 gives 153.
		/// </summary>
		public static double GetTilePositionInBoard(double tileSide, int tileIndex)
		{
			return tileIndex * (tileSide + BoardGridViewColumnSpacing);
		}

		/// <summary>
		/// Landscape puts controls beside the board, so the board container's width is subtracted.
		/// </summary>
		public static double GetControlsAvailableWidth() => PxToDp(ScreenTool.GetDefaultResolutionPx().Width) - (ScreenTool.IsLandscape() ? GetContainerBoardSide() : 0);

		/// <summary>
		/// Portrait puts controls below the board, so its height is subtracted instead.
		/// </summary>
		private static double GetControlsAvailableHeight() => PxToDp(ScreenTool.GetDefaultResolutionPx().Height) - (ScreenTool.IsLandscape() ? 0 : GetContainerBoardSide());

		/// <summary>
		/// Base size is the board tile times the base scale. Increased size scales the board tile
		/// when letters sit above the board, otherwise it spreads the hand over the controls width
		/// less 12: 412 dp and 7 letters give about 57.1.
		/// </summary>
		public static double GetHandTileWidth()
		{
			if (!IncreaseHandLettersSize)
				return GetBoardTileSide() * HandLettersBaseScale;
			else
			{
				if (AreLettersAboveBoard)
					return GetBoardTileSide() * HandLettersIncreasedScale;
				else
					return (GetControlsAvailableWidth() - 12) / StoredPulledLettersNumber;
			}
		}

		private static double MinHandWidth => GetMinHandWidth(StoredPulledLettersNumber, true);
		private static double GetMinHandWidth(int lettersNumber, bool includeMargin) => GetBoardTileSide() * HandLettersBaseScale * lettersNumber + (includeMargin ? HandLettersContainerMargin.HorizontalThickness : 0);

		public static bool IsRightPanelTooNarrow() => GetRightPanelUserWidth() < MinRightPanelWidth();

		public static double GetHandLettersContainerHeight() => GetHandTileWidth() + HandLettersContainerMargin.VerticalThickness;

		private static double GetAboveHandLettersHeight() => GetAboveHandReliquateLayoutHeight() + (TrainingPage.IsTopTimeBarViewEnabled ? GetTopTimeBarHeight() : 0);
		public static int GetTopTimeBarHeight() => ScreenTool.IsTinyScreen() ? 8 : 12;

		/// <summary>
		/// When the hand sits beside the controls, or the screen is tiny, the above-board hand
		/// block is taken out of the buttons' height.
		/// </summary>
		public static double GetAvailableHeightForButtons() => GetControlsAvailableHeight() - (DoesHandCropsControlHeight() ? GetAboveBoardLayoutHeight() : 0);

		private static bool DoesHandCropsControlHeight() => !AreLettersAboveBoard || ScreenTool.IsTinyScreen();

		private static double GetAboveBoardLayoutHeight() => GetAboveHandLettersHeight() + GetHandLettersContainerHeight();

		/// <summary>
		/// One fortieth, or one thirtieth on tiny screens, of the board container side: 1050 gives
		/// 26.25. It uses GetBoardContainerSide, not GetContainerBoardSide, so the tile-side
		/// computation never calls back into itself.
		/// </summary>
		public static double GetAlphanumericLayoutThickness() => BoardPage.ShouldDisplayAlphanumeric ? GetBoardContainerSide() / (ScreenTool.IsTinyScreen() ? 30f : 40f) : 0;

		public static float GetControlButtonsScale() => 0.8666667f;
		public static double GetWordsListViewItemHeight() => ScreenTool.IsTinyScreen() ? 40 : 45;
		public static double GetHistoryListViewItemHeight() => 40;

		/// <summary>
		/// Tiny screens always get 55, even for HIDDEN.
		/// </summary>
		public static double GetTimeViewLayoutWidth(ChronoHeightType chronoHeightType) => ScreenTool.IsTinyScreen() ? 55 : chronoHeightType switch { ChronoHeightType.HIDDEN => 0, ChronoHeightType.NORMAL => 65, _ => PLAYER_BATTLE_SCORE_COLUMN_WIDTH };

		private static int GetBoardSideOffset() => IsMobile ? MobileBoardSideOffset : 0;

		/// <summary>
		/// Any unlisted value asserts and returns 0.
		/// </summary>
		public static double GetScoreTimeLayoutHeight(ChronoHeightType chronoHeightType, bool isTinyScreen)
		{
			switch (chronoHeightType)
			{
				case ChronoHeightType.NORMAL: return isTinyScreen ? 30 : SPEC_LAYOUT_LEFT_LAYOUT_WIDTH;
				case ChronoHeightType.MIDDLE: return isTinyScreen ? DEFAULT_TOP_LEFT_AND_TOP_RIGHT_LAYOUTS_HEIGHT : 60;
				case ChronoHeightType.BIG: return isTinyScreen ? PLAYER_SPEC_COUNTDOWN_COLUMN_WIDTH : PLAYER_BATTLE_SCORE_COLUMN_WIDTH;
				case ChronoHeightType.HIDDEN: return 0;
				default:
					AssertTool.ShouldNotBeCalled();
					return 0;
			}
		}

		public static double GetControlsAreaWidthWithoutRightButtons() => GetControlsAvailableWidth() - (TrainingPage.GetControlButtonsLayoutValues().ButtonsWidth + RightControlButtonsMargin.HorizontalThickness);

		/// <summary>
		/// Removes fixed columns and margins, then gives penalties their weight share, 1 of 2 + 1:
		/// 300 dp left gives 100.
		/// </summary>
		public static double GetBattlePenaltiesAvailableLayoutWidth() => (GetControlsAreaWidthWithoutRightButtons() - 1 - OnlineModeLayoutMargin.HorizontalThickness - OnlineModeScoresLayoutPadding.HorizontalThickness - PLAYER_SPEC_COUNTDOWN_COLUMN_WIDTH - PLAYER_BATTLE_SCORE_COLUMN_WIDTH) * PLAYER_BATTLE_PENALTIES_COLUMN_WEIGHT / (double)(PLAYER_BATTLE_NAME_COLUMN_WEIGHT + PLAYER_BATTLE_PENALTIES_COLUMN_WEIGHT);
		public static Thickness specLayoutInsideLayoutMargin = 2.0;

		/// <summary>
		/// Penalties in spectator mode get whatever remains after every fixed width and margin,
		/// with no weighting.
		/// </summary>
		public static double GetSpecBattlePenaltiesAvailableLayoutWidth() => GetControlsAreaWidthWithoutRightButtons() - 1 - OnlineModeLayoutMargin.HorizontalThickness - specLayoutInsideLayoutMargin.HorizontalThickness - SPEC_LAYOUT_LEFT_LAYOUT_WIDTH - battleSpecRightLayoutPadding.HorizontalThickness - BATTLE_SPEC_LEFT_PENALTIES_MARGIN - BATTLE_SPEC_PLAYER_NAME_WIDTH - PLAYER_SPEC_COUNTDOWN_COLUMN_WIDTH;
		public static Thickness battleSpecRightLayoutPadding = 5.0;
		public const int PLAYER_BATTLE_NAME_COLUMN_WEIGHT = 2;
		public const int PLAYER_BATTLE_PENALTIES_COLUMN_WEIGHT = 1;

		public const int PLAYER_SPEC_COUNTDOWN_COLUMN_WIDTH = 70;
		public const int PLAYER_BATTLE_SCORE_COLUMN_WIDTH = 80;
		public const int BATTLE_SPEC_PLAYER_NAME_WIDTH = 200;
		public const int SPEC_LAYOUT_LEFT_LAYOUT_WIDTH = 35;
		public const int BATTLE_SPEC_LEFT_PENALTIES_MARGIN = 15;

		public const int REDUCED_BOARD_MARGIN = 15;


		/// <summary>
		/// INVISIBLE keeps layout space but draws nothing; GONE also removes the element from
		/// layout.
		/// </summary>
		public enum VisibilityType
		{
			INVISIBLE,
			GONE,
			VISIBLE
		}

		public static void SetLayoutVisibility(VisualElement layout, VisibilityType visibilityType)
		{
			// Only GONE hides the element and frees its space; INVISIBLE leaves it in place at
			// zero opacity.
			layout.IsVisible = visibilityType != VisibilityType.GONE;
			layout.Opacity = visibilityType == VisibilityType.VISIBLE ? 1 : 0;
		}
	}
}
