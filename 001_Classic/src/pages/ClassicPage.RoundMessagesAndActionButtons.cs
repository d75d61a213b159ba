/*
 * Keeps the Classic board page in step with ClassicClient as online game messages arrive. Server
 * callbacks such as StartGameReceived, StartNextRoundReceived, DrawnLettersReceived and
 * GameEndedReceived reset layouts, refill the hand, start the contest timer and enable or disable
 * action buttons. Those button states depend on whose turn it is and on whether time and letters
 * remain. Round results flow from ClassicClient.RoundsResults into either the desktop topping page
 * or the mobile last-word button. The Get...Button properties pick the desktop control or its
 * mobile counterpart, so callers toggle one interface on either platform. A hand received from the
 * server is pushed into BaseHandLetters, the TrainingManager and the shown hand together.
 */
using Classic.connection;
using Classic.dialogs;
using Classic.game;
using Classic.uiutils;
using Classic.utils;
using TalreLia;
using TalreLia.battle;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.drivengame;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.uiutils;
using IButton = TalreLia.uiutils.IButton;
using TalreLia.utils;
using TalreLia.utils.bubble;
using Microsoft.Maui.Controls.Xaml;
using TalreLia.tools;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SkiaSharp;

namespace Classic.pages
{
    public partial class ClassicPage : BoardPage, IToppingAndClassicLayout
    {

        /// <summary>
        /// Refreshes the spectators button, then the popup list, then the popup geometry, so the
        /// popup is sized after its list has changed. When the spectator count reaches zero the
        /// popup is hidden rather than left open and empty.
        /// </summary>
        private void UpdateMobileSpecsButtonAndPopup()
        {
            UpdateSpecsMobileButton();
            UpdateSpecsPopupSpecsList();
            AdjustSpecsPopupHeightAndLocation();
            if (ClassicClient.SpecsCount == 0)
            {
                DisplaySpecsPopupLayout(false);
            }
        }

        /// <summary>
        /// Hands the popup a new list built with ToList from ClassicClient.SpecsList, not the
        /// client's own collection.
        /// </summary>
        private void UpdateSpecsPopupSpecsList()
        {
            MobileSpecsPopupLayout.UpdateSpecs(ClassicClient.SpecsList.ToList());
        }

        private void SomePlayerCantStartGameAnymore()
        {
            // The client is updated first so that UpdateStartingPlayer reads the new state. The
            // null-conditional skips the dialog step when no start dialog is shown.
            ClassicClient.SomePlayerCantStartAnymore();
            ((ClassicGameStartDialog) FindDialogById(GameStartDialogId))?.UpdateStartingPlayer();
        }

        /// <summary>
        /// Looked up by id on every access, so it is null whenever the dialog is not shown; callers
        /// therefore use ?. on it.
        /// </summary>
        private BaseDialog ChooseStartPlayerDialog => (Classic.dialogs.ChooseStartPlayerDialog) FindDialogById("choose_start_player_dialog");

        protected override void UpdateOnlineModeEndRoundUi(int endedRoundNum)
        {
            // We can receive the EndRound message on iOS before we received the results of the round,
            // which means we can attempt to highlight the word before we know who played it and what it is
            // So make sure we received the results of the round first
            if (ClassicClient.RoundsResults.ContainsKey(endedRoundNum))
            {
                // Player, colour and word are all read for the same ended round. When no word
                // comes back for that round nothing is highlighted, but the last-round result is
                // still refreshed.
                string playerId = ClassicClient.GetPlayerAtRound(endedRoundNum);
                Color playerColor = ClassicClient.GetPlayerColor(playerId);
                OnlineWord newWord = ClassicClient.GetWordAtRound(endedRoundNum);
                if (newWord != null)
                {
                    HighlightWordTopView.HighlightWord(newWord, playerColor);
                }
                UpdateClassicLastRoundResult();
            }
            // The base end-of-round update runs whether or not the round results have arrived yet.
            base.UpdateOnlineModeEndRoundUi(endedRoundNum);
        }

        private void UpdateClassicLastRoundResult()
        {
            // Guard so LastRoundResult is read only once at least one round result exists.
            if (ClassicClient.RoundsResults.Count > 0)
            {
                UpdateLastRoundResult(ClassicClient.LastRoundResult);
            }
        }

        private void UpdateLastRoundResult(ClassicRoundResult roundResult)
        {
            // Mobile always refreshes the word button. Desktop refreshes the topping page, which
            // receives the new word only when it was validated.
            if (PlatformTool.IsMobile)
            {
                UpdateMobileWordInfoLayout(roundResult);
            }
            else
            {
                // A skipped round with TimeMs of 0 shows nothing, while a skipped round with
                // TimeMs of 1200 still shows its result text.
                if (!roundResult.HasRoundBeenSkipped || roundResult.TimeMs > 0)
                {
                    string lastWordScoreResultText = GetLastClassicWordScoreResultText(roundResult);
                    // The last flag is false only once the game has ended and no replay is
                    // running.
                    ToppingPage.UpdateLastRoundResult(this, lastWordScoreResultText,
                        roundResult.HasWordBeenValidated ? roundResult.BuildNewWord : null,
                        !ClassicClient.IsGameEnded || IsInReplay);
                }
            }
        }

