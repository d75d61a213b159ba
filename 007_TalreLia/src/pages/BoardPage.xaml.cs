namespace TalreLia.pages;

using System;
using System.Collections.Generic;
using System.Threading;
using global::TalreLia.board;
using global::TalreLia.connection.clientserver;
using global::TalreLia.dialogs;
using global::TalreLia.drivengame;
using global::TalreLia.game;
using global::TalreLia.pagesimpl;
using global::TalreLia.save;
using global::TalreLia.tools;
using global::TalreLia.uiutils;
using global::TalreLia.uiutils.spectate;
using global::TalreLia.utils;
using global::TalreLia.utils.bubble;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract partial class BoardPage : HandLettersPage, IGameStartDialogPage
{
    public Board Board { get; private set; } = new();
    public List<ClueType> RevealedClues { get; } = new();
    public VocLevel RoundVocLevel { get; set; } = VocLevel.ADULT;
    public bool IsListViewItemClickEnabled { get; set; } = true;
    public bool IsListViewRightItemClickEnabled { get; set; } = true;
    private bool IsSpectatingPlayers { get; set; } = true;
    protected BoardPage()
    {
        InitializeComponent();
    }


    private const string MALFORMED_WORD_TOAST_MESSAGE = "Le mot entré est malformé";
    public const bool SHOULD_SHOW_RIGHT_BUTTONS_BAR = true;

    public static void UpdateGridLayoutRounding(BoardGrid boardGrid)
    {
        // Any failure while reaching the native view is logged and swallowed, so a layout tweak
        // can never stop the board from being built.
        try
        {
#if WINDOWS
            // Before the handler is attached there is no native view yet, so the call does nothing
            // and has to be repeated once the grid is realized.
            if (boardGrid.Handler != null)
            {
                // The platform view is only a WinUI FrameworkElement on Windows; elsewhere the
                // cast yields null and nothing is changed.
                var grid = ((IElementHandler)boardGrid.Handler).PlatformView as Microsoft.UI.Xaml.FrameworkElement;
                if (grid != null)
                {
                    // Layout rounding is turned off when the increased tile spacing option is on,
                    // so the fractional gaps between tiles are kept rather than snapped to whole
                    // pixels.
                    grid.UseLayoutRounding = !IsOptionEnabled(OptionsMenuItem.INCREASE_TILES_SPACE);
                }
            }
#endif
        }
        catch (Exception ex)
        {
            Logger.Log("UpdateGridLayoutRounding error: " + ex);
        }
    }
    protected void InitBoardGrid()
    {
        UpdateGridLayoutRounding(BoardLettersGrid);
    }

    public TrainingManager TrainingManager { get; private set; }
    private CancellationTokenSource TimeBetweenRoundsCancellationTokenSource { get; set; }
    private int BetweenRoundsTimerDurationMs { get; set; }
    /// <summary>
    /// The between-rounds timer counts as running from the moment a token source is set until it is
    /// cancelled; a null source means no timer was ever started.
    /// </summary>
    protected bool IsBetweenRoundsTimerRunning => TimeBetweenRoundsCancellationTokenSource != null && !TimeBetweenRoundsCancellationTokenSource.IsCancellationRequested;
    protected long RoundStartTimeMs { get; set; } = 0;
    /// <summary>
    /// Together with the round start time, used to shift the round's timing by the length of a
    /// pause.
    /// </summary>
    protected long RoundStartPauseTimeMs { get; set; } = 0;
    /// <summary>
    /// A word can be typed while a round runs, and in duplicate tournament mode also during the
    /// pause between two rounds.
    /// </summary>
    public bool CanManuallyAddWord => TrainingManager.IsRoundRunning || (IsDuplicateTournamentMode && TrainingManager.IsBetweenTwoRounds);
    /// <summary>
    /// Only a tournament session that is both online and synchronized counts; a local tournament or
    /// an unsynchronized online one does not.
    /// </summary>
    protected static bool IsSynchronizedOnlineGame => IsTournamentSession && (TournamentDataHandler.IsOnlineGame && TournamentDataHandler.IsSynchronizedGame);
    /// <summary>
    /// Skipping a round is refused only in a synchronized online tournament, where all players must
    /// move through rounds together; every other session allows it.
    /// </summary>
    protected bool IsDuplicateModeRoundSkipAuthorized
    {
        get
        {
            if (!IsTournamentSession)
                return true;
            if (!TournamentDataHandler.IsOnlineGame)
                return true;
            if (!TournamentDataHandler.IsSynchronizedGame)
                return true;
            return false;
        }
    }
    protected string BaseWordToCheck
    {
        get
        {
            // There is no word to check outside a running round, or when the round has no current
            // word yet; callers must handle null.
            if (!TrainingManager.IsRoundRunning || TrainingManager.CurrentWord == null)
                return null;
            return TrainingManager.CurrentWord.Word;
        }
    }

    private List<Pair<MoreMenuItem, string>> MoreMenuItems { get; set; }
    private List<SettingsMenuItem> SettingsMenuItems { get; set; }
    private List<OptionsMenuItem> OptionsMenuItems { get; set; }
    protected virtual bool ShouldSetMaxScoreMenuViewVisible => !IsInOnlineMode;
    protected static bool ShouldSetGameInfoMenuViewVisible => PlatformTool.IsMobile;
    private bool IsMoreMenuDisplayed => MoreMenuOverallGrid.IsVisible;
    private bool IsSettingsMenuDisplayed => SettingsMenuOverallGrid.IsVisible;
    private bool IsOptionsMenuDisplayed => OptionsMenuOverallGrid.IsVisible;
    protected virtual string MenuScoreExplanation => "Le score maximum est le score total le plus haut qu'il est possible de faire, si l'on trouve tous les meilleurs mots à chaque coup.";
    protected bool ShouldAddMenuDivider => true;
    protected bool ShouldAddMenuSettings => true;

    public bool IsGameInPause { get; private set; } = false;
    public static Thickness HandControlButtonsMargin => 3;
    public HandLetters BaseHandLetters { get; set; }
    public virtual int UserScore { get; protected set; } = 0;
    public virtual bool CanOptimizeFirstRoundPlaces => false;
    protected int ReplayRoundNumber { get; set; } = 0;
    /// <summary>
    /// Replay round numbers start at 1; 0 means the page is not in replay.
    /// </summary>
    public bool IsInReplay => ReplayRoundNumber > 0;

    public void SetSelectLetters(bool selectLetters)
    {
        PreferencesHelper.StoreBooleanInPrefs(STORE_SELECTED_LETTERS_AT_EACH_ROUND, selectLetters);
    }

    /// <summary>
    /// Every stored setting below follows the same three-way rule: tournament settings win, then
    /// the online server's settings, and only a solo offline game reads the locally cached value.
    /// </summary>
    public static int StoredPulledLettersNumber
    {
        get
        {
            // Solo offline reads the cached value, which is static here, so it is shared by every
            // board page instance.
            if (!IsTournamentSession)
            {
                if (!IsInOnlineMode)
                    return StoredPulledLettersNumberPerf;
                else
                    return Client.GameSettings.PulledLettersNumber;
            }
            else
            {
                // In a tournament the value comes from the current game of the tournament, so it
                // can change from one game to the next.
                return TournamentDataHandler.CurrentGameSettings.PulledLettersNumber;
            }
        }
    }
    public int StoredMaxPlayedLettersNumber
    {
        get
        {
            if (!IsTournamentSession)
            {
                if (!IsInOnlineMode)
                    return StoredMaxPlayedLettersNumberPerf;
                else
                    return Client.GameSettings.MaxPlayedLettersNumber;
            }
            else
            {
                return TournamentDataHandler.CurrentGameSettings.MaxPlayedLettersNumber;
            }
        }
    }
    private ScrabbleBonusValues StoredScrabbleBonusDictionary
    {
        get
        {
            if (!IsTournamentSession)
            {
                if (!IsInOnlineMode)
                    return StoredScrabbleBonusDictionaryPerf;
                else
                    return Client.GameSettings.ScrabbleBonusValues;
            }
            else
            {
                return TournamentDataHandler.CurrentGameSettings.ScrabbleBonusValues;
            }
        }
    }
    /// <summary>
    /// Only the solo offline case reads preferences directly on each access; online and tournament
    /// games take the flag from the session.
    /// </summary>
    public bool StoredIsJokerGame
    {
        get
        {
            if (!IsTournamentSession)
            {
                if (!IsInOnlineMode)
                    return PreferencesHelper.GetBooleanFromPrefs(IsJokerGameKey, false);
                else
                    return Client.IsJokerGame;
            }
            else
            {
                return TournamentDataHandler.CurrentGameIsJoker;
            }
        }
    }
    /// <summary>
    /// A new settings object is built on every access from the session-dependent values, so it
    /// reflects the current session at the time of the call.
    /// </summary>
    public GameSettings StoredGameSettings => new(StoredPulledLettersNumber, StoredMaxPlayedLettersNumber, StoredScrabbleBonusDictionary);
    public abstract LettersPullMode LettersPullMode { get; }
    protected abstract string TrainingModeIdentifierLogEvent { get; }
    public abstract void UpdateScoreBarVisibility(bool isVisible);

    /// <summary>
    /// A custom game defaults to 9 pulled letters when nothing has been stored yet.
    /// </summary>
    private int StoredCustomGamePulledLettersNumber
    {
        get
        {
            return PreferencesHelper.GetIntFromPrefs(CustomGamePulledLettersNumberKey,
                9);
        }
    }

    /// <summary>
    /// A custom game defaults to 7 played letters when nothing has been stored yet.
    /// </summary>
    private int StoredCustomGameMaxPlayedLettersNumber
    {
        get
        {
            return PreferencesHelper.GetIntFromPrefs(CustomGameMaxPlayedLettersNumberKey,
                7);
        }
    }

    private ScrabbleBonusValues StoredCustomGameScrabbleBonusDictionary
    {
        get
        {
            // The bonus values are kept as text and parsed back on each read; with no stored value
            // the default all-bonus text is used.
            string stringValue = PreferencesHelper.GetStringFromPrefs(CustomGameScrabbleBonusValuesKey, ScrabbleBonusValues.DefaultAllBonusTextValue);

            return ScrabbleBonusValues.Parse(stringValue);
        }
    }

    public GameSettings StoredCustomGameSettings => new(StoredCustomGamePulledLettersNumber, StoredCustomGameMaxPlayedLettersNumber, StoredCustomGameScrabbleBonusDictionary);
    protected abstract string PulledLettersNumberKey { get; }
    protected abstract string MaxPlayedLettersNumberKey { get; }
    protected abstract string ScrabbleBonusValuesKey { get; }
    protected abstract string IsJokerGameKey { get; }
    protected abstract string CustomGamePulledLettersNumberKey { get; }
    protected abstract string CustomGameMaxPlayedLettersNumberKey { get; }
    protected abstract string CustomGameScrabbleBonusValuesKey { get; }
    /// <summary>
    /// Writes the three custom game values under their own keys so they never overwrite the normal
    /// game settings.
    /// </summary>
    public void StoreCustomGameSettingsInPrefs(GameSettings customGameSettings)
    {
        PreferencesHelper.StoreIntInPrefs(CustomGamePulledLettersNumberKey,
            customGameSettings.PulledLettersNumber);
        PreferencesHelper.StoreIntInPrefs(CustomGameMaxPlayedLettersNumberKey,
            customGameSettings.MaxPlayedLettersNumber);
        // The bonus values are stored through ToString, which has to stay readable by
        // ScrabbleBonusValues.Parse used when they are read back.
        PreferencesHelper.StoreStringInPrefs(CustomGameScrabbleBonusValuesKey,
            customGameSettings.ScrabbleBonusValues.ToString());
    }

    public abstract TimeSettings StoredTimeSettings { get; }

    protected bool StoredIsChronoEnabled
    {
        get
        {
            if (!IsTournamentSession)
            {
                if (!IsInOnlineMode)
                    return StoredIsChronoEnabledPerf;
                else
                    return Client.BaseTimeSettings.IsChronoEnabled;
            }
            else
            {
                return TournamentDataHandler.CurrentDuplicateTimeSettings.IsChronoEnabled;
            }
        }
    }
    protected abstract string IsChronoEnabledKey { get; }
    protected abstract string CustomTimeSettingsIsChronoEnabledKey { get; }
    protected abstract string CustomTimeSettingsTimeKey { get; }
    public abstract TimeSettings StoredCustomTimeSettings { get; }

    public virtual void StoreCustomTimeSettingsInPrefs(TimeSettings customTimeSettings)
    {
        PreferencesHelper.StoreIntInPrefs(CustomTimeSettingsTimeKey,
            customTimeSettings.Time);
        PreferencesHelper.StoreBooleanInPrefs(CustomTimeSettingsIsChronoEnabledKey,
            customTimeSettings.IsChronoEnabled);
    }

    protected abstract string AlarmTimeKey { get; }
    protected abstract string IsFirstAlarmEnabledKey { get; }
    protected abstract string IsSecondAlarmEnabledKey { get; }
    protected abstract int StoredAlarmTime { get; }
    protected abstract bool StoredIsFirstAlarmEnabled { get; }
    protected abstract bool StoredIsSecondAlarmEnabled { get; }
    protected int StoredAlarmTimePerf { get; set; }
    protected abstract string CustomAlarmTimeKey { get; }
    protected abstract string CustomIsFirstAlarmEnabledKey { get; }
    protected abstract string CustomIsSecondAlarmEnabledKey { get; }
    protected abstract int StoredCustomAlarmTime { get; }
    protected abstract bool StoredCustomIsFirstAlarmEnabled { get; }
    protected abstract bool StoredCustomIsSecondAlarmEnabled { get; }

    /// <summary>
    /// The first alarm time is also copied to the cached field so it takes effect right away
    /// without reading preferences again.
    /// </summary>
    public void StoreChronoOptionsInPrefs(ChronoOptions chronoOptions)
    {
        PreferencesHelper.StoreIntInPrefs(AlarmTimeKey, chronoOptions.FirstAlarmTime);
        PreferencesHelper.StoreBooleanInPrefs(IsFirstAlarmEnabledKey, chronoOptions.IsFirstAlarmEnabled);
        PreferencesHelper.StoreBooleanInPrefs(IsSecondAlarmEnabledKey, chronoOptions.IsSecondAlarmEnabled);
        StoredAlarmTimePerf = chronoOptions.FirstAlarmTime;
    }
    public ChronoOptions StoredCustomChronoOptions => new(StoredCustomAlarmTime, StoredCustomIsFirstAlarmEnabled, StoredCustomIsSecondAlarmEnabled);
    public void StoreCustomChronoOptionsInPrefs(ChronoOptions customChronoOptions)
    {
        PreferencesHelper.StoreIntInPrefs(CustomAlarmTimeKey,
            customChronoOptions.FirstAlarmTime);
        PreferencesHelper.StoreBooleanInPrefs(CustomIsFirstAlarmEnabledKey,
            customChronoOptions.IsFirstAlarmEnabled);
        PreferencesHelper.StoreBooleanInPrefs(CustomIsSecondAlarmEnabledKey,
            customChronoOptions.IsSecondAlarmEnabled);
    }

    protected const string STORE_SELECTED_LETTERS_AT_EACH_ROUND = "select_letters_at_each_round_key";
    private const string TIME_BETWEEN_ROUNDS_DURATION = "duplicate_tournament_mode_time_between_rounds_key";
    /// <summary>
    /// The pause between rounds defaults to 30 and is shared by all board pages, since the key and
    /// property are static.
    /// </summary>
    public static int StoredTimeBetweenRounds
    {
        get { return PreferencesHelper.GetIntFromPrefs(TIME_BETWEEN_ROUNDS_DURATION, 30); }
        set { PreferencesHelper.StoreIntInPrefs(TIME_BETWEEN_ROUNDS_DURATION, value); }
    }

    private static int StoredPulledLettersNumberPerf { get; set; }
    private int StoredMaxPlayedLettersNumberPerf { get; set; }
    private ScrabbleBonusValues StoredScrabbleBonusDictionaryPerf { get; set; }
    private int StoredOdsNumPerf { get; set; }
    protected bool StoredIsChronoEnabledPerf { get; set; }

    /// <summary>
    /// Checks whether the last move in the board history ends the game; with no history the move is
    /// null and only the board and hand decide.
    /// </summary>
    private bool IsLastMoveEndingGame
    {
        get
        {
	        NewWord lastMove = Board.LastHistoryMove?.MoveResult?.CurrentMove;
			return IsEndOfGame(Board, BaseHandLetters, LettersPullMode, lastMove, StoredIsJokerGame);
        }
    }

    protected abstract IBoard GetImpl { get; }

    public abstract IBaseMovesHistory StoredMovesHistory { get; }
    public virtual NewWord TopWord => null;
    protected bool ShouldShowRightHideListButton => TrainingPage.GetControlButtonsLayoutValues().HideListButtonToTheRight;
    protected virtual bool IsAlphabeticallySortingEnabled => false;
    public override bool IsSomeMenuDisplayed => IsMoreMenuDisplayed || IsSettingsMenuDisplayed || IsOptionsMenuDisplayed;
    public bool IsSimplifiedEntryEnabled => IsOptionEnabled(OptionsMenuItem.SIMPLIFIED_ENTRY);
    public bool IsRightClickForVerticalWordEnabled => IsOptionEnabled(OptionsMenuItem.RIGHT_CLICK_FOR_VERTICAL_ENTRY);
    /// <summary>
    /// The right icon on a word is hidden only for a desktop tournament session that is not in
    /// replay.
    /// </summary>
    public virtual bool ShouldShowWordRightIconInList => !IsTournamentSession || PlatformTool.IsMobile || IsInReplay;
    /// <summary>
    /// A new game can be started only outside tournaments and only by subscribed players.
    /// </summary>
    protected virtual bool CanRequestStartNewGame => !IsTournamentSession && !SecurityTool.IsUnsubscribedPlayer;
    /// <summary>
    /// The order matters: an unsubscribed player always gets the next game image, before the
    /// session type is even looked at.
    /// </summary>
    protected static string GetGameEndedFindButtonImage
    {
        get
        {
            if (SecurityTool.IsUnsubscribedPlayer)
                return "play_next_game_button_background";
            if (!IsTournamentSession)
            {
                if (!IsInOnlineMode)
                    return "restart_game_button_background";
                else
                    return "play_next_game_button_background";
            }
            else
            {
                return GetTournamentGameEndedButtonImage;
            }
        }
    }
    /// <summary>
    /// Before the last tournament game, or in any online tournament, the button leads on to the
    /// next game; only a finished local tournament offers quitting.
    /// </summary>
    private static string GetTournamentGameEndedButtonImage
    {
        get
        {
            if (!TournamentDataHandler.ReachedLastGame)
                return "play_next_game_button_background";

            if (TournamentDataHandler.IsOnlineGame)
                return "play_next_game_button_background";
            else
                return "quit_topping_replay_button_background";
        }
    }
    public static bool ShouldDisplayAlphanumeric => IsOptionEnabled(OptionsMenuItem.DISPLAY_ALPHANUMERIC);
    /// <summary>
    /// Leaving is blocked only during a running local tournament game; test devices, finished
    /// games, non-tournament sessions and online tournaments may always quit.
    /// </summary>
    protected virtual bool CanQuitGame
    {
        get
        {
            if (TestTool.IsTestDevice())
                return true;
            if (TrainingManager.IsGameEnded)
                return true;
            if (!IsTournamentSession)
                return true;
            if (TournamentDataHandler.IsOnlineGame)
                return true;
            return false;
        }
    }
    private IRightPanelResizeView RightPanelResizeView { get; set; }

    /// <summary>
    /// The dictionary number follows the same tournament, online, offline order as the other stored
    /// settings.
    /// </summary>
    public int StoredOdsNum
    {
        get
        {
            if (!IsTournamentSession)
            {
                if (!IsInOnlineMode)
                    return StoredOdsNumPerf;
                else
                    return Client.OdsNum;
            }
            else
            {
                return TournamentDataHandler.CurrentOdsNum;
            }
        }
    }

    public VocLevel StoredVocLevel
    {
        get
        {
            if (!IsTournamentSession)
            {
                if (!IsInOnlineMode)
                    return (VocLevel)PreferencesHelper.GetIntFromPrefs(VocLevelKey, 3);
                else
                    return Client.VocLevel;
            }
            else
            {
                return TournamentDataHandler.CurrentVocLevel;
            }
        }
    }

    public ChronoOptions StoredChronoOptions => new(StoredAlarmTime, StoredIsFirstAlarmEnabled, StoredIsSecondAlarmEnabled);
    protected abstract int MinDisplayedWordsNumber { get; }
    protected abstract string OdsNumKey { get; }
    protected abstract string VocLevelKey { get; }
    protected abstract PreciseTrainingMode PreciseTrainingMode { get; }
    private static bool ShouldDisplayRightAndBottomAlphanum => PlatformTool.IsDesktop;

    /// <summary>
    /// Whether the game has ended depends on the pull mode, the letters still available to pull,
    /// the hand, the last word played and whether jokers are in play.
    /// </summary>
    public static bool IsEndOfGame(Board board, HandLetters handLetters, LettersPullMode lettersPullMode, NewWord word, bool isJokerGame)
    {
        return LettersHelper.IsTheEndOfGame(lettersPullMode, GetStillLettersPullRoundEnded(board, handLetters), handLetters, word, isJokerGame);
    }

    protected abstract string StoreGameFileModeText { get; }
    protected abstract string ScoreDetailsTextFile { get; }
    protected abstract string NotificationSubtitle { get; }

    protected abstract bool IsWordsListExpandedOrVisible { get; }
    protected abstract BaseDialog CreateRoadMapDialogInstance(string playerId);
    protected abstract BaseDialog CreateGameStartDialog(DrivenGame drivenGame);
    protected abstract View HandleRoomMasterButtonsLayout();
    protected abstract string GameStartDialogId { get; }
    protected abstract void TryLoadInProgressOnlineModeGame();
    protected abstract void ShowOnlineModeStartDialog();
    protected abstract bool IsScoreConsequentEnough();
    protected abstract string GameEndedLabelText { get; }
    protected abstract double ReliquateLabelFontSize { get; }
    protected abstract Grid CreateAboveOrBelowHandLayout(GridButton handReliquateLayout);
    protected abstract View CreateOverallHandReliquateLayout(BoxView topSeparator, Grid aboveOrBelowHandLayout, GridButton handReliquateLayout);
    protected abstract LineBreakMode ReliquateLineBreakMode { get; }
    protected abstract void InitOverallHandLayoutPosition();
    public abstract void UpdateOverallHandLayoutPosition(bool lettersAboveBoard);
    protected abstract void ItemChangedSearchingWord(bool fromUser = false);
    public abstract int GetTimeSecondsFromStoredTimeSettings();
    protected abstract string GetReplayTirageToCheck();
    public abstract void ClickOnRestartGameButton();
    protected abstract UserWordsListSource CreateUserWordsListAdapter(SolutionsList wordsList, bool hasTemporaryUserWord);
    protected abstract string GetSearchingForWordValidateButtonImage();
    protected abstract void ShowShortcutsDialog();
    protected abstract bool CanLeaveGame { get; }
    protected abstract bool CanExportGameToPdf { get; }
    protected abstract bool ShowReliquateMenuItem { get; }
    protected abstract bool ShowRoadmapMenuItem { get; }
    protected abstract void HandleRightButtonsBar(double width, int buttonMargin);
    protected abstract bool ShouldShowValidateWordButton { get; }
    protected abstract void ClickOnHideShowListButton();
    protected abstract void OnItemClickNotSearchingWord(int itemClickedIndex);
    protected abstract void ExecuteSaveGameTask(ISet<WhatToStoreFlag> whatToStore, bool executeSynchronously, int userWordIndex, bool isRoundEnd);
    public abstract void ClickOnGameEndedLabel();
    protected abstract bool CanDisplayHandLettersTopControlButtons { get; }
    public abstract void RemoveStoredGame();
    protected abstract double GameEndedLabelFontSizeScale { get; }
    protected abstract void FillHand(HandLetters userSelectedHandLetters = null, Action endAction = null, bool quietly = false, bool isRoundInProgress = false);
    protected abstract void UpdateHideListButtonState();
    protected abstract void BeginGame();
    protected abstract bool StartUserPlayStart();
    protected abstract int GetTopLayoutNegativeValue { get; }
    protected abstract int GetTopLayoutRoundNumValue { get; }
    protected abstract int GetTopLayoutCumulValue { get; }
    public abstract long ComputeEndRoundTimeMs { get; }
    protected abstract long ComputeRoundStartTimeMs(int fromTimeMs);
    protected abstract void UpdateReplayLayout();
    protected abstract int RoundsNumber { get; }
    protected abstract void UpdateReplayButtons(bool forceHide = false);
    protected abstract string DisplayableReliquate { get; }
    protected abstract void GoToReplayRoundNumber(bool goToNextRound, bool updateChosenWord, bool updateUi, bool isLeavingReplay);
    protected abstract void TryToExportGameToPdf();
    protected abstract void EnableMainActionButton(bool enable);
    protected abstract TrainingMode CurrentTrainingMode { get; }
    protected abstract IBaseSpecHistoryLayout CreateSpecHistoryLayout(bool noRoundPlayed = false);
    protected abstract IBaseSpecPlayerLayout CreateSpecPlayerLayout(OnlinePlayer player);
    protected abstract bool ShouldOptimizeFirstRoundScore { get; }
    protected abstract bool LoadingInProgressGame { get; }
    protected abstract IEnumerable<string> GetOnlineModeScoresSortedPlayingPlayers { get; }
    protected abstract string OnlineModeScoresLayoutTitle { get; }

    protected abstract void UpdateScoresLayoutCountdownLabel(string playerId);
    protected abstract bool ShouldDisplayScoresLayoutCountdown(string playerId);
    protected abstract string GetScoresLayoutCountdownValueToDisplay(string? playerId);
    protected abstract Color GetScoresLayoutCountdownColor(string? playerId);

    protected abstract string GetBubbleExplanationKey { get; }

    protected abstract void TryShowFirstBubble(bool forceDisplay = false);
    protected abstract BubbleType CurrentBubbleType { get; }

    protected abstract Grid MainLeftLayout { get; }

    protected abstract Grid BoardLayoutContainer { get; }
    protected abstract StackLayout BoardLayout { get; }
    protected abstract Grid BoardContainerGrid { get; }
    protected abstract BoxView BoardRightSeparatorView { get; }
    protected abstract BoxView BoardTopSeparatorView { get; }
    protected abstract BoxView ControlsTopSeparatorView { get; }
    protected abstract Grid RightButtonsLayout { get; }

    protected abstract CustomImageGridButton ChatButton { get; }
    protected abstract CustomImageGridButton MainButton { get; }
    protected abstract CustomImageGridButton CheckWordOrOptionsButton { get; }
    protected abstract CustomImageGridButton MoreButton { get; }
    protected abstract CustomImageGridButton HideWordsListLeftButton { get; }
    protected abstract CustomImageGridButton HideWordsListRightButton { get; }

    protected abstract Grid UserScoreViewLayout { get; }
    protected abstract CustomSpannableLabel UserScoreTextView { get; }

    protected abstract BestWordsListView BestWordsListView { get; }

    protected abstract Grid ControlsLayout { get; }
    protected abstract CustomImageGridButton SortLettersButton { get; }
    protected abstract CustomImageGridButton ShuffleLettersButton { get; }
    protected abstract CustomImageGridButton TakeBackLastLetterButton { get; }
    public abstract BoardLettersGrid BoardLettersGrid { get; }

    protected abstract Grid MoreMenuOverallGrid { get; }
    protected abstract Grid MoreMenuGrid { get; }
    protected abstract Grid SettingsMenuOverallGrid { get; }
    protected abstract Grid SettingsMenuGrid { get; }
    protected abstract Grid OptionsMenuOverallGrid { get; }
    protected abstract Grid OptionsMenuGrid { get; }
    protected abstract CustomImageGridButton ReplayLeftButton { get; }

    protected abstract CustomStackLayout BoardColumnsNumbersTopLayout { get; }
    protected abstract CustomStackLayout BoardColumnsNumbersBottomLayout { get; }
    protected abstract CustomStackLayout BoardRowsNumbersLeftLayout { get; }
    protected abstract CustomStackLayout BoardRowsNumbersRightLayout { get; }
    
    protected abstract Label NotInvasiveToastLabel { get; }
    protected abstract Grid NotInvasiveToastContainer { get; }
    protected abstract Grid ScoreTimeLayout { get; }

    protected abstract CustomStackLayout SpecLayout { get; }
    protected abstract CustomStackLayout SpecSwitchButtons { get; }
    protected abstract CustomStackLayout SpecPlayersLayout { get; }
    protected abstract CustomStackLayout SpecHistoryLayout { get; }
    protected abstract SimpleGridButton SpecPlayersSwitchButton { get; }
    protected abstract SimpleGridButton SpecHistorySwitchButton { get; }
    protected abstract CustomStackLayout OnlineModeLayout { get; }
    protected abstract Label LatencyLabel { get; }

    protected abstract CustomStackLayout OnlineModeScoresLayout { get; }
    public abstract Thickness TchatLayoutMargin { get; }
    public abstract string SoundAlertsMenuItemDescription { get; }
}
