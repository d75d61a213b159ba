/*
 * Handles the Classic game page's buttons and keys, its spectator and replay panels, the
 * disconnection dialogs and the alert sounds. Enter or the play button checks the word on the
 * board and either shows why it is refused or sends it with the round time through ClassicClient,
 * then advances the page's step. The replay buttons move a replay round number that the history,
 * the spectated hand letters and the top-words search all read. A SpectateTab value picks which
 * spectator panel UpdateSpectateLayoutVisibility shows, and the top words are searched on a worker
 * task, then shown on the UI thread.
 */
using Classic.connection;
using Classic.dialogs;
using Classic.uiutils.spectate;
using Classic.uiutils;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils.spectate;
using TalreLia.uiutils;
using TalreLia.utils.bubble;
using TalreLia.utils;
using Plugin.Maui.Audio;
using TalreLia.Code.uiutils;
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using DG = TalreLia.utils.Logger;

namespace Classic.pages
{
    public partial class ClassicPage : BoardPage, IToppingAndClassicLayout
    {
        protected override void TryDisplayBubbleAfterLetterAdd()
        {
            // The base runs first and may open its own bubble. The save-word hint is then offered
            // only when no bubble is showing, the current word uses at least two letters from the
            // hand and at least one round has been played.
            base.TryDisplayBubbleAfterLetterAdd();

            if (!IsShowingSomeBubble && TrainingManager.CurrentWord.UsedFromHandLettersNumber >= 2 && RoundsNumber >= 1)
                TryDisplaySaveWordBubble();
        }

        protected override void TryClickOnMainButton(bool isCtrlKeyPressed)
        {
            // Enter-key path: it does nothing while a menu is open or while the play button is
            // disabled, so the key cannot play a word the button would not allow.
            if (IsSomeMenuDisplayed == false && GetPlayButton.IsButtonEnabled)
                ClickOnMainButton(true, isCtrlKeyPressed);
        }

        /// <summary>
        /// Plays the word placed on the board. Placement, jokers and length are checked here; with the
        /// manual contest a word not in the list is sent too, with the list of such words, for the
        /// opponent to contest; with the automatic one it is refused.
        /// Once the game has ended the button proposes a new game.
        /// </summary>
        protected override bool ClickOnMainButton(bool fromEnterKey, bool isCtrlKeyPressed = false)
        {
            // The base gets the first chance. The Classic checks run only when the base did not
            // handle the click.
            bool handled = base.ClickOnMainButton(fromEnterKey, isCtrlKeyPressed);
            if (!handled && TrainingManager.State == State.GAME_ENDED)
            {
                TryStartNewGame();
            }
            else if (!handled && TrainingManager.State == State.SEARCHING_FOR_WORD)
            {
                // The order of checks matters. A null word with no letter being dropped means
                // nothing was placed. Placement is checked before the second null test, so
                // reaching "malformed" means letters are on the board but form no word.
                if (!ClassicClient.IsMyTurnToPlay)
                    ShowNotYourTurnToPlayDialog();
                else if (TrainingManager.CurrentWord == null && !TrainingManager.IsDroppingLetters)
                    ShowToast("Vous n'avez posé aucun mot", false);
                else if (!TrainingManager.IsCorrectlyAnchored(Board.FirstRound))
                    ShowToast("Votre mot n'est pas placé correctement", false);
                else if (TrainingManager.CurrentWord == null)
                    ShowToast("Votre mot est malformé", false);
                else if (TrainingManager.CurrentWord.ContainsNotSetJoker())
                    ShowToast("La lettre d'au moins un joker n'est pas spécifiée", false);
                else if (TrainingManager.IsLettersNumberInvalid(StoredGameSettings.MaxPlayedLettersNumber, TrainingManager.CurrentWord))
                    ShowToast("Mots de plus de " + StoredMaxPlayedLettersNumber + " lettres interdits en partie " + StoredGameSettings.GetDisplayName(false, false), false);
                // With the automatic contest no invalid word can be played (the start dialog's help).
                else if (!ClassicClient.IsContestManual && TrainingManager.NotExistingWords.Any())
                    ShowToast(GetInvalidWordsText(TrainingManager.NotExistingWords), false);
                else
                {
                    // The round time is the time elapsed since RoundStartTimeMs. For example, a
                    // round that started at 120000 ms and is played at 134500 ms sends 14500.
                    var roundTimeMs = (int)(TimeUtils.CurrentTickTimeMillis() - RoundStartTimeMs);
                    // The list of words not found is always sent. With the automatic contest the
                    // earlier check makes sure it is empty here.
                    ClassicClient.ValidateWord(TrainingManager.CurrentWord, roundTimeMs, TrainingManager.NotExistingWords.ToList());
                    // The action buttons are disabled before GoToNextStep so the same word cannot
                    // be sent twice while the round moves on.
                    UpdateActionsButtons(false);
                    // Our play stops (the word is validated); the next round starts it again.
                    GoToNextStep();
                    handled = true;
                }
            }
            return handled;
        }

        private void ShowSwitchLettersDialog()
        {
            // The dialog gets the current hand so the player can pick the letters to switch.
            ShowDialog(SwitchHandLettersDialog.NewInstance(HandLetters));
        }

        private void ShowNotYourTurnToPlayDialog()
        {
            // The dialog id lets this dialog be told apart from others by that id.
            ShowDialog(BaseOkDialog.NewInstance("Ce n'est pas votre tour de jouer.", "not_your_turn_to_play_dialog"));
        }