        private void UpdateMobileWordInfoLayout(ClassicRoundResult roundResult)
        {
            // Passes the word currently being built on the board, and a flag that is true only
            // when the game has ended outside a replay.
            LastWordMobileButton?.UpdateWord(TrainingManager.CurrentWord, roundResult, ClassicClient.PlayerId, ClassicClient.IsGameEnded && !IsInReplay);
        }

        protected override void TryDisplayBubbleAgain(BubbleStepInfoContainer bubbleContainer)
        {
            base.TryDisplayBubbleAgain(bubbleContainer);
            var bubbleStep = bubbleContainer.BubbleStep;
        }

        private void FillHandQuietly(ClassicRoundResult roundResult)
        {
            // Rebuilds the hand from the round result with the quiet flag set to true; a result
            // without hand letters leaves the hand untouched.
            if (roundResult.HandLetters != null)
            {
                HandLettersChanged(new HandLetters(roundResult.HandLetters), true);
            }
        }

        /// <summary>
        /// The board is dimmed to 0.7 on mobile when a client exists and no game is in progress.
        /// Desktop, or an active game, gets full opacity of 1.
        /// </summary>
        protected double BoardOpacity =>
            PlatformTool.IsMobile && CurrentClient != null && !CurrentClient.IsGameInProgress
                ? 0.7
                : 1;

        /// <summary>
        /// userSelectedHandLetters and isRoundInProgress are not read here. The hand always comes
        /// from ClassicClient.CurrentPersonalHandLetters and is replaced only when its letters
        /// differ from the shown ones, so repeated calls with the same server hand change nothing.
        /// endAction runs in every case, including when the server hand is null or unchanged.
        /// </summary>
        protected override void FillHand(HandLetters userSelectedHandLetters = null, Action endAction = null, bool quietly = false, bool isRoundInProgress = false)
        {
            if (ClassicClient.CurrentPersonalHandLetters != null
                && !HandLetters.ContainsSameLetters(ClassicClient.CurrentPersonalHandLetters))
            {
                HandLettersChanged(ClassicClient.CurrentPersonalHandLetters, quietly);
            }
            endAction?.Invoke();
        }

        /// <summary>
        /// The hand received from the server becomes the base hand and the hand shown.
        /// </summary>
        private void HandLettersChanged(HandLetters newHandLetters, bool quietly)
        {
            // BaseHandLetters and the shown hand each get their own new HandLetters built from the
            // received one, while TrainingManager is passed the received object itself. The
            // UI-update flag is the inverse of quietly.
            BaseHandLetters = new HandLetters(newHandLetters);
            TrainingManager.UpdateBaseHandLetters(newHandLetters);
            SetHandLettersAndUpdateUi(new HandLetters(newHandLetters), !quietly);
        }

        protected override void UpdateHideListButtonState()
        {
            // Both the button to show and the button to hide are chosen from the same
            // ShouldShowRightHideListButton value.
            var visibleButton = GetHideListButtonToDisplay(ShouldShowRightHideListButton);
            visibleButton.IsVisible = true;
            GetHideListButtonToHide(ShouldShowRightHideListButton).IsVisible = false;
        }

        private void TryCancelCurrentWordInsertionFromEscapeKey()
        {
            // Escape cancels the current insertion offline, or online while the user is playing
            // rather than spectating or waiting for the next game.
            if (!IsInOnlineMode || !CurrentClient.IsSpectatingOrWaitingForNewGame)
            {
                TryCancelCurrentWordInsertion();
            }
        }

        private bool IsInInGameReplay => false;
        /// <summary>
        /// While the lock button is checked, StartNextRoundReceived does not call InitReplay.
        /// BeginGame checks this button at every start.
        /// </summary>
        private bool IsInGameReplayLocked => ReplayLockButton.IsChecked;

        protected override void BeginGame()
        {
            // Starts with no driven game, the client's current container cast to IGameContainer,
            // and a non-quiet start.
            BeginGame(null, (IGameContainer)ClassicClient.CurrentContainer, false, null);
        }

