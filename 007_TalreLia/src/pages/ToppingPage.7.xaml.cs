/*
 * Drives the topping play screen: it sets the page up for offline, online, spectator and replay
 * use, starts and ends rounds, reacts to valid and invalid words, and runs the clue and
 * score-explanation controls. Round data moves through shared singletons rather than through
 * parameters. TrainingPageMemory holds the round lists and results, TrainingPageObject holds the
 * game mode and timings, PlayerInformation.Instance holds the running score and current word, and
 * GameSettings.Instance holds the game-ended flags. A round normally goes StartUserPlay → word
 * updates (UpdateCurrentWordScoreUi, InvalidWordEntered, UpdateLastRoundResult) → ShowResults →
 * FinalizeRound. FinalizeRound appends one entry per round to the saved lists that replay, history
 * and end-game dialogs later index by round. The static helpers take an IToppingAndClassicLayout,
 * so other pages that implement that interface can share the same layout logic.
 */
using CommunityToolkit.Maui.Alerts;
using TalreLia.board;
using TalreLia.utils;
using TalreLia.utils.bubble;
using TalreLia.game;
using TalreLia.words;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using Plugin.Maui.Audio;
using TalreLia.device;
using TalreLia.connection.clientserver;
using TalreLia.pagesimpl;
using SkiaSharp.Views.Maui.Controls;
using System.Diagnostics.CodeAnalysis;
using TalreLia.dictionary;
using TalreLia.drivengame;
using TalreLia.save;
using TalreLia.utils.formatter;
using TalreLia.utils.preferences;

namespace TalreLia.pages;

public partial class ToppingPage : TrainingPage, IToppingAndClassicLayout
{
	/// <summary>
	/// Only builds the XAML tree; all game state is applied later by Init, which the page lifecycle
	/// calls with isFirstInit.
	/// </summary>
	public ToppingPage()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Write-only access to the topping strategy object; FinalizeRound and the end-of-round code
    /// call through _toppingImpl, so it must be assigned before a round is finalized.
    /// </summary>
    private ITopping ToppingImpl { set => _toppingImpl = value; }
    /// <summary>
    /// Write-only: assigning a score updates the result label, the shared PlayerInformation score
    /// and the stored best score together. Readers must go through
    /// PlayerInformation.Instance.Score, as AddToppingScore does.
    /// </summary>
    public float ToppingScore 
	{ 
		set 
		{ 
			ToppingScoreResultLabel.Text = PlayerInformation.FormatScore(value);
			PlayerInformation.Instance.Score = value;
			UpdatePlayerBestScore();
		}
	} 

	/// <summary>
	/// Mirrors the page's ending-round state into GameSettings so code outside this page can see
	/// it; ShowResultsEndingRound sets it true and FinalizeRound and Init set it back to false.
	/// </summary>
	private bool IsEndingRound
	{
		set => GameSettings.Instance.IsEndingRoundInToppingMode = value;
	}

	/// <summary>
	/// Static setter that writes straight into the shared preferences object, so the chosen topping
	/// mode persists beyond this page instance.
	/// </summary>
	private static ToppingMode ToppingModePerf {set => _perfs.ToppingMode = value;}

	/// <summary>
	/// Flips the advanced-play explanation flag, persists the preference file right away and logs
	/// the change, so a toggle survives an app restart.
	/// </summary>
	protected override void DoOrCancelTutoPrefsUpdate()
	{
		TutoPrefs.ADVANCED_PLAY_EXPLAIN = !TutoPrefs.ADVANCED_PLAY_EXPLAIN;
		TutoPrefs.UpdateStoredFile();
		LogFirebaseEvents.AdvancedPlayExplainChanged();
	}

	/// <summary>
	/// Unlike the toggle above, this forces the explanation back on and clears the "current
	/// position seen" marker, so the tutorial steps for the next-round operations show again.
	/// </summary>
	protected override void DoTutoAgainPrefsUpdate()
	{
		TutoPrefs.ADVANCED_PLAY_EXPLAIN = true;
		TutoPrefs.UpdateStoredFile();
		NextRoundOperationsFeature.OperationCurrentPositionSeen = false;
		LogFirebaseEvents.TutoAgainForAdvancedPlayExplainTriggered();
	}

	/// <summary>
	/// Order matters here: InitPerfVars must run first because the later layout steps read the
	/// flags it sets (clue button visibility, spectator display state, list flags).
	/// </summary>
	public override void Init(bool isFirstInit)
	{	
		InitPerfVars();
		
		TchatMode = DupliGameModes.TOPPING;
		
		_bubblePageDisplayWrapper = _bubblePageDisplayWrapper.UpdatedTrainingBubbleDisplayWrapper();

		Controls.UpdateControlsLayout();

		InitMoveResultLayout(this);
		InitBestAndLastEnteredWordLayout(this);

		InitScoreTimeLayout(this.IsTinyScreen(), true);
		
		InitTournamentTimeInfoLabel();

		InitTchatLayout(isFirstInit);
		
		ChatButton.ImageSource = TrainingPageObject.TchatWithNotificationBadge;
		if (TrainingPageMemory.TchatNotificationBadgeVisible)
		{
			JoueetJeu.Instance.ActivityMainView.Page.NotificationDot();
		}
		
		IsEndingRound = false;
		
		TutoPrefs.LAST_PAGE = PageManager.TOPPING;
		
		_bubblePageDisplayWrapper.DisplayNotAlreadyDisplayedPlayBubbles();
		
		// A replay binds the best-words lists to the saved per-round slices and the board's
		// solutions instead of restoring a live score.
		if (TrainingPageMemory.IsReplay)
		{
			_bestWordsListViewLayoutPanList.ItemsSource = TrainingPageMemory.SavedBestWordsSliced;
			_bestWordsListViewLayoutPanList.IsVisible = true;
			_bestWordsListViewLayoutPanItems.ItemsSource = BoardMainGrid.GetMainGridSolutions(this).GetWordsStringList();
			_bestWordsListViewLayoutPanItems.IsVisible = true;	

			TitleBar.ReplayLabel.BindingContext = TrainingPageMemory.TrainingContainer.ReplayResultDrivenGame;
		}
		else
		{
			// When board information was saved, the score is restored from it, and the code
			// expects it to be a ToppingRoundBoardInformation. Without saved information the score
			// starts at 0 and a replay result is loaded if one exists.
			if (TrainingPageMemory.BoardInformation != null)
			{
				ToppingScore = (TrainingPageMemory.BoardInformation as ToppingRoundBoardInformation)!.ToppingScore;
			}
			else
			{
				ToppingScore = 0;
				this.TryLoadReplayResultDrivenGame();
			}

			// The clue button is enabled only while the user is playing and fewer clues than
			// _maxCluesNumber have been revealed; for example, with a maximum of 3 and 3 revealed
			// it stays disabled.
			DisplayCluesButton.IsEnabled = IsUserPlaying() && TrainingPageMemory.TrainingContainer.CluesNumberRevealed < _maxCluesNumber;
		}
	}

	/// <summary>
	/// Resets the per-game flags from the current game mode before any layout is built, so a page
	/// reused for a new mode does not keep the previous mode's flags.
	/// </summary>
	protected override void InitPerfVars()
	{
		// Clues are offered only in CLASSIC_TOPPING.
		DisplayCluesButtonVisible = TrainingPageObject.GameMode == DupliGameModes.CLASSIC_TOPPING;
		// Only a spectator in DJ_TOPPING gets the move-list display state; every other case turns
		// spectator move display off.
		SpecMoveDisplayState =
			IsSpec() && TrainingPageObject.GameMode == DupliGameModes.DJ_TOPPING ? SpecMoveDisplayState.OFF_MOVE_LIST : SpecMoveDisplayState.OFF;
		
		// DJ_TOPPING maps to ToppingMode.TALRELIA and every other mode maps to
		// ToppingMode.CLASSIC.
		ToppingModePerf = TrainingPageObject.GameMode == DupliGameModes.DJ_TOPPING ? ToppingMode.TALRELIA : ToppingMode.CLASSIC;

		_hideWordsListUndoState = WordsListUndoState.UNABLE;
		_canOpenBestWordsList = true;
		_shouldDisplayBestWordsList = false;
		_showBestWordsStyleFull = false;
		AreThereIncompleteClues = false;
		
		DisableBoardTapForTopWordDisplay();
	}

	/// <summary>
	/// Picks the chat and control-button setup from the connection state. Offline play always shows
	/// the control buttons. Online, the branches are checked in order: playing, waiting for a
	/// player, spectating, then first init.
	/// </summary>
	protected override void InitTchatLayout(bool isFirstInit)
	{
		// Offline mode never loads a chat; it only shows the topping control buttons.
		if (Perfs.OfflineMode)
		{
			HandleToppingControlButtonsLayoutVisibility(true);
		}
		else
		{
			// A player already in an online game gets the control buttons hidden and the
			// out-of-game bubbles shown.
			if (IsPlaying())
			{
				_bubblePageDisplayWrapper.DisplayOutOfGamePageBubbles();
				HandleToppingControlButtonsLayoutVisibility(false);
			}
			else if (IsUserWaitingForAPlayer())
			{
				TchatMode = DupliGameModes.TOPPING;
				LoadChat();
				AddUserToChat();
				HandleToppingControlButtonsLayoutVisibility(true);
				_bubblePageDisplayWrapper.DisplayOutOfGamePageBubbles();
				Utils.StartForegroundService();
			}
			else if (IsSpec())
			{
				// Spectators see the chat but cannot validate words. If the game already ended,
				// they either fetch the missing result or finalize the round with placeholder
				// values.
				TchatMode = DupliGameModes.TOPPING;
				RefreshChat();
				WordPopup.CanValidateWord = false;
				_canQuitReplay = true;
				HandleToppingControlButtonsLayoutVisibility(false);
				_bubblePageDisplayWrapper.DisplayOutOfGamePageBubbles();

				// A null GameResult means the end was flagged without the result arriving yet, so
				// the game is retrieved from the server instead of finalized locally.
				if (GameSettings.Instance.GameEnded)
				{
					if (GameSettings.Instance.GameResult == null)
					{
						RetrieveGame();
					}
					else
					{
						// A word index of -1 makes FinalizeRound store an empty best-words slice
						// for this round, because subWordsNumber becomes 0.
						FinalizeRound(null!, -1, null!, -1, false, -1);
					}
				}
			}
			else if (isFirstInit)
			{
				InitMainLabels();
			}
		}
	}

	/// <summary>
	/// Sets both visibility and opacity so that later FadeTo calls start from a known value rather
	/// than from an opacity left by an earlier animation.
	/// </summary>
	private void HandleToppingControlButtonsLayoutVisibility(bool setVisible)
	{
		if (setVisible)
		{
			ToppingControlButtonsLayout.IsVisible = true;
			ToppingControlButtonsLayout.Opacity = 1.0f;
		}
		else
		{
			ToppingControlButtonsLayout.IsVisible = false;
			ToppingControlButtonsLayout.Opacity = 0.0f;
		}
	}
	
	/// <summary>
	/// Real tournaments show the time-info layout. Dry runs hide it but still restore and refresh
	/// the time info once the game has ended.
	/// </summary>
	private void InitTournamentTimeInfoLabel()
	{
		if (IsTournamentMode())
		{
			TournamentToppingTimeInfoLayout.IsVisible = true;
		}
		else if (IsTournamentDryRunMode())
		{
			TournamentToppingTimeInfoLayout.IsVisible = false;
			SetTournamentToppingTimeInfoLabelsLayouts(false);

			if (GameSettings.Instance.GameEnded)
			{
				// Restore penalty time info
				if (TrainingPageObject.PenaltyTimeMs > 0)
				{
					// Converts the stored penalty from milliseconds to seconds; for example, 15000
					// ms becomes 15 seconds of offline-mode penalty.
					TrainingPageMemory.TrainingContainer.OfflineModePenaltyTimeSeconds = TrainingPageObject.PenaltyTimeMs / 1000;
				}
				
				UpdateTournamentTimeInfo();
			}
		}
	}

	/// <summary>
	/// Starts the clue buttons hidden and fully transparent, and lets a click on the main left
	/// layout close them if they are showing.
	/// </summary>
	private void InitClueButtonsLayout()
	{
		ClueButtonsLayout.IsVisible = false;
		ClueButtonsLayout.Opacity = 0.0f;
		
		MainLeftLayout.Clicked += (_, _) =>
		{
			if (ClueButtonsLayout.IsVisible)
			{
				SwitchClueButtonsView(false);
			}
		};
	}

	/// <summary>
	/// Sizes the hand-letter control row to the controls width, then applies the shared button
	/// layout to each button set.
	/// </summary>
	protected override void UpdateControlButtonsWidth()
	{
		HandLettersControlButtons.WidthRequest = Controls.ControlsWidth;
		
		Controls.HandleButtonsLayoutProperties(TchatButton, ShuffleLettersButton, TakeBackLastLetterButton,
            SortLettersButton, HideWordsListLeftButton, HideWordsListRightButton, ValidateHandWordButton, MoreMenuGrid,
            SettingsMenuGrid);
		
        Controls.HandleButtonsLayoutProperties(ChatButton, ShuffleLettersButton, TakeBackLastLetterButton,
            DisplayCluesButton, HideWordsListLeftButton, HideWordsListRightButton, ValidateHandWordButton, MoreMenuGrid,
            SettingsMenuGrid);
	}