        public override void ClickOnGameEndedLabel()
        {
            // Offline, the label does nothing.
            if (IsInOnlineMode)
                TryShowRoadMapDialog();
        }

        protected override bool CanDisplayHandLettersTopControlButtons
        {
            // These top buttons over the hand are shown only when the app is not running on
            // desktop.
            get { return PlatformTool.IsDesktop == false; }
        }

        protected override void UpdateControlButtonsWidth()
        {
            // Desktop has two buttons on the right side and other platforms have three. Each
            // button gets an equal share of the area minus their margins, and the share is capped
            // at 50.
            var buttonsNumberOnRightSide = PlatformTool.IsDesktop ? 2 : 3;
            // For example, an area 300 wide with a margin thickness of 10 gives (300 - 30) / 3 =
            // 90 on mobile, and Math.Min then lowers it to 50.
            var buttonWidth = (LayoutTool.GetControlsAreaWidthWithoutRightButtons() - HandControlButtonsMargin.HorizontalThickness * buttonsNumberOnRightSide) / buttonsNumberOnRightSide;
            var maxWidth = Math.Min(50, buttonWidth);

            SortLettersButton.WidthRequest = maxWidth;
            ShuffleLettersButton.WidthRequest = maxWidth;
            TakeBackLastLetterButton.WidthRequest = maxWidth;

            // The base runs after the three widths are set, so it works with the updated values.
            base.UpdateControlButtonsWidth();
        }

        private void SwitchLettersButton_OnClicked(object sender, EventArgs e)
        {
            // Without a Classic client (no online game), the click is ignored.
            if (ClassicClient != null)
            {
                if (ClassicClient.IsMyTurnToPlay)
                {
                    // Any word being placed is cancelled first, so its letters are back in the
                    // hand before the switch checks and the dialog.
                    TryCancelCurrentWordInsertion();

                    // A non-null string from CanSwitchLetters is a refusal message to show. Null
                    // means the game settings allow the switch.
                    var switchletterErrorMessage = ClassicClient.CanSwitchLetters(StoredGameSettings);
                    if (switchletterErrorMessage != null)
                    {
                        ShowDialog(BaseOkDialog.NewInstance(switchletterErrorMessage, "switch_letters_error_message_dialog"));
                        return;
                    }

                    // A switch needs a full hand. A hand below its maximum is taken to mean the
                    // bag could not refill it.
                    if (HandLetters.LettersNumber != HandLetters.MaxLettersNumber)
                    {
                        ShowDialog(BaseOkDialog.NewInstance("Il ne reste plus assez de lettres dans le sac pour en échanger.", "switch_letters_error_message_dialog"));
                        return;
                    }

                    // The dialog opens only when TryDisplayMaintenanceMessage returns true. The
                    // ranked flag, the action kind and whether the game is delayed are passed to
                    // it.
                    if (TryDisplayMaintenanceMessage(ClassicClient.Settings.IsRanked, GlobalMatchAction.SwitchLetters, ClassicClient.IsDelayedGame, true))
                        ShowSwitchLettersDialog();
                }
                else
                    ShowNotYourTurnToPlayDialog();
            }
        }

        protected override void TryGoToNextReplayRound()
        {
            // Keyboard shortcut: it steps only when the forward button is enabled, so the key
            // keeps the same limits as the button.
            if (ReplayForwardButton.IsButtonEnabled)
                ReplayNextRoundButton_OnClicked(null, EventArgs.Empty);
        }

        protected override void TryGoToPreviousReplayRound()
        {
            // Same rule as the forward key, based on the backward button's state.
            if (ReplayBackwardButton.IsButtonEnabled)
                ReplayPreviousRoundButton_OnClicked(null, EventArgs.Empty);
        }

        private void ReplayGoToStartButton_OnClicked(object sender, EventArgs e)
        {
            // The order matters: the replay is reset to its start, then the round content is
            // refreshed, then the buttons are refreshed.
            InitReplay(true);
            ReplayRoundUpdated();
            UpdateReplayUi();    // to make the buttons grayed because we are at the beginning
        }

        private void ReplayGoToEndButton_OnClicked(object sender, EventArgs e)
        {
            // Going to the end leaves the replay and shows the live position.
            QuitReplay();
        }

        private void ReplayPreviousRoundButton_OnClicked(object sender, EventArgs e)
        {
            // From the live view, the first "previous" click enters the replay before stepping
            // back.
            if (IsInReplay == false)
                InitReplay(false);

            GoToPreviousReplayRound();
        }

        private void ReplayNextRoundButton_OnClicked(object sender, EventArgs e)
        {
            // The round just before CurrentPlayedRoundNum is the last one that can be replayed.
            // For example, with round 6 being played, a forward click at replay round 5 leaves the
            // replay instead of going to round 6.
            if (IsInReplay && (ReplayRoundNumber == ClassicClient.CurrentPlayedRoundNum - 1))
                QuitReplay();
            else
                GoToNextReplayRound();
        }

