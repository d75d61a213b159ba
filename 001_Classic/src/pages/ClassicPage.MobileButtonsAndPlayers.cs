/*
 * Builds and refreshes the phone and tablet button rows of the classic game page, plus its players
 * list. InitMobileRoundButtons rebuilds the round-button grid from scratch for one of three cases:
 * a live game, a game that is in progress but ended (replay controls), or no game yet. The action
 * row (contest, play/skip, switch letters, back to menu) is recreated by InitMobileActionButtons,
 * and UpdateMobileActionButtonsVisibility then sets its visibility and spacing from the client.
 * GetMobilePlaySkipButtonState drives both the play/skip label and its click dispatch, so the text
 * shown and the action run agree. SkipRound is the shared end of a pass or a swap: it reports the
 * round time to the client, then disables the actions and moves to the next step.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Classic.connection;
using Classic.dialogs;
using Classic.tools;
using Classic.uiutils;
using Classic.utils;
using TalreLia;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Colors = Microsoft.Maui.Graphics.Colors;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Application = Microsoft.Maui.Controls.Application;
using Color = Microsoft.Maui.Graphics.Color;

namespace Classic.pages
{
    public partial class ClassicPage : BoardPage, IToppingAndClassicLayout
    {
        /// <summary>
        /// Clears the target containers first so that repeated calls never stack children. A phone
        /// uses one grid whose columns are rebuilt here. A tablet splits the buttons between
        /// TabletTchatSpecsAndReliquateButtonsLayoutVar (chat and reliquate) and
        /// TabletRightLayoutVar (one button per row in column 0).
        /// </summary>
        private void InitMobileRoundButtons()
        {
            if (PlatformTool.IsPhone)
            {
                MobileRoundButtonsLayoutVar.Children.Clear();
                MobileRoundButtonsLayoutVar.ColumnDefinitions.Clear();
            }
            else if (PlatformTool.IsTablet)
            {
                TabletRightLayoutVar.Children.Clear();
            }

            // Live game branch. The six Auto columns on a phone hold, in order: chat 0, reliquate
            // 1, separator 2, sort 3, shuffle 4 and take back 5.
            if (ClassicClient.IsGameInProgressAndNotEnded)
            {
                if (PlatformTool.IsPhone)
                {
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnSpacing = ClassicLayoutTool.GetMobileRoundButtonsColumnSpacing(false);
                }
                TchatMobileButton = CreateTchatNewRoundButton();
                // The reliquate button shows the count from GetStillLetters() as its text. For
                // example, 42 letters left gives the label "42". The width is fixed at 70.
                ReliquateMobileButton = CreateNewRoundButton("mobile_reliquate_icon", ClassicColors.newRoundButtonsBackgroundColor, ClassicColors.newRoundButtonsClickedColor, ReliquatePopupButton_OnClicked, width: 70, text: GetStillLetters().Count.ToString());
                View newRoundButtonsSeparator = CreateNewRoundButtonsSeparator();
                (PlatformTool.IsPhone ? MobileRoundButtonsLayoutVar : TabletTchatSpecsAndReliquateButtonsLayoutVar).Add(TchatMobileButton, 0, 0);
                (PlatformTool.IsPhone ? MobileRoundButtonsLayoutVar : TabletTchatSpecsAndReliquateButtonsLayoutVar).Add(ReliquateMobileButton, PlatformTool.IsPhone ? 1 : 3, 0);
                // The separator only goes into the phone grid. On a tablet it is created but never
                // added.
                if (PlatformTool.IsPhone)
                {
                    MobileRoundButtonsLayoutVar.Add(newRoundButtonsSeparator, 2, 0);
                }
                (PlatformTool.IsPhone ? MobileRoundButtonsLayoutVar : TabletRightLayoutVar).Add(SortLettersMobileButton, PlatformTool.IsPhone ? 3 : 0, PlatformTool.IsPhone ? 0 : 2);
                (PlatformTool.IsPhone ? MobileRoundButtonsLayoutVar : TabletRightLayoutVar).Add(ShuffleLettersMobileButton, PlatformTool.IsPhone ? 4 : 0, PlatformTool.IsPhone ? 0 : 3);
                (PlatformTool.IsPhone ? MobileRoundButtonsLayoutVar : TabletRightLayoutVar).Add(TakeBackLastLetterMobileButton, PlatformTool.IsPhone ? 5 : 0, PlatformTool.IsPhone ? 0 : 4);
                // Runs after the hand-letter buttons are placed, so their state is set from the
                // current hand.
                UpdateHandLettersControlButtons();
            }
            else if (ClassicClient.IsGameInProgress)
            {
                // This branch is reached only when the game is in progress but
                // IsGameInProgressAndNotEnded is false, so it holds replay controls. The eight
                // phone columns are: chat 0, reliquate 1, separator 2, fast backward 3, backward
                // 4, forward 5, fast forward 6 and top words 7. The spacing call is passed true
                // here and false in the six-column case.
                if (PlatformTool.IsPhone)
                {
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnSpacing = ClassicLayoutTool.GetMobileRoundButtonsColumnSpacing(true);
                }
                TchatMobileButton = CreateTchatNewRoundButton();
                ReliquateMobileButton = CreateNewRoundButton("mobile_reliquate_icon", ClassicColors.newRoundButtonsBackgroundColor, ClassicColors.newRoundButtonsClickedColor, ReliquatePopupButton_OnClicked, width: 70, text: GetStillLetters().Count.ToString());
                View newRoundButtonsSeparator = CreateNewRoundButtonsSeparator();
                (PlatformTool.IsPhone ? MobileRoundButtonsLayoutVar : TabletTchatSpecsAndReliquateButtonsLayoutVar).Add(TchatMobileButton, 0, 0);
                (PlatformTool.IsPhone ? MobileRoundButtonsLayoutVar : TabletTchatSpecsAndReliquateButtonsLayoutVar).Add(ReliquateMobileButton, PlatformTool.IsPhone ? 1 : 3, 0);
                if (PlatformTool.IsPhone)
                {
                    MobileRoundButtonsLayoutVar.Add(newRoundButtonsSeparator, 2, 0);
                }
                (PlatformTool.IsPhone ? MobileRoundButtonsLayoutVar : TabletRightLayoutVar).Add(ReplayFastBackwardMobileButton, PlatformTool.IsPhone ? 3 : 0, PlatformTool.IsPhone ? 0 : 1);
                (PlatformTool.IsPhone ? MobileRoundButtonsLayoutVar : TabletRightLayoutVar).Add(ReplayBackwardMobileButton, PlatformTool.IsPhone ? 4 : 0, PlatformTool.IsPhone ? 0 : 2);
                (PlatformTool.IsPhone ? MobileRoundButtonsLayoutVar : TabletRightLayoutVar).Add(ReplayForwardMobileButton, PlatformTool.IsPhone ? 5 : 0, PlatformTool.IsPhone ? 0 : 3);
                (PlatformTool.IsPhone ? MobileRoundButtonsLayoutVar : TabletRightLayoutVar).Add(ReplayFastForwardMobileButton, PlatformTool.IsPhone ? 6 : 0, PlatformTool.IsPhone ? 0 : 4);
                (PlatformTool.IsPhone ? MobileRoundButtonsLayoutVar : TabletRightLayoutVar).Add(TopWordsMobileButton, PlatformTool.IsPhone ? 7 : 0, PlatformTool.IsPhone ? 0 : 5);
                // Sets the replay buttons' state once they are in place.
                UpdateReplayButtons();
            }
            else
            {
                // No game in progress. Four phone columns: chat (Auto), check word (Auto), a Star
                // filler, then specs (Auto). The filler pushes the specs button to the right edge,
                // and the spacing is a fixed 14.
                if (PlatformTool.IsPhone)
                {
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    MobileRoundButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    MobileRoundButtonsLayoutVar.ColumnSpacing = 14;
                }
                // On a tablet only the chat button is added in this case. Specs and check word are
                // phone only.
                TchatMobileButton = CreateTchatNewRoundButton();
                (PlatformTool.IsPhone ? MobileRoundButtonsLayoutVar : TabletTchatSpecsAndReliquateButtonsLayoutVar).Add(TchatMobileButton, 0, 0);
                if (PlatformTool.IsPhone)
                {
                    // The specs button text starts as the current spectator count.
                    // UpdateSpecsMobileButton keeps it current afterwards.
                    SpecsMobileButton = CreateNewRoundButton("mobile_spec_icon", ClassicColors.newRoundButtonsBackgroundColor, ClassicColors.newRoundButtonsClickedColor, SpecsPopupButton_OnClicked, width: 70, text: ClassicClient.SpecsCount.ToString());
                    MobileRoundButtonsLayoutVar.Add(SpecsMobileButton, 3, 0);
                }

                if (PlatformTool.IsPhone)
                {
                    // Check word also subscribes an alternative click handler, which
                    // CreateNewRoundButton wires to AlternativeClicked.
                    CheckWordMobileButton = CreateNewRoundButton("mobile_check_word_icon", ClassicColors.newRoundButtonsBackgroundColor, ClassicColors.newRoundButtonsClickedColor, CheckWordActionButton_OnClicked, alternativeClickButtonAction: CheckWordButton_OnAlternativeClicked);
                    MobileRoundButtonsLayoutVar.Add(CheckWordMobileButton, 1, 0);
                }
            }

            // Runs after every branch, so the chat and specs buttons get their state even when
            // they were just recreated.
            UpdateTchatButton();
            UpdateSpecsMobileButton();
        }

        /// <summary>
        /// A thin vertical rule, 1 wide and 24 high, centred vertically. It divides the chat and
        /// reliquate buttons from the rest of the phone row.
        /// </summary>
        private static View CreateNewRoundButtonsSeparator()
        {
            return new BoxView
            {
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 24,
                WidthRequest = 1,
                BackgroundColor = Color.FromArgb("F2F2F2")
            };
        }

        /// <summary>
        /// The button is enabled only when at least one spectator is present. For example, a count
        /// of 0 disables it and shows "0", while 3 enables it and shows "3". The null check covers
        /// pages where no specs button has been created.
        /// </summary>
        private void UpdateSpecsMobileButton()
        {
            var specsCount = ClassicClient.SpecsCount;
            if (SpecsMobileButton != null)
            {
                SpecsMobileButton.IsButtonEnabled = specsCount > 0;
                SpecsMobileButton.UpdateText(specsCount.ToString());
            }
        }

        /// <summary>
        /// Static factory used for every icon round button. Clicked is always wired.
        /// AlternativeClicked is wired only when a handler is given. Width defaults to NaN and text
        /// to null, and both are passed unchanged to NewRoundButton.
        /// </summary>
        public static NewRoundButton CreateNewRoundButton(string iconName, Color backgroundColor, Color clickedColor, EventHandler buttonAction, double width = Double.NaN, string text = null,
            EventHandler alternativeClickButtonAction = null)
        {
            var roundButton = new NewRoundButton(iconName, backgroundColor, clickedColor, text, width);
            roundButton.Clicked += buttonAction;
            if (alternativeClickButtonAction != null)
            {
                roundButton.AlternativeClicked += alternativeClickButtonAction;
            }
            return roundButton;
        }

        /// <summary>
        /// The chat button is its own type. UpdateTchatUnreadMessageIndicator later drives its
        /// new-message marker.
        /// </summary>
        private TchatNewRoundButton CreateTchatNewRoundButton()
        {
            var tchatButton = new TchatNewRoundButton();
            tchatButton.Clicked += ChatButton_OnClicked;
            return tchatButton;
        }

        /// <summary>
        /// A click opens the road map dialog through TryShowRoadMapDialog.
        /// </summary>
        private LastWordMobileButton CreateLastWordMobileButton()
        {
            var lastWordMobileButton = new LastWordMobileButton();
            lastWordMobileButton.Clicked += delegate { TryShowRoadMapDialog(); };
            return lastWordMobileButton;
        }

        /// <summary>
        /// On a tablet's first init, the action row is moved into TabletCenterLayoutVar at column
        /// 0, row 2, with its padding removed. Limiting this to the first init keeps it from being
        /// added twice.
        /// </summary>
        private void InitMobileActionButtonsLayout(bool isFirstInit)
        {
            if (isFirstInit && PlatformTool.IsTablet)
            {
                MobileActionButtonsLayoutVar.Padding = 0;
                TabletCenterLayoutVar.Add(MobileActionButtonsLayoutVar, 0, 2);
            }

            // The four columns are rebuilt on each call: contest (Auto), play/skip (Star, which
            // takes the spare width), switch letters (Auto) and back to menu (Auto).
            // UpdateMobileActionButtonsVisibility replaces index 3, so this four-column setup must
            // exist first.
            MobileActionButtonsLayoutVar.ColumnDefinitions.Clear();
            MobileActionButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            MobileActionButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            MobileActionButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            MobileActionButtonsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            InitMobileActionButtons();
        }

        /// <summary>
        /// Recreates all four action buttons and places them in columns 0 to 3. The visibility
        /// update at the end then hides those that do not apply.
        /// </summary>
        private void InitMobileActionButtons()
        {
            MobileActionButtonsLayoutVar.Children.Clear();
            ContestMobileButton = CreateContestActionNewButton();
            PlaySkipMobileButton = CreatePlaySkipActionNewButton();
            SwitchLettersMobileButton = CreateSwitchLettersActionNewButton();
            // The back-to-menu button runs TryToQuit when clicked.
            GoBackToMenuMobileButton = CreateActionNewButton("Retour menu", TalreLia.utils.Colors.defaultTextColor, ClassicColors.newActionButtonsBackgroundColor, ClassicColors.newActionButtonsClickedColor, false, (sender, args) => TryToQuit());

            MobileActionButtonsLayoutVar.Add(ContestMobileButton, 0, 0);
            MobileActionButtonsLayoutVar.Add(PlaySkipMobileButton, 1, 0);
            MobileActionButtonsLayoutVar.Add(SwitchLettersMobileButton, 2, 0);
            MobileActionButtonsLayoutVar.Add(GoBackToMenuMobileButton, 3, 0);

            UpdateMobileActionButtonsVisibility();
        }

        /// <summary>
        /// If ClassicClient is null, visibility and spacing are left as they are and only the
        /// play/skip label is refreshed. Contest is hidden in delayed games. Switch letters shows
        /// only while the game runs and has not ended. Back to menu shows only once it has ended.
        /// </summary>
        private void UpdateMobileActionButtonsVisibility()
        {
            if (ClassicClient != null)
            {
                ContestMobileButton.IsVisible = (!ClassicClient.IsDelayedGame && ClassicClient.IsGameInProgressAndNotEnded);
                SwitchLettersMobileButton.IsVisible = ClassicClient.IsGameInProgressAndNotEnded;
                GoBackToMenuMobileButton.IsVisible = ClassicClient.IsGameEnded;

                // Column spacing is 1.5 after the end, 3 while the game is in progress, and 0
                // otherwise.
                MobileActionButtonsLayoutVar.ColumnSpacing = ClassicClient.IsGameEnded ? 1.5 : ClassicClient.IsGameInProgress ? 3 : 0;
                // When the game has ended, the menu column becomes Star so the back-to-menu button
                // shares the leftover width. Otherwise it stays Auto.
                MobileActionButtonsLayoutVar.ColumnDefinitions[3] = new ColumnDefinition() { Width = ClassicClient.IsGameEnded ? GridLength.Star : GridLength.Auto };
            }

            UpdateMobilePlayButtonState();
        }

        /// <summary>
        /// The three roles of the single play/skip button on mobile.
        /// </summary>
        private enum MobilePlaySkipButtonState
        {
            PLAY,
            SKIP,
            RESTART
        }

        /// <summary>
        /// RESTART wins whenever the training state is GAME_ENDED, whatever the client says. SKIP
        /// needs all of these: a game in progress, SEARCHING_FOR_WORD, no current word, and our
        /// turn. Every other case, including a null ClassicClient, gives PLAY.
        /// </summary>
        private MobilePlaySkipButtonState GetMobilePlaySkipButtonState()
        {
            return TrainingManager.State == State.GAME_ENDED ? MobilePlaySkipButtonState.RESTART :
                ClassicClient?.IsGameInProgress == true && TrainingManager.State == State.SEARCHING_FOR_WORD
                                                        && TrainingManager.CurrentWord == null
                                                        && ClassicClient.IsMyTurnToPlay ? MobilePlaySkipButtonState.SKIP : MobilePlaySkipButtonState.PLAY;
        }

        /// <summary>
        /// Maps the state to a label and colours. RESTART reuses the PLAY colours but reads
        /// "Rejouer". SKIP uses the triple-letter tile colour as its background.
        /// </summary>
        private void UpdateMobilePlayButtonState()
        {
            string playButtonTextValue;
            Color playButtonTextValueColor;
            Color playButtonTextBackgroundColor;
            Color backgroundActivatedColor;
            switch (GetMobilePlaySkipButtonState())
            {
                case MobilePlaySkipButtonState.PLAY:
                    playButtonTextValue = "Jouer";
                    playButtonTextValueColor = Colors.Black;
                    playButtonTextBackgroundColor = TalreLia.utils.Colors.boardDoubleWordTileColor;
                    backgroundActivatedColor = ClassicColors.playActionButtonClickedColor;
                    break;
                case MobilePlaySkipButtonState.SKIP:
                    playButtonTextValue = "Passer";
                    playButtonTextValueColor = TalreLia.utils.Colors.BoardNormalTileSmoothColor;
                    playButtonTextBackgroundColor = TalreLia.utils.Colors.boardTripleLetterTileColor;
                    backgroundActivatedColor = ClassicColors.skipActionButtonClickedColor;
                    break;
                case MobilePlaySkipButtonState.RESTART:
                    playButtonTextValue = "Rejouer";
                    playButtonTextValueColor = Colors.Black;
                    playButtonTextBackgroundColor = TalreLia.utils.Colors.boardDoubleWordTileColor;
                    backgroundActivatedColor = ClassicColors.playActionButtonClickedColor;
                    break;
                default:
                    // The switch names every enum value, so this branch is hit only by a value
                    // outside the enum.
                    throw new ArgumentOutOfRangeException();
            }

            PlaySkipMobileButton.UpdateButton(playButtonTextValue, playButtonTextValueColor, playButtonTextBackgroundColor, backgroundActivatedColor);
        }

        protected override View HandleRoomMasterButtonsLayout()
        {
            // The font is one point smaller on macOS: 15 or 17 instead of 16 or 18.
            var buttonsFontSize = ActionButtonsFontSize - (PlatformTool.IsMacOs ? 1 : 0);
            // Both buttons get the same size: the menu button height, and a fifth of the board width.
            var invitePlayersButton = new MainMenuButton("Inviter des joueurs", "invite_icon", LayoutTool.MainMenuButtonHeight, LayoutTool.GetBoardContainerSide() / 5d, buttonsFontSize) { Margin = 5 };
            invitePlayersButton.Clicked += InvitePlayersButton_OnClicked;
            // Only the invite button's visibility depends on ShouldDisplayInvitePlayersButton. The
            // settings button is always visible.
            invitePlayersButton.IsVisible = ShouldDisplayInvitePlayersButton;
            var arenaSettingsButton = new MainMenuButton("Paramètres de match", "settings_wheel_icon", LayoutTool.MainMenuButtonHeight, LayoutTool.GetBoardContainerSide() / 5d, buttonsFontSize) { Margin = 5 };
            arenaSettingsButton.Clicked += ArenaSettingsButton_OnClicked;

            return new ClassicRoomMasterButtonsLayout(invitePlayersButton, arenaSettingsButton);
        }

        protected override BaseDialog CreateConnectedPlayersDialog()
        {
            // The connected-players dialog starts with an empty player list.
            return ClassicConnectedPlayersDialog.NewInstance(new List<IRoomPlayerInfo>(), true);
        }

        protected override void UpdateRoomMasterButtonsLayoutVisibility()
        {
            // Besides the base update, refreshes the mobile pre-game buttons and the start
            // dialog's custom time entry. FindDialogById can give null when that dialog is not
            // open, hence the null-conditional call.
            base.UpdateRoomMasterButtonsLayoutVisibility();

            UpdateMobilePreGameButtonsLayoutVisibility();
            var gameStartDialog = (ClassicGameStartDialog)FindDialogById(GameStartDialogId);
            gameStartDialog?.UpdateCustomTimeEntryEnablation();
        }

        /// <summary>
        /// Sets the players layout's visibility, then refills it.
        /// </summary>
        private void ResetPlayersLayout(bool display)
        {
            ClassicPlayersLayout.IsVisible = display;
            ResetPlayersLayout();
        }

        private void ResetPlayersLayout()
        {
            // On a phone or tablet before the game starts, the layout lists the pre-match players.
            // On desktop, and on mobile once a game is in progress, it lists game players in turn
            // order.
            IEnumerable<OnlinePlayer> players = PlatformTool.IsMobile && !ClassicClient.IsGameInProgress ? ClassicClient.PreMatchPlayers : ClassicClient.GamePlayersSortedByTurnToPlay;
            ClassicPlayersLayout.Reset(players);
            // The refill is followed by a refresh of the players' clocks and the highlight.
            UpdateClassicPlayerAllLayoutsTimeAndHighlight();
        }

        /// <summary>
        /// Updates every persisted player's clock and looks for the player to highlight. The ??=
        /// keeps the first player for whom ShouldHighlightPlayer is true, and later matches do not
        /// replace it.
        /// </summary>
        private void UpdateClassicPlayerAllLayoutsTimeAndHighlight()
        {
            string playerIdToHighlight = null;
            foreach (var player in ClassicClient.PersistentGamePlayersInfos.Values)
            {
                UpdateClassicPlayerLayoutTime(player.Id);
                playerIdToHighlight ??= ShouldHighlightPlayer(player.Id) ? player.Id : null;
            }

            // If no player matched, mobile falls back to highlighting our own id. On desktop, null
            // is passed to HighlightPlayer.
            if (playerIdToHighlight == null && PlatformTool.IsMobile)
            {
                playerIdToHighlight = ClassicClient.Id;
            }

            ClassicPlayersLayout.HighlightPlayer(playerIdToHighlight);
        }

        private void UpdateClassicPlayerLayoutTime(string playerId)
        {
            // Clocks are shown only in games that use the chrono. Otherwise the call does nothing.
            if (ClassicClient?.UseChrono == true)
            {
                // The displayed time comes from ComputeLeftTimeForPlayerToDisplay. Before the game
                // is in progress, the second argument is true.
                ClassicPlayersLayout.UpdateTime(ClassicClient.IsDelayedGame, !ClassicClient.IsGameInProgress, playerId, ComputeLeftTimeForPlayerToDisplay(playerId),
                    ClassicClient.HasAdditionalMinuteBeenTriggered(playerId),
                    ClassicClient.IsMyTurnToPlay, ClassicClient.CurrentPlayedRoundNum);
            }
        }

        private static bool ShouldHighlightPlayer(string playerId, int replayRoundNumber = 0)
        {
            // replayRoundNumber defaults to 0, which is what every call in this file passes.
            return ClassicClient.ShouldHighlightPlayer(playerId, replayRoundNumber);
        }

        /// <summary>
        /// Base size for the action labels: 16 on a tiny screen, otherwise 18.
        /// </summary>
        private static int ActionButtonsFontSize => ScreenTool.IsTinyScreen() ? 16 : 18;

        private void InitActionsLayout()
        {
            // The letter-count label is 2 smaller than the other labels, so 14 or 16.
            SwitchLettersButtonLettersNumberLabel.FontSize = ActionButtonsFontSize - 2;
            SwitchLettersButtonLabel.FontSize = ActionButtonsFontSize;
            PlayButtonLabel.FontSize = ActionButtonsFontSize;
            ContestButtonLabel.FontSize = ActionButtonsFontSize;
            SkipRoundButtonLabel.FontSize = ActionButtonsFontSize;

            // Only desktop attaches labels to the contest and switch-letters buttons.
            if (PlatformTool.IsDesktop)
            {
                ContestButton.InitLabel(ContestButtonLabel);
                SwitchLettersButton.InitLabel(SwitchLettersButtonLettersNumberLabel);
            }

            // The standard actions layout is set to a height of 130.
            ClassicStandardLayout.UpdateHeight(130);
        }

        /// <summary>
        /// Refreshes the four mobile areas in turn. The last step also updates the play/skip label.
        /// </summary>
        private void UpdateMobileLayoutsVisibility()
        {
            UpdateMobileWordAndDictLayoutVisibility();
            UpdateMobilePreGameButtonsLayoutVisibility();
            UpdateMobileHandLettersLayoutVisibility();
            UpdateMobileActionButtonsVisibility();
        }

        private void InitReplayLayout()
        {
            // The replay layout is set to a height of 60 before its visibility is applied.
            ClassicReplayLayout.UpdateHeight(60);
            UpdateReplayLayoutVisibility();
        }

        /// <summary>
        /// Uses the same state function as UpdateMobilePlayButtonState, so the action always
        /// matches the label on screen. RESTART goes through the same PlayButton_OnClicked path as
        /// PLAY.
        /// </summary>
        private void PlaySkipMobileButton_OnClicked(object sender, EventArgs e)
        {
            switch (GetMobilePlaySkipButtonState())
            {
                case MobilePlaySkipButtonState.PLAY:
                    PlayButton_OnClicked(sender, e);
                    break;
                case MobilePlaySkipButtonState.SKIP:
                    SkipRoundButton_OnClicked(sender, e);
                    break;
                case MobilePlaySkipButtonState.RESTART:
                    PlayButton_OnClicked(sender, e);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void PlayButton_OnClicked(object sender, EventArgs e)
        {
           // Both PLAY and RESTART end up here, calling ClickOnMainButton with false.
           ClickOnMainButton(false);
        }

        private void SkipRoundButton_OnClicked(object sender, EventArgs e)
        {
            // A skip always goes through a confirmation dialog first.
            AskSkipRound();
        }

        private void AskSkipRound()
        {
            // The dialog's positive button calls SkipRound(null), which is a plain pass and not a
            // letter swap. "Annuler" only closes the dialog.
            BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, "Êtes-vous sûr de vouloir passer votre tour ?", ASK_SKIP_ROUND_DIALOG_ID, true);
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler");
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Passer", () => SkipRound(null));
            ShowDialog(dialog);
        }

        /// <summary>
        /// Ends our round without a word: a pass, or a swap of the given letters (SwitchHandLettersDialog).
        /// The letters placed on the board go back to the hand first; our play stops, as when a word
        /// is played (the next round starts it again).
        /// </summary>
        public void SkipRound(IEnumerable<char> lettersToSwitch)
        {
            // Takes placed letters back before anything is reported, so the hand is whole when the
            // pass or swap is sent.
            ClickOnTakeBackAllLettersButton();
            // Elapsed round time in milliseconds, cast to int. For example, a round that started
            // at tick 10,000 ms and ends at 25,500 ms reports 15,500.
            var roundTimeMs = (int)(TimeUtils.CurrentTickTimeMillis() - RoundStartTimeMs);
            if (lettersToSwitch == null)
                ClassicClient.SkipRound(roundTimeMs);
            else
                ClassicClient.SwitchLetters(lettersToSwitch, roundTimeMs);
            // Actions are disabled right after the round is sent. The next step runs only after
            // that.
            UpdateActionsButtons(false);
            GoToNextStep();
        }

        private void ContestButton_OnClicked(object sender, EventArgs e)
        {
            // Ends the contest time on the client by calling EndContestTime(true). It then
            // disables the contest button so it cannot fire again.
            void ContestAction()
            {
                ClassicClient.EndContestTime(true);
                EnableActionButton(GetContestButton, false);
            }

            ContestAction();
        }

        public void RetrieveMatch(int matchId, bool isDg)
        {
            // Delegates to the shared BasePage.RetrieveMatch, passing this page, the online
            // client, the match id and the isDg flag unchanged.
            BasePage.RetrieveMatch(this, OnlineClient, matchId, isDg);
        }

        protected override void UpdateTchatUnreadMessageIndicator()
        {
            // The chat button exists only after InitMobileRoundButtons has run. Until then this
            // call does nothing.
            TchatMobileButton?.EnableNewMessageIndicator(UnreadTchatMessage);
        }

        public override void NewRoomPlayerAddedUiUpdate(OnlinePlayer player)
        {
            base.NewRoomPlayerAddedUiUpdate(player);

            // Any open ChooseStartPlayerDialog is dismissed when a player joins the room.
            ChooseStartPlayerDialog?.Dismiss(">NewRoomPlayerAddedUiUpdate");

            // On mobile, the players layout is shown and refilled with the newcomer. The specs
            // button and popup are updated only when the newcomer is spectating.
            if (PlatformTool.IsMobile)
            {
                ResetPlayersLayout(true);
                if (ClassicClient.IsPlayerSpectating(player.Id))
                {
                    UpdateMobileSpecsButtonAndPopup();
                }
            }
        }
    }
}