        public override void BeginGame(DrivenGame drivenGame, IGameContainer gameContainer = null, bool quietly = false,
            HandLetters chosenHandLetters = null)
        {
            // The chrono settings are stored before the base start, and only when a container is
            // supplied and the client uses a chrono. The cast assumes that container is a
            // ClassicContainer.
            if (gameContainer != null && ClassicClient.UseChrono)
            {
                var classicGameContainer = (ClassicContainer)gameContainer;
                StoreTimeSettingsInPrefs(classicGameContainer.TimeSettings);
            }
            base.BeginGame(drivenGame, gameContainer, quietly, chosenHandLetters);
            // After the base start, the control buttons are shown and the action buttons follow
            // whose turn it is. The replay lock is then set before any online-only setup runs.
            HandleClassicControlButtonsLayoutVisibility(true);
            UpdateActionsButtons(ClassicClient.IsMyTurnToPlay);
            ReplayLockButton.SetChecked(true, false);
            if (IsInOnlineMode)
            {
                BeginOnlineGame(quietly);
            }
        }

        private void StoreTimeSettingsInPrefs(ClassicTimeSettings timeSettings)
        {
            // Persists the player time and the chrono-enabled flag under their preference keys.
            PreferencesHelper.StoreIntInPrefs(PlayerTimeKey, timeSettings.PlayerTime);
            PreferencesHelper.StoreBooleanInPrefs(IsChronoEnabledKey, timeSettings.IsChronoEnabled);
        }

        public override void GameRetrieved(params string[] progressDialogToDismissId)
        {
            AssertTool.ShouldNotBeCalled();
        }

        protected override string GetSureToQuitGameMessage(bool forceCloseApp)
        {
            // In a free-games match still in progress, the confirmation also includes
            // FreeGamesQuitOrCancelText. For a delayed game that is not closing the app, it asks
            // about returning to the menu. Every other case falls back to the base text.
            if (Connector.IsPlayingFreeGames && ClassicClient.IsGameInProgressAndNotEnded)
            {
                return "Êtes-vous sûr de vouloir quitter le match ?\n\n" + FreeGamesQuitOrCancelText;
            }

            if (!forceCloseApp && ClassicClient != null && ClassicClient.IsDelayedGame)
            {
                return "Êtes-vous sûr de vouloir retourner au menu ?";
            }

            return base.GetSureToQuitGameMessage(forceCloseApp);
        }

        private string GetSureToQuitPositiveButtonText(bool forceCloseApp)
        {
            // Mirrors the delayed-game case of GetSureToQuitGameMessage, so the button label
            // matches the return-to-menu question whenever that question is shown.
            if (!forceCloseApp && ClassicClient != null && ClassicClient.IsDelayedGame)
            {
                return "Retour au menu";
            }
            return "Oui";
        }

        protected override void DoBeforeFinish(bool closeApp = false)
        {
            // The contest timer is stopped before the base teardown runs.
            StopContestTimer();
            base.DoBeforeFinish(closeApp);
            // Skipped when the whole app is closing. It runs only for a local client in online
            // mode.
            if (!closeApp && IsInOnlineMode && CurrentClient != null && CurrentClient.IsLocal)
            {
                // We make sure that the notifSocket is also deconnected so when we go back to the main page,
                // the SearchLocalServer task can actually search for network (since the local server gets killed here)
                DelayTool.DelayUiThreadAction(500, Connector.DisconnectFromLocalServer);
            }
        }

        protected override void EnableMainActionButton(bool enable)
        {
            // The main action maps only to the play button; skip is always passed as disabled
            // here.
            EnablePlaySkipButtons(enable, false);
        }

        public override void MatchIdMessageReceived()
        {
            base.MatchIdMessageReceived();
            // The window title is refreshed after the base class has processed the match id.
            UpdateWindowTitle();
        }

        public override void NewGameStartingReceived()
        {
            // Resets the page for a new game. It leaves any replay and dismisses pending cancel,
            // new-game and set-hand dialogs. It then starts a fresh game before refreshing every
            // layout in turn.
            base.NewGameStartingReceived();
            if (IsInReplay)
            {
                QuitReplay();
            }
            FindDialogById(ASK_CANCEL_GAME_SPEC_DIALOG_ID)?.Dismiss();
            FindDialogById("ask_cancel_game_progress_dialog")?.Dismiss();
            FindDialogById("ask_new_game_progress_dialog")?.Dismiss();
            FindDialogById("set_hand_dialog")?.Dismiss();
            TryHideRoadMapDialog();
            TryHideRoadMapDialog();
            // StartNewGame runs before the buttons and layouts are refreshed, so those refreshes
            // read the new game's state.
            StartNewGame(true, null);
            UpdateCheckWordButtonImage();
            // With (false, true), switch-letters and skip are disabled while play stays enabled
            // until the round actually starts.
            UpdateActionsButtons(false, true);
            UpdateSpectateLayoutVisibility();
            TryResetSpectatePlayersLayout();
            ClearSpecTopWordsList(false);
            ClearHistoryList();
            UpdateOnlineModeResultsLayout();
            UpdateOnlineMenuLayout();
            UpdateReplayLayout();
            // Passes PlatformTool.IsMobile as the reset flag.
            ResetPlayersLayout(PlatformTool.IsMobile);
            UpdateReplayLayoutVisibility();
            UpdateWordBoardScore();
            UpdateWindowTitle();
            UpdateBoardLayout(true);
            if (PlatformTool.IsMobile)
            {
                UpdateNewGameMobileButtons();
            }
        }

