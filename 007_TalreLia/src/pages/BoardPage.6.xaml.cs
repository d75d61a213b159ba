/*
 * Drives the board screen of a letter-placing word game on .NET MAUI. It builds the board, hand,
 * score and timer layouts, takes letters from the keyboard, drags and board clicks, scores the
 * word being built, runs the round and between-round timers, and reacts to online room, chat and
 * spectate messages. Board, HandLetters, BaseHandLetters, TrainingManager and RoundStartTimeMs are
 * the state most methods share. Init must run first because it creates Board, both hands and the
 * TrainingManager; BeginGame or BeginOnlineGame then resets them, and GoToNextStep starts play
 * either at once through StartUserPlay or after the between-rounds countdown. Keyboard letters
 * pass through TryAddKeyPressedLetter and AddLetter into UiUpdateAfterLetterAdd, while OnTimerTick
 * and the between-rounds chain call HandleTimeEndAlerts, which can end the round through
 * StopUserPlay.
 */
using System.Collections;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using TalreLia.audio;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.pages.common;
using TalreLia.save;
using TalreLia.uiutils;
using TalreLia.uiutils.spectate;
using TalreLia.utils;
using TalreLia.utils.bubble;
using TalreLia.utils.dicoutils;
using TalreLia.utils.error;
using Microsoft.Maui.Controls.Xaml;
using Plugin.Maui.Audio;
using IDispatcherTimer = Microsoft.Maui.Dispatching.IDispatcherTimer;

namespace TalreLia.pages;

using static TroisMotsKtx;
using static GeneralUtils;