        private string GetLastClassicWordScoreResultText(ClassicRoundResult roundResult)
        {
            // Stays null when the round was not validated, switched or skipped, so the caller gets
            // null.
            string text = null;
            var playerName = GetOnlinePlayerFromId(roundResult.PlayerId).TruncatedName;
            var roundDurationText = TimeTool.FormatMsToSecondsAndDs(roundResult.TimeMs);
            // The duration text is added only for games that use the chrono.
            var roundDurationSentence = ClassicClient.UseChrono == false ? "" : (" en " + roundDurationText);

            // The first matching flag wins: validated, then switched, then skipped.
            if (roundResult.HasWordBeenValidated)
                text = "Joué par " + playerName + roundDurationSentence + (roundResult.HasBeenWronglyContested ? " //(contesté)//" : "");
            else if (roundResult.HasLettersBeenSwitched)
            {
                var switchedLettersNumber = roundResult.SwitchedLetters.Count();
                // The plural "s" is added to both words when more than one letter was switched.
                // For example, 3 gives "3 lettres échangées par …" and 1 gives "1 lettre échangée
                // par …".
                text = switchedLettersNumber + " lettre" + (switchedLettersNumber > 1 ? "s" : "") + " échangée" + (switchedLettersNumber > 1 ? "s" : "") + " par " + playerName + roundDurationSentence;
            }
            else if (roundResult.HasRoundBeenSkipped)
                text = "Tour passé par " + playerName + roundDurationSentence;

            return text;
        }

        public LayoutTool.VisibilityType StartUserPlayBestEnteredWordLayoutVisibility
        {
            get
            {
                // Follows the last round result layout: this layout is visible only when that one
                // is.
                if (LastRoundResultLayout.IsVisible == false)
                    return LayoutTool.VisibilityType.INVISIBLE;
                else
                    return LayoutTool.VisibilityType.VISIBLE;
            }
        }

        public LayoutTool.VisibilityType AddLetterBestEnteredWordLayoutVisibility(bool isFirstRound)
        {
            // On the first round the best-entered-word layout stays in place but hidden. On later
            // rounds it is shown.
            if (isFirstRound == true)
                return LayoutTool.VisibilityType.INVISIBLE;
            else
                return LayoutTool.VisibilityType.VISIBLE;
        }

        public LayoutTool.VisibilityType AddLetterLastRoundResultLayoutVisibility(bool isFirstRound)
        {
            // It is the opposite of the best-word layout. On later rounds the value is GONE, not
            // INVISIBLE.
            if (isFirstRound == true)
                return LayoutTool.VisibilityType.VISIBLE;
            else
                return LayoutTool.VisibilityType.GONE;
        }

        /// <summary>
        /// The best-entered-word layout always starts hidden when the spectate layout is set up.
        /// </summary>
        public LayoutTool.VisibilityType InitSpectateLayoutBestEnteredWordLayoutVisibility => LayoutTool.VisibilityType.INVISIBLE;

        /// <summary>
        /// Always false for this page.
        /// </summary>
        public bool IsTalreLiaTopping => false;

        /// <summary>
        /// The word info icon shows offline, during a replay, or while spectating or waiting for a
        /// new game. It is hidden while playing a live online game.
        /// </summary>
        public bool ShouldShowWordInfoIcon => IsInOnlineMode == false || IsInReplay || ClassicClient.IsSpectatingOrWaitingForNewGame;

        private void UpdateReplayLayoutVisibility()
        {
            // The replay buttons are shown only for an online game that has ended.
            ClassicReplayLayout.IsVisible = IsInOnlineMode && ClassicClient.IsGameEnded;
        }

        public void ReconnectionTimeEnded(OnlinePlayer player)
        {
            (FindDialogById("wait_other_player_reconnection_progress_dialog") as WaitingOtherPlayerReconnectionProgressDialog)?.Dismiss("", null);

            // Spectators and players get separate dialog ids, so each kind can be found and
            // dismissed on its own.
            var dialogId = ClassicClient.IsSpectating ? ADJOURN_OR_END_GAME_SPEC_DIALOG_ID : ADJOURN_OR_END_GAME_DIALOG_ID;

            // The spectator text and the player text differ. The "adjourn" choice is mentioned
            // only for unranked games.
            var message = player.TruncatedName + " ne s'est pas reconnecté à temps.\n";
            var isUnrankedGame = ClassicClient.Settings.IsRanked == false;
            if (ClassicClient.IsSpectating)
                message += "Le joueur restant choisit s'il veut terminer " + (isUnrankedGame ? "ou ajourner " : "") + "la partie";
            else
                message += "Voulez-vous terminer la partie (vous serez déclaré vainqueur) " + (isUnrankedGame ? "ou l'ajourner (elle pourra être reprise sous " + (72.ToString()) + "h) " : "") + "?";

            // A spectator only gets a button to go back to the menu. The remaining player gets
            // "Terminer" and, in unranked games, also "Ajourner".
            var dialog = SimpleAskDialog.NewInstance(this, "Déconnexion d'un joueur", message, dialogId);
            if (ClassicClient.IsSpectating)
                dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Retourner au menu", ClosePage);
            else
            {
                // End game
                dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Terminer", () =>
                {
                    // The time between the round start and the start of the pause is passed along
                    // with the forced end of the game.
                    int durationToAdd = (int)(RoundStartPauseTimeMs - RoundStartTimeMs);
                    ClassicClient.ForceEndGameAfterDisconnection(durationToAdd);
                    // Each button dismisses the dialog itself after its action, using a result
                    // string that names the button.
                    dialog.Dismiss(">NegativeButton", null);
                });

                // Adjourn
                if (isUnrankedGame)
                {
                    // Adjourning is offered only when the game is unranked. Ranked games can only
                    // be ended.
                    dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Ajourner", () =>
                    {
                        AdjournGameAfterDisconnection();
                        dialog.Dismiss(">PositiveButton", null);
                    });
                }
            }

