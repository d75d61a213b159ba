/*
 * Runs a classic game page's clocks and reacts to server messages that arrive during a match. The
 * player's own turn clock starts only when the chrono is on and it is their turn; when it runs
 * out, the page grants an additional minute if one is available and otherwise passes the turn. A
 * separate contest countdown polls every 20 ms on the UI thread, sharing one cancellation source
 * with its start and stop methods. Round-end, round-cancel and contest-result handlers rebuild the
 * board, hand and score views from the client's round results. In online mode, the round-end
 * handler then tells the client the UI is ready for the next round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Classic.connection;
using Classic.connection.serverbackup;
using Classic.dialogs;

using Classic.uiutils;

using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;

using TalreLia.uiutils;
using TalreLia.utils;
using Colors = Microsoft.Maui.Graphics.Colors;

using Microsoft.Maui.Controls;

using static TalreLia.board.TrainingManager;
using static TalreLia.utils.TimeUtils;
using static TalreLia.utils.Colors;

namespace Classic.pages
{
	public partial class ClassicPage : BoardPage, IToppingAndClassicLayout
	{
		/// <summary>
		/// The round number comes from the client's current played round; the cumulative value
		/// shown next to it is fixed at 0.
		/// </summary>
		protected override int GetTopLayoutRoundNumValue => CurrentClient.CurrentPlayedRoundNum;
		protected override int GetTopLayoutCumulValue => 0;

		/// <summary>
		/// Starts nothing unless the chrono is on and it is this player's turn. If the clock has
		/// already run out outside contest time, the turn is passed at once. If it has run out
		/// during contest time, the timer simply stays stopped.
		/// </summary>
		protected override void StartTimer()
		{
			if (ClassicClient.UseChrono && ClassicClient.IsMyTurnToPlay)
			{
				if (!ClassicClient.IsContestTime && ClassicClient.HasMyTimeExpired)
				{
					ShowToast("Votre tour a été passé automatiquement car votre temps est écoulé", false);
					// False because the toast just above has already told the player.
					TimeExpired(false);
				}
				else if (!ClassicClient.HasMyTimeExpired)
				{
					base.StartTimer();
				}
			}
		}

		/// <summary>
		/// The player's clock ran out: the word being placed is dropped and the server is told, so
		/// the turn passes; showMessage tells the player, unless they were told already.
		/// </summary>
		public void TimeExpired(bool showMessage)
		{
			TryCancelCurrentWordInsertion();
			ClassicClient.TimeExpired();
			if (showMessage)
				ShowToast("Votre temps est écoulé : votre tour est passé", false);
		}

		protected override void ResetTimerUi()
		{
			// Only the text is greyed; the shown time stays.
			SetTimerViewTextColor(disabledTimerTextColor);
		}

		/// <summary>
		/// A null client counts as having no chrono, so the base text reset is skipped.
		/// </summary>
		protected override void ResetTimerText(Color textColor)
		{
			if (ClassicClient?.UseChrono ?? false)
			{
				base.ResetTimerText(textColor);
			}
		}


		/// <summary>
		/// Shared by StartContestTimer, StopContestTimer and the polling loop. Null means the loop
		/// has already ended and cleaned up; a cancelled but non-null source ends the loop at its
		/// next tick.
		/// </summary>
		private CancellationTokenSource ContestTimeCancellationTokenSource { get; set; }

		/// <summary>
		/// Creates a fresh source before the first tick, because UpdateContestTimeRecurrently reads
		/// it without a null check.
		/// </summary>
		protected virtual void StartContestTimer()
		{
			ContestTimeCancellationTokenSource = new CancellationTokenSource();
			UpdateContestTimeRecurrently();
		}

		/// <summary>
		/// Schedules one tick 20 ms later on the UI thread, so the loop continues only as long as
		/// each tick calls back here. When cancellation is already requested, the source is
		/// disposed and cleared instead.
		/// </summary>
		private void UpdateContestTimeRecurrently()
		{
			if (!ContestTimeCancellationTokenSource.IsCancellationRequested)
			{
				DelayTool.DelayUiThreadAction(20, UpdateContestTimeDelayedAction);
			}
			else
			{
				ResetContestTimeCancellationToken();
			}
		}

		private void ResetContestTimeCancellationToken()
		{
			ContestTimeCancellationTokenSource?.Dispose();
			ContestTimeCancellationTokenSource = null;
		}

		/// <summary>
		/// A null or cancelled source ends the loop without scheduling another tick. While the game
		/// is paused, UpdateContestTime is not called, so the button is not refreshed and the
		/// deadline is not checked, but polling goes on.
		/// </summary>
		private void UpdateContestTimeDelayedAction()
		{
			if (ContestTimeCancellationTokenSource != null)
			{
				if (!ContestTimeCancellationTokenSource.IsCancellationRequested)
				{
					if (!IsGameInPause && UpdateContestTime())
					{
						// The source is cleared before EndContestTime is called, so any later tick
						// stops at the null check.
						ResetContestTimeCancellationToken();
						// Spectators and players waiting for a new game only see the countdown;
						// they do not end the contest period themselves.
						if (!ClassicClient.IsSpectatingOrWaitingForNewGame)
						{
							ClassicClient.EndContestTime(false);
						}
					}
					else
					{
						UpdateContestTimeRecurrently();
					}
				}
			}
		}

		/// <summary>
		/// Returns true once the contest deadline (round start plus ContestTimeMs) has passed. The
		/// shown value is the time left plus 1000 ms, clamped to between 1000 and ContestTimeMs.
		/// Example with ContestTimeMs 10000: 2500 ms left gives 3500; 200 ms past the deadline
		/// gives 800, which is raised to 1000 while the method returns true.
		/// </summary>
		private bool UpdateContestTime()
		{
			long endTimeMs = ComputeEndContestTimeMs;
			long currentTimeMillis = CurrentTickTimeMillis();
			long timeDiffMs = endTimeMs - currentTimeMillis;
			long computedTimeMs = timeDiffMs + 1000;

			string timeForContestButtonStr = TimeTool.FormatMsToSeconds((int)MathTool.MinMax(1000, computedTimeMs, ClassicClient.ContestTimeMs));

			GetContestButton.SetTime(timeForContestButtonStr, PlatformTool.IsMobile ? boardTripleWordTileColor : Colors.Red);

			return timeDiffMs < 0;
		}

		/// <summary>
		/// Only requests cancellation; the loop notices at its next tick. The button text is reset
		/// right away, without waiting for that tick.
		/// </summary>
		public void StopContestTimer()
		{
			ContestTimeCancellationTokenSource?.Cancel();
			ResetContestButtonText();
		}

		private void ResetContestButtonText()
		{
			GetContestButton.ResetTimer();
		}

		protected override void AddLetter(int handLettersTileIndex, char letter, bool isJoker, bool actuallyAddLetter = true)
		{
			// In replay, the round being replayed decides; otherwise the client's round does. A
			// null client makes the comparison false.
			bool isFirstRound = IsInReplay ? ReplayRoundNumber == 1 : ClassicClient?.CurrentPlayedRoundNum == 1;
			ToppingPage.HandleAddLettersWordsLayouts(this, isFirstRound);
			base.AddLetter(handLettersTileIndex, letter, isJoker, actuallyAddLetter);
		}

		protected override void UiUpdateAfterLetterAdd(IEnumerable<Square> squaresToUpdate, bool droppingLetter)
		{
			ResetSpecTopWordsSelectedIndex();
			base.UiUpdateAfterLetterAdd(squaresToUpdate, droppingLetter);
		}

		/// <summary>
		/// Enter is handled here only if the base class left it unconsumed. It toggles the road
		/// map: it shows the map when no dialog is open and tries to hide it otherwise. The base
		/// result is returned unchanged, even when Enter was used here.
		/// </summary>
		public override bool KeyPressed(KeyPressedType key, bool isShiftKeyPressed, bool isCtrlKeyPressed)
		{
			bool consumed = base.KeyPressed(key, isShiftKeyPressed, isCtrlKeyPressed);

			if (!consumed)
			{
				if (key == KeyPressedType.ENTER)
				{
					if (!IsDialogDisplayed)
					{
						TryShowRoadMapDialog();
					}
					else
					{
						TryHideRoadMapDialog();
					}
				}
			}

			return consumed;
		}

		public override void KeyPressed(char letter, bool isShiftKeyPressed)
		{
			base.KeyPressed(letter, isShiftKeyPressed);
			// Typed letters also reach the hand-setting dialog while it is displayed.
			CurrentSetHandDialog?.KeyPressed(letter);
		}

		/// <summary>
		/// The first displayed SetHandDialog found, or null when none is shown.
		/// </summary>
		private SetHandDialog CurrentSetHandDialog
		{
			get
			{
				foreach (BaseDialog dialog in DisplayedDialogs)
				{
					if (dialog is SetHandDialog setHandDialog)
					{
						return setHandDialog;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// The match sheet: both players' road maps side by side.
		/// </summary>
		public void TryShowGameSumupDialog()
		{
			var players = ClassicClient.GamePlayersSortedByTurnToPlay.ToList();
			// With fewer than two players, the missing side is passed as null.
			ShowDialog(CreateClassicRoadMapDialog(players.FirstOrDefault(), players.ElementAtOrDefault(1), true));
		}

		/// <summary>
		/// With no player id, a playing user gets their own road map. Spectators get a hint
		/// instead, since they have no road map of their own.
		/// </summary>
		public override void TryShowRoadMapDialog(string playerId = null)
		{
			if (playerId == null)
			{
				if (CurrentClient.IsSpectatingOrWaitingForNewGame)
				{
					ShowToast("Cliquez sur les joueurs en haut à droite pour ouvrir leur feuille de route", false);
				}
				else
				{
					base.TryShowRoadMapDialog(CurrentClient.PlayerId);
				}
			}
			else
			{
				base.TryShowRoadMapDialog(playerId);
			}
		}

		/// <summary>
		/// Order matters here. An available additional minute is used first. The time-bar maximum
		/// is then recomputed, since it now includes the extra 60000 ms, and the timer restarts.
		/// During contest time only the word being placed is dropped and the turn is not passed.
		/// Otherwise the turn expires with a message.
		/// </summary>
		protected override void TimeEndReached()
		{
			if (ClassicClient != null)
			{
				if (ClassicClient.CanTriggerAdditionalMinute)
				{
					ClassicClient.TriggerAdditionalMinute();
					ResetAlertsAtRoundStart();
					SetTopTimeBarMaxMs(GetMaxPossibleTimeMs());
					StartTimer();
				}
				else if (ClassicClient.IsContestTime)
				{
					TryCancelCurrentWordInsertion();
				}
				else
				{
					TimeExpired(true);
				}
			}
		}

		protected override void TryUpdateTrainingBotGameTime(long displayedTimeDiffMs)
		{
			base.TryUpdateTrainingBotGameTime(displayedTimeDiffMs);

			// Only local games against the bot save the live clock.
			if (((MessagesHandler)ClassicClient).IsLocal && ClassicClient.IsAgainstBot)
			{
				long currentTimeMillis = CurrentTickTimeMillis();

				// Time spent paused in the current pause is left out. Example: round start 100000,
				// pause start 125000, now 130000 gives a pause of 5000 and a played time of 25000
				// ms.
				int inPauseDurationMs = IsGameInPause ? (int)(currentTimeMillis - RoundStartPauseTimeMs) : 0;
				int turnPlayedTime = (int)(currentTimeMillis - RoundStartTimeMs - inPauseDurationMs);
				string error = LocalServerBackup.UpdateLiveTime(ClassicClient.BotOpponent, turnPlayedTime);
				// A non-blank string from the save means it failed; the player is told that the
				// remaining time could not be saved.
				if (!string.IsNullOrWhiteSpace(error))
				{
					BaseOkDialog dialog = BaseOkDialog.NewInstance("Une erreur est survenue lors de la sauvegarde du temps restant actuel.", "error_while_saving_current_time_dialog", true);
					ShowDialog(dialog);
				}
			}
		}

		/// <summary>
		/// When asked to include contest time and contest time is running, the contest length
		/// replaces the turn maximum. Otherwise 60000 ms is added for a player who has triggered
		/// the additional minute, so a base of 600000 becomes 660000.
		/// </summary>
		protected override int GetMaxPossibleTimeMs(string playerId = null, bool includingContestTime = false)
		{
			if (ClassicClient != null)
			{
				if (includingContestTime && ClassicClient.IsContestTime)
				{
					return ClassicClient.ContestTimeMs;
				}

				return base.GetMaxPossibleTimeMs(playerId, includingContestTime) + (ClassicClient.HasAdditionalMinuteBeenTriggered(playerId) ? 60000 : 0);
			}

			return base.GetMaxPossibleTimeMs(playerId, includingContestTime);
		}

		/// <summary>
		/// The timer total is this player's remaining time; the base value is used only without a
		/// client.
		/// </summary>
		protected override int GetTimerTotalMs() => ClassicClient?.LeftTimeMsForPlayer(ClassicClient.PlayerId) ?? base.GetTimerTotalMs();

		/// <summary>
		/// The turn ends when the player's remaining time has elapsed since the round start; with
		/// no client that moment is the start itself.
		/// </summary>
		public override long ComputeEndRoundTimeMs => RoundStartTimeMs + (ClassicClient?.LeftTimeMsForCurrentPlayer ?? 0);

		/// <summary>
		/// The counter is set to 10 at round start. On each call, one alert plays when the
		/// displayed time drops below counter seconds, and the counter then drops by one. Example:
		/// with the counter at 10, 9800 ms plays an alert and sets 9; the next alert needs less
		/// than 9000 ms. After a jump in time, one missed alert plays per call. Once the counter
		/// reaches 0, the base class always handles alerts.
		/// </summary>
		protected override void HandleTimeEndAlerts(long displayedTimeDiffMs)
		{
			if (
				(displayedTimeDiffMs < 1 * 1000 && EndTimeAlertsPlayedNumber == 1) ||
				(displayedTimeDiffMs < 2 * 1000 && EndTimeAlertsPlayedNumber == 2) ||
				(displayedTimeDiffMs < 3 * 1000 && EndTimeAlertsPlayedNumber == 3) ||
				(displayedTimeDiffMs < 4 * 1000 && EndTimeAlertsPlayedNumber == 4) ||
				(displayedTimeDiffMs < 5 * 1000 && EndTimeAlertsPlayedNumber == 5) ||
				(displayedTimeDiffMs < 6 * 1000 && EndTimeAlertsPlayedNumber == 6) ||
				(displayedTimeDiffMs < 7 * 1000 && EndTimeAlertsPlayedNumber == 7) ||
				(displayedTimeDiffMs < 8 * 1000 && EndTimeAlertsPlayedNumber == 8) ||
				(displayedTimeDiffMs < 9 * 1000 && EndTimeAlertsPlayedNumber == 9) ||
				(displayedTimeDiffMs < 10 * 1000 && EndTimeAlertsPlayedNumber == 10)
			)
			{
				PlayEndTimeAlert();
				EndTimeAlertsPlayedNumber--;
			}
			else
			{
				base.HandleTimeEndAlerts(displayedTimeDiffMs);
			}
		}

		/// <summary>
		/// The bell is allowed only with the chrono on and only if the current player had more time
		/// left than the alert point minus one second. Example: an alert at 30000 ms from the end
		/// needs more than 29000 ms left.
		/// </summary>
		protected override bool CanPlayBell => (ClassicClient?.UseChrono ?? false) && base.CanPlayBell &&
			ClassicClient.LeftTimeMsForCurrentPlayer > (GetAlertTimeMsFromEnd - 1000);

		private long ComputeEndContestTimeMs => RoundStartTimeMs + (ClassicClient?.ContestTimeMs ?? 0);

		/// <summary>
		/// For the player whose turn is running, time is counted down live: round start plus stored
		/// left time, plus the current pause so far, minus now. Adding the pause term freezes the
		/// display while paused. Example: start 100000, left 60000, now 130000 and no pause gives
		/// 30000, displayed as 31000 after the extra second. The result is clamped between 0 and
		/// the player's maximum time.
		/// </summary>
		private int ComputeLeftTimeForPlayerToDisplay(string playerId)
		{
			bool needToComputeRemainingTime = ClassicClient.IsGameInProgressAndNotEnded && (TrainingManager.IsRoundRunning || ClassicClient.AmIForfeit) && ClassicClient.IsTurnToPlay(playerId);

			int virtualTotalTimeMilliseconds;
			if (needToComputeRemainingTime)
			{
				int prorogationTime = ClassicClient.LeftTimeMsForPlayer(playerId);
				long currentTimeMillis = CurrentTickTimeMillis();
				virtualTotalTimeMilliseconds = (int)((RoundStartTimeMs + prorogationTime + (IsGameInPause ? currentTimeMillis - RoundStartPauseTimeMs : 0)) - currentTimeMillis);
			}
			else
			{
				virtualTotalTimeMilliseconds = ClassicClient.LeftTimeMsForPlayer(playerId);
			}

			int computedTimeMs = virtualTotalTimeMilliseconds + 1000;
			return (int)MathTool.MinMax(0, computedTimeMs, GetMaxPossibleTimeMs(playerId));
		}

		/// <summary>
		/// With no stored time settings, this is 0. Example: Time 60 and StoredAlarmTime 50 give
		/// (60 - 50 + 1) * 1000 = 11000 ms.
		/// </summary>
		protected override int GetAlertTimeMsFromEnd
		{
			get
			{
				TimeSettings ts = StoredTimeSettings;
				return ts == null ? 0 : (ts.Time - StoredAlarmTime + 1) * 1000;
			}
		}

		protected override void ResetAlertsAtRoundStart()
		{
			base.ResetAlertsAtRoundStart();

			// Matches the ten thresholds checked in HandleTimeEndAlerts.
			EndTimeAlertsPlayedNumber = 10;
		}

		/// <summary>
		/// The start is moved into the past so that fromTimeMs remains at the end. Example: 60000
		/// ms left and fromTimeMs 45000 places the start 15000 ms ago, so ComputeEndRoundTimeMs
		/// lands 45000 ms from now. A value of -1, or having no chrono, starts the round now.
		/// </summary>
		protected override long ComputeRoundStartTimeMs(int fromTimeMs) => CurrentTickTimeMillis() -
					(ClassicClient.UseChrono && fromTimeMs != -1 ? ClassicClient.LeftTimeMsForCurrentPlayer - fromTimeMs : 0);

		/// <summary>
		/// Only the desktop classic road map dialog is refreshed; other road map dialogs are left
		/// as they are.
		/// </summary>
		protected override void TryUpdateCurrentRoadMapDialog() => (CurrentRoadMapDialog as DesktopClassicRoadMapDialog)?.Update();

		public override void InvitationDgDeclinedMessageReceived(bool isInMatch, string opponentName, bool toInviter)
		{
			// Inside a match, a declined delayed-game invitation leaves nothing to play, so the
			// dialog's button closes the page.
			if (isInMatch)
			{
				BaseOkDialog dialog = BaseOkDialog.NewInstance(opponentName + " a décliné votre invitation pour cette partie en différé.", "invitation_dg_declined_dialog", false);
				dialog.SetOkRunnable(ClosePage, "Quitter le match");
				ShowDialog(dialog);
			}
			else
			{
				base.InvitationDgDeclinedMessageReceived(isInMatch, opponentName, toInviter);
			}
		}

		public override void InvitationDgAcceptedMessageReceived(bool isInMatch, int matchId, bool didIAccept, string opponentName)
		{
			// An acceptance inside a match needs no handling here.
			if (!isInMatch)
			{
				base.InvitationDgAcceptedMessageReceived(isInMatch, matchId, didIAccept, opponentName);
			}
		}

		public override void ClientErrorWhileListeningMessages()
		{
			// Listening errors are ignored for a local client. For any other client, the contest
			// countdown is stopped first.
			if (ClassicClient == null || !((MessagesHandler)ClassicClient).IsLocal)
			{
				StopContestTimer();
				base.ClientErrorWhileListeningMessages();
			}
		}

		/// <summary>
		/// Holds the word this player was building when another player's round ended; it is set to
		/// null when the ended round was their own.
		/// </summary>
		private NewWord TemporarySavedWord { get; set; } = null;
		protected override void UpdateDelayedGamesLayout()
		{
			base.UpdateDelayedGamesLayout();
			TryUpdateDelayedGamesDialog();
		}

		/// <summary>
		/// Refreshes the delayed-games list only if that dialog is open.
		/// </summary>
		private void TryUpdateDelayedGamesDialog() => ((DelayedGamesListDialog)FindDialogById("dg_list_dialog"))?.Update();

		public override void EloUpdatedMessageReceived()
		{
			base.EloUpdatedMessageReceived();
			TryUpdateCurrentRoadMapDialog();
		}

		public override void RoundEndedMessageReceived(bool wasMyTurnToPlay, int endedRoundNum)
		{
			// While browsing a replay, the board is not rebuilt: the fast-forward button is
			// highlighted to signal a new round, and the replay buttons are updated.
			if (IsInInGameReplay || !IsInGameReplayLocked)
			{
				((ReplayButton)ReplayFastForwardButton).SetHighlighted(true);
				if (!IsInInGameReplay)
				{
					ReplayRoundNumber = endedRoundNum;
				}
				UpdateReplayButtons(false);
			}
			else
			{
				UpdateActionsButtons(false);
				TouchableHandTileView.CancelCurrentWordInsertionAction();
				TouchableBoardTileView.CancelCurrentWordInsertionAction();

				ClassicRoundResult roundResult = ClassicClient.GetRoundResult(endedRoundNum);

				ISet<Square> addedClassicWordSquaresSet;
				// During another player's turn, the letters this player had placed are taken back
				// and kept in TemporarySavedWord. Their squares join the set of squares to redraw.
				if (!wasMyTurnToPlay)
				{
					TemporarySavedWord = TrainingManager.CurrentWord;
					addedClassicWordSquaresSet = TakeBackAllLetters(null, TrainingManager.UpdateWordType.NONE).ToHashSet();
					GoToNextStep();
				}
				else
				{
					// The ended turn was this player's, so dialogs that asked about skipping,
					// switching or validating are no longer relevant.
					FindDialogById(ASK_SKIP_ROUND_DIALOG_ID)?.Dismiss();
					FindDialogById("switch_hand_letters_dialog")?.Dismiss();
					FindDialogById(SKIP_OR_VALIDATE_DIALOG_ID)?.Dismiss();
					TemporarySavedWord = null;
					addedClassicWordSquaresSet = new HashSet<Square>();
				}

				if (roundResult.HasWordBeenValidated)
				{
					// The validated word is added to the board using the hand from that round.
					// Only the player who played takes over the hand that comes back.
					HandLetters hL = Board.AddClassicWord(roundResult.BuildNewWord, ClassicClient.GetHandLettersAtRound(endedRoundNum), StoredOdsNum, addedClassicWordSquaresSet, VocLevel.ADULT);
					if (wasMyTurnToPlay)
					{
						HandLetters = hL;
					}
				}
				else
				{
					// With no word, other players learn the reason. A skip is not announced when
					// the round lists forfeit players.
					if (!CurrentClient.PlayerId.Equals(roundResult.PlayerId))
					{
						string playerName = GetOnlinePlayerFromId(roundResult.PlayerId).TruncatedName;
						if (roundResult.ForfeitedDuringItsTurn)
						{
							ShowToast(playerName + " a abandonné", false);
							if (ClassicClient.IsSpectating)
							{
								FindDialogById(ADJOURN_OR_END_GAME_SPEC_DIALOG_ID)?.Dismiss();
							}
						}
						else if (roundResult.HasLettersBeenSwitched)
						{
							ShowToast(playerName + " a échangé " + TextTool.HandlePlural(roundResult.SwitchedLetters.Count(), "lettre"), false);
						}
						else if (roundResult.HasTimeExpired)
						{
							ShowToast("Le temps de " + playerName + " est écoulé", false);
						}
						else if (roundResult.HasRoundBeenSkipped)
						{
							if (!roundResult.ForfeitPlayerIds.Any())
							{
								ShowToast(playerName + " a passé son tour", false);
							}
						}
						else
						{
							AssertTool.ShouldNotBeCalled();
						}
					}
					else if (CurrentClient.PlayerId.Equals(roundResult.PlayerId) && roundResult.HasTimeExpired)
					{
						ShowToast("Votre temps est écoulé", false);
					}
				}

				NotInvasiveToastContainer.IsVisible = false;
				UpdateMoreMenuItemsLayout();
				UpdateAboveHandReliquate();
				UpdateHideListButtonState();
				UpdateNewMoveUi(addedClassicWordSquaresSet);
				UpdateWordBoardScore();
				UpdateButtonsState();
				UpdateClassicPlayerAllLayoutsTimeAndHighlight();
				UpdateOnlineModeEndRoundUi(endedRoundNum);
				base.RoundEndedMessageReceived(wasMyTurnToPlay, endedRoundNum);
			}

			// Runs in both the replay branch and the live branch, so the client is told the UI is
			// ready either way.
			if (IsInOnlineMode)
			{
				CurrentClient.SetUiReadyForNextRound();
			}
		}

		public override void CancelPreviousRoundMessageReceived(BaseRoundResult cancelledRoundResult)
		{
			// A replay showing the current round holds the move being cancelled, so the replay is
			// left. Replays of other rounds are not changed.
			if (IsInInGameReplay && ReplayRoundNumber == ClassicClient.CurrentPlayedRoundNum)
			{
				ClickOnTakeBackAllLettersButton();
				QuitReplay();
			}
			else if (!IsInInGameReplay)
			{
				TouchableHandTileView.CancelCurrentWordInsertionAction();
				TouchableBoardTileView.CancelCurrentWordInsertionAction();
				ISet<Square> addedClassicWordSquaresSet = TakeBackAllLetters(null, TrainingManager.UpdateWordType.NONE).ToHashSet();

				ClassicRoundResult currentLastRoundResult = (ClassicRoundResult)cancelledRoundResult;
				// A word that was rightly contested has already been removed when the contest
				// result arrived, so it is only removed here otherwise. Its letters are fixed on the
				// board since the next round began, hence evenIfNotNewlyAdded.
				if (currentLastRoundResult.HasWordBeenValidated && !currentLastRoundResult.HasBeenRightlyContested)
				{
					foreach (Square squareUpdated in Board.RemoveWord(currentLastRoundResult.BuildNewWord, StoredOdsNum, true))
					{
						addedClassicWordSquaresSet.Add(squareUpdated);
					}
				}

				// Only the player whose turn it is, or a spectator following them, gets back the
				// hand from before the cancelled move.
				if (ClassicClient.IsMyTurnToPlay || ClassicClient.IsFollowingCurrentPlayer)
				{
					BaseHandLetters = new HandLetters(currentLastRoundResult.HandLetters);
					HandLetters = new HandLetters(currentLastRoundResult.HandLetters);
				}

				ShowToast("Le coup précédent a été annulé", false);

				// The timer is stopped before the start time is recomputed and the pause is
				// cleared, so the restarted timer reads the fresh values.
				StopTimer();
				UpdateRoundStartTimeMs();
				RoundStartPauseTimeMs = 0;
				StartTimer();

				UpdateMoreMenuItemsLayout();
				UpdateClassicLastRoundResult();
				UpdateAboveHandReliquate();
				UpdateHideListButtonState();
				UpdateNewMoveUi(addedClassicWordSquaresSet);
				UpdateWordBoardScore();
				UpdateButtonsState();
				UpdateStartRoundActionButtons();
				UpdateClassicPlayerAllLayoutsTimeAndHighlight();
				// The cancelled move's points leave the players' scores.
				UpdateOnlineModeScoresLayout();
				ClearAndTryUpdateSpecTopWordsList();
				ClearAndTryUpdateHistoryList();

				base.CancelPreviousRoundMessageReceived(cancelledRoundResult);
			}
		}

		/// <summary>
		/// Inside a replay, only the replay buttons change. Otherwise, the contest countdown stops
		/// first, because a result has arrived.
		/// </summary>
		public override void ContestResultMessageReceived(int previousRoundNum)
		{
			if (IsInInGameReplay)
			{
				UpdateReplayButtons(false);
			}
			else
			{
				StopContestTimer();
				if (ClassicClient.IsMyTurnToPlay)
				{
					UpdateStartRoundActionButtons();
				}

				ClassicRoundResult roundResult = ClassicClient.GetRoundResult(previousRoundNum);
				bool needsToDismissDialogsAndUpdateHand = false;
				if (roundResult.ContestState == ContestState.CONTESTED)
				{
					// A rightly contested word leaves the board. Its author, or a spectator, gets
					// a refilled hand, and each viewer gets a message that fits their role.
					if (roundResult.IsInvalid)
					{
						FindDialogById("set_hand_dialog")?.Dismiss();
						HighlightWordTopView.Reset();
						ISet<Square> addedClassicWordSquaresSet = Board.RemoveWord(roundResult.BuildNewWord, ClassicClient.OdsNum, true);
						if (roundResult.PlayerId.Equals(CurrentClient.PlayerId) || ClassicClient.IsSpectatingOrWaitingForNewGame)
						{
							FillHand();
						}

						string invalidWordText = GetInvalidWordsText(roundResult.InvalidWords, true) + ".";
						if (ClassicClient.IsSpectatingOrWaitingForNewGame)
						{
							ShowToast(ClassicClient.CurrentTurnOnlinePlayer.TruncatedName + " a contesté " + GetOnlinePlayerFromId(roundResult.PlayerId).TruncatedName + " à juste titre", false);
						}
						else if (ClassicClient.IsMyTurnToPlay)
						{
							ShowDialog(BaseOkDialog.NewInstance("Vous avez contesté votre adversaire à juste titre.\n" + invalidWordText, "you_contested_successfully_opponent_dialog"));
						}
						else if (roundResult.PlayerId.Equals(CurrentClient.PlayerId))
						{
							ShowDialog(BaseOkDialog.NewInstance("Vous avez été contesté à juste titre.\n" + invalidWordText, "you_have_been_successfully_contested_dialog"));
						}

						UpdateNewMoveUi(addedClassicWordSquaresSet);
						UpdateSwitchLettersButtonLettersNumber();
					}
					else
					{
						if (ClassicClient.IsSpectatingOrWaitingForNewGame)
						{
							ShowToast(ClassicClient.CurrentTurnOnlinePlayer.TruncatedName + " a contesté " + GetOnlinePlayerFromId(roundResult.PlayerId).TruncatedName + " à tort", false);
						}
						else if (ClassicClient.IsMyTurnToPlay)
						{
							// A negative ContestPenaltyPoints value is shown by its absolute value
							// as the penalty; zero or more is reported as no penalty.
							ShowDialog(BaseOkDialog.NewInstance("Vous avez contesté votre adversaire à tort" + (ClassicClient.ContestPenaltyPoints < 0 ? " : vous recevez une pénalité de " + TextTool.HandlePlural(Math.Abs(ClassicClient.ContestPenaltyPoints), "point") + "." : " (aucun point de pénalité)."), "you_contested_wrongly_opponent_dialog"));
						}
						else if (roundResult.PlayerId.Equals(CurrentClient.PlayerId))
						{
							ShowDialog(BaseOkDialog.NewInstance("Vous avez été contesté à tort.", "you_have_been_wrongly_contested_dialog"));
						}

						needsToDismissDialogsAndUpdateHand = true;
					}

					NotInvasiveToastContainer.IsVisible = false;
					UpdateMoreMenuItemsLayout();
					UpdateAboveHandReliquate();
					UpdateHideListButtonState();
					UpdateButtonsState();
					UpdateOnlineModeResultsLayout();
					UpdateClassicLastRoundResult();
					TryUpdateCurrentRoadMapDialog();
				}

				// The hand view is refreshed after a wrong contest, and whenever this player's own
				// word was contested, whatever the outcome.
				if (needsToDismissDialogsAndUpdateHand || (roundResult.PlayerId.Equals(CurrentClient.PlayerId) && roundResult.ContestState == ContestState.CONTESTED))
				{
					UpdateHandUi();
				}

				TryUpdateSpectatePlayersLayout();

				// When it is this player's turn and someone has no letters left, the turn is
				// skipped at once, unless the word was rightly contested.
				if (ClassicClient.IsMyTurnToPlay && ClassicClient.SomePlayerHasNoMoreLetters && !roundResult.HasBeenRightlyContested)
				{
					SkipRound(null);
				}
			}
		}

		public override void AdditionalMinuteInfoMessageReceived(string playerId)
		{
			base.AdditionalMinuteInfoMessageReceived(playerId);

			ShowToast((ClassicClient.PlayerId.Equals(playerId) ? "Vous avez" : GetOnlinePlayerFromId(playerId).TruncatedName + " a") + " reçu une minute additionnelle", false);
			UpdateOnlineModeResultsLayout();
		}

		public override void AskNewGameMessageReceived(string playerId)
		{
			// A new game can only be proposed after the game has ended. This player's own pending
			// proposal dialog is dismissed so the two dialogs do not stack.
			AssertTool.AssertIsTrue(ClassicClient.IsGameEnded);
			FindDialogById(ASK_NEW_GAME_CONFIRMATION_DIALOG_ID)?.Dismiss();
			BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, "Nouvelle partie", GetOnlinePlayerFromId(playerId).CompleteName + " vous propose de jouer une nouvelle partie.\nSi vous déclinez, vous pourrez proposer une nouvelle partie plus tard.", "ask_new_game_dialog");
			dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Décliner", () =>
			{
				ClassicClient.DeclineNewGame();
				dialog.Dismiss(">NegativeButton");
			});
			dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Accepter", () =>
			{
				ClassicClient.AcceptNewGame();
				dialog.Dismiss(">PositiveButton");
			});
			ShowDialog(dialog);
		}

		public override void DeclineNewGameMessageReceived(string playerId)
		{
			FindDialogById("ask_new_game_progress_dialog")?.Dismiss();

			// Nothing is shown when the decline came from this player.
			if (!ClassicClient.PlayerId.Equals(playerId))
			{
				ShowToast(GetOnlinePlayerFromId(playerId).TruncatedName + " a refusé la nouvelle partie", false);
			}
		}

		public override void AskCancelGameMessageReceived(string opponentName)
		{
			// Live games are paused while the request is answered; delayed games are not.
			// DeclineCancelGameMessageReceived resumes the pause taken here.
			AssertTool.AssertIsTrue(!IsGameInPause);
			if (!ClassicClient.IsDelayedGame)
			{
				PauseGame(false);
			}
			FindDialogById(ASK_CANCEL_GAME_CONFIRMATION_DIALOG_ID)?.Dismiss();
			ShowAskCancelGameDialog(opponentName);
		}

		public override void AskCancelDgMessageReceived(bool isInMatch, int matchId, string opponentName)
		{
			if (isInMatch)
			{
				// Inside a match, a delayed-game cancel request goes through the same dialog as a
				// live game.
				AskCancelGameMessageReceived(opponentName);
			}
			else
			{
				base.AskCancelDgMessageReceived(isInMatch, matchId, opponentName);
			}
		}

		public override void DgCanceledMessageReceived() => ClosePage();

		/// <summary>
		/// Spectators only see the request and can return to the menu. Players get Decline and
		/// Accept buttons, which send the answer and then dismiss the dialog.
		/// </summary>
		private void ShowAskCancelGameDialog(string opponentName = null)
		{
			string text = (opponentName ?? "Un joueur") + (ClassicClient.IsSpectating ? "" : " vous") + " propose d'annuler la partie.\n" + (ClassicClient.IsSpectating ? "En attente de la réponse de l'autre joueur..." : "Aucun vainqueur ne sera déclaré.");
			string dialogId = ClassicClient.IsSpectating ? ASK_CANCEL_GAME_SPEC_DIALOG_ID : "ask_cancel_game_dialog";
			BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, "Annulation de la partie", text, dialogId, false);
			if (ClassicClient.IsSpectating)
			{
				dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Retourner au menu", ClosePage);
			}
			else
			{
				dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Décliner", () =>
				{
					ClassicClient.DeclineCancelGame();
					dialog.Dismiss(">NegativeButton");
				});

				dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Accepter", () =>
				{
					ClassicClient.AcceptCancelGame();
					dialog.Dismiss(">PositiveButton");
				});
			}
			ShowDialog(dialog);
		}

		/// <summary>
		/// Dismisses both the player's waiting dialog and the spectator dialog. For live games, it
		/// resumes the pause taken when the request arrived.
		/// </summary>
		public override void DeclineCancelGameMessageReceived(string playerId)
		{
			FindDialogById("ask_cancel_game_progress_dialog")?.Dismiss();
			FindDialogById(ASK_CANCEL_GAME_SPEC_DIALOG_ID)?.Dismiss();

			if (!ClassicClient.IsDelayedGame)
			{
				AssertTool.AssertIsTrue(IsGameInPause);
				ResumeGame(false);
			}

			if (!ClassicClient.PlayerId.Equals(playerId))
			{
				ShowToast(GetOnlinePlayerFromId(playerId).TruncatedName + " a refusé l'annulation de la partie", false);
			}
		}

		/// <summary>
		/// Inside a match, the live decline flow runs first; the base handler runs in both cases.
		/// </summary>
		public override void DeclineCancelDgMessageReceived(bool isInMatch, string playerId)
		{
			if (isInMatch)
			{
				DeclineCancelGameMessageReceived(playerId);
			}
			base.DeclineCancelDgMessageReceived(isInMatch, playerId);
		}
	}
}
