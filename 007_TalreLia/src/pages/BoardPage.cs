/*
 * Sets up and refreshes a board-game page. Init builds the board, hand, timer, chat and
 * online-menu views in a fixed order, then passes the BindingContext on to try loading a stored
 * game. Most handlers react to online-room events from Client, such as players joining or leaving,
 * chat messages, forfeits and settings updates, by refreshing the layouts and open dialogs that
 * depend on them. PageLoaded decides on the first round whether to show a start dialog, wait for a
 * synchronized start, or resume an online game already in progress. State is shared through
 * Client, TrainingManager and BasePage.TournamentDataHandler.
 */
using System;
using System.Collections.Generic;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.save;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.uiutils;
using TalreLia.uiutils.spectate;
using TalreLia.utils;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
// ReSharper disable InconsistentNaming
// ReSharper disable VirtualMemberCallInConstructor

namespace TalreLia.pages;

public abstract partial class BoardPage : HandLettersPage, IGameStartDialogPage
{
	/// <summary>
	/// isFirstInit gates the one-time work: the options dictionary, the board grid's Init, the
	/// overlay views, the drag hover layout and the preference cache. The other views are rebuilt
	/// on every call. When the word list is not initialized, base.Init still runs, but the page is
	/// then popped and the rest of the setup is skipped.
	/// </summary>
	public override void Init(bool isFirstInit)
	{
		// The dictionary is created only on the first init, so options chosen earlier survive
		// later re-inits.
		if (isFirstInit) EnabledOptions = new Dictionary<OptionsMenuItem, bool>();
        InitBoardGrid();
		ResetBoard();
        SpecPlayerLayouts = new Dictionary<string, IBaseSpecPlayerLayout>();
        SpecHistoryLayouts = new Dictionary<int, IBaseSpecHistoryLayout>();
        TouchableHandTileView = new TouchableHandTileView();
        TouchableBoardTileView = new TouchableBoardTileView();
        // The time bar, reliquate and hand container layouts are built only when the word list is
        // ready; otherwise the page is popped below and these views are never needed.
        if (dawg.WordsList.Initialized)
        {
            InitTimeBarLayout();
            InitHandReliquateLayout();
            InitHandContainerLayout(isFirstInit);
        }
		// base.Init runs in both cases, before the early return for a missing word list.
		base.Init(isFirstInit);
        if (!dawg.WordsList.Initialized)
        {
            // The pop is queued on the main thread rather than run inside Init itself.
            MainThread.BeginInvokeOnMainThread(PopPageAsync);
            return;
        }
        if (isFirstInit) InitPerfVars();
        // A fresh TrainingManager replaces any previous one, so game state from before this call
        // is not carried into the rebuilt page.
        TrainingManager = new TrainingManager();
        InitCurrentAndBaseHandLetters(CreateDefaultHandLetters());
        // The hand's tiles, one per letter, are built before UpdateHandUi below reads them.
        CreateHandLettersLayout(HandLetters.MaxLettersNumber);
        InitMoreMenuItems();
        InitSettingsMenuItems();
        InitOptionsMenuItems();
        UpdateMainLayoutOrientation();
        // The board grid is bound to this page only once; re-inits reuse that binding.
        if (isFirstInit) BoardLettersGrid.Init(this);
        InitScoreTimeLayout(BasePage.ScreenTool.IsTinyScreen());
        InitTimerLayout();
		if (isFirstInit) 
        {
            InitBoardArrowAndCluesView();
            InitBoardHighlightWordView();
            InitBoardFlashView();
            InitBoardWordScoreTopView();
            InitResizeRightPanelFeature();
        }
        InitPauseUi(isFirstInit);
        InitNotInvasiveToast();
        InitGameEndedLayout();
        InitTchatLayout(isFirstInit);
        if (isFirstInit) InitDragHoverLayout();
        UpdateBoardLayout();
        UpdateAlphanumericLayout();
        UpdateSeparators();
        InitOnlineMenuLayout(isFirstInit);
        UpdateReplayButtons();
        UpdateAboveHandReliquate();
        UpdateControlButtonsWidth();
        SetHandLettersControlButtonsVisible(false);
        ClearWordsList();
        InitBestWordsListView();
        UpdateHideListButtonState();
        UpdateCheckWordButtonImage();
        InitControlButtons();
        UpdateHideListButtonState();
        UpdateHandUi();
        InitHandLetterButtonState();
        // The as-cast yields null when the BindingContext does not implement IGameStorage, and
        // that null is what TryLoadGame receives.
        IGameStorage iGameStorage = BindingContext as IGameStorage;
        GetImpl.TryLoadGame(iGameStorage);
        // Keep-screen-on is applied only on mobile platforms, and it follows the stored
        // KEEP_SCREEN_ON option.
        if (PlatformTool.IsMobile) EnableKeepScreenOn(IsOptionEnabled(OptionsMenuItem.KEEP_SCREEN_ON));
    }
    