            ShowDialog(dialog);
        }

        private void AdjournGameAfterDisconnection()
        {
            // Accepts the adjournment through the client.
            ClassicClient.AcceptAdjournGame();
        }

        public void ReconnectionTimeUpdated(int leftSeconds)
        {
            (FindDialogById("wait_other_player_reconnection_progress_dialog") as WaitingOtherPlayerReconnectionProgressDialog)?.UpdateTimeText(leftSeconds);
        }

        /// <summary>
        /// The Topping helper sets up the word layouts before the base builds the rest of the
        /// spectate layout.
        /// </summary>
        protected override void InitSpectateLayout()
        {
            ToppingPage.HandleInitSpectateLayoutWordsLayouts(this);
            base.InitSpectateLayout();
        }

        public override void BackupGameProblemMessageReceived(string errorMessage)
        {
            base.BackupGameProblemMessageReceived(errorMessage);

            // The server's error text comes after the fixed warning about saving the match.
            var message = "Un problème est survenu lors de la sauvegarde du match.\n" + "Si le match est ajourné, il risque de ne pas pouvoir être continué.\n\n" + errorMessage;
            ShowDialog(BaseOkDialog.NewInstance(message, "backup_game_problem_dialog"));
        }

        public override void NewGameStartsSoonMessageReceived()
        {
            base.NewGameStartsSoonMessageReceived();

            // 10000 ms is formatted as seconds for the countdown shown in the toast.
            ShowToast("Nouvelle partie dans " + TimeTool.FormatMsToSeconds(10000) + "...", true, true, true);
        }

        /// <summary>
        /// Empty override: the base code for this switch does not run for this page.
        /// </summary>
        protected override void SwitchedToWaitingForNewGame()
        {
        }

        protected override void TryUpdateHistoryLayout()
        {
            // In a replay, only rounds before the replay round are listed. For example, replay
            // round 4 lists rounds 1 to 3. Outside a replay, the client's maximum history round is
            // used. A count of zero or less gives an empty list.
            var numberOfRoundsToDisplayInHistory = IsInReplay ? (ReplayRoundNumber - 1) : CurrentClient.MaxHistoryRoundNumToDisplay;
            var classicRoundResults = new System.Collections.Generic.List<ClassicRoundResult>();
            for (int index = 0; index < numberOfRoundsToDisplayInHistory; index++)
            {
                var roundNumber = index + 1;
                // Rounds are numbered from 1, so the index is shifted by one.
                var classicRoundResult = ClassicClient.GetRoundResult(roundNumber);
                classicRoundResults.Add(classicRoundResult);
            }
            UpdateHistoryList(classicRoundResults);
        }

        protected override void UpdateSpectatePlayerLayout(IBaseSpecPlayerLayout specPlayerLayout, OnlinePlayer player)
        {
            // First, call the default update action
            base.UpdateSpectatePlayerLayout(specPlayerLayout, player);

            // Second, update specific information, highlight, etc
            var classicLayout = (ClassicSpecPlayerLayout)specPlayerLayout;

            // The highlight depends on the player and on the replay round.
            var shouldHighlight = ClassicClient.ShouldHighlightPlayer(player.Id, ReplayRoundNumber);
            classicLayout.Highlight(shouldHighlight);

            // This empty hand, sized to the pulled letter count, is the fallback when no letters
            // are found for the player.
            var emptyHandLetters = new HandLetters(ClassicClient.GameSettings.PulledLettersNumber);
            // In a replay, the hand the player had at that replay round is shown. Otherwise the
            // current hand is shown. The result is wrapped in a new HandLetters before the layout
            // gets it.
            var handLetters = new HandLetters(IsInReplay ? ClassicClient.TryGetHandLettersAtRoundNum(player.Id, ReplayRoundNumber, emptyHandLetters) : ClassicClient.TryGetCurrentHandLetters(player.Id, emptyHandLetters));
            classicLayout.UpdateHandLetters(handLetters);
        }

        protected override IBaseSpecPlayerLayout CreateSpecPlayerLayout(OnlinePlayer player)
        {
            // UpdateSpectatePlayerLayout casts to ClassicSpecPlayerLayout, which relies on layouts
            // being created here.
            return new ClassicSpecPlayerLayout(player);
        }

        protected override void UpdateSpecFollowedPlayerId(string playerId)
        {
            base.UpdateSpecFollowedPlayerId(playerId);

            // The hand is cleared first, so the previously followed player's letters do not stay
            // when no letters are found for the new one.
            HandLetters.Clear();

            // A null id means no player is chosen: the player of the replay round, or the player
            // whose turn it is, is used instead.
            var spectatedPlayerId = playerId ?? (IsInReplay ? ClassicClient.GetPlayerAtRound(ReplayRoundNumber) : ClassicClient.PlayerTurn);
            
            var handLetters = IsInReplay ? ClassicClient.TryGetHandLettersAtRoundNum(spectatedPlayerId, ReplayRoundNumber, null) : ClassicClient.TryGetCurrentHandLetters(spectatedPlayerId);
            // With a null fallback, a missing hand leaves the cleared hand as it is.
            if (handLetters != null)
                HandLettersChanged(handLetters, false);
            // The remaining letters shown above the hand are refreshed even when the hand stays
            // empty.
            UpdateAboveHandReliquate();
        }

        protected override bool ShouldOptimizeFirstRoundScore => false;

        public new bool IsTchatExpanded
        {
            // Because of "new", this applies only through a ClassicPage reference. On mobile the
            // flag belongs to this page. Otherwise the BoardPage value is used.
            get { return PlatformTool.IsMobile ? IsMobileTchatExpanded : BoardPage.IsTchatExpanded; }
        }

        private bool IsMobileTchatExpanded { get; set; }

        private void ShowHideMobileTopWords_OnClicked(object sender, EventArgs e)
        {
            ShowHideMobileTopWords();
        }

        private void ShowHideMobileTopWords()
        {
            // Toggles the mobile top-words panel, reading its state from the panel's visibility.
            if (IsMobileTopWordsLayoutDisplayed == true)
                HideMobileReplayTopWords(false);
            else
                ShowMobileReplayTopWords();
        }

        private bool IsMobileTopWordsLayoutDisplayed => MobileTopWordsLayoutVar.IsVisible;

        private void ShowMobileReplayTopWords()
        {
            // The list is first cleared into its "searching" state, then the search starts in the
            // background.
            ClearSpecTopWordsList(true);
            StartUpdateSpecTopWordsList();

            MobileBoardLayoutVar.VerticalOptions = LayoutOptions.Fill;
            MobileBoardLayoutVar.Padding = new Thickness(0, 10);
            // While the panel is shown, the action buttons stay visible only on tablets.
            MobileActionButtonsLayoutVar.IsVisible = PlatformTool.IsTablet;
            MobileTopWordsLayoutVar.IsVisible = true;
            // An expanded chat is collapsed with ClickOnChatButton, which toggles it.
            if (IsTchatExpanded)
                ClickOnChatButton();

            // The board's size and padding changed, so the popup is placed again.
            AdjustReliquatePopupHeightAndLocation();
        }

        private void HideMobileReplayTopWords(bool isLeavingReplay)
        {
            // Refresh the history round because it is wrongly cleared since we first displaying the top words, to force the layout
            if (isLeavingReplay == false)
            {
                // The two calls move to a replay round and then back, with opposite first flags.
                // The first flag depends on whether the replay is at round 1 or earlier, and only
                // the second call passes true as its third argument.
                var shouldSwitchLess = ReplayRoundNumber <= 1;
                GoToReplayRoundNumber(shouldSwitchLess, true, false, false);
                GoToReplayRoundNumber(!shouldSwitchLess, true, true, false);
            }

            // Restores the board and action buttons to their state from before
            // ShowMobileReplayTopWords.
            MobileBoardLayoutVar.VerticalOptions = LayoutOptions.FillAndExpand;
            MobileBoardLayoutVar.Padding = 0;
            MobileActionButtonsLayoutVar.IsVisible = true;
            MobileTopWordsLayoutVar.IsVisible = false;

            AdjustReliquatePopupHeightAndLocation();
        }

        /// <summary>
        /// Static: the players are created once and shared by every page instance.
        /// </summary>
        private static CustomAudioPlayer MyTurnPlayer { get; set; }
        private static CustomAudioPlayer NoMoreLettersPlayer { get; set; }

        protected override void InitAudioPlayers()
        {
            base.InitAudioPlayers();

            // A player is created only when none exists, so the page can be opened again without
            // reloading the sounds.
            if (MyTurnPlayer == null)
                MyTurnPlayer = CustomAudioPlayer.Create("my_turn.mp3");

            if (NoMoreLettersPlayer == null)
                NoMoreLettersPlayer = CustomAudioPlayer.Create("no_more_letters.mp3");
        }

        private static void PlayMyTurnSound()
        {
            // InitAudioPlayers must have run first, because the static player is not null-checked
            // here. The sound plays only when the alerts-sound option is on.
            if (IsOptionEnabled(OptionsMenuItem.ENABLE_ALERTS_SOUND))
                MyTurnPlayer.Play();
        }

        private static void PlayNoMoreLettersSound()
        {
            if (IsOptionEnabled(OptionsMenuItem.ENABLE_ALERTS_SOUND))
                NoMoreLettersPlayer.Play();
        }

        private void HideWordsListButton_OnClicked(object sender, EventArgs e)
        {
            ClickOnHideShowListButton();
        }

        private void SortLettersButton_OnClicked(object sender, EventArgs e)
        {
            ClickOnSortLettersButton();
        }

        private void ShuffleLettersButton_OnClicked(object sender, EventArgs e)
        {
            ClickOnShuffleLettersButton();
        }

        private void TakeBackLastLetterButton_OnClicked(object sender, EventArgs e)
        {
            TakeBackLetter(null, true);
        }

        private void LastEnteredWordInfoButton_OnClicked(object sender, EventArgs e)
        {
            // The word sent is the text of the last-entered-word label.
            ClickOnWordInfoButton(TirageToCheck, LastEnteredWordWordLabelVar.SecureFormattedString.ToString());
        }

        private void SpecPlayersSwitchButton_OnClicked(object sender, EventArgs e)
        {
            // The tab is set before ClickOnSpecPlayersSwitchButton and the visibility update,
            // which read it.
            SpectateTab = SpectateTabType.PLAYERS;
            ClickOnSpecPlayersSwitchButton();
            UpdateSpectateLayoutVisibility();
        }

        private void SpecHistorySwitchButton_OnClicked(object sender, EventArgs e)
        {
            ClickOnSpecHistorySwitchButton();
        }

        private void SpecTopWordsSwitchButton_OnClicked(object sender, EventArgs e)
        {
            ClickOnSpecTopWordsSwitchButton();
        }

        protected override void ClickOnSpecHistorySwitchButton()
        {
            // The history is rebuilt only when coming from another tab, so clicking the tab that
            // is already selected keeps the current list.
            if (SpectateTab != SpectateTabType.HISTORY)
            {
                ClearHistoryList();
                TryUpdateHistoryLayout();
            }

            SpectateTab = SpectateTabType.HISTORY;
            base.ClickOnSpecHistorySwitchButton();
            UpdateSpectateLayoutVisibility();
        }

        /// <summary>
        /// The spectate tabs: BoardPage shows the players or the history; Classic adds the top words
        /// of the followed position.
        /// </summary>
        private enum SpectateTabType { PLAYERS, HISTORY, TOP_WORDS }

        /// <summary>
        /// The players tab is the one selected at first.
        /// </summary>
        private SpectateTabType SpectateTab { get; set; } = SpectateTabType.PLAYERS;

        private void ClickOnSpecTopWordsSwitchButton()
        {
            // Clicking again on the selected tab does nothing, so no new search starts.
            if (SpectateTab != SpectateTabType.TOP_WORDS)
            {
                SpectateTab = SpectateTabType.TOP_WORDS;
                ClearSpecTopWordsList(true);
                StartUpdateSpecTopWordsList();
                UpdateSpectateLayoutVisibility();
            }
        }

        /// <summary>
        /// The words are searched off the UI thread, then shown.
        /// </summary>
        private void StartUpdateSpecTopWordsList()
        {
            // FindSpecWords runs on a thread-pool task. The continuation moves the display of the
            // result to the UI thread, because the list view can only be changed there.
            System.Threading.Tasks.Task.Run(FindSpecWords).ContinueWith(task => PlatformDependant.RunOnUiThread(() => UpdateSpecTopWordsList(task.Result, false)));
        }

        private void UpdateSpecTopWordsListHeight()
        {
            // Called after the chat toggle, which changes the board's height.
            SpecTopWordsListView.UpdateHeight();
        }

        private void ClearSpecTopWordsList(bool isSearching)
        {
            ResetSpecTopWordsSelectedIndex();
            // An empty list is shown. isSearching picks whether the wait label or the "no word"
            // label is shown.
            UpdateSpecTopWordsList(new TalreLia.board.SolutionsList(), isSearching);
        }

        private void ClearHistoryList()
        {
            UpdateHistoryList(new System.Collections.Generic.List<ClassicRoundResult>());
        }

        private void ResetSpecTopWordsSelectedIndex()
        {
            // -1 means no word is selected.
            UpdateSpecTopWordsSelectedIndex(-1);
        }

        private TalreLia.board.SolutionsList FindSpecWords()
        {
            // We display the words on the board, without the pulled letter
            var board = new TalreLia.board.Board(Board);
            // Temporary letters are removed from a copy, so the live board keeps them.
            board.CleanTemporaryLetters();

            // A followed player takes priority. Otherwise the player of the replay round, or the
            // player whose turn it is, is used.
            var spectatedPlayerId = ClassicClient.SpecFollowedPlayerId ?? (IsInReplay ? ClassicClient.GetPlayerAtRound(ReplayRoundNumber) : ClassicClient.PlayerTurn);
            // When the replay round number is above 0, the rack comes from that round, with an
            // empty hand as the fallback. Otherwise the current rack is used.
            var rackLetters = ReplayRoundNumber > 0 ? ClassicClient.TryGetHandLettersAtRoundNum(spectatedPlayerId, ReplayRoundNumber, new TalreLia.board.HandLetters(StoredGameSettings.PulledLettersNumber)) : ClassicClient.GetCurrentHandLetters(spectatedPlayerId);
            // The search uses the stored game settings, the joker flag and the stored word-list
            // number.
            return FindWordsHelper.FindWords(board, rackLetters, StoredGameSettings, StoredIsJokerGame, StoredOdsNum);
        }

        /// <summary>
        /// The spectator panel shows only online: always after the game ends, or during a game that
        /// is in progress while this user is spectating or waiting.
        /// </summary>
        private bool ShouldDisplaySpecLayout => IsInOnlineMode && (ClassicClient.IsGameEnded || (CurrentClient.IsSpectatingOrWaitingForNewGame && CurrentClient.IsGameInProgress));

        protected override void UpdateSpectateLayoutVisibility()
        {
            // Automatically display history, since user can not replay the math otherwise
            if (PlatformTool.IsDesktop && IsInOnlineMode && IsTheEndOfGame && !IsInReplay)
            {
                // On desktop, at the end of an online game outside a replay, the history tab is
                // forced on and rebuilt every time this runs.
                SpectateTab = SpectateTabType.HISTORY;
                ClearHistoryList();
                TryUpdateHistoryLayout();
            }

            // The base sets the players and history layouts first. The top-words tab then
            // overrides them below.
            base.UpdateSpectateLayoutVisibility();
            SpecLayout.IsVisible = ShouldDisplaySpecLayout;
            var isSpecTopWordsLayoutVisible = SpectateTab == SpectateTabType.TOP_WORDS;
            SpecTopWordsLayout.IsVisible = isSpecTopWordsLayoutVisible;
            if (isSpecTopWordsLayoutVisible)
            {
                SpecPlayersLayout.IsVisible = false;
                SpecHistoryLayout.IsVisible = false;
                // The history tab's highlight is cleared while top words are shown.
                SpecHistorySwitchButton.UpdateBackgroundColor(Microsoft.Maui.Graphics.Colors.Transparent);
            }
            // Only the top-words switch gets the selected colour when its tab is shown.
            SpecTopWordsSwitchButton.UpdateBackgroundColor(isSpecTopWordsLayoutVisible ? PlatformDependant.SpectateLayoutSelectedTabColor : Microsoft.Maui.Graphics.Colors.Transparent);
        }

        private void UpdateSpecTopWordsList(TalreLia.board.SolutionsList words, bool isSearching)
        {
            // The list shows only when there are words. The wait layout shows while searching, or
            // when there are no words. For example, an empty list while searching shows "Calcul
            // des solutions...", and an empty list after the search shows "Aucun mot n'est
            // possible".
            SpecTopWordsListView.IsVisible = words.Any();
            SpecTopWordsNoWordOrWaitLayout.IsVisible = isSearching || words.Any() == false;
            SpecTopWordsNoWordOrWaitLabel.Text = isSearching ? "Calcul des solutions..." : "Aucun mot n'est possible";

            SpecTopWordsListView.ItemsSource = TopWordsListSource.NewInstance(words);
            // A new items source always starts with no selection.
            ResetSpecTopWordsSelectedIndex();
        }

        private void UpdateHistoryList(System.Collections.Generic.List<ClassicRoundResult> roundResults)
        {
            // Exactly one of the list and the "Aucun coup joué" layout is visible, depending on
            // whether the list has rounds.
            SpecHistoryListView.IsVisible = roundResults.Any();
            SpecHistoryNoRoundLayout.IsVisible = roundResults.Any() == false;
            SpecHistoryNoRoundLabel.Text = "Aucun coup joué";

            SpecHistoryListView.ItemsSource = HistoryListSource.NewInstance(roundResults);
        }

        private void MoreButton_OnClicked(object sender, EventArgs e)
        {
            OpenMoreMenu();
        }

        private void OptionsButton_OnClicked(object sender, EventArgs e)
        {
            OpenOptionsMenu();
        }

        private void CheckWordActionButton_OnClicked(object sender, EventArgs e)
        {
            // Uses the draw and the word set aside for checking.
            DisplayWordInfo(TirageToCheck, BaseWordToCheck);
        }

        public override void ClickOnChatButton()
        {
            // On mobile, the chat can be refused. In that case the base toggle and the height
            // refresh are skipped.
            var shouldGoOn = true;
            if (PlatformTool.IsMobile)
            {
                // The licence checks apply only when opening the chat. Collapsing an expanded chat
                // is always allowed.
                if (IsMobileTchatExpanded == false && Connector.IsMobileLicencieIdentified == false)
                {
                    shouldGoOn = false;
                    ShowDialog(BaseOkDialog.NewInstance("Le tchat est réservé aux licencié(e)s à la Fédération Française de Scrabble ou à la Fédération Internationale de Scrabble Francophone.", "tchat_reserved_to_licencies_dialog"));
                }
                else if (IsMobileTchatExpanded == false && ClassicClient.IsAgainstNotLicencie)
                {
                    shouldGoOn = false;
                    ShowDialog(BaseOkDialog.NewInstance("Vous ne pouvez pas tchater avec un(e) non-licencié(e).", "cant_tchat_against_not_licencie_dialog"));
                }
                else
                {
                    // The local flag is toggled before base.ClickOnChatButton, so IsTchatExpanded
                    // already reads the new state below.
                    IsMobileTchatExpanded = !IsMobileTchatExpanded;
                }
            }

            if (shouldGoOn)
            {
                // Opening the chat on mobile first closes the top-words panel, so the two are not
                // shown together.
                if (PlatformTool.IsMobile && IsTchatExpanded && IsMobileTopWordsLayoutDisplayed)
                    HideMobileReplayTopWords(false);

                base.ClickOnChatButton();

                // On desktop the chat layout's visibility is set here, from the state after the
                // toggle.
                if (PlatformTool.IsMobile == false)
                    ((TalreLia.uiutils.TchatLayout)TchatLayout).UpdateTchatVisibility(IsTchatExpanded);

                // We have to update the height since we change the height of the board by showing the tchat
                UpdateSpecTopWordsListHeight();
            }

            // Runs even when the chat was refused.
            TryUpdateSpecHistoryListViewHeight();
        }

        private void TryUpdateSpecHistoryListViewHeight()
        {
            // The height is updated only on non-mobile platforms, and only while the history panel
            // can be shown (spectating, waiting, or the game has ended).
            if (PlatformTool.IsMobile == false && ClassicClient != null)
            {
                if (ClassicClient.IsSpectatingOrWaitingForNewGame || ClassicClient.IsGameEnded)
                    SpecHistoryListView?.UpdateHeight();
            }
        }

        private void ReliquatePopupButton_OnClicked(object sender, EventArgs e)
        {
            DisplayReliquatePopupLayout(true);
        }

        private void SpecsPopupButton_OnClicked(object sender, EventArgs e)
        {
            DisplaySpecsPopupLayout(true);
        }

        public override void JoinBackupGameSuccessedMessageReceived()
        {
            base.JoinBackupGameSuccessedMessageReceived();

            // Close Waiting and In Progress dialogs since the game is going on, or came back
            FindDialogById("join_backup_game_progress_dialog")?.Dismiss("", null);
            // Both dialogs are dismissed only if they are open.
            FindDialogById("dg_list_dialog")?.Dismiss("", null);
        }

        private void CheckWordButton_OnAlternativeClicked(object sender, EventArgs e)
        {
            ClickAlternativeOnCheckWordButton();
        }

        private void ClickOutsideReliquatePopup(object sender, EventArgs e)
        {
            DisplayReliquatePopupLayout(false);
        }

        private void ClickOutsideSpecsPopup(object sender, EventArgs e)
        {
            DisplaySpecsPopupLayout(false);
        }

        private void ClassicWordResultInfoButton_OnClicked(object sender, EventArgs e)
        {
            // Valid only in a replay or while spectating or waiting. The assertion checks this.
            AssertTool.AssertIsTrue(IsInReplay || ClassicClient.IsSpectatingOrWaitingForNewGame);

            try
            {
                var currentRoundNum = IsInReplay ? ReplayRoundNumber : ClassicClient.CurrentPlayedRoundNum;
                // In a replay, the draw comes from the round before the replay round. Live, the
                // current round is used if it already has a result, otherwise the previous one is
                // used. For example, round 5 with results only up to round 4 uses round 4.
                var roundTirageIndex = IsInReplay ? currentRoundNum - 1 : (ClassicClient.RoundsResults.ContainsKey(currentRoundNum) ? currentRoundNum : (currentRoundNum - 1));
                // Each space in the rack text becomes '?' before it is sent with the word.
                var handLetters = ClassicClient.RoundsResults[roundTirageIndex].HandLetters.ToString().Replace(" ", "?");

                var wordToSearch = ClassicWordResultWordLabel.SecureFormattedString.ToString();
                ClickOnWordInfoButton(handLetters, wordToSearch);
            }
            catch (Exception exception)
            {
                // Any error from the lookup or the word-info call is logged, and the click does
                // nothing else.
                DG.Log("ClassicWordResultInfoButton_OnClicked error: " + exception);
            }
        }

        private void TryDisplaySaveWordBubble(bool forceDisplay = false)
        {
            // CanDisplayBubble decides whether to show the hint. forceDisplay is passed to it.
            if (CanDisplayBubble(BubbleStep.SAVE_WORD, forceDisplay))
            {
                // The hint mentions the space key only on desktop, and uses a smaller bubble when
                // the screen is not in landscape.
                DisplayBubble(BubbleStep.SAVE_WORD, BestWordsListView, BubblePosition.RIGHT_OPPOSITE, BubbleAlignPosition.CENTER,
                    "Cliquez sur la disquette à droite du mot" + (PlatformTool.IsDesktop ? " ou sur la touche 'espace' de votre clavier" : "") + " si vous voulez le sauvegarder",
                    ScreenTool.IsLandscape() ? BubbleHeightType.NORMAL : BubbleHeightType.SMALL);
            }
        }

        protected override MainLayout MainLayout => MainLayoutVar;

        private CustomStackLayout MobileMainLayout => MobileMainLayoutVar;

        private CustomStackLayout TabletMainLayout => TabletMainLayoutVar;

        private CustomStackLayout DesktopMainLayout => DesktopMainLayoutVar;

        protected override void UpdateTchatVisibility()
        {
            if (PlatformTool.IsMobile)
            {
                // Only mobile needs this: other platforms keep the layout from the base behaviour
                // alone.
                base.UpdateTchatVisibility();

                // The round buttons show only on phones with the chat collapsed. The action
                // buttons show on tablets always, and on phones only when the chat is collapsed.
                MobileRoundButtonsLayoutVar.IsVisible = PlatformTool.IsPhone && IsTchatExpanded == false;
                MobileActionButtonsLayoutVar.IsVisible = PlatformTool.IsPhone == false || IsTchatExpanded == false;

                // The hand and pre-game button layouts are refreshed after the chat state changes.
                UpdateMobileHandLettersLayoutVisibility();
                UpdateMobilePreGameButtonsLayoutVisibility();
            }
        }

        /// <summary>
        /// These overrides give the base page the XAML elements it works with.
        /// </summary>
        protected override Grid MainLeftLayout => MainLeftLayoutVar;
        protected override Grid BoardLayoutContainer => BoardLayoutContainerVar;
        protected override StackLayout BoardLayout => BoardLayoutVar;
        protected override Grid BoardContainerGrid => BoardMainGridVar;
        protected override BoxView BoardRightSeparatorView => BoardRightSeparatorViewVar;
        protected override BoxView BoardTopSeparatorView => BoardTopSeparatorViewVar;
        protected override BoxView ControlsTopSeparatorView => ControlsTopSeparatorViewVar;
        protected override Grid RightButtonsLayout => RightButtonsLayoutVar;
        /// <summary>
        /// This page returns null for the main and chat button slots, so the base gets no element
        /// for them.
        /// </summary>
        protected override CustomImageGridButton MainButton => null;
        protected override CustomImageGridButton CheckWordOrOptionsButton => CheckWordOrOptionsButtonVar;
        protected override CustomImageGridButton ChatButton => null;
        protected override CustomImageGridButton MoreButton => MoreButtonVar;
        protected override CustomImageGridButton HideWordsListLeftButton => HideWordsListLeftButtonVar;
        protected override CustomImageGridButton HideWordsListRightButton => HideWordsListRightButtonVar;
        protected override BestWordsListView BestWordsListView => BestWordsListViewVar;
    }
}
