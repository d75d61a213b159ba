/*
 * Part of the Classic game page: it handles adjourning a game, classic replay, the display of the
 * letters still to come, the in-game menu actions and a few keyboard and layout overrides.
 * Adjournment goes through three steps. TryAskAdjournGame and AskAdjournGame pause the game, show
 * a progress dialog and send the request. The server's answer then arrives in
 * DeclineAdjournGameMessageReceived or AdjournGameMessageReceived, which find the pending dialogs
 * by id and dismiss them. Replay never undoes a round: GoToReplayRoundNumber rebuilds the board
 * from stored round results through InitReplay and UpdateReplayWordAndLetters, then refreshes the
 * UI once. ReplayRoundNumber, HandLetters and Board are the state these methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Classic.connection;
using Classic.dialogs;
using Classic.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Classic.pages
{
    public partial class ClassicPage : BoardPage, IToppingAndClassicLayout
    {

        /// <summary>
        /// Handles another player's adjournment proposal. The game must not already be paused and
        /// must not be a delayed game. A full pause (false) also disables the action buttons. Any
        /// confirmation dialog this user had opened for their own proposal is closed before the
        /// incoming proposal is shown.
        /// </summary>
        public override void AskAdjournGameMessageReceived(string playerId)
        {
            AssertTool.AssertIsTrue(!IsGameInPause);
            AssertTool.AssertIsTrue(!ClassicClient.IsDelayedGame);
            PauseGame(false);
            FindDialogById(ASK_ADJOURN_GAME_CONFIRMATION_DIALOG_ID)?.Dismiss();
            ShowAdjournGameDialog(playerId);
        }

        /// <summary>
        /// Builds the proposal dialog. A null playerId gives a generic sender, and spectators get
        /// an impersonal sentence. Spectators get a dialog id that the decline and adjourn handlers
        /// below dismiss, and only a button that leaves the page, since they have no vote. Players
        /// get decline and accept buttons. Each button sends the answer through ClassicClient and
        /// then closes the dialog.
        /// </summary>
        private void ShowAdjournGameDialog(string playerId = null)
        {
            var message = $"{(playerId != null ? GetOnlinePlayerFromId(playerId).CompleteName : "Un joueur")}{(ClassicClient.IsSpectating ? "" : " vous")} propose d'ajourner la partie.\n" +
                $"La partie sera ainsi mise en pause, et pourra être reprise sous {72.ToString()}h.";
            var dialogId = ClassicClient.IsSpectating ? ASK_ADJOURN_GAME_SPEC_DIALOG_ID : "ask_adjourn_game_dialog";
            var dialog = SimpleAskDialog.NewInstance(this, "Ajournement de la partie", message, dialogId);
            if (ClassicClient.IsSpectating)
            {
                dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Retourner au menu", ClosePage);
            }
            else
            {
                dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Décliner", () =>
                {
                    ClassicClient.DeclineAdjournGame();
                    dialog.Dismiss(">NegativeButton");
                });
                dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Accepter", () =>
                {
                    ClassicClient.AcceptAdjournGame();
                    dialog.Dismiss(">PositiveButton");
                });
            }
            ShowDialog(dialog);
        }

        /// <summary>
        /// Closes the proposer's progress dialog and the spectators' proposal dialog. The game is
        /// expected to be paused here because both proposing and receiving a proposal pause it. A
        /// full resume restores the start-of-round buttons. The player who declined gets no toast
        /// about their own refusal.
        /// </summary>
        public override void DeclineAdjournGameMessageReceived(string playerId)
        {
            FindDialogById("ask_adjourn_game_progress_dialog")?.Dismiss();
            FindDialogById(ASK_ADJOURN_GAME_SPEC_DIALOG_ID)?.Dismiss();
            AssertTool.AssertIsTrue(IsGameInPause);
            ResumeGame(false);
            if (!ClassicClient.PlayerId.Equals(playerId))
            {
                ShowToast($"{GetOnlinePlayerFromId(playerId).TruncatedName} a refusé l'ajournement de la partie");
            }
        }

        /// <summary>
        /// Announces that the game is adjourned. The deadline is the local time now plus 72 hours,
        /// formatted as day/month followed by hours and minutes with a literal "h" between them.
        /// Spectators and users waiting for a new game get an impersonal wording; players are
        /// addressed directly.
        /// </summary>
        public override void AdjournGameMessageReceived()
        {
            string newMsg;
            var adjournEndDate = DateTime.Now;
            adjournEndDate = adjournEndDate.AddHours(72d);
            var adjournEndFormattedDate = adjournEndDate.ToString("dd/MM à HH'h'mm");
            if (ClassicClient.IsSpectatingOrWaitingForNewGame)
            {
                newMsg = $"La partie a été ajournée, elle pourra donc être reprise sous {72.ToString()}h, " +
                          $"soit jusqu'au {adjournEndFormattedDate}.";
            }
            else
            {
                newMsg = $"La partie est ajournée, vous pourrez donc la reprendre sous {72.ToString()}h, " +
                          $"soit jusqu'au {adjournEndFormattedDate}.";
            }

            // Any dialog still pending from the proposal is closed first, so only the final notice
            // remains; that notice's only button leaves the page.
            FindDialogById("ask_adjourn_game_progress_dialog")?.Dismiss();
            FindDialogById(ADJOURN_OR_END_GAME_SPEC_DIALOG_ID)?.Dismiss();
            FindDialogById(ASK_ADJOURN_GAME_SPEC_DIALOG_ID)?.Dismiss();

            var dialog = BaseOkDialog.NewInstance(newMsg, "ajourned_game_dialog");
            dialog.SetOkRunnable(ClosePage, "Retourner au menu");
            ShowDialog(dialog);
        }

        /// <summary>
        /// The base call always receives true for movedToCloneRoom, whatever value arrives. The
        /// page then handles the entry as a successful backup-game join and reinitialises itself
        /// with Init(false).
        /// </summary>
        public override void PlayerEnteredInGameRoom(string gameRoomName, bool movedToCloneRoom)
        {
            base.PlayerEnteredInGameRoom(gameRoomName, true);
            JoinBackupGameSuccessedMessageReceived();
            Init(false);
        }

        /// <summary>
        /// onlyTime true pauses just the clock. A full pause also disables the action buttons so no
        /// move can be sent while paused.
        /// </summary>
        protected override void PauseGame(bool onlyTime)
        {
            base.PauseGame(onlyTime);
            if (!onlyTime)
            {
                UpdateActionsButtons(false);
            }
        }

        /// <summary>
        /// Mirrors PauseGame: a full resume restores the buttons of a round start rather than the
        /// state held before the pause.
        /// </summary>
        protected override void ResumeGame(bool onlyTime)
        {
            base.ResumeGame(onlyTime);
            if (!onlyTime)
            {
                UpdateStartRoundActionButtons();
            }
        }

        protected override void UpdateReplayLayout()
        {
            // nothing to do
        }

        /// <summary>
        /// The number of rounds comes from the client's total rather than from any page state.
        /// </summary>
        protected override int RoundsNumber => ClassicClient.TotalRoundsNumber;

        /// <summary>
        /// After the base end-of-game update, this hides the classic controls and clears the player
        /// highlight. The second argument to UpdateActionsButtons is true only for a participant,
        /// not for a spectator or a user waiting for a new game.
        /// </summary>
        protected override void UpdateEndGameUi()
        {
            base.UpdateEndGameUi();
            HandleClassicControlButtonsLayoutVisibility(false);
            UpdateActionsButtons(false, !ClassicClient.IsSpectatingOrWaitingForNewGame);
            ClassicPlayersLayout.HighlightPlayer(null);
            UpdateReplayLayoutVisibility();
            ToppingPage.SwitchBestWordLayoutStyle(this, true);
        }

        /// <summary>
        /// The page-specific controls and word layouts are switched to the ended state before the
        /// base handling runs.
        /// </summary>
        protected override void GameEndedJustNow(string stackTrace)
        {
            HandleClassicControlButtonsLayoutVisibility(false);
            UpdateActionsButtons(false, !ClassicClient.IsSpectatingOrWaitingForNewGame);
            ToppingPage.HandleGameEndedJustNowWordsLayouts(this);
            base.GameEndedJustNow(stackTrace);
        }

        /// <summary>
        /// Replay is only possible once the game has ended. Going back is allowed outside replay,
        /// which enters it, or from round 2 onward. Going forward needs ReplayRoundNumber &lt;=
        /// CurrentPlayedRoundNum. For example, with 10 played rounds, replay round 10 can still go
        /// forward, but round 11 cannot. Each button is null-checked because a layout may not
        /// contain it. The lock button is always hidden.
        /// </summary>
        protected override void UpdateReplayButtons(bool forceHide = false)
        {
            var canReplayGoBack = ClassicClient.IsGameEnded && (!IsInReplay || ReplayRoundNumber > 1);
            var canReplayGoForward = ClassicClient.IsGameEnded && IsInReplay && ReplayRoundNumber <= ClassicClient.CurrentPlayedRoundNum;
            if (ReplayFastBackwardButton != null) ReplayFastBackwardButton.IsButtonEnabled = canReplayGoBack;
            if (ReplayBackwardButton != null) ReplayBackwardButton.IsButtonEnabled = canReplayGoBack;
            if (ReplayForwardButton != null) ReplayForwardButton.IsButtonEnabled = canReplayGoForward;
            if (ReplayFastForwardButton != null) ReplayFastForwardButton.IsButtonEnabled = canReplayGoForward;
            if (TopWordsMobileButton != null) TopWordsMobileButton.IsButtonEnabled = canReplayGoForward;
            if (ReplayLockButton != null) ReplayLockButton.IsVisible = false;
        }

        /// <summary>
        /// These use new, not override, so they hide the base members and apply only when the page
        /// is accessed as ClassicPage.
        /// </summary>
        public new double HandLettersIncreasedScale => 1.4;
        public new double HandLettersBaseScale => 1.1;
        
        /// <summary>
        /// Exactly one of the two reliquate displays is visible: the layout above the hand when the
        /// option is on, and the bag button otherwise. On mobile, the button shows the number of
        /// remaining letters, and the popup is refilled and then re-measured because its content
        /// changed.
        /// </summary>
        public override void UpdateAboveHandReliquate()
        {
            base.UpdateAboveHandReliquate();
            OverallHandReliquateLayout.IsVisible = IsReliquateAlwaysDisplayed;
            TopLeftAndHandAndTopRightContainerLayout.SetBagReliquateButtonVisible(!IsReliquateAlwaysDisplayed);
            if (PlatformTool.IsMobile)
            {
                ReliquateMobileButton?.UpdateText(GetStillLetters().Count.ToString());
                if (MobileReliquatePopupLayout != null)
                {
                    MobileReliquatePopupLayout.UpdateReliquate(GetStillLetters());
                    AdjustReliquatePopupHeightAndLocation();
                }
            }
        }

        /// <summary>
        /// The value is stored in preferences so it survives restarts. It defaults to true, meaning
        /// the expanded letter-by-letter view.
        /// </summary>
        private static bool IsHandReliquateExpanded
        {
            get => PreferencesHelper.GetBooleanFromPrefs("is_hand_reliquate_expanded_key", true);
            set => PreferencesHelper.StoreBooleanInPrefs("is_hand_reliquate_expanded_key", value);
        }

        public override bool IsReliquateAlwaysDisplayed
        {
            get => IsOptionEnabled(OptionsMenuItem.ALWAYS_DISPLAY_RELIQUATE);
        }

        /// <summary>
        /// The text of the remaining letters. The collapsed form is three lines of counts. The
        /// expanded form lists the letters on V, C and J lines.
        /// </summary>
        protected override string DisplayableReliquate {
            get
            {
                List<char> stillLetters = GetStillLetters();
                // Sorting puts identical letters next to each other, which the grouping loops
                // below depend on.
                stillLetters.Sort();
                string displayed = "";

                int vowelsNumber = LettersHelper.GetVowelsNumber(stillLetters);
                int consonantsNumber = LettersHelper.GetConsonantsNumber(stillLetters);
                int jokersNumber = LettersHelper.GetJokersNumber(stillLetters);

                if (!IsHandReliquateExpanded)
                {
                    displayed += $"{"Voyelles"} ({vowelsNumber.ToString()})\n";
                    displayed += $"{"Consonnes"} ({consonantsNumber.ToString()})\n";
                    displayed += $"{"Jokers"} ({jokersNumber.ToString()})";
                }
                else
                {
                    string vowelsString = "";
                    string consonantsString = "";
                    string jokersString = "";

                    char previousChar = ' ';
                    foreach (char letter in stillLetters.Where(letter => LettersHelper.IsVowel(letter)))
                    {
                        if (previousChar != ' ')
                        {
                            if (previousChar != letter)
                            {
                                vowelsString += "   ";
                            }
                            else
                            {
                                vowelsString += "";
                            }
                        }
                        vowelsString += letter.ToString();
                        previousChar = letter;
                    }

                    previousChar = ' ';
                    // Letters counted as expensive are left off the consonant line and placed on
                    // the jokers line instead.
                    foreach (char letter in stillLetters.Where(letter => LettersHelper.IsConsonant(letter) && !LettersHelper.IsExpensiveLetter(letter)))
                    {
                        if (previousChar != ' ')
                        {
                            if (previousChar != letter)
                            {
                                consonantsString += "   ";
                            }
                            else
                            {
                                consonantsString += "";
                            }
                        }
                        consonantsString += letter.ToString();
                        previousChar = letter;
                    }

                    // Jokers are shown as question marks separated by one space, so 2 jokers give
                    // "? ?". The 70 spaces that follow push the expensive letters well to the
                    // right of them, each letter preceded by two spaces.
                    for (int i = 0; i < jokersNumber; i++)
                    {
                        jokersString += (i > 0 ? " " : "") + "?";
                    }
                    for (int i = 0; i < 70; i++)
                    {
                        jokersString += " ";
                    }
                    foreach (char letter in stillLetters.Where(LettersHelper.IsExpensiveLetter))
                    {
                        jokersString += "  " + letter.ToString();
                    }

                    displayed += $"{"V"} ({vowelsNumber.ToString()}) : {vowelsString}\n";
                    displayed += $"{"C"} ({consonantsNumber.ToString()}) : {consonantsString}\n";
                    displayed += $"{"J"} ({jokersNumber.ToString()}) : {jokersString}";
                }
                return displayed;
            }
        }

        /// <summary>
        /// With fromStart, replay restarts at round 1 on an empty board and loads that round's
        /// hand. Otherwise only the round number jumps to the current played round, and the board
        /// is left as it is.
        /// </summary>
        private void InitReplay(bool fromStart)
        {
            // The board must hold no temporary or followed word before the replay state is
            // rebuilt.
            TryResetFollowedPlayerAndCleanEnteredWord();

            ReplayRoundNumber = fromStart ? 1 : ClassicClient.CurrentPlayedRoundNum;
            if (fromStart)
            {
                ResetBoard();
                UpdateReplayWordAndLetters(ReplayRoundNumber, new HashSet<Square>());
            }
        }

        private void LockReplay(bool isLocked)
        {
            // nothing to do
        }

        /// <summary>
        /// Refreshes every view that depends on the replay round. squaresToUpdate limits the board
        /// refresh to the squares changed by the last step. The spectator players layout is
        /// refreshed only while still in replay.
        /// </summary>
        private void UpdateReplayUi(IEnumerable<Square> squaresToUpdate = null)
        {
            SetGameEndedTextViewVisible(false);
            UpdateBoardUi(squaresToUpdate);
            UpdateHandUi();
            UpdateMoreMenuItemsLayout();
            UpdateReplayTopLeftAndRightValues();
            UpdateAboveHandReliquate();
            UpdateReplayButtons();
            UpdateOnlineModeScoresLayout();
            UpdateReplayPlayersTimeUi();
            UpdateSpectateLayoutVisibility();
            if (IsInReplay)
            {
                TryUpdateSpectatePlayersLayout();
            }
        }

        /// <summary>
        /// Recomputes each clock as it stood at the start of the replayed round, from rounds 1 to
        /// ReplayRoundNumber-1. A player's time starts at PlayerTime seconds in milliseconds. Each
        /// of their rounds subtracts its duration and adds 60000 ms when that round triggered the
        /// additional minute, never dropping below 0.
        /// </summary>
        private void UpdateReplayPlayersTimeUi()
        {
            int iterationsNumber = ReplayRoundNumber - 1;
            string highlightedPlayerId = PlatformTool.IsMobile ? ClassicClient.Id : null;
            int timeTotalMs = ClassicClient.TimeSettings.PlayerTime * 1000;
            foreach (PersistentPlayerInfo<ClassicOnlinePlayer> player in ClassicClient.PersistentGamePlayersInfos.Values)
            {
                if (ClassicClient.UseChrono)
                {
                    int playerTimeMs = timeTotalMs;
                    for (int i = 1; i <= iterationsNumber; i++)
                    {
                        ClassicRoundResult roundResult = ClassicClient.RoundsResults[i];
                        if (roundResult.PlayerId.Equals(player.Id))
                        {
                            playerTimeMs = Math.Max(0, playerTimeMs - roundResult.TimeMs + (roundResult.AdditionalMinuteTriggered ? 60000 : 0));
                        }
                    }
                    var additionalMinuteReached = ClassicClient.HasAdditionalMinuteBeenTriggered(player.Id, iterationsNumber);
                    // One second is added, then the value is clamped to 60000 ms once the
                    // additional minute is reached, or to the full time otherwise. For example,
                    // with PlayerTime 600 and rounds of 200000 and 150000 ms, the result is 251000
                    // ms.
                    playerTimeMs = playerTimeMs + 1000;
                    var time = (long) MathTool.MinMax(0, playerTimeMs, additionalMinuteReached ? 60000 : timeTotalMs);
                    ClassicPlayersLayout.UpdateTime(ClassicClient.IsDelayedGame, !ClassicClient.IsGameInProgress, player.Id, time, additionalMinuteReached, ClassicClient.IsMyTurnToPlay, ClassicClient.CurrentPlayedRoundNum);
                }
                // On mobile the user's own id is always highlighted. On desktop the first player
                // for whom ShouldHighlightPlayer holds is highlighted, or no one. This runs even
                // without a chrono.
                if (highlightedPlayerId == null)
                {
                    highlightedPlayerId = ShouldHighlightPlayer(player.Id, ReplayRoundNumber) ? player.Id : null;
                }
            }
            ClassicPlayersLayout.HighlightPlayer(highlightedPlayerId);
        }

        /// <summary>
        /// The round number is decremented before the base call. At the end of the game, the
        /// training manager is put back into its ended state.
        /// </summary>
        public override void QuitReplay()
        {
            ReplayRoundNumber--;
            if (IsTheEndOfGame)
            {
                TrainingManager.SetGameEndedState();
            }
            if (PlatformTool.IsMobile)
            {
                HideMobileReplayTopWords(true);
            }
            base.QuitReplay();
        }

        /// <summary>
        /// With zero iterations, the current round's word is applied in leaving mode (word on the
        /// board, last result, current personal hand). Round 0 changes nothing. Other counts go
        /// through the base path.
        /// </summary>
        protected override void TryGoToLastReplayRound(int iterationsNumber)
        {
            if (iterationsNumber == 0)
            {
                ISet<Square> squaresToSelect = new HashSet<Square>();
                if (ReplayRoundNumber > 0)
                {
                    UpdateReplayWordAndLetters(ReplayRoundNumber, squaresToSelect, true);
                }
            }
            else
            {
                base.TryGoToLastReplayRound(iterationsNumber);
            }
        }

        /// <summary>
        /// After an ended game the last-round result layout is removed. During a game it is
        /// refreshed instead, together with scores, clocks, highlight and spectator lists.
        /// </summary>
        protected override void UpdateQuitReplayUi()
        {
            base.UpdateQuitReplayUi();
            if (ClassicClient.IsGameEnded)
            {
                LayoutTool.SetLayoutVisibility(LastRoundResultLayout, ClassicClient.IsGameEnded ? LayoutTool.VisibilityType.GONE : LayoutTool.VisibilityType.VISIBLE);
            }
            else
            {
                UpdateClassicLastRoundResult();
            }
            UpdateOnlineModeScoresLayout();
            UpdateClassicPlayerAllLayoutsTimeAndHighlight();
            TryUpdateSpectatePlayersLayout();
            if (PlatformTool.IsMobile)
            {
                UpdateMobileWordInfoLayout(null);
            }
            TryUpdateSpecHistoryListViewHeight();
        }

        /// <summary>
        /// Without a client there are no remaining letters, which gives zero counts in the
        /// reliquate. Otherwise it returns the full letter pool minus the letters already out of it
        /// from the player's point of view at the replay round.
        /// </summary>
        public override List<char> GetStillLetters()
        {
            if (ClassicClient == null)
            {
                return new List<char>();
            }
            IEnumerable<char> lettersToRemove = ClassicClient.GetLettersPullLettersToRemoveFromPov(ReplayRoundNumber);
            return GetLettersPullWithout(lettersToRemove, true);
        }

        /// <summary>
        /// Moves the replay one round. Going back cannot undo a round, so the board is rebuilt: the
        /// target is the current round minus 1, InitReplay resets to round 1, and the target minus
        /// 1 forward steps follow. For example, going back from round 5 means reset to 1, then
        /// steps to 2, 3 and 4.
        /// </summary>
        protected override void GoToReplayRoundNumber(bool goToNextRound, bool updateChosenWord, bool doEndUpdate, bool isLeavingReplay)
        {
            TryResetFollowedPlayerAndCleanEnteredWord();

            ISet<Square> squaresToUpdate = null;
            if (!goToNextRound)
            {
                int roundNumberToGoTo = ReplayRoundNumber - 1;
                InitReplay(true);
                for (int i = 0, iterationsNumber = roundNumberToGoTo - 1; i < iterationsNumber; i++)
                {
                    // Inner steps pass doEndUpdate false, so lists and UI are refreshed once at
                    // the end rather than after each step.
                    GoToReplayRoundNumber(true, i == 0, false, isLeavingReplay);
                }
            }
            else
            {
                // Going forward applies only the new round and collects its changed squares for a
                // partial board refresh. Going back leaves squaresToUpdate null.
                ReplayRoundNumber++;
                squaresToUpdate = new HashSet<Square>();
                UpdateReplayWordAndLetters(ReplayRoundNumber, squaresToUpdate, isLeavingReplay);
            }
            if (doEndUpdate)
            {
                ReplayRoundUpdated();
                UpdateReplayUi(squaresToUpdate);
            }
        }

        /// <summary>
        /// Round-dependent lists are cleared and refilled after each replay move so they match the
        /// shown round.
        /// </summary>
        private void ReplayRoundUpdated()
        {
            ClearAndTryUpdateSpecTopWordsList();
            ClearAndTryUpdateHistoryList();
        }

        /// <summary>
        /// Applies only to spectators, users waiting for a new game, or an ended game. The list is
        /// cleared either way but restarted only when it is on screen.
        /// </summary>
        private void ClearAndTryUpdateSpecTopWordsList()
        {
            if (ClassicClient.IsSpectatingOrWaitingForNewGame || ClassicClient.IsGameEnded)
            {
                ClearSpecTopWordsList(IsDisplayingReplayTopWordsList);
                if (IsDisplayingReplayTopWordsList)
                {
                    StartUpdateSpecTopWordsList();
                }
            }
        }

        /// <summary>
        /// Mobile checks its top-words layout; desktop checks the selected spectate tab.
        /// </summary>
        private bool IsDisplayingReplayTopWordsList
        {
            get
            {
                return PlatformTool.IsMobile ? IsMobileTopWordsLayoutDisplayed : SpectateTab == SpectateTabType.TOP_WORDS;
            }
        }

        /// <summary>
        /// Desktop only, with the same audience rule as the top-words list. The history is rebuilt
        /// only when its tab is selected.
        /// </summary>
        private void ClearAndTryUpdateHistoryList()
        {
            if (PlatformTool.IsDesktop)
            {
                if (ClassicClient.IsSpectatingOrWaitingForNewGame || ClassicClient.IsGameEnded)
                {
                    ClearHistoryList();
                    if (SpectateTab == SpectateTabType.HISTORY)
                    {
                        TryUpdateHistoryLayout();
                    }
                }
            }
        }

        /// <summary>
        /// Stops following a player when one is followed. Otherwise it takes back every letter
        /// placed on the board into the hand.
        /// </summary>
        private void TryResetFollowedPlayerAndCleanEnteredWord()
        {
            if (CurrentClient.SpecFollowedPlayerId != null)
            {
                ChangeFollowedPlayer(null);
            }
            else
            {
                ClickOnTakeBackAllLettersButton(null, TrainingManager.UpdateWordType.NONE);
            }
        }

        /// <summary>
        /// In a normal replay step to round N, the board receives the word of round N-1, provided
        /// it was validated and not rightly contested. The last result shows round N-1 and the hand
        /// becomes round N's hand, so the board shows the state just before round N is played.
        /// </summary>
        private void UpdateReplayWordAndLetters(int roundNum, ISet<Square> squaresToUpdate, bool isLeavingReplay = false)
        {
            var roundRes = (ClassicRoundResult)CurrentClient.GetRoundResults(roundNum);
            if (isLeavingReplay)
            {
                // When leaving replay, round N's own word is placed as well, and the hand returns
                // to the player's current letters.
                ReplayInsertWordOnBoard(roundRes, squaresToUpdate);
                UpdateLastRoundResult(roundRes);
                HandLetters = new HandLetters(ClassicClient.CurrentPersonalHandLetters);
            }
            else
            {
                if (roundNum > 1)
                {
                    var roundRes2 = (ClassicRoundResult)CurrentClient.GetRoundResults(roundNum - 1);
                    if (roundRes2.HasWordBeenValidated && !roundRes2.HasBeenRightlyContested)
                    {
                        // HandLetters still holds the previous step's hand here, because the
                        // assignment below comes after this call. NewHandTable therefore matches
                        // the hand the word was played from.
                        Board.AddWord(roundRes2.BuildNewWord, HandLetters != null ? HandLetters.NewHandTable : new Dictionary<char, int>(), false, squaresToUpdate, false, StoredOdsNum, VocLevel.ADULT);
                    }
                    UpdateLastRoundResult(roundRes2);
                }
                else
                {
                    // Round 1 has no previous result. Mobile clears it, while desktop makes it
                    // INVISIBLE so it keeps its space.
                    if (PlatformTool.IsMobile)
                    {
                        UpdateLastRoundResult(null);
                    }
                    else
                    {
                        LayoutTool.SetLayoutVisibility(LastRoundResultLayout, LayoutTool.VisibilityType.INVISIBLE);
                    }
                }
                HandLetters = new HandLetters(roundRes.HandLetters);
            }
        }

        /// <summary>
        /// The hand is set to this round's hand before AddWord so that NewHandTable comes from the
        /// hand the word was built from.
        /// </summary>
        private void ReplayInsertWordOnBoard(ClassicRoundResult roundResult, ISet<Square> squaresToUpdate)
        {
            HandLetters = new HandLetters(roundResult.HandLetters);
            if (roundResult.HasWordBeenValidated && !roundResult.HasBeenRightlyContested)
            {
                Board.AddWord(roundResult.BuildNewWord, HandLetters != null ? HandLetters.NewHandTable : new Dictionary<char, int>(), false, squaresToUpdate, false, StoredOdsNum, VocLevel.ADULT);
            }
        }

        protected override UserWordsListSource CreateUserWordsListAdapter(SolutionsList wordsList, bool hasTemporaryUserWord)
        {
            return UserWordsListSource.NewInstance(wordsList, hasTemporaryUserWord);
        }

        /// <summary>
        /// The play button and, on mobile, its mobile counterpart follow every change to the
        /// validate button.
        /// </summary>
        public override void UpdateValidateButtonState()
        {
            base.UpdateValidateButtonState();
            UpdatePlayButtonState();
            if (PlatformTool.IsMobile)
            {
                UpdateMobilePlayButtonState();
            }
        }

        private void UpdatePlayButtonState()
        {
            // Once the game has ended, the play button turns into a restart button with its own
            // icon and label.
            var imageSourceName = TrainingManager.State == State.GAME_ENDED ? "restart_game_icon" : "play_icon";
            var imageTextName = TrainingManager.State == State.GAME_ENDED ? "Rejouer" : "Jouer";
            PlayButtonImage.ImageSourceName = imageSourceName;
            PlayButtonLabel.Text = imageTextName;
        }

        protected override string GetSearchingForWordValidateButtonImage()
        {
            // The validate background differs depending on whether a word is currently being
            // formed.
            return TrainingManager.CurrentWord != null ? "validate_button_background" : "validate_without_word_button_background";
        }

        /// <summary>
        /// Classic's own entries of the in-game menu, each shown when its action is possible.
        /// </summary>
        protected override void AddAdditionalMoreMenuItems(List<Pair<MoreMenuItem, string>> items)
        {
            // The order of the additions below is the order of the menu. Abandon, forced abandon
            // and the delayed-games entry appear only in online mode; the other entries depend
            // only on their own flags.
            if (IsInOnlineMode && ClassicClient.CanAbandonGame)
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.ABANDON_GAME, "Abandonner la partie"));
            if (IsInOnlineMode && CanMakeOpponentAbandonGame)
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.MAKE_OPPONENT_ABANDON_GAME, "Forcer l'abandon de l'adversaire"));
            if (CanCancelGame)
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.CANCEL_GAME, "Proposer l'annulation de la partie"));
            if (CanAdjournGame)
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.ADJOURN_GAME, "Proposer l'ajournement de la partie"));
            if (CanCancelPreviousClassicRound)
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.CANCEL_PREVIOUS_ROUND, "Annuler le coup précédent"));
            if (IsInOnlineMode && ShouldAddDelayedGamesMenuItem)
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.DELAYED_GAMES, "Parties en différé"));
        }

        /// <summary>
        /// Maps each Classic menu item to its confirmation flow; any other item is handled by the
        /// base page.
        /// </summary>
        protected override EventHandler GetMoreMenuButtonClickEvent(MoreMenuItem moreMenuItem)
        {
            switch (moreMenuItem)
            {
                case MoreMenuItem.ABANDON_GAME:
                    return (sender, args) => TryAbandonGame();
                case MoreMenuItem.MAKE_OPPONENT_ABANDON_GAME:
                    return (sender, args) => TryMakeOpponentAbandonGame();
                case MoreMenuItem.CANCEL_GAME:
                    return (sender, args) => TryAskCancelGame();
                case MoreMenuItem.ADJOURN_GAME:
                    return (sender, args) => TryAskAdjournGame();
                case MoreMenuItem.CANCEL_PREVIOUS_ROUND:
                    return (sender, args) => TryCancelPreviousClassicRound();
                case MoreMenuItem.DELAYED_GAMES:
                    return (sender, args) => TryDisplayDelayedGamesDialog();
            }
            return base.GetMoreMenuButtonClickEvent(moreMenuItem);
        }

        private void TryAbandonGame()
        {
            // The dialog opens only when TryDisplayMaintenanceMessage returns true.
            if (TryDisplayMaintenanceMessage(ClassicClient.Settings.IsRanked, GlobalMatchAction.LEAVE_GAME, ClassicClient.IsDelayedGame, true))
            {
                var dialog = SimpleAskDialog.NewInstance(this, "Êtes-vous sûr de vouloir abandonner ?\nVotre adversaire gagnera la partie et vous reviendrez au menu principal.", "ask_forfeit_dialog", true);
                dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler");
                dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Abandonner", () =>
                {
                    // The round time is measured when the user confirms, not when the dialog
                    // opens. For example, 12.5 s after the round start this gives 12500 ms.
                    var roundTimeMs = (int)(TimeUtils.CurrentTickTimeMillis() - RoundStartTimeMs);
                    AbandonGame(roundTimeMs);
                });
                ShowDialog(dialog);
            }
        }

        private void TryCancelPreviousClassicRound()
        {
            BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, "Êtes-vous sûr de vouloir annuler le coup précédent ?", "ask_cancel_previous_round_dialog", true);
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Retour");
            dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Annuler le coup préc.", CancelPreviousClassicRound);
            ShowDialog(dialog);
        }

        /// <summary>
        /// The menu is closed before the request is sent.
        /// </summary>
        private void CancelPreviousClassicRound()
        {
            CloseMenuLayout();
            ClassicClient.CancelPreviousRound();
        }

        private void TryMakeOpponentAbandonGame()
        {
            BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, "Êtes-vous sûr de forcer l'abandon de votre adversaire ?\nVous gagnerez par forfait.", "ask_make_opponent_ff_dialog", true);
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler");
            dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Forcer l'abandon", MakeOpponentAbandonGame);
            ShowDialog(dialog);
        }

        private void AbandonGame(int roundTimeMs)
        {
            CloseMenuLayout();
            ClassicClient.TryAbandonGame(ClassicClient.PlayerId, roundTimeMs, false);
        }

        private void MakeOpponentAbandonGame()
        {
            CloseMenuLayout();
            ClassicClient.MakeOpponentAbandonGame();
        }

        private void TryAskCancelGame()
        {
            // Uses the same gate as abandoning. In free games the dialog cancels the game outright
            // rather than proposing it, and it adds the free-games warning.
            if (TryDisplayMaintenanceMessage(ClassicClient.Settings.IsRanked, GlobalMatchAction.LEAVE_GAME, ClassicClient.IsDelayedGame, true))
            {
                var message = "Êtes-vous sûr de vouloir proposer l'annulation de la partie ?\nAucun vainqueur ne sera déclaré.";
                if (Connector.IsPlayingFreeGames)
                {
                    message = $"Êtes-vous sûr de vouloir annuler la partie ?\n\n{FreeGamesQuitOrCancelText}";
                }
                BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, message, ASK_CANCEL_GAME_CONFIRMATION_DIALOG_ID, true);
                dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Retour");
                dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, Connector.IsPlayingFreeGames ? "Annuler la partie" : "Proposer", AskCancelGame);
                ShowDialog(dialog);
            }
        }

        /// <summary>
        /// Text between // markers, like the other dialog texts here. A remaining count of zero or
        /// less announces the last free game; otherwise the count is passed to
        /// TextTool.HandlePlural.
        /// </summary>
        private static string FreeGamesQuitOrCancelText
        {
            get
            {
                return $"//Attention :// {(SecurityTool.StillFreeGamesToPlayNumber <= 0 ? "cette partie est votre dernière partie gratuite." : $"il vous restera //{TextTool.HandlePlural(SecurityTool.StillFreeGamesToPlayNumber, "partie", "gratuite")}//.")}";
            }
        }

        /// <summary>
        /// Delayed games are not paused while a cancel request is pending. Other games are fully
        /// paused before the request is sent.
        /// </summary>
        private void AskCancelGame()
        {
            AssertTool.AssertIsTrue(!IsGameInPause);
            if (!ClassicClient.IsDelayedGame)
            {
                PauseGame(false);
            }
            ClassicClient.AskCancelGame();
        }

        private void TryAskAdjournGame()
        {
            BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, $"Êtes-vous sûr de vouloir proposer l'ajournement de la partie ?\nLa partie sera ainsi mise en pause, et vous pourrez la reprendre sous " +
                $"{72.ToString()}h.", ASK_ADJOURN_GAME_CONFIRMATION_DIALOG_ID, true);
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler");
            dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Proposer", AskAdjournGame);
            ShowDialog(dialog);
        }

        /// <summary>
        /// Adjournment is not offered for delayed games. The game is paused and the progress dialog
        /// shown before the request is sent.
        /// </summary>
        private void AskAdjournGame()
        {
            AssertTool.AssertIsTrue(!IsGameInPause);
            AssertTool.AssertIsTrue(!ClassicClient.IsDelayedGame);
            PauseGame(false);
            ShowDialog(AskAdjournGameProgressDialog.NewInstance());
            ClassicClient.AskAdjournGame();
        }

        private void TryDisplayDelayedGamesDialog()
        {
            ShowDialog(DelayedGamesListDialog.NewInstance());
        }

        /// <summary>
        /// Static list of keyboard shortcuts, shown in a wide dialog.
        /// </summary>
        protected override void ShowShortcutsDialog()
        {
            string msg = "";
            msg += $"//Général//\n";
            msg += $"      //Entrée// pour valider le mot\n";
            msg += $"      //Ctrl+A// pour trier les lettres alphabétiquement\n";
            msg += $"      //Ctrl+E// pour mélanger les lettres\n";
            msg += $"      //Échap// pour remettre dans la main toutes les lettres du mot posé et désélectionner la case de départ\n";
            msg += $"      //Ctrl+Backspace// pour effacer tout le mot en gardant la case de départ sélectionnée\n";
            msg += $"      //Espace// pour changer l'orientation de la case de départ\n";
            msg += $"      //Maj+lettre// pour forcer l'utilisation du joker si présent (par exemple pour rentrer D(E)CRETA au lieu de DECR(E)TA)\n";
            msg += $"      //F7// pour afficher la fenêtre de vérification de mot (lorsque disponible)\n";
            msg += $"      //F9// pour ouvrir la feuille de route\n";
            msg += $"      //F10// pour ouvrir la feuille de match\n";
            msg += $"      //Tab// pour poser à nouveau sur le plateau le meilleur mot trouvé\n";
            ShowDialog(BaseOkDialog.NewInstanceWide(this, "Raccourcis clavier", msg, "shortcuts_explanation_dialog"));
        }

        public override void SavingDone(bool isRoundEnd)
        {
            // nothing to do
        }

        /// <summary>
        /// The base handler runs first. If it does not handle Enter, the game is not paused and no
        /// menu is open, Enter clicks the main button and counts as handled.
        /// </summary>
        protected override bool EnterKeyPressed(bool isCtrlKeyPressed)
        {
            var consumed = base.EnterKeyPressed(isCtrlKeyPressed);
            if (!consumed && !IsGameInPause && !IsSomeMenuDisplayed)
            {
                if (TrainingManager.IsEnteringWord && TrainingManager.CurrentWord != null)
                {
                    TryClickOnMainButton(isCtrlKeyPressed);
                }
                else
                {
                    TryClickOnMainButton(isCtrlKeyPressed);
                }
                consumed = true;
            }
            return consumed;
        }

        protected override Color MainLayoutBackgroundColor {
            get
            {
                return ClassicColors.overallBoardBackgroundColor;
            }
        }

        /// <summary>
        /// Returning false reports that the right button of the user words list is not handled on
        /// this page.
        /// </summary>
        public override bool ClickOnUserWordsListRightButton()
        {
            return false;
        }
    }
}