        /// <summary>
        /// Extra dictionary information is allowed offline, outside a running game, or while
        /// spectating or waiting for a new game.
        /// </summary>
        public override bool CanConsultAdditionalDictionaryInfo => !IsInOnlineMode || !ClassicClient.IsGameInProgressAndNotEnded ||
                                            ClassicClient.IsSpectatingOrWaitingForNewGame;

        public void TryUnlockAppAfterFreeGames()
        {
            // The connector flag is set before the page closes.
            Connector.IsTryingToUnlockApp = true;
            ClosePage();
        }

        public override void RoomErrorMessageReceived(string errorMessage)
        {
            base.RoomErrorMessageReceived(errorMessage);
            // The error text is followed by a notice that the user will be sent back to the main
            // menu. Pressing OK dismisses the dialog and then closes the page.
            BaseOkDialog dialog =
                BaseOkDialog.NewInstance(errorMessage + "\nVous allez être renvoyé vers le menu principal.", "room_error_dialog", false);
            dialog.SetOkRunnable(() =>
            {
                dialog.Dismiss(">OkButton");
                ClosePage();
            }, "OK");
            ShowDialog(dialog);
        }

        public override void ModifyPlayerTimeReceived(int msOffset)
        {
            // Subtracting moves the round start earlier. For example, an msOffset of 2000 makes
            // RoundStartTimeMs 2000 ms smaller, so any duration measured from it grows by 2000 ms;
            // a negative offset moves it later.
            RoundStartTimeMs -= msOffset;
            UpdateClassicPlayerAllLayoutsTimeAndHighlight();
        }

        public override void StartGameReceived()
        {
            base.StartGameReceived();
            UpdateCheckWordActionButton();
            UpdateBoardLayout(true);
            // Resets the players layout with true on every platform.
            ResetPlayersLayout(true);
            var dialog = (GameStartDialog)FindDialogById(GameStartDialogId);
            // Spectators start the game from the open start dialog, or directly with the client's
            // container and chrono options when no dialog is shown. Players just close the start
            // dialog and the choose-start-player dialog.
            if (CurrentClient.IsSpectating)
            {
                if (dialog == null)
                {
                    BeginGameFromStartDialog(null, ClassicClient.CurrentContainer, ClassicClient.ChronoOptions, false);
                }
                else
                {
                    dialog.StartGame<ClassicContainer, ClassicTimeSettings>();
                }
            }
            else
            {
                dialog?.Dismiss(">OnlineStartGameReceived");
                ChooseStartPlayerDialog?.Dismiss(">OnlineStartGameReceived");
            }

            // Both paths end with the countdown, with GameStartAfterSec converted to milliseconds;
            // for example, 5 seconds gives 5000.
            StartOnlineGameCountDown(GameStartAfterSec * 1000);
        }

        public override void StartNextRoundReceived(int fromTimeMs = -1, bool isServerWaitingForUsToBeReady = false, bool canPlaySound = true)
        {
            if (IsInInGameReplay)
            {
                ((ReplayButton)ReplayFastForwardButton).SetHighlighted(true);
                UpdateReplayButtons(false);
            }
            else
            {
                // The previous round's result is shown before the new round is set up.
                UpdateClassicLastRoundResult();
                // The turn sound is skipped when this call disallows sound or when the server is
                // waiting for our ready signal.
                if (canPlaySound && !isServerWaitingForUsToBeReady)
                {
                    TryPlayMyTurnSound();
                }
                // For spectators, the word on the board is saved and its letters taken back before
                // the base round start. TryReloadSavedWord then tries to re-place it.
                if (ClassicClient.IsSpectatingOrWaitingForNewGame)
                {
                    TemporarySavedWord = TrainingManager.CurrentWord;
                    ClickOnTakeBackAllLettersButton();
                }

                base.StartNextRoundReceived(fromTimeMs, isServerWaitingForUsToBeReady, canPlaySound);
                TryReloadSavedWord();
                // While an in-progress game is loading, the start-of-round buttons and the contest
                // timer are left alone.
                if (!LoadingInProgressGame)
                {
                    UpdateStartRoundActionButtons();
                    // The contest timer starts only when the player, or a spectator, is allowed to
                    // contest.
                    if (ClassicClient.CanPlayerContest || ClassicClient.CanPlayerContestAsSpec)
                    {
                        StartContestTimer();
                    }
                }



                // Readiness is acknowledged only after the round has been set up locally and only
                // when the server asked for it.
                if (isServerWaitingForUsToBeReady)
                {
                    ClassicClient.PlayerReadyForNextRound();
                }
                UpdateClassicPlayerAllLayoutsTimeAndHighlight();
                ClearAndTryUpdateSpecTopWordsList();
                ClearAndTryUpdateHistoryList();
                // The replay is re-initialised each round only while the lock button is unchecked.
                if (!IsInGameReplayLocked)
                {
                    InitReplay(false);
                }
            }
        }