    /// <summary>
    /// The stored preferences are read again each time the page appears, so changes made elsewhere
    /// are picked up before the base appearance logic runs.
    /// </summary>
    protected override void OnAppearing()
    {
        InitPerfVars();
        base.OnAppearing();
    }

    /// <summary>
    /// Caches preference values, each with a default used when its key is missing. Pulled letters
    /// and max played letters default to 7, and the chrono defaults to enabled. The bonus values
    /// are stored as a string and parsed into a dictionary.
    /// </summary>
    protected virtual void InitPerfVars()
    {
        StoredAlarmTimePerf = PreferencesHelper.GetIntFromPrefs(AlarmTimeKey, Constants.DefaultChronoOptionsAlarmTime);
        StoredIsChronoEnabledPerf = PreferencesHelper.GetBooleanFromPrefs(IsChronoEnabledKey, true);
        StoredPulledLettersNumberPerf = PreferencesHelper.GetIntFromPrefs(PulledLettersNumberKey, 7);
        StoredMaxPlayedLettersNumberPerf = PreferencesHelper.GetIntFromPrefs(MaxPlayedLettersNumberKey, 7);
        StoredScrabbleBonusDictionaryPerf = ScrabbleBonusValues.Parse(PreferencesHelper.GetStringFromPrefs(ScrabbleBonusValuesKey, ScrabbleBonusValues.DefaultAllBonusTextValue));
        StoredOdsNumPerf = PreferencesHelper.GetIntFromPrefs(OdsNumKey, Constants.DefaultUsedOdsVersion);
    }

    protected void InitOnlineModeLayout()
    {
        // The online-mode and latency views are shown only in online mode.
        OnlineModeLayout.IsVisible = IsInOnlineMode;
        LatencyLabel.IsVisible = IsInOnlineMode;
        UpdateSpectateLayoutVisibility();
        if (IsInOnlineMode)
        {
            // The spectate layout is built only while the client is spectating or waiting for a
            // new game.
            if (Client.IsSpectatingOrWaitingForNewGame)
            {
                InitSpectateLayout();
            }
            UpdateOnlineModeResultsLayout();
        }
    }

    /// <summary>
    /// Whenever the container exists, its visibility and margin are refreshed. In online mode a new
    /// TchatLayout is created from the current expanded and unread state and replaces whatever the
    /// container held before, so repeated inits do not stack chat views.
    /// </summary>
    protected virtual void InitTchatLayout(bool isFirstInit)
    {
        if (TchatContainerGrid != null)
        {
            UpdateTchatVisibility();
            TchatContainerGrid.Margin = TchatLayoutMargin;
        }

        if (IsInOnlineMode)
        {
            TchatLayout = new TchatLayout(IsTchatExpanded, UnreadTchatMessage);
            AssertTool.AssertNotNull(TchatContainerGrid);
            TchatContainerGrid.Children.Clear();
            TchatContainerGrid.Children.Add(TchatLayout);
            UpdateTchatHeight();
        }
    }
    
    /// <summary>
    /// Height is fixed at 250 when the chat is expanded and 42 when it is collapsed. The minimum is
    /// set to the same value so the layout cannot squeeze the container below it.
    /// </summary>
    protected virtual void UpdateTchatHeight()
    {
        TchatContainerGrid.HeightRequest = IsTchatExpanded ? 250 : 42;
        TchatContainerGrid.MinimumHeightRequest = IsTchatExpanded ? 250 : 42;
    }

    /// <summary>
    /// Online only. The menu is cleared and refilled with the room-master buttons first and the
    /// team chooser second, so a re-init does not duplicate children.
    /// </summary>
    protected virtual void InitOnlineMenuLayout(bool isFirstInit)
    {
        if (IsInOnlineMode)
        {
            AssertTool.AssertNotNull(OnlineMenuLayout);
            InitChooseTeamLayout();
            RoomMasterButtonsLayout = HandleRoomMasterButtonsLayout();
            OnlineMenuLayout.Children.Clear();
            OnlineMenuLayout.Children.Add(RoomMasterButtonsLayout);
            OnlineMenuLayout.Children.Add(ChooseTeamLayout);

            UpdateOnlineMenuLayout();
        }
    }