	/// <summary>
	/// Static so other pages that implement IToppingAndClassicLayout can share it. It resets the
	/// move-result area to a zero score with a blank word label capped at 22 units high.
	/// </summary>
	public static void InitMoveResultLayout(IToppingAndClassicLayout toppingAndClassicLayout)
	{
		// Only on Mac Catalyst does the info button get a purple background; on other platforms it
		// is transparent.
		toppingAndClassicLayout.LastEnteredWordInfoButton.BackgroundColor = AppleUtils.IsMacCatalyst
			? Purple.InitColor
			: Colors.Transparent;

		toppingAndClassicLayout.ResetLastEnteredWordLayout();
		
		toppingAndClassicLayout.ToppingScoreResultLabel.TextColor = ValidButtonGreen.InitColor;
		toppingAndClassicLayout.ToppingScoreResultLabel.Text = "0";
		toppingAndClassicLayout.ToppingWordResultWordLabel.Text = NON_BREAKING_SPACE;
		toppingAndClassicLayout.ToppingWordResultWordLabel.MaximumHeightRequest = 22;
	}

	/// <summary>
	/// When GONE_LAST_ENTERED_WORD_LAYOUT is set, the layout is collapsed completely: zero height,
	/// margin and padding, and hidden, so it takes no space.
	/// </summary>
	private static void InitBestAndLastEnteredWordLayout(IToppingAndClassicLayout battleAndToppingLayout)
	{
		if (GONE_LAST_ENTERED_WORD_LAYOUT)
		{
			battleAndToppingLayout.LastEnteredWordLayout.HeightRequest = 0;
			battleAndToppingLayout.LastEnteredWordLayout.Margin = new Thickness(0);
			battleAndToppingLayout.LastEnteredWordLayout.Padding = new Thickness(0);
			battleAndToppingLayout.LastEnteredWordLayout.IsVisible = false;
		}
	}

	/// <summary>
	/// Re-measures the device and rebuilds the score layout after a window or orientation change.
	/// It refreshes either the end-game view or the current top word, depending on GameEnded.
	/// </summary>
	protected override void OnConfigurationChanged()
	{
		Device.InitProperties(new TalreLiaNavigation());
		
		UpdateTournamentTimeInfo();

		if (GameSettings.Instance.GameEnded)
		{
			UpdateEndGameUi();
		}
		else
		{
			UpdateCurrentTopWordShow(TrainingPageMemory.TrainingContainer.SolutionsList);
		}
		
		// The layout rebuild runs on the main thread. Any exception there is caught and reported
		// only as a debug toast tagged "TopOCC", so a failed relayout does not stop the page.
		Device.ExecuteOnMainThread(() =>
		{
			try
			{
				InitScoreTimeLayout(this.IsTinyScreen(), true);
				SetScoreViewBestScorePercent(UserCurrentWord.GetBestScorePercent(),
					UserCurrentWord.GetSecondaryScorePercent(), TrainingPageMemory.TrainingContainer);
			}
			catch
			{
				DebugToast.ShowCatchException("TopOCC");
			}
		});
	}

	/// <summary>
	/// Starts replay with as many rounds as there are saved hand-letter entries and round
	/// descriptions, jumps to the stored replay position, and hides the clue buttons during
	/// playback.
	/// </summary>
	protected override void StartReplay()
	{
		UpdateBoardOnStartReplay();
		TrainingPageMemory.StartReplay(TrainingPageMemory.SavedHandLettersList.Count, TrainingPageMemory.SavedRoundDescriptions.Count);
		ReplayRound(TrainingPageMemory.ReplayContainer.ReplayRoundPosition);
		
		ClueButtonsLayout.IsVisible = false;
		ClueButtonsLayout.Opacity = 0.0f;
	}
	
	/// <summary>
	/// Switches the page into replay presentation. It disables best-words list opening and the
	/// normal controls and shows the replay label and round navigation buttons.
	/// </summary>
	protected override void InitReplay()
	{
		_canOpenBestWordsList = false;
		
		InitializeControlButtons(false, false);
		
		TitleBar.ReplayLabel.Opacity = 1.0f;
		
		BoardMainGrid.InitReplayControlsLayout(TitleBar.QuitLeaveButton.LeaveButton, TitleBar.ReplayButton.LeaveButton, PreviousRoundButton, NextRoundButton);
		
		// Entered words Layouts
		UserCurrentWord.ResetDisplayedWord();
		// Keeps the current layout color so QuitReplay can restore it; replay itself shows a
		// transparent background.
		_lastEnteredWordLightningColor = _lastEnteredWordLayout.BackgroundColor;
		_lastEnteredWordLayout.BackgroundColor = Transparent.InitColor;
		_lastEnteredWordTitleLabel.Text = POINTS;
		_lastEnteredWordTitleLabel.TextColor = LightGray.InitColor;
		_lastEnteredWordInfoButton.IsVisible = false;
		
		((DupliGridLayout)_lastEnteredWordValidityInfoContainer.Children[2]).MinimumHeightRequest = 0;
		// The third child of the validity container is collapsed to zero size for replay; its
		// minimum height is cleared through a cast to DupliGridLayout.
		_lastEnteredWordValidityInfoContainer.Children[2].WidthRequest = 0;
	}

	/// <summary>
	/// Undoes InitReplay. With goToLastRound the page jumps back to the end-game results. Otherwise
	/// the score is reset and the saved game state is reloaded into the UI and hand letters.
	/// </summary>
	protected override void QuitReplay(bool goToLastRound)
	{
		_canOpenBestWordsList = true;
		
		InitializeControlButtons(true, true);
		
		TitleBar.ReplayLabel.Opacity = 0.0f;
		
		_lastEnteredWordLayout.BackgroundColor = _lastEnteredWordLightningColor;
		UpdateLastRoundResult(TrainingPageMemory.TrainingContainer.MovesNumber, 0, null!, null!, 0, 0,
			TrainingPageMemory.TrainingContainer.TopFoundTime);
		
		ResetBoard();
		// Going to the last round shows results and the end-game UI, then refreshes the current
		// top word from the solutions list.
		if (goToLastRound)
		{
			ShowResults(null!);
			UpdateEndGameUi();
			UpdateCurrentTopWordShow(TrainingPageMemory.TrainingContainer.SolutionsList);
		}
		else
		{
			ResetScore();
			
			TrainingPageObject.LoadToUi();
			TrainingPageMemory.InitCurrentListsLength();
			LoadLetters(true);
			HandleAddLettersWordsLayouts(this);
		}
	}

	/**
	 * One, and only one, bubble can be displayed at a time on this page
	 */
	protected override void TryDisplayBubbleAgain(BubbleStepInfoContainer bubbleContainer)
	{
		// Offline, the bubble is anchored on the board grid and shown as a first-round new-player
		// bubble. Online, it goes through the queue so that only one bubble at a time is
		// displayed.
		if (Perfs.OfflineMode)
		{
			bubbleContainer.BubbleStepInfo.BubbleContext.OriginView = BoardMainGrid;
			_bubblePageDisplayWrapper.TryDisplayNewPlayerBubble(BubbleType.FIRST_ROUND, bubbleContainer);
		}
		else
		{
			_bubblePageDisplayWrapper.TryDisplayBubbleAgainQueued(bubbleContainer, ScoreInfoView, BoardMainGrid);
		}
	}

	/// <summary>
	/// A negative fromTimeMs means a fresh start rather than a resume from a saved time.
	/// </summary>
	protected override void StartUserPlay(int fromTimeMs = -1)
	{
		// On a fresh start while the server waits for this player to be ready, the round does not
		// begin. The stored game is removed, input is disabled, readiness is sent to the server,
		// and the page waits for the next game to begin.
		if (_isServerWaitingForUsToBeReady && !TrainingPageMemory.IsPlayerReady && fromTimeMs < 0)
		{
			RemoveStoredGame();
			DisableAll();
			_roundEndedJustNow = false;
			ToastWarning("start_next_round_not_ready_player_toast", 5, true);
			TrainingPageObject.BattleEndRoundInfo.ShowWaitingForPlayerLabel();
			ConnectionFeature.ServerConnectionFeature.SetPlayerNextRoundReady();
			InitNextGameBeginning(DupliGameModes.ONLINE_TOPPING, false);
		}
		else
		{
			// Otherwise the best-score bar starts from the player's progress toward the board's
			// best score, bubbles and the timer are shown, and play starts at fromTimeMs.
			SetScoreViewBestScorePercent(PlayerInformation.Instance.ProgressPercent(this.GetMainGridSolutions().GetBestScore()),
				0, TrainingPageMemory.TrainingContainer);

			_bubblePageDisplayWrapper.DisplayGameBeginningBubbles();
			
			TimerLayout.ShowMe();
			
			HandleAddLettersWordsLayouts(this, fromTimeMs < 0);
		
			InitializeControlButtons(true);
			SetHandLettersControlButtonsVisible(true);

			StartPlayingGame(fromTimeMs);
		}
	}

	/// <summary>
	/// If the score view is open, it is animated back to its closed button width before the letter
	/// layouts are set up for play.
	/// </summary>
	public static void HandleStartUserPlayWordsLayouts(IToppingAndClassicLayout toppingAndClassicLayout)
	{
		if (toppingAndClassicLayout.GetScoreViewWrapper().IsVisible)
		{
			ScoreButtonGrid.MyOpenLayoutAnimation(toppingAndClassicLayout.GetUserScoreViewLayout(), ScoreButtonGrid.GetLayoutButtonClosedWidth(), false);
		}
		
		toppingAndClassicLayout.DoStartUserPlayLettersLayouts();
	}

	/// <summary>
	/// Showing the hand-letter controls fades the clue buttons out, and hiding them fades the clue
	/// buttons in, so the two sets do not overlap.
	/// </summary>
	protected override void SetHandLettersControlButtonsVisible(bool setVisible)
	{
		if (setVisible)
		{
			HandLetters.StartTileTouchLayout(GetCursorPosition());
			// Float comparison with a small tolerance: this is true when the clue buttons' opacity
			// is at least 0.999, that is, fully shown.
			if (ClueButtonsLayout.Opacity - 1.0f >= -0.001f)
			{
				ClueButtonsLayout.FadeTo(0.0f, HAND_LETTERS_CONTROL_BUTTONS_ANIMATION_L);
			}
		}
		else
		{
			HandLetters.StopTileTouchLayout(GetCursorPosition());
			// This checks the hand-letter controls' opacity, not the clue buttons' opacity. The
			// clue buttons fade in only when the controls are at or below 0.001 opacity.
			if (HandLettersControlButtons.Opacity - 0.0f <= 0.001f)
			{
				ClueButtonsLayout.FadeTo(1.0f, HAND_LETTERS_CONTROL_BUTTONS_ANIMATION_L);
			}
		}
		
		base.SetHandLettersControlButtonsVisible(setVisible);
	}

	/// <summary>
	/// Sizes the score view in proportion to SCORE_BUTTON_WIDTH; for example, a width of 40 gives
	/// 64 on tiny screens and 48 otherwise.
	/// </summary>
	protected override void InitScoreTimeLayout(bool isTinyScreen, bool update = false)
	{
		_userScoreViewLayout.MinimumWidthRequest = isTinyScreen ?
			1.6f * Constants.SCORE_BUTTON_WIDTH : 1.2f * Constants.SCORE_BUTTON_WIDTH;
		_userScoreViewLayout.MaximumWidthRequest = isTinyScreen ?
			1.6f * Constants.SCORE_BUTTON_WIDTH : 1.2f * Constants.SCORE_BUTTON_WIDTH;

		// Spectators get a shorter score view. Its height is the button width scaled by (tiny
		// value − 5) / tiny value; for example, a tiny value of 20 and a width of 40 give 15 × 40
		// / 20 = 30.
		int userScoreDelta = IsSpec() ? Constants.SCORE_TIME_TINY_VALUE - 5 : Constants.SCORE_TIME_TINY_VALUE;
		_userScoreViewLayout.MaximumHeightRequest = isTinyScreen
			? Constants.SCORE_BUTTON_WIDTH
			: userScoreDelta * Constants.SCORE_BUTTON_WIDTH / Constants.SCORE_TIME_TINY_VALUE;
		_userScoreViewLayout.MinimumHeightRequest = isTinyScreen
			? Constants.SCORE_BUTTON_WIDTH
			: userScoreDelta * Constants.SCORE_BUTTON_WIDTH / Constants.SCORE_TIME_TINY_VALUE;
		
		AppleUtils.IncreaseFramePosition(ScoreTimeLayout, OperatingSystemCustomizer.SCORE_TIME_LAYOUT_MAC_MOVES_TOP_MARGIN);

		ScoreTimeLayout.IsScrollable = !isTinyScreen;

		// The timer's topping setup runs only on the first layout; later calls with update set to
		// true only resize.
		if (!update)
		{
			TimerLayout.ToppingSetup();
		}
		
		InitScoreTimeLayoutClick(update);
	}