        public override void DrawnLettersReceived(string playerId)
        {
            // The hand refresh runs only for our own draw. The switch-letters count below is
            // refreshed for every player's draw.
            if (playerId.Equals(CurrentClient.PlayerId))
            {
                base.DrawnLettersReceived(playerId);
                // Players, or spectators following this player, take back placed letters, refill
                // from the server hand and rebuild the training state.
                if (!CurrentClient.IsSpectatingOrWaitingForNewGame
                     || CurrentClient.IsSpecFollowedPlayer(playerId))
                {
                    ClickOnTakeBackAllLettersButton();

                    FillHand();
                    // BaseHandLetters is rebuilt from the refilled hand before
                    // TrainingManager.Init receives that hand.
                    BaseHandLetters = new HandLetters(HandLetters);
                    // The FIRST_ROUND square state is used only on the first round when the
                    // connector is not Classic; otherwise the state is IDLE.
                    TrainingManager.Init(true, HandLetters, null, StoredMaxPlayedLettersNumber,
                        TrainingManager.UpdateWordType.NONE,
                        IsFirstRound
                        && !Connector.IsClassic ? TrainingManager.PreviouslySelectedSquareState.FIRST_ROUND
                        : TrainingManager.PreviouslySelectedSquareState.IDLE);
                }
                UpdateOnlineModeScoresLayout();
                UpdateStartRoundActionButtons();
                ((BaseDialog)CurrentReliquateDialog)?.OnConfigurationChanged();
                SetHandLettersControlButtonsVisible(true);
                UpdateHandLettersControlButtons();
                UpdateMoreMenuItemsLayout();
                UpdateAboveHandReliquate();
                UpdateCheckWordButtonImage();
                UpdateButtonsState();
            }

            UpdateSwitchLettersButtonLettersNumber();
        }

        private void TryReloadSavedWord()
        {
            // The saved word is re-placed only when it exists, the opponent still has letters, and
            // our time has not expired.
            if (TemporarySavedWord != null
                && !ClassicClient.MyTurnWhileOtherPlayerHasNoMoreLetter
                && !ClassicClient.HasMyTimeExpired)
            {
                // Walks the board from the saved starting square. An occupied square must hold the
                // word's letter at the same index, while a free square is accepted. The walk stops
                // at the board edge, at the word's end, or on the first mismatch. For example, a
                // saved "CHAT" matches if its second square is free or holds H, and fails if that
                // square holds O.
                var squareMove = new SquareMove(TemporarySavedWord.StartingSquare);
                var match = true;
                int idx = 0;
                do
                {
                    if (!Board.IsFree(squareMove) && idx < TemporarySavedWord.Word.Length && Board.GetBoardLetter(squareMove).Letter != TemporarySavedWord.Word[idx])
                    {
                        match = false;
                    }
                    else
                    {
                        squareMove.GoNext();
                        idx++;
                    }
                } while (squareMove.IsValid && idx < TemporarySavedWord.Word.Length && match);
                // On a mismatch nothing is placed and the board keeps the round's state.
                if (match)
                {
                    // The letters returned by InitFromWord are removed from the hand, and then the
                    // updated squares are redrawn.
                    IEnumerable<char> lettersToRemove = TrainingManager.InitFromWord(this, Board, -1, TemporarySavedWord,
                        HandLetters, StoredGameSettings, StoredOdsNum, TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, ShouldOptimizeFirstRoundScore);
                    HandLetters.RemoveLetters(lettersToRemove);
                    UiUpdateAfterLetterAdd(TrainingManager.UpdatedSquares, false);
                }
            }
        }

        private static void TryPlayMyTurnSound()
        {
            // There is no sound once our time has expired. A separate sound plays when the
            // opponent has no letters left.
            if (ClassicClient.IsMyTurnToPlay && !ClassicClient.HasMyTimeExpired)
            {
                if (ClassicClient.MyTurnWhileOtherPlayerHasNoMoreLetter)
                {
                    PlayNoMoreLettersSound();
                }
                else
                {
                    PlayMyTurnSound();
                }
            }
        }