    /// <summary>
    /// Team id "1" is blue and "2" is red; UpdateOnlineMenuTeamsLayout relies on the same ids to
    /// enable the buttons.
    /// </summary>
    private void InitChooseTeamLayout()
    {
        ChooseBlueTeamButton = CreateTeamButton("Équipe bleue", 16);
        ChooseRedTeamButton = CreateTeamButton("Équipe rouge", 16);
        
        ChooseBlueTeamButton.Clicked += (sender, args) => { Client.TryJoinTeam("1"); };
        ChooseRedTeamButton.Clicked += (sender, args) => { Client.TryJoinTeam("2"); };
		
        ChooseTeamLabel = new CustomRegularLabel
        {
            FontSize = 16.0f,
            TextColor = TalreLia.utils.Colors.defaultTextColor,
            Text = ChooseTeamLabelText,
            Margin = new Thickness(5),
        };
        CustomStackLayout teamButtonsLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Children = { (View)ChooseBlueTeamButton, (View)ChooseRedTeamButton }
        };
        ChooseTeamLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Vertical,
            Children = { ChooseTeamLabel, teamButtonsLayout },
            Margin = new Thickness(0, 20, 0, 0)
        };
    }

    /// <summary>
    /// Returns a full-width button 40 units high, used for both team choices.
    /// </summary>
    private static ISimpleLabelButton CreateTeamButton(string text, double fontSize)
    {
        var teamButton = new SimpleWhiteBoldLabelButton()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 40,
            Margin = 2,
            FontSize = fontSize,
            Text = text,
            HorizontalTextAlignment = TextAlignment.Center
        };
        return teamButton;
    }

    /// <summary>
    /// The current team name is appended in parentheses only while the client is in a team. Only
    /// that branch dereferences CurrentTeamId.
    /// </summary>
    private static string ChooseTeamLabelText => "Choisissez votre équipe" + (Client.IsInTeam ? " (actuellement " + Client.GetTeamName(Client.CurrentTeamId!) + ")" : "");

    protected void ArenaSettingsButton_OnClicked(object sender, EventArgs e)
    {
        ShowOnlineModeStartDialog();
    }

    /// <summary>
    /// The dialog opens with an empty player list and fills once the subscription delivers updates.
    /// </summary>
    protected virtual BaseDialog CreateConnectedPlayersDialog() => ConnectedPlayersDialog.NewInstance(this, new List<RoomPlayerInfo>(), true);

    /// <summary>
    /// Each click creates a new dialog and subscribes to room player updates again.
    /// </summary>
    protected void InvitePlayersButton_OnClicked(object sender, EventArgs e)
    {
        ShowDialog(CreateConnectedPlayersDialog());
        Client.SubscribeToRoomPlayerInfosListUpdate();
    }
    
    protected void UpdateOnlineMenuLayout()
    {
        // The menu shows only in online mode while no game is in progress.
        if (OnlineMenuLayout != null) 
            OnlineMenuLayout.IsVisible = IsInOnlineMode && !Client.IsGameInProgress;
        UpdateRoomMasterButtonsLayoutVisibility();
        UpdateOnlineMenuTeamsLayout();
    }

    protected virtual void UpdateRoomMasterButtonsLayoutVisibility()
    {
        RoomMasterButtonsLayout.IsVisible = Client.IsRoomMaster;
    }

    /// <summary>
    /// Refreshes the team chooser only if it has been built and teams are in play.
    /// </summary>
    private void UpdateOnlineMenuTeamsLayout()
    {
        if (ChooseTeamLayout != null)
        {
            ChooseTeamLayout.IsVisible = Client.PlayInTeam;
            if (Client.PlayInTeam)
            {
                ChooseTeamLabel.Text = ChooseTeamLabelText;
                // Only the button for the team the player is already in is disabled. For example,
                // with CurrentTeamId "1", blue is disabled and red stays enabled; when the player
                // is in no team, both are enabled.
                ChooseBlueTeamButton.IsButtonEnabled = !Client.IsInTeam || Client.CurrentTeamId == "2";
                ChooseRedTeamButton.IsButtonEnabled = !Client.IsInTeam || Client.CurrentTeamId == "1";
            }
        }
    }

    /// <summary>
    /// The body is an assertion, so reaching this base version is treated as an error.
    /// </summary>
    public virtual void TournamentGameStartServerAdvised()
    {
        AssertTool.ShouldNotBeCalled();
    }

    public virtual void TournamentGameStartServerNotAdvised(string errorMessage)
    {
        AssertTool.ShouldNotBeCalled();
    }

    private void InitControlButtons()
    {
        UpdateTchatButton();
        UpdateControlButtons();
    }
    
    /// <summary>
    /// The chat button shows only in online mode while in a room. Its image follows the expanded
    /// state, and the chat layout and unread indicator are refreshed too.
    /// </summary>
    protected void UpdateTchatButton()
    {
        if (ChatButton != null)
        {
            ChatButton.IsVisible = IsInOnlineMode && Client.IsInRoom;
            ChatButton.ImageSourceName = IsTchatExpanded ? "close_chat_button_background" : "open_chat_button_background";
        }
        TchatLayout?.UpdateHideShowButtonImage(IsTchatExpanded, UnreadTchatMessage);
        UpdateTchatUnreadMessageIndicator();
    }

    /// <summary>
    /// Empty hook that subclasses may override.
    /// </summary>
    protected virtual void UpdateTchatUnreadMessageIndicator() { }
    
    public override void NewRoomPlayerAddedUiUpdate(OnlinePlayer player)
    {
        base.NewRoomPlayerAddedUiUpdate(player);
        // Sender colors are recomputed because the set of players in the room changed.
        TchatLayout?.UpdateMessagesSenderColor();
        UpdateOnlineModeScoresLayout();
    }
    
    public override void PlayerLeftRoomUiUpdate(OnlinePlayer player, bool amINewRoomMaster)
    {
        base.PlayerLeftRoomUiUpdate(player, amINewRoomMaster);
        TchatLayout?.UpdateMessagesSenderColor();
        // When this player becomes room master, an open start dialog is closed and reopened so it
        // is rebuilt for the new role. The menu is refreshed so the room-master buttons appear.
        if (amINewRoomMaster)
        {
            if (FindDialogById(GameStartDialogId) is GameStartDialog openDialog)
            {
                openDialog.Dismiss();
                ShowOnlineModeStartDialog();
            }
            UpdateOnlineMenuLayout();
        }
        TryResetSpectatePlayersLayout();
        TryResetHistoryLayout();
        TryShowOnlySpectatorsMessage(true);
        ((FindDialogById("wait_for_battle_players_progress_dialog") as WaitForOnlinePlayersProgressDialog))?.UpdateMessage(Client.IsEveryoneReadyToStart());
        UpdateOnlineModeScoresLayout();
    }

    /// <summary>
    /// The unread flag and the sound are set only for displayable messages from other players that
    /// arrive while the chat is collapsed. A displayable message of one's own still refreshes the
    /// button. TchatLayout is used without a null check here.
    /// </summary>
    public override void TchatMessageReceived(TchatMessage message)
    {
        base.TchatMessageReceived(message);
        TchatLayout.TchatMessageReceived(message);
        if (message.CanBeDisplayed && !IsTchatExpanded)
        {
            if (!Client.PlayerId!.Equals(message.Sender.Id))
            {
                UnreadTchatMessage = true;
                BasePage.NewMessageAudioPlayer.Play();
            }
            UpdateTchatButton();
        }
    }
    
    /// <summary>
    /// A non-null forfeitedPlayerId means a forfeit. If it is this player, the current word is
    /// validated, any insertion is cancelled, the hand is refilled and the page closes. For another
    /// player, a toast names them. Afterwards, a paused game in progress with no disconnected
    /// players left is resumed.
    /// </summary>
    public override void PersistentGamePlayersInfosMessageReceived(string forfeitedPlayerId)
    {
        base.PersistentGamePlayersInfosMessageReceived(forfeitedPlayerId);
        if (forfeitedPlayerId != null)
        {
            if (forfeitedPlayerId.Equals(Client.PlayerId))
            {
                TrainingManager.SetWordValidatedState();
                TryCancelCurrentWordInsertion();
                FillHand();
                ClosePage();
            }
            else
            {
                ShowToast(Client.GetOnlinePlayerFromId(forfeitedPlayerId)!.TruncatedName + " a déclaré forfait", false, false, false);
            }
        }
        UpdateOnlineModeScoresLayout();
        TryUpdateCurrentRoadMapDialog();
        if (Client.IsGameInProgress && IsGameInPause && !Client.AreThereDisconnectedPlayers)
        {
            AllPlayersAreConnectedAgain();
        }
    }

    /// <summary>
    /// Hook for when every player is connected again; by default it resumes the game.
    /// </summary>
    protected virtual void AllPlayersAreConnectedAgain()
    {
        ResumeGame(false);
    }

    public override void TeamsUpdated()
    {
        base.TeamsUpdated();
        UpdateOnlineMenuTeamsLayout();
        UpdateOnlineModeScoresLayout();
    }

    public override void LatencyUpdated(int latencyMs)
    {
        base.LatencyUpdated(latencyMs);
        // Shows the raw value; for example, 85 is displayed as "85 ms".
        LatencyLabel.Text = latencyMs + " ms";
    }

    /// <summary>
    /// An open start dialog takes the new settings; otherwise a toast reports the update. When team
    /// play is turned on, non-spectators are asked to choose a team. When it is turned off, any
    /// open team prompt is dismissed.
    /// </summary>
    public override void OnlineSettingsRetrieved(bool nowPlayInTeam)
    {
        base.OnlineSettingsRetrieved(nowPlayInTeam);
        if (FindDialogById(GameStartDialogId) is GameStartDialog openDialog)
        {
            openDialog.UpdateSelectedSettings();
        }
        else
        {
            ShowToast("Les paramètres de " + Connector.ModeName + " ont été mis à jour", false, false, false);
        }
        if (nowPlayInTeam)
        {
            if (!Client.IsSpectating)
            {
                AskChooseTeam();
            }
        }
        else
        {
            FindDialogById(ASK_CHOOSE_TEAM_DIALOG_ID)?.Dismiss();
        }
        UpdateOnlineMenuTeamsLayout();
        TryUpdateSpectatePlayersLayout();
        UpdateOnlineModeResultsLayout();
    }

    public override void TimeSettingsRetrieved()
    {
        base.TimeSettingsRetrieved();
        // Only players who are not room master adopt the retrieved time settings; the room
        // master's own choices are left as they are.
        if (!Client.IsRoomMaster)
        {
            UpdateTimerBaseTime(StoredTimeSettings);
            if (FindDialogById(GameStartDialogId) is GameStartDialog currentDialog)
            {
                currentDialog.UpdateSelectedTimeSettings(Client!.BaseTimeSettings!, Client!.ChronoOptions!);
            }
        }
    }

    public override void GameSettingsRetrieved()
    {
        base.GameSettingsRetrieved();
        // As with time settings, only players who are not room master copy the retrieved game
        // settings into an open start dialog.
        if (!Client.IsRoomMaster)
        {
            if (FindDialogById(GameStartDialogId) is GameStartDialog currentDialog)
            {
                currentDialog.UpdateSelectedGameSettings(Client!.GameSettings!, Client!.IsJokerGame!, Client!.OdsNum!, Client!.VocLevel!);
            }
        }
    }

    protected void PageLoaded()
    {
        // endedJustNow is false, so a game that has already ended only has its end UI refreshed,
        // and the end-of-game actions do not run again.
        CheckEndGame(">PageLoaded", false, false);
        UpdateButtonsState();
        UpdateHideListButtonState();
        if (IsFirstRound)
        {
            // A tournament round with time remaining, meaning a value other than -1, skips the
            // start dialog; that round is resumed by GoToNextStep below.
            if (!IsTournamentSession || BasePage.TournamentDataHandler.CurrentRemainingRoundTime == -1)
            {
                bool showDialog = true;
                DrivenGame? drivenGame = null;
                // Unsubscribed players get the free driven game, taking priority over tournament;
                // not in online mode, where Classic's free games are played against its bots.
                if (SecurityTool.IsUnsubscribedPlayer && !IsInOnlineMode)
                {
                    drivenGame = FreeDrivenGameToPlay;
                }
                else if (IsTournamentSession)
                {
                    drivenGame = BasePage.TournamentDataHandler.CurrentDrivenGame;
                }
                else if (IsInOnlineMode)
                {
                    // Online mode never shows the regular start dialog. It either loads the game
                    // in progress or opens the online start dialog.
                    showDialog = false;
                    if (Client.IsGameInProgress)
                    {
                        TryLoadInProgressOnlineModeGame();
                    }
                    else
                    {
                        ShowOnlineModeStartDialog();
                    }
                }

                if (showDialog)
                {
                    // A synchronized online start takes priority over showing the start dialog.
                    if (ShouldWaitSynchronizedOnlineGameStart)
                    {
                        WaitSynchronizedOnlineGameStart();
                    }
                    else
                    {
                        ShowGameStartDialog(drivenGame);
                    }
                }
            }
        }
        // When idle in a tournament, a running round is resumed with its remaining seconds
        // converted to milliseconds, for example 45 becomes 45000. Otherwise, a non-synchronized
        // tournament that sends results each round sends them once at least one move exists.
        if (TrainingManager.State == State.IDLE && IsTournamentSession )
        {
            if (BasePage.TournamentDataHandler.CurrentRemainingRoundTime != -1)
            {
                GoToNextStep(BasePage.TournamentDataHandler.CurrentRemainingRoundTime * 1000);
            }
            else if (!BasePage.TournamentDataHandler.IsSynchronizedGame
                     && BasePage.TournamentDataHandler.ShouldSendResultsAtEachRound 
                     && Board.MovesNumber > 0)
            {
                SendTournamentRoundResult(true);
            }
        }
    }

    /// <summary>
    /// All four conditions must hold; a remaining round time of -1 means no round is already
    /// running.
    /// </summary>
    private bool ShouldWaitSynchronizedOnlineGameStart => IsSynchronizedOnlineGame
                                                          && IsFirstRound 
                                                          && TrainingManager.State == State.IDLE 
                                                          && BasePage.TournamentDataHandler.CurrentRemainingRoundTime == -1;
    
    /// <summary>
    /// The streak number and driven game are read now and captured by the callback, so the start
    /// uses these values even if the handler's data changes while waiting.
    /// </summary>
    private void WaitSynchronizedOnlineGameStart()
    {
        int streakNum = BasePage.TournamentDataHandler.OnlineGamePlayedNum;
        DrivenGame drivenGame = BasePage.TournamentDataHandler.CurrentDrivenGame!;
        SynchronizedGameStartManager.Start((TrainingPage)this, streakNum, () => StartSynchronizedOnlineGame(drivenGame));
    }

    /// <summary>
    /// Begins the game, then advances to the next step with -1 only if the manager is still idle.
    /// </summary>
    private void StartSynchronizedOnlineGame(DrivenGame? drivenGame)
    {
        BeginGame(drivenGame, null, false);
        if (TrainingManager.State == State.IDLE)
        {
            GoToNextStep(-1);
        }
    }

    protected virtual void ShowGameStartDialog(DrivenGame? drivenGame)
    {
        // https://learn.microsoft.com/en-us/dotnet/maui/user-interface/handlers/entry?view=net-maui-9.0
        if (PlatformTool.IsMacOs && IsEnteringTchatMessage)
        {
            UnfocusTchat();
        }

        TryDismissBubble();
        // Tournament sessions use their own dialog, and drivenGame is ignored in that case.
        BaseDialog dialog = IsTournamentSession ? ToppingTournamentGameStartDialog.NewInstance(this) : CreateGameStartDialog(drivenGame);
        ShowDialog(dialog);
        TryShowOnlySpectatorsMessage(show: false);
        TryDisplayAskChooseTeamDialog();
    }

    private void TryDisplayAskChooseTeamDialog()
    {
        if (IsInOnlineMode && Client.PlayInTeam && !Client.IsInTeam && !Client.IsSpectating)
        {
            AskChooseTeam();
        }
    }
    
    /// <summary>
    /// The game ends when the manager says so, when the last move ended it, when a driven game has
    /// reached its round count, or when forced. For example, a driven game with 10 rounds ends once
    /// RoundsNumber is 10. With endedJustNow set to false, only the end UI is refreshed.
    /// </summary>
    protected void CheckEndGame(string stackTrace, bool endedJustNow = true, bool forceEndGame = false)
    {
        if (TrainingManager.IsGameEnded || IsLastMoveEndingGame
                                        || (IsDrivenGame && DrivenGameRoundsNumber == RoundsNumber)
                                        || forceEndGame)
        {
            TrainingManager.SetGameEndedState();
            if (endedJustNow) GameEndedJustNow(stackTrace);
            UpdateEndGameUi();
        }
    }

    /// <summary>
    /// By default no driven game is in play, so the round-count check in CheckEndGame never
    /// matches.
    /// </summary>
    protected virtual bool IsDrivenGame => false;

    protected virtual int DrivenGameRoundsNumber => 0;
    
    /// <summary>
    /// Each ended game with a large enough score increments a stored counter by one, for example
    /// from 3 to 4.
    /// </summary>
    protected virtual void GameEndedJustNow(string stackTrace)
    {
        if (IsInOnlineMode)
        {
            UpdateOnlineModeScoresLayout();
        }

        if (IsScoreConsequentEnough())
        {
            int gamesWithConsequentScore = PreferencesHelper.GetIntFromPrefs("GAME_WITH_CONSEQUENT_SCORE_NUMBER_KEY", 0);
            PreferencesHelper.StoreIntInPrefs("GAME_WITH_CONSEQUENT_SCORE_NUMBER_KEY", gamesWithConsequentScore + 1);
        }
    }

    private void InitGameEndedLayout()
    {
        GameEndedLabelContainer.Children.Clear();
        var backgroundShape = new GameEndedLabelContainerBackground(GameEndedLabelContainer)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
        };
        // The background is inserted at index 0 so it sits beneath the label that is added after
        // it.
        GameEndedLabelContainer.Children.Insert(0, backgroundShape);
        GameEndedLabelContainer.Children.Add(GameEndedLabel);
        GameEndedLabel.Text = GameEndedLabelText;
        GameEndedLabel.TextColor = Microsoft.Maui.Graphics.Colors.White;
        UpdateGameEndedTextView();
    }

    private void InitHandReliquateLayout()
    {
        // A one-unit black separator, hidden on tiny screens.
        var bar = new BoxView
        {
            BackgroundColor = Microsoft.Maui.Graphics.Colors.Black,
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            IsVisible = !BasePage.ScreenTool.IsTinyScreen()
        };
        
        HandReliquateLabel = new CustomRegularLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = HandReliquateLayoutHeight,
            FontSize = ReliquateLabelFontSize,
            LineBreakMode = ReliquateLineBreakMode,
            TextColor = TalreLia.utils.Colors.defaultTextColor
        };
        // The label is wrapped in a GridButton that shows only when the reliquate is displayed
        // above the board. The separator and this layout are then combined into the overall
        // reliquate layout.
        HandReliquateLayout = new GridButton
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = AboveHandReliquateLayoutPadding,
            IsVisible = LayoutTool.DisplayReliquateAboveBoard,
            Children = { HandReliquateLabel }
        };
        AboveOrBelowHandLayout = CreateAboveOrBelowHandLayout(HandReliquateLayout);
        OverallHandReliquateLayout = CreateOverallHandReliquateLayout(bar, AboveOrBelowHandLayout, HandReliquateLayout);
    }

    protected virtual void InitHandContainerLayout(bool isFirstInit)
    {
        // The container is created with this page first, and is then positioned and given its left
        // and right top layouts.
        TopLeftAndHandAndTopRightContainerLayout = new TopLeftAndHandAndTopRightContainerLayout(this);
        InitOverallHandLayoutPosition();
        InitLeftAndRightTopLayouts();
    }

    private void InitTimeBarLayout()
    {
        TopTimeBarView = new TopTimeBarView()
        {
            HeightRequest = LayoutTool.GetTopTimeBarHeight(),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Start,
            IsVisible = TrainingPage.IsTopTimeBarViewEnabled
        };
        // The bar's maximum is set to the largest possible time before the reset, and the reset
        // hides the bar.
        SetTopTimeBarMaxMs(GetMaxPossibleTimeMs());
        ResetTopTimeViewLayout();
    }

    /// <summary>
    /// How tall the chrono is shown beside the scores.
    /// </summary>
    public virtual ChronoHeightType ChronoType => ChronoHeightType.NORMAL;

    /// <summary>
    /// Height depends on the chrono type and the screen size, and the whole layout is hidden when
    /// the type is HIDDEN.
    /// </summary>
    protected virtual void InitScoreTimeLayout(bool isTinyScreen, bool update = false)
    {
        ScoreTimeLayout.HeightRequest = LayoutTool.GetScoreTimeLayoutHeight(ChronoType, isTinyScreen);
        ScoreTimeLayout.Margin = new Thickness(5, 3, 3, 5);
        ScoreTimeLayout.IsVisible = !(ChronoType == ChronoHeightType.HIDDEN);
    }

    private void InitTimerLayout()
    {
        // The timer goes into row 0, column 0 of the score layout and shows the disabled color
        // until a timer runs.
        TimerView = new TimerView()
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(0, 0, 4, 0),
        };
        UpdateTimerLayout();
        ResetTimerText(TalreLia.utils.Colors.disabledTimerTextColor);
        ScoreTimeLayout.Add((View)TimerView, 0, 0);
    }
    
    /// <summary>
    /// A disabled chrono hides the timer. Otherwise the base time is shown, converted from seconds,
    /// so 180 becomes 180000 ms before formatting.
    /// </summary>
    public virtual void UpdateTimerBaseTime(TimeSettings currentSelectedTimeSettings)
    {
        if (!currentSelectedTimeSettings.IsChronoEnabled)
        {
            SetTimerViewVisible(false);
            return;
        }
        SetTimerViewVisible(true);
        SetTimerViewText(TimeUtils.GetDisplayTimeFromMs(currentSelectedTimeSettings.Time * 1000));
    }

    /// <summary>
    /// Stops the running dispatcher timer. StopBetweenRoundsTimer instead cancels the
    /// between-rounds token; both reset the timer UI.
    /// </summary>
    protected void StopTimer()
    {
        StopDispatcherTimer();
        ResetTimerUi();
    }
    
    protected void StopBetweenRoundsTimer()
    {
        TimeBetweenRoundsCancellationTokenSource?.Cancel();
        ResetTimerUi();
    }

    protected virtual void ResetTimerUi()
    {
        ResetTopTimeBarView();
        ResetTopTimeViewLayout();
        ResetTimerText(TalreLia.utils.Colors.disabledTimerTextColor);
    }
    
    protected virtual void ResetTimerText(Color textColor)
    {
        int totalMs = GetTimerTotalMs();
        totalMs += 1000; // +1s, because Timer Ticking is triggered each second, so the displayed time could be one second off otherwise
        // MinMax bounds the value between 0 and the largest possible time, so with a 60000 ms
        // maximum, a total of 60000 plus the extra second is still shown as 60000.
        totalMs = (int)MathTool.MinMax(0, totalMs, GetMaxPossibleTimeMs(null, true));
        string timerText = TimeUtils.GetDisplayTimeFromMs(totalMs);
        SetTimerViewTextColor(textColor);
        SetTimerViewText(timerText);
    }

    protected virtual void UpdateTimerLayout()
    {
        ((View)TimerView).WidthRequest = LayoutTool.GetTimeViewLayoutWidth(ChronoType);
    }
    
    /// <summary>
    /// Resetting the layout means hiding the top time bar.
    /// </summary>
    private void ResetTopTimeViewLayout()
    {
        ShowTopTimeBarView(false);
    }

    protected void ResetTopTimeBarView()
    {
        TopTimeBarView.Reset();
    }

    private void SetTopTimeBarViewScale(float scale)
    {
        ((View)TopTimeBarView).Scale = scale;
    }

    /// <summary>
    /// Keys are ignored while typing a chat message or while paused. With no dialog open and manual
    /// words allowed, a key may start an online-mode word and re-tap the previously selected start
    /// square. While a word is being entered, letters go to the word, or to the joker dialog when a
    /// dialog is open.
    /// </summary>
    public override void KeyPressed(char letter, bool isShiftKeyPressed)
    {
        if (IsEnteringTchatMessage || IsGameInPause) return;
        if (!IsDialogDisplayed && CanManuallyAddWord && !TrainingManager.IsEnteringWord)
        {
            if (TryEnterOnlineModeWord() && TrainingManager.PreviouslySelectedStartSquare != null)
            {
                BoardCaseTapped(TrainingManager.PreviouslySelectedStartSquare);
            }
        }
        if (TrainingManager.IsEnteringWord && TrainingManager.CurrentSquare != null)
        {
            if (!IsDialogDisplayed)
            {
                TryAddKeyPressedLetter(letter, isShiftKeyPressed);
            }
            else
            {
                CurrentJokerLetterDialog?.KeyPressed(letter);
            }
        }
    }
    
    /// <summary>
    /// Returns the first ChooseJokerLetterDialog in DisplayedDialogs order, or null when none is
    /// displayed.
    /// </summary>
    public ChooseJokerLetterDialog? CurrentJokerLetterDialog
    {
        get {
            foreach (BaseDialog dialog in DisplayedDialogs)
            {
                if (dialog is ChooseJokerLetterDialog chooseJokerLetterDialog) return chooseJokerLetterDialog;
            }
            return null;
        }
    }
    
}
