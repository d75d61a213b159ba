/*
 * Sets up the classic game page and wires its lists, mobile layouts, popups, dialogs and buttons.
 * Init runs a fixed order of steps each time the page is initialised: it creates ClassicImpl, runs
 * the base init, builds the mobile layout, then the online, players, actions, replay and word
 * layouts, and finally makes calls that depend on the ClassicClient state. Tapping a word in the
 * spectator top-words list takes every letter back from the board and replays the chosen word
 * through TrainingManager, then redraws the board, score and hand. The reliquate and specs popups
 * are placed by sizing a spacer row and column in their overall grids. Small factory methods build
 * buttons and attach their click handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Classic.dialogs;
using Classic.pagesimpl;
using Classic.tools;
using Classic.uiutils;
using Classic.uiutils.wpf;
using Classic.utils;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.dawg;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Grid = Microsoft.Maui.Controls.Grid;

namespace Classic.pages
{
	public partial class ClassicPage : BoardPage, IToppingAndClassicLayout
	{
		//============== INIT METHODS ALWAYS FIRST CALLED IN ON_PAGE_LOADED() METHOD, WHATEVER THE CONDITION ==============\\
		//------------------------------------------------- INIT CLASSIC -------------------------------------------------\\
		public override void Init(bool isFirstInit)
		{
			// ClassicImpl is created first and is given this page, so it exists before any of the
			// init calls that follow.
			ClassicImpl = new ClassicImpl(this);
			//------------------- INIT METHODS ALWAYS CALLED IN ON_PAGE_LOADED() METHOD FROM BOARDPAGE.CS FILE -------------------\\
			HandleClassicControlButtonsLayoutVisibility(false);
			// The base init comes after the classic control buttons are hidden and before the
			// mobile and online layouts are built.
			base.Init(isFirstInit);
			// Does nothing on desktop; on mobile, some parts are built only on the first init and
			// others are refreshed on every init.
			InitMobileLayout(isFirstInit);
			/*******************
			 * ATTENTION ! 😟
			 * AUCUNE VARIABLE ISFIRSTSHOWING DANS LE CODE ! ON DOIT TOUT INITIALISER DANS LES METHODES APPELEES CI-DESSOUS CAR
			 * ELLES PEUVENTENT PRODUIRE UN INIT D'UI ET/OU DU NON-UI SUR SHOWING ET NON SUR LOADED
			 *******************/
			base.InitOnlineModeLayout();
			InitPlayersLayout();
			InitActionsLayout();
			InitReplayLayout();
			// These ToppingPage helpers are static and take this page as an
			// IToppingAndClassicLayout, so the move-result and best-word layouts are set up
			// through that interface.
			ToppingPage.InitMoveResultLayout(this);
			ToppingPage.InitBestAndLastEnteredWordLayout(this);
			// The best-word layout style follows IsTemporaryWordInWordsList at the time Init runs.
			ToppingPage.SwitchBestWordLayoutStyle(this, IsTemporaryWordInWordsList);
			ReplayLockButton.ClickAction = LockReplay;
			InitSpecTopWordsList();
			InitHistoryList();
			// PageLoaded is skipped while WordsList is not yet initialised.
			if (WordsList.Initialized)
				PageLoaded();
			// With no game in progress, the action buttons are refreshed; the second argument is
			// false for spectators or players waiting for a new game.
			if (!ClassicClient.IsGameInProgress)
				UpdateActionsButtons(false, !ClassicClient.IsSpectatingOrWaitingForNewGame);
			if (ClassicClient.ShouldShowDgGameMode) ShowDgGameSettingsInfoDialog();
			// Runs last, after all layouts exist, because it redraws the end-of-round UI.
			TryFlashOpponentLastWord();
		}

		/// <summary>
		/// The spectator list reacts to SelectionChanged as if it were a tap, shows
		/// TopWordsListViewCell rows and starts out cleared.
		/// </summary>
		private void InitSpecTopWordsList()
		{
			SpecTopWordsListView.SelectionChanged += SpecTopWordsListView_OnItemTapped;
			SpecTopWordsListView.ItemTemplate = new DataTemplate(typeof(TopWordsListViewCell));
			ClearSpecTopWordsList(false);
		}

		/// <summary>
		/// History rows use HistoryListViewCell, and the list starts empty.
		/// </summary>
		private void InitHistoryList()
		{
			SpecHistoryListView.ItemTemplate = new DataTemplate(typeof(HistoryListViewCell));
			ClearHistoryList();
		}

		/// <summary>
		/// Handles a tap on a spectator top word and forwards the tapped row's index to
		/// TryManuallySelectSpecTopWord.
		/// </summary>
		private void SpecTopWordsListView_OnItemTapped(object sender, SelectionChangedEventArgs e)
		{
			// On WPF the focus is removed first.
			if (PlatformTool.IsWpf) RemoveFocus();
			// A null item means the tap hit the element that builds the list rather than a word
			// row (or the selection was just cleared), so it is ignored.
			if (e.CurrentSelection.FirstOrDefault() != null) //Else click on the item who creates the list
			{
				// The 'as' cast gives null for any item that is not a
				// BestWordListViewItemViewModel, and the assertion below checks for that.
				BestWordListViewItemViewModel elem = e.CurrentSelection.FirstOrDefault() as BestWordListViewItemViewModel;
				// Cleared, so that the same word can be tapped again.
				((CollectionView)sender).SelectedItem = null;
				AssertTool.AssertNotNull(elem);
				// The index is read from the view model, not from the item's place in
				// CurrentSelection.
				int itemClickedIndex = elem.Index;

				TryManuallySelectSpecTopWord(itemClickedIndex);
			}
		}
		
		/// <summary>
		/// Works only when TryEnterOnlineModeWord returns true and the list has a source. The
		/// squares freed by taking back the letters and the squares filled by the new word are both
		/// collected, so one UpdateBoardUi call redraws each changed square.
		/// </summary>
		private void TryManuallySelectSpecTopWord(int itemClickedIndex)
		{
			if (TryEnterOnlineModeWord())
			{
				BestWordsListSource bestWordsListSource = SpecTopWordsListView.ItemsSource;

				if (bestWordsListSource != null)
				{
					// Letters are taken back with UpdateWordType.NONE, and the word is then placed
					// with SPEC_SEND_UPDATE, so the two steps are tagged differently.
					IEnumerable<Square> squares = TakeBackAllLetters(null, TrainingManager.UpdateWordType.NONE);
					NewWord selectedBestWord = bestWordsListSource.GetNewWordAt(itemClickedIndex);
					AssertTool.AssertNotNull(selectedBestWord);

					// InitFromWord returns the letters it put on the board; they are removed from
					// HandLetters just after, which keeps the hand and the board in step.
					IEnumerable<char> playedLetters = TrainingManager.InitFromWord(this, Board, -1, selectedBestWord, HandLetters,
						StoredGameSettings, StoredOdsNum, TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, ShouldOptimizeFirstRoundScore);
					// UpdatedSquares is read right after InitFromWord, so it holds the squares
					// that this placement changed.
					squares = squares.Concat(TrainingManager.UpdatedSquares);

					// The hand is updated before the UI calls below redraw the board, score, hand,
					// selected row and hand buttons.
					HandLetters.RemoveLetters(playedLetters);
					UpdateBoardUi(squares);
					UpdateWordBoardScore();
					UpdateHandUi();
					UpdateSpecTopWordsSelectedIndex(itemClickedIndex);
					UpdateHandLettersControlButtons();
				}
			}
		}
		
		/// <summary>
		/// Marks the row at newIndex as selected in the list source; does nothing if the list has
		/// no source.
		/// </summary>
		private void UpdateSpecTopWordsSelectedIndex(int newIndex)
		{
			BestWordsListSource bestWordsListSource = SpecTopWordsListView.ItemsSource;

			if (bestWordsListSource != null)
			{
				bestWordsListSource.SelectedItemIndex = newIndex;
			}
		}
		
		//Highlight the opponent word like after the move but ONLY for joiner
		private void TryFlashOpponentLastWord()
		{
			if (ClassicClient.CanHighlightLastOpponentWordWhenJoining) //conditions also in HandleLastWordReception
			{
				// Uses the round before the current one: with CurrentPlayedRoundNum 5, the
				// end-of-round UI of round 4 is shown.
				UpdateOnlineModeEndRoundUi(ClassicClient.CurrentPlayedRoundNum - 1); //previous round
			}
		}
		
		private void InitMobileLayout(bool isFirstInit)
		{
			if (PlatformTool.IsMobile)
			{
				if (isFirstInit)
				{
					// These calls create the mobile views and add them to their grids, so they run
					// only on the first init.
					InitBoardLayout();
					InitReliquatePopup();
					InitSpecsPopup();
					InitMobileSpecsButton();
					InitMobileReplayButtons();
					InitMobileSortShuffleBackspaceButtons();
					InitMobilePlayersAndMenuLayout();
					InitMobileWordAndDictLayout();
				}
				// Round buttons, action buttons, the word layout and the layout visibility are
				// refreshed on every mobile init.
				InitMobileRoundButtons();
				InitMobileActionButtonsLayout(isFirstInit);
				InitWordAndDictLayout();
				UpdateMobileLayoutsVisibility();
			}
		}

		/// <summary>
		/// Creates the sort, shuffle and backspace round buttons with the shared letters-button
		/// colours, each bound to its click handler.
		/// </summary>
		private void InitMobileSortShuffleBackspaceButtons()
		{
			SortLettersMobileButton = CreateNewRoundButton("mobile_sort_letters_icon", Colors.newRoundLettersButtonsBackgroundColor,
				Colors.newRoundLettersButtonsClickedColor, SortLettersButton_OnClicked, double.NaN);
			ShuffleLettersMobileButton = CreateNewRoundButton("mobile_shuffle_letters_icon", Colors.newRoundLettersButtonsBackgroundColor,
				Colors.newRoundLettersButtonsClickedColor, ShuffleLettersButton_OnClicked, double.NaN);
			TakeBackLastLetterMobileButton = CreateNewRoundButton("mobile_backspace_icon", Colors.newRoundLettersButtonsBackgroundColor,
				Colors.newRoundLettersButtonsClickedColor, TakeBackLastLetterButton_OnClicked, double.NaN);
		}

		/// <summary>
		/// Creates the four replay navigation buttons and the top-words toggle, all with the
		/// letters-button colours.
		/// </summary>
		private void InitMobileReplayButtons()
		{
			ReplayFastBackwardMobileButton = CreateNewRoundButton("mobile_replay_fast_backward_icon", Colors.newRoundLettersButtonsBackgroundColor,
				Colors.newRoundLettersButtonsClickedColor, ReplayGoToStartButton_OnClicked, double.NaN);
			ReplayBackwardMobileButton = CreateNewRoundButton("mobile_replay_backward_icon", Colors.newRoundLettersButtonsBackgroundColor,
				Colors.newRoundLettersButtonsClickedColor, ReplayPreviousRoundButton_OnClicked, double.NaN);
			ReplayForwardMobileButton = CreateNewRoundButton("mobile_replay_forward_icon", Colors.newRoundLettersButtonsBackgroundColor,
				Colors.newRoundLettersButtonsClickedColor, ReplayNextRoundButton_OnClicked, double.NaN);
			ReplayFastForwardMobileButton = CreateNewRoundButton("mobile_replay_fast_forward_icon", Colors.newRoundLettersButtonsBackgroundColor,
				Colors.newRoundLettersButtonsClickedColor, ReplayGoToEndButton_OnClicked, double.NaN);
			TopWordsMobileButton = CreateNewRoundButton("list_icon", Colors.newRoundLettersButtonsBackgroundColor,
				Colors.newRoundLettersButtonsClickedColor, ShowHideMobileTopWords_OnClicked, double.NaN);
		}
		
		/// <summary>
		/// Only on tablets: the specs button shows the spectator count as it is when the button is
		/// created, and goes to column 2, row 0.
		/// </summary>
		private void InitMobileSpecsButton()
		{
			if (PlatformTool.IsTablet)
			{
				SpecsMobileButton = CreateNewRoundButton("mobile_spec_icon", ClassicColors.newRoundButtonsBackgroundColor, ClassicColors.newRoundButtonsClickedColor,
					SpecsPopupButton_OnClicked, 70, ClassicClient.SpecsCount.ToString());
				TabletTchatSpecsAndReliquateButtonsLayoutVar.Add(SpecsMobileButton, 2, 0);
			}
		}
		
		private void ClickOutsideMenu(object sender, EventArgs e)
		{
			// Closes the menu with a null argument when a tap lands outside it.
			CloseMenuLayout(null);
		}
		
		//============= INIT SPECIFIC LAYOUT (POPUPS, ...) =============\\
		private void InitReliquatePopup()
		{
			//BE SURE POPUPS ARE HIDDEN BEFORE CLEARING GRID (FOR WPF WHICH MAKE POPUPS MOVABLE) : NOT NECESSARY (just outside screen)
			DisplayReliquatePopupLayout(false);
			// The background view is added before the popup, so the grid draws the popup on top of
			// it.
			MobileReliquatePopupLayout = new MobileReliquatePopupLayout();
			ReliquatePopupGrid.Children.Add(CreatePopupBackgroundView(MobileReliquatePopupLayout));
			ReliquatePopupGrid.Children.Add(MobileReliquatePopupLayout);
			AdjustReliquatePopupHeightAndLocation();
		}
		
		private void InitSpecsPopup()
		{
			//BE SURE POPUPS ARE HIDDEN BEFORE CLEARING GRID (FOR WPF WHICH MAKE POPUPS MOVABLE) : NOT NECESSARY (just outside screen)
			DisplaySpecsPopupLayout(false);
			MobileSpecsPopupLayout = new MobileSpecsPopupLayout();
			SpecsPopupGrid.Children.Add(CreatePopupBackgroundView(MobileSpecsPopupLayout));
			SpecsPopupGrid.Children.Add(MobileSpecsPopupLayout);
			// The spectator list is filled before AdjustSpecsPopupHeightAndLocation reads
			// ComputeHeight.
			UpdateSpecsPopupSpecsList();
			AdjustSpecsPopupHeightAndLocation();
		}

		/// <summary>
		/// Row 0 of the overall grid is a spacer above the popup and column 0 is a spacer to its
		/// left. Row 0 height = screen height in dp − bottom margin − popup height; for example 800
		/// − 100 − 300 gives a 400 dp spacer, which leaves the popup 100 dp above the bottom edge.
		/// </summary>
		private void AdjustReliquatePopupHeightAndLocation()
		{
			(double popupsLayoutLeftMargin, double popupsLayoutBottomMargin) = ClassicLayoutTool.GetAbsoluteReliquatePopupLayoutLeftBottomMargin(this,
				ClassicClient.IsGameEnded, PlatformTool.IsMobile && IsMobileTopWordsLayoutDisplayed);
			var popupHeight = MobileReliquatePopupLayout.ComputeHeight;
			
			//Height request doesn't seem to work on WPF when too large (uses FullWindowHeight) => do it ourselves
			ReliquatePopupOverallGrid.RowDefinitions[0].Height = new GridLength(ScreenTool.PxToDp(ScreenTool.GetDefaultResolutionPx().Height) - popupsLayoutBottomMargin - popupHeight);
			ReliquatePopupOverallGrid.ColumnDefinitions[0].Width = new GridLength(popupsLayoutLeftMargin);
			ReliquatePopupGrid.HeightRequest = popupHeight;
			
			// The layout is measured again only when the popup is visible.
			TryForceReliquatePopupRelayout(ReliquatePopupOverallGrid.IsVisible);
		}

		private void AdjustSpecsPopupHeightAndLocation()
		{
			(double popupsLayoutLeftMargin, double popupsLayoutBottomMargin) = ClassicLayoutTool.GetAbsoluteSpecsPopupLayoutLeftBottomMargin();
			var popupHeight = MobileSpecsPopupLayout.ComputeHeight;
			
			//Height request doesn't seem to work on WPF when too large (uses FullWindowHeight) => do it ourselves
			SpecsPopupOverallGrid.RowDefinitions[0].Height = new GridLength(ScreenTool.PxToDp(ScreenTool.GetDefaultResolutionPx().Height) - popupsLayoutBottomMargin - popupHeight);
			SpecsPopupOverallGrid.ColumnDefinitions[0].Width = new GridLength(popupsLayoutLeftMargin);
			SpecsPopupGrid.HeightRequest = popupHeight;
			
			TryForceSpecsPopupRelayout(SpecsPopupOverallGrid.IsVisible);
		}

		/// <summary>
		/// Shows or hides the reliquate popup, and measures its layout again when it is shown.
		/// </summary>
		private void DisplayReliquatePopupLayout(bool display)
		{
			ReliquatePopupOverallGrid.IsVisible = display;
			TryForceReliquatePopupRelayout(display);
		}

		/// <summary>
		/// InvalidateMeasure asks MAUI to measure the grid again so new row and column sizes take
		/// effect; nothing happens while the grid is hidden.
		/// </summary>
		private void TryForceReliquatePopupRelayout(bool isVisible)
		{
			if (isVisible)
			{
				((IView)ReliquatePopupOverallGrid).InvalidateMeasure();
			}
		}

		/// <summary>
		/// Shows or hides the specs popup, and measures its layout again when it is shown.
		/// </summary>
		private void DisplaySpecsPopupLayout(bool display)
		{
			SpecsPopupOverallGrid.IsVisible = display;
			TryForceSpecsPopupRelayout(display);
		}

		private void TryForceSpecsPopupRelayout(bool isVisible)
		{
			if (isVisible)
			{
				((IView)SpecsPopupOverallGrid).InvalidateMeasure();
			}
		}

		private static View CreatePopupBackgroundView(IPopup driverPopup)
		{
			// WPF uses WpfPopupBackgroundView and other platforms use PopupBackgroundView; each
			// one gets the popup it belongs to.
			View popupBackgroundView = PlatformTool.IsWpf ? new WpfPopupBackgroundView(driverPopup)
				: (View) new PopupBackgroundView(driverPopup);
			// Both fill options are set so the background covers the whole popup grid cell.
			popupBackgroundView.HorizontalOptions = LayoutOptions.FillAndExpand;
			popupBackgroundView.VerticalOptions = LayoutOptions.FillAndExpand;
			return popupBackgroundView;
		}

		private void InitMobilePlayersAndMenuLayout()
		{
			// Phones and tablets each have their own grid; the players layout goes in column 0
			// (star width) and the menu button in column 1 (auto width).
			Microsoft.Maui.Controls.Grid mobilePlayersAndMenuLayout = PlatformTool.IsPhone ? MobilePlayersAndMenuLayoutVar : TabletPlayersAndMenuLayoutVar;
			mobilePlayersAndMenuLayout.Children.Add(ClassicPlayersLayout);
			mobilePlayersAndMenuLayout.ColumnSpacing = 10;
			mobilePlayersAndMenuLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			mobilePlayersAndMenuLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			NewRoundButton menuMobileButton = CreateNewRoundButton("mobile_menu_icon", ClassicColors.newRoundButtonsBackgroundColor,
				ClassicColors.newRoundButtonsClickedColor, MobileMenuButton_OnClicked);
			mobilePlayersAndMenuLayout.Add(menuMobileButton, 1, 0);
		}
		
		private void MobileMenuButton_OnClicked(object sender, EventArgs e)
		{
			// The mobile menu button opens the same "more" menu.
			OpenMoreMenu();
		}
		
		//WORD AND DICT
		private void InitMobileWordAndDictLayout()
		{
			// On tablets the word-and-dict layout loses its padding and moves to column 0, row 0
			// of the tablet left layout.
			LastWordMobileButton = CreateLastWordMobileButton();
			if (PlatformTool.IsTablet)
			{
				MobileWordAndDictLayoutVar.Padding = 0;
				TabletLeftLayoutVar.Add(MobileWordAndDictLayoutVar, 0, 0);
			}
			MobileWordAndDictLayoutVar.Children.Add(LastWordMobileButton);
			MobileWordAndDictLayoutVar.ColumnSpacing = 10;
			MobileWordAndDictLayoutVar.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			//can be star if mobile menu button is removed from within it
			MobileWordAndDictLayoutVar.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
		}

		private void UpdateMobileWordAndDictLayoutVisibility()
		{
			// Always shown on tablets; on phones, shown only while a game is in progress.
			MobileWordAndDictLayoutVar.IsVisible = !PlatformTool.IsPhone || ClassicClient.IsGameInProgress;
		}

		private void UpdateMobilePreGameButtonsLayoutVisibility()
		{
			// Shown only in online mode with no game in progress, and on phones only when the chat
			// is not expanded.
			bool visible = IsInOnlineMode && !CurrentClient.IsGameInProgress && (
				PlatformTool.IsTablet || !IsTchatExpanded
				);
			// When the player is not the room master, the layout is left in place but drawn fully
			// transparent and ignores input.
			var pointerIsDown = !CurrentClient.IsRoomMaster;
			MobilePreGameButtonsLayoutVar.IsVisible = visible;
			MobilePreGameButtonsLayoutVar.Opacity = pointerIsDown ? 0 : 1;
			MobilePreGameButtonsLayoutVar.InputTransparent = pointerIsDown;
		}

		private void UpdateMobileHandLettersLayoutVisibility()
		{
			// Shown only while a game is in progress, and on phones only when the chat is not
			// expanded.
			MobileHandLettersLayoutVar.IsVisible = CurrentClient.IsGameInProgress && (
				PlatformTool.IsTablet || !IsTchatExpanded
				);
		}

		private void InitPlayersLayout()
		{
			// A 3-unit margin on desktop, none elsewhere.
			ClassicPlayersLayout.Margin = PlatformTool.IsDesktop ? 3 : 0;
			ResetPlayersLayout(PlatformTool.IsMobile);
		}
		
		//called before SetBoardProperties() as we need to initialize the labels before being able to compute the board cell length
		private void InitBoardLayout()
		{
			if (PlatformTool.IsMobile)
			{
				// On tablets the board column gets a fixed width before the board layout is added
				// to the center layout.
				MobileBoardLayoutVar.Children.Add(BoardLayoutContainer);
				if (PlatformTool.IsTablet)
				{
					TabletMainContentLayoutVar.ColumnDefinitions[1].Width = LayoutTool.GetBoardContainerSide(); //fix board size to avoid smaller cells when tchat is expanded
					TabletCenterLayoutVar.Add(MobileBoardLayoutVar, 0, 0);
				}
			}
		}
		
		/// <summary>
		/// Builds the message shown to someone joining a game: the game mode text and whether the
		/// game is ranked, then a bonus line only when the bonus values differ from the defaults
		/// for MaxPlayedLettersNumber.
		/// </summary>
		private void ShowDgGameSettingsInfoDialog()
		{
			GameSettings gameSettings = ClassicClient.GameSettings;
			string msg = @"Vous avez rejoint une partie //" + TrainingPage.GetGameModeCompleteDisplayText(gameSettings, ClassicClient.IsJokerGame, false, true) + "// "
			             + (ClassicClient.Settings.IsRanked ? "" : "non-") + "classée.";
			if (!gameSettings.ScrabbleBonusValues.Equals(ScrabbleBonusValues.DefaultAllBonusValue, gameSettings.MaxPlayedLettersNumber))
			{
				msg += "\n    - Primes : " + gameSettings.ScrabbleBonusValues.GetBonusText(gameSettings.MaxPlayedLettersNumber);
			}
			// The ODS line is added when OdsNum is not 9, or when the condition on the current
			// date and Constants.LastOdsVersionAdditionDate holds.
			if ((DateTime.Now.Year < 2024 && DateTime.Now.Date > Constants.LastOdsVersionAdditionDate) || ClassicClient.OdsNum != 9)
			{
				msg += "\n    - ODS " + ClassicClient.OdsNum;
			}
			
			BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, "Mode de jeu", msg, "dg_game_settings_info_dialog", false);
			// The only button just dismisses the dialog.
			dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "OK", () => dialog.Dismiss("", null), false);
			ShowDialog(dialog);
		}
		
		/// <summary>
		/// Works like the joining dialog but is shown before starting: the delayed-game flag
		/// changes both the wording and the button label, and the dialog can be closed with a
		/// cross.
		/// </summary>
		private void ShowDgSettingsInfoDialog()
		{
			GameSettings gameSettings = ClassicClient.GameSettings;

			string msg = @"Vous allez jouer une partie " + (ClassicClient.IsDelayedGame ? "en différé" : "")
				+ "//" + TrainingPage.GetGameModeCompleteDisplayText(gameSettings, ClassicClient.IsJokerGame, false, true) + "// "
				+ (ClassicClient.Settings.IsRanked ? "" : "non-") + "classée.";
			if (!gameSettings.ScrabbleBonusValues.Equals(ScrabbleBonusValues.DefaultAllBonusValue, gameSettings.MaxPlayedLettersNumber))
			{
				msg += "\n    - Primes : " + gameSettings.ScrabbleBonusValues.GetBonusText(gameSettings.MaxPlayedLettersNumber);
			}
			if ((DateTime.Now.Year < 2024 && DateTime.Now.Date > Constants.LastOdsVersionAdditionDate) || ClassicClient.OdsNum != 9)
			{
				msg += "\n    - ODS " + ClassicClient.OdsNum;
			}

			BaseAskDialog dialog = SimpleAskDialog.NewInstanceCrossToQuit(this, "Mode de jeu", msg, "mobile_start_game_settings_info_dialog", false);
			// The positive button dismisses the dialog first and then starts the game with the
			// current container and chrono options.
			dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, ClassicClient.IsDelayedGame ? "Jouer" : "Je suis prêt·e", () =>
			{
				dialog.Dismiss("", null);
				BeginGameFromStartDialog(null, ClassicClient.CurrentContainer, CurrentClient.ChronoOptions, false);
			}, false);
			ShowDialog(dialog);
		}
		
		//============= INIT SPECIFIC LAYOUT (POPUPS, ...) =============\\
		
		//============= TCHAT SINGLE LAYOUT =============
		protected override void InitTchatLayout(bool isFirstInit)
		{
			// The chat starts expanded only on desktop.
			IsMobileTchatExpanded = PlatformTool.IsDesktop;
			if (isFirstInit)
			{
				// On tablets the chat layout and the top-words layout are both placed in column 0,
				// row 1 of the tablet left layout, and that row gets a fixed height.
				if (PlatformTool.IsTablet)
				{
					TabletLeftLayoutVar.RowDefinitions[1].Height = ClassicLayoutTool.TabletTchatHeight;
					TabletLeftLayoutVar.Add(MobileTchatLayoutVar, 0, 1);
					TabletLeftLayoutVar.Add(MobileTopWordsLayoutVar, 0, 1);
				}
			}
			base.InitTchatLayout(isFirstInit);
		}
		
		protected override void UpdateTchatHeight()
		{
			// Phones size the chat from whether a game is in progress; tablets keep their height
			// as it is; desktop uses the base behaviour.
			if (PlatformTool.IsMobile)
			{
				if (PlatformTool.IsPhone)
					TchatContainerGrid.HeightRequest = ClassicLayoutTool.TchatContainerHeight(ClassicClient.IsGameInProgress);
			}
			else
				base.UpdateTchatHeight();
		}
		
		//============= ONLINE MENU LAYOUT =============
		
		protected override void InitOnlineMenuLayout(bool isFirstInit)
		{
			base.InitOnlineMenuLayout(isFirstInit);
			if (IsInOnlineMode)
			{
				// Room-master buttons are built only in online mode, after the base menu init.
				InitRoomMasterButtonsLayout(isFirstInit);
			}
		}

		private void InitRoomMasterButtonsLayout(bool isFirstInit)
		{
			if (isFirstInit)
			{
				// Clearing and tablet placement happen only on the first init; the two buttons
				// below are created and added to row 0, columns 0 and 1, on every call.
				MobilePreGameButtonsLayoutVar.Children.Clear();
				if (PlatformTool.IsTablet)
				{
					MobilePreGameButtonsLayoutVar.Padding = 0;
					MobilePreGameButtonsLayoutVar.HorizontalOptions = LayoutOptions.FillAndExpand;
					TabletCenterLayoutVar.Add(MobilePreGameButtonsLayoutVar, 0 , 1);
				}
			}
			
			MainMenuNewButton invitePlayersButton = CreateRoomMasterNewButton("Inviter des joueurs", "invite_mobile_icon", InvitePlayersButton_OnClicked);
			invitePlayersButton.IsVisible = ShouldDisplayInvitePlayersButton;
			MainMenuNewButton arenaSettingsButton = CreateRoomMasterNewButton("Paramètres de match", "settings_wheel_mobile_icon",  ArenaSettingsButton_OnClicked);
			MobilePreGameButtonsLayoutVar.Add(invitePlayersButton, 0, 0);
			MobilePreGameButtonsLayoutVar.Add(arenaSettingsButton, 1, 0);
		}
		
		/// <summary>
		/// Invites are hidden for local games, games against a bot and delayed games; the value is
		/// read when the button is created.
		/// </summary>
		private static bool ShouldDisplayInvitePlayersButton => !ClassicClient.IsLocal && !ClassicClient.IsAgainstBot
		                         && !ClassicClient.IsDelayedGame;

		private static MainMenuNewButton CreateRoomMasterNewButton(string title, string iconName, EventHandler buttonAction)
		{
			// The second constructor argument is passed as null.
			MainMenuNewButton button = new MainMenuNewButton(title, null, iconName);
			button.Clicked += buttonAction;
			return button;
		}
		
		/// <summary>
		/// Each action-button factory creates the button and attaches its click handler before
		/// returning it.
		/// </summary>
		private Classic.uiutils.ContestActionNewButton CreateContestActionNewButton()
		{
			Classic.uiutils.ContestActionNewButton result = new Classic.uiutils.ContestActionNewButton();
			result.Clicked += ContestButton_OnClicked;
			return result;
		}
		
		private Classic.uiutils.SwitchLettersActionNewButton CreateSwitchLettersActionNewButton()
		{
			Classic.uiutils.SwitchLettersActionNewButton result = new Classic.uiutils.SwitchLettersActionNewButton();
			result.Clicked += SwitchLettersButton_OnClicked;
			return result;
		}

		private Classic.uiutils.PlaySkipActionNewButton CreatePlaySkipActionNewButton()
		{
			Classic.uiutils.PlaySkipActionNewButton result = new Classic.uiutils.PlaySkipActionNewButton();
			result.Clicked += PlaySkipMobileButton_OnClicked;
			return result;
		}

		/// <summary>
		/// When no width is given, double.NaN is passed to the ActionNewButton constructor.
		/// </summary>
		private static Classic.uiutils.ActionNewButton CreateActionNewButton(string title, Color textColor, Color backgroundColor, Color clickedColor,
			bool isBold, EventHandler buttonAction, double width = double.NaN)
		{
			Classic.uiutils.ActionNewButton result = new Classic.uiutils.ActionNewButton(title, textColor, backgroundColor, clickedColor, isBold, width);
			result.Clicked += buttonAction;
			return result;
		}
	}
}