        private void UpdateActionsButtons(bool enable, bool? enablePlayButton = null)
        {
            // enablePlayButton defaults to enable. Passing it separately keeps play enabled while
            // switch and skip are off, as NewGameStartingReceived does with (false, true).
            if (enablePlayButton == null)
            {
                enablePlayButton = enable;
            }
            EnableSwitchLettersButton(enable);
            EnablePlaySkipButtons((bool)enablePlayButton, enable);
            UpdateSwitchLettersButtonLettersNumber();
            UpdateCheckWordActionButton();
            UpdateContestButton();
            if (PlatformTool.IsMobile) { UpdateMobileActionButtonsVisibility(); }
        }

        private void TryDisplayOpponentHasNoLettersMessage()
        {
            if (ClassicClient.MyTurnWhileOtherPlayerHasNoMoreLetter)
            {
                // Shown only when it is our turn while the other player has run out of letters.
                ShowToast("Votre adversaire n'a plus de lettres", true, true, true);
            }
        }


        private void UpdateStartRoundActionButtons()
        {
            // Play and switch need our turn, time left, and no player out of letters. Skip, or the
            // shared mobile button, stays enabled for the whole of our turn.
            bool enable = ClassicClient.IsMyTurnToPlay && !ClassicClient.SomePlayerHasNoMoreLetters
                         && !ClassicClient.HasMyTimeExpired;
            EnableSwitchLettersButton(enable);
            EnablePlaySkipButtons(enable, ClassicClient.IsMyTurnToPlay);
            UpdateSwitchLettersButtonLettersNumber();
            UpdateCheckWordActionButton();
            UpdateContestButton();
            if (PlatformTool.IsMobile) { UpdateMobileActionButtonsVisibility(); }
        }

        public override void GameEndedReceived(bool endedJustNow)
        {
            bool gameEndedDisplayedInReplayLocked = false;
            // With the replay unlocked, only the replay controls move: fast-forward is highlighted
            // and ReplayRoundNumber is set to one less than CurrentPlayedRoundNum. With the replay
            // locked, the full end-of-game handling below runs.
            if (gameEndedDisplayedInReplayLocked || !IsInGameReplayLocked)
            {
                ((ReplayButton)ReplayFastForwardButton).SetHighlighted(true);
                if (!gameEndedDisplayedInReplayLocked)
                {
                    ReplayRoundNumber = ClassicClient.CurrentPlayedRoundNum - 1;
                }
                UpdateReplayButtons(false);
            }
            else
            {
                UpdateClassicLastRoundResult();
                // The last result is shown and the end of game is checked before the base
                // end-of-game handling.
                CheckEndGame(">GameEndedReceived", true, true);
                base.GameEndedReceived(endedJustNow);
                if (!LoadingInProgressGame)
                {
                    // After the game ends, play stays enabled for players, except on a non-local
                    // client against a bot. Skip is disabled.
                    bool enableButton = !CurrentClient.IsSpectatingOrWaitingForNewGame && (!ClassicClient.IsAgainstBot || ClassicClient.IsLocal);
                    EnablePlaySkipButtons(enableButton, false);
                    if (PlatformTool.IsMobile) { UpdateMobileLayoutsVisibility(); }

                }
                UpdateClassicPlayerAllLayoutsTimeAndHighlight();
                if (PlatformTool.IsMobile) { UpdateEndGameMobileButtons(); }
                // The page closes only when the game ended at this moment through our own forfeit,
                // not when an already forfeited game is loaded.
                if (endedJustNow && ClassicClient.AmIForfeit)
                {
                    // Close the board, as we are no longer wanting to play the game
                    ClosePage();
                }
            }
        }

        public bool IsMatchLayoutDisplayed
        {
            get
            {
                // Outside delayed games, the match layout shows when the game has ended and no
                // replay runs, or when no game is in progress. Delayed games show it only when no
                // game is in progress.
                if (!ClassicClient.IsDelayedGame)
                {
                    return (ClassicClient.IsGameEnded && !IsInReplay) || !ClassicClient.IsGameInProgress;
                }
                return !ClassicClient.IsGameInProgress;
            }
        }