using static BoardColors;
using static PaintUtils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract partial class BoardPage : HandLettersPage, IGameStartDialogPage
{
    /// <summary>
    /// Pass-through to BestWordsListView.ItemClickIsEnabled with no state of its own. PageLoaded
    /// switches it on, and InitSpectateLayout switches it off so a spectator cannot pick words.
    /// </summary>
    public bool IsListViewItemClickEnabled
    {
        set => BestWordsListView.ItemClickIsEnabled = value;
        get => BestWordsListView.ItemClickIsEnabled;
    }

    /// <summary>
    /// Pass-through to the right-button click flag of BestWordsListView. PageLoaded enables it and
    /// InitSpectateLayout disables it, the same way as the left-click flag.
    /// </summary>
    public bool IsListViewRightItemClickEnabled
    {
        set => BestWordsListView.RightItemClickIsEnabled = value;
        get => BestWordsListView.RightItemClickIsEnabled;
    }

    /// <summary>
    /// Only builds the XAML component tree. Board, the two hands and the TrainingManager are
    /// created later in Init, so any member that reads Board before Init runs sees null.
    /// </summary>
    protected BoardPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Public setter with a protected getter. Init creates the manager when it creates the Board,
    /// and InitTrainingManager creates it again for PageHolder.BoardPage. Several callers
    /// null-check it before use.
    /// </summary>
    public TrainingManager TrainingManager
    {
        set;
        protected get;
    }

    /// <summary>
    /// Backing field for OnlineGameStartTime. StartGameReceived writes -1 here when the game has
    /// already started or the local round number differs from the server's, and
    /// StartOnlineCountdown is then told to count from scratch.
    /// </summary>
    private long _onlineGameStartTime;

    private long OnlineGameStartTime
    {
        set => _onlineGameStartTime = value;
        get => _onlineGameStartTime;
    }

    /// <summary>
    /// Offline timer bookkeeping in milliseconds. UpdateTimerBaseTime and UpdateTimerLayout load
    /// _roundTimeMs from the first value of the selected time settings, and GameEndedJustNow shows
    /// _roundTimeMs plus the pending offset as the final time.
    /// </summary>
    int _roundStartTimeMs;
    int _roundTimeMs;

    // To make up for the moment the round started and when the score/time UIs are initiated = also round start time (important for replay)!
    int _roundStartTimeMsOffset;

    /// <summary>
    /// Token for the recurring one-second between-rounds action. StopBetweenRoundsTimer cancels it
    /// and then installs a fresh source. Without the replacement,
    /// UpdateBetweenRoundsTimeRecurrently would keep seeing a cancelled token and return at once on
    /// every later start.
    /// </summary>
    private CancellationTokenSource TimeBetweenRoundsCancellationTokenSource
    {
        set;
        get;
    } = new CancellationTokenSource();

    /// <summary>
    /// Wall-clock time in milliseconds at which the round starts or started. GoToNextStep can set
    /// it in the future, by now plus timeBetweenRoundsPerf. OnTimerTick then shows now minus this
    /// value as elapsed time, and the between-rounds countdown shows this value minus now as
    /// remaining time.
    /// </summary>
    protected long RoundStartTimeMs
    {
        private set;
        get;
    }

    /// <summary>
    /// Accumulated paused time. ResumeGame adds the length of each pause. UpdateRoundStartTimeMs
    /// uses zero or non-zero to decide whether a round starts now or is shifted by the time spent
    /// paused.
    /// </summary>
    private long RoundStartPauseTimeMs
    {
        set;
        get;
    }

    /// <summary>
    /// Created only once, in Init, while it is still null, and then reused. Later resets go through
    /// Board.InitBoard, which clears its content instead of replacing the object, so references
    /// held by TrainingManager stay valid.
    /// </summary>
    public Board Board
    {
        get;
        private set;
    }

    /// <summary>
    /// Snapshot of the "more" menu entries as item and string-id pairs. Each InitMoreMenuItems call
    /// replaces it with a copy of a pooled list, so the page never keeps a list that the pool will
    /// hand out again.
    /// </summary>
    private List<Pair<MoreMenuItem, string>> MoreMenuItems
    {
        set;
        get;
    }

    private List<SettingsMenuItem> SettingsMenuItems
    {
        set;
        get;
    }

    private List<OptionsMenuItem> OptionsMenuItems
    {
        set;
        get;
    }

    /// <summary>
    /// True while a game is paused. Keyboard letters, board clicks, the reliquate dialog and word
    /// cancellation all return early while it is set; BeginGame, BeginOnlineGame and
    /// GameEndedJustNow clear it.
    /// </summary>
    public bool IsGameInPause
    {
        private set;
        get;
    }

    /// <summary>
    /// Second hand kept next to HandLetters. InitCurrentAndBaseHandLetters and
    /// GameSettingsRetrieved refill both hands tile by tile, each from its own GiveNextLetter, and
    /// TrainingManager receives both through UpdateCurrentAndBaseHandLetters.
    /// </summary>
    public HandLetters BaseHandLetters
    {
        set;
        get;
    }

    /// <summary>
    /// In this code it changes only through AddScore and RemoveScore, which both send the new total
    /// through SendFirstReidentifiedScoreLastUpdateTime before storing it.
    /// </summary>
    public virtual int UserScore
    {
        protected set;
        get;
    }

    /// <summary>
    /// One-based number of the round being replayed. UpdateReplayTopLeftAndRightValues reads list
    /// entries at ReplayRoundNumber - 1 from the start or at ^ReplayRoundNumber from the end.
    /// TryQuitReplay sets it back to 0.
    /// </summary>
    protected int ReplayRoundNumber
    {
        set;
        get;
    }

    /// <summary>
    /// The preference is written before UpdateDrivenGameForUserRole runs, so anything that reads
    /// SELECT_LETTERS during that update already gets the new value.
    /// </summary>
    public void SetSelectLetters(bool selectLetters)
    {
        Preferences.Set(Prefs.SELECT_LETTERS, selectLetters);

        UpdateDrivenGameForUserRole();
    }

    /// <summary>
    /// Stores the settings through the same path BeginGame uses (perf values, dictionary choice and
    /// rule limits), then refreshes the driven game for the user's role.
    /// </summary>
    public void StoreCustomGameSettingsInPrefs(GameSettings customGameSettings)
    {
        StoreGameSettingsInPrefs(customGameSettings);

        UpdateDrivenGameForUserRole();
    }

    /// <summary>
    /// Offline, the settings go to local prefs and the driven game is refreshed. Online, the
    /// serialized string goes through TrySetOnlinePerfValue instead, and the role update is
    /// skipped. A null settings object skips the offline store, but UpdateDrivenGameForUserRole
    /// still runs.
    /// </summary>
    public virtual void StoreCustomTimeSettingsInPrefs(TimeSettings customTimeSettings)
    {
        if (TnConnectionHolder.ConnectionToServer == null)
        {
            customTimeSettings?.StoreSettingsInPrefs();

            UpdateDrivenGameForUserRole();
        }
        else
        {
            TrySetOnlinePerfValue(Prefs.TIME_SETTINGS, customTimeSettings?.ToFileValueString(),
                Prefs.OnlinePerfTypes.DICT_GAME_FEATURE_INT);
        }
    }

    /// <summary>
    /// Both values go through the write-only pref setters below. BeginGame calls this with either
    /// the stored chrono values or a no-chrono set, depending on the start dialog index.
    /// </summary>
    public void StoreChronoOptionsInPrefs(ChronoOptions chronoOptions)
    {
        StoredAlarmTimePerf = chronoOptions.AlarmTime;
        StoredIsChronoEnabledPerf = chronoOptions.IsChronoEnabled;
    }

    /// <summary>
    /// Only keeps the options in memory. DoBeforeFinish writes them to prefs when the start dialog
    /// is left on page index 2.
    /// </summary>
    public void StoreCustomChronoOptionsInPrefs(ChronoOptions customChronoOptions)
    {
        StoredCustomChronoOptions = customChronoOptions;
    }

    /// <summary>
    /// Static write-only forwarder to StoredTimeBetweenRoundsPerf, which InitPerfVars reads back
    /// into timeBetweenRoundsPerf on the next init.
    /// </summary>
    public static int StoredTimeBetweenRounds
    {
        set => StoredTimeBetweenRoundsPerf = value;
    }

    /// <summary>
    /// Write-only setters that persist a single value each. The pages read these values back
    /// through Prefs or PerfsGame in InitPerfVars rather than through these properties.
    /// </summary>
    protected int StoredAlarmTimePerf
    {
        set => Prefs.Set(Prefs.ALARM_TIME, value);
    }

    protected bool StoredIsChronoEnabledPerf
    {
        set => Prefs.Set(Prefs.IS_CHRONO_ENABLED, value);
    }

    private static int StoredPulledLettersNumberPerf
    {
        set => Prefs.Set(Prefs.PULLED_LETTERS_NUMBER, value);
    }

    private int StoredMaxPlayedLettersNumberPerf
    {
        // Stored through PerfsGame with the DICT_INT online type, unlike the plain Prefs setters
        // above it.
        set => PerfsGame.Set(PerfsGame.MAX_PLAYED_LETTERS_NUMBER, value, Prefs.OnlinePerfTypes.DICT_INT);
    }

    private ScrabbleBonusValues StoredScrabbleBonusDictionaryPerf
    {
        // The bonus table is stored in its file-string form with the DICT_GAME_FEATURE_INT type.
        // InitPerfVars parses the same key back with ApplyScrabbleBonusValues.
        set => PerfsGame.Set(PerfsGame.SCRABBLE_BONUS_VALUE_DICTIONARY,
            value.ToFileValueString(), Prefs.OnlinePerfTypes.DICT_GAME_FEATURE_INT);
    }

    private int StoredOdsNumPerf
    {
        set => PerfsGame.Set(PerfsGame.ODS_NUM, value, Prefs.OnlinePerfTypes.DICT_INT);
    }

    /// <summary>
    /// Assigning a view hands it, together with RightPanel, to SetRightPanelResizeView. Nothing is
    /// kept here; InitResizeRightPanelFeature is the assigner.
    /// </summary>
    private IRightPanelResizeView RightPanelResizeView
    {
        set => SetRightPanelResizeView(value, RightPanel);
    }

    /// <summary>
    /// Stays UNDEFINED until BeginGame, offline and without a driven game, picks ULTRA_COMPLETE or
    /// REGULAR from the stored game level. ResetRoundVocLevel forces REGULAR.
    /// </summary>
    public VocLevel RoundVocLevel
    {
        set;
        get;
    } = VocLevel.UNDEFINED;

    /// <summary>
    /// The Board null check makes a repeated Init keep the existing board, hands and training
    /// manager. They are created before base.Init, so they already exist while the base class
    /// initializes.
    /// </summary>
    public override void Init(bool isFirstInit)
    {
        if (Board == null)
        {
            Board = new Board();
            HandLetters = new HandLetters();
            BaseHandLetters = new HandLetters();
            TrainingManager = new TrainingManager(this, Board);
            TrainingManager.OnPageInit(HandLetters);
        }

        base.Init(isFirstInit);

        // The NoException lookup returns null when no game matches the persistent id, and only a
        // found game is added to StoredNewDrivenGames.
        DrivenGame =
            Singletons.TnDbConnection.DrivenGameDao.GetDrivenGameNoException(trouveDroitGameParameters.PersistentGameId);

        if (DrivenGame != null)
        {
            StoredNewDrivenGames.Add(DrivenGame);
        }

        // A new right page is built on every Init, bound to this board page.
        PageHolder.RightMenisquePage = new RightMenisquePage(this);

        // Stays false until the page is confirmed open. UpdateTimerLayout, BeginGame's layout
        // branch and StopUserPlay's spinner hiding all check it; PlayerLeftRoomUiUpdate sets it
        // back to true.
        PageIsOpenedOk = false;

        InitPerfVars();

        InitOnlineModePartialLayout();

        InitTutoExecToDoList();

        Board.InitBoard();

        // The searching-words grid is collapsed to zero size until a search fills it.
        SearchingWordsGrid.HeightRequest = 0;
        SearchingWordsGrid.WidthRequest = 0;

        InitMainLayout();

        UpdateDisplayScale(false, false);

        // show the stored games
        if (IsFirstPageInit)
        {
            Pages.GetOtherPage(trouveDroitStartDialogPage).InitialSetup();
            Pages.GetOtherPage(trouveDroitGamePage).InitialSetup();
            Pages.GetOtherPage(trouveDroitHistoryPage).InitialSetup();
        }

        InitReplayLayout();

        UpdatePausedLayout();

        // The start dialog is skipped for spectators, when the parameters do not ask for it, and
        // when one is already showing, which keeps a second copy from stacking.
        if (!onlineGameWithSpec && trouveDroitGameParameters.showStartDialog &&
            !DialogHolder.IsDialogDisplayed(DialogType.GAME_START))
        {
            ShowGameStartDialog(DrivenGame);
        }

        UpdateEndDisplayWordsDialog();
    }

    /// <summary>
    /// Gestures are reattached each time the page appears. The layout pass runs only while the
    /// resize manager is mid-update and the board is the current page.
    /// </summary>
    protected override void OnAppearing()
    {
        InitGestures();

        if (ResizeLayoutManager.IsUpdating() && CurrentPageType == PageType.BOARD)
        {
            // update image scales of inner views, especially "hand" which use width
            ResizeLayoutManager.UpdatePageLayout();
        }

        UpdatePausedLayout();
    }

    /// <summary>
    /// Copies pref-backed values into the page's working fields. The bonus string is parsed with a
    /// context label used in error reports, and the stored time-settings string is applied as the
    /// current selection.
    /// </summary>
    protected virtual void InitPerfVars()
    {
        odsNumPerf = PerfsGame.GetGeneralGameFeatureInt(PerfsGame.ODS_NUM);
        pulledLettersNumberPerf = Prefs.GetInt(Prefs.PULLED_LETTERS_NUMBER);
        isChronoEnabledPerf = Prefs.GetBool(Prefs.IS_CHRONO_ENABLED);
        alarmTimePerf = Prefs.GetInt(Prefs.ALARM_TIME);
        var scrabbleBonusValuesString = PerfsGame.GetString(PerfsGame.SCRABBLE_BONUS_VALUE_DICTIONARY);
        ApplyScrabbleBonusValues(scrabbleBonusValuesString, "- at InitPerfVars(), ");

        timeBetweenRoundsPerf = StoredTimeBetweenRoundsPerf;
        var timeSettingsString = Prefs.GetString(Prefs.TIME_SETTINGS);
        TimeSettings.ApplyTimeSettingsFromPrefsString(timeSettingsString);
        maxPlayedLettersNumberPerf = PerfsGame.GetInt(PerfsGame.MAX_PLAYED_LETTERS_NUMBER);
    }

    /// <summary>
    /// Spectators get the spectate layout; players get chat and online menu.
    /// RoomMasterSwitchedUpdate runs in both cases.
    /// </summary>
    protected void InitOnlineModeLayout()
    {
        if (onlineGameWithSpec)
        {
            InitSpectateLayout();
        }
        else
        {
            InitTchatLayout(true);
            InitOnlineMenuLayout(true);
        }

        RoomMasterSwitchedUpdate();
    }

    /// <summary>
    /// On the first call the expanded state is restored from preferences and the button images are
    /// set. Every call then resets the height, clears both chat entries and moves focus from the
    /// active chat to the message list.
    /// </summary>
    protected virtual void InitTchatLayout(bool isFirstInit)
    {
        if (isFirstInit)
        {
            isTchatExpanded = StoredIsChatExpanded;
            TchatButton.SetButtonImageBorder("chat_edit_button", "chat_edit_button_up");
            TchatButton.SetButtonImageBorder("close_button", "close_button_up");
        }

        UpdateTchatHeight();

        InactiveTchatEntry.Text = "";
        ActiveTchatEntry.Text = "";
        ActiveTchat.Unfocus();
        TchatMessagesListView.Focus();
        UpdateTchatVisibility();
    }

    private void UpdateTchatHeight()
    {
        // Expanded, the grid takes the full tchatHeight and the message list gets 55 less;
        // collapsed, the grid is 35 high and the list is 0. With a tchatHeight of 300: grid 300,
        // list 245.
        TchatEntriesParentGrid.HeightRequest = isTchatExpanded ? TchatSettings.tchatHeight : 35;
        TchatMessagesListView.HeightRequest = isTchatExpanded ? TchatSettings.tchatHeight - 55 : 0;
    }

    /// <summary>
    /// Every online button is disabled first. UpdateOnlineMenuLayout then re-enables invite,
    /// rematch and settings, while the start buttons stay off. The settings request is a no-op
    /// without a connection; its answer arrives in OnlineSettingsRetrieved, which refreshes the
    /// menu again.
    /// </summary>
    private void InitOnlineMenuLayout(bool isFirstInit)
    {
        InviteButton.IsEnabled = false;
        RematchButton.IsEnabled = false;
        OnlineSettings.IsEnabled = false;
        StartFirstButton.IsEnabled = false;
        StartNextButton.IsEnabled = false;
        StartNextButtonBorder.IsVisible = false;
        UpdateOnlineMenuLayout();
        TnConnectionHolder.ConnectionToServer?.AskOnlineSettings();

        if (isFirstInit)
        {
            ArenaSettingsButton.SetButtonImageBorder("arena_settings_button", "arena_settings_button_up");
            SwitchReadyButton.SetButtonImageBorder("toggle_ready_button", "toggle_ready_button_up");
            InvitePlayersButton.SetButtonImageBorder("invite_button", "invite_button_up", "invite_button_off");
            RematchButton.SetButtonImageBorder("rematch_button", "rematch_button_up", "rematch_button_off");
        }
    }

    /// <summary>
    /// Blue is added first, red second, and the label is inserted at index 0, so the children end
    /// up as label, blue, red. UpdateLayout relies on the blue button being child 1.
    /// </summary>
    private void InitChooseTeamLayout()
    {
        ChooseTeamLabel = new CustomRegularLabel().WithWidth(blueLayoutWidth).WithHeight(50)
            .WithLineBreakMode(LineBreakMode.WordWrap);

        ChooseBlueTeamButton = new MyPagesButton(context).WithTextFlow("choose_blue_layout_text", 110, WidthFlow.TOTAL,
            MyPagesButtonTextType.FREE, 10, 19, Constants.LAYOUT_WIDTH_RATIO / 40);
        ChooseTeamLayout =
            new ViewBuilder().BuildHorizontalStackLayout(spacing: 15, children: [ChooseBlueTeamButton.ContentLayout]);

        ChooseRedTeamButton = new MyPagesButton(context).WithTextFlow("choose_red_layout_text", 110, WidthFlow.TOTAL,
            MyPagesButtonTextType.FREE, 10, 19, Constants.LAYOUT_WIDTH_RATIO / 40);
        ChooseTeamLayout.Add(ChooseRedTeamButton.ContentLayout);

        ChooseTeamLayout.Insert(0, ChooseTeamLabel);
    }

    protected void ArenaSettingsButton_OnClicked(object sender, EventArgs e)
    {
        DisplayInfoReceived("display_arena_settings");
    }

    /// <summary>
    /// Uses the stored connection info, or copies it from the live server connection; with neither
    /// available the invite page is not opened.
    /// </summary>
    protected void InvitePlayersButton_OnClicked(object sender, EventArgs e)
    {
        if (StoredCurrentConnection == null)
        {
            if (TnConnectionHolder.ConnectionToServer == null)
            {
                return;
            }

            StoredCurrentConnection = TnConnectionHolder.ConnectionToServer.ConnectionInfo;
        }

        PageHolder.InvitePlayersPage.InitInvitePlayersLayout();
        DisplayOtherPage(PageType.INVITE_PLAYERS);
    }

    protected void UpdateOnlineMenuLayout()
    {
        InviteButton.IsEnabled = true;
        RematchButton.IsEnabled = true;
        OnlineSettings.IsEnabled = true;
        UpdateRoomMasterButtonsLayoutVisibility();
        UpdateOnlineMenuTeamsLayout();
    }

    protected virtual void UpdateRoomMasterButtonsLayoutVisibility()
    {
        // Both checks compare against true, so a missing connection counts as not room master and
        // not valid, and start-as-team stays disabled.
        var isRoomMaster = TnConnectionHolder.ConnectionToServer?.OnlineInfo.IsRoomMasterMe == true;
        var roomSettingsAreValid = TnConnectionHolder.ConnectionToServer?.OnlineInfo.CurrentRoomSettingsAreValid ==
                                   true;
        StartGameAsTeamButton.IsEnabled = isRoomMaster && roomSettingsAreValid;
    }

    private void UpdateOnlineMenuTeamsLayout()
    {
        // Spectators never see team buttons. Past this point MyOnlinePlayer is read from the live
        // connection, so a connection must exist.
        if (onlineGameWithSpec)
        {
            return;
        }

        var myPlayer = TnConnectionHolder.ConnectionToServer.OnlineInfo.MyOnlinePlayer;
        var chooseTeamButtonsAreVisible = myPlayer.IDidntChooseAnyTeam() && !myPlayer.IsSpectator();
        ChooseTeamLayout.IsVisible = chooseTeamButtonsAreVisible;
        // Only one row definition is rewritten: row 8 gets 35 when the buttons show, otherwise row
        // 7 does. The other row keeps whatever definition it had before.
        MenuGridLayout.RowDefinitions[chooseTeamButtonsAreVisible ? 8 : 7] = new RowDefinition(35.0);
    }

    public virtual void TournamentGameStartServerAdvised()
    {
        // not used by default
    }

    public virtual void TournamentGameStartServerNotAdvised(string errorMessage)
    {
        // not used by default
    }

    /// <summary>
    /// Starting the one-second fade of the flash view is the only control-button setup done here;
    /// BeginGame, StartPlayAfterHandFilled and InitSpectateLayout call it at game or round start.
    /// </summary>
    private void InitControlButtons()
    {
        FlashTopView.FadeOutFlash(1000);
    }

    private void UpdateTchatButton()
    {
        // The chat button is only recoloured while an unread message is pending; clearing the flag
        // happens in ResetTchat.
        if (!UnreadTchatMessage)
        {
            return;
        }

        TchatButton.SetButtonMessageColor(PastelLightBlue);
    }

    /// <summary>
    /// The toast key depends on whether the newcomer is a spectator. The chat button turns brown,
    /// then the master-only settings, online menu and chat visibility are refreshed.
    /// </summary>
    public override void NewRoomPlayerAddedUiUpdate(OnlinePlayer player)
    {
        var playerNameToDisplay = player.GetPlayerNameForScore();
        Toast.Make(TextHolder.GetString(player.IsSpectator() ? "spectator_added_message" : "new_room_member_joined",
                TmpStringPart1: playerNameToDisplay))
            .Show();
        TchatButton.SetButtonMessageColor(PastelBrown);

        // Custom game settings visibility based on room master
        CustomGameSettingsElementsVisibility();

        UpdateOnlineMenuLayout();
        UpdateTchatVisibility();
    }

    public override void PlayerLeftRoomUiUpdate(OnlinePlayer player, bool amINewRoomMaster)
    {
        if (amINewRoomMaster)
        {
            // The condition reduces to ready and either waiting or ended. For example, ready but
            // neither waiting nor ended clears both stored ready flags before taking over as room
            // master.
            if (!(isPlayerReady && isWaitingForNewGame || isPlayerReady && isGameEnded))
            {
                Preferences.Set(Prefs.STORED_IS_READY, false);
                Preferences.Set(Prefs.STORED_IS_READY_TO_REPLAY, false);
            }

            SwitchedToMaster();
        }
        else
        {
            // When someone else becomes master, the current game is dropped from the list and the
            // page is marked open again.
            DeleteGameFromList();

            PageIsOpenedOk = true;
        }

        if (TchatButton.IsVisible)
        {
            TchatButton.SetButtonMessageColor(PastelBrown);
        }

        var playerNameToDisplay = player.GetPlayerNameForScore();
        Toast.Make(TextHolder.GetString(player.IsSpectator() ? "spectator_removed_message" : "player_left_message",
                TmpStringPart1: playerNameToDisplay, TmpStringPart2: player.HowToDisplayPlayer()))
            .Show();

        UpdateOnlineMenuLayout();

        UpdateCheckWordButtonImage();

        UpdateTchatVisibility();
    }

    /// <summary>
    /// Messages are always added to the chat list. Only when the chat is collapsed is the button
    /// turned orange, the unread flag set and a dot added for the sender.
    /// </summary>
    public override void TchatMessageReceived(TchatMessage message)
    {
        var chatEntry = message.ToChatEntry();
        UiUtilsGeneral.AddChatEntry(chatEntry);

        if (!isTchatExpanded)
        {
            TchatButton.SetButtonMessageColor(PastelOrange);
            UnreadTchatMessage = true;
            TryAddUnreadMessageDot(chatEntry.PlayerId);
        }

        UpdateTchatLayout();
    }

    public override void PersistentGamePlayersInfosMessageReceived(string forfeitedPlayerId)
    {
        UiUtilsGeneral.PersistentGamePlayersInfosMessageReceived(forfeitedPlayerId, this);
    }

    /// <summary>
    /// Marks the game as started and updates the start button. Time watching resumes only for a
    /// player who has not finished.
    /// </summary>
    protected virtual void AllPlayersAreConnectedAgain()
    {
        DidGameStart = true;
        TrySetButtonGameStarted();

        if (!IsPlayerFinished)
        {
            WatchTime();
        }

        UiUtilsGeneral.TryDeclareForfeitedPlayerReady(this);
    }

    public override void TeamsUpdated()
    {
        UpdateOnlineMenuTeamsLayout();
    }

    /// <summary>
    /// Players only record their latency; spectators display the latency text instead.
    /// </summary>
    public override void LatencyUpdated(int latencyMs)
    {
        if (!onlineGameWithSpec)
        {
            UiUtilsGeneral.StoreLatencyMs(latencyMs);
        }
        else
        {
            UiUtilsGeneral.TryDisplayLatencyTextView(this, false);
        }
    }

    public override void OnlineSettingsRetrieved(bool nowPlayInTeam)
    {
        UpdateOnlineMenuLayout();
        UiUtilsGeneral.CheckSettingsChangesDifferalValidation(this, nowPlayInTeam);
    }

    public override void TimeSettingsRetrieved()
    {
        UpdateTimerBaseTime(TimeSettings.CurrentSelectedTimeSettings);
    }

    /// <summary>
    /// Reapplies newly received settings: special letters, board squares, an emptied best-word
    /// list, refilled hands and the road map.
    /// </summary>
    public override void GameSettingsRetrieved()
    {
        InitSpecialLetters();
        UpdateCheckWordButtonImage();
        var gameSettings = GameSettings.CurrentSelectedGameSettings;
        Board.SquareDictionary = gameSettings.GetBoardSquaresDictionary();
        BestWordsListView.SelectedItem = null;
        BestWordsListView.ItemsSource = null;
        HandLetters.Tiles.ForEach(tile => tile.Character = HandLetters.GiveNextLetter());
        BaseHandLetters.Tiles.ForEach(tile => tile.Character = BaseHandLetters.GiveNextLetter());
        ClearWordsList();
        UpdateHandLetterContainerAndButtonsLayout();

        TryInitRoadMapDialog();

        // The flag is cleared on the old end-line squares before the new list replaces them;
        // otherwise squares from the previous settings would keep IsEndLineSquare set.
        Board.EndWordSquaresForEachLine?.ForEach(square => square.IsEndLineSquare = false);
        Board.EndWordSquaresForEachLine = gameSettings.GetEndLineSquares();
        Board.EndWordSquaresForEachLine?.ForEach(square => square.IsEndLineSquare = true);
    }

    /// <summary>
    /// Enables the list interactions and loops the alarm sound once its player is ready.
    /// DisplayBubble also calls this before showing any bubble.
    /// </summary>
    protected virtual void PageLoaded()
    {
        BestWordsListView.ItemClickIsEnabled = true;
        BestWordsListView.SelectionIsEnabled = true;
        BestWordsListView.RightItemClickIsEnabled = true;

        TryUpdateIsAlarmPlayerReady();
        if (alarmPlayer?.IsReady == true)
        {
            LoopSound();
        }

        UpdateTimerLayout();
        if (DidGameStart)
        {
            WatchTime();
        }
    }

    protected virtual void ShowGameStartDialog(DrivenGame drivenGame)
    {
        DialogHolder.GameStartDialog(drivenGame);
    }

    /// <summary>
    /// The team dialog appears only with a connection, when it is not already shown, when the
    /// player has not chosen a team, and in team play. For a spectator modeIsNotTeam is false, so a
    /// spectator without a team can still be asked.
    /// </summary>
    private void TryDisplayAskChooseTeamDialog()
    {
        if (TnConnectionHolder.ConnectionToServer == null)
        {
            return;
        }

        var alreadyChosen = TnConnectionHolder.ConnectionToServer.OnlineInfo.MyOnlinePlayer.IDidntChooseAnyTeam()
            .Not();
        var modeIsNotTeam = TnConnectionHolder.ConnectionToServer.OnlineInfo.MyOnlinePlayer.IsSpectator().Not() &&
                            (onlineGameWithSpec || nowPlayInTeam.Not());

        if (DialogHolder.IsDialogDisplayed(DialogType.CHOOSE_TEAM) ||
            alreadyChosen ||
            modeIsNotTeam
           )
        {
            return;
        }

        DialogHolder.ChooseTeamDialog();
    }

    /// <summary>
    /// A game that ended just now takes the full end path. One already over, or forced, only
    /// refreshes the driven-game role and the end UI. Otherwise nothing happens.
    /// </summary>
    protected void CheckEndGame(string stackTrace, bool endedJustNow, bool forceEndGame)
    {
        if (endedJustNow)
        {
            GameEndedJustNow(stackTrace);
            return;
        }

        if (!isGameOver && !forceEndGame)
        {
            return;
        }

        // game is already ended
        UpdateDrivenGameForUserRole();
        UpdateEndGameUi();
    }

    /// <summary>
    /// Ends the game: pause cleared, timer stopped, stored games cleared and marked modified.
    /// </summary>
    protected virtual void GameEndedJustNow(string stackTrace)
    {
        PageEntered();

        PlayingSpectator = false;

        IsGameInPause = false;

        StopDispatcherTimer();

        StoredHandLetters = null;
        DrivenGame = null;
        StoredNewDrivenGames.ClearDeletedGamesList();
        StoredNewDrivenGames.ClearPresentGamesList();
        StoredNewDrivenGames.ClearToBeDeletedList();

        StoredNewDrivenGames.HasBeenModifiedWhileAnotherPageWasShown = true;
        DeleteGameFromList();
        // The deleted list is written to the database after DeleteGameFromList runs, and the
        // present list is cleared a second time afterwards.
        StoredNewDrivenGames.UpdateDeletedGamesInDb();
        StoredNewDrivenGames.ClearPresentGamesList();

        StoredHandLetters = null;

        UpdateEndGameUi();

        // The dialog receives the count of user words that are not the default placeholder word,
        // along with golden-tile info and the stored maximum rounds.
        DialogHolder.EndGameDialog(Board.CurrentLineWordValue, UserWords.Count(unmodifiableWord => !unmodifiableWord.IsDefaultNewWord()),
            SpecialLetter.GetGoldenTilesInfos(UserScore), Prefs.GetInt(Prefs.MAX_ROUNDS_NUMBER), stackTrace);

        Board.IsLastWordInSquareDeleted = false;

        // Set end-times for offline games
        if (TnConnectionHolder.ConnectionToServer == null && trouveDroitGameParameters.drivenGameType != DrivenGameType.TOURNAMENT)
        {
            // Offline non-tournament games show the final time as the round time plus the pending
            // start offset.
            TimerTextLayout.Text = FormatSecondTime(_roundTimeMs + _roundStartTimeMsOffset);
        }
    }

    private void InitGameEndedLayout()
    {
        // The label text is composed from its string id and two parts, and it stays hidden until
        // SetGameEndedTextViewVisible(true).
        gameEndedLabel = new ViewBuilder().WithSimpleLabelRegularStringId("game_ended_label",
                Constants.LAYOUT_WIDTH_RATIO / 80)
            .WithText(TextHolder.GetCompleteString(GameEndedLabelStringId, GameEndedLabelPart1, GameEndedLabelPart2))
            .WithAlignment(TextAlignment.Center, TextAlignment.Center)
            .WithVisibility(visible: false).Build();
    }

    private void InitHandReliquateLayout()
    {
        // The reliquate label starts hidden, and the custom layout wraps it.
        HandReliquateLabel = new ViewBuilder().WithSimpleLabelRegularStringId("hand_reliquate_layout_text",
                Constants.LAYOUT_WIDTH_RATIO / 30)
            .WithAlignment(TextAlignment.Center, TextAlignment.Center).WithVisibility(visible: false).Build();
        HandReliquateLayout = new CustomHandReliquateLayout(HandReliquateLabel);
    }

    private void InitHandContainerLayout()
    {
        AboveOrBelowHandLayout = new CustomHandContainerLayout(this);
        // The reliquate layout is stacked above the above-or-below hand container.
        OverallHandReliquateLayout =
            new ViewBuilder().BuildVerticalStackLayout(children: [HandReliquateLayout, AboveOrBelowHandLayout]);
    }

    /// <summary>
    /// Also assigns TimerTextLayout. InitTimerLayout, called from InitScoreTimeLayout, assigns it
    /// again, so the label from whichever init runs last is the one in use.
    /// </summary>
    private void InitTimeBarLayout()
    {
        InitTopTimeBarView();
        TryInitSuperBonusImage();
        TimerImage.ChangeImage(Color.FromRgba(0, 0, 0, 10), MyPagesColor, true);
        TimerTextLayout = new ViewBuilder().WithSimpleTimePopupLabel().BuildLabel();
        TopTimeViewLayout = new ViewBuilder().WithOpacity(1.0f)
            .WithVerticalOptions(LayoutOptions.End)
            .BuildHorizontalStackLayout();
    }

    /// <summary>
    /// Builds the timer row and this player's score column. Duplicate offline games add two more
    /// columns that rotate on a single tap; every mode then gets the played-word entry and its
    /// spinner.
    /// </summary>
    protected virtual void InitScoreTimeLayout(bool isTinyScreen, bool update = false)
    {
        InitTimerLayout();
        var borderSpacing = Constants.LAYOUT_WIDTH_RATIO / 150;
        TimerLayout = new ViewBuilder().WithHorizontalOptions(LayoutOptions.Start)
            .BuildCustomHorizontalStackLayout(spacing: borderSpacing,
                children: [TimerImage, TimerTextLayout]);
        var scoresLayout = InitScoresLayout(out var scoreLayout);
        MyScoreLabel = scoreLayout.VerticalScoreLabel;
        MyScoreTextLabel = scoreLayout.ScoreTextLabel;
        MyScoreLayout = scoresLayout;
        MyScoreDuploLabel = scoreLayout.ScoreDuploLabel;

        if (trouveDroitGameParameters.drivenGameType == DrivenGameType.DUPLICATE && !onlineGameWithSpec)
        {
            score2Layout = InitScoresLayout(out var score2TextLayout);
            score2Label = score2TextLayout.VerticalScoreLabel;
            score2DuploLabel = score2TextLayout.ScoreDuploLabel;

            score3Layout = InitScoresLayout(out var score3TextLayout);
            score3Label = score3TextLayout.VerticalScoreLabel;
            score3DuploLabel = score3TextLayout.ScoreDuploLabel;

            // MainScoreDuploLabel records which of the three columns is currently the main one; it
            // starts as this player's own column.
            MainScoreDuploLabel = MyScoreDuploLabel;
            var otherScoreLayouts = new[] { score2Layout, score3Layout };
            var score1ToUse = -1;
            var score2ToUse = -1;

            // When this player's column is main, it shows a green "O". Each DuploScores entry
            // writes its DuploValue into the column at the same index. The first entry whose score
            // equals CurrentScore becomes score1ToUse, and the first other entry becomes
            // score2ToUse; both are drawn black. Example: scores [12, 30] with CurrentScore 30
            // give score2ToUse 0 and score1ToUse 1.
            void UpdateDuploScoresDistribution()
            {
                if (MainScoreDuploLabel == MyScoreDuploLabel)
                {
                    MyScoreDuploLabel.TextColor = PastelGreen;
                    MyScoreDuploLabel.Text = "O";

                    var index = 0;
                    score1ToUse = -1;
                    score2ToUse = -1;
                    foreach (var duploScore in DuploScores)
                    {
                        if (duploScore.Score == CurrentScore && score1ToUse == -1)
                        {
                            score1ToUse = index;
                            otherScoreLayouts[score1ToUse].VerticalScoreLabel.TextColor = Colors.Black;
                        }
                        else if (score2ToUse == -1)
                        {
                            score2ToUse = index;
                            otherScoreLayouts[score2ToUse].VerticalScoreLabel.TextColor = Colors.Black;
                        }

                        otherScoreLayouts[index].ScoreDuploLabel.Text = $"{duploScore.DuploValue}";
                        index++;
                    }

                    if (score1ToUse != -1)
                    {
                        otherScoreLayouts[score1ToUse].ScoreDuploLabel.TextColor = Colors.Black;
                    }

                    if (score2ToUse != -1)
                    {
                        otherScoreLayouts[score2ToUse].ScoreDuploLabel.TextColor = Colors.Black;
                    }
                }
                else
                {
                    // When another column is main, that column shows this player's last duplo
                    // value from TrainingManager, and the indexes computed on the previous pass
                    // are reused for colouring.
                    MainScoreDuploLabel.TextColor = Colors.Black;
                    MainScoreDuploLabel.Text = $"{TrainingManager.GetMyLastDuploValue()}";

                    MyScoreDuploLabel.TextColor = PastelGreen;
                    MyScoreDuploLabel.Text = "O";
                    if (score1ToUse != -1)
                    {
                        otherScoreLayouts[score1ToUse].VerticalScoreLabel.TextColor = Colors.Black;
                        otherScoreLayouts[score1ToUse].ScoreDuploLabel.TextColor = Colors.Black;
                    }

                    if (score2ToUse != -1)
                    {
                        otherScoreLayouts[score2ToUse].VerticalScoreLabel.TextColor = Colors.Black;
                        otherScoreLayouts[score2ToUse].ScoreDuploLabel.TextColor = Colors.Black;
                    }
                }
            }

            UpdateDuploScoresDistribution();
            MainScoreLayout = MyScoreLayout;

            // Rotates the three layout references: mine takes the old second, second takes the old
            // third, third takes the old mine.
            void SwitchLayouts()
            {
                var mainScoreLayout = score2Layout;
                score2Layout = score3Layout;
                score3Layout = MyScoreLayout;
                MyScoreLayout = mainScoreLayout;
            }

            var changeMainScoreTimes = 0;

            // After the rotation the main pointer advances: mine to second, second to third, third
            // back to mine. On a tiny screen the layout is reduced to two columns by nulling
            // score3Layout. The tap counter is then reset and the timers, scores and layout are
            // rebuilt.
            void ChangeMainScore()
            {
                SwitchLayouts();
                if (MainScoreDuploLabel == MyScoreDuploLabel)
                {
                    MainScoreDuploLabel = score2DuploLabel;
                    MainScoreLayout = score2Layout;
                    MyScoreDuploLabel = score3DuploLabel;
                    MyScoreLayout = score3Layout;
                }
                else if (MainScoreDuploLabel == score2DuploLabel)
                {
                    MainScoreDuploLabel = score3DuploLabel;
                    MainScoreLayout = score3Layout;
                    score2DuploLabel = MyScoreDuploLabel;
                    score2Layout = MyScoreLayout;
                }
                else
                {
                    MainScoreDuploLabel = MyScoreDuploLabel;
                    MainScoreLayout = MyScoreLayout;
                    score3DuploLabel = score2DuploLabel;
                    score3Layout = score2Layout;
                }

                if (isTinyScreen)
                {
                    MyScoreDuploLabel = score3DuploLabel;
                    MyScoreLayout = score3Layout;
                    score2DuploLabel = MainScoreDuploLabel;
                    score2Layout = MainScoreLayout;
                    score3DuploLabel = score3Layout.ScoreDuploLabel;
                    score3Layout = null; // to use 2 col-layout and they take all then;
                }

                changeMainScoreTimes = 0;
                UpdateBetweenRoundsTimeRecurrently();
                UpdateDuploScoresDistribution();
                UpdateTimerLayout();
                SetScoreTextViewVisible(DidGameStart);

                UiUtilsGeneral.SetScoreTimeLayout(Constants.LAYOUT_WIDTH_RATIO, isTinyScreen, !DidGameStart,
                    onlineGameWithSpec, IsFromTourneyIdAsTournament, ScoreTimeLayout,
                    TimerLayout, score2Layout, score3Layout, MyScoreLayout,
                    PageHolder.BubblesExplanationPage);
            }

            // Each tap increments a counter and starts its own 250 ms one-shot timer. A timer that
            // fires while exactly one tap is counted rotates the columns; any firing resets the
            // count to 0. Two taps within 250 ms therefore leave the first timer seeing 2 and the
            // second seeing 0, so nothing rotates.
            var ch = new CustomGestureRecognizer();
            ch.TapGestureRecognizer.Tapped += (_, _) =>
            {
                changeMainScoreTimes++;
                IDispatcherTimer t = Dispatcher.CreateTimer();

                t.Tick += (_, _) =>
                {
                    if (changeMainScoreTimes == 1)
                    {
                        ChangeMainScore();
                        RestartTimer();
                    }

                    changeMainScoreTimes = 0;
                    t.Stop();
                };

                t.Interval = TimeSpan.FromMilliseconds(250);
                t.Start();
            };
            // The same recognizer instance is shared by all three score columns, so they share one
            // tap counter.
            score1Layout.AddGestureRecognizer(ch);
            score2Layout.AddGestureRecognizer(ch);
            score3Layout.AddGestureRecognizer(ch);
        }


        // Runs in every mode; the duplicate branch also runs it again inside ChangeMainScore after
        // each rotation.
        UiUtilsGeneral.SetScoreTimeLayout(Constants.LAYOUT_WIDTH_RATIO, isTinyScreen, !DidGameStart,
            onlineGameWithSpec, IsFromTourneyIdAsTournament,
            ScoreTimeLayout, TimerLayout, score2Layout, score3Layout, MyScoreLayout,
            PageHolder.BubblesExplanationPage);

        playedWordLayout = new ViewBuilder().BuildCustomHorizontalStackLayout();

        playedWord = new NonScrollableEntry()
            .WithText("….")
            .WithTextColor(GetCorrectTextColor())
            .WithFontSize(16)
            .WithIsReadOnly(true);
        playedWord.HorizontalTextAlignment = TextAlignment.Center;
        playedWord.VerticalTextAlignment = TextAlignment.Center;
        playedWordLayout.Add(playedWord);
        if (trouveDroitGameParameters.drivenGameType == DrivenGameType.TOURNAMENT)
        {
            // The stored team color picks the symbol: 0 red, 1 blue, any other value adds no
            // symbol.
            switch (Prefs.GetInt(Prefs.MY_TOURNAMENT_COLOR_TEAM))
            {
                case 0:
                    playedWordLayout.Add(new ContentView().WithBackground(this, "red_tournament_team_symbol_image")
                        .WithWidth(15).WithHeight(15));
                    break;
                case 1:
                    playedWordLayout.Add(new ContentView().WithBackground(this, "blue_tournament_team_symbol_image")
                        .WithWidth(15).WithHeight(15));
                    break;
            }
        }

        // Half the screen width, capped at the width allowed for the word-score layout.
        playedWord.WidthRequest = CurrentScreenWidthDp / 2.0;
        playedWord.MaximumWidthRequest = ControlHolder.GetWordScoreLayoutWidth(IsFromTourneyIdAsTournament);

        var playedWordSpinner = ViewsIds.Register(new ActivityIndicator().WithHeight(15).WithWidth(15));
        playedWordSpinner.Color = MyPagesColor;
        playedWordSpinner.IsVisible = false;
        var spinnerAndScoreGrid = new ViewBuilder().WithHeight(35).BuildGrid();
        spinnerAndScoreGrid.Add(playedWordSpinner);
        spinnerAndScoreGrid.Add(playedWordLayout);
        // The background is chosen from the app theme at build time and is not updated if the
        // theme changes later.
        var playedWordLayoutBis = new Grid
        {
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = ControlHolder.GetWordScoreLayoutWidth(IsFromTourneyIdAsTournament),
            Children = { spinnerAndScoreGrid },

            Background = Application.Current.RequestedTheme == AppTheme.Light
                ? AntiquityMarbleBackground
                : DesertExpeditionBackground
        };

        playedWordLayout.Insert(0, playedWordLayoutBis);
        ControlGrid.Add(ScoreTimeLayout);

        PauseMarginView = new ViewBuilder().WithExactHeight(0).WithHeight(29).Build();

        // When the played-word sound is not playing, the method stops here. Otherwise the sound is
        // stopped, and a pending lastPlayedWord is added to the played word and then cleared.
        if (!PlayedWordPlayer?.IsPlaying == true)
        {
            return;
        }

        PlayedWordPlayer.Stop();
        if (lastPlayedWord != null)
        {
            AddWordListToPlayedWord(lastPlayedWord);
        }

        lastPlayedWord = null;
    }

    private void InitTimerLayout()
    {
        // The icon and a label reading zero seconds; span colouring later targets this label's
        // FormattedText.
        TimerImage = new ViewBuilder().WithImageSource("wait_icon.png").Build();
        TimerTextLayout = new ViewBuilder().WithBackgroundColor(Colors.Transparent)
            .WithText(FormatSecondTime(0))
            .WithTextColor(GetCorrectTextColor()).WithHorizontalOptions(LayoutOptions.Start)
            .WithVerticalOptions(LayoutOptions.Center).BuildLabel();
    }

    /// <summary>
    /// No effect online. In fixed-time mode the first settings value is shown. Otherwise mirrored
    /// defined settings load _roundTimeMs and zero the start fields, and anything else shows 0 in
    /// orange.
    /// </summary>
    public virtual void UpdateTimerBaseTime(TimeSettings currentSelectedTimeSettings)
    {
        if (TnConnectionHolder.ConnectionToServer != null)
        {
            return;
        }

        if (IsPlayAtDefinedTimeSettings())
        {
            TimerTextLayout.Text = FormatSecondTime(currentSelectedTimeSettings.GetFirstValue());
            TimerTextLayout.TextColor = MyPagesColor;
            TimerTextLayout.FormattedText.Spans[0].TextColor = GetTextColorFromTimeSettings(currentSelectedTimeSettings);
        }
        else
        {
            var useDefinedTimeSettings = IsDefinedInTimeSettingsMirrored();

            if (useDefinedTimeSettings)
            {
                _roundTimeMs = currentSelectedTimeSettings.GetFirstValue();
                TimerTextLayout.Text = FormatSecondTime(_roundTimeMs);
                TimerTextLayout.TextColor = MyPagesColor;
                TimerTextLayout.FormattedText.Spans[0].TextColor =
                    GetTextColorFromTimeSettings(currentSelectedTimeSettings);

                _roundStartTimeMs = 0;
                _roundStartTimeMsOffset = 0;
            }
            else
            {
                TimerTextLayout.Text = FormatSecondTime(0);
                TimerTextLayout.TextColor = PastelOrange;
            }

            // With defined settings the start becomes the round time; otherwise the pending offset
            // is folded in. Example: start 4000 with offset 1500 becomes 5500, and the offset goes
            // back to 0.
            _roundStartTimeMs = useDefinedTimeSettings ? _roundTimeMs : _roundStartTimeMs + _roundStartTimeMsOffset;
            _roundStartTimeMsOffset = 0;
        }
    }

    private static Color GetTextColorFromTimeSettings(TimeSettings currentSelectedTimeSettings)
    {
        // Settings defined in the bag use the drop-letter text color; every other setting uses the
        // common text color.
        return currentSelectedTimeSettings != TimeSettings.DefinedInTheBag
            ? BoardAndContainerSquareDrawInfo.InsideCommonText
            : BoardAndContainerSquareDrawInfo.InsideDropLetterText;
    }

    protected void StopTimer()
    {
        // Stops both clocks: the per-tick dispatcher timer and the between-rounds chain.
        StopDispatcherTimer();
        StopBetweenRoundsTimer();
    }

    protected void StopBetweenRoundsTimer()
    {
        // Cancels the running chain, then swaps in a new source so the next start is not blocked
        // by the cancelled token.
        TimeBetweenRoundsCancellationTokenSource?.Cancel();
        ResetTimeBetweenRoundsCancellationToken();
    }

    protected virtual void ResetTimerUi()
    {
        // Zero time in the common color, and the score text hidden.
        ResetTimerText(BoardAndContainerSquareDrawInfo.InsideCommonText);
        SetScoreTextViewVisible(false);
    }

    protected void ResetTimerText(Color textColor)
    {
        TimerTextLayout.Text = FormatSecondTime(0);
        TimerTextLayout.TextColor = textColor;
    }

    protected virtual void UpdateTimerLayout()
    {
        // No effect online. The top view is blanked before the started check, so the timer stays
        // empty until the page is open and the game has started.
        if (TnConnectionHolder.ConnectionToServer != null)
        {
            return;
        }

        ResetTopTimeViewLayout();

        if (!PageIsOpenedOk || !DidGameStart)
        {
            return;
        }

        if (IsPlayAtDefinedTimeSettings())
        {
            TimerTextLayout.Text = FormatSecondTime(TimeSettings.CurrentSelectedTimeSettings.GetFirstValue());
            TimerTextLayout.TextColor = MyPagesColor;
            TimerTextLayout.FormattedText.Spans[0].TextColor =
                GetTextColorFromTimeSettings(TimeSettings.CurrentSelectedTimeSettings);
            StopTimer(); // useless
        }
        else
        {
            var useDefinedTimeSettings = IsDefinedInTimeSettingsMirrored();
            if (useDefinedTimeSettings)
            {
                _roundTimeMs = TimeSettings.CurrentSelectedTimeSettings.GetFirstValue();
                TimerTextLayout.Text = FormatSecondTime(_roundTimeMs);
                TimerTextLayout.TextColor = MyPagesColor;
                TimerTextLayout.FormattedText.Spans[0].TextColor =
                    GetTextColorFromTimeSettings(TimeSettings.CurrentSelectedTimeSettings);
            }

            _roundStartTimeMs = useDefinedTimeSettings ? _roundTimeMs : _roundStartTimeMs + _roundStartTimeMsOffset;
            _roundStartTimeMsOffset = 0;
        }

        // The round number label is refreshed on every path that gets past the two early returns.
        SetText(RoundNumberLayout, TextHolder.GetRoundNumberString(CurrentRoundNumber));
    }

    private void ResetTopTimeViewLayout()
    {
        TimerTextLayout.Text = "";
        TimerTextLayout.TextColor = PlayTurnLabelBackColor;
        TopTimeViewLayout.BackgroundColor = PlayTurnLabelColor;
    }

    protected void ResetTopTimeBarView()
    {
        // Resets the shrink state and restores the full bar width.
        _topTimeViewScale = TopTimeViewScale.SCALE_OUT;
        SetTopTimeBarViewScale(1.0f);
    }

    private void SetTopTimeBarViewScale(float scale)
    {
        // The bar width is ControlsWidth times scale, truncated: 300 at 0.5 gives 150.
        TopTimeBarView.ProgressBarWidth = (int)(ControlsWidth * scale);
    }

    public override void KeyPressed(char letter, bool isShiftKeyPressed)
    {
        // Escape handling gets the key first, and letters are only taken when no top page was
        // escaped.
        if (!EscapeTopPage())
        {
            TryAddKeyPressedLetter(letter, isShiftKeyPressed);
        }
    }

    private void TryAddKeyPressedLetter(char enteredLetter, bool isShiftKeyPressed)
    {
        // Ignored while paused or while a drag has not been released.
        if (IsGameInPause || !IsTouchReleased /*a dragging is going on*/)
        {
            return;
        }

        if (isShiftKeyPressed)
        {
            enteredLetter = char.ToUpper(enteredLetter);
        }

        // An exact character match on a hand tile wins. Without one, the letter is treated as a
        // joker and matched in uppercase against special-letter tiles, so 'e' can find a special
        // 'E'. The index may stay -1.
        var index = HandLetters.Tiles.FindIndex(t => t.Character == enteredLetter);
        var isJoker = index == -1;
        if (isJoker)
        {
            var charToCompare = char.ToUpper(enteredLetter);
            index = HandLetters.Tiles.FindIndex(t => t.Character == charToCompare && t.IsSpecialLetter);
        }

        AddLetter(index, enteredLetter, isJoker);
    }

    /// <summary>
    /// Rescores first when a hand tile exists, then places the letter according to the joker flag
    /// and the tile index.
    /// </summary>
    protected virtual void AddLetter(int handLettersTileIndex, char letter, bool isJoker,
        bool actuallyAddLetter = true)
    {
        if (handLettersTileIndex >= 0)
        {
            UpdateWordBoardScore(); // to handle drag changing of square
        }

        // Stops on an empty letter, with no selected square, for a joker when there is no word
        // yet, or when only a rescore was wanted. The toast appears only for a real letter with no
        // direction chosen.
        if (letter.IsEmpty() || Board.LastSelectedSquare == null || isJoker && Board.LastWord == null ||
            !actuallyAddLetter)
        {
            if (letter.NotEmpty() && Board.LastSelectedSquare == null && actuallyAddLetter)
            {
                Toaster.DisplayCustomBottomToast("direction_not_chosen", TmpStringPart1: letter.ToString(),
                    TimeMs: 1500);
            }

            return;
        }

        // A joker that matched a hand tile only empties that tile here; no board square is
        // written.
        if (handLettersTileIndex >= 0 && isJoker)
        {
            HandLetters.Tiles[handLettersTileIndex].RemoveCharacter();
        }
        else
        {
            // Only computed for jokers; for plain letters it is false, so those case labels depend
            // on the tile index alone.
            var stillDisplaySeveralChars = isJoker && Board.StillDisplaySeveralChars(letter, handLettersTileIndex);

            switch (isJoker)
            {
                // A letter not in the hand is written only while the selected square still holds
                // its initial end value: a temporary letter when no end-line squares are defined,
                // both letters otherwise. A joker that does not display several characters matches
                // no case and changes nothing.
                case false when handLettersTileIndex == -1:
                {
                    if (Board.LastSelectedSquare.IsEndSquareInitialValue())
                    {
                        if (Board.EndWordSquaresForEachLine == null)
                        {
                            Board.LastSelectedSquare.AddTmpLetterTo(letter);
                        }
                        else
                        {
                            Board.LastSelectedSquare.AddBothLetterTo(letter);
                        }
                    }

                    break;
                }
                case false when stillDisplaySeveralChars:
                    Board.LastSelectedSquare.AddComplementaryLetterTo(letter);
                    TryDisplayNoneJokerUsedFromStringSetsShakeAnimation();
                    break;
                case false:
                    HandLetters.Tiles[handLettersTileIndex].RemoveCharacter();
                    break;
                case true when stillDisplaySeveralChars:
                    Board.LastSelectedSquare.AddTmpLetterTo(letter);
                    TryDisplayNoneJokerUsedFromStringSetsShakeAnimation();
                    break;
            }
        }

        // Every letter that passes the early return is appended here. PickLetterFromHand pops from
        // the end of the same list, and the clear-jokers button is enabled whenever it is
        // non-empty.
        HandLetters.CurrentJokerLetters.Add(letter);
        TryShowInsertContiguousLettersDialogHint();

        UiUpdateAfterLetterAdd(null, false);

        // For a first letter or the default word, every best-word square is queued for redraw;
        // otherwise only the last word's square is.
        if (Board.IsFirstLetterInWord || Board.LastWord?.IsDefaultNewWord() == true)
        {
            foreach (var bestWord in Board.BestWords)
            {
                Board.SquaresToUpdate.Add(bestWord.BoardSquare);
            }
        }
        else if (Board.LastWord != null)
        {
            Board.SquaresToUpdate.Add(Board.LastWord.BoardSquare);
        }

        TryDisplayInsertWordBubble();
    }

    /*
     * Depictate the word builded only, doesn't care if jokers were duplicated to gold cells
     */
    protected void UpdateWordBoardScore()
    {
        // The malformed-word toast and the stored bubble container are dropped before the word is
        // rescored.
        TryHideMalformedWordToast();

        BubbleContainer = null;

        if (Board.LastWord == null)
        {
            return;
        }

        // A fully correct word counts as user activity and moves the round start time.
        var fullyCorrect = Board.UpdateLastWordScore(identSquareColor: identicalTiles.IsChecked,
            controlButtonsIntegrated: !IsFromTourneyIdAsTournament);

        if (fullyCorrect)
        {
            UpdateRoundStartTimeMs(); // user clicked button to give up
        }

        UpdateCurrentWordScoreUi(false, true);
    }

    /// <summary>
    /// A drop counts as activity. The dropped square becomes the start square if none is selected
    /// yet.
    /// </summary>
    public virtual void DropLetterOnBoard(char letterToDrop, bool joker, Square boardSquare)
    {
        HandLetters.CurrentJokerLetters.Add(letterToDrop);

        UpdateRoundStartTimeMs(); // user drag a letter from hand (from click?)

        if (Board.LastSelectedSquare == null)
        {
            boardSquare.IsSelectedStartSquare = true;
            Board.LastSelectedSquare = boardSquare;
        }

        var lineIndex = Board.GetLastSelectSquareLineIndex();
        // A joker or a first letter starts a new NewWord carrying the joker letter, or a space for
        // a plain letter; later plain letters extend the existing word.
        if (joker || Board.IsFirstLetterInWord)
        {
            if (joker)
            {
                boardSquare.IsJoker = true;
                boardSquare.IsSpecialLetter = false;
            }

            var oldWord = Board.LastWord;
            Board.LastWord = new NewWord(lineIndex, boardSquare,
                Board.LastSelectedSquare.SquareDirection, joker ? letterToDrop : ' ', boardSquare.GetTileValue());

            // A default old word resets the user word. A real old word instead deselects best
            // words and resets the first-letter square.
            if (oldWord?.IsDefaultNewWord() == true)
            {
                Board.ResetUserWord();
            }
            else
            {
                Board.BestWords.ForEach(w => w.Selected = false);
                Board.ResetFirstLetterSquare();
            }
        }
        else if (!joker && !Board.IsFirstLetterInWord)
        {
            Board.LastWord.SetTileLetter(letterToDrop);
        }

        boardSquare.TileLetter = letterToDrop;

        UiUpdateAfterLetterAdd(new List<Square>(new[] { boardSquare }), true);
    }

    public void PickLetterFromHand(int handTileIndex)
    {
        // Pops the most recent joker letter, so adds and picks behave like a stack.
        if (HandLetters.CurrentJokerLetters.Count > 0)
        {
            HandLetters.CurrentJokerLetters.RemoveAt(HandLetters.CurrentJokerLetters.Count - 1);
        }

        HandLetters.Tiles[handTileIndex].RemoveCharacter();

        UpdateDisplayKeyboard();

        TryShowInsertContiguousLettersDialogHint();
    }

    public void DisplayTileDroppedOnBoardDialog()
    {
        DialogHolder.TileDroppedOnBoardDialog();
    }

    public void ChooseJokerLetterFromDrag(Square boardSquare)
    {
        DisplayChooseJokerLetterDialog(boardSquare, false, false);
    }

    private void UiUpdateAfterLetterAdd(IEnumerable<Square> squaresToUpdate, bool droppingLetter)
    {
        // The same refresh order always follows a letter: layout, training hand, check button,
        // menu score, score sending, word-score UI, then a board redraw of the given squares.
        // AddLetter passes null here.
        UpdateLayout();

        TryUpdateTrainingManagerHandLetters();
        UpdateCheckWordButtonState();

        UpdateMenuScoreUi();
        SendScore(PageHolder.BoardPage);

        UpdateCurrentWordScoreUi(false, droppingLetter);

        UpdateBoardUi(squaresToUpdate);
    }

    /// <summary>
    /// With a null playerId the current round is shown from this player's score. Otherwise that
    /// player's recorded stars come from the server list, which needs a connection. The grid is
    /// cleared before stars are added.
    /// </summary>
    public virtual void TryShowRoadMapDialog(string playerId = null)
    {
        if (!UiUtilsGeneral.RoadMapIsEnabled())
        {
            return;
        }

        TryHideRoadMapDialog();

        var roadMapPage = PageHolder.RoadMapPage;
        if (!DialogHolder.IsDialogDisplayed(DialogType.ROAD_MAP))
        {
            DialogHolder.RoadMapDialog(isCurrentRound: playerId == null);
        }

        var roadMapDialog = roadMapPage.CurrentDialog;
        var starsAndScoresGrid = roadMapDialog.StarsAndScoresGrid;
        starsAndScoresGrid.Children.Clear();

        int starNumber;
        if (playerId == null)
        {
            roadMapDialog.CurrentRoadMapDialog();
            var speechBubbleOffset = UiUtilsRoadMap.GetSpeechBubbleOffset();
            starNumber = TalreLia.utils.RoadMap.TryAddStarsWithScore(
                starsAndScoresGrid, speechBubbleOffset, UserScore, EndChronoTime, nowPlayInTeam, allWithoutSpec);
        }
        else
        {
            var isMyRoadMap = playerId == MyPlayerId;
            roadMapDialog.OtherRoadMapDialog(isMyRoadMap);
            var speechBubbleOffset = UiUtilsRoadMap.GetSpeechBubbleOffset();
            var onlinePlayers = TnConnectionHolder.ConnectionToServer.GetWholeNonSpecPlayers(textForNotAllPlayerNames);
            var onlinePlayer = onlinePlayers.GetPlayerById(playerId);
            var roundStarsAndScores = onlinePlayer.GetSortedStarsAndScoresPerRound();
            starNumber =
                TalreLia.utils.RoadMap.TryAddStarsWithScoreRecord(starsAndScoresGrid, onlinePlayer,
                    roundStarsAndScores,
                    speechBubbleOffset,
                    nowPlayInTeam, allWithoutSpec);
        }

        UiUtilsGeneral.AddStarInfo(roadMapDialog, starNumber);
    }

    protected virtual void TryHideRoadMapDialog()
    {
        UiUtilsGeneral.TryHideRoadMapDialog();
    }

    private void ShowReliquateDialog()
    {
        // The reliquate dialog is not offered after the game is over or while paused.
        if (isGameOver || IsGameInPause)
        {
            return;
        }

        DialogHolder.HandReliquateDialog(TouchableHandTileView);
    }

    public void UpdateBoardJokerLetter(Square boardSquare, char letter)
    {
        // Picking a joker letter counts as activity. Without a word, a new one starts at the
        // selected square.
        UpdateRoundStartTimeMs(); // user click on choose joker letter in dialog

        if (Board.LastWord == null) // square is selected start square
        {
            Board.LastWord = new NewWord(Board.GetLastSelectSquareLineIndex(), boardSquare,
                Board.LastSelectedSquare.SquareDirection, letter, letter.GetTileValue());
        }
        else
        {
            Board.LastWord.SetTileLetter(letter);
        }

        boardSquare.TileLetter = letter;

        UiUpdateAfterLetterAdd(new List<Square>(new[] { boardSquare }), true);
    }

    private void SpaceKeyPressed()
    {
        // The space key first toggles pause, then advances the replay dialog, and otherwise
        // presses the next-round button if it is enabled.
        if (PageHolder.IsPauseUiDisplayed())
        {
            PauseResumeGame(isTimeToStop);
            return;
        }

        if (DialogHolder.IsDialogDisplayed(DialogType.REPLAY_LAST_WORD))
        {
            go_to_next_time_settings_round_options_button_Click();
            return;
        }

        // no movements if button is disabled
        if (go_to_next_time_settings_round_button_Layout.IsEnabled)
        {
            go_to_next_time_settings_round_button_Click();
        }
    }

    public void BoardCaseClicked(SquareMove clickedSquare, BoardTileFingerAction boardTileFingerAction,
        bool fromClick)
    {
        var squareMove = clickedSquare;

        // While the end word list is open, a click elsewhere than the last word's square and
        // direction only toasts where to go, unless it is a take-back.
        if (DialogHolder.IsDialogDisplayed(DialogType.END_DISPLAY_WORDS))
        {
            DialogHolder.DismissDialog(DialogType.END_DISPLAY_WORDS);

            var differentSquareMove =
                squareMove.X != Board.LastWord.BoardSquare.HorizIndex ||
                squareMove.Y != Board.LastWord.BoardSquare.VertIndex ||
                squareMove.Direction != Board.LastWord.BoardSquare.SquareDirection;
            if (differentSquareMove && boardTileFingerAction != BoardTileFingerAction.TAKE_BACK)
            {
                var toGo = $"{Board.GetLastWordSquareName()} {Board.GetLastWordDirectionName()}";
                Toast.Make(TextHolder.GetString("end_display_words_go_there", TmpStringPart1: toGo),
                    userWarningLengthValue).Show();
                return;
            }
        }

        // Ignored while paused, when the board is disabled, for an action-less click off the
        // board, while tournament bubbles are pending, and for take-backs in tournament mode.
        if (IsGameInPause || !InnerBoardLayout.IsEnabled ||
            boardTileFingerAction == BoardTileFingerAction.NONE && squareMove.X == -1)
        {
            return;
        }

        if (isTournamentTypeMode && BubblesManager.BubblesAreNotDone)
        {
            return;
        }

        if (isTournamentTypeMode && Board.LastWord != null && boardTileFingerAction == BoardTileFingerAction.TAKE_BACK)
        {
            Toast.Make(TextHolder.GetString("cannot_take_back_letters"), userWarningLengthValue).Show();
            return;
        }

        // The move is rebuilt against the current squares, and only joker-compatible squares
        // continue.
        squareMove = SquareMove.NewSquareMove(Board.GetAllSquares(), squareMove.X,
            squareMove.Y, squareMove.Direction);
        if (squareMove.GetSquare() is not { IsJokerCompatible: true })
        {
            return;
        }

        BubbleContainer = null;

        UpdateRoundStartTimeMs(); // user clicked on or dragged a letter from hand

        BoardCaseTapped(squareMove, fromClick);
    }

    private void TryResetBestWordsSelectedIndex()
    {
        // -1 is the "nothing selected" index.
        BestWordsListView.SelectedIndex = -1;
        Board.BestWords.ForEach(w => w.Selected = false);
    }

    protected virtual void CancelCurrentWordInsertion()
    {
        // Cancelling does nothing while paused.
        if (IsGameInPause)
        {
            return;
        }

        TryUpdateIsAlarmPlayerReady();

        RemoveCurrentWordFromBoardAndList();
    }

    /// <summary>
    /// Clears board content, jokers and the word UI. The flag is passed along to keep the last
    /// entered word's selection.
    /// </summary>
    protected void RemoveCurrentWordFromBoardAndList(bool preventLastEnteredWordReset = false)
    {
        Board.InitBoard();

        // Clear the list
        ResetJokerLetters(isSavedGameBeingDeleted: false, preventLastEnteredWordReset);

        ResetBoard();

        UpdateCurrentWordScoreUi(false, false, preventLastEnteredWordReset);
    }

    private void BoardCaseTapped(SquareMove clickedSquare, bool fromClick)
    {
        // A tap on a square crossing a chosen word reselects along that line. With no start yet, a
        // new start is chosen. With letters placed, the joker letter dialog opens unless a single
        // letter is already queued.
        var choosenSquare = clickedSquare.GetSquare();

        if (Board.AreSquaresCrossingWithAChosenWord(choosenSquare))
        {
            if (isTournamentTypeMode)
            {
                return;
            }

            // allow finger action around same (x,y) board word, select the word up/down/left/right or distance
            Board.UpdateChosenWordUsingOtherInLine(clickedSquare, true);

            UpdateCurrentWordScoreUi();
        }
        else if (Board.FirstLetterSquare == null || Board.LastWord?.IsDefaultNewWord() == true)
        {
            StartTileSelected(fromClick);
        }
        else if (Board.LastWord != null && !Board.LastWord.UsesOnlyJokers())
        {
            if (Board.IsOneLetterInSquaresToUpdate())
            {
                return;
            }

            PageHolder.IsAnotherPageOpened = true;
            DisplayChooseJokerLetterDialog(Board.LastWord.BoardSquare, fromClick);
        }
    }

    protected virtual void StartTileSelected(bool fromClick)
    {
        // Dismisses the next-round bubble and resets the current word before the alarm player
        // check.
        TryDismissGoToNextRoundBubble();
        TryResetCurrentWord();

        TryUpdateIsAlarmPlayerReady();
    }

    /// <summary>
    /// With showCurrentLetter false and an existing word, the dialog targets the last word's own
    /// square instead of the passed square.
    /// </summary>
    private void DisplayChooseJokerLetterDialog(Square boardSquare, bool fromClick, bool showCurrentLetter = true)
    {
        var finalSquare = boardSquare;
        if (!showCurrentLetter && Board.LastWord != null)
        {
            var x = Board.LastWord.BoardSquare.HorizIndex;
            var y = Board.LastWord.BoardSquare.VertIndex;
            var direction = Board.LastWord.BoardSquare.SquareDirection;
            finalSquare = SquareMove.NewSquareMove(Board.GetAllSquares(), x, y, direction).GetSquare();
        }

        DialogHolder.ChooseJokerLetterDialog(fromClick, finalSquare);
    }

    private void TryDismissInsertWordBubble(bool validateBubble)
    {
        // A visible bubble is dismissed as validated. Otherwise an unvalidated dismissal clears
        // the dismissed flag so the bubble can show again.
        if (DialogHolder.IsDialogDisplayed(DialogType.INSERT_WORD_BUBBLE))
        {
            DismissTuto(DialogType.INSERT_WORD_BUBBLE, true);
            return;
        }

        // when we dismiss manually, we don't care anymore, and we want to be able to display it next time we have the opportunity
        if (!validateBubble)
        {
            insertWordBubbleDismissed = false;
        }
    }

    protected void TryDismissValidateWordBubble()
    {
        if (DialogHolder.IsDialogDisplayed(DialogType.VALIDATE_WORD_BUBBLE))
        {
            DismissTuto(DialogType.VALIDATE_WORD_BUBBLE, true);
        }
    }

    protected void TryDismissGoToNextRoundBubble()
    {
        if (DialogHolder.IsDialogDisplayed(DialogType.VALIDATE_BEST_WORD_BUBBLE))
        {
            DismissTuto(DialogType.VALIDATE_BEST_WORD_BUBBLE, true);
        }
    }

    protected virtual void TryResetLastEnteredWordLayout()
    {
        UpdateCurrentWordScoreUi(false, false);
    }

    protected void OnItemClickSearchingWord(int itemClickedIndex, bool fromUser)
    {
        // The chosen temporary word is resolved by Board from the clicked index.
        Board.UpdateChosenTmpWord(itemClickedIndex, fromUser);
    }

    private void TryShow8LettersInvalidMessage()
    {
        // The current settings are used only when the user actually chose game settings; otherwise
        // Standard applies.
        var gameSettings = Prefs.GetBool(Prefs.GAME_SETTINGS_CHOSEN)
            ? GameSettings.CurrentSelectedGameSettings
            : GameSettings.Standard;
        ShowTooManyLettersInsertedMessage(gameSettings);
    }

    protected virtual void ShowTooManyLettersInsertedMessage(GameSettings gameSettings)
    {
        // Tournaments get a dialog; other modes get a help message.
        if (IsFromTourneyIdAsTournament)
        {
            DialogHolder.DisplayTooManyLettersInsertedDialog(gameSettings, true);
        }
        else
        {
            UserSearchHelp.TooManyLettersInsertedMessage();
        }
    }

    protected virtual void ClickAlternativeOnCheckWordButton()
    {
        Toaster.DisplayInfoToast(this, true);
    }

    public void ClickOnReliquateBagButton()
    {
        // An active tutorial is dismissed and its step reset before the reliquate dialog opens.
        if (tutorialInProgress)
        {
            DialogHolder.DismissDialog(DialogType.TUTORIAL);
            TutoResetNoSquareSelectedBubbleStep();
        }

        ShowReliquateDialog();
    }

    public void ClickOnSortLettersButton()
    {
        // Sorts the hand, then refreshes it with its buttons and the training copy.
        HandLetters.SortVowelsA2Z();
        UpdateHandUi();
    }
    
    public new void ClickOnShuffleLettersButton()
    {
        HandLetters.ShuffleHand();
        UpdateHandUi();
    }

    private void TryUpdateTrainingManagerHandLetters()
    {
        if (TrainingManager == null)
        {
            return;
        }

        // The debug log labels whether the page is in Pause or Game mode before the hands are
        // stored.
        var threeMotUI = PageHolder.GetTopRightMenisquePage(out var is1OnPauseMode);
        var current = is1OnPauseMode ? "Pause" : "Game";
        threeMotUI.LogDebug($"{current} - TryUpdateTrainingManagerHandLetters()");
        TrainingManager.StoreCurrentAndBaseHandLetters(threeMotUI);
    }

    protected void DisplaySpecifyJokerToast()
    {
        Toaster.DisplayBottomToast(this, "specify_joker_letter");
    }

    protected virtual void ResumeGame(bool onlyTime)
    {
        // Adds the length of this pause. Paused at 10,000 and resumed at 13,500 adds 3,500. The
        // timer restarts only if the game is not over.
        RoundStartPauseTimeMs += SystemClock.CurrentTimeMillis() - PauseStartTimeMs;

        if (!isGameOver)
        {
            StartTimer();
        }
    }

    protected virtual void PauseGame(bool onlyTime)
    {
        // Only stops ticking; the paused duration is counted when ResumeGame runs.
        if (!isGameOver)
        {
            StopDispatcherTimer();
        }
    }

    /// <summary>
    /// Removes the last letter, or a given square's letter, and restores hand and board.
    /// </summary>
    public void TakeBackLetter(Square boardSquareToTakeBack = null, bool updateHand = true)
    {
        if (Board.LastWord == null)
        {
            return;
        }

        DialogHolder.DismissDialogOfType(DialogType.INSERT_TOO_MANY_LETTERS);

        // A null square, or one at the last word's position, means the last word's own square. Any
        // other square records its previous color on the word.
        if (boardSquareToTakeBack == null || boardSquareToTakeBack.X == Board.LastWord.BoardSquare.HorizIndex &&
            boardSquareToTakeBack.Y == Board.LastWord.BoardSquare.VertIndex)
        {
            boardSquareToTakeBack = Board.LastWord.BoardSquare;
        }
        else
        {
            Board.LastWord.PrevSquareColor = boardSquareToTakeBack.PreviousColor;
        }

        // It is a real letter when the square is not a joker, or when it is a joker in a word that
        // uses letters only.
        var takingBackRealLetter = Board.GetLastWord() != null &&
                                   (!boardSquareToTakeBack.IsJoker ||
                                    boardSquareToTakeBack.IsJoker && Board.GetLastWord().UsesLettersOnly());

        Board.LastWord.DeleteStringSetsUsage();
        Board.LastWord.InitTileLettersSet();
        TryPutLettersInHandOrRemoveJokerLettersAndTakeBack(updateHand, takingBackRealLetter, boardSquareToTakeBack);

        var lastSquare = Board.GetLastWord() != null &&
                         boardSquareToTakeBack.TileLocation == TileLocation.BOARD_DISTINCT_LETTER_AT_BEGINNING
            ? boardSquareToTakeBack
            : null;
        boardSquareToTakeBack.SetInitialLetter(false, lastSquare);

        Board.InitUserWords();
        // Squares of this location type also clear the end-letter flag at the same coordinates and
        // move the selection to the last word's square.
        if (boardSquareToTakeBack.TileLocation == TileLocation.BOARD_DISTINCT_LETTER_AT_BEGINNING)
        {
            Board.ResetIsEndLetterSquareForSameSquare(boardSquareToTakeBack.X, boardSquareToTakeBack.Y);
            boardSquareToTakeBack.Reset();
            Board.LastSelectedSquare = Board.GetLastWord()?.BoardSquare;
        }

        // When only the default word is left, a new word is rebuilt from the first square and its
        // direction.
        if (Board.GetLastWord() != null && Board.GetLastWord().IsDefaultNewWord())
        {
            Board.SetFirstSquareLetter(Board.GetLastWord().TileLetter);
            var firstSquare = Board.FirstLetterSquare;
            Board.LastWord = new NewWord(Board.GetFirstSquareLineIndex(), firstSquare,
                Board.FirstSquareDirection, firstSquare.TileLetter, firstSquare.GetTileValue());
        }

        if (Board.GetLastWord()?.IsDefaultNewWord() == false)
        {
            // A word still ending in a joker is taken back again recursively, until a non-joker
            // tail or the default word remains.
            if (Board.GetLastWord().LastTileJoker)
            {
                TakeBackLetter(Board.GetLastWord().BoardSquare, updateHand);
            }
            else
            {
                Board.GetLastWord().UpdateClassicalPoints(Board, IsFromTourneyIdAsTournament);
                UpdateCurrentWordScoreUi(takingBackLetter: true);
            }
        }

        UpdateBoardUi(Board.SquaresToUpdate);

        if (updateHand && TrainingManager != null)
        {
            TrainingManager.UpdateCurrentAndBaseHandLetters(HandLetters,null);
        }

        if (Board.FirstLetterSquare == null)
        {
            UpdateDisplayKeyboard();
        }

        DisplayInsertFirstSquareBubble();

        TryShowInsertContiguousLettersDialogHint();
    }

    protected void UpdateCurrentWordScoreUi(bool takingBackLetter = false, bool droppingLetter = false,
        bool preventLastEnteredWordReset = false)
    {
        // The null-forgiving operator only quiets the compiler; the per-word overload below
        // dereferences the word.
        UpdateCurrentWordScoreUi(Board.LastWord!, takingBackLetter, droppingLetter, preventLastEnteredWordReset);

        UpdateCheckWordButtonState();

        Board.UpdateScores(this);
    }

    /// <summary>
    /// The spinner is hidden first, and the default word stops processing.
    /// </summary>
    protected virtual void UpdateCurrentWordScoreUi(NewWord userWord, bool takingBackLetter, bool droppingLetter,
        bool preventLastEnteredWordReset)
    {
        playedWordSpinner.IsVisible = false;
        if (userWord.IsDefaultNewWord())
        {
            return;
        }

        // The threshold is 0 when taking back without dropping, otherwise 1. Taking back with one
        // best word resets the index; dropping with one best word keeps it.
        if (Board.BestWords.Count > (!droppingLetter && takingBackLetter ? 0 : 1) &&
            BestWordsSelectedIndex != WordsUtils.BEST_WORD_NOT_FOUND_YET)
        {
            UpdateBestWordsSelectedIndex(WordsUtils.BEST_WORD_NOT_FOUND_YET);
        }

        // Outside take-backs, the "not found yet" marker becomes the plain -1.
        if (!takingBackLetter && BestWordsSelectedIndex == WordsUtils.BEST_WORD_NOT_FOUND_YET)
        {
            BestWordsSelectedIndex = -1;
        }

        if (userWord.GetBoardSquare() == null)
        {
            return;
        }

        TrainingManager.ComputeAdditionalInfoWordAndStore();

        // With word search off, the user word list replaces the best words and no search results
        // are prepared.
        if (!wordSearching.IsChecked)
        {
            TryReplaceBestWordsListWithUserWordsList();
            return;
        }

        if ((takingBackLetter || droppingLetter) && !preventLastEnteredWordReset)
        {
            BestWordsSelectedIndex = -1;
        }

        Board.PrepareAllResultsList();

        // When the search dialog shows these results, its selected string follows the best-word
        // index, limited to contiguous letters when tiles are not chosen.
        if (DialogHolder.WordIsDisplayedInSearchingWords(Board.AllResultWords))
        {
            SearchingWordDialogStringSelected = Board.GetWordInfo(BestWordsSelectedIndex)
                .GetStr(GameSettings.CurrentSelectedGameSettings?.ChooseTiles == false);
        }
    }

    protected virtual void TryReplaceBestWordsListWithUserWordsList()
    {
        // Copies the reset flag and selection into the user list, swaps visibility, detaches the
        // best items and turns duplo best words off.
        UserWordsListView.Resetted = BestWordsListView.Resetted;
        UserWordsListView.SelectedIndex = BestWordsListView.SelectedIndex;
        UserWordsListView.ItemsSource = UserWordsItemsSource;
        BestWordsListView.IsVisible = false;
        UserWordsListView.IsVisible = true;
        BestWordsListView.ItemsSource = null;
        isDuploBestWordsEnabled = false;
    }

    protected static void TryHideMalformedWordToast()
    {
        // Dismisses the static toast and nulls it, so the ??= in TryShowMalformedWordToast builds
        // a fresh one next time.
        if (MalformedWordToast != null)
        {
            MalformedWordToast.Dismiss();
            MalformedWordToast = null;
        }
    }

    protected void TryShowMalformedWordToast()
    {
        // The comparison with true covers both null (no word) and false.
        Board.BestWordMalformed = Board.GetLastWord()?.HasDropLetterDuplication();
        if (Board.BestWordMalformed != true)
        {
            return;
        }

        var malformedWord = Board.ComputeBestWordMalformed(onlyContiguousLetters:
        GameSettings.CurrentSelectedGameSettings?.ChooseTiles == false);


        // The toast is built only while none exists, so its text keeps the first malformed word
        // until TryHideMalformedWordToast clears it.
        MalformedWordToast ??= Toast.Make(
            TextHolder.GetString("malformed_word", TmpStringPart1: malformedWord.ToString()),
            userWarningLengthValue);
        MalformedWordToast.Show();
    }

    protected virtual void UpdateValidateButtonState()
    {
        // A missing word counts as the default word.
        var isUserWordDefaultWord = Board.GetLastWord()?.IsDefaultNewWord() ?? true;
        var isLastWordBestWord = Board.GetLastWord() != null && Board.GetLastWord().IsBestWord();
        var playValidateButtonIf = !(Board.GetLastWord() == null ||
                                     Board.GetLastWord().LastTileJoker && !Board.GetLastWord().IsBestWord());

        // Enabled for a non-spectator with a real word, non-empty best words, and either a best
        // word or a word not ending in an unresolved joker.
        var validationButtonEnabled = onlineGameWithSpec.Not() && !isUserWordDefaultWord &&
                                      !Board.BestWords.IsEmpty() && (isLastWordBestWord || playValidateButtonIf);
        var shouldAlwaysBeMarkedAsChecked = isLastWordBestWord && Board.GetLastWord().LastTileJoker;
        // A best word ending in a joker forces the selection to that word's index.
        if (shouldAlwaysBeMarkedAsChecked && BestWordsSelectedIndex == -1)
        {
            BestWordsSelectedIndex = Board.BestWords.FindIndex(nw => nw.AreEqual(Board.GetLastWord()));
        }

        var inputTransparent =
            validationButtonEnabled
                .Not();
        // The button is blocked through InputTransparent rather than IsEnabled.
        CheckWordButton.InputTransparent = inputTransparent;
    }

    private void InitNotInvasiveToast()
    {
        // Skipped while a bubble is displayed.
        if (UiVisibilityHolder.CurrentBubble != null)
        {
            return;
        }

        NotInvasiveToastHolder.InitNotInvasiveToast(this, FontSizeRatio);
    }

    private void UpdateAlphanumericLayout()
    {
        // Each square recomputes its alphanumeric character property.
        Board.ApplyOnAllSquares(square => { square.DefineAlphanumericCharProperty(); });
    }

    private void AddRowAndColAlphanumericMark(int columnIndex, double fontSize, double colRowLength)
    {
    }

    protected override void InitMenusLayout()
    {
        InitMoreMenuItems();
        InitSettingsMenuItems();
        InitOptionsMenuItems();
    }

    private void ShowResetHighScoresDialog()
    {
        // No reset while paused or after the game is over.
        if (IsGameInPause || isGameOver)
        {
            return;
        }

        DialogHolder.ShowResetHighScoresDialog();
    }

    private void ResetHighScores(TrainingMode trainingMode)
    {
        // Resets high scores for the mode using both word databases, then runs the end action.
        ResetHighScoresMode(regularWordsDb, odsWords, trainingMode,
            EndHighScoresResetAction);
    }

    private void SettingsButton_OnClicked(object sender, EventArgs eventArgs)
    {
        // The settings menu closes first and opens again through the callback.
        settingsMenu.TryClose(OpenSettingsMenu);
    }

    private void OptionsButton_OnClicked(object sender, EventArgs eventArgs)
    {
        optionsMenu.TryClose(OpenOptionsMenu);
    }

    private void EnablingSimplifiedEntryOption()
    {
        // The option is enabled only outside between-rounds mode, when the plus variant or the
        // normal simplified entry is on.
        var isSimplifiedEntryPlusEnabled = PerfsGame.IsSimplifiedEntryPlusEnabled(TrainingModeMinRoundNumber);
        var isOptionEnabled = !TimeBetweenRoundsFlag &&
                              (isSimplifiedEntryPlusEnabled ||
                               ParamsHolder.IsSimplifiedEntryEnabled(onlyNormal: false));
        EnabledOptions.Put(OptionsMenuItem.ENABLE_SIMPLIFIED_ENTRY_PLUS, isOptionEnabled);
        UpdateOptionsMenuItems();
    }

    // Set lastWord default position to the square to Board method.
    protected void ClickOnTakeBackAllLettersButton(SquareMove newStartSquare = null,
        TrainingManager.UpdateWordType updateWordType = TrainingManager.UpdateWordType.SPEC_SEND_UPDATE,
        bool preventLastEnteredWordReset = false)
    {
        // An active tutorial is dismissed and its removed-letters step reset.
        if (tutorialInProgress)
        {
            DialogHolder.DismissDialog(DialogType.TUTORIAL);
            TutoResetRemovedAllLettersBubbleStep();
        }

        Square newStartSquareToUse;
        if (newStartSquare == null)
        {
            // Without a given square, the position comes from the last word, or from the first
            // letter square when there is none. The direction comes from the last word, or A,
            // passed through GetLastDirection.
            var x = Board.GetLastWord() != null
                ? Board.GetLastWord().BoardSquare.HorizIndex
                : Board.FirstLetterSquare.HorizIndex;

            var y = Board.GetLastWord() != null
                ? Board.GetLastWord().BoardSquare.VertIndex
                : Board.FirstLetterSquare.VertIndex;


            var squareMove = SquareMove.NewSquareMove(Board.GetAllSquares(), x, y,
                Board.GetLastWord() != null ? Board.GetLastWord().BoardSquare.SquareDirection : DirectionType.A);

            var direction = GetLastDirection(squareMove);
            var squareMove2 = SquareMove.NewSquareMove(Board.GetAllSquares(), x, y, direction);
            newStartSquareToUse = squareMove2.GetSquare();
        }
        else
        {
            newStartSquareToUse = newStartSquare.GetSquare();
        }

        // The word is removed before the new start square is selected, so InitBoard does not clear
        // the new selection.
        RemoveCurrentWordFromBoardAndList(preventLastEnteredWordReset);
        Board.LastSelectedSquare = newStartSquareToUse;
        // Training info is recomputed unless the caller asks for NONE.
        if (updateWordType != TrainingManager.UpdateWordType.NONE)
        {
            TrainingManager.ComputeAdditionalInfoWordAndStore();
        }
    }

    private void UpdateHandLettersControlButtons()
    {
        EnableShuffleLettersButton(true);
        // Sorting is disabled when tiles are chosen. Taking back needs an unvalidated word that
        // was not fully played from the hand, and clearing needs at least one joker letter.
        EnableSortLettersButton(!GameSettings.CurrentSelectedGameSettings.ChooseTiles);
        EnableTakeBackLastLetterButton(!IsWordInitiallyFullyPlayedInHand() && Board.HasAtLeastOneUnvalidatedWord());
        ClearJokersButton.IsEnabled = HandLetters.CurrentJokerLetters.IsEmpty().Not();
    }

    private void EnableShuffleLettersButton(bool enable)
    {
        MyPagesShuffleButton.IsEnabled = enable;
    }

    private void EnableSortLettersButton(bool enable)
    {
        MyPagesSortButton.IsEnabled = enable;
    }

    private void EnableTakeBackLastLetterButton(bool enable)
    {
        MyPagesTakeLastLetterButton.IsEnabled = enable;
    }

    private void TryResetUserWordAndHand()
    {
        if (Board.GetLastWord() == null)
        {
            return;
        }

        NewWord initialUserWord = null;
        var hadJokerLetters = false;

        // Walks a copy from the end, skipping defaults. The last non-default word is remembered. A
        // joker word is taken back once per tile letter, any other word once. Example: default,
        // W1, W2(joker, three tiles) gives three take-backs, then one, and leaves W2 followed by
        // default.
        var userWords = Board.UserWords.ToList();
        var lastIndex = userWords.Count - 1;
        while (lastIndex >= 0)
        {
            var word = userWords[lastIndex];
            if (word.IsDefaultNewWord())
            {
                --lastIndex;
                continue;
            }

            initialUserWord ??= word;

            if (word.LastTileJoker == true)
            {
                hadJokerLetters = hadJokerLetters || word.LastTileJoker;
                var idx = word.TileLetters?.Count - 1;
                if (word.TileLetters == null)
                {
                    // With no tile letters, a joker word gets -1, so the loop takes nothing back.
                    idx = word.LastTileJoker ? -1 : 0;
                }

                while (idx >= 0)
                {
                    TakeBackLetter();
                    --idx;
                }
            }
            else
            {
                TakeBackLetter();
            }

            userWords.Remove(word);
            --lastIndex;
        }

        // The remembered word, or a fresh default, is put in front of the leftover default words.
        userWords.Insert(0, initialUserWord ?? NewWord.NewDefaultNewWord());
        Board.SetUserWordsStringsSets(userWords, "- at TryResetUserWordAndHand(), ");

        TryRemoveLastLetterFromLastWord();

        // The board is redrawn and joker letters reset only when jokers were seen, or during the
        // tutorial past the select-square step.
        if (hadJokerLetters || TutoInProgress && !BubbleStep.HELLO_TUTO_SELECT_SQUARE.IsCurrentBubble())
        {
            UpdateBoardUi(Board.SquaresToUpdate);
            HandLetters.ResetCurrentJokerLetters();
        }

        HandLetters.RebuildCurrentLettersList();

        UpdateHandUi();
        UpdateDisplayKeyboard();
    }

    public override void UpdateHandUi()
    {
        // After the base refresh, button states and the training copy of both hands are updated,
        // then the road map.
        base.UpdateHandUi();

        InitHandLetterButtonState();

        UpdateHandLettersControlButtons();

        if (TrainingManager != null)
        {
            var threeMotUI = PageHolder.GetTopRightMenisquePage(out var is1OnPauseMode);
            var current = is1OnPauseMode ? "Pause" : "Game";
            threeMotUI.LogDebug($"{current} - UpdateHandUi");
            TrainingManager.UpdateCurrentAndBaseHandLetters(HandLetters, threeMotUI);
        }

        TryInitRoadMapDialog();
    }

    private void UpdateMoreMenuItems()
    {
        InitMoreMenuItems();
        // Width follows the item count, and height is MenuItemsWidth per item plus one divider.
        // Six items at 40 give 240 plus the divider.
        MoreMenuLayout.WidthRequest = GetMoreMenuWidth(MoreMenuItems.Count);
        MoreMenuLayout.HeightRequest = MenuItemsWidth * MoreMenuItems.Count + DividerWidthHeight;
    }

    private void UpdateMenuGameInfoUi()
    {
        UpdateMenuScoreUi();
        UpdateMaxScoreUi();
    }

    public void ClickOnMoreMenuScoreButton()
    {
        DialogHolder.ShowSettingsDialog(SettingsDialogType.MAX_SCORES);
    }

    private void InitMoreMenuItems()
    {
        // The pooled list is always returned in finally. UpdateMoreMenuItems copies it first
        // because the pool reuses the list.
        var items = CollectionPool<Pair<MoreMenuItem, string>, List<Pair<MoreMenuItem, string>>>.Default.Get();
        try
        {
            AddMoreMenuItems(items);

            UpdateMoreMenuItems(items);
        }
        finally
        {
            CollectionPool<Pair<MoreMenuItem, string>, List<Pair<MoreMenuItem, string>>>.Default
                .Return(items);
        }
    }

    private void UpdateMoreMenuItems(List<Pair<MoreMenuItem, string>> moreMenuItems)
    {
        MoreMenuItems = new List<Pair<MoreMenuItem, string>>(moreMenuItems);
        MoreMenuLayout.UpdateMoreMenuItems(MoreMenuItems);
    }

    private void AddMoreMenuItems(List<Pair<MoreMenuItem, string>> items)
    {
        // Spectators get an empty menu.
        if (onlineGameWithSpec)
        {
            return;
        }

        items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.HISTORY, "history"));

        items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.SCORE, ""));

        if (ParamsHolder.IsMainScreenEnabled())
        {
            items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.MAIN_SCREEN, "main_screen"));
        }

        if (ParamsHolder.IsSettingsScreenEnabled())
        {
            items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.SETTINGS, "settings"));
        }

        if (UiUtilsGeneral.RoadMapIsEnabled())
        {
            items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.ROAD_MAP, "get_road_map_distance_number"));
        }

        if (UiUtilsGeneral.RoadMapIsEnabled() || TrainingManager != null)
        {
            items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.RESET_HIGH_SCORES, "high_score_remove_title"));
        }

        if (ParamsHolder.IsResetGameEnabled())
        {
            var firstType = UiUtilsGeneral.DrivenGameType();
            string name;
            // The label is "restart_game" when the current driven game has the same type;
            // otherwise it is a label specific to the type.
            if (DrivenGame != null &&
                DrivenGame.DrivenType == firstType)
            {
                name = "restart_game";
            }
            else
            {
                name = UiUtilsGeneral.GetResetGameLabel(firstType);
            }

            items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.RESTART_GAME, name));
        }

        AddAdditionalMoreMenuItems(items);
    }

    /// <summary>
    /// Subclass hook for extra entries; the base adds replay when enabled.
    /// </summary>
    protected virtual void AddAdditionalMoreMenuItems(List<Pair<MoreMenuItem, string>> items)
    {
        if (ParamsHolder.IsReplayGameEnabled())
        {
            items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.REPLAY, "replay"));
        }
    }

    private void InitSettingsMenuItems()
    {
        // A fixed list of twelve settings entries, built into the settings layout.
        var items = new List<SettingsMenuItem>(new[]
        {
            SettingsMenuItem.CUSTOM_SCRABBLE_BONUS_VALUES, SettingsMenuItem.ONLY_OFFICIAL_WORDS,
            SettingsMenuItem.SH_LL_D, SettingsMenuItem.AH_LD_LL,
            SettingsMenuItem.NO_REPETITION_ACCENT, SettingsMenuItem.AUTO_NEW_GAME,
            SettingsMenuItem.LAYOUT_REVERSE_ENABLED,
            SettingsMenuItem.IGNORE_ACCENT,
            SettingsMenuItem.ROUND_TIME_DURATION, SettingsMenuItem.ONLY_GOLD_TILES_SQUARE,
            SettingsMenuItem.TRAINING_MODE_FLAG, SettingsMenuItem.TIME_BETWEEN_ROUNDS
        });
        SettingsMenuLayout = CustomGrids.SettingsMenuLayout(items, true, true, false);
    }

    private void InitOptionsMenuItems()
    {
        // Initial checked states come from the current check boxes and prefs.
        var items = new Dictionary<OptionsMenuItem, bool>
        {
            { OptionsMenuItem.DISPLAY_ODS_WORDS_ONLY, wordSearching.IsChecked },
            { OptionsMenuItem.DISPLAY_ODS_WORDS_SYNONYMOUS, ignoreAccent.IsChecked },
            { OptionsMenuItem.DISPLAY_ALPHANUMERIC, false },
            {
                OptionsMenuItem.DISPLAY_SPECIAL_GOLDEN_POINT_SQUARE,
                Prefs.GetBool(Prefs.DISPLAY_SPECIAL_GOLDEN_POINT_SQUARE)
            },
            { OptionsMenuItem.AUTO_SELECT_WORD, autoSelectWord.IsChecked },
            { OptionsMenuItem.BREAK_REPEAT_CHARACTERS, identicalTiles.IsChecked },
            { OptionsMenuItem.SET_TIMER_VISIBLE, IsTimerShown ?? timerShown },
            { OptionsMenuItem.HELP_INEXPERIENCED_LETTER, isInexperiencedSpellingHelp.IsChecked },
            { OptionsMenuItem.ZOOM_OUT, false },
            { OptionsMenuItem.SPECIAL_CHARACTERS, false },
            { OptionsMenuItem.UPDATED_PENCIL, updatedPencil.IsChecked },
            { OptionsMenuItem.KEEP_SCREEN_ON, keepScreenOn.IsChecked }
        };

        // The stored dictionary is seeded only when it is null or empty, so states saved earlier
        // survive a rebuild.
        if (EnabledOptions == null || EnabledOptions.Count == 0)
        {
            EnabledOptions = items;
        }

        var enabled = new List<OptionsMenuItem>(items.Keys);
        OptionsMenuLayout = CustomGrids.OptionsMenuLayout(enabled, EnabledOptions, false, true, true);
    }

    public void UpdateOptionsMenuItems()
    {
        // Filters all enum values, sizes the menu height from the remaining items, replaces the
        // shown list, and always returns the pooled list.
        OptionsMenuLayout?.UpdateOptionsMenuItems(items =>
        {
            try
            {
                var result = new List<OptionsMenuItem>(Enum.GetValues<OptionsMenuItem>());
                UpdateOptionsMenuItems(result);

                // UpdateOptionsMenuSize
                var updatedOptions = items.Where(result.Contains).ToList();
                OptionsMenuLayout.HeightRequest =
                    MenuItemsWidth * updatedOptions.Count + DividerWidthHeight;

                // UpdateOptionsMenuItems
                items.ReplaceContent(updatedOptions);

                return result;
            }
            finally
            {
                CollectionPool<OptionsMenuItem, List<OptionsMenuItem>>.Default.Return(items);
            }
        });
    }

    private void UpdateOptionsMenuItems(List<OptionsMenuItem> optionMenuItems)
    {
        // Most options are enabled only while the game is not over; the golden square option needs
        // more than one maximum round.
        EnabledOptions.Put(OptionsMenuItem.DISPLAY_ALPHANUMERIC,
            !isGameOver);
        EnabledOptions.Put(OptionsMenuItem.DISPLAY_SPECIAL_GOLDEN_POINT_SQUARE,
            PerfsGame.GetGeneralGameFeatureInt(PerfsGame.MAX_ROUNDS_NUMBER) > 1);

        EnabledOptions.Put(OptionsMenuItem.HELP_INEXPERIENCED_LETTER,
            !isGameOver);

        EnabledOptions.Put(OptionsMenuItem.ZOOM_OUT,
            !isGameOver);
        EnabledOptions.Put(OptionsMenuItem.SPECIAL_CHARACTERS,
            !isGameOver);

        // Removes options not marked enabled, except DISPLAY_ODS_WORDS_ONLY, which always stays.
        optionMenuItems.RemoveAll(item => !(EnabledOptions.TryGetValue(item, out var isEnabled) && isEnabled ||
                                            item == OptionsMenuItem.DISPLAY_ODS_WORDS_ONLY));
        TryAddAlwaysDisplayReliquateOption(optionMenuItems);
    }

    protected virtual void TryAddAlwaysDisplayReliquateOption(List<OptionsMenuItem> optionsMenuItems)
    {
        onlineGameWithSpec.AddWhen(optionsMenuItems, OptionsMenuItem.ALWAYS_DISPLAY_RELIQUATE);
    }

    public void TryAddLetter(int handTileIndex, CustomList<char> jokerLettersToInsert)
    {
        // The tile's special-letter flag is passed as the shift flag, so special tiles are looked
        // up in uppercase.
        TryAddKeyPressedLetter(HandLetters.Tiles[handTileIndex].Character,
            HandLetters.Tiles[handTileIndex].IsSpecialLetter);
    }

    private void InitDragHoverLayout()
    {
        DragHoverLayoutView = CustomControlUtils.CompleteGridsLayout(this, "drag_hover_layout",
            CustomControlUtils.ControlGridType.DRAG_HOVER, onlineGameWithSpec, 0);
    }

    private void InitBoardArrowAndCluesView()
    {
        // The view is made input-transparent, its gestures cleared, and then brought to the front
        // and redrawn, so it draws over the board without catching touches.
        ArrowAndCluesTopView = new CustomArrowAndCluesView(this);

        // Below is how MAUI can get over Android dispatched -when not focused- OnTouch/OnClick event ;)
        ((View)ArrowAndCluesTopView).GestureRecognizers.Clear();
        ((View)ArrowAndCluesTopView).InputTransparent = true;
        UIViewGroup.BringChildToFront((View)ArrowAndCluesTopView);
        UIViewGroup.InvalidateDraw((View)ArrowAndCluesTopView);
    }

    private void InitBoardHighlightWordView()
    {
        HighlightWordTopView = new CustomHighlightWordView(this);
    }

    private void InitBoardFlashView()
    {
        FlashTopView = new CustomFlashView(this);
    }

    private void InitBoardWordScoreTopView()
    {
        // The score view gets the same treatment as the arrow view: drawn on top, transparent to
        // touches.
        WordScoreTopBoardInitialLayout = new CustomWordScoreBoardInitialLayout(Constants.LAYOUT_WIDTH_RATIO,
            "word_score_board_initial_layout");
        WordScoreTopView = new CustomWordScoreView(WordScoreTopBoardInitialLayout, this);

        // Below is how MAUI can get over Android dispatched -when not focused- OnTouch/OnClick event ;)
        ((View)WordScoreTopView).GestureRecognizers.Clear();
        ((View)WordScoreTopView).InputTransparent = true;
        UIViewGroup.BringChildToFront((View)WordScoreTopView);
        UIViewGroup.InvalidateDraw((View)WordScoreTopView);
    }

    private void InitPauseUi(bool isFirstInit)
    {
        // The pause grid holds the pause layout and starts hidden.
        pauseGrid = ViewsIds.Register(new ContentView().WithBackground(this, "pause_button_pressed"));

        BoardPauseLayout = new CustomBoardPauseLayout(isFirstInit);
        pauseGrid.Content = BoardPauseLayout;
        pauseGrid.IsVisible = false;
    }

    protected void UpdateCheckWordButtonImage()
    {
        var ultraMenisqueEnabled = ParamsHolder.IsUltraMenisqueEnabled();

        // Tournaments show a text button; other modes show the image border. The validate state is
        // refreshed in both cases.
        if (IsFromTourneyIdAsTournament)
        {
            CheckWordButton.SetButtonTextViewTextString(TextHolder.GetString("info_tourney_button"));
        }
        else
        {
            ((CustomCheckWordButton)CheckWordButton)
                .SetButtonImageBorder(MenisqueCheckAndCrossButton, ultraMenisqueEnabled);
        }

        UpdateValidateButtonState();
    }

    /// <summary>
    /// The blue button is found as the second child of the team layout, since the label inserted
    /// at index 0 is the first child. Each button is sized to half the page width.
    /// </summary>
    public override void UpdateLayout()
    {
        // Text is refreshed for the label and both buttons at half the page width.
        ChooseTeamLabel.SetTextId1("choose_team_label", BoardPageWidth);
        ChooseBlueTeamButton.UpdateText(BoardPageWidth / 2);
        ChooseRedTeamButton.UpdateText(BoardPageWidth / 2);
        UpdateGameEndedTextView();

        foreach (var screenParam in ChooseTeamLayout.GetAllChildren())
        {
            // Only MyPagesButton children with a ReGrid content are styled. Blue gets the
            // START_DIALOG background, red the SPEC_INFO_DIALOG one.
            if (screenParam is not MyPagesButton { ContentLayout: ReGrid contentLayout } button)
            {
                continue;
            }

            var blueTeamButton = screenParam.Equals(ChooseTeamLayout.Children()[1]);
            contentLayout.Background =
                Pages.GetBackgroundFromPageType(
                    blueTeamButton ? PageType.START_DIALOG : PageType.SPEC_INFO_DIALOG);
            button.InitLayoutButton(BoardPageWidth / 2,
                blueTeamButton
                    ? "choose_blue_layout_text"
                    : "choose_red_layout_text");
        }

        UpdateMenuGameInfoUi();

        if (onlineGameWithSpec)
        {
            UpdateSpectateLayoutVisibility();
        }

        // Sends the fragment change, then rebuilds the more menu.
        TrySendFragmentChanged();

        UpdateMoreMenuItems();
    }

    private void UpdateGameEndedTextView()
    {
        // Rebuilds the ended text, then checks for a finished tournament.
        SetText(gameEndedLayout, TextHolder.GetString(GameEndedLabelStringId, firstStringPart: GameEndedLabelPart1,
            secondStringPart: GameEndedLabelPart2));
        TournamentGameIsFinished();
    }

    protected void UpdatePauseUi()
    {
        // The pause view is updated with the game-over state.
        BoardPauseLayout.UpdatePauseUi(isGameOver);
    }

    public void ChangeChosenWord(int wordIndex)
    {
        if (Board.BestWords.Count <= wordIndex)
        {
            // we can reach this if background thread is enought quick (cf regular board page)
            return;
        }

        // A best word equal to the user's word, ignoring case, is replaced by the user's own word
        // object.
        var bestWord = Board.BestWords[wordIndex];
        var userWordStr = Board.GetLastWord().GetStr();
        var bestWordStr = bestWord.GetStr();
        var isSameWord = bestWordStr.Equals(userWordStr, StringComparison.InvariantCultureIgnoreCase);
        if (isSameWord)
        {
            bestWord = Board.GetLastWord();
        }

        var bestWordLineIndex = bestWord.LineIndex;
        var isItInWrongLine = bestWordLineIndex != Board.BestWordSquare.VertIndex;
        // The square list is row-major, so a row times Board.SIZE plus a column gives the index.
        // The row falls back to the best-word square's row when the word lies in that row.
        var posToUse = isItInWrongLine ? bestWordLineIndex : Board.BestWordSquare.VertIndex;

        // With SIZE 15, row 3 and column 4 give index 49.
        Board.LastSelectedSquare = Board.GetAllSquares()[posToUse * Board.SIZE + Board.BestWordSquare.HorizIndex];

        ChangeChosenWord(wordIndex, bestWord, true);

        // A chosen word that is not among the user words triggers the malformed check.
        if (!UserWords.Contains(bestWord))
        {
            TryShowMalformedWordToast();
        }
    }

    protected void ChangeChosenWord(int wordIndex, NewWord newWord, bool updateHand, bool quietly = false)
    {
        // Reselecting the current word with a real index only reinitializes the best words at that
        // position.
        if (newWord == Board.LastWord && BestWordsSelectedIndex != -1 &&
            BestWordsSelectedIndex != WordsUtils.BEST_WORD_NOT_FOUND_YET)
        {
            Board.InitBestWordsAtPosition(wordIndex);
            UpdateBestWordsSelectedIndex(wordIndex);
        }
        else
        {
            Board.LastWord = newWord;
            UpdateBestWordsSelectedIndex(wordIndex);

            var bestWordStr = newWord.GetStr();

            // don't do this when user simply repushes on joker letter (cf regular game page)
            if (wordIndex != -1 || !newWord.LastTileJoker || Board.BestWordSquare == null ||
                Board.LastSelectedSquare == null)
            {
                TryResetUserWordAndHand();
            }

            // The first character becomes the first square's letter and is added from the hand,
            // except in tournaments.
            Board.SetFirstSquareLetter(bestWordStr[0]);
            Board.FirstLetterSquare.TileLetter = bestWordStr[0];

            var letter = bestWordStr[0];

            if (IsFromTourneyIdAsTournament.Not())
            {
                AddLetter(HandLetters.Tiles.FindIndex(t => t.Character == letter), letter, false);
            }

            // Reads the second character, so the word needs at least two characters.
            var bestWordFirstLetterChosen = bestWordStr[1];

            // A joker-ending word writes that character to the best-word square, reloads the
            // default joker letters, disables the menu buttons, removes the last tile outside
            // tournaments, and keeps only that joker letter.
            if (newWord.LastTileJoker)
            {
                Board.BestWordSquare.TileLetter = bestWordFirstLetterChosen;

                HandLetters.LoadDefaultJokerLetters();
                GeneralUtils.SetMenuElementsState(EnableButtonsState.ALL_BUTTONS_DISABLED,
                    showCorrectWordsButton, showCurrentWordButton,
                    showBestWordsButton, showJokerLettersButton);

                if (IsFromTourneyIdAsTournament.Not())
                {
                    HandLetters.RemoveLastTile();
                }

                HandLetters.ResetCurrentJokerLetters();
                HandLetters.CurrentJokerLetters.Add(bestWordFirstLetterChosen);
            }

            // Without both squares the board initializes the word itself, the score is sent, and
            // the UI refresh below is skipped.
            if (Board.BestWordSquare == null || Board.LastSelectedSquare == null)
            {
                Board.TryInitFirstLetterSquareAndLastWord(newWord, updateHand);
                SendScore(PageHolder.BoardPage);
                return;
            }

            // A clone carries the letter, so the stored best-word square is left unchanged.
            var boardSquare2 = Board.BestWordSquare.Clone();
            boardSquare2.TileLetter = bestWordFirstLetterChosen;
            Board.UpdateNewWordAndFirstLetter(boardSquare2, newWord);
        }

        UpdateCurrentWordScoreUi(takingBackLetter: false, droppingLetter: false);

        // Redraws both anchor squares plus every best-word square.
        var squaresToUpdate = new List<Square> { Board.FirstLetterSquare, Board.LastSelectedSquare };
        foreach (var bestWord in Board.BestWords)
        {
            squaresToUpdate.Add(bestWord.BoardSquare);
        }

        UpdateBoardUi(squaresToUpdate);

        if (updateHand)
        {
            TrainingManager?.UpdateCurrentAndBaseHandLetters(HandLetters, null);
        }

        TryShowInsertContiguousLettersDialogHint();
    }

    public void UpdateBoardUi(Square currentSquare)
    {
        // Single-square and no-square shortcuts to the queue-based overload.
        UpdateBoardUi(new[] { currentSquare });
    }

    public void UpdateBoardUi()
    {
        UpdateBoardUi(Enumerable.Empty<Square>());
    }

    protected void UpdateBoardUi(IEnumerable squaresToUpdate)
    {
        // User words are queued before the board redraw.
        AddUserWordsToSquaresToUpdate();

        Board.UpdateBoardUi(squaresToUpdate);

        // The last queued square's letter decides the joker appearance of the hand.
        var last = Board.SquaresToUpdate.LastOrDefault()?.AsSquare();
        if (last != null)
        {
            var joker = last.TileLetter;
            ComputeHandLettersJokerAppearance(joker);
        }
    }

    private void UpdateBestWordsSelectedIndex(int newIndex)
    {
        // Also applies the manual selection of the stored word.
        BestWordsSelectedIndex = newIndex;
        TryManuallySelectStoredWord(newIndex, false);
    }

    protected virtual void ClearWordsList()
    {
        // Clears the best words and refreshes the list from position 0.
        Board.ClearBestWords();
        UpdateBestWordsList(0, true);
    }

    public void TryGenerateNewHand(HandLetters handLetters, Action<HandLetters> newHandAction, bool quietly = false)
    {
        // Always pulls in GOLDEN_UNIQUE mode.
        TryGenerateNewHand(this, true, LettersPullMode.GOLDEN_UNIQUE, handLetters, newHandAction, quietly);
    }

    protected void SetTopTimeBarMaxMs(int ms)
    {
        // Progress maximum in milliseconds, matching the values OnTimerTick writes.
        TopTimeBarView.ProgressBarMax = ms;
    }

    protected void ShowTopTimeBarView(bool show)
    {
        TopTimeBarView.ProgressBarIsVisible = show;

        // Hiding the bar also restores its full width.
        if (!show)
        {
            SetTopTimeBarViewScale(1.0f);
        }
    }

    /// <summary>
    /// The base hand is a separate copy of the hand, and each hand is then filled from its own
    /// letter source.
    /// </summary>
    protected void InitCurrentAndBaseHandLetters(HandLetters handLetters)
    {
        // The above-or-below permission is reset before the hands are replaced.
        Board.InitAboveOrBelowAllowed();

        HandLetters = handLetters;

        BaseHandLetters = new HandLetters(handLetters);

        HandLetters.Tiles.ForEach(tile => tile.Character = HandLetters.GiveNextLetter());
        BaseHandLetters.Tiles.ForEach(tile => tile.Character = BaseHandLetters.GiveNextLetter());
    }

    public void DrawArrow(int lineIndex, int colIndex, DirectionHelper.Direction direction)
    {
        // Stops once an index passes SIZE - 1.
        if (colIndex > Board.SIZE - 1 || lineIndex > Board.SIZE - 1)
        {
            return;
        }

        // Looks one square further in the direction, using the transposed direction. A compatible
        // square is selected and gets the arrow; otherwise the walk continues from that next
        // position.
        var nextSquareMove = SquareMove.NewSquareMove(Board.GetAllSquares(),
            direction.ObjGetColIndex(lineIndex, colIndex), direction.ObjGetLineIndex(lineIndex, colIndex),
            direction.GetTransposed());

        if (nextSquareMove.GetSquare()?.IsJokerCompatible == true)
        {
            Board.LastSelectedSquare = nextSquareMove.GetSquare();
            ArrowAndCluesTopView.DrawArrowAround(Board.LastSelectedSquare.VertIndex,
                Board.LastSelectedSquare.HorizIndex, Board.LastSelectedSquare.SquareDirection);
            return;
        }

        var colIndexToUse = direction.ObjGetColIndex(lineIndex, colIndex);
        DrawArrow(direction.ObjGetLineIndex(lineIndex, colIndex), colIndexToUse, direction);
    }

    public void CancelArrow()
    {
        ArrowAndCluesTopView?.CancelArrow();
    }

    public void ClickOnItemRightButton(int position)
    {
        // Acts like a tap on the item, then clears the arrow and clues.
        BestWordsListView_OnItemTapped(position);

        ArrowAndCluesTopView.ResetArrowAndClues();
    }

    public virtual void ClickOnWordInfoButton(string baseTirage, string word)
    {
        // The page is laid into HolderLayout and the search starts; the page is switched only if
        // it is not already displayed.
        PageHolder.WordInfoPage.PageLayout((ReGrid)HolderLayout);
        PageHolder.WordInfoPage.StartWordInfoSearch(baseTirage, word);

        if (Pages.GetDisplayedPage() != PageType.WORD_INFO)
        {
            DisplayOtherPage(PageType.WORD_INFO);
        }
    }

    protected virtual void UpdateMaxScoreUi()
    {
        // Shows the searched-word count in the left menu entry; UpdateMenuScoreUi writes the same
        // text.
        LeftMenuLastGamesEntry.Text = TextHolder.GetString("words_info_title", TmpStringPart1: wordSearchedNumber.ToString());
    }

    protected virtual void UpdateMenuScoreUi()
    {
        LeftMenuLastGamesEntry.Text = TextHolder.GetString("words_info_title", TmpStringPart1: wordSearchedNumber.ToString());
    }

    protected override void EscapeKeyPressed()
    {
        // to avoid HandPage to make some update like DisplaySelectJokerLetters
        if (PageHolder.IsContainingBoardPage(PageHolder.RightMenisquePage))
        {
            PageHolder.RightMenisquePage.EscapeKeyPressed();
        }
        else if (PageHolder.IsContainingBoardPage(PageHolder.LeftMenisquePage))
        {
            PageHolder.LeftMenisquePage.EscapeKeyPressed();
        }
        else
        {
            throw new IllegalStateException("No right menisque page!");
        }
    }

    protected void UpdateMoreMenuItemsLayout()
    {
        // Re-runs the more-button click to rebuild the menu.
        ClickOnMoreButton();
    }

    protected void SetTimerViewTextColor(Color color)
    {
        // Colors only the first span of the timer text.
        TimerView.FormattedText.Spans[0].TextColor = color;
    }

    private void SetTimerViewText(string text)
    {
        TimerView.Text = text;
    }

    protected virtual void SetTimerViewVisible(bool isVisible)
    {
        // The timer view and the top time bar are shown or hidden together.
        ShowView((View)TimerView, isVisible);
        ShowView((View)TopTimeBarView, isVisible);
    }

    /// <summary>
    /// Starts an offline game, or hands off to BeginOnlineGame when connected.
    /// </summary>
    public virtual void BeginGame(DrivenGame drivenGame, IGameContainer gameContainer = null, bool quietly = false)
    {
        IsGameInPause = false;

        // The stored games list is created lazily, in a spectator variant when spectating.
        if (StoredNewDrivenGames == null)
        {
            StoredNewDrivenGames = !onlineGameWithSpec
                ? StoredNewDrivenGames.NewStoredNewDrivenGames(DialogHolder)
                : new StoredNewDrivenGames(DialogHolder);
        }

        // A given driven game sets the game type and persists its id.
        if (drivenGame != null)
        {
            trouveDroitGameParameters.drivenGameType = drivenGame.DrivenType;
            Preferences.Set(Prefs.CURRENT_PERSISTENT_GAME_ID, drivenGame.Id);
        }

        if (TnConnectionHolder.ConnectionToServer != null)
        {
            BeginOnlineGame(quietly);
            return;
        }

        // With no current driven game, custom settings equal to the defaults are cleared.
        if (DrivenGame == null)
        {
            if (GameSettings.CustomAreTheDefaultOnes())
            {
                StoredCustomGameSettings = null;
            }

            if (TimeSettings.CustomAreTheDefaultOnes())
            {
                CurrentCustomTimeSettings = null;
            }
        }

        // Without a driven game, the last time settings are applied and a zero first value falls
        // back to NoChrono.
        if (drivenGame == null)
        {
            var lastUsedTimeSettings = Prefs.GetString(Prefs.TIME_SETTINGS);
            TimeSettings.ApplyTimeSettingsFromPrefsString(lastUsedTimeSettings);
            var timeSettings = TimeSettings.CurrentSelectedTimeSettings;
            if (timeSettings.GetFirstValue() == 0)
            {
                timeSettings = TimeSettings.NoChrono;
                TimeSettings.ApplyTimeSettingsFromPrefsString(timeSettings.ToFileValueString());
            }

            // Chrono values were not in storage
            if (alarmTimePerf == null)
            {
                // Settings matching either the old chrono-derived settings or the regular and
                // training defaults are reapplied from their string.
                var oldTimeSettings = isChronoEnabledPerf.IsTrue()
                    ? TimeSettings.CustomTimeSettings(alarmTimePerf)
                    : TimeSettings.NoChrono;
                var regularTrainingTimeSettings =
                    PlayModeChooser.GetRegularAndTrainingGamesTimeSettingsWithDefaultValues();
                var eqList = oldTimeSettings.Equals(timeSettings);
                var eq = regularTrainingTimeSettings.Equals(timeSettings);
                if (eqList || eq)
                {
                    TimeSettings.ApplyTimeSettingsFromPrefsString(timeSettings.ToFileValueString());
                }
            }

            // Start dialog index 0 keeps the stored chrono options; any other index uses no
            // chrono.
            var dialogIndexToUse = PageHolder.StartDialogPage.SetCurrentGameStartDialogIndex();
            var chronoOptions = dialogIndexToUse == 0
                ? new ChronoOptions(alarmTimePerf, isChronoEnabledPerf)
                : ChronoOptions.GetNoChrono();
            StoreChronoOptionsInPrefs(chronoOptions);

            // The round vocabulary is ULTRA_COMPLETE or REGULAR depending on the stored game
            // level.
            RoundVocLevel = GameLevel.IsUltraCompleteWithDefaultValues(Prefs.GetInt(Prefs.CURRENT_SELECTED_GAME_LEVEL))
                ? VocLevel.ULTRA_COMPLETE
                : VocLevel.REGULAR;
        }

        StoreGameSettingsInPrefs(GameSettings.CurrentSelectedGameSettings);

        RainbowColors.Init();
        UpdateBoardBackgroundColor();

        // Controls are disabled on the UI thread during setup and re-enabled by a later dispatch
        // at the end of the game-id branch.
        Dispatcher.Dispatch(() => { ControlGrid.IsEnabled = false; });

        if (currentGameId.IsNotEmpty())
        {
            // A finished saved game is deleted from the list unless the start is quiet.
            if (isGameOverReachedThisGame && isSavedGameBeingPlayed && quietly.Not())
            {
                DeleteGameFromList();
            }

            if (!isSavedGameBeingPlayed && !isNewOnlineModeGame)
            {
                isNewOnlineModeGame = true;
            }

            // A full layout rebuild happens unless an unfinished game is preferred and the page is
            // already open. A nonzero round also rebuilds the partial and main layouts.
            if (!preferTakeFirstUnfinishedGame || !PageIsOpenedOk)
            {
                if (CurrentRoundNumber != 0)
                {
                    ParamsHolder.UpdatePartialLayout();
                    InitMainLayout();
                }

                Board.InitBoard();
                CurrentRoundNumber = DrivenGame.GetFirstNotPlayedRoundNumber();
                UpdateDisplayScale(!wholeScreenAvailable, false);
                ShowControlButtons();
                GameHistoryCanvas?.UpdateViewsFromStoredGames(StoredGamesList);
            }
            else
            {
                isSavedGameBeingPlayed = true;
            }

            Board.UpdateBestWordsUsageRatio();
            Board.InitTilesColor();
            Board.InitUserWordsStringsSet("- at BeginGame(), ");

            // A new offline game stores its settings and chrono flag and is registered in the
            // stored list.
            if (drivenGame == null && TnConnectionHolder.ConnectionToServer == null)
            {
                GameSettings.CurrentSelectedGameSettings.StoreSettingsInPrefs();
                StoredIsChronoEnabled = isChronoEnabledPerf.Value;
                StoredNewDrivenGames.AddFirstViewDrivenGame();
                StoredNewDrivenGames.AddNewDrivenGame(DrivenGame);
            }

            DoBeforeGameStart();
            InitControlButtons();

            /* doBeforeGameStart() mustn't be called in the next method because for training page this method is called
            each time the user creates a new game without quiting the training page because of Zoho issue numbers 109091000005167118 and 109091000005167160 :(
                */
            Dispatcher.Dispatch(() =>
            {
                SearchingWordsListView.BackgroundColor = BackgroundColor;
                SearchingWordsListView.TranslationX = -ControlsWidth - 2 * Constants.LAYOUT_WIDTH_RATIO / 100;
            });

            // Both hands come from the driven game's first unplayed hand string.
            InitCurrentAndBaseHandLetters(HandLetters.GetNewHandFromString(DrivenGame.GetFirstNotPlayedHandLetters(),
                DrivenGame.GetFirstNotPlayedRoundNumber()));
            TryInitGoldenCharArraysBags(HandLetters);
            CheckHandLetters(TextHolder.GetString("error_while_shaking_array"), false);

            isTimeToStop = false;
            letterChosenFromHand = null;

            if (IsFromTourneyIdAsTournament.Not())
            {
                UpdateAlphanumericLayout();
                UpdateHandLayoutIfNeeded(HandLetters, null);

                InitStoredMovesHistory();

                UpdateLayout();

                // Play starts only for a new game that was not reset from a right click and is not
                // quiet; otherwise the timer layout is refreshed, and online scores are reordered.
                if (!isSavedGameBeingPlayed && !resetTriggeredFromBoardRightClick && !quietly)
                {
                    GoToNextStep();
                }
                else
                {
                    UpdateTimerLayout();
                    if (TnConnectionHolder.ConnectionToServer != null)
                    {
                        ReorderForScore();
                        UpdateOnlineModeScoresLayout();
                    }
                }

                UpdateCheckWordButtonImage();

                UpdateBoardUi();
                UpdateDisplayKeyboard();

                UpdateVocLevelButtons(RoundVocLevel, false);
            }
            else
            {
                // Tournaments go to their next round instead of the layout setup.
                TryShowNextTournamentRound();
            }

            // The first play without a driven game shows the start dialog once.
            if (isFirstPlay && drivenGame == null)
            {
                StartGameAndShowStartDialog(DrivenGame);
                isFirstPlay = false;
            }

            Dispatcher.Dispatch(() => { ControlGrid.IsEnabled = true; });

            InitRoadMapDialog();
        }
        else if (TnConnectionHolder.ConnectionToServer == null)
        {
            PageHolder.LeftMenisquePage.NullCurrentWord();
        }
    }

    protected void BeginOnlineGame(bool quietly)
    {
        Dispatcher.Dispatch(() =>
        {
            SearchingWordsListView.BackgroundColor = BackgroundColor;
            SearchingWordsListView.IsVisible = false;
        });

        // Resets round and flags, rebuilds board and colors, and deals a fresh hand; golden bags
        // are set up only for players.
        CurrentRoundNumber = 0;
        IsGameInPause = false;
        isSavedGameBeingPlayed = false;
        preferTakeFirstUnfinishedGame = false;
        DidGameStart = false;

        RainbowColors.Init();

        Board.InitBoard();
        UpdateBoardBackgroundColor();
        Board.InitTilesColor();
        InitCurrentAndBaseHandLetters(HandLetters.GetNewHand());
        if (onlineGameWithSpec.Not())
        {
            HandleInitGoldenCharArraysBagsFromSetGifting();
        }

        isTimeToStop = false;
        letterChosenFromHand = null;

        UpdateAlphanumericLayout();

        InitStoredMovesHistory();

        UpdateLayout();

        // Play starts unless the start is quiet or the user is a spectator; otherwise scores are
        // reordered.
        if (!quietly && onlineGameWithSpec.Not())
        {
            GoToNextStep();
        }
        else
        {
            UpdateTimerLayout();
            ReorderForScore();
            UpdateOnlineModeScoresLayout();
        }

        UpdateCheckWordButtonImage();
        Board.InitBestWordsUsageRatio();
        UpdateBoardUi();

        // The bubble tip is shown only on the first app opening.
        if (IsFirstAppOpening)
        {
            // true if just changed room
            BestWordsBubbleTipHolder.ShowBestWordsBubbleTipDialog();
        }
    }

    private void StoreGameSettingsInPrefs(GameSettings gameSettings)
    {
        // Settings and the chosen flag are stored before derived values.
        gameSettings.StoreSettingsInPrefs();
        Prefs.Set(Prefs.GAME_SETTINGS_CHOSEN, Prefs.CUSTOM_GAME_SETTINGS_CHOSEN, gameSettings);

        StoredOdsNumPerf = gameSettings.GetOdsNum();
        StoredScrabbleBonusDictionaryPerf = ScrabbleBonusValues.GetScrabbleBonusValuesStore(gameSettings);

        CustomGameSettingsElementsVisibility();

        Board.TryResetMaxPlayedLettersNumber(Prefs.CurrentMaxPlayedLettersNumber(), gameSettings);

        var oldRegularDictionary = GameSettings.Standard.GetRegularDictionary();
        var newRegularDictionary = gameSettings.GetRegularDictionary();
        // STANDARD when the regular dictionary equals the Standard one, otherwise the alternative.
        // The type is set before the words database is rebuilt.
        trouveDroitGameParameters.standardDicoLoadType =
            newRegularDictionary == oldRegularDictionary
                ? DicoLoadType.STANDARD
                : DicoLoadType.STANDARD_ALTERNATIVE;
        RegularWordsDb = BuildWordsDb(false);

        StoredMaxPlayedLettersNumberPerf = gameSettings.GetMaxPlayedLettersNumber();

        // The pulled-letter count depends on the level's step size.
        var littlePulledLettersNumberStep = GameLevel.LittlePulledLettersNumberStep(); // normal or little

        StoredPulledLettersNumberPerf = gameSettings.GetPulledLettersNumber(littlePulledLettersNumberStep);

        var maxRoundsNumber = gameSettings.GetMaxRoundsNumber();
        StoredMaxRoundsNumberPerf = maxRoundsNumber;

        // The end-letter position is checked against the new maximum rounds.
        Board.TryResetInvalidEndLetterPos(maxRoundsNumber, gameSettings);
    }

    protected void GoToNextStep(int fromTimeMs = -1)
    {
        // The start comes from the argument, or now plus the between-rounds time.
        RoundStartTimeMs =
            fromTimeMs != -1 ? fromTimeMs : SystemClock.CurrentTimeMillis() + timeBetweenRoundsPerf;

        // Without between-rounds mode, or without a game id, play starts at once; otherwise the
        // countdown chain runs first.
        if (!TimeBetweenRoundsFlag || currentGameId.IsEmpty())
        {
            StartUserPlay(fromTimeMs);
            PageHolder.IsAnotherPageOpened = false;
            return;
        }

        StartBetweenRoundsTimer();
    }

    public virtual void BeginGameFromStartDialog(DrivenGame drivenGame, IGameContainer gameContainer,
        ChronoOptions chronoOptions, bool quietly = false)
    {
        // The chrono options are stored first, then an online user gets an online game and
        // everyone else an offline one.
        StoreChronoOptionsInPrefs(chronoOptions);

        if (LauncherUtils.IsUserOnline())
        {
            BeginOnlineGame(quietly);
        }
        else
        {
            BeginGame(drivenGame, gameContainer);
        }
    }

    protected virtual void StartUserPlay(int fromTimeMs = -1)
    {
        // Start work runs when paused or when a time is given; otherwise the timer stops and the
        // page counts as covered.
        if (IsGameInPause || fromTimeMs != -1)
        {
            var startUserPlayTask = StartUserPlayTask(fromTimeMs);

            try
            {
                var currentTimeMillis = SystemClock.CurrentTimeMillis();

                if (TnConnectionHolder.ConnectionToServer != null)
                {
                    // With online results showing, the end UI is refreshed, and only the room
                    // master waits for the start task.
                    if (DialogHolder.IsDialogDisplayed(DialogType.REPLAY_ONLINE_RESULTS))
                    {
                        Dispatcher.Dispatch(UpdateEndGameUi);

                        if (MyPlayerIsRoomMaster())
                        {
                            startUserPlayTask.Wait();
                        }
                    }
                    else
                    {
                        // Uses the given time, or now plus countdown plus seconds, or the previous
                        // start shifted by latency. Example: start 100000, gap 5, countdown 3000,
                        // now 101000, network 100800 gives 104004 - 400 = 103604, floored at 0.
                        RoundStartTimeMs = fromTimeMs != -1
                            ? fromTimeMs
                            : RoundStartTimeMs == 0
                            // ReSharper disable once PossibleLossOfFraction
                                ? currentTimeMillis + maxCountdownMsTime + timeBetweenRoundsPerf * 1000
                                : Math.Max(
                                    RoundStartTimeMs + timeBetweenRoundsPerf + maxCountdownMsTime + 999 -
                                    (currentTimeMillis - NetworkTimeHelper.NetworkTimeMs + 200), 0);

                        // The countdown starts now, or later by any time left beyond the
                        // between-rounds gap; with the example above it is 101000.
                        var timeWhenCdownFirstStart = currentTimeMillis +
                                                      Math.Max(0, RoundStartTimeMs - currentTimeMillis -
                                                                  timeBetweenRoundsPerf * 1000);

                        Dispatcher.Dispatch(() =>
                        {
                            StartOnlineGameCountDown((int)timeWhenCdownFirstStart);
                            StartTimer();
                        });
                    }
                }
                else if (isPlayerReady && !isWaitingForNewGame && CurrentScreenSize >= 0)
                {
                    RoundStartTimeMs = fromTimeMs != -1
                        ? fromTimeMs
                        : RoundStartTimeMs == 0
                            ? currentTimeMillis + timeBetweenRoundsPerf
                            : RoundStartTimeMs + timeBetweenRoundsPerf;
                }

                // Tournaments wait for the task, then show the motion, poll every two seconds and
                // fetch the game.
                if (IsFromTourneyIdAsTournament)
                {
                    startUserPlayTask.Wait();

                    Dispatcher.Dispatch(() =>
                    {
                        DialogHolder.ShowMotionUntilTournamentGameStarted();
                        StartGetterAfterEach2Sec();
                    });

                    GetSetGameFromServer(null, true, 0);
                }
            }
            finally
            {
                // The task is always disposed, and the page is marked uncovered.
                startUserPlayTask.Dispose();

                PageHolder.IsAnotherPageOpened = false;
            }
        }
        else
        {
            StopTimer();
            PageHolder.IsAnotherPageOpened = true;
        }
    }

    protected virtual void StartPlayAfterHandFilled(IEnumerable<Square> squaresToUpdate, int fromTimeMs)
    {
        InitControlButtons();

        UpdateBestWordsList(0, true);
        UpdateDisplayKeyboard();
        LostTimeAlertVars.Reset();

        PageHolder.IsAnotherPageOpened = false;

        // Outside tournaments, or in their first round, the layout is finished; online
        // non-tournament play plays a star animation first and finishes in its callback.
        if (IsFromTourneyIdAsTournament.Not() || CurrentRoundNumber == 1)
        {
            if (TnConnectionHolder.ConnectionToServer != null &&
                TnConnectionHolder.ConnectionToServer.OnlineInfo.CurrentTournamentInfo == null &&
                !IsReplayingGame)
            {
                PageHolder.RightMenisquePage.DisplayOtherPage(PageType.RIGHT_ANIMATION_PLACEHOLDER);
                var animationPlaceholderPage =
                    PageHolder.RightMenisquePage.GetDisplayedPage() as AnimationPlaceholderPage;
                animationPlaceholderPage.SetPlaceholder(new RightStarsAnimationPlaceholder(),
                    RightFramePlaceholderType.RIGHT_STAR_ANIM_PLACEHOLDER, () =>
                        UpdateLayoutAfterStartPlayUserAfterHandFilled(squaresToUpdate, fromTimeMs));
            }
            else
            {
                UpdateLayoutAfterStartPlayUserAfterHandFilled(squaresToUpdate, fromTimeMs);
            }

            TryDisplayNotFirstRoundStartBubbles();
        }
        else if (TnConnectionHolder.ConnectionToServer != null)
        {
            TournamentMotionAnimationAccordingToOrientation();
        }
    }

    protected void InitTrainingManager()
    {
        // Built for PageHolder.BoardPage, which may differ from this instance.
        TrainingManager = new TrainingManager(PageHolder.BoardPage, Board);
        TrainingManager.OnPageInit(HandLetters);
    }

    protected void UpdateRoundStartTimeMs(int fromTimeMs = -1)
    {
        // A given time overrides everything.
        if (fromTimeMs != -1)
        {
            RoundStartTimeMs = fromTimeMs;
            return;
        }

        var currentTime = SystemClock.CurrentTimeMillis();
        // The first activity starts the game now. If a pause time was recorded first, the start is
        // shifted by that pause instead.
        if (DidGameStart == false && RoundStartPauseTimeMs == 0)
        {
            RoundStartTimeMs = currentTime;
            DidGameStart = true;
        }
        else if (!DidGameStart && RoundStartPauseTimeMs != 0)
        {
            RoundStartTimeMs += RoundStartPauseTimeMs;
            DidGameStart = true;
        }
        else if (Board.IsFutureTileTimeValueParametrized() && Board.LastWord?.IsDefaultNewWord() == false)
        {
            RoundStartTimeMs -= Board.GetLastWord().GetLettersNumber();

            if (isPlayerReady == false && !TimeBetweenRoundsFlag)
            {
                RoundStartTimeMs += currentTime - RoundStartPauseTimeMs;
            }
        }
    }

    /* Add number of points (from a player word) to the model. */
    protected void AddScore(int points)
    {
        // The new total is sent before it is stored, which the subtraction below repeats.
        var scoreToUse = UserScore + points;
        SendFirstReidentifiedScoreLastUpdateTime(scoreToUse);
        UserScore = scoreToUse;
    }

    /*
     * Remove number of points (from a "take one tile" action) from the model.
     */
    protected void RemoveScore(int points)
    {
        var scoreToUse = UserScore - points;
        SendFirstReidentifiedScoreLastUpdateTime(scoreToUse);
        UserScore = scoreToUse;
    }

    protected virtual void UpdateReplayTopLeftAndRightValues()
    {
        float leftValue;
        float rightValue;

        // Battle reads the opponent's and this player's round word scores. Other modes index
        // results from the end: round 2 of five is index 3. A missing value gives -1.
        if (trouveDroitGameParameters.drivenGameType == DrivenGameType.BATTLE)
        {
            var opponentPlayers = PlayerInstances.GetOpponentPlayers();
            leftValue = opponentPlayers != null &&
                        opponentPlayers.Count > ReplayRoundNumber - 1 &&
                        opponentPlayers[0].PlayerResults != null &&
                        opponentPlayers[0].PlayerResults.PlayerRounds.Count > ReplayRoundNumber - 1 &&
                        opponentPlayers[0].PlayerResults.PlayerRounds[ReplayRoundNumber - 1].RoundCurrentWord !=
                        null
                ? opponentPlayers[0].PlayerResults.PlayerRounds[ReplayRoundNumber - 1].RoundCurrentWord
                    .RoundWordScore
                : -1;
            rightValue = myPlayerDataFromWs != null &&
                         PlayerResults.PlayerRounds.Count > ReplayRoundNumber - 1 &&
                         PlayerResults.PlayerRounds[ReplayRoundNumber - 1].GetMyCurrentWord(
                             WordsListContainingUserWords.IndexOf(Board.LastWord)) != null
                ? PlayerResults.PlayerRounds[ReplayRoundNumber - 1]
                    .GetMyCurrentWord(WordsListContainingUserWords.IndexOf(Board.LastWord)).RoundWordScore
                : -1;
        }
        else
        {
            leftValue = DrivenGame?.DrivenRoundResults?.DrivenRoundResult?.Count >
                        ReplayRoundNumber - 1 &&
                        DrivenGame.DrivenRoundResults.DrivenRoundResult[^ReplayRoundNumber]
                            ?.DrivenRoundResultWords?.Count > 0 &&
                        DrivenGame.DrivenRoundResults.DrivenRoundResult[^ReplayRoundNumber]
                            .DrivenRoundResultWords[0]
                            ?.BestWord != null
                ? DrivenGame.DrivenRoundResults.DrivenRoundResult[^ReplayRoundNumber].DrivenRoundResultWords[0]
                    .BestWord.RoundWordScore
                : -1;
            rightValue = DrivenGame?.DrivenRoundResults?.DrivenRoundResult?.Count >
                         ReplayRoundNumber - 1 &&
                         DrivenGame.DrivenRoundResults.DrivenRoundResult[^ReplayRoundNumber] != null
                ? DrivenGame.DrivenRoundResults.DrivenRoundResult[^ReplayRoundNumber].RoundWordScore
                : -1;
        }

        // A zero value is shown as -1, the same as a missing value.
        identSquareColor.IsChecked = leftValue == 0 ? -1 : leftValue;
        activeREPCur.IsChecked = rightValue == 0 ? -1 : rightValue;
    }

    protected virtual void TryDisplayNotFirstRoundStartBubbles()
    {
    }

    protected virtual void StartUserPlayEnd()
    {
    }

    private IDispatcherTimer Timer
    {
        // Wraps MyTimer, which StartTimer and StopDispatcherTimer share.
        set => MyTimer = value;
        get => MyTimer;
    }

    // activated each second regardless if (round/game) is over or not.
    protected virtual void StartTimer()
    {
        // No ticking online after the game is over. Each call builds a new timer.
        if (TnConnectionHolder.ConnectionToServer != null && isGameOver)
        {
            return;
        }

        Timer = Dispatcher.CreateTimer();
        Timer.Tick += OnTimerTick;
        var period = TimeSpan.FromMilliseconds(DispatcherTimerMs);

        Timer.Interval = period;
        Timer.Start();
    }

    private void OnTimerTick(object sender, EventArgs e)
    {
        // Nothing is shown without a chrono.
        if (TimeSettings.CurrentSelectedTimeSettings == TimeSettings.NoChrono)
        {
            return;
        }

        // Elapsed time goes in span 1. The bar is full before the start, and otherwise holds the
        // time remaining: 60000 minus 15000 elapsed leaves 45000.
        var displayedTime = SystemClock.CurrentTimeMillis();
        var displayedTimeDiffMs = displayedTime - RoundStartTimeMs;
        TimerTextLayout.FormattedText.Spans[1].Text = FormatSecondTime(displayedTimeDiffMs);
        TimerTextLayout.FormattedText.Spans[0].TextColor = MyPagesColor;
        var displayValue = RoundStartTimeMs - displayedTime;
        var time = TimeSettings.CurrentSelectedTimeSettings.GetFirstValue();
        TopTimeBarView.ProgressBarValue = displayValue > 0
            ? time
            : time + displayValue;

        HandleTimeEndAlerts(displayedTimeDiffMs);
    }

    /// <summary>
    /// The handler is also detached, so a stopped timer no longer calls OnTimerTick.
    /// </summary>
    protected void StopDispatcherTimer()
    {
        if (MyTimer != null)
        {
            MyTimer.Stop();
            MyTimer.Tick -= OnTimerTick;
        }
    }

    // used between rounds, so that they last at least a certain time (let's say, 5 seconds currently)
    protected void StartBetweenRoundsTimer()
    {
        UpdateBetweenRoundsTimeRecurrently();
    }

    private void UpdateBetweenRoundsTimeRecurrently()
    {
        // The chain ends once cancelled; otherwise it schedules the next update one second later
        // on the dispatcher.
        if (TimeBetweenRoundsCancellationTokenSource.IsCancellationRequested)
        {
            return;
        }

        var cancelableDelayedAction = CancelableDelayedAction.Delayed(
            () => PageHolder.BoardPage.Dispatcher.Dispatch(UpdateBetweenRoundsTimeDelayedAction), 1000,
            TimeBetweenRoundsCancellationTokenSource.Token);
        cancelableDelayedAction.Start();
    }

    private void UpdateBetweenRoundsTimeDelayedAction()
    {
        // Remaining time at or below 0 calls TimeEndReached and ends the chain. Under one second
        // the chain stops and the label animates; otherwise it reschedules, and the text is
        // redrawn in red.
        if (TimeSettings.CurrentSelectedTimeSettings == TimeSettings.NoChrono)
        {
            return;
        }

        var displayedTime = SystemClock.CurrentTimeMillis();
        var displayedTimeDiffMs = RoundStartTimeMs - displayedTime;
        if (displayedTimeDiffMs <= 0)
        {
            TimeEndReached();
            return;
        }

        if (displayedTimeDiffMs < 1000)
        {
            StopBetweenRoundsTimer();
            TimerTextLayout.LayoutTo(new Rect(40, 40, 120, 50), 250);
        }
        else
        {
            UpdateBetweenRoundsTimeRecurrently();
        }

        const int nonEmptyIndex = 0;
        var coloredText = SetHexColor(TimerTextLayout.FormattedText, nonEmptyIndex, "FF0000");
        TimerTextLayout.FormattedText = coloredText;
        TimerTextLayout.Text = FormatSecondTime(RoundStartTimeMs - SystemClock.CurrentTimeMillis());

        HandleTimeEndAlerts(displayedTimeDiffMs);
    }

    /// <summary>
    /// Subclass hook for the end of the between-rounds countdown.
    /// </summary>
    protected virtual void TimeEndReached()
    {
    }

    private void ResetTimeBetweenRoundsCancellationToken()
    {
        TimeBetweenRoundsCancellationTokenSource = new CancellationTokenSource();
    }

    protected virtual void HandleTimeEndAlerts(long displayedTimeDiffMs)
    {
        // Remaining time is the start minus now. More than 11000 arms the twelve-second flag.
        var lostTimeDuration = RoundStartTimeMs - SystemClock.CurrentTimeMillis();
        if (TimeSettings.CurrentSelectedTimeSettings != TimeSettings.NoChrono &&
            lostTimeDuration > 11000)
        {
            LostTimeAlertVars.TwelveSecondsAlert = true;
        }

        // Once armed, the ten-second alert fires when the argument is above 10000 and the
        // remaining time is at or below 10000.
        if (LostTimeAlertVars.TwelveSecondsAlert && displayedTimeDiffMs > 10000 &&
            lostTimeDuration <= 10000)
        {
            LostTimeAlertVars.TenSecondsAlert = true;

            TimerImage.SetImageAppResource("chrono_end_icon");
            PlayNotMuchTimeLeftAlert();
        }

        // Above 7000 nothing else happens. Between 5000 and 7000 the bell plays and the count
        // becomes 1. Then play stops if it is time.
        if (lostTimeDuration > 7000)
        {
            return;
        }

        if (lostTimeDuration > 5000)
        {
            PlayEndTimeAlert();
            EndTimeAlertsPlayedNumber = 1;
        }

        if (IsTimeToStop())
        {
            StopUserPlay();
        }
    }

    protected virtual void PlayNotMuchTimeLeftAlert()
    {
    }

    /// <summary>
    /// Silent in between-rounds mode; otherwise the bell plays, then the device vibrates.
    /// </summary>
    protected void PlayEndTimeAlert()
    {
        if (TimeBetweenRoundsFlag)
        {
            return;
        }

        BellPlayer.Play();

        Vibrate();
    }

    private void Vibrate()
    {
        try
        {
            // An InvalidOperationException with the no-UI message shows a toast with both stack
            // traces; one with any other message is caught without a toast.
            Vibration.Default.Vibrate();
        }
        catch (InvalidOperationException e)
        {
            var str = "A user interface is not present to show the UI. :";
            if (e.Message.StartsWith(str))
            {
                var currentStackTrace = ThrowableHelper.GetCurrentStackTrace();
                Toaster.DisplayBackMessageToast("A vibration couldn't be performed (see further)",
                    ThrowableHelper.GetStackTrace2(e) + currentStackTrace);
            }
        }
    }

    protected virtual void ResetAlertsAtRoundStart()
    {
        // The audio players are nulled so InitAudioPlayers builds them again.
        ResetTopTimeBarView();
        SetTimerViewVisible(true);
        UpdateTimerBaseTime(TimeSettings.CurrentSelectedTimeSettings);
        AnimationStillDisplayed = false;
        EndTimeAlertsPlayedNumber = 0;
        TimerImage.SetImageAppResource(TimerImageResourceStart);
        AlertPlayed = false;

        BellPlayer = null;
        EndTimeAlertPlayer = null;
    }

    /// <summary>
    /// Pencils are updated only when the hand view exists.
    /// </summary>
    protected void UpdateButtonsState()
    {
        if (TouchableHandTileView != null)
        {
            MyPagesHand.UpdatePencils();
        }

        UpdateCheckWordButtonState();
        UpdateMenuButtonState();

        UpdateControlButtons();
    }

    private void UpdateCheckWordButtonState()
    {
        UpdateValidateButtonState();
    }

    private void UpdateMenuButtonState()
    {
    }

    protected virtual void StopUserPlay()
    {
        // Both clocks and the played sound stop, and the spinner is hidden when the page is open.
        StopBetweenRoundsTimer();
        StopDispatcherTimer();

        if (PlayedWordPlayer.IsPlaying)
        {
            PlayedWordPlayer.Stop();
        }

        if (PageIsOpenedOk)
        {
            playedWordSpinner.IsVisible = false;
        }

        // A best word adds its score before the round-end hook receives the word.
        isTimeToStop = true;
        if (Board.LastWord?.IsBestWord() == true)
        {
            AddScore(Board.LastWord.RoundWordScore);
        }

        var userWord = Board.GetLastWord();
        HandleRoundEndUserWord(userWord);
    }

    public void ResetRoundVocLevel()
    {
        // Sets REGULAR and refreshes the level buttons.
        RoundVocLevel = VocLevel.REGULAR;
        UpdateDisplayLevelButtonState();
    }

    protected virtual void HandleRoundEndUserWord(NewWord userWord)
    {
    }

    protected virtual void StopUserPlayEnd()
    {
        UpdateButtonsState();
    }

    protected virtual void SetHandLettersControlButtonsVisible(bool setVisible)
    {
        // The hand buttons and the reliquate control have opposite visibility. Tournaments toggle
        // the layout instead of the button and leave the check button alone.
        ClearJokersButton.IsVisible = setVisible;
        MyPagesTakeBackAllButton.IsVisible = setVisible;
        MyPagesTakeLastLetterButton.IsVisible = setVisible;
        MyPagesShuffleButton.IsVisible = setVisible;
        MyPagesSortButton.IsVisible = setVisible;

        if (IsFromTourneyIdAsTournament.Not())
        {
            ShowReliquateButton.IsVisible = !setVisible;
        }
        else
        {
            HandReliquateLayout.IsVisible = !setVisible;
        }

        if (IsFromTourneyIdAsTournament)
        {
            return;
        }

        MyPagesCheckWordButton.IsVisible = setVisible;
    }

    protected virtual void UpdateControlButtonsWidth()
    {
        ClearJokersButton.WidthRequest = ControlButtonWidthRequest;
        MyPagesTakeBackAllButton.WidthRequest = ControlButtonWidthRequest;
        MyPagesTakeLastLetterButton.WidthRequest = ControlButtonWidthRequest;
        MyPagesShuffleButton.WidthRequest = ControlButtonWidthRequest;
        MyPagesSortButton.WidthRequest = ControlButtonWidthRequest;
        ShowReliquateButton.WidthRequest = ControlButtonWidthRequest;
        MyPagesCheckWordButton.WidthRequest = ControlButtonWidthRequest;
    }

    /// <summary>
    /// Static, so every page instance shares the same players.
    /// </summary>
    private static IAudioPlayer BellPlayer
    {
        set;
        get;
    }

    /// <summary>
    /// Write-only forwarders to the shared alert player.
    /// </summary>
    private bool AlertPlayed
    {
        set => PlayerInstances.AlertPlayer.AlertPlayed = value;
    }

    private static IAudioPlayer EndTimeAlertPlayer
    {
        set;
        get;
    }

    protected int EndTimeAlertsPlayedNumber
    {
        set => PlayerInstances.AlertPlayer.LiveAlertsPlayedNumber = value;
    }

    protected override void InitAudioPlayers()
    {
        // The bell is built once. The end alert depends on the theme: the white player in light
        // theme only with rainbow challenges, always in dark theme. The played-word player is
        // rebuilt on every call.
        BellPlayer ??= BuildPlayer("bell.wav", false);
        if (EndTimeAlertPlayer == null)
        {
            if (Application.Current.RequestedTheme == AppTheme.Light)
            {
                EndTimeAlertPlayer = BuildPlayer("ancient_timer_end_tuned_bis.mp3", true);
                if (RainbowChallengesHolder.RainbowChallengesAreEnabled())
                {
                    _whitePlayer = BuildPlayer("white_color_until_top_every_10_rounds.mp3", true);
                }
            }
            else
            {
                EndTimeAlertPlayer = BuildPlayer("timer_end_tuned_mix_again_0_sec_version.mp3", true);
                _whitePlayer = BuildPlayer("white_color_until_top_every_10_rounds.mp3", true);
            }
        }

        _playedWordPlayer = BuildPlayer("player_word.mp3", true);
    }

    protected void TryQuitReplay()
    {
        // Going past the current round means returning to the last round.
        var goToLastRound = ReplayRoundNumber > CurrentRoundNumber;
        QuitReplay(goToLastRound);

        ReplayRoundNumber = 0;
    }

    protected virtual void QuitReplay(bool goToLastRound)
    {
        // Unpauses the replay, stops the animation loop and restores the hand tiles.
        PageHolder.RightMenisquePage.IsReplayPaused = false;

        if (PageHolder.RightMenisquePage.AnimPair.ContentLayout.IsVisible)
        {
            PageHolder.RightMenisquePage.AnimPair.ContentLayout.PlayAnimationLoop(false, true, false);
        }

        HandLetters.RestoreTiles();

        // Without the replay dialog, a last word restores the first letter (a space for a joker);
        // otherwise the board is reset and the word is checked.
        if (!DialogHolder.IsDialogDisplayed(DialogType.REPLAY_LAST_WORD))
        {
            var lastWord = Board.GetLastWord();
            if (lastWord != null && goToLastRound)
            {
                Board.SetFirstSquareLetter(lastWord.LastTileJoker ? ' ' : lastWord.TileLetter);
            }
            else
            {
                ResetBoard();
                takeBackAllLettersButton.IsEnabled = true;
                ClickOnCheckWordButton(currentLetters, "");
            }
        }
        else
        {
            // With the replay dialog, the user word is reset; the dialog is dismissed when going
            // to the last round.
            Board.ResetUserWord();
            UpdateCheckWordButtonImage();

            if (goToLastRound)
            {
                DialogHolder.DismissDialogOfType(DialogType.REPLAY_LAST_WORD);
            }
        }

        // Layout buttons are enabled from replay round 2 onward.
        if (ReplayRoundNumber >= 2)
        {
            PageHolder.RightMenisquePage.EnableLayoutButtons();
        }
        else
        {
            PageHolder.RightMenisquePage.DisableLayoutButtons();
        }

        InitHandLetterButtonState();

        UpdateQuitReplayUi();
    }

    protected virtual void UpdateQuitReplayUi()
    {
        UnShowTakeBackJokersButton();

        identSquareColor.IsChecked = false;
        activeREPCur.IsChecked = false;
        PageHolder.RightMenisquePage.ClearReplayUi();
    }

    protected static bool IsReplayWordsListVisible
    {
        set => PageHolder.RightMenisquePage.IsReplayWordsListVisible = value;
    }

    protected virtual void UpdateEndGameUi()
    {
        // Marks the game over, stops the alert and drops the bell.
        isGameOver = true;

        if (PlayerInstances.AlertPlayer != null)
        {
            PlayerInstances.AlertPlayer.StopAlertPlayer();
            BellPlayer = null;
        }

        takeBackAllLettersButton.IsVisible = false;
        labelPlayWord.IsEnabled = false;

        UpdateMenuGameInfoUi();
        UpdateMenuButtonState();

        // The high-score button is refreshed only for game types that reset high scores.
        if (RickOptions.HighScoreReset(trouveDroitGameParameters.drivenGameType))
        {
            UpdateResetHighScoresButton();
        }

        SetGameEndedTextViewVisible(true);
    }

    protected void SetGameEndedTextViewVisible(bool visible)
    {
        gameEndedLabel.IsVisible = visible;
    }

    public void UpdateAboveHandReliquate()
    {
        UpdateAboveOrBelowHandLayout();
    }

    private void GoBackInMenu()
    {
        MenuLayout.TryClose(CloseMenuLayout);
    }

    protected void CloseMenuLayout(Action dismissAction = null)
    {
        base.CloseMenus(dismissAction);
    }

    protected override void TryToQuit(bool forceCloseApp = false)
    {
        // Online games ask about leaving online mode; offline games ask about quitting.
        if (TnConnectionHolder.ConnectionToServer != null)
        {
            DialogHolder.AskQuitOnlineModeDialog();
            return;
        }

        DialogHolder.AskQuitDialog(forceCloseApp);
    }

    protected override void DoBeforeFinish(bool closeApp = false)
    {
        // Offline unfinished games with an id store their modifications first.
        if (currentGameId.IsNotEmpty() && isGameOverReachedThisGame.Not() && TnConnectionHolder.ConnectionToServer.IsNull())
        {
            StoredNewDrivenGames.StoreModificationsAndDisplayHistory(this);
        }

        base.DoBeforeFinish(closeApp);

        // Offline, or when the result was not acknowledged, an unfinished offline game is updated
        // and the result is sent.
        if (TnConnectionHolder.ConnectionToServer.IsNull() || !trouveDroitGameParameters.motionResultAcknowledged)
        {
            if (TnConnectionHolder.ConnectionToServer == null && DrivenGame != null && !DrivenGame.GameEnded)
            {
                UpdateCurrentDrivenGameForOfflineMode();
            }

            SendOnlineResult(false);
        }

        BackgroundTaskForServerIsRunning = false;
        DidGameStart = false;

        BestWordsListView.Resetted = false;
        autoSelectWord.IsChecked = false;

        BackForFromHistoryPage = false;

        QuitRefreshAndHUD();

        // Temporary performance files are deleted, then performances, challenges and preferences
        // are written to files.
        DeleteTmpPerformanceFiles();
        PerfsGame.StorePerformancesInFiles();
        LocalChallenges.StoreLocalChallengesInFiles();
        Prefs.StorePreferencesInFiles();

        PageHolder.GetCurrentDialog(false)?.StoreInfoInFile();

        // Deal with start dialog visibility
        var gameSettings = GameSettings.CurrentSelectedGameSettings;
        TryStoreStartDialogSettings(gameSettings);

        // User doesn't modify it in start dialog
        if (DialogHolder.StartDialog != null &&
            DialogHolder.StartDialog.CurrentStartDialogPageIndex == 2 && StoredCustomChronoOptions != null)
        {
            StoreChronoOptionsInPrefs(StoredCustomChronoOptions);
        }

        if (currentGameId.IsNotEmpty())
        {
            GameContainerHolder.AddOrUpdateGame(DrivenGame, gameSettings);
        }

        DeleteJsonOnlinePersistentGame();

        StoredNewDrivenGames.StoreDeletedGames(DrivenGame);

        // References are nulled after every store step that uses them.
        DrivenGame = null;
        DrivenGamesLists = null;

        SizeIndependentTools.TriggerHapticFeedbackIfEnabled();
    }

    /// <summary>
    /// Static, stored in PageHolder. Assigning null keeps the existing dictionary.
    /// </summary>
    private static Dictionary<OptionsMenuItem, bool> EnabledOptions
    {
        set
        {
            if (value != null)
            {
                PageHolder.EnabledOptions = value;
            }
        }
        get => PageHolder.EnabledOptions;
    }

    public static void EnableKeepScreenOn(bool enable)
    {
        // Applies the keep-screen-on setting and stores it as an option.
        DeviceDisplay.Current.KeepScreenOn = enable;
        StoreOption(OptionsMenuItem.KEEP_SCREEN_ON, enable);
    }

    public void UpdateDisplayAlphanumericUi(bool enable)
    {
        // Updates the check box, then every square's alphanumeric property.
        isAlphanumeric.IsChecked = enable;
        Board.ApplyOnAllSquares(square => { square.DefineAlphanumericCharProperty(); });
    }

    private static void StoreOption(OptionsMenuItem optionsMenuItem, bool enable)
    {
        // The indexer adds the key or overwrites its value.
        EnabledOptions[optionsMenuItem] = enable;
    }

    private void InitResizeRightPanelFeature()
    {
        RightPanelResizeView = new CustomRightPanelResizingView(this);
    }

    public override void ResizeRightPanel(double xPosition)
    {
    }

    public override void StopResizeRightPanel(double xPosition)
    {
    }

    public override void NewGameStartingReceived()
    {
        // Marks a new online game as starting.
        isNewOnlineModeGame = true;
    }

    public override void StartGameReceived()
    {
        // Clears the ready and waiting flags.
        isPlayerReady = false;
        isWaitingForNewGame = false;

        var gameCurrentTimeStamp = controlServerConnection.OnlineInfo.GameStartTime.RemoveChronoPrefix();
        // The server time counts only when not started and the round numbers match; otherwise -1
        // asks for a countdown from scratch.
        OnlineGameStartTime = !DidGameStart && CurrentRoundNumber ==
            TnConnectionHolder.ConnectionToServer.OnlineInfo.CurrentRoundNumber
            ? gameCurrentTimeStamp
            : -1;

        StartOnlineCountdown(OnlineGameStartTime == -1);
    }

    private CancellationTokenSource _startBattleCancellationToken;

    protected CancellationTokenSource StartBattleCancellationToken
    {
        set => _startBattleCancellationToken = value;
        get => _startBattleCancellationToken;
    }

    protected virtual void StartOnlineGameCountDown(int countdownCurrentTimeMs)
    {
        // To avoid back from server way out of game around round 100
        if (isGameOver)
        {
            return;
        }

        // Seconds are rounded up: max 10000 with 3200 done gives 7.
        var countdownSec = (int)Math.Ceiling((maxCountdownMsTime - countdownCurrentTimeMs) / 1000.0);

        // When the call returns false, only the seconds are shown.
        if (!CancellationTokenSourceHolder.ReemitNewTokenSourceIfRequestedPreviously(ref _startBattleCancellationToken))
        {
            UpdateOnlineGameStartCountdown(countdownSec);
            return;
        }

        // countdownCurrentTimeMs to avoid null value for countdownEndTimeMs (ex: out from server while round 100)
        var timeSinceLastRoundEnded = countdownCurrentTimeMs - RoundStartTimeMs;
        var cancelableDelayedAction = CancelableDelayedAction.Delayed(() =>
        {
            // One second later the elapsed time is recomputed from network time when connected.
            var isGameOverPerf = false; // to avoid undefined value on server-request aborting
            if (TnConnectionHolder.ConnectionToServer != null)
            {
                isConnectedWhenRoundUpdated =
                    TnConnectionHolder.ConnectionToServer.OnlineInfo.RoundUpdateDate != null;
                timeSinceLastRoundEnded = NetworkTimeHelper.NetworkTimeMs - RoundStartTimeMs;
                isGameOverPerf = TnConnectionHolder.ConnectionToServer.OnlineInfo.IsGameOver;
            }

            var countdownEndTimeMs = (int)(maxCountdownMsTime - timeSinceLastRoundEnded);
            // When ready, the ready text shows. Under the gap the players are stored and readiness
            // updated; otherwise an active connection starts the game, else the player is not
            // ready.
            if (PageHolder.BoardPage.ReadyToPlayTime)
            {
                PageHolder.BoardPage.Dispatcher.Dispatch(() =>
                {
                    UpdateOnlineGameStartCountdown();
                    if (countdownEndTimeMs < OnlineModeSettings.btwRoundsTimeMs)
                    {
                        if (PersistentGameId != null)
                        {
                            StorePersistentGamePlayersInfo(PersistentGameId);
                        }

                        UpdateWhenReadyIfReadyToPlay();
                    }
                    else if (TnConnectionHolder.ConnectionToServer != null && !isGameOverPerf)
                    {
                        StartOnlineGame();
                    }
                    else
                    {
                        isPlayerReady = false;
                    }
                });
            }
            else
            {
                // When not ready, the seconds are shown and the countdown repeats from the network
                // time.
                UpdateOnlineGameStartCountdown(countdownSec);
                StartOnlineGameCountDown((int)(NetworkTimeHelper.NetworkTimeMs - OnlineGameStartTime));
            }
        }, 1000, _startBattleCancellationToken.Token);

        cancelableDelayedAction.Start();

        // Ready once the remaining countdown is below the between-rounds gap.
        ReadyToPlayTime = maxCountdownMsTime - timeSinceLastRoundEnded < OnlineModeSettings.btwRoundsTimeMs;
    }

    private void UpdateOnlineGameStartCountdown(int countdownSec)
    {
        // Spectators keep their own timer text.
        if (!isSpectateMode)
        {
            TimerTextLayout.Text = countdownSec.ToString();
        }
    }

    protected virtual void StartOnlineGame()
    {
        // Starts play on the registered board page.
        PageHolder.BoardPage.StartUserPlay();
    }

    private void UpdateOnlineGameStartCountdown()
    {
        if (!isSpectateMode)
        {
            TimerTextLayout.Text = chooseReady;
        }
    }

    private void DoTutorialAgain()
    {
        // Stops play, restores alpha and dismisses a simple bubble.
        StopUserPlay();

        DialogHolder.UnapplyAllAlpha();
        if (CurrentBubble != null &&
            CurrentBubble.BubbleStep.IsAmongSimpleBubbleStepsButNotError())
        {
            DismissTuto(CurrentBubble.BubbleStep.BubbleStepDialogType(), false);
        }

        Dispatcher.Dispatch(() =>
        {
            ClearWordsList();
            RemoveCurrentWordFromBoardAndList();
        });

        DoOrCancelTutoPrefsUpdate();
        TutoInProgress = true; // in case this is 2nd lap
        // Shows the current step index, then increments it.
        TutoDisplayStep(tutorialBubbleStepIndex++, true);
        TutoGameStart();
    }

    public void ChatButton_OnClicked(object sender, EventArgs e)
    {
        // Records the chat button as the actual button. An open chat closes; a closed one stores
        // and dismisses its help bubbles.
        ControlHolder.ActualButton = ControlButtonType.CHAT_BUTTON;
        if (isTchatExpanded)
        {
            CloseTchat();
        }
        else
        {
            TchatRabbitHelpBubblesManager.StoreBubbleDisplayedStateInPrefsIfNecessaryThenDismiss();
        }

        // The button turns green, and subclasses handle the opening.
        TchatButton.SetButtonMessageColor(PastelGreen);

        ClickOnChatButton();
    }

    protected virtual void ClickOnChatButton()
    {
        // Handle button change and tchat opening in subclasses
    }

    protected virtual void InitSpectateLayout()
    {
        // Marks spectator state on the server and locally, resets the board and fills the hand
        // with underscores.
        TnConnectionHolder.ConnectionToServer.SetSpectatorState(true);
        PlayingSpectator = true;

        Board.InitBoard();
        HandLetters.Tiles.ForEach(tile => tile.Character = '_');
        UpdateWordBoardScore();

        controlServerConnection.OnlineInfo.MyOnlinePlayer.SwitchClientSpectatorState();

        // Disables list clicks but keeps selection.
        if (IsListViewRightItemClickEnabled)
        {
            IsListViewRightItemClickEnabled = false;
        }

        if (IsListViewItemClickEnabled)
        {
            IsListViewItemClickEnabled = false;
        }

        BestWordsListView.SelectionIsEnabled = true;

        gameEndedLabel.Text = "";

        InitSpectatePlayersLayout();

        InitSpectateHistoryLayout();

        IsSpectatingPlayers = false;

        InitTchatLayout(true);

        if (TnConnectionHolder.ConnectionToServer != null)
        {
            // can be null in case user is not able to go from training...
            TnConnectionHolder.ConnectionToServer.AskSpectateUpdate(SpectateUpdateType.ALL, true);
        }


        InitTutoWhenSpec(); // must be called after that both spectate and chosen layouts are initialized
        InitOnlineModeLayout();
        InitControlButtons(); // spectateLayout is not displayed now so we can call this
    }

    protected override void SwitchedToWaitingForNewGame()
    {
        // The waiting state decides the icon.
        HandleSwitchTimeWaitForNewGame(out var isWaiting);

        HandleWaitingForNewGame(isWaiting);
    }

    private void HandleWaitingForNewGame(bool isWaiting)
    {
        if (isWaiting)
        {
            timerImage.SetImageAppResource("pause_icon");

            // After one second the wait text is shown only if the page is still waiting at that
            // moment.
            var cancelableDelayedAction = CancelableDelayedAction.Delayed(() =>
            {
                if (PageHolder.BoardPage is { IsWaitingForNewGame: true })
                {
                    TimerTextLayout.Text = waitForNewGame;
                }
            }, 1000, disableTokenSource: true);
            cancelableDelayedAction.Start();
        }
        else
        {
            timerImage.SetImageAppResource(TimerImageResourceStart);
        }
    }

    public override void AcceptSpectateUiUpdate()
    {
        // Players with a connection stop here.
        if (controlServerConnection != null && !onlineGameWithSpec)
        {
            return;
        }

        // A random player is followed when none is chosen yet.
        if (FollowedPlayerId == null)
        {
            FollowedPlayerId = controlServerConnection.GetWholeNonSpecPlayers(textForNotAllPlayerNames).RandomKey;
        }

        Board.InitBoard();
        BestWordsListView.ItemsSource = null;

        TryResetHistoryLayout();
        TryUpdateHistoryLayout();
        UpdateSpectatePlayersLayout();

        TryResetSpectatePlayersLayout();
    }

    protected void TryResetHistoryLayout()
    {
        // Clears only when content exists.
        if (!hasHistoryLayoutContent)
        {
            return;
        }

        SpecHistoryLayouts.Clear();
        HistoryLayout.Children.Clear();

        hasHistoryLayoutContent = false;
    }

    protected void TryUpdateHistoryLayout()
    {
        // Builds only when empty.
        if (SpecHistoryLayouts?.Count > 0)
        {
            return;
        }

        var playersInfo =
            TnConnectionHolder.ConnectionToServer.GetWholeNonSpecPlayers(textForNotAllPlayerNames);
        SpecHistoryLayouts = new Dictionary<int, IBaseSpecHistoryLayout>();

        var isFirst = true;
        // Sorted by score, highest first, then by the comparer, keeping players past round 0. The
        // first player gets the lead layout and sets the content flag.
        foreach (var player in playersInfo.Players.OrderByDescending(onlinePlayer => onlinePlayer.GetCurrentScore())
                     .ThenBy(onlinePlayer => onlinePlayer, new OnlinePlayerSortComparer())
                     .Where(player => player.CurrentRoundNumber > 0))
        {
            if (isFirst)
            {
                hasHistoryLayoutContent = true;
            }

            var gameHistoryLayout = SpecHistoryLayouts.CreateSpecHistoryLayout(isFirst, player);
            gameHistoryLayout.AssociatePlayerId = player.Id;
            HistoryLayout.Add(gameHistoryLayout);
            isFirst = false;
        }
    }

    protected virtual void TryResetSpectatePlayersLayout()
    {
        // Resets only when the dictionary is null or empty.
        if (SpecPlayerLayouts?.Count > 0)
        {
            return;
        }

        SpecPlayerLayouts = new Dictionary<string, IBaseSpecPlayerLayout>();
        SpectatePlayersLayout.Children.Clear();
    }

    protected void TryUpdateSpectatePlayersLayout()
    {
        var playersInfo =
            TnConnectionHolder.ConnectionToServer.GetWholeNonSpecPlayers(textForNotAllPlayerNames);

        foreach (var player in playersInfo.Players)
        {
            // Known players are updated; new ones get a layout built with the loser-watching flag.
            if (SpecPlayerLayouts.TryGetValue(player.Id, out var specPlayerLayout))
            {
                UpdateSpectatePlayerLayout(specPlayerLayout, player);
            }
            else
            {
                var gameState = TnConnectionHolder.ConnectionToServer.OnlineInfo.GameState;
                var hasEnteredWordsTooMany =
                    player.EuroScore.BaseTirage?.Length is not (null or MONDIAL_COMPLETE_ID);
                var hasEnteredWordsEnough =
                    player.PlayerResults?.PlayerRounds?.Count >= maxRoundsNumberPerf;
                // True when the game is not over, no winner was declared, and the player entered
                // too many or enough words.
                var watchingLoserAndPlayersWerentDeclaredWinners = !gameState.IsGameOver() &&
                                                                   !PlayerResults.DeclaredWinner &&
                                                                   (hasEnteredWordsTooMany ||
                                                                    hasEnteredWordsEnough);

                SpecPlayerLayouts[player.Id] = specPlayerLayout =
                    SpecPlayerLayouts.CreateSpecPlayerLayout(player,
                        watchingLoserAndPlayersWerentDeclaredWinners, this);
                SpectatePlayersLayout.Children.Add((View)specPlayerLayout);
            }

            var currentRoundNumber = player.CurrentRoundNumber;
            // An existing round layout gets ";round" appended, so "3" becomes "3;3"; otherwise a
            // new layout is added.
            if (SpecHistoryLayouts.TryGetValue(currentRoundNumber, out var specHistoryLayout))
            {
                specHistoryLayout.RoundNumberInfo += $";{player.CurrentRoundNumber}";
            }
            else
            {
                var gameHistoryLayout =
                    SpecHistoryLayouts.CreateSpecHistoryLayout(false, player);
                gameHistoryLayout.AssociatePlayerId = player.Id;
                HistoryLayout.Add(gameHistoryLayout);
            }
        }
    }

    protected virtual void UpdateSpectatePlayerLayout(IBaseSpecPlayerLayout specPlayerLayout, OnlinePlayer player)
    {
        // Delegates to the layout.
        specPlayerLayout.UpdateSpecPlayerLayout(player, this);
    }

    private void ChangeFollowedPlayer(string playerId)
    {
        // Sets the followed player, then redraws the board for that player.
        FollowedPlayerId = playerId;
        UpdateSpecFollowedPlayerId(playerId);
    }

    protected virtual void UpdateSpecFollowedPlayerId(string playerId)
    {
        UpdateSpectateBoard();

        // Requests a full update, and only the followed player's layout gets the border.
        controlServerConnection.AskSpectateUpdate(SpectateUpdateType.ALL, true);

        foreach (var (playerId2, player) in SpecPlayerLayouts)
        {
            var isPlayerFollowed = playerId2 == playerId;
            player.IsSpectateBorderShown = isPlayerFollowed;
        }
    }

    private void UpdateSpectateBoard()
    {
        // Redraws best words, then the user word.
        UpdateSpectateBestWords();
        UpdateSpectateUserWord();
    }

    private bool _isSpectatingPlayers;

    private bool IsSpectatingPlayers
    {
        set
        {
            // All switching runs inside the layout-button click for the button's parent.
            ControlHolder.ClickOnLayoutButton(((View)SpecPlayersSwitchButton).Parent, () =>
            {
                if (value)
                {
                    SpecPlayersSwitchBackground.IsVisible = true;
                    SpecPlayersSwitchBackground.ChangeImageNoResize("spec_players_switch_background");
                    SpecHistorySwitchBackground.IsVisible = false;
                }
                else
                {
                    SpecPlayersSwitchBackground.IsVisible = false;
                    SpecHistorySwitchBackground.IsVisible = true;
                    SpecHistorySwitchBackground.ChangeImageNoResize("spec_history_switch_background");
                }

                // The button images get an "off" suffix for the inactive side.
                SpecPlayersSwitchButton.ChangeImageNoResize(
                    $"spec_players_button_{(value ? "off" : "")}");
                SpecHistorySwitchButton.ChangeImageNoResize(
                    $"spec_history_button_{(value ? "" : "off")}");

                // A null-pointer exception from the dialog clears its next element and records
                // abnormal handling.
                try
                {
                    PageHolder.SpectateInfoDialogPage.DisplayInfoDialog(ScrabbleDialogType.SPECTATE,
                        true);
                }
                catch (TalreLiaNullPointerException)
                {
                    // something was wrong => quite normal
                    PageHolder.SpectateInfoDialogPage.IsNextElementSet = false;
                    ErrorStateHolder.SetLastUserActionHandledAbnormally();
                }

                var i = 0;
                foreach (var frameLayout in TacheHolder.SpecInfoInfosAnimFrameLayouts ??
                                            new List<FrameLayout>())
                {
                    var vue = frameLayout.ContentLayout.First(c =>
                        c.PositionType() == PositionType.TEXT_AND_LOADER);
                    var animatedMotion = (ILoopum)vue;
                    // The first three frames, and any frame when switching to history, restart at
                    // the same position.
                    animatedMotion.PlayAnimationLoop(value, true,
                        !value || i is 0 or 1 or 2); // always restart at the same position
                    FrameLayout.SetFrameBorderAndBackgroundColor(frameLayout.ContentLayout,
                        new[] { "spec_dialog_player_info_board_page", "basetirage_loading_image" });
                    i++;
                }

                // The field is set inside the callback, which the getter reads.
                _isSpectatingPlayers = value;

                SpecPlayersLayout.IsVisible = value;

                if (value)
                {
                    TryUpdateSpectatePlayersLayout();
                    PageHolder.SpectateInfoDialogPage.SetAllPlayerDiscussionIconVisible(true);
                }

                SpectatePlayersLayout.IsVisible = value;
                PageHolder.SpectateInfoDialogPage.SetAllPlayerDiscussionIconVisible(false);

                // History is visible only when players are not.
                HistoryLayout.IsVisible = !value;
            });
        }
        get => _isSpectatingPlayers;
    }

    protected void ClickOnSpecPlayersSwitchButton()
    {
        IsSpectatingPlayers = true;
    }

    protected void ClickOnSpecHistorySwitchButton()
    {
        IsSpectatingPlayers = false;
    }

    private void SwitchSpectateView()
    {
        // Switches to the other view.
        if (IsSpectatingPlayers)
        {
            ClickOnSpecHistorySwitchButton();
        }
        else
        {
            ClickOnSpecPlayersSwitchButton();
        }
    }

    private void UpdateSpectateLayoutVisibility()
    {
        // The pause layout follows IsPlayerDisplayed.
        var isPlayerDisplayed = IsPlayerDisplayed();
        BoardPauseLayout.IsVisible = isPlayerDisplayed;
    }

    protected void UpdateSpectateLayoutVisibility(bool endGame)
    {
        // Only before the end and while the played word is visible.
        if (!endGame && playedWordLayout.IsVisible)
        {
            UpdateSpectateLayoutVisibility();
        }
    }

    protected virtual void TryUpdateCurrentRoadMapDialog()
    {
        // Delegates to the shared helper.
        UiUtilsGeneral.TryUpdateCurrentRoadMapDialog();
    }

    /// <summary>
    /// Player layouts keyed by player id; TryResetSpectatePlayersLayout recreates the dictionary
    /// only when it is empty.
    /// </summary>
    protected Dictionary<string, IBaseSpecPlayerLayout> SpecPlayerLayouts
    {
        set;
        get;
    }

    /// <summary>
    /// History layouts keyed by round number; TryUpdateSpectatePlayersLayout appends round info to
    /// an existing entry.
    /// </summary>
    private Dictionary<int, IBaseSpecHistoryLayout> SpecHistoryLayouts
    {
        set;
        get;
    }

    public override void ClientErrorWhileListeningMessages()
    {
        // Clears the playing state of an existing connection.
        if (TnConnectionHolder.ConnectionToServer != null)
        {
            TnConnectionHolder.ConnectionToServer.ConnectionInfo.StillPlaying = false;
            TnConnectionHolder.ConnectionToServer.ConnectionInfo.PlayingGameId = null;
        }

        // Navigates back, resets page types and reinitializes the start page.
        PageHolder.GoToPreviousPage(DisplayType.NEW);

        PreviousPageType = PageType.START_POINT;
        Pages.SetDisplayedPageType(PageType.SEARCH_ROOM_NAME, DisplayType.NEW);

        var searchGamePage = PageHolder.SearchGamePage;
        searchGamePage.PageIsOpened = false;

        PageHolder.StartPage.InitStartLayout(firstTime: false, false);
    }

    // called by server
    public override void RoundEndedMessageReceived(int endedRoundNum)
    {
        // Clears the round flags and records round-end time info.
        isPlayerReady = false;
        isGameOver = false;
        wasDead = false;

        UpdateRoundEndedTimeInfo();

        // The next round follows the ended one, and the partial score resets.
        CurrentRoundNumber = endedRoundNum + 1;
        controlServerConnection.OnlineInfo.ResetCurrentPartialScore();
        isWaitingForNewGame = true;

        HandleEndedRoundMessage(endedRoundNum);
    }

    public override void SpecCurrentWordMessageReceived(string playerId)
    {
        // Unknown players are ignored.
        if (!SpecPlayerLayouts.TryGetValue(playerId, out _))
        {
            // player created game and left screen,  and here server has lost playerId for SPEC => no big deal
            return;
        }

        // Only the followed player updates the word.
        if (!FollowedPlayerId.IsEqual(playerId))
        {
            return;
        }

        UpdateSpectateIncompleteWord();
    }

    public override void SpecBestWordMessageReceived(string playerId)
    {
        // Only the followed player updates best words.
        if (!FollowedPlayerId.IsEqual(playerId))
        {
            return;
        }

        UpdateSpectateBestWords();
    }

    public override void StartNextRoundReceived(int fromTimeMs = -1, bool isServerWaitingForUsToBeReady = false)
    {
        // On the UI thread: the result page is reinitialized if shown, motion stops, and the round
        // starts.
        Dispatcher.Dispatch(() =>
        {
            if (PageType.ONLINE_RESULT.IsDisplayed())
            {
                PageHolder.OnlineResultPage.Init();
            }

            StopTournamentMotion();

            UpdateAfterStartNextRoundReceived(fromTimeMs, isServerWaitingForUsToBeReady);
        });
    }

    public override void GameEndedReceived()
    {
        // Delegates to the shared handler.
        HandleGameEndedReceived();
    }

    protected virtual void UpdateOnlineModeResultsLayout()
    {
        // Refreshes the result layouts with the comparers.
        UiUtilsGeneral.UpdateOnlineModeScoresInfoLayoutsForResults(OnlineModeResultsInfoLayouts,
            OnlinePlayerComparers, OnlinePlayersResults);
    }

    /// <summary>
    /// The player with the top priority (int.MaxValue) is found first. Players matching its number
    /// keep the top priority; all others get the priority just below it.
    /// </summary>
    protected virtual void UpdateLiveTimeInfo(long currentRoundTimeMs, bool includeDecS = false)
    {
        // The top-priority player's number keeps int.MaxValue for matching players; every other
        // player gets one less.
        OnlinePlayer priorityPlayer =
            onlinePlayers.Players.Find(player => player.OnlineDisplayPriority == int.MaxValue);
        var priorityPlayerNumber = OnlinePlayer.GetPlayerNumberForScore(priorityPlayer);
        foreach (var player in onlinePlayers.Players)
        {
            player.OnlineDisplayPriority = OnlinePlayer.GetPlayerNumberForScore(player) == priorityPlayerNumber
                ? int.MaxValue
                : int.MaxValue - 1;
        }

        // The timer is paused during the update, so it must already exist.
        Timer.Stop();

        UiUtilsGeneral.UpdateLiveTimeInfo(playersWithoutInit, this, currentRoundTimeMs);

        Timer.Start();
    }

    protected virtual void UpdateOnlineModeScoresLayout()
    {
        // The lists are cleared before rebuilding.
        foreach (var scoreInfoList in OnlineModeGameScoreInfoLayouts)
        {
            scoreInfoList.Children.Clear();
        }

        UiUtilsGeneral.UpdateOnlineModeScoreInfosLayouts(this);
    }

    protected virtual void AddAdditionalOnlineModePlayerScoreLayout(double itemFontSize)
    {
    }

    protected void AddOnlineModePlayerScoreLayout(OnlinePlayer player, PlayerState? playerState, double itemFontSize,
        bool forceOneColumnOnly)
    {
        // Delegates to the road-map helper.
        UiUtilsRoadMap.UpdateOnlineModePlayerScoreLayout(this, player, playerState, itemFontSize, forceOneColumnOnly);
    }

    protected virtual void TryAddOnlineModeScoreAdditionalLayout(OnlinePlayer player, PlayerState? playerState,
        double itemFontSize, Color textColor, bool forceOneColumnOnly, Grid baseGrid)
    {
    }

    // when a player has updated his status from playing to waiting and vice-versa
    public override void PlayerCountdownUpdated(string playerId)
    {
        // A lone player becomes ready automatically.
        UpdateOnlineModeScoresLayout();

        if (nowPlayerIsAlone)
        {
            isPlayerReady = true;
        }
    }

    private void AddTeamScores()
    {
        // Each group builds a round and time row plus player rows, and tracks whether this player
        // is included.
        var onlineModeScoreInfos = UiUtilsGeneral.GetOnlinePlayersScoreInfos(this);
        var mineAdded = false;
        OnlineModeGameScoreInfoLayouts.Clear();
        foreach (var onlineModeScoreInfo in onlineModeScoreInfos)
        {
            var baseScoresLayout = new VerticalStackLayout();
            var topRow = new StackLayout();
            var roundLayout = onlineModeScoreInfo.CreateOthersRoundLayout();
            UpdateScoreInfoRoundLayout(roundLayout, onlineModeScoreInfo);

            topRow.Add(roundLayout);

            var additionalInfoLayout = new StackLayout();

            var timeLayout = onlineModeScoreInfo.CreateOthersTimeLayout();
            UpdateScoreInfoTimeLayout(timeLayout, onlineModeScoreInfo);

            additionalInfoLayout.Add(timeLayout);
            topRow.Add(additionalInfoLayout);

            baseScoresLayout.Add(topRow);

            var scoreInfoList = baseScoresLayout.CreateScoreInfoList();

            foreach (var scoreInfo in onlineModeScoreInfo.OnlinePlayers)
            {
                var playerLayout = CustomGridsScoreInfo.ScoreInfoPlayerLayout(scoreInfo, this, true);
                scoreInfoList.Children.Add(playerLayout);
            }

            OnlineModeGameScoreInfoLayouts.Add(scoreInfoList);

            mineAdded = mineAdded ||
                        onlineModeScoreInfo.OnlinePlayers?.Contains(ScoreInfo.MyScoreInfo(this)) == true;
        }

        if (!mineAdded)
        {
            var onlinePlayer = TnConnectionHolder.ConnectionToServer.OnlineInfo.MyOnlinePlayer;

            var baseScoresLayout = new VerticalStackLayout();
            var roundLayout = UiUtilsGeneral.OthersRoundLayout();

            // Progressive off gives the current score; progressive on with base off gives the
            // partial score; both on give the sum, so partial 10 and current 40 give 50.
            int others = progressiveScores.IsChecked.Not() ? onlinePlayer.GetCurrentScore() : baseScores.IsChecked.Not()
                ? onlinePlayer.GetPartialScore()
                : baseScores.IsChecked.Not()
                    ? onlinePlayer.GetCurrentScore()
                    : onlinePlayer.GetPartialScore() + onlinePlayer.GetCurrentScore();
            // A negative value shows the display text instead.
            roundLayout.Text = others >= 0 ? others.ToString() : onlinePlayer.HowToDisplayScore();
            roundLayout.Background = TeamScoreInfos.BlueTeamScoreInfosBackgroundColor;
            baseScoresLayout.Add(roundLayout);
            var scoreInfoList = baseScoresLayout.CreateScoreInfoList();
            var baseScoresPlayerLayout = CustomGrids.LeftPlayerBaseGrid();
            baseScoresPlayerLayout.BackgroundColor = BlueTeamBackgroundLight;

            var playerLayout = CustomGridsScoreInfo.ScoreInfoPlayerLayout(ScoreInfo.MyScoreInfo(this), this, true);
            baseScoresPlayerLayout.Add(playerLayout);

            scoreInfoList.Children.Add(baseScoresPlayerLayout);
            OnlineModeGameScoreInfoLayouts.Add(scoreInfoList);
        }
    }

    public override void PlayersStateUpdated(SpectateUpdateType spectateUpdateType, bool switchedToNotReady,
        bool somePlayerStoppedPlay, bool somePlayerEndedGame, bool somePlayerSwitchedFromOrToSpec)
    {
        // hand ready button, start game button
        if (switchedToNotReady)
        {
            // A switch to not ready dismisses the dialogs and resets the counters.
            DialogHolder.EmptyNotMasterWaveDialogs();

            if (DialogHolder.IsDialogDisplayed(DialogType.START_GAME_REQUEST_RECEIVED))
            {
                DialogHolder.StartGameRequestReceivedDismissListeners(
                    DialogHolder.StartGameRequestReceivedDialog, true);
            }

            lastRoundMessageReceived = 0;

            var currentResults = controlServerConnection.GetCurrentRoundResults(CurrentRoundNumber);
            // Results are split per team.
            var (_, oldPlayersResults) = UiUtilsGeneral.TrySplitCurrentResultsPerTeam(currentResults,
                out var currentTeamResults);
            OnlinePlayersResults = oldPlayersResults;
            TeamsResults = currentTeamResults;
            someoneNotAbleToPlayMessageReceived = false;
            switchedToReadyMessageReceived = false;

            UpdateSpectateLayoutVisibility();
            UpdateTimerLayout();
        }

        // Scores are refreshed on state changes.
        if (switchedToNotReady || somePlayerStoppedPlay || switchedToReadyMessageReceived)
        {
            UpdateOnlineModeScoresLayout();
        }

        // Ready starts the round in 5000.
        if (switchedToReadyMessageReceived)
        {
            ReadyToPlayTime = false;
            RoundStartTimeMs = SystemClock.CurrentTimeMillis() + 5000;
        }

        // A finished player moves the layouts around the players.
        if (somePlayerEndedGame)
        {
            PageHolder.RightMenisquePage.MoveAroundPlayers = true;
            PageHolder.RightMenisquePage.ResetLayoutsAlpha();
        }

        // Players with a connection stop here.
        if (controlServerConnection != null && !onlineGameWithSpec)
        {
            return;
        }

        // The first matching flag wins, in the order WORD_TO_REPLAY, ONLY_WORDS, PLAYERS_STATE; a
        // WORD_TO_REPLAY flag triggers no update here.
        if ((spectateUpdateType & SpectateUpdateType.WORD_TO_REPLAY) != 0)
        {
        }
        else if ((spectateUpdateType & SpectateUpdateType.ONLY_WORDS) != 0)
        {
            UpdateWordNumbers();
        }
        else if ((spectateUpdateType & SpectateUpdateType.PLAYERS_STATE) != 0)
        {
            TryUpdateSpectatePlayersLayout();
            UpdateSpectateLayoutVisibility();
            UpdateTimerLayout();
        }
        else
        {
            UpdateRankings();
        }
    }

    protected virtual void UpdateOnlineModeEndRoundUi(int endedRoundNum)
    {
        // Main player ranking
        ReorderPlayersResults();

        UpdateOnlineModeScoresLayout();

        UpdateLiveTimeInfo(SystemClock.CurrentTimeMillis() - RoundStartTimeMs);
    }

    protected virtual void BattleRoundTimeLimitReached()
    {
        // Clears the arrow and updates the opponent state.
        CancelArrow();
        UpdateForBattleRoundTimeLimitReached(PlayerInstances.OpponentDead);

        TryCheckBestWordInputLayout();

        // When the menu opens, all menu children are disabled and hidden, and the opponent is
        // marked dead.
        tryCancelMenuLayout(false).TryOpen(() =>
        {
            CloseWordSearch();
            closeWordInfoLayout();
            closeSettingsLayout();

            foreach (var layout in menusAreaLayout.Children)
            {
                layout.IsEnabled = false;
                layout.IsVisible = false;
            }

            QuitRefreshAndHUD();

            PlayerInstances.OpponentDead = true;
        });
    }

    /// <summary>
    /// Nulled on word changes, so a redisplay does nothing until it is set again.
    /// </summary>
    private BubbleStepInfoContainer BubbleContainer
    {
        set;
        get;
    }

    private void TryDisplayBubbleAgain()
    {
        // Redisplays the stored container.
        TryDisplayBubbleAgain(BubbleContainer);
    }

    protected virtual void TryDisplayBubbleAgain(BubbleStepInfoContainer bubbleContainer)
    {
        // A null container shows nothing.
        if (bubbleContainer == null)
        {
            return;
        }

        DisplayBubble(bubbleContainer);
    }

    protected virtual void TryDisplayBubbleAfterLetterAdd()
    {
        // Skipped during the tutorial, without search, without results, or without a first square.
        if (tutorialInProgress || !wordSearching.IsChecked ||
            Board.AllResultWords.Count == 0 ||
            (Board.GetLastWord().IsDefaultNewWord() && Board.FirstLetterSquare == null ||
             Board.FirstLetterSquare == null))
        {
            return;
        }

        // An open first-word dialog is dismissed, and the insert bubble may follow.
        if (DialogHolder.IsDialogDisplayed(DialogType.INSERT_FIRST_WORD))
        {
            DismissTuto(DialogType.INSERT_FIRST_WORD, true);

            if (BubbleStep.INSERT_WORD_BUBBLE.ToDisplay())
            {
                TryDisplayInsertWordBubble();
            }
        }

        if (BubbleStep.VALIDATE_WORD_BUBBLE.ToDisplay())
        {
            // The validate bubble shows when the pattern check passes, when the hand has one or
            // SevenLetters letters, or when the selected sorted string is a result word.
            var containsOneLetterOnly = Board.GetLastWord() != null &&
                                        "[a-zA-Z]".Matches(Board.GetLastWord().GetStr());
            var currentLetters = HandLetters.GetCurrentLetters();
            var containsSearchenWord = SearchingWordDialogStringSelected != null &&
                                       SearchingWordDialogStringSelected.RemoveNonPrintable() ==
                                       StringUtils.SortWord(currentLetters) &&
                                       Board.AllResultWords.Any(nw =>
                                           nw.GetStr() == SearchingWordDialogStringSelected);
            if (containsOneLetterOnly || currentLetters.Length is 1 or SevenLetters || containsSearchenWord)
            {
                TryDismissInsertWordBubble(false);
                TryDisplayValidateWordBubble();
            }
            else
            {
                // Otherwise validate is dismissed and insert may show.
                TryDismissValidateWordBubble();

                if (BubbleStep.INSERT_WORD_BUBBLE.ToDisplay() || insertWordBubbleDismissed == false)
                {
                    TryDisplayInsertWordBubble();
                }
            }
        }
        else
        {
            TryDismissValidateWordBubble();
        }

        // The backspace bubble is always considered.
        TryDisplayBackspaceBubble();
    }

    // Those displaying bubble methods are used by tutorial to save next bubble to display in preferences
    private void TryDisplayInsertWordBubble(bool forceDisplay = false)
    {
        // Shown when its step is due or display is forced.
        if (!BubbleStep.INSERT_WORD_BUBBLE.ToDisplay() && !forceDisplay)
        {
            return;
        }

        DisplayBubble(BubbleStep.INSERT_WORD_BUBBLE.StepInfo(WordsListView));
    }

    private void TryDisplayBackspaceBubble(bool forceDisplay = false)
    {
        // Points at the take-last-letter button.
        if (!BubbleStep.BACKSPACE_BUBBLE.ToDisplay() && !forceDisplay)
        {
            return;
        }

        DisplayBubble(BubbleStep.BACKSPACE_BUBBLE.StepInfo(MyPagesTakeLastLetterButton));
    }

    private void TryDisplayValidateWordBubble(bool forceDisplay = false)
    {
        // Points at the check button.
        if (!BubbleStep.VALIDATE_WORD_BUBBLE.ToDisplay() && !forceDisplay)
        {
            return;
        }

        DisplayBubble(BubbleStep.VALIDATE_WORD_BUBBLE.StepInfo(CheckWordButton));
    }

    private void TryDisplayReplayBubble(bool forceDisplay = false)
    {
        // Points at the next-round button.
        if (!BubbleStep.GO_TO_REPLAY_BUBBLE.ToDisplay() && !forceDisplay)
        {
            return;
        }

        DisplayBubble(
            BubbleStep.GO_TO_REPLAY_BUBBLE.StepInfo(PageHolder.RightMenisquePage.go_to_next_time_settings_round_button));
    }

    private void TryDisplayTakeBackAllLettersBubble(bool forceDisplay = false)
    {
        // Points at the take-back-all button.
        if (!BubbleStep.REMOVE_ALL_LETTERS_BUBBLE.ToDisplay() && !forceDisplay)
        {
            return;
        }

        DisplayBubble(BubbleStep.REMOVE_ALL_LETTERS_BUBBLE.StepInfo(MyPagesTakeBackAllButton));
    }

    private void TryQuitTutoOrDoTutoAgain()
    {
        // During the tutorial it cancels, restores alpha and dismisses; otherwise the tutorial
        // restarts.
        if (tutorialInProgress)
        {
            CancelTuto();

            DialogHolder.UnapplyAllAlpha();

            // break shortcuts for next step
            if (CurrentBubble != null && CurrentBubble.BubbleStep.IsAmongSimpleBubbleStepsButNotError())
            {
                DismissTuto(CurrentBubble.BubbleStep.BubbleStepDialogType(), false);
            }
        }
        else
        {
            DoTutorialAgain();
        }
    }

    public void Bubble_OnClicked(string bubbleText)
    {
        // During the tutorial a click quits or restarts it.
        if (TutoInProgress)
        {
            TryQuitTutoOrDoTutoAgain();
            return;
        }

        // Validates the bubble, and one dismissable by a square move closes and re-evaluates.
        BubbleHasBeenValidated(CurrentBubble.BubbleStep);
        if (BubbleContainer.DismissedBySquareMove)
        {
            DialogHolder.DismissDialog(BubbleContainer.DialogType);
            TryDisplayBubbleAfterLetterAdd();
        }
    }

    public static void BubbleHasBeenValidated(BubbleStep bubbleStep)
    {
        // Delegates to the manager.
        RabbitHelpBubblesManager.BubbleHasBeenValidated(bubbleStep);
    }

    /// <summary>
    /// Shared through UiVisibilityHolder.
    /// </summary>
    private BubbleLayout CurrentBubble
    {
        set => UiVisibilityHolder.CurrentBubble = value;
        get => UiVisibilityHolder.CurrentBubble;
    }

    private void InitBubble(View anchorView, BubblePosition position, BubbleAlignPosition alignPosition, string text,
        BubbleHeightType bubbleHeightType)
    {
        // Sets the anchor, position and text.
        CurrentBubble.InitBubble(anchorView, position, alignPosition, text, bubbleHeightType);
    }

    private void CancelTuto()
    {
        // The flag is cleared before dismissing.
        TutoInProgress = false;

        UiUtilsGeneral.TryDismissCurrentTutoDisplayedBubble();
    }

    protected void TryShowBubblesExplanationDialog()
    {
        // Skipped when help is disabled or the chat info is not true.
        if (ParamsHolder.AreHelpBubblesDisabled() || DontShowAgainInfos.GetTchatHelpBubblesInfo() != true)
        {
            return;
        }

        // An open chat uses the letter bubble path instead.
        if (isTchatExpanded)
        {
            TryDisplayBubbleAfterLetterAdd();
            return;
        }

        BubblesExplanationPopup.ShowDialog();
    }

    protected virtual void DoOrCancelTutoPrefsUpdate()
    {
        // Restores the start page index and settings, which recomputes the derived values.
        if (StoredStartDialogPageIndex != null && DialogHolder.StartDialog != null)
        {
            DialogHolder.StartDialog.CurrentStartDialogPageIndex = StoredStartDialogPageIndex.Value;
        }

        if (StoredGameSettings != null)
        {
            StoreGameSettingsInPrefs(StoredGameSettings);
        }
    }

    protected virtual void DoTutoAgainPrefsUpdate()
    {
    }

    private void TryDisplayMenuBubble(bool forceDisplay = false)
    {
        if (!BubbleStep.MENU_BUBBLE.ToDisplay() && !forceDisplay)
        {
            return;
        }

        DisplayBubble(BubbleStep.MENU_BUBBLE.StepInfo(SettingsButton));
    }

    private void DisplayBubble(BubbleStepInfoContainer bubbleStepInfoContainer)
    {
        // During the tutorial bubbles are wrapped in a step; otherwise the page loads first.
        if (TutoInProgress)
        {
            BubblesManager.DisplayBubble(
                BubbleStep.HELLO_TUTO_DISPLAY_BEST_WORDS.AnotherStepInfo(false, bubbleStepInfoContainer));
            return;
        }

        PageLoaded();
        BubblesManager.DisplayBubble(bubbleStepInfoContainer);
    }

    protected void DisplayBubble(BubbleStep bubbleStep, View anchor, BubblePosition position,
        BubbleAlignPosition alignPosition, string text,
        BubbleHeightType bubbleHeightType = BubbleHeightType.NORMAL)
    {
        // Builds the step info.
        DisplayBubble(bubbleStep.StepInfo(anchor, position, alignPosition, text, bubbleHeightType));
    }

    /// <summary>
    /// Orders by priority ascending, then team.
    /// </summary>
    public class OnlinePlayerSortComparer : IComparer<OnlinePlayer>
    {
        public int Compare(OnlinePlayer o1, OnlinePlayer o2)
        {
            // Equal priorities fall back to team: teams 0 and 1 give -1.
            var priority = o1.OnlineDisplayPriority.CompareTo(o2.OnlineDisplayPriority);
            var team = o1.TeamIndex.CompareTo(o2.TeamIndex);

            if (priority != 0)
            {
                return priority;
            }

            return team;
        }
    }

    /// <summary>
    /// -1 means no selection; BEST_WORD_NOT_FOUND_YET is a separate marker.
    /// </summary>
    protected int BestWordsSelectedIndex = -1;

    // UI ATTRIBUTES

    protected BoardPauseLayout BoardPauseLayout
    {
        private set;
        get;
    }

    /// <summary>
    /// Set on a message while the chat is collapsed; cleared by ResetTchat.
    /// </summary>
    private bool UnreadTchatMessage
    {
        set;
        get;
    }

    protected TchatLayout TchatLayout
    {
        set;
        get;
    }

    /// <summary>
    /// Persisted through PreferencesHolder and read when the chat is first initialized.
    /// </summary>
    private static bool StoredIsChatExpanded
    {
        set => PreferencesHolder.StoredIsChatExpanded = value;
        get => PreferencesHolder.StoredIsChatExpanded;
    }

    private void UnfocusTchat()
    {
        // Unfocuses both chat entries and focuses the list.
        ActiveTchat.Unfocus();
        ActiveTchatEntry.Unfocus();

        TchatMessagesListView.Focus();
    }

    public void SendTchatMessage()
    {
        // Sends only from a visible entry with text and an active connection.
        if (!ActiveTchatEntry.IsVisible)
        {
            return;
        }

        var text = ActiveTchatEntry.Text;
        if (text.IsEmpty() || TnConnectionHolder.ConnectionToServer == null)
        {
            return;
        }

        var stringToSend = TchatMessage.TchatStringToSend(text);
        TnConnectionHolder.ConnectionToServer.SendTchatMessageWhenNotPingingServer(stringToSend);
        StoreTchatChats();

        ClearTchatMessageToSend();
    }

    private void ClearTchatMessageToSend()
    {
        ActiveTchatEntry.Text = "";

        UnfocusTchat();
    }

    public void ResetTchat()
    {
        // Clears the entries, input and flag, and resets the chat times.
        UiUtilsGeneral.ClearChatEntries();

        ClearTchatMessageToSend();

        TrY(() => StoreTchatChats());

        UnreadTchatMessage = false;

        TryResetCurrentBubblesExplanationDialog();

        TryUpdateTchatLayout();

        UiUtilsGeneral.ResetTchatTimes();
    }

    private void TryUpdateTchatLayout()
    {
        // Only for a board page container.
        if (!IsContainer(PageHolder.BoardPage, out var page) ||
            page.PageType != PageType.BOARD)
        {
            return;
        }

        InitTchatLayout(false);
    }

    protected virtual void UpdateTchatVisibility()
    {
        // Shows the button but never hides it here.
        if (TnConnectionHolder.ConnectionToServer != null &&
            isSpectateMode.Not() &&
            ParamsHolder.AreHelpBubblesDisabled().Not())
        {
            TchatButton.IsVisible = true;
        }
    }

    protected IArrowAndCluesTopView ArrowAndCluesTopView
    {
        private set;
        get;
    }

    protected IHighlightWordTopView HighlightWordTopView
    {
        private set;
        get;
    }

    protected IFlashTopView FlashTopView
    {
        private set;
        get;
    }

    private IWordScoreTopView WordScoreTopView
    {
        set;
        get;
    }

    protected MoreMenuLayout MoreMenuLayout
    {
        set;
        get;
    }

    private SettingsMenuLayout SettingsMenuLayout
    {
        set;
        get;
    }

    private OptionsMenuLayout OptionsMenuLayout
    {
        set;
        get;
    }

    protected ITopTimeView TopTimeBarView
    {
        set;
        get;
    }

    protected ITimerView TimerView
    {
        set;
        get;
    }

    /// <summary>
    /// Write-only forwarders to base fields.
    /// </summary>
    protected override GridButton HandReliquateLayout
    {
        set => handReliquateLayout = value;
    }

    protected override CustomRegularLabel HandReliquateLabel
    {
        set => HandReliquateLabelView = value;
    }

    protected override Grid AboveOrBelowHandLayout
    {
        set => _aboveOrBelowHandLayout = value;
    }

    protected override View OverallHandReliquateLayout
    {
        set => _overallHandReliquateLayout = value;
    }

    private View RoomMasterButtonsLayout
    {
        set => RoomMasterButtonsLayoutView = value;
    }

    private CustomRegularLabel ChooseTeamLabel
    {
        set;
        get;
    }

    private ISimpleLabelButton ChooseBlueTeamButton
    {
        set;
        get;
    }

    private ISimpleLabelButton ChooseRedTeamButton
    {
        set;
        get;
    }

    private CustomStackLayout ChooseTeamLayout
    {
        set;
        get;
    }

    public TouchableHandTileView TouchableHandTileView
    {
        set;
        get;
    }

    public TouchableBoardTileView TouchableBoardTileView
    {
        set;
        get;
    }

    public void TryCancelFingerAction()
    {
        // Cancels on both views when present.
        TouchableHandTileView?.CancelFingerAction();
        TouchableBoardTileView?.CancelFingerAction();
    }

    /// <summary>
    /// The setter ignores its value.
    /// </summary>
    public virtual bool IsDuplicateTournamentMode
    {
        set
        {
        }
    }

    public override void OnLeftClickDown(double x, double y)
    {
        // May unfocus the chat.
        TryUnfocusTchat(x, y);
    }

    // Used for right finger action (click or pressed for a long time) before its release and so eventually without any real touch up...
    public override void OnRightClickDown(double x, double y)
    {
        // Screens whose height reaches mediumMinWidth change the replay and switch tutorial steps.
        if (CurrentScreenHeight >= mediumMinWidth)
        {
            ReplayChange(false, true);
            if (tutorialInProgress)
            {
                if (DialogHolder.IsDialogDisplayed(DialogType.TUTORIAL_REMOVE_LETTERS))
                {
                    BubbleStep.HELLO_TUTO_SELECT_SQUARE.InitDialogBubble();
                    BubbleStep.HELLO_TUTO_SELECT_SQUARE.DisplayBubble();
                    TryDisplayInsertWordBubble();
                }
                else if (DialogHolder.IsDialogDisplayed(DialogType.TUTORIAL_REMOVE_SHUFFLE_LETTERS))
                {
                    BubbleStep.HELLO_TUTO_REMOVE_HAND_LETTERS.InitDialogBubble();
                    BubbleStep.HELLO_TUTO_REMOVE_HAND_LETTERS.DisplayBubble();
                    TryDisplayBackspaceBubble();
                }
            }
        }

        // Polling starts unless the end, replay results or late-round dialogs are open.
        if (DialogHolder.WindowExistAndHasFocus(DialogType.END_GAME) == false &&
            DialogHolder.IsDialogDisplayed(DialogType.REPLAY_ONLINE_RESULTS) == false &&
            DialogHolder.IsDialogDisplayed(DialogType.NEXT_ROUND_LATE) == false)
        {
            StartGetterAfterEachSec(false);
        }
    }

    private void TryUnfocusTchat(double x, double y)
    {
        // A null result falls back to the bounds helper with height 35 or tchatHeight.
        Unit? r = TryUnfocusTapUsingBounds(
            TchatEntriesParentGrid.WidthRequest, TchatEntriesParentGrid.HeightRequest,
            ActiveTchatEntry, ActiveTchat, [ActiveTchat], x, y);

        if (r == null)
        {
            // We were not in the condition to apply this method
            TryUnfocusUsingBounds<TekActiveTchat, TekActiveTchatEntry>(0, null, isTchatExpanded ? TchatSettings.tchatHeight : 35, x, y,
                ActiveTchatEntry, ActiveTchat, [ActiveTchat], null);
        }
    }

    public override void PageIsLoaded()
    {
        // Loads the page, then displays the available bubbles.
        PageLoaded();
        BubblesManager.SelectAndDisplayAvailableBubbles(false, PageType.BOARD);
    }

    public override void OnLeftClickUp(double x, double y)
    {
        // Returns while dragging in word search, with no board, or off the board page.
        if (TryIsNotDraggingLetterWhileInWordSearching(x, y)
           )
        {
            return;
        }

        if (Board == null)
        {
            return;
        }

        if (PageHolder.GetDisplayedPage(out var displayType, out _) != PageType.BOARD)
        {
            return;
        }

        var witness = EndActionWitness.AtEndDragAction(x, y, displayType);

        // Consumed unless restoring. A drag end or a board click is handled.
        var consumed = !witness.Restoring;

        if (LetterIsBeingDragged())
        {
            OnLetterDragEnded(ref consumed);
        }
        else if (cursorIsOnBoard)
        {
            var squareMove = Board.GetFingerMove(x, y);
            BoardCaseClicked(squareMove,
                BoardTileFingerAction.CreateCell, true);
        }

        cursorIsOnBoard = false;

        // Releases the touch when not consumed, then resets the holders.
        if (!consumed)
        {
            IsTouchReleased = true;
        }

        ResetFingerHolders();
    }

    public override void OnMouseLeave(double x, double y)
    {
    }

    // bool cursorIsOnBoard = false is used to know whether we are touching the "board" while releasing - in order to get the touched case only then
    public override void OnMouseMove(double x, double y)
    {
        // Forwards the move.
        HandleMoveWhileFingerAction(x, y);
    }
}