	/// <summary>
	/// Wires the score view and the score-time area to the score explanation dialog.
	/// </summary>
	private void InitScoreTimeLayoutClick(bool update)
	{
		// The Clicked handler is attached only on the first layout, because attaching it again on
		// each update would open the dialog several times per click.
		if (!update)
		{
			_userScoreViewLayout.Clicked += ClickOnScoreLabelAction;
		}

		// One tap recognizer is shared by the score-time layout and the score info view, so both
		// open the same explanation.
		TapGestureRecognizer tapRecognizerScoreTime = new()
		{
			Command = new Command(() => ScoreTimeView_OnClick(null, EventArgs.Empty))
		};
		
		ScoreTimeLayout.GestureRecognizers.Add(tapRecognizerScoreTime);
		ScoreInfoView.GestureRecognizers.Add(tapRecognizerScoreTime);
	}

	/// <summary>
	/// Restores an online game that was in progress when the page reloaded; a game that already
	/// ended is handed to GameEndedReceived instead.
	/// </summary>
	[SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
	protected override void TryLoadInProgressOnlineModeGame()
	{
		if (GameSettings.Instance.GameEnded)
		{
			GameEndedReceived();
			return;
		}

		TrainingPageMemory.InitCurrentListsLength();
		_showBestWordsStyleFull = true;
		ResetBestWordsAndHistoryList();
		BestWordsListViewLayout.SelectedListItems[0] = !TrainingPageMemory.BestWords.IsEmpty() ? 0 : -1;
		
		// We need to memorize `ListViewToAddItems.ItemsSource` before `AddOnlineModeEndRoundLabels` changes it.
		var savedItemsSource = ListViewToAddItems.ItemsSource;

		// The list changes are batched so that the end-round labels and the selection are applied
		// in one layout pass.
		ListViewToAddItems.BatchBegin();

		// From round 1 on, the saved items source fills the last per-round slot, the end-round
		// labels are added, and the previous round is selected; RoundNumber - 1 is that round's
		// zero-based index.
		if (TrainingPageMemory.TrainingContainer.RoundNumber > 0)
		{
			// The items source is read before AddOnlineModeEndRoundLabels replaces it.
			TrainingPageMemory.ListViewToAddItemsItemsSource[^1] = ((string, int)[])savedItemsSource;
			AddOnlineModeEndRoundLabels(TrainingPageMemory.TrainingContainer.RoundNumber, TrainingPageMemory.SavedBestWordsSliced.Count);
			// Round 0 has no history to show, so the user word grid is only given
			// ROUND_END_HEIGHT_REQUEST.
			ClickOnRoundIndex(TrainingPageMemory.TrainingContainer.RoundNumber - 1, ListViewToAddItems);
			TrainingPageMemory.SavedHandLettersList[^1] = HandLetters.HandLettersToString();
		}
		else
		{
			BoardMainGrid.GetMainGridUserWordIndex(this).HeightRequest = ROUND_END_HEIGHT_REQUEST;
		}
		
		ListViewToAddItems.BatchCommit();

		SetHandLettersControlButtonsVisible(false);
		_buttonsLayout.IsVisible = false;
		// Turns off the first two gesture recognizers of each hand-letter tile, so the restored
		// tiles ignore input until the round resumes.
		HandLetters.HandLettersLabels.ForEach(handLetter =>
		{
			handLetter.GestureRecognizers[0].IsEnabled = false;
			handLetter.GestureRecognizers[1].IsEnabled = false;
		});
		Device.ExecuteOnMainThread(() =>
		{
			BestWordsListViewLayoutPanList.ItemsSource = TrainingPageMemory.SavedBestWordsSliced;
			BestWordsListViewLayoutPanItems.ItemsSource = TrainingPageMemory.SavedBestWords.GetWordsStringList();
		});
		HandLetters.HandLetterString = HandLetters.HandLettersToString();
		_lastEnteredWordInfoButton.IsVisible = false;
		
		WhiteBoardColorView.IsVisible = false;
		OnlineModeLayout.IsVisible = true;
		if (TrainingPageMemory.LastRoundResult != null)
		{
			UpdateLastRoundResult(this, TrainingPageMemory.LastRoundResult.ResultMessage,
				TrainingPageMemory.LastRoundResult.TopWord);
		}
		_canOpenBestWordsList = false;
		OnlineModeLayout.IsVisible = true;

		// The offline-mode pause is lifted only when the server is not waiting for this player to
		// declare readiness.
		if (!_isServerWaitingForUsToBeReady)
		{
			OfflineModePause(false);
		}
	}

	/// <summary>
	/// Expects LastRoundResult to be set already; it refreshes the shared result layout from that
	/// stored result.
	/// </summary>
	private void UpdateBattleLastRoundResult()
	{
		UpdateLastRoundResult(this, TrainingPageMemory.LastRoundResult!.ResultMessage,
			TrainingPageMemory.LastRoundResult.TopWord);
	}

	/// <summary>
	/// Records the tournament score as the total round time, stores the result in the app, and logs
	/// it with the penalty and the exact time spent.
	/// </summary>
	protected override void StoreTournamentGameResult(string stackTrace, GameResult gameResult)
	{
		TrainingPageObject!.TournamentScore = GetTournamentTotalRoundTime(false);
		MyApp.Instance.StoreTournamentGameResult(gameResult);
		LogFirebaseEvents.TournamentGameCompleted(LogFirebaseEvents.GameType.TOPPING, false, TrainingPageMemory.TrainingContainer, TrainingPageObject.PenaltyTimeMs, stackTrace,
			TrainingPageMemory.TimerLayout.GetSpentTimeExactMs());
	}
	
	/// <summary>
	/// Ends the current round on screen. It first stores the absent or lagged users and removes the
	/// stored game, then branches on whether a round is still open: the user word grid has a
	/// positive height only while the round is being played.
	/// </summary>
	protected override void ShowResults(string stackTrace)
    {
        StoreAbsentLaggedUsersEndGameAtStartAndConnect();
        StoreAbsentLaggedUsersEndGameAtLastRoundAndConnect();

        RemoveStoredGame();
        
        if (TrainingPageObject.IsUserPlaying())
        {
            if (BoardMainGrid.GetMainGridUserWordIndex(this).HeightRequest > 0)
            {
                // Unless the server is waiting for readiness, the top-found time is cleared to -1.
                // UpdateBestWordsList later reads -1 at index 0 as "no selected tab".
                if (!IsServerWaitingForUsToBeReady(TrainingPageMemory.BoardInformation))
                {
                    TrainingPageMemory.TrainingContainer.TopFoundTime = -1;
                }
                
                ForceEndRoundOtherPlayerEndedRound = false;
                UpdateLastRoundResult(TrainingPageMemory.TrainingContainer.MovesNumber, 0,
                    null!, null!, 0, 0,
                    TrainingPageMemory.TrainingContainer.TopFoundTime);
                var spentTimeMs = TimerLayout.GetSpentTimeExactMs();
                StopPlayingEndingRound();
                
                // Tournament mode stores an incomplete-round result with the time spent before the
                // ending-round bookkeeping runs.
                if (IsTournamentMode())
                {
                    TrainingPageMemory.RoundResult = GameResult.CreateIncompleteTournamentRoundResult(spentTimeMs);
                    StoreRoundResult();
                }
                
                ShowResultsEndingRound(stackTrace, (int) spentTimeMs);
            }
            else
            {
                ShowResultsNotEndingRound(stackTrace, (int) TimerLayout.GetSpentTimeExactMs());
            }
        }
    }
	
	/// <summary>
	/// Handles a round cut short before a word was submitted. It computes the score, total game
	/// time and status, reports them to the tournament or to the analytics log, and updates
	/// progression offline.
	/// </summary>
	private void ShowResultsEndingRound(string stackTrace, int spentTimeMs)
    {
        IsEndingRound = true;
		
        // A word changed after its last validation scores 0; otherwise the last validated word's
        // score counts.
        var score = UserWordChanged ? 0 : TrainingPageMemory.LastRoundResult!.LastWordScore;
        var penaltiesTotalTimeMs = TrainingPageMemory.TrainingContainer.HasPenalty
            ? TrainingPageMemory.TrainingContainer.PenaltiesTotalTimeSeconds * 1000
            : 0;
        // Total game time adds this round, earlier rounds and penalties, minus pauses. For
        // example, 40000 + 120000 + 10000 (10 s penalty) − 5000 gives 165000 ms.
        var gameCurrentTimeMs = spentTimeMs + TrainingPageObject.SpentTimeMs + penaltiesTotalTimeMs - _pausesDurationMs;
        // If the opponent's top was found at a time earlier than this round's spent time, the
        // status credits the opponent; otherwise it is recorded as the player's own end.
        var status = TrainingPageMemory.TopFoundTime >= 0 && TrainingPageMemory.TopFoundTime < spentTimeMs ?
            DupliStatus.NO_WIN_TOP_FOUND_OPPONENT_END : DupliStatus.NO_WIN_YOUR_FAULT_END;
        
        if (IsTournamentMode())
        {
            if (!IsOnlineMode())
            {
                TrainingPageMemory.RoundResult = GameResult.CreateOfflineTournamentRoundResult(status, score, spentTimeMs);
                StoreRoundResult();
                _ = UpdatePlayerTournamentScoreThenUpdateGamesAndRoundsLeaderboard(status, gameCurrentTimeMs, penaltiesTotalTimeMs);
            }
        }
        else
        {
            LogFirebaseEvents.RoundCompleted(LogFirebaseEvents.GameType.TOPPING, false, TrainingPageMemory.TrainingContainer,
                TrainingPageObject.PenaltyTimeMs, status, GameLevel.AMATEUR, stackTrace, spentTimeMs, TrainingPageMemory.TopFoundTime);
            LogFirebaseEvents.GameCompleted(LogFirebaseEvents.GameType.TOPPING, false, TrainingPageMemory.TrainingContainer,
                TrainingPageObject.PenaltyTimeMs);
        }
        if (!IsOnlineMode())
        {
            UpdatePlayerBestScore();
            if (IsPlaying())
            {
                ClosePreviousBubbles();
            }
            else
            {
                _bubblePageDisplayWrapper.ClearCurrentBubble();
            }
            UpdatePlayerStatProgressionStateInCaseOfContinue();
            TrainingPageObject.UpdateCurrentProgression(TrainingPageObject.CurrentProgression!, spentTimeMs, false, false, false,
                penaltiesTotalTimeMs, status);
        }
    }

    /// <summary>
    /// Handles a round that ended with a submitted word. It returns early when there is no stored
    /// user word, and otherwise reports WIN or NO_WIN_OPPONENT_WON with the word's rank.
    /// </summary>
    private void ShowResultsNotEndingRound(string stackTrace, int spentTimeMs)
    {
        if (TrainingPageMemory.LastRoundResult!.UserWord == null)
        {
            return;
        }
        
        // No penalty term here, unlike the ending-round case: this is spent time plus earlier time
        // minus pauses.
        var gameCurrentTimeMs =
            spentTimeMs + TrainingPageObject.SpentTimeMs - _pausesDurationMs;
        var status = UserHasWon() ? DupliStatus.WIN : DupliStatus.NO_WIN_OPPONENT_WON;
		// Ranks the user's word against the stored solutions. The rank is logged with the round
		// outside tournaments.
		int? userWordRank = TrainingPageMemory.LastRoundResult.UserWord.RankThanksUpdate(
	        TrainingPageMemory.LastRoundResult.Solutions,
	        false, 
	        false);

        if (IsTournamentMode())
        {
            if (!IsOnlineMode())
            {
                TrainingPageMemory.RoundResult = GameResult.CreateOfflineTournamentRoundResult(status,
                    TrainingPageMemory.LastRoundResult.LastWordScore, spentTimeMs);
                StoreRoundResult();
                _ = UpdatePlayerTournamentScoreThenUpdateGamesAndRoundsLeaderboard(status, gameCurrentTimeMs);
            }

            // In a tournament the playing state is stopped only after the last round; earlier
            // rounds keep going.
            if (TrainingPageMemory.IsLastRound())
            {
                StopPlayingEndingRound();
            }
        }
        else
        {
            LogFirebaseEvents.RoundCompleted(LogFirebaseEvents.GameType.TOPPING, false, TrainingPageMemory.TrainingContainer,
                TrainingPageObject.PenaltyTimeMs, status, GameLevel.AMATEUR, stackTrace, 
                spentTimeMs, TrainingPageMemory.TopFoundTime, userWordRank);

            if (TrainingPageMemory.IsLastRound())
            {
                LogFirebaseEvents.GameCompleted(LogFirebaseEvents.GameType.TOPPING, false, TrainingPageMemory.TrainingContainer,
                    TrainingPageObject.PenaltyTimeMs);
            }
        }

        if (!IsOnlineMode())
        {
            UpdatePlayerStatProgressionStateInCaseOfContinue();
            TrainingPageObject.UpdateCurrentProgression(TrainingPageObject.CurrentProgression!, spentTimeMs, false, false, false,
                0, status);
        }
    }
    /// <summary>
    /// Reacts to a rejected word. Training mode animates, vibrates, plays audio, applies a time
    /// penalty and shows why the word failed. Battle mode shows the battle feedback. Both modes
    /// then clear the current word and recolor the board.
    /// </summary>
    private void InvalidWordEntered()
    {
	    IncrementSpecsCurrentPenaltyIfNeeded();

	    // The rejection is logged only when the word was unchanged since it was last checked, so
	    // re-editing a word does not log twice.
	    if (!UserWordChanged)
	    {
		    LogFirebaseEvents.WordRejectedTriggered();
	    }
	    
	    if (IsTrainingMode())
        {
            AddNewWordButton.FadeTo(0.0f, BOARD_INSTABILITY_ANIMATION_L);
            BoardMainGrid.PlayRejectedWordAnimation();
            Utils.VibrateDevice(2, 100);
            PlayToppingInvalidWordAudio();
            TimerLayout.InvalidWordPenalty();

            // The explanation text is chosen by language before the main-thread block, where it
            // decides which toast appears.
            var invalidWordMessage = IsEnglishMode()
                ? UserWordLastWord.InvalidMessageEnglish()
                : UserWordLastWord.InvalidMessageFrench();
	        Device.ExecuteOnMainThread(() =>
	        {
		        UpdateLastRoundResult(TrainingPageMemory.TrainingContainer.MovesNumber, 0, null!,
			        TrainingPageMemory.LastRoundResult!.TopWord, TrainingPageMemory.TrainingContainer.CluesNumberRevealed, 0,
			        TrainingPageMemory.TrainingContainer.TopFoundTime);
                _lastEnteredWordLayout.BackgroundColor = InvalidRed.InitColor;
                _lastEnteredWordValidityInfoContainer.BackgroundColor = Transparent.InitColor;
                _lastEnteredWordTitleLabel.Text = INVALID;
                _lastEnteredWordQuestionMarkButton.Text = QUESTION_MARK_INFO;
                _lastEnteredWordInfoButton.IsVisible = true;

                // Toast priority: an explicit invalid message first, then the "changed" hint, then
                // the "unchanged" hint, each given a delay by HandleInvalidWordInfo.
                if (!string.IsNullOrEmpty(invalidWordMessage))
                {
                    Toast.Make(invalidWordMessage).Show();
                }
                else if (UserWordChanged)
                {
                    HandleInvalidWordInfo("invalid_word_changed_toast");
                }
                else
                {
                    HandleInvalidWordInfo("invalid_word_unchanged_toast");
                }
	        });
        }
        else if (IsBattleMode())
        {
	        // Battle mode shows the too-many-letters toast and records the invalid move for
	        // spectators on the main thread.
	        Device.ExecuteOnMainThread(() =>
	        {
		        ShowTooManyLettersPosedToast();
                BattleInvalidWordEntered();
                DisplayESpecHistoryMove();
	        });
        }

        // The current word is cleared in every mode, and the board colors are redrawn with the
        // positions already seen minus that word.
        PlayerInformation.Instance.ResetPlayerCurrentWord();
        BoardMainGrid.UpdatePlayerPositionsColors(false,
            PlayerInformation.Instance.GetAlreadySeenPositionsExceptCurrentWord(), GetMainGridSolutions().GetBestScore());
    }

    /// <summary>
    /// Waits 1000 ms when SetupInvalidBubble reports that a bubble is shown and 2000 ms otherwise,
    /// so the toast does not cover the bubble's appearance. If the current thread has no
    /// dispatcher, no toast is shown.
    /// </summary>
    private void HandleInvalidWordInfo(string message)
    {
        var inBubble = BoardMainGrid.SetupInvalidBubble();
        Dispatcher.GetForCurrentThread()?.DispatchDelayed(TimeSpan.FromMilliseconds(inBubble ? 1000 : 2000), () =>
        {
            Toast.Make(message.Localized()).Show();
        });
    }
    
    /// <summary>
    /// The dropped-letter count is inserted into the localized message.
    /// </summary>
    private void ShowTooManyLettersPosedToast()
    {
	    Toast.Make("too_many_letters_posed_toast".Localized(BoardMainGrid.DroppedLettersNumber)).Show();
    }

    /// <summary>
    /// Write-only; set when a battle word that is not the top is found, before the message is sent.
    /// </summary>
    private int BattleBestWordFoundTimeMs {set => _battleBestWordFoundTimeMs = value;}

    /// <summary>
    /// Only in online battles, and only when the word does not rank first, is a JSON message with
    /// the player id, found time and round container sent to the server.
    /// </summary>
    private void TrySendPlayerDidntFindTopMessage(NewWord word, int foundTimeMs)
    {
	    if (TrainingPageObject.IsOnlineMode())
	    {
		    if (IsOnlineModeBattle() && word.RankThanksUpdate(TrainingPageMemory.TrainingContainer.SolutionsList) != 1)
		    {
			    BattleBestWordFoundTimeMs = foundTimeMs;
			    byte[] playerDidntFindTopMessage = BytesUtils.CreateByteJsonTypeData(
				    new PlayerDidntFindTopMessage(ServerConnectionFeature.Instance!.PlayerId, foundTimeMs, TrainingPageMemory.TrainingContainer));
			    ConnectionFeature.ServerConnectionFeature.SendPlayerDidntFindTopMessage(playerDidntFindTopMessage);
		    }
	    }
    }
    
    /// <summary>
    /// Adds points on top of the shared score; going through ToppingScore also refreshes the label
    /// and the best score.
    /// </summary>
    private void AddToppingScore(float points)
    {
	    ToppingScore = PlayerInformation.Instance.Score + points;
    }

    /// <summary>
    /// Builds a new LastRoundResult from the entered word and updates the layout. The ending-round
    /// formula is used when endingRound is set, and the entering-word formula otherwise.
    /// </summary>
    private void UpdateLastRoundResult(int movesNumber, int topBonus, NewWord? userWord,
        NewWord topWord, int clueNumbersRevealed, float timeBonus, int topFoundTime, bool endingRound = false)
    {
        PlayerInformation.Instance.AddWord(userWord);
        var wordScore = userWord?.Score?.BasisTotal ?? 0;
        var wordLength = userWord?.GetCoordinatesList().Count ?? 0;
        // The score before this word is captured for the result record. FirstScoreReached keeps
        // only the first score ever seen, because ??= leaves an existing value alone.
        var firstScore = PlayerInformation.Instance.Score;
        TrainingPageMemory.TrainingContainer.FirstScoreReached ??= PlayerInformation.Instance.Score;
        
        float lastRoundScore;
        string scoreCalculationMessage;

        // The ending-round branch also passes the top-found time into the message; its result
        // layout is then not shown, because showLastRoundResult is !endingRound.
        if (endingRound)
        {
            lastRoundScore = ScoreFormatter.GetEndingRoundScore(PlayerInformation.Instance, movesNumber, wordScore, wordLength,
                    timeBonus, topBonus, clueNumbersRevealed, 30, firstScore);
            scoreCalculationMessage = ScoreFormatter.GetEndingRoundScoreFinalWord(PlayerInformation.Instance.Score,
                topFoundTime, lastRoundScore, PlayerInformation.Instance.Score, 30);
        }
        else
        {
            lastRoundScore = ScoreFormatter.GetEnteringWordScore(PlayerInformation.Instance, movesNumber, wordScore, wordLength,
                timeBonus, topBonus, clueNumbersRevealed);
            scoreCalculationMessage = ScoreFormatter.GetEnteringWordScore(TrainingPageObject.GameMode == DupliGameModes.DJ_TOPPING,
                PlayerInformation.Instance.Score, movesNumber, wordScore, wordLength, timeBonus, 
                topBonus, clueNumbersRevealed, lastRoundScore, topFoundTime, PlayerInformation.Instance.Score);
        }

        TrainingPageMemory.LastRoundResult = new LastRoundResult(userWord, topWord, firstScore, lastRoundScore, topBonus, topFoundTime, scoreCalculationMessage);

        // The stored result message goes to the static overload, which owns all the label and
        // color updates.
        UpdateLastRoundResult(this, TrainingPageMemory.LastRoundResult.ResultMessage, topWord, !endingRound);
    }

    /// <summary>
    /// Updates the shared result widgets from the current PlayerInformation and LastRoundResult. An
    /// empty current word outside top-challenge modes resets the last-entered-word layout instead.
    /// </summary>
    private static void UpdateLastRoundResult(IToppingAndClassicLayout toppingAndClassicLayout, string message, NewWord topWord, bool showLastRoundResult = true)
    {
        if (PlayerInformation.Instance.CurrentWord.Count == 0 && !TrainingPageObject.GameMode.IsTopChallengeOrAbove())
        {
            toppingAndClassicLayout.ResetLastEnteredWordLayout();
        }
        else
        {
	        // In ONLINE_TOPPING this update is skipped here; WordsResultsAreOnServerNow() handles
	        // that mode.
	        if (TrainingPageObject.GameMode != DupliGameModes.ONLINE_TOPPING) // Other cases are handled by `WordsResultsAreOnServerNow()`
	        {
		        // Since otherwise the WordsResultsAreOnServerNow() is called (and does more stuff)
		        toppingAndClassicLayout.UpdateLastEnteredWordLayoutValidity(null);

		        UpdateLastEnteredWordLayout(toppingAndClassicLayout, TrainingPageMemory.LastRoundResult!.UserWord!);
	        }
        }
        
        // The result label combines total and word score, e.g. "120&&+35", using the same &&
        // separator as the saved round results. A missing top word shows "... !".
        if (showLastRoundResult)
        {
            toppingAndClassicLayout.ToppingScoreResultLabel.Opacity = 1.0f;
            toppingAndClassicLayout.ToppingScoreResultLabel.TextColor = toppingAndClassicLayout.UserScoreTextView.TextColor;
            toppingAndClassicLayout.ToppingScoreResultLabel.Text =
                $"{PlayerInformation.FormatScore(PlayerInformation.Instance.Score)}&&+{PlayerInformation.FormatScore(TrainingPageMemory.LastRoundResult!.LastWordScore)}";
            toppingAndClassicLayout.ToppingWordResultWordLabel.Text = topWord == null ? "... !" : topWord.FormatWordValid();
            
            Color movesResultColor;

            // Color rule: pages other than ToppingPage get transparent, a missing top word gives
            // amber, and otherwise crimson means the current word is empty and green-yellow means
            // it has letters.
            if (toppingAndClassicLayout is not ToppingPage)
	            {
            	movesResultColor = Colors.Transparent;
            }
            else if (topWord == null)
            {
	            movesResultColor = AmberYellow.InitColor;
            }
            else
            {
                movesResultColor = PlayerInformation.Instance.CurrentWord.Count == 0 ? Crimson.InitColor : GreenYellow.InitColor;
            }
            
            toppingAndClassicLayout.LastEnteredWordLayout.BackgroundColor = movesResultColor;
            
            // Position labels and info buttons appear only in DJ_TOPPING and CLASSIC_TOPPING when
            // a move result exists; the last-entered info button also needs a non-empty current
            // word.
            if ((TrainingPageObject.GameMode == DupliGameModes.DJ_TOPPING || TrainingPageObject.GameMode == DupliGameModes.CLASSIC_TOPPING)
                && TrainingPageMemory.LastMoveResult != null)
            {
	            toppingAndClassicLayout.ToppingWordResultPositionLabel.Text = TrainingPageMemory.LastMoveResult.GetDisplayedPosition();
            	toppingAndClassicLayout.ToppingWordResultPositionLabel.BackgroundColor = TrainingPageMemory.LastMoveResult.GetBackgroundColor();
            	
                toppingAndClassicLayout.LastEnteredWordPositionLabel.Text = toppingAndClassicLayout.ToppingWordResultPositionLabel.Text;
            	toppingAndClassicLayout.LastEnteredWordPositionLabel.BackgroundColor = toppingAndClassicLayout.ToppingWordResultPositionLabel.BackgroundColor;
            	
                toppingAndClassicLayout.ToppingScoreResultInfoButton.IsVisible = true;
                toppingAndClassicLayout.ToppingWordResultInfoButton.IsVisible = true;
                toppingAndClassicLayout.LastEnteredWordInfoButton.IsVisible = PlayerInformation.Instance.CurrentWord.Count != 0;
            }
            else
            {
                toppingAndClassicLayout.ToppingScoreResultInfoButton.IsVisible = false;
                toppingAndClassicLayout.ToppingWordResultInfoButton.IsVisible = false;
                toppingAndClassicLayout.LastEnteredWordInfoButton.IsVisible = false;
            }
        }
    }

    /// <summary>
    /// Expects LastRoundResult to be set. It fills the title, score and word labels, then
    /// recomputes the layout's minimum height from the best score, the added-letter points and the
    /// safe-area insets.
    /// </summary>
    private static void UpdateLastEnteredWordLayout(IToppingAndClassicLayout toppingAndClassicLayout, NewWord word)
    {
        toppingAndClassicLayout.LastEnteredWordTitleLabel.Text = word.FormatWordValid();
        toppingAndClassicLayout.LastEnteredWordScoreLabel.Text = PlayerInformation.FormatScore(TrainingPageMemory.LastRoundResult!.LastWordScore);
        toppingAndClassicLayout.LastEnteredWordWordLabel.Text = ": " + word.GetLastWordSimpleFormattedString();
        
        
        NewPlayerBubbleMessage.SetLayoutMinimumHeightRequest(toppingAndClassicLayout.BoardMainGrid, TrainingPageMemory.TrainingContainer.SolutionsList.GetBestScore(), toppingAndClassicLayout.UserCurrentWord.GetAddedLetterPointsTotal(), 
	        true, toppingAndClassicLayout.ScoreInfoView.Width, AppleUtils.SafeArea.Top, AppleUtils.SafeArea.Bottom);
    }

    /// <summary>
    /// Brings the last-entered-word area back to its empty state: crimson background, placeholder
    /// texts and all three info buttons hidden.
    /// </summary>
    private static void ResetLastEnteredWordLayout(IToppingAndClassicLayout toppingAndClassicLayout)
    {
        toppingAndClassicLayout.LastEnteredWordLayout.BackgroundColor = Crimson.InitColor;
        toppingAndClassicLayout.LastEnteredWordValidityInfoLabel.TextColor = WhiteColorManager.WhiteColor;
        toppingAndClassicLayout.LastEnteredWordTitleLabel.Text = NO_COLOR_RESULT;
        toppingAndClassicLayout.LastEnteredWordScoreLabel.Text = NO_COLOR_RESULT;
        toppingAndClassicLayout.LastEnteredWordWordLabel.Text = NON_BREAKING_SPACE;
        toppingAndClassicLayout.LastEnteredWordPositionLabel.Text = NO_COLOR_RESULT;
        toppingAndClassicLayout.ToppingScoreResultInfoButton.IsVisible = false;
        toppingAndClassicLayout.ToppingWordResultInfoButton.IsVisible = false;
        toppingAndClassicLayout.LastEnteredWordInfoButton.IsVisible = false;
    }
    
    /// <summary>
    /// With no message, the validity box is fully transparent and shows the placeholder. With a
    /// message, the localized topping hint is appended, the color becomes amber and the box is
    /// drawn at 0.5 opacity with an exclamation mark.
    /// </summary>
    private static void UpdateLastEnteredWordLayoutValidity(IToppingAndClassicLayout toppingAndClassicLayout, string? invalidityMessage = null)
    {
	    var wordValidityColor = PlayerInformation.Instance.CurrentWord.Count == 0 ? Crimson.InitColor : GreenYellow.InitColor;
	    toppingAndClassicLayout.LastEnteredWordValidityInfoLabel.TextColor = !string.IsNullOrEmpty(invalidityMessage)
		    ? Gold.InitColor
		    : WhiteColorManager.WhiteColor;

	    if (!string.IsNullOrEmpty(invalidityMessage))
	    {
		    invalidityMessage += NewPlayerBubbleMessage.INVALID_TOPPING_INFO.Localized();
		    wordValidityColor = AmberYellow.InitColor;
		    toppingAndClassicLayout.LastEnteredWordQuestionMarkButton.Text = EXCLAMATION_MARK;
	    }
	    
	    toppingAndClassicLayout.LastEnteredWordValidityInfoLabel.Text = invalidityMessage ?? NO_COLOR_RESULT;
	    toppingAndClassicLayout.LastEnteredWordValidityInfoContainer.Opacity = string.IsNullOrEmpty(invalidityMessage) ? 0.0f : 0.5f;
	    toppingAndClassicLayout.LastEnteredWordValidityInfoContainer.BackgroundColor = wordValidityColor;
    }
    
    /// <summary>
    /// Closes a round and records it. It resets list, bubble and timer UI, appends this round to
    /// every saved per-round list, resets clues and timestamps, and prepares the hand letters for
    /// the next round. The saved lists must grow together, because replay and end-game dialogs
    /// index them by round.
    /// </summary>
    private void FinalizeRound(string stackTrace, int userWordIndex, NewWord userWordToStore, int spentTimeMs, bool hasPenalty, int penaltyValueSec)
    {
        IsWordIndexSelected = false;
	    BestWordsListViewIsVisible = false;
	    BestWordsListViewPanIsVisible = false;
        _canOpenBestWordsList = false;
        IsEndingRound = false;
        ExpandBestWordsListView(false);
        // Lets the current topping strategy run its own end-of-round steps before the shared
        // bookkeeping.
        _toppingImpl.FinalizeRound();
	    _changeInHandLetters = false;
	    UserCurrentWord.ResetDisplayedWord();
	    TimerPauseLayout.ResetExtraTimeTotalDisplay();
	    _currentBubble = null;
	    _currentBubbleEntry = null;
	    
	    Device.ExecuteOnMainThread(() =>
	    {
		    BestWordsListViewLayout.SelectedListItems.Clear();
			BestWordsListViewLayout.SelectedListItems.Add(-1);
			
		    BestWordsListViewLayout.WordsScoreListView.ItemsSource = TrainingPageMemory.SavedBestWordsSliced;
	    });
	    	
	    LogFirebaseEvents.FinalizingRoundAndShowingResults();
        if (!TrainingPageObject.IsSpec())
        {
            _timerLayout.Finish();
        }

        // Progression may be updated after every round outside battle mode, and only after the
        // last round in battle mode.
        TrainingPageObject.CanUpdateGameCurrentProgression = !TrainingPageObject.IsBattleMode() || TrainingPageMemory.IsLastRound();
        
        // The word index is zero-based, so -1 (no word) gives 0 sub-words, and index 2 gives 3.
        int subWordsNumber = userWordIndex + 1;
		// The replay position for this round is the number of rounds already saved, read before
		// this round's time is appended below.
		TrainingPageMemory.ReplayContainer.ReplayRoundPosition = TrainingPageMemory.SavedTimes.Count;
		
		// Battle rounds with no stored user word skip the current-position update and the
		// best-words snapshot.
		if (!(TrainingPageObject.IsBattleMode() && userWordToStore.IsNull()))
		{	
			// Current position
	    	UpdateCurrentTopWordShow(TrainingPageMemory.TrainingContainer.SolutionsList);
	    	
	        TrainingPageMemory.SavedBestWords.Add(TrainingPageMemory.TrainingContainer.SolutionsList);
	        TrainingPageMemory.SavedAlreadySeenPositions.Add(TrainingPageMemory.TrainingContainer.AlreadySeenPositionsWithCurrentState);
		}
        
        // Best words count as revealed when an index was chosen but no user word is stored; that
        // case and the normal case pass different ranges of the solutions list.
        var bestWordsRevealed = userWordIndex >= 0 && userWordToStore.IsNull();
        if (subWordsNumber == 0)
        {
            TrainingPageMemory.SavedBestWordsSliced.Add(new List<string>());
        }
        else if (bestWordsRevealed)
        {
            // We keep the last line because beginning lines could be empty, which would misalign best words lines (5 instead of 6 rows)
            TrainingPageMemory.SavedBestWordsSliced.Add(TrainingPageMemory.TrainingContainer.SolutionsList.SubList((1, TrainingPageMemory.TrainingContainer.SolutionsList.Count)).GetWordsStringList());
        }
        else
        {
            // Same as above
            TrainingPageMemory.SavedBestWordsSliced.Add(TrainingPageMemory.TrainingContainer.SolutionsList.SubList((0, TrainingPageMemory.TrainingContainer.SolutionsList.Count-1)).GetWordsStringList());
        }

        // One time entry per round. Its count is what the replay position above is based on.
        TrainingPageMemory.SavedTimes.Add(spentTimeMs);

        var penaltiesNumberDetail = TrainingPageMemory.TrainingContainer.PenaltiesNumberDetail;
        var penaltiesTimeSecDetail = TrainingPageMemory.TrainingContainer.PenaltiesTimeSecDetail;

        // With a penalty, the detail dictionaries are copied, so the history entry keeps this
        // round's values even if the container's dictionaries are changed later.
        if (hasPenalty)
        {
	        penaltiesNumberDetail =
		        new Dictionary<string, int>(penaltiesNumberDetail!);
	        penaltiesTimeSecDetail =
		        new Dictionary<string, int>(penaltiesTimeSecDetail!);
        }
        // The top solution at index 0 is recorded as the round's best word, along with the round's
        // start timestamp and the current time as its end.
        AddNewMoveToHistory(TrainingPageMemory.TrainingContainer.BaseHandLetters!, TrainingPageMemory.NewHandLetters,
	        TrainingPageMemory.TrainingContainer.AllLettersRejected, TrainingPageMemory.TrainingContainer.SolutionsList[0],
	        userWordToStore, 
	        TrainingPageMemory.TrainingContainer.SolutionsList,
	        spentTimeMs, TrainingPageMemory.TrainingContainer.SearchingWordTimestamps.StartTimeStamp!.Value,
	        DateTime.Now, penaltiesNumberDetail!, penaltiesTimeSecDetail!);
		
		// The timestamps are reset only after the history entry has read the start timestamp.
		TrainingPageMemory.TrainingContainer.ResetSearchingWordTimestamps();
	    
		TrainingPageMemory.TrainingContainer.ResetRoundCurrentTopWordTimesStamps();
	    
		ResetClues();
		
        // Offline games keep their own hand-letter history; online games do not add to it here.
        if (!TrainingPageObject.IsOnlineMode())
        {
	        TrainingPageMemory.SavedHandLettersList.Add(TrainingPageMemory.NewHandLetters);
        }

		// The result rows (status, user word, scores, top bonus) are saved only when a
		// LastRoundResult exists, so these lists can be shorter than the time list.
		if (TrainingPageMemory.LastRoundResult != null)
		{
			if (TrainingPageObject.GameMode == DupliGameModes.DJ_TOPPING)
			{
				// Fix bug where "upgrade screen" is not white if the game is reloaded after a word was validated
				if (_toppingImpl.GetHasAtLeastOneNewWord())
				{
					ScoresLayout.MainScores.MainPlayerScore.ScoreLabel2.TextColor = WhiteColorManager.WhiteColor;
				}
			}
			
			// The word score and the total are joined with "&&", the same separator the live
			// result label uses.
			string wordScoreStr = PlayerInformation.FormatScore(TrainingPageMemory.LastRoundResult.LastWordScore);
			string totalScoreStr = PlayerInformation.FormatScore(TrainingPageMemory.TrainingContainer.CurrentScore);
			string wordAndTotalScoreStr = wordScoreStr + "&&" + totalScoreStr;

			DupliPair topBonus;

			// A top bonus of 0 chooses the "no bonus" text; otherwise the bonus value is inserted
			// into the "yes" text.
			if (TrainingPageMemory.LastRoundResult.TopBonus == 0)
			{
				topBonus = new ManagedWord("top_bonus_no".Localized(TrainingPageMemory.LexicalOrder), 20, true);
			}
			else
			{
				topBonus = new ManagedWord("top_bonus_yes".Localized(TrainingPageMemory.LexicalOrder, TrainingPageMemory.LastRoundResult.TopBonus), 20, true);
			}

			// The first status entry creates the list; later rounds append to it.
			var lastRoundStatus = GetLastRoundStatus(userWordToStore);
			if (TrainingPageMemory.SavedLastRoundStatus == null)
				TrainingPageMemory.SavedLastRoundStatus = new List<DupliPair?>
					{ new ManagedWord(GetTrainingPageString(lastRoundStatus), 28, true) };
			else
				TrainingPageMemory.SavedLastRoundStatus.Add(new ManagedWord(GetTrainingPageString(lastRoundStatus), 28, true));
			TrainingPageMemory.SavedUserWords.Add(userWordToStore);
			TrainingPageMemory.SavedLastRoundResults.Add(new ManagedWord(wordAndTotalScoreStr, 18, true));
			TrainingPageMemory.SavedTopBonus.Add(topBonus);
		}

        // A stack trace is kept only when the user has not won the round.
        if (!UserHasWon())
        {
	        TrainingPageMemory.Stacktrace = stackTrace;
        }
        
        // The current hand becomes the starting hand letters for the next round.
        TrainingPageMemory.NewHandLetters = HandLetters.HandLetterString;

        // Irregular and battle modes keep the penalty in SavedPenaltyTimeMs and then zero it, so
        // it does not carry into the next round.
        if (TrainingPageObject.IsIrregularMode() || TrainingPageObject.IsBattleMode())
        {
	        TrainingPageMemory.SavedPenaltyTimeMs = TrainingPageObject.PenaltyTimeMs;
        	TrainingPageObject.PenaltyTimeMs = 0;
        }

        GameSettings.Instance.FirstWordEnteredInRound = false;
        TrainingPageMemory.TrainingContainer.ResetGameEnding(userWordIndex);
        // The best-words list is hidden offline when an undo state is active, and in TOPPING for
        // non-spectators. Otherwise it is rebound to the saved slices, and spectators lose the
        // undo state.
        if (!TrainingPageObject.IsOnlineMode() && _hideWordsListUndoState != WordsListUndoState.UNABLE)
        {
            HideBestWordsListImpl();
        }
        else if (TrainingPageObject.GameMode == DupliGameModes.TOPPING && !TrainingPageObject.IsSpec())
        {
            HideBestWordsListImpl();
        }
        else
        {
	        Device.InvokeOnMainThreadAsync(() =>
	        {
		        BestWordsListViewLayout.WordsScoreListView.ItemsSource = TrainingPageMemory.SavedBestWordsSliced;
	        });
            if (TrainingPageObject.IsSpec())
            {
                _hideWordsListUndoState = WordsListUndoState.UNABLE;
            }
        }
        
        ResetBestWordsAndHistoryList();
		
        // Spectators skip these resets; for players, the penalty flag, the searching interval and
        // board interaction are reset for the next round.
        if (!TrainingPageObject.IsSpec())
        {
            TrainingPageMemory.TrainingContainer.HasPenalty = false;
            if (TrainingPageObject.IsIrregularMode() || TrainingPageObject.IsBattleMode())
            {
                TimerLayout.ResetPenaltyWithoutResettingTrainingContainerPenalty();
            }

            IntervalActionFeature.IsSearchingWordInterval = false;

            IsUpdatingBoardGridPositionColorsInteractable = true;
            CanUpdatePositionsColorsOnBoardMainGridTap = true;
        }

        // These run for everyone, including spectators, so hand-letter changes and the spectator
        // penalty start clean each round.
        TrainingPageMemory.ResetCanChangeHandLetters();
        SpecsCurrentPenaltyTimeMs = 0;
    }
    
    /// <summary>
    /// Expanding works only when the round has ended, that is, when the user word grid height is 0.
    /// Collapsing also clears the configuration handler that UpdateBestWordsList installed.
    /// </summary>
    private void ExpandBestWordsListView(bool expand)
    {
	    if (expand && BoardMainGrid.GetMainGridUserWordIndex(this).HeightRequest == 0)
	    {
		    UpdateBestWordsList(-1, true);
	    }
	    else if (!expand)
	    {
		    WindowUtils.OnConfigurationChangedHandler = null;
		    ReturnOnGame();
        }
    }

    /// <summary>
    /// Clears every piece of clue state for the new round and restores the button text and tap
    /// counter.
    /// </summary>
    private void ResetClues()
    {
        TrainingPageMemory.TrainingContainer.CluesNumberRevealed = 0;
        TrainingPageMemory.TrainingContainer.CluesSeen = null;
        TrainingPageMemory.TrainingContainer.LastWordForCluesChecked = NO_COLOR_RESULT;
        DisplayCluesButton.Text = CLUE_BUTTON;
        _displayCluesButtonTapCount = 0;

	    // In training mode the clue button is re-enabled only if the mode allows at least one
	    // clue.
	    if (TrainingPageObject.IsTrainingMode())
	    {
		    DisplayCluesButton.IsEnabled = GetMaxCluesNumber() > 0;
	    }
    }

    /// <summary>
    /// Passes the round record straight to ProcessRangeRecord, with the time spent first.
    /// </summary>
    private void AddNewMoveToHistory(HandLetters baseHandLetters, HandLetters oldHandLetters, bool allLettersRejected,
        NewWord? bestWord, NewWord? userWord, SolutionsList solutionsList, int spentTimeMs,
        DateTime roundStartTime, DateTime roundEndTime, Dictionary<string, int> penaltiesNumberDetail, Dictionary<string, int> penaltiesTimeSecDetail)
    {
        ProcessRangeRecord(spentTimeMs, bestWord, userWord, baseHandLetters, oldHandLetters, allLettersRejected, solutionsList, 
            roundStartTime, roundEndTime, penaltiesNumberDetail, penaltiesTimeSecDetail);
    }

    /// <summary>
    /// Uses opacity 0 rather than IsVisible, so the hidden controls keep their space and the clue
    /// buttons can fade in over them.
    /// </summary>
    private void HideHandControlButtonsKeepingSpace()
    {
	    HandLettersControlButtons.Opacity = 0.0f;
    }

    /// <summary>
    /// Makes the clue buttons visible before fading in; fading out leaves them visible but
    /// transparent.
    /// </summary>
    private void SwitchClueButtonsView(bool showClues)
    {
        HideHandControlButtonsKeepingSpace();
        
        if (showClues)
        {
            ClueButtonsLayout.IsVisible = true;
        }
        
        ClueButtonsLayout.FadeTo(showClues ? 1.0f : 0.0f, HAND_LETTERS_CONTROL_BUTTONS_ANIMATION_L);
    }

    /// <summary>
    /// Counts quick taps on the clue button. Each tap starts a 2-second timer that resets the
    /// count, so the tap series has to finish within 2 seconds of its first tap to reach
    /// DISPLAY_CLUES_BUTTON_TAPS.
    /// </summary>
    private void DisplayCluesButton_OnClicked(object? sender, EventArgs e)
    {
        _displayCluesButtonTapCount += 1;
        Device.StartTimer(TimeSpan.FromSeconds(2.0), () =>
        {
            _displayCluesButtonTapCount = 0;
            return false;
        });

        // Reaching exactly the required tap count opens the clue-list bubble once; further taps go
        // past the count and do not repeat it.
        if (_displayCluesButtonTapCount == DISPLAY_CLUES_BUTTON_TAPS)
        {
            ValidateClueBubble();
        }
        
        // Shows the clues if they are hidden or below half opacity, and hides them otherwise.
        SwitchClueButtonsView(!ClueButtonsLayout.IsVisible || ClueButtonsLayout.Opacity < 0.5f);
    }

    public void HideClues()
    {
        ClueButtonsLayout.FadeTo(0.0f, HAND_LETTERS_CONTROL_BUTTONS_ANIMATION_L);
    }

    /// <summary>
    /// Clears the in-progress bubble flag first, so the clue-list bubble is not blocked by one
    /// already marked as running.
    /// </summary>
    private void ValidateClueBubble()
    {
        IsBubbleInProgress = false;
        TryDisplayDisplayCluesListBubble(true);
    }

    /// <summary>
    /// If the word was edited, the next round is requested and new hand letters are loaded before
    /// the layout and score are reset.
    /// </summary>
    protected override void CancelCurrentWordInsertion()
    {
	    if (UserWordChanged)
	    {
		    StartNextRoundNotAlreadySent();
		    HandLetters.LoadNewRoundHandLetters(true);
	    }
	    
        ResetLastEnteredWordLayout(this);
		Device.InvokeOnMainThreadAsync(() =>
		{
			ResetScore();    
			BoardMainGrid.ResetColors(true, false, GetMainGridSolutions().GetBestScore());
		});
    }

    /// <summary>
    /// In CLASSIC_TOPPING, selecting a starting tile hides the clue buttons before the base
    /// selection runs.
    /// </summary>
    protected override void StartTileSelected(bool fromClick)
    {
        if (TrainingPageObject.GameMode == DupliGameModes.CLASSIC_TOPPING)
        {
            SwitchClueButtonsView(false);
        }
        base.StartTileSelected(fromClick);
    }

    /// <summary>
    /// Resets the last-entered-word layout only when the word changed since its last result.
    /// </summary>
    protected override void TryResetLastEnteredWordLayout()
    {
        if (UserWordChanged)
        {
	        Device.ExecuteOnMainThread(() =>
			{
				_lastEnteredWordInfoButton.IsVisible = false;
				ResetLastEnteredWordLayout(this);
			});
        }
    }

	/// <summary>
	/// Refreshes the score indicators for the current word. After a delay, it decides whether to
	/// reset the score and which controls to show for the word length.
	/// </summary>
	protected override void UpdateCurrentWordScoreUi(NewWord userWord, bool takingBackLetter, bool droppingLetter, bool preventLastEnteredWordReset)
	{
		var scoresAndTime = GetScoreTimeLayout();
		scoresAndTime.MainScores.MainPlayerScore.SecondaryScoreButtonIndicator.UpdateLayoutScoreButtonIndicators(TrainingPageMemory.TrainingContainer.SolutionsList);
        
		// True when the top solution's word equals the user's word; it prevents score and layout
		// resets for that word.
		var sameLetter = TrainingPageMemory.TrainingContainer.SolutionsList[0].Word == userWord.Word;

        // Each added-letter point shortens the delay by 200 ms, with 0 as the lowest value; for
        // example, if the fixed part totals 2000 ms, 4 points wait 1200 ms and 10 or more points
        // wait 0.
        Dispatcher.GetForCurrentThread()?.DispatchDelayed(
            TimeSpan.FromMilliseconds(Math.Max(0, (int) (2000 + 3 * ScoreLabelShowWhiteBlurFeature.LAST_CURRENT_WORD_ADDED_LETTERS_POINT_TOTAL - 200 * userWord.GetAddedLetterPointsTotal()))),
            () =>
		    {
			    // Because && binds tighter than ||, an empty word always resets the score. A
			    // one-letter word resets it only after a take-back or drop that did not come from
			    // a control button and does not match the top word.
			    if (UserCurrentWord.Count == 0 ||
			        (UserCurrentWord.Count == 1 && (takingBackLetter || droppingLetter)) &&
			        !TrainingPageMemory.TrainingContainer.ComesFromControlButton && !sameLetter)
			    {
				    ResetScore();
			    }

			    // With letters placed, the force-end label shows; with none, the separators and
			    // clue buttons show instead.
			    ForceEndRoundLabel.IsVisible = UserCurrentWord.Count > 0;
			    ControlsSeparatorView.IsVisible = UserCurrentWord.Count == 0;
			    Controls.UpdateControlsSeparatorViews(UserCurrentWord.Count == 0);
			    ClueButtonsLayout.IsVisible = UserCurrentWord.Count == 0;
		    });
        
        if (UserCurrentWord.Count == 0)
        {
            LastEnteredWordScoreView.BackgroundColor = InvalidRed.InitColor;
        }

        // The layout is reset only if a result exists, the word differs from the top, the stored
        // current word is null or non-empty, and the validity label is showing.
        if (TrainingPageMemory.LastRoundResult != null && !sameLetter && (TrainingPageMemory.LastRoundResult.CurrentUserWord == null
            || (TrainingPageMemory.LastRoundResult.CurrentUserWord != null && TrainingPageMemory.LastRoundResult.CurrentUserWord.ToString() != ""))
            && LastEnteredWordValidityInfoLabel.Opacity > 0)
        {
            ResetLastEnteredWordLayout(this);
        }
	}
    
    /// <summary>
    /// The statistics view is cleared before the base class draws the new percentages.
    /// </summary>
    protected override void SetScoreViewBestScorePercent(float bestScorePercent, float secondaryScorePercent, TrainingContainer trainingContainer, bool shouldSelectLetters)
    {
	    ResetStatisticsView();
	    base.SetScoreViewBestScorePercent(bestScorePercent, secondaryScorePercent, trainingContainer, shouldSelectLetters);
    }
    
    /// <summary>
    /// Returns the board to the main menu and cancels chat notifications. The score is zeroed
    /// unless the app itself is closing.
    /// </summary>
    protected override void DoBeforeFinish(bool closeApp = false)
    {
	    BoardMainGrid.ReturnToMainMenu();
	    ReturnOnGame();
	    TchatNotificationRemover.Instance.CancelNotification();
	    TchatNotificationRemover.Instance.CancelNotificationDot();
	    if (!closeApp)
	    {
		    ToppingScore = 0;
	    }
    }

    private void TryResetSpecsCurrentPenalty()
    {
	    // Acts once the spectator penalty exceeds the gap between PENALTY_START_TIME_MS and
	    // PENALTY_END_TIME_MS. Online players get the penalty layout reset; everyone else sees the
	    // spectator layout.
	    if (SpecsCurrentPenaltyTimeMs > SpecsLayout.PENALTY_START_TIME_MS - SpecsLayout.PENALTY_END_TIME_MS)
	    {
		    if (!TrainingPageObject.IsSpec() && TrainingPageObject.IsOnlineMode())
		    {	
			    ResetSpecsCurrentPenalty();
		    }
		    else
		    {
			    Device.ExecuteOnMainThread(() =>
			    {
				    SpecsLayout.IsVisible = true;
			    });
		    }
	    
		    SpecsCurrentPenaltyTimeMs = 0;
	    }
    }

    /// <summary>
    /// Quickly shows the spectator layout and advises it with the move-index and switch-button
    /// layouts, on the main thread.
    /// </summary>
    private void ResetSpecsCurrentPenalty()
    {
	    Device.ExecuteOnMainThread(() =>
	    {
		    SpecsLayout.ShowMeQuickly();
		    AdvisedSpecsLayouts(SpecsLayout, new List<View> { SpecMoveIndexLayout, SpecSwitchButtonsLayout });
        });
    }
    
    /// <summary>
    /// Marks the game ended and notifies listeners. It then either hides the list (no training
    /// container) or expands it, and clears the word area using an empty NewWord.
    /// </summary>
    protected override void UpdateEndGameUi()
    {
	    GameSettings.Instance.GameEnded = true;
	    GameSettings.Instance.NotifyEndOfGame();

	    if (TrainingPageMemory.TrainingContainer == null)
	    {
		    HideBestWordsListImpl();
	    }
	    else
	    {
		    _shouldDisplayBestWordsList = true;
		    ExpandBestWordsListView(true);
	    }
	    
	    ResetLastEnteredWordLayout(this);
	    
	    UpdateCurrentWordScoreUi(NewWord.NullNewWord(), false, false, false);
    }

    /// <summary>
    /// Shows the end of the game. It rebuilds the last word from the last saved user word and
    /// coordinates, refreshes the result layouts, and in EXPLAIN_TOPPING adds the matching end-game
    /// record.
    /// </summary>
    protected override void GameEndedJustNow(string stackTrace)
    {
        // Expects at least one saved user word and one set of score coordinates; the last entry of
        // each describes the final round.
        var currentWord = new NewWord(TrainingPageMemory.SavedUserWords[^1]!.ToString(), string.Join("", TrainingPageObject.SavedScoreCoordinates[^1]));
        LastRoundResult lastRoundResult = TrainingPageMemory.LastRoundResult!;

        UpdateLastRoundResult(this, lastRoundResult.ResultMessage, lastRoundResult.TopWord);
        Device.BeginInvokeOnMainThread(() => UpdateLastEnteredWordLayout(this, currentWord));

        Device.BeginInvokeOnMainThread(() =>
        {
	        // Which record is added depends on the real game mode (DJ_TOPPING or CLASSIC_TOPPING)
	        // while the estimated mode is EXPLAIN_TOPPING.
	        if (this is ToppingPage && TrainingPageObject.GameMode == DupliGameModes.DJ_TOPPING &&
	            EstimatedGameMode() == DupliGameModes.EXPLAIN_TOPPING)
	        {
		        ShowEndGameTalreLiaToppingDialog();
	        }
	        else if (this is ToppingPage && TrainingPageObject.GameMode == DupliGameModes.CLASSIC_TOPPING &&
	                 EstimatedGameMode() == DupliGameModes.EXPLAIN_TOPPING)
	        {
		        ShowEndGameClassicToppingDialog();
	        }
	        
	        HandleGameEndedJustNowWordsLayouts(this);
	        
	        TrainingOrRegularTopWordAndScreen.UpdateTrainingOrRegularTopWordFormat(GetMainGridSolutions());
	        
	        ManageGameEndedJustNowUi();
        });
        
        // Only training mode runs the extra end-of-round UI updates with the stack trace.
        if (TrainingPageObject.IsTrainingMode())
        {
            TrainingPageObject.TrainingEndRoundUiUpdates(stackTrace);
        }
    }

    /// <summary>
    /// Static so other pages can share it; it defers to the layout's own end-game word update.
    /// </summary>
    public static void HandleGameEndedJustNowWordsLayouts(IToppingAndClassicLayout toppingAndClassicLayout)
    {
		toppingAndClassicLayout.UpdateEndGameLastWordLayout();
    }

    /// <summary>
    /// The bonus per joker is a random value from 2 to 6 minus the period index, and the total is
    /// never below 0. For example, 3 jokers with a roll of 5 and index 2 give 9, and a roll of 2
    /// with index 4 gives 0.
    /// </summary>
    private void AddEndGameJokerBonus(int jokersNumberUsed)
    {
        // The period index comes from the level design when there is one; otherwise
        // DupliGameModes.QUICK_PLAY is used.
        var periodIndex = TrainingPageObject.CurrentProgression!.HasLevelDesign() ? TrainingPageObject.CurrentProgression!.GetGameLevelDesign().GetJokerPeriodIndex() : DupliGameModes.QUICK_PLAY;
        
        var endGameJokerBonus = JokerActionAddedFeature.EndGameBonusRandom.Next(2, 7) - periodIndex;
        TrainingPageMemory.ApproximateEndGameJokerBonus = Math.Max(jokersNumberUsed * endGameJokerBonus, 0);
		SpentJokersNumber += jokersNumberUsed;
    }

    /// <summary>
    /// After saving, the finish steps run only if the user is still playing.
    /// </summary>
    public override void SavingDone()
    {
        if (IsPlaying())
        {
            DoBeforeFinish();
        }
    }

	/// <summary>
	/// In DJ_TOPPING the end-game click opens the end-game UI only when no jokers were spent; every
	/// other mode opens it directly.
	/// </summary>
	public override void ClickOnGameEndedLabel()
	{
		ClearControlButtons();
        if (EstimatedGameMode() == DupliGameModes.EXPLAIN_TOPPING)
        {
            EndGameUiClick();
        }
        else if (EstimatedGameMode() == DupliGameModes.DJ_TOPPING)
        {
            if (SpentJokersNumber == 0)
            {
                EndGameUiClick();
            }
        }
        else
        {
            EndGameUiClick();
        }
	}

	/// <summary>
	/// Uses opacity rather than IsVisible, so the timer keeps its space when hidden.
	/// </summary>
	protected override void SetTimerViewVisible(bool isVisible)
    {
        TimerLayout.Opacity = isVisible ? 1.0f : 0.0f;
    }

    /// <summary>
    /// Adds the last round's status and score as a driven-game record. Index RoundNumber - 1 works
    /// because FinalizeRound saves one entry per finished round; for example, round 5 reads index
    /// 4.
    /// </summary>
    private void ShowEndGameTalreLiaToppingDialog()
    {
        var index = TrainingPageMemory.TrainingContainer.RoundNumber - 1;
        var htmlAlertString = ColorFormatter.ConvertToTrainingPageUnderline(TrainingPageMemory.SavedLastRoundResults[index]!);
        var htmlScorePositionString = ColorFormatter.ConvertToTrainingPageUnderline(TrainingPageMemory.SavedLastRoundStatus[index]!);

        var resultMessage = new List<ValueWithColor> { new(htmlScorePositionString + "\n"), new(htmlAlertString) };

        TrainingPageMemory.TrainingContainer.DrivenGame.AddNewRecord(1, resultMessage, DateTime.Now, false);
    }

    /// <summary>
    /// The best-score percentages are recomputed first, so the classic record gets the current
    /// grade values.
    /// </summary>
    private void ShowEndGameClassicToppingDialog()
    {
        TrainingPageMemory.TrainingContainer.UpdateBestScoreStatsPercent(null);
        var classicToppingRecord = ((ClassicToppingRecord)TrainingPageMemory.TrainingContainer.CurrentRecord)
            .SetTotalScoreGrade(TrainingPageMemory.TrainingContainer.PercentScore,
            TrainingPageMemory.TrainingContainer.ProgressPercent);
        TrainingPageMemory.TrainingContainer.DrivenGame!.AddNewRecord(classicToppingRecord);
    }

    /// <summary>
    /// Sets the selected best-words tab for a given word index, both when the list opens and when
    /// it closes. Index 6 also switches the list to the full style.
    /// </summary>
    protected override void UpdateBestWordsList(int userWordIndex, bool displayList)
    {
        if (userWordIndex == 6)
        {
            _showBestWordsStyleFull = true;
            SwitchBestWordLayoutStyle(this, true);
        }

        // Opening the list installs OnConfigurationChanged as the window handler and saves the
        // current undo state, then disables undo while the list is open.
        if (displayList)
        {
	        WindowUtils.OnConfigurationChangedHandler = OnConfigurationChanged;
	        
            _wordsListUndoState = _hideWordsListUndoState;
            _hideWordsListUndoState = WordsListUndoState.UNABLE;
            
            // Irregular and battle modes keep no tab selection, in both directions.
            if (TrainingPageObject.IsIrregularMode() || TrainingPageObject.IsBattleMode())
            {
                return;
            }
            
            var selectedTab = userWordIndex;
            // Index 0 with no top found (TopFoundTime -1) selects no tab.
            if (userWordIndex == 0 && TrainingPageMemory.TrainingContainer.TopFoundTime == -1)
            {
                selectedTab = -1;
            }
            
            GetBestWordsListViewLayout(this).SelectedListItems[0] = selectedTab;
        }
        else
        {
            // In irregular mode, closing the list during play saves the time tapped since the
            // round started.
            if (TrainingPageObject.IsIrregularMode() && TrainingPageObject.IsUserPlaying())
            {
                TimerLayout.SavedSpentTimeDuringRoundTapMs = TimerLayout.GetRoundStartToNowTapMs();
            }

            if (TrainingPageObject.IsIrregularMode() || TrainingPageObject.IsBattleMode())
            {
                TrainingPageMemory.TrainingContainer.CanChangeHandLetters = IsPracticeMode();
                return;
            }
            
            var selectedTab = userWordIndex;

            // When SelectedTabWithWord reports a tab that includes the word, the selection moves
            // one tab further.
            if (SelectedTabWithWord(userWordIndex, TrainingPageMemory.TrainingContainer.TopFoundTime))
            {
                ++selectedTab;
            }

            GetBestWordsListViewLayout(this).SelectedListItems[0] = selectedTab;
        }
    }

    /// <summary>
    /// When time runs out during play (the user word grid height is still positive), the round is
    /// forced to end.
    /// </summary>
    protected override void TimeEndReached()
    {
        if (IsUserPlaying() && GetMainGridUserWordIndex().HeightRequest > 0)
        {
            ForceEndRound();
        }
    }

    /// <summary>
    /// Only records the chosen letter in tap or auto pointer mode, as the joker wildcard or as the
    /// letter itself.
    /// </summary>
    protected override void AddLetter(int handLettersTileIndex, char letter, bool isJoker, bool actuallyAddLetter = true)
    {
        if (Controls.PointerMode is ControlsLayout.PointerMode.TAP or ControlsLayout.PointerMode.AUTO)
        {
            CurrentHandLetter = isJoker ? JOKER_WILD_CARD : letter.ToString();
        }
    }

    /// <summary>
    /// Keeps the drop target and the letter so later steps can use them; a joker is stored as the
    /// wildcard.
    /// </summary>
    public override void DropLetterOnBoard(char letterToDrop, bool joker, Square boardSquare)
    {
        CurrentBoardSquare = boardSquare;
        CurrentHandLetter = joker ? JOKER_WILD_CARD : letterToDrop.ToString();
    }

    /// <summary>
    /// For ToppingPage, the first round also resets the last-entered-word layout, and the word
    /// score UI is refreshed. Every layout then applies its own letter-word setup.
    /// </summary>
    private static void HandleAddLettersWordsLayouts(IToppingAndClassicLayout toppingAndClassicLayout, bool isFirstRound = false)
    {
        if (toppingAndClassicLayout is ToppingPage)
        {
            if (isFirstRound)
            {
                ResetLastEnteredWordLayout(toppingAndClassicLayout);
            }
            toppingAndClassicLayout.UpdateCurrentWordScoreUi(toppingAndClassicLayout.UserCurrentWord, false, false, false);
        }

	    toppingAndClassicLayout.DoHandleAddLettersWordsLayouts();
    }

    /// <summary>
    /// Hides the secondary score and shows the main score on the main thread, then clears the
    /// statistics view.
    /// </summary>
    protected override void UpdateMaxScoreUi()
    {
		Device.ExecuteOnMainThread(() =>
		{
			_scoresLayout.MainScores.MainPlayerScore.ScoreLayout2.IsVisible = false;
			_scoresLayout.MainScores.MainPlayerScore.MainScoreLayout.Opacity = 1.0f;
		});
        ResetStatisticsView();
    }

    /// <summary>
    /// Both hide-list buttons always show the same undo state.
    /// </summary>
    protected override void UpdateHideListButtonState()
    {
		Device.ExecuteOnMainThread(() =>
		{
			GetHideWordsListButtonLeft().SetState(_hideWordsListUndoState);
			GetHideWordsListButtonRight().SetState(_hideWordsListUndoState);
		});
    }
    
    /// <summary>
    /// Once the server confirms the tournament game, a waiting player starts a game quietly with
    /// pauses reset to 0, and a player waiting for a new game starts it.
    /// </summary>
    public override void TournamentGameStartServerAdvised()
    {
	    TrainingPageObject.UpdateTournamentGameResults();
	    
        Perfs.HasTournamentGameServerBeenAdvised = true;
	    
	    if (IsUserWaitingForAPlayer())
	    {
		    PausesDurationMs = 0;
		    BeginGame(TrainingPageObject.DrivenGame, null, true);
	    }
	    else if (IsUserWaitingForNewGame())
	    {
		    NewGameStarting();
	    }
    }

    /// <summary>
    /// The error is shown as a toast, but a waiting player still starts the game quietly.
    /// </summary>
    public override void TournamentGameStartServerNotAdvised(string errorMessage)
    {
	    Toast.Make(errorMessage).Show();

	    if (IsUserWaitingForAPlayer())
	    {
		    PausesDurationMs = 0;
		    BeginGame(TrainingPageObject.DrivenGame, null, true);
	    }
    }

    /// <summary>
    /// Ends the round early. It clears the top word path on the main thread and waits for that to
    /// finish, flags the forced end, and tells the server which round ended.
    /// </summary>
    private void ForceEndRound()
    {
        HandleValidWordBeingComputed();
        MainThread.InvokeOnMainThreadAsync(() => BoardMainGrid.BoardDrawable.TopWordPath = null).Wait();
        ForceEndRoundOtherPlayerEndedRound = true;
        TrainingPageMemory.TrainingContainer.ForceEndRoundOnNextSearchWordEnd = true;
        ConnectionFeature.RestClientConnectionFeature.ForceEndRoundServerAdvised(this, TrainingPageMemory.TrainingContainer.RoundNumber);
    }

    /// <summary>
    /// In keyboard modes, pressing Enter empties and hides the entry; the top word information is
    /// then rebuilt on the main thread.
    /// </summary>
    private void ClickOnMainButtonWhileSearchingWord(bool fromEnterKey, bool isCtrlKeyPressed)
    {
        if ((Controls.KeyboardState is ControlsLayout.KeyboardState.SEMI_KEYBOARD or ControlsLayout.KeyboardState.TOTAL_KEYBOARD) && fromEnterKey)
        {
            Entry.Text = "";
            Entry.IsVisible = false;
        }
	    
        Device.ExecuteOnMainThread(() =>
        {
	        BoardMainGrid.ResetTopWordPath();
	        BoardMainGrid.DoTopWordInformation();
        });
    }
    
    /// <summary>
    /// Builds the word list from the driven game's hand letters with no selected position (-1) and
    /// shows it as a proposals alert.
    /// </summary>
    protected override void ShowTooManyLettersInsertedMessage(GameSettings gameSettings)
    {
	    Device.BeginInvokeOnMainThread(() =>
	    {
		    var words = HandLetterString.HandLettersToWordsList(TrainingPageObject.DrivenGame.HandLettersList,
			    new WordPopupHandLettersFormatterPosition(-1),
			    gameSettings.IsEnglish,
			    gameSettings.IsEnglish,
			    gameSettings.FrenchHtmlAdaptedBold,
			    true);
		    
		    new DisplayPropositionsAlert(this, words.ToArray()).ShowForParcours().TryShow();
	    });
    }

    /// <summary>
    /// Selecting a best-word row draws that solution on the board. No selection (-1) clears the
    /// path and brings the pan letters back to their base opacity.
    /// </summary>
    protected override void ItemChangedSearchingWord(bool fromUser)
    {
	    IsWordIndexSelected = true;
	    var curItem = BestWordsListViewLayout.SelectedListItems[0];
        // The selected index is used directly as an index into AllSolutionsList.
        if (curItem >= 0)
        {
	        var word = TrainingPageMemory.AllSolutionsList[curItem];
            BoardMainGrid.ResetTopWordPath();
            BoardMainGrid.RefreshDisplayedWordBestWords(word, false);
            BoardMainGrid.DoTopWordInformation();
			if (fromUser && !TrainingPageMemory.CluesSet) 
			{
                PanWordLetter.WordLettersFadeTo(_panWordLettersBaseOpacity, 0.0f);
            }
        }
        else
        {
            BoardMainGrid.ResetTopWordPath();
            if (fromUser)
            {
                PanWordLetter.WordLettersFadeTo(0.0f, _panWordLettersBaseOpacity);
            }
            else
            {
                PanWordLetter.WordLetters.Opacity = _panWordLettersBaseOpacity;
            }
        }
    }
    
    /// <summary>
    /// Reveals a clue only when clues are incomplete and one of this type is left. It counts it,
    /// records the tap time, and logs when this reveal completes the word.
    /// </summary>
    public void TryRevealClue(ClueType clueType)
    {
        if (AreThereIncompleteClues && IsClueLeftToReveal(clueType))
        {
	        // The formatted percent is read before the reveal, so the completion event fires only
	        // on the reveal that first reaches the maximum.
	        bool cluesWereIncomplete = LastWordInfo.FormatPercent(TrainingOrRegularTopWordAndScreen.MainWordPercent) != WordPartsFormatter.MAX_CLUE_VALUE_STRING;
	        
            TrainingPageMemory.TrainingContainer.CluesNumberRevealed += 1;
            
            TrainingPageMemory.TrainingContainer.TrainingTimesContainer.CluesRevealedRoundTapMs.Add(TimerLayout.GetTapMsFromRoundStart());
            
            RevealClue(clueType);
            
            if (DevModeManager.AutoPlay != AutoPlayState.OFF)
            {
	            DevModeAutoPlaySupport();
            }
            
            if (clueType == ClueType.LAST_LETTERS)
            {
	            LogFirebaseEvents.ClueLastLettersRevealedTriggered();
            }
            
            if (cluesWereIncomplete && LastWordInfo.FormatPercent(TrainingOrRegularTopWordAndScreen.MainWordPercent) == WordPartsFormatter.MAX_CLUE_VALUE_STRING)
            {
	            LogFirebaseEvents.ClueWordCompletedTriggered();
            }
        }
    }

    /// <summary>
    /// Runs only once a random clue source exists; in replay it takes the colorful-top flag for the
    /// round before the current replay position.
    /// </summary>
    private void RevealClue(ClueType clueType)
    {
        if (_nextClueRandom != null)
        {
            if (TrainingPageMemory.SavedIsColorfulTops != null)
            {
	            _nextClueRandom.IsColorfulTop = TrainingPageMemory.SavedIsColorfulTops![TrainingPageMemory.ReplayContainer.ReplayRoundPosition - 1];
            }
            
            GetWordClue(clueType);
        }
        IncrementSpecsCurrentPenaltyIfNeeded();
    }

    /// <summary>
    /// The hand letters' background is made fully opaque before the base class starts the game.
    /// </summary>
    protected override void StartNewGame(bool closeMenu, DrivenGame drivenGame, BoardPage.StartNewGameActionType startNewGameActionType = BoardPage.StartNewGameActionType.SHOW_START_DIALOG)
    {
        HandLetters.BackgroundHandLetters.Opacity = 1.0f;
        base.StartNewGame(closeMenu, drivenGame, startNewGameActionType);
    }
    
    /// <summary>
    /// Clears the best-words selection (-1) before the layout's own new-game steps.
    /// </summary>
    public static void HandleStartNewGameWordsLayouts(IToppingAndClassicLayout toppingAndClassicLayout)
    {
		toppingAndClassicLayout.GetBestWordsListViewLayout().SelectedListItems[0] = -1;
		toppingAndClassicLayout.DoHandleStartNewGameWordsLayouts();
    }

    /// <summary>
    /// Only DJ_TOPPING changes the validate button: its help text follows the undo state, and the
    /// link is active unless that state is UNABLE.
    /// </summary>
    protected override void UpdateValidateButtonState()
    {
	    Device.ExecuteOnMainThread(() =>
	    {
		    if (TrainingPageObject.GameMode == DupliGameModes.DJ_TOPPING)
		    {
			    ValidateHandWordButton.HelpText = _hideWordsListUndoState.GetHelpText("update_button_help_text".Localized());
			    ValidateHandWordButton.IsHyperlinkEnabled = _hideWordsListUndoState != WordsListUndoState.UNABLE;
		    }
	    });
    }

	public override void RemoveStoredGame()
	{
		AppState.RemoveStoredTopping();
	}

	/// <summary>
	/// The score is set before loading, so the label and the best score hold the restored value
	/// when the load begins.
	/// </summary>
	public void LoadGame(float toppingScore)
	{
		ToppingScore = toppingScore;
		LoadGame();
	}

	/// <summary>
	/// The continue item's score label is made white, if needed, after the base class has begun the
	/// game.
	/// </summary>
	public override void BeginGame(DrivenGame drivenGame, IGameContainer? gameContainer = null, bool quietly = false)
	{
		base.BeginGame(drivenGame, gameContainer, quietly);
		ShowContinueItemScoreLabelInWhiteIfNeeded();
	}
	
    /// <summary>
    /// The clue list button is disabled before the base pause, so it cannot be used while the game
    /// is paused.
    /// </summary>
    protected override void PauseGame(bool onlyTime)
    {
        DisableDisplayCluesListButtonOnPause();
        
        base.PauseGame(onlyTime);
    }

    /// <summary>
    /// Acts only when both pan lists have sources. Disabling also clears the clue type tag and
    /// restores the button text.
    /// </summary>
    private void EnableDisplayCluesListButton(bool enable)
    {
        if (BestWordsListViewLayoutPanList.ItemsSource != null && BestWordsListViewLayoutPanItems.ItemsSource != null)
        {
            DisplayCluesButton.IsEnabled = enable;
            if (!enable)
            {
                DisplayCluesButton.Tag = ClueType.NONE;
                DisplayCluesButton.Text = CLUE_BUTTON;                
            }
        }
    }

    /// <summary>
    /// The clue button is adjusted for irregular-mode pause before the base class resumes.
    /// </summary>
    protected override void ResumeGame(bool onlyTime)
    {
        AdaptDisplayCluesListButtonOnIrregularModePause();
        
        base.ResumeGame(onlyTime);
    }
    
    /// <summary>
    /// Stores the clue button's text, enabled and visible state, its tap count and both move lists
    /// with the shared score.
    /// </summary>
    protected override void ExecuteSaveGameTask(ISet<WhatToStoreFlag> whatToStore, bool executeSynchronously, int userWordIndex)
    {
        var saveDupliGameTask = new SaveDupliGameTask(TrainingPageMemory.TrainingContainer.ClueButtonText,
            DisplayCluesButton.IsEnabled, DisplayCluesButton.IsVisible, _displayCluesButtonTapCount,
            TrainingPageMemory.TrainingContainer.MovesList, TrainingPageMemory.TrainingContainer.HistoryMovesList);
        
        SaveGame(PlayerInformation.Instance.Score, saveDupliGameTask, whatToStore, executeSynchronously, userWordIndex);
    }
    
    private void ToppingWordResultInfoButton_OnClicked(object? sender, EventArgs e)
    {
        ShowToppingMoveResultDialog();
    }

	private void LastEnteredWordInfoButton_OnClicked(object? sender, EventArgs e)
    {
        ShowToppingMoveResultDialog();
	}

	private void ToppingScoreResultInfoButton_OnClicked(object? sender, EventArgs e)
    {
        ShowToppingScoreExplanationDialog();
	}

	/// <summary>
	/// Builds the move-result dialog step by step. It shows the user's word when one is entered and
	/// a not-entered notice otherwise, then adds the top word and the moves information.
	/// </summary>
	private void ShowToppingMoveResultDialog()
	{
		ToppingMoveResultAlertInternalExtern toppingMoveResultAlertInternalExtern =
			new(this, TrainingPageMemory.LastMoveResult);
		// Expects LastRoundResult and its user word to be set whenever the current word is
		// non-empty.
		if (PlayerInformation.Instance.CurrentWord.Count != 0)
		{
			toppingMoveResultAlertInternalExtern.ShowWord(TrainingPageMemory.LastRoundResult!.UserWord!.ToString(),
				TrainingPageMemory.LastRoundResult.Solutions);
		}
		else
		{
			toppingMoveResultAlertInternalExtern.ShowNotEnteredInformation();
		}
		toppingMoveResultAlertInternalExtern.ShowToppingResult(TrainingPageMemory.LastRoundResult!.TopWord!.ToString());
        toppingMoveResultAlertInternalExtern.ShowScoresMovesInformation();
		toppingMoveResultAlertInternalExtern.UpdateUi(true);
		toppingMoveResultAlertInternalExtern.TryShow();
	}

    #nullable disable
    /// <summary>
    /// Called by the shared tap recognizer without a real sender; it opens the score explanation.
    /// </summary>
    private void ScoreTimeView_OnClick(object? sender, EventArgs e)
    {
	    ShowToppingScoreExplanationDialog();
    }
    
    /// <summary>
    /// IsClickRunning blocks repeat clicks until the INFO_BUTTON_CLICK_DELAY_MS timer runs
    /// DisElegantResume. Any explanation popup already open is hidden before a new one is created.
    /// </summary>
    private void ShowToppingScoreExplanationDialog()
    {
	    if (!ScoreInfoView.IsClickRunning)
	    {
	        ScoreInfoView.IsClickRunning = true;
	        Device.GetTimer(INFO_BUTTON_CLICK_DELAY_MS, DisElegantResume).Start(INFO_BUTTON_CLICK_DELAY_MS);
		    
		    if (ClassicModesScoreExplanationAlert.ClassicModesExplanationPopup != null)
	        {
		        ClassicModesScoreExplanationAlert.ClassicModesExplanationPopup.TryHide();
	        }

		    // The last argument is false only in online battles.
		    OtherInfoAlert.ActualOtherInfoAlert = new ClassicModesScoreExplanationAlert(this, ScoreInfoView, !IsOnlineModeBattle());
		    OtherInfoAlert.ActualOtherInfoAlert.TryShow();
	    }
    }
}
#nullable restore
