/*
 * Handles the classic mode page's reaction to players leaving and reconnecting, rebuilds an
 * in-progress game from the client's stored round results, and supplies the classic-specific time,
 * alarm, layout and menu values that the base board page reads. Loading runs
 * LoadInProgressClassicGame, then LoadClassicRoundsQuietly, which replays each ended round onto
 * the hand and board. It then either closes out an ended game or resumes the current round with
 * its remaining chrono time, restoring any pause or vote dialog. Most members read shared game
 * state through the static ClassicClient cast of CurrentClient. Settings come from preferences
 * offline and from the client's received settings online.
 */
using System;
using System.Collections.Generic;
using Classic.connection;
using Classic.connection.serverbackup;
using Classic.dialogs;
using Classic.game;
using Classic.uiutils;
using Classic.utils;
using TalreLia.board;
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.utils.bubble;
using Plugin.Maui.Audio;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Classic.pages
{
	public partial class ClassicPage : BoardPage, IToppingAndClassicLayout
	{
		/// <summary>
		/// Only a participating player leaving a live game (not adjourned, not delayed) triggers
		/// dialog cleanup. In progress, pending new-game, adjourn and cancel confirmations close
		/// and the reconnection wait dialog opens. After the end, only new-game prompts close. The
		/// base call runs last, after the page-level cleanup.
		/// </summary>
		public override void PlayerLeftRoomUiUpdate(OnlinePlayer player, bool amINewRoomMaster)
		{
			if (CurrentClient.IsPlayerPlaying(player.Id) && !ClassicClient.IsGameAdjourned && !ClassicClient.IsDelayedGame)
			{
				if (ClassicClient.IsGameInProgressAndNotEnded)
				{
					FindDialogById(ASK_NEW_GAME_CONFIRMATION_DIALOG_ID)?.Dismiss();
					FindDialogById(ASK_ADJOURN_GAME_CONFIRMATION_DIALOG_ID)?.Dismiss();
					FindDialogById(ASK_CANCEL_GAME_CONFIRMATION_DIALOG_ID)?.Dismiss();

					// An already paused game only loses its pending ask dialogs and is not paused
					// again; otherwise it is paused and the menu is closed.
					if (IsGameInPause)
					{
						// Spectators and players use different ids for the same ask dialogs, so
						// the id is chosen by role before dismissing.
						var askCancelGameSpecDialogId = ClassicClient.IsSpectating ? ASK_CANCEL_GAME_SPEC_DIALOG_ID : "ask_cancel_game_dialog";
						var askAdjournGameSpecDialogId = ClassicClient.IsSpectating ? ASK_ADJOURN_GAME_SPEC_DIALOG_ID : "ask_adjourn_game_dialog";
						FindDialogById(askCancelGameSpecDialogId)?.Dismiss();
						FindDialogById(askAdjournGameSpecDialogId)?.Dismiss();
						FindDialogById("ask_cancel_game_progress_dialog")?.Dismiss();
						FindDialogById("ask_adjourn_game_progress_dialog")?.Dismiss();
					}
					else
					{
						PauseGame(false);
						CloseMenuLayout();
					}

					ShowDialog(WaitingOtherPlayerReconnectionProgressDialog.NewInstance(player.TruncatedName, ClassicClient.IsSpectating));
				}

				else if (ClassicClient.IsGameEnded)
				{
					FindDialogById("ask_new_game_dialog")?.Dismiss();
					FindDialogById("ask_new_game_progress_dialog")?.Dismiss();
				}
			}

			// Only a leaving spectator changes the mobile spectators button and popup.
			if (PlatformTool.IsMobile && ClassicClient.IsPlayerSpectating(player.Id))
			{
				UpdateMobileSpecsButtonAndPopup();
			}

			// This and the dismissal below run for every leaving player, whatever the game state.
			SomePlayerCantStartGameAnymore();

			ChooseStartPlayerDialog?.Dismiss(">PlayerLeftRoomUiUpdate");

			base.PlayerLeftRoomUiUpdate(player, amINewRoomMaster);
		}

		/// <summary>
		/// Overlay messages are allowed for delayed games, when no game is in progress, or while
		/// spectating or waiting for a new game; they are suppressed only for a player in a live
		/// game.
		/// </summary>
		protected override bool CanDisplayOverlayMessage => ((ClassicClient) CurrentClient).IsDelayedGame
		                    || !CurrentClient.IsGameInProgress
		                    || ClassicClient.IsSpectatingOrWaitingForNewGame;

		protected override string GameStartDialogId => "classic_live_and_delayed_game_start_dialog";

		protected override void AllPlayersAreConnectedAgain()
		{
			// The adjourned flag is cleared before the base call, so any check it makes sees a
			// resumed game. Every wait or adjourn dialog opened during the disconnection is
			// closed.
			ClassicClient.IsGameAdjourned = false;
			FindDialogById("wait_other_player_reconnection_progress_dialog")?.Dismiss();
			FindDialogById(ADJOURN_OR_END_GAME_DIALOG_ID)?.Dismiss();
			FindDialogById(ADJOURN_OR_END_GAME_SPEC_DIALOG_ID)?.Dismiss();
			FindDialogById(ADJOURNED_GAME_WILL_CONTINUE_INFO_DIALOG_ID)?.Dismiss();
			base.AllPlayersAreConnectedAgain();
		}

		public override void GameSettingsRetrieved()
		{
			// Base settings are applied first, so the hand layout reset and redraw use the new
			// values.
			base.GameSettingsRetrieved();
			ResetHandLettersLayout();
			UpdateHandUi();
		}

		/// <summary>
		/// If the start dialog is open, it refreshes itself. Otherwise a toast reports the choice:
		/// a null id means a random starting player, the local id gives the "Vous allez" wording,
		/// and any other id uses that player's truncated name.
		/// </summary>
		public void StartingPlayerRetrieved()
		{
			if (FindDialogById(GameStartDialogId) is ClassicGameStartDialog gameStartDialog)
			{
				gameStartDialog.UpdateStartingPlayer();
			}
			else
			{
				var startingPlayerId = ClassicClient.StartingPlayerId;
				string toastText;
				if (startingPlayerId == null)
				{
					toastText = "Le premier joueur sera choisi aléatoirement";
				}
				else
				{
					var isMe = ClassicClient.PlayerId.Equals(startingPlayerId);
					toastText = (isMe ? "Vous allez" : GetOnlinePlayerFromId(startingPlayerId).TruncatedName + " va") + " jouer en premier";
				}
				ShowToast(toastText);
			}
		}

		public void StartingPlayerCantBeUpdated()
		{
			ShowDialog(BaseOkDialog.NewInstance("Le choix du premier joueur ne peut pas être mis à jour car une partie est en cours.",
			                                    "starting_player_cant_be_updated_dialog", true));
		}

		protected override void TryLoadInProgressOnlineModeGame() => TryLoadInProgressClassicGame();

		protected override void ShowOnlineModeStartDialog() => ShowGameStartDialog(null);

		private void TryLoadInProgressClassicGame() => LoadInProgressClassicGame();

		/// <summary>
		/// Starts the game through the start-dialog path with the client's container and chrono
		/// options, then replays stored rounds. A replay failure is logged. For a local bot match,
		/// the backup is then deleted and the page closes after 500 ms; other modes keep the page
		/// open.
		/// </summary>
		private void LoadInProgressClassicGame()
		{
			BeginGameFromStartDialog(null, ClassicClient.CurrentContainer, CurrentClient.ChronoOptions, true);
			try
			{
				LoadClassicRoundsQuietly();
			}
			catch (Exception e)
			{
				Logger.Log("LoadInProgressClassicGame ERROR: " + e);
				if (ClassicClient.IsLocal && ClassicClient.IsAgainstBot)
				{
					LocalServerBackup.DeleteMatchBackup(ClassicClient.BotOpponent);
					DelayTool.DelayUiThreadAction(500, ClosePage);
				}
			}
		}

		private void LoadClassicRoundsQuietly()
		{
			Logger.TryLogLockInfo("CurrentClient.GameRoomPlayers", true);
			// The player list lock is taken first, then the game state lock, so players and round
			// results stay fixed during the whole replay and UI refresh.
			lock (CurrentClient.GameRoomPlayers)
			{
				Logger.TryLogLockInfo("CurrentClient.GameRoomPlayers", false);
				Logger.TryLogLockInfo("ClassicClient.GameStateChangeLock", true);
				lock (ClassicClient.GameStateChangeLock)
				{
					Logger.TryLogLockInfo("ClassicClient.GameStateChangeLock", false);
					// When the server waits for us to be ready, the current round counts as ended
					// too. For example, with round 4 current, rounds 1 to 3 are replayed, or 1 to
					// 4 while waiting.
					var endedRoundNum = CurrentClient.CurrentPlayedRoundNum - (ClassicClient.IsServerWaitingForUsToBeReady ? 0 : 1);
					for (var roundIndex = 1; roundIndex <= endedRoundNum; roundIndex++)
					{
						HandleClassicEndedRoundQuietly(roundIndex);
					}

					// An ended game only needs the final hand, the end check and end-of-game
					// handling. Otherwise the current round is resumed with its timer.
					if (ClassicClient.IsGameEnded)
					{
						FillHand(quietly: true);
						CheckEndGame(">StartNewClassicRoundQuietly", true, false);
						GameEndedReceived(false);
					}
					else
					{
						HandleClassicCurrentRoundQuietly();
					}

					// The UI is refreshed once after the replay, still under both locks.
					UpdateBoardUi();
					UpdateHandUi();
					UpdateMaxScoreUi();
					UpdateMoreMenuItemsLayout();
					UpdateAboveHandReliquate();
					ResetPlayersLayout(true);
				}
			}
		}

		/// <summary>
		/// Asserts that a result exists for the round, then refills the hand from it and snapshots
		/// the hand as BaseHandLetters. The word is placed only if validated and not rightly
		/// contested, so a rightly contested word leaves the board unchanged.
		/// </summary>
		private void HandleClassicEndedRoundQuietly(int roundNum)
		{
			AssertTool.AssertIsTrue(ClassicClient.RoundsResults.ContainsKey(roundNum));
			var roundResult = ClassicClient.RoundsResults[roundNum];
			
			FillHandQuietly(roundResult);
			BaseHandLetters = new HandLetters(HandLetters);
			if (roundResult.HasWordBeenValidated && !roundResult.HasBeenRightlyContested)
				Board.AddClassicWord(roundResult.BuildNewWord, roundResult.HandLetters, StoredOdsNum, null, VocLevel.ADULT);
		}

		private void HandleClassicCurrentRoundQuietly()
		{
			// Resumption happens only when the round start time is known or the chrono is off;
			// otherwise nothing is restored.
			if (CurrentClient.StartRoundTimeMs != null || !ClassicClient.UseChrono)
			{
				// Remaining time is the player's left time minus the time elapsed since round
				// start, or 0 without chrono. For example, 60000 left with 15000 elapsed gives
				// 45000.
				var leftTimeMs = !ClassicClient.UseChrono ? 0 : 
				                 ClassicClient.LeftTimeMsForCurrentPlayer 
				                 - (int)(TimeUtils.CurrentTickTimeMillis() - CurrentClient.StartRoundTimeMs.Value);
				// In round 1, the GameStartAfterSec countdown is added on top, so the value covers
				// both the countdown and the play time.
				if (CurrentClient.CurrentPlayedRoundNum == 1)
				{
					leftTimeMs += GameStartAfterSec * 1000;
				}
				// The cap is the configured player time converted to milliseconds, or unbounded
				// without chrono.
				var maxLeftTimeMs = !ClassicClient.UseChrono ? int.MaxValue : StoredClassicTimeSettings.PlayerTime * 1000;

				// In round 1, a value above the cap means the countdown is still running. For
				// example, a cap of 120000 with 125000 left resumes a 5000 ms countdown; otherwise
				// the round starts with the full value. An active additional minute skips this
				// check.
				if (CurrentClient.CurrentPlayedRoundNum == 1 && !ClassicClient.AdditionalMinuteCurrentlyTriggered && leftTimeMs > maxLeftTimeMs)
				{
					StartOnlineGameCountDown(leftTimeMs - maxLeftTimeMs);
				}
				else
				{
					StartNextRoundReceived(leftTimeMs, ClassicClient.IsServerWaitingForUsToBeReady, false);
				}

				// Delayed games skip all pause and dialog restoration.
				if (!ClassicClient.IsDelayedGame)
				{
					if (ClassicClient.IsGameAdjourned)
					{
						PauseGame(false);
						
						// Against a local bot, an adjourned game shows a wait dialog and stops
						// here instead of offering a return to the menu.
						if (ClassicClient.IsLocal && ClassicClient.IsAgainstBot)
						{
							var waitForLocalBotDialog = WaitForLocalBotProgressDialog.NewInstance(ADJOURNED_GAME_WILL_CONTINUE_INFO_DIALOG_ID);
							ShowDialog(waitForLocalBotDialog);
							return;
						}
						
						var okDialog = BaseOkDialog.NewInstance("La partie est ajournée, elle reprendra dès que tous les joueurs y seront connectés.",
						                                      ADJOURNED_GAME_WILL_CONTINUE_INFO_DIALOG_ID, false);
						okDialog.SetOkRunnable(ClosePage, "Retourner au menu");
						ShowDialog(okDialog);
					}
					else if (ClassicClient.AreThereDisconnectedPlayers)
					{
						PauseGame(false);
						// Only the first disconnected player is named in the wait dialog.
						var disconnectedPlayer = GetOnlinePlayerFromId(ClassicClient.DisconnectedPlayersId[0]).TruncatedName;
						ShowDialog(WaitingOtherPlayerReconnectionProgressDialog.NewInstance(disconnectedPlayer, ClassicClient.IsSpectating));
						ClassicClient.TryStartSpecWaitReconnectionTimeCountdown();
					}
					else if (ClassicClient.IsSpectating)
					{
						// Spectators restore a pending cancel or adjourn vote by pausing and
						// reopening its dialog; an unlisted state throws.
						switch (ClassicClient.AskingGameFutureState)
						{
							case AskingOnlineGameFutureState.NONE:
								// rien à faire
								break;
							case AskingOnlineGameFutureState.ASKING_CANCEL:
								PauseGame(false);
								ShowAskCancelGameDialog();
								break;
							case AskingOnlineGameFutureState.ASKING_ADJOURN:
								PauseGame(false);
								ShowAdjournGameDialog();
								break;
							default:
								throw new ArgumentOutOfRangeException();
						}
					}
					else
					{
						if (ClassicClient.AskingGameFutureState == AskingOnlineGameFutureState.ASKING_CANCEL)
						{
							// pour le cas où le player a mis en pause juste avant de recevoir la réponse pour l'annulation de la partie
							if (ClassicClient.DidIAskForDgCancel)
								ShowDialog(AskCancelGameProgressDialog.NewInstance(ClassicClient.IsDelayedGame));
							else
								ShowAskCancelGameDialog(); // pour le cas où le MaxRound a été réduit alors que le player était en pause, et recoit la réponse "pause acceptée" (donc faut afficher le dialog pour demander de confirmer la fin de partie)
						}
					}
				}
			}
		}

		protected override bool IsScoreConsequentEnough() => true;

		protected override string GameEndedLabelText => PlatformTool.IsMobile ? "PARTIE TERMINÉE" : "Partie terminée";

		protected override double ReliquateLabelFontSize => PlatformTool.IsMacOs ? 14 : 16;

		/// <summary>
		/// The reliquate wrapper starts visible only if the reliquate is always displayed; each
		/// click toggles the expanded state and redraws it.
		/// </summary>
		protected override View CreateOverallHandReliquateLayout(BoxView topSeparator, Grid aboveOrBelowHandLayout, GridButton handReliquateLayout)
		{
			var overallHandReliquateLayout = new ClassicHandReliquateLayout(aboveOrBelowHandLayout, handReliquateLayout)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsVisible = IsReliquateAlwaysDisplayed
			};
			overallHandReliquateLayout.Clicked += HandReliquateLayout_OnClicked;
			return overallHandReliquateLayout;
		}

		private void HandReliquateLayout_OnClicked(object sender, EventArgs e)
		{
			IsHandReliquateExpanded = !IsHandReliquateExpanded;
			UpdateAboveHandReliquate();
		}

		protected override LineBreakMode ReliquateLineBreakMode => LineBreakMode.TailTruncation;

		protected override void InitHandContainerLayout(bool isFirstInit)
		{
			// On tablets, the first init moves the mobile hand layout, with its margin set to
			// zero, into row 1 of the tablet center grid before the base init runs.
			if (isFirstInit && PlatformTool.IsTablet)
			{
				MobileHandLettersLayoutVar.Margin = 0;
				TabletCenterLayoutVar.Add(MobileHandLettersLayoutVar, 0, 1);
			}

			base.InitHandContainerLayout(isFirstInit);
		}

		protected override void InitOverallHandLayoutPosition() => UpdateOverallHandLayoutPosition(AreLettersAboveBoard);

		/// <summary>
		/// The combined hand and reliquate layout is built once. Later calls detach it from its
		/// StackLayout parent so it can be reinserted. On desktop, it goes at index 2 of
		/// MainLeftLayout when above the board, otherwise at the end. On mobile, it goes into the
		/// mobile hand layout.
		/// </summary>
		public override void UpdateOverallHandLayoutPosition(bool lettersAboveBoard)
		{
			if (ClassicHandLettersAndReliquateLayout == null)
				ClassicHandLettersAndReliquateLayout = new ClassicHandLettersAndReliquateLayout(TopLeftAndHandAndTopRightContainerLayout,
				                                                                                OverallHandReliquateLayout,
				                                                                                AreLettersAboveBoard);
			else
				(ClassicHandLettersAndReliquateLayout.Parent as StackLayout)?.Children.Remove(ClassicHandLettersAndReliquateLayout);

			// The time bar is placed at cell 0,0 of MainLeftLayout before the hand layout is
			// inserted.
			AttachTopTimeBarView(MainLeftLayout);

			if (PlatformTool.IsDesktop)
			{
				if (lettersAboveBoard)
					MainLeftLayout.Children.Insert(2, ClassicHandLettersAndReliquateLayout);
				else
					MainLeftLayout.Children.Add(ClassicHandLettersAndReliquateLayout);
			}
			else
			{
				MobileHandLettersLayoutVar.Children.Add(ClassicHandLettersAndReliquateLayout);
			}
		}

		private void AttachTopTimeBarView(Grid layout)
		{
			// The time bar moves only when it sits in another grid; it is removed from the old
			// parent first, since a view can have only one parent.
			if (TopTimeBarView.Parent != layout)
			{
				((Grid)TopTimeBarView.Parent)?.Remove(TopTimeBarView);
				layout.Add(TopTimeBarView, 0, 0);
			}
		}

		public bool IsTopTimeBarViewEnabled => false;

		/// <summary>
		/// Every ClassicClient access in this page relies on CurrentClient being a ClassicClient.
		/// </summary>
		private static ClassicClient ClassicClient => (ClassicClient) CurrentClient;

		#region chrono options

		/// <summary>
		/// Player time is in seconds, since it is multiplied by 1000 for milliseconds. It comes
		/// from preferences offline and from the client's time settings online.
		/// </summary>
		private static int StoredPlayerTime => !IsInOnlineMode ? PreferencesHelper.GetIntFromPrefs(PlayerTimeKey, ClassicConstants.DefaultTimeSettingsPlayerTime) : ClassicClient.TimeSettings.PlayerTime;

		/// <summary>
		/// Null when there is no client or the chrono is off, which makes StoredClassicTimeSettings
		/// null as well.
		/// </summary>
		public override TimeSettings StoredTimeSettings => ClassicClient != null && ClassicClient.UseChrono ? new ClassicTimeSettings(StoredPlayerTime, StoredIsChronoEnabled) : null;

		private ClassicTimeSettings StoredClassicTimeSettings => (ClassicTimeSettings) StoredTimeSettings;

		private static string PlayerTimeKey => "classic_round_time_key";

		protected override string IsChronoEnabledKey => "classic_is_chrono_enabled_key";

		// CustomTime settings

		protected override string CustomTimeSettingsTimeKey => "classic_custom_time_player_time_key";

		protected override string CustomTimeSettingsIsChronoEnabledKey => "classic_custom_time_is_chrono_enabled_key";

		/// <summary>
		/// Custom time values always come from preferences, whatever the mode.
		/// </summary>
		private int StoredCustomPlayerTime => PreferencesHelper.GetIntFromPrefs(CustomTimeSettingsTimeKey, ClassicConstants.DefaultCustomTimeSettingsPlayerTime);

		private bool StoredCustomIsChronoEnabled => PreferencesHelper.GetBooleanFromPrefs(CustomTimeSettingsIsChronoEnabledKey, true);

		public override TimeSettings StoredCustomTimeSettings => new ClassicTimeSettings(StoredCustomPlayerTime, StoredCustomIsChronoEnabled);

		#endregion

		#region alarm options

		protected override string AlarmTimeKey => "classic_alarm_time_key";

		protected override string IsFirstAlarmEnabledKey => "classic_is_first_alarm_enabled_key";

		protected override string IsSecondAlarmEnabledKey => "classic_is_second_alarm_enabled_key";

		/// <summary>
		/// Same split as player time: preferences offline, the client's chrono options online.
		/// </summary>
		protected override int StoredAlarmTime =>
			!IsInOnlineMode
				? PreferencesHelper.GetIntFromPrefs(AlarmTimeKey, ClassicConstants.DefaultChronoOptionsAlarmTime)
				: CurrentClient.ChronoOptions.FirstAlarmTime;

		protected override bool StoredIsFirstAlarmEnabled =>
			!IsInOnlineMode
				? PreferencesHelper.GetBooleanFromPrefs(IsFirstAlarmEnabledKey, true)
				: CurrentClient.ChronoOptions.IsFirstAlarmEnabled;

		protected override bool StoredIsSecondAlarmEnabled =>
			!IsInOnlineMode
				? PreferencesHelper.GetBooleanFromPrefs(IsSecondAlarmEnabledKey, true)
				: CurrentClient.ChronoOptions.IsSecondAlarmEnabled;

		// Custom Alarm Options

		protected override string CustomAlarmTimeKey => "classic_custom_alarm_time_key";

		protected override string CustomIsFirstAlarmEnabledKey => "classic_custom_is_first_alarm_enabled_key";

		protected override string CustomIsSecondAlarmEnabledKey => "classic_custom_is_second_alarm_enabled_key";

		/// <summary>
		/// Custom alarm values always come from preferences, with both alarms enabled by default.
		/// </summary>
		protected override int StoredCustomAlarmTime => PreferencesHelper.GetIntFromPrefs(CustomAlarmTimeKey, ClassicConstants.DefaultCustomChronoOptionsAlarmTime);

		protected override bool StoredCustomIsFirstAlarmEnabled => PreferencesHelper.GetBooleanFromPrefs(CustomIsFirstAlarmEnabledKey, true);

		protected override bool StoredCustomIsSecondAlarmEnabled => PreferencesHelper.GetBooleanFromPrefs(CustomIsSecondAlarmEnabledKey, true);
		#endregion

		protected bool IsTheEndOfGame => ClassicClient?.IsGameEnded ?? false;

		protected override int MinDisplayedWordsNumber => 0;

		/// <summary>
		/// On top of the base conditions, only non-spectators can request a new game, and only
		/// after the game has ended.
		/// </summary>
		protected override bool CanRequestStartNewGame => base.CanRequestStartNewGame && CurrentClient != null && !CurrentClient.IsSpectating && ClassicClient.IsGameEnded;

		/// <summary>
		/// Hides the base static property, so alphanumeric display appears only on desktop.
		/// </summary>
		public new bool ShouldDisplayAlphanumeric => PlatformTool.IsDesktop && BoardPage.ShouldDisplayAlphanumeric;

		protected override bool CanQuitGame => CanLeaveGame;

		protected override bool ShouldSetMaxScoreMenuViewVisible => false;

		protected override string TrainingModeIdentifierLogEvent => "classic";

		protected override string GetBubbleExplanationKey => "BUBBLES_EXPLANATION_CLASSIC_OK_KEY";

		/// <summary>
		/// Empty override, so this page never shows a first bubble.
		/// </summary>
		protected override void TryShowFirstBubble(bool forceDisplay = false)
		{
		}

		protected override BubbleType CurrentBubbleType => BubbleType.CLASSIC;

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// A join from a notification is tried only when the online client is connected.
			if (Connector.IsOnlineClientConnected)
			{
				ClassicClient.TryJoinMatchFromNotification();
			}
		}

		protected override void StartOnlineGameCountDown(int countdownCurrentTimeMs)
		{
			// Play and skip buttons stay disabled during the countdown; mobile also refreshes its
			// start-game buttons.
			EnablePlaySkipButtons(false, false);
			if (PlatformTool.IsMobile)
				UpdateStartGameMobileButtons();
			base.StartOnlineGameCountDown(countdownCurrentTimeMs);
		}

		protected override void StartOnlineGame()
		{
			base.StartOnlineGame();
			TryPlayMyTurnSound();
		}

		private void UpdateNewGameMobileButtons()
		{
			InitMobileRoundButtons();
			InitWordAndDictLayout();
			UpdateMobileLayoutsVisibility();
		}

		private void UpdateStartGameMobileButtons()
		{
			InitMobileRoundButtons();
			InitWordAndDictLayout();
			UpdateMobileLayoutsVisibility();
			UpdateMobileWordInfoLayout(null);
		}

		private void UpdateEndGameMobileButtons()
		{
			InitMobileRoundButtons();
			UpdateMobileLayoutsVisibility();
		}

		private void InitWordAndDictLayout()
		{
			// The check-word button shows on all non-phone devices, and on phones only during a
			// game. It is recreated at column 1, row 0 when missing or parented elsewhere, and
			// removed when hidden.
			var btnIsVisible = !PlatformTool.IsPhone || ClassicClient.IsGameInProgress;
			if (btnIsVisible)
			{
				if (CheckWordMobileButton == null || CheckWordMobileButton.Parent != MobileWordAndDictLayoutVar)
				{
					CheckWordMobileButton = CreateNewRoundButton("mobile_check_word_icon", ClassicColors.wordAndDictLayoutBackgroundColor,
					                                             ClassicColors.wordAndDictLayoutClickedColor, CheckWordActionButton_OnClicked,
					                                             double.NaN, null, CheckWordButton_OnAlternativeClicked);
					MobileWordAndDictLayoutVar.Add(CheckWordMobileButton, 1, 0);
				}
			}
			else
			{
				if (!btnIsVisible && CheckWordMobileButton != null && CheckWordMobileButton.Parent == MobileWordAndDictLayoutVar)
					MobileWordAndDictLayoutVar.Children.Remove(CheckWordMobileButton);
			}
		}

		protected override TrainingMode CurrentTrainingMode => TrainingMode.CLASSIC;

		public new bool IncreaseHandLettersSize => PlatformTool.IsMobile || BoardPage.IncreaseHandLettersSize;

		protected override void UpdateHandLettersLayout()
		{
			base.UpdateHandLettersLayout();
			// On mobile, the hand layout height is set to one tile width; on tablets, row 1 of the
			// center grid gets the same height.
			if (PlatformTool.IsMobile)
			{
				var handTileWidth = LayoutTool.GetHandTileWidth();
				MobileHandLettersLayoutVar.HeightRequest = handTileWidth;
				if (PlatformTool.IsTablet)
				{
					TabletCenterLayoutVar.RowDefinitions[1].Height = handTileWidth;
				}
			}
		}

		public override Thickness AboveHandReliquateLayoutPadding => new Thickness(8);

		public override int HandReliquateLayoutHeight => LayoutTool.ClassicHandReliquateLayoutHeight;

		public new Thickness HandLettersAndReliquateLayoutPadding => ClassicHandLettersAndReliquateLayout.GetPadding(AreLettersAboveBoard);

		public new Thickness HandLettersAndReliquateLayoutInsidePadding => ClassicHandLettersAndReliquateLayout.InsidePadding;

		public bool AreLettersAboveOrBelowBoard => true;
		public bool AreLettersAboveBoard => IsOptionEnabled(OptionsMenuItem.LETTERS_ABOVE_BOARD);

		public bool AreLettersDefaultAboveBoard => false;

		public ControlButtonsLayout GetControlButtonsLayoutValues()
		{
			// Size is (130 minus vertical padding minus row spacing) times 0.5, truncated. For
			// example, padding 10 and spacing 6 give 57. Only the first value passed is multiplied
			// by the control buttons scale.
			var buttonSize = (int)((130d - ActionButtonsLayoutPadding.VerticalThickness - ActionButtonsMainButtonsRowSpacing) * 0.5);
			return new ControlButtonsLayout((int)(buttonSize * LayoutTool.GetControlButtonsScale()), buttonSize, 0, true);
		}

		/// <summary>
		/// The bag as seen after drawing the new hand: all players' letters (fetched with true)
		/// plus the new hand letters are removed from it.
		/// </summary>
		public List<char> GetClassicLettersPull(HandLetters newHandLetters)
		{
			var allPlayersLetters = ClassicClient.GetAllPlayersLetters(true);
			allPlayersLetters.AddRange(newHandLetters.GetEnumerableLetters);
			return GetLettersPullWithout(allPlayersLetters);
		}

		public List<char> GetClassicLettersPull()
		{
			// Same bag, but with letters fetched with false and no new hand added.
			var letters = ClassicClient.GetAllPlayersLetters(false);
			return GetLettersPullWithout(letters);
		}

		/// <summary>
		/// The bag: every letter not on the board, less one copy of each given letter.
		/// </summary>
		private List<char> GetLettersPullWithout(IEnumerable<char> letters, bool dontRemoveUserLetters = false)
		{
			// dontRemoveUserLetters selects the special pull, built with a new HandLetters of
			// PulledLettersNumber size; both callers in this page use the default false.
			var pull = dontRemoveUserLetters ? BaseLettersPull.GetLettersPullSpecial(Board, new HandLetters(StoredGameSettings.PulledLettersNumber)) : BaseLettersPull.GetLettersPull(Board);
			foreach (var letter in letters)
			{
				// List.Remove drops only the first match, so each given letter removes one copy
				// and absent letters are ignored. For example, bag A, A, B minus A leaves A, B.
				pull.Remove(letter);
			}
			return pull;
		}

		protected override int GetEachHandSideLayoutsNumber => 0;

		protected bool ShouldAddDelayedGamesMenuItem => ClassicClient.IsDelayedGame;

		protected bool ShouldAddOptionsInMoreMenu => PlatformTool.IsMobile;

		protected bool CanMakeOpponentAbandonGame => ClassicClient.CanMakeOpponentAbandonGame;

		protected bool CanCancelPreviousClassicRound => ClassicClient.CanCancelPreviousRound;

		protected override string StartNewGameMenuText => !PlatformTool.IsMobile
			                                                  ? ClassicClient.IsDelayedGame
				                                                  ? "Commencer une nouvelle partie"
				                                                  : base.StartNewGameMenuText
			                                                  : "Nouvelle partie";

		protected override bool ShouldShowSwitchToSpectateButton => base.ShouldShowSwitchToSpectateButton && ClassicClient.ShouldShowSwitchToSpectateButton;

		/// <summary>
		/// Adjourning needs an online game with human remote opponents that is live and unranked,
		/// in progress, not ended or paused, the user playing rather than spectating, and the other
		/// player having drawn letters.
		/// </summary>
		protected bool CanAdjournGame => IsInOnlineMode
		                                          && !CurrentClient.IsLocal
		                                          && !CurrentClient.IsAgainstBot
		                                          && !ClassicClient.IsDelayedGame
		                                          && !ClassicClient.Settings.IsRanked
		                                          && CurrentClient.IsGameInProgress
		                                          && TrainingManager.State != TalreLia.board.State.GAME_ENDED
		                                          && !IsGameInPause
		                                          && !CurrentClient.IsSpectatingOrWaitingForNewGame
		                                          && ClassicClient.HasOtherPlayerDrawnLetters;

		/// <summary>
		/// Cancelling is allowed locally or against humans, before the end and outside a pause,
		/// subject to the client's own rule.
		/// </summary>
		protected bool CanCancelGame => IsInOnlineMode
		                                         && (CurrentClient.IsLocal || !CurrentClient.IsAgainstBot)
		                                         && TrainingManager.State != TalreLia.board.State.GAME_ENDED
		                                         && !IsGameInPause
		                                         && ClassicClient.CanCancelGame;
	}
}