        protected override void UpdateOnlineModeScoresLayout()
        {
            bool matchLayoutDisplayed = IsMatchLayoutDisplayed;
            OnlineModeScoresLayout.IsVisible = matchLayoutDisplayed;
            // Update players infos (names and scores)
            if (matchLayoutDisplayed)
            {
                // Names and scores come from the base class only while the layout is visible.
                // Colours, states and scores below are refreshed either way.
                base.UpdateOnlineModeScoresLayout();
            }

            // Winners are computed only for ended games; otherwise null reaches
            // GetGameResultPlayerState.
            List<string> winnersPlayersIds = ClassicClient.IsGameEnded ?
                   ClassicClient.GetWinnerPlayersIds() : null;
            foreach (PersistentPlayerInfo<ClassicOnlinePlayer> player in ClassicClient.PersistentGamePlayersInfos.Values)
            {
                // Color
                ClassicPlayersLayout.UpdateColor(player.Id, CurrentClient.GetPlayerColor(player.Id));
                // Player state
                DesktopRoadMapDialog.GameResultPlayerState resultState = DesktopRoadMapDialog
                .GetGameResultPlayerState(winnersPlayersIds, player.Id, ClassicClient.IsForfeit(player.Id));
                ClassicPlayersLayout.UpdatePlayerState(player.Id, player.PlayerGameState, resultState);
                // Score
                int replayRoundNum = IsInReplay ? ReplayRoundNumber - 1 :
                -1;
                ClassicPlayersLayout.UpdateScore(player.Id, (int)CurrentClient.GetScore(player.Id, replayRoundNum));
                // Player nickname and avatar
                ClassicPlayersLayout.UpdatePlayer(player.Id);
            }
            // Update pre-game state
            if (PlatformTool.IsMobile && !ClassicClient.IsGameInProgress)
            {
                foreach (GameRoomPlayer gameRoomInfo in ClassicClient.GameRoomPlayers.Values)
                {
                    ClassicPlayersLayout.UpdatePreGameState(gameRoomInfo.PlayerId, gameRoomInfo.IsReadyToPlay);
                }
            }
        }
        protected override OnlinePlayer GetOnlineModeMatchLayoutPlayerFromId(string playerId)
        {
            // "virtual_mm" is the id added by GetOnlineModeScoresSortedPlayingPlayers for
            // matchmaking games with no invited player. Instead of being looked up, it maps to a
            // newly instantiated matchmaking player.
            if (!playerId.Equals("virtual_mm"))
            {
                return base.GetOnlineModeMatchLayoutPlayerFromId(playerId);
            }
            //Display the matchmaking virtual adversary
            var matchmakingPlayer = ClassicOnlinePlayer.InstantiateMatchmakingPlayer();
            return matchmakingPlayer;
        }

        protected override PlayerState? GetOnlineLayoutPlayerState(string playerId)
        {
            // Delayed games always report READY_TO_PLAY for every player.
            if (!ClassicClient.IsDelayedGame)
            {
                return base.GetOnlineLayoutPlayerState(playerId);
            }
            return PlayerState.READY_TO_PLAY;
        }

        public IOnlinePlayer GetOnlinePlayerFromId(string playerId)
        {
            return ClassicClient.GetOnlinePlayerFromId(playerId);
        }

        protected override IEnumerable<string> GetOnlineModeScoresSortedPlayingPlayers
        {
            get
            {
                List<string> playersIds = new List<string>();
                // Delayed games list our id first, then the invited player. If there is no invited
                // player in a matchmaking game, the virtual opponent takes that place.
                if (ClassicClient.IsDelayedGame)
                {
                    playersIds.Add(ClassicClient.Id);
                    if (ClassicClient.InvitedDgPlayerId != null)
                    {
                        playersIds.Add(ClassicClient.InvitedDgPlayerId);
                    }
                    else if (ClassicClient.IsMatchmakingGame)
                    {
                        playersIds.Add("virtual_mm");
                    }
                }
                else
                {
                    List<ClassicOnlinePlayer> players = new List<ClassicOnlinePlayer>();
                    foreach (GameRoomPlayer player in CurrentClient.GameRoomPlayers.Values)
                    {
                        // Spectators and players waiting for the next game are left out.
                        if (!CurrentClient.GameRoomPlayers[player.PlayerId].IsSpectatingOrWaitingForNewGame)
                        {
                            players.Add((ClassicOnlinePlayer)GetOnlinePlayerFromId(player.PlayerId));
                        }
                    }

                    // The remaining players are ordered by the client's comparer, and only their
                    // ids are returned.
                    players.Sort(ClassicClient.BuildPlayersOrderComparer());
                    playersIds = players.Select(player => player.Id).ToList();
                }
                return playersIds;
            }
        }

        protected override string OnlineModeScoresLayoutTitle => "Match";

        protected override void StartUserPlay(int fromTimeMs = -1)
        {
            // Topping layouts and control buttons are prepared before the base start. The
            // turn-dependent buttons and the opponent toast follow it.
            ToppingPage.HandleStartUserPlayWordsLayouts(this);
            HandleClassicControlButtonsLayoutVisibility(true);
            base.StartUserPlay(fromTimeMs);
            UpdateStartRoundActionButtons();
            TryDisplayOpponentHasNoLettersMessage();
        }

        private void HandleClassicControlButtonsLayoutVisibility(bool setVisible)
        {
            // The layout shows only when asked and when the hand's top control buttons may be
            // displayed.
            ClassicControlButtonsLayout.IsVisible = setVisible && CanDisplayHandLettersTopControlButtons;
            // Disable control buttons HandLetters
            if (TopLeftAndHandAndTopRightContainerLayout != null)
            {
                // The sort and shuffle buttons can only be switched off here: with setVisible
                // true, each keeps its current enabled state.
                TopLeftAndHandAndTopRightContainerLayout.SortLettersButton.IsButtonEnabled = setVisible && TopLeftAndHandAndTopRightContainerLayout.SortLettersButton.IsButtonEnabled;
                TopLeftAndHandAndTopRightContainerLayout.ShuffleLettersButton.IsButtonEnabled = setVisible && TopLeftAndHandAndTopRightContainerLayout.ShuffleLettersButton.IsButtonEnabled;
            }
        }

        private void EnableSwitchLettersButton(bool enable)
        {
            EnableActionButton(GetSwitchLettersButton, enable);
        }

        private void EnablePlaySkipButtons(bool enablePlayButton, bool enableSkipButton)
        {
            // Desktop has separate play and skip buttons. Mobile shares one button, enabled if
            // either action is allowed; for example, (false, true) still enables it.
            if (PlatformTool.IsDesktop)
            {
                EnableActionButton(GetPlayButton, enablePlayButton);
                EnableActionButton(GetSkipRoundButton, enableSkipButton);
            }
            else
            {
                EnableActionButton(GetPlayButton, enablePlayButton || enableSkipButton);
            }
        }

        private void UpdateCheckWordActionButton()
        {
            // Checking a word is allowed offline, when the settings permit the dictionary, while
            // spectating, or outside a running game.
            bool enable = !IsInOnlineMode || ClassicClient.Settings.CanConsultDictionary
                                        || CurrentClient.IsSpectatingOrWaitingForNewGame
                                        || !CurrentClient.IsGameInProgress;
            if (PlatformTool.IsMobile)
            {
                CheckWordMobileButton.IsButtonEnabled = enable;
            }
            else
            {
                EnableActionButton(CheckWordActionButton, enable);
            }
        }

        private void UpdateContestButton()
        {
            // Delayed games hide the contest button entirely.
            if (ClassicClient.IsDelayedGame)
            {
                if (GetContestButton != null)
                {
                    GetContestButton.IsVisible = false;
                }
            }
            else
            {
                // Otherwise the button follows the client's contest rule and is disabled while the
                // game is paused. Its text is reset whenever the player cannot contest.
                EnableActionButton(GetContestButton, ClassicClient.ShouldEnableContestButton && !IsGameInPause);
                if (!ClassicClient.CanPlayerContest)
                {
                    ResetContestButtonText();
                }
            }
        }

        /// <summary>
        /// Returns the desktop contest control or its mobile counterpart.
        /// </summary>
        private IContestActionButton GetContestButton =>
         !PlatformTool.IsMobile ? (IContestActionButton)ContestButton : ContestMobileButton;

        private IActionButton GetPlayButton =>
            !PlatformTool.IsMobile ? (IActionButton)PlayButton : PlaySkipMobileButton;

        /// <summary>
        /// On mobile, play and skip both resolve to PlaySkipMobileButton, which is why
        /// EnablePlaySkipButtons merges the two flags there.
        /// </summary>
        private IActionButton GetSkipRoundButton =>
            !PlatformTool.IsMobile ? (IActionButton)SkipRoundButton : PlaySkipMobileButton;

        private ISwitchLettersActionButton GetSwitchLettersButton =>
            !PlatformTool.IsMobile ? (ISwitchLettersActionButton)SwitchLettersButton : SwitchLettersMobileButton;

        private IButton GetShuffleLettersButton => !PlatformTool.IsMobile ?
            ShuffleLettersButton : ShuffleLettersMobileButton;

        private IButton GetSortLettersButton => !PlatformTool.IsMobile ?
            SortLettersButton : SortLettersMobileButton;

        private IButton GetTakeBackLastLetterButton => !PlatformTool.IsMobile ?
            TakeBackLastLetterButton : TakeBackLastLetterMobileButton;

        private static void EnableActionButton(IActionButton button, bool enable)
        {
            button.SetEnabled(enable);
        }

        private void UpdateSwitchLettersButtonLettersNumber()
        {
            // During a game the count is the number of letters left in the bag. Otherwise it is
            // the size of the full base letter set, for example before any game starts.
            int lettersNumber = ClassicClient != null && ClassicClient.IsGameInProgress ? ClassicClient.InBagLettersNumbers : BaseLettersPull.GetBase.Count;
            GetSwitchLettersButton.SetLettersNumber(lettersNumber);
        }

        protected override int GetTopLayoutNegativeValue => 0;
    
    }
}
