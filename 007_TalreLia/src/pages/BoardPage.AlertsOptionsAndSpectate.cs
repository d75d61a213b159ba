/*
 * Drives the board page's end-of-round alerts, its option cache, menu back-navigation, replay
 * exit, quit prompts, the desktop right-panel resize, the online game-start countdown and the
 * spectate panels. Alerts are gated by options that IsOptionEnabled reads lazily from preferences
 * into a static dictionary, which StoreOption keeps in step with what it writes. The online
 * countdown stores an absolute start time plus a cancellation token, then re-polls itself on the
 * UI thread every 20 ms until it reaches zero and calls StartOnlineGame. Spectate player and
 * history layouts are kept in dictionaries keyed by player id or round number, created once and
 * then updated in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TalreLia.battle;
using TalreLia.board;
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.drivengame;
using TalreLia.Code.uiutils;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using TalreLia.utils.bubble;
using TalreLia.uiutils;
using TalreLia.uiutils.spectate;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using SkiaSharp;
using Grid = Microsoft.Maui.Controls.Grid;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace TalreLia.pages;

public abstract partial class BoardPage : HandLettersPage, IGameStartDialogPage
{
    protected virtual Color GetTimerViewTextColor(long timeMs)
    {
        // The timer text turns to the end-time colour once remaining time drops below the same
        // threshold that triggers HandleTimeEndAlerts.
        return timeMs < GetAlertTimeMsFromEnd ? TalreLia.utils.Colors.endTimeTimerTextColor : TalreLia.utils.Colors.defaultTimerTextColor;
    }

    protected virtual void HandleTimeEndAlerts(long displayedTimeDiffMs)
    {
        // AlertPlayed latches the bell and vibration to at most once per round, until
        // ResetAlertsAtRoundStart clears it; vibration is still attempted when the bell is not
        // allowed.
        if (displayedTimeDiffMs < GetAlertTimeMsFromEnd && !AlertPlayed)
        {
            PlayNotMuchTimeLeftAlert();
            Vibrate();
            AlertPlayed = true;
        }
    }

    protected virtual void PlayNotMuchTimeLeftAlert()
    {
        if (CanPlayBell)
        {
            BellPlayer.Play();
        }
    }

    /// <summary>
    /// IsAlertSoundEnabled already folds in the sound option and the duplicate-tournament
    /// restriction; the stored first-alarm flag adds the per-alarm switch.
    /// </summary>
    protected virtual bool CanPlayBell => IsAlertSoundEnabled && StoredIsFirstAlarmEnabled;

    /// <summary>
    /// Static, so it is shared by all page instances; it is only set in InitAudioPlayers, which
    /// must have run before any alert plays.
    /// </summary>
    private static CustomAudioPlayer BellPlayer { get; set; }

    protected void PlayEndTimeAlert()
    {
        // The second alarm needs the sound option, the stored second-alarm flag and no duplicate
        // tournament mode.
        if (IsAlertSoundEnabled && StoredIsSecondAlarmEnabled && !IsDuplicateTournamentMode)
        {
            EndTimeAlertPlayer.Play();
        }
    }

    private void Vibrate()
    {
        if (IsAlertVibrateEnabled)
        {
            PlatformDependant.MakeVibrate();
        }
    }

    /// <summary>
    /// With a round time of 120 and an alarm time of 90: (120 - 90 + 1) * 1000 = 31000, so the
    /// first alert fires once the displayed time is below 31 s.
    /// </summary>
    protected virtual int GetAlertTimeMsFromEnd => (StoredTimeSettings.Time - StoredAlarmTime + 1) * 1000;

    /// <summary>
    /// Same gap without the extra second: 120 - 90 = 30; a zero or negative alarm time yields 0.
    /// </summary>
    protected int GetTtsAlertTimeFromEnd => StoredAlarmTime <= 0 ? 0 : StoredTimeSettings.Time - StoredAlarmTime;

    private bool AlertPlayed { get; set; }

    protected virtual void ResetAlertsAtRoundStart()
    {
        AlertPlayed = false;
    }

    protected ReliquateDialog CurrentReliquateDialog
        => DisplayedDialogs.Select(d => d as ReliquateDialog).FirstOrDefault(d => d != null);

    protected void UpdateButtonsState()
    {
        UpdateMenuButtonState();
        UpdateCheckWordButtonState();
        UpdateValidateButtonState();
    }

    private void UpdateCheckWordButtonState()
    {
        // Always enabled here; this method never disables the button.
        CheckWordOrOptionsButton.IsButtonEnabled = true;
    }

    private void UpdateMenuButtonState()
    {
        MoreButton.IsButtonEnabled = true;
    }

    protected virtual void StopUserPlay()
    {
        // Score, controls and timer are cleared before the word is handled, so
        // HandleRoundEndUserWord sees a stopped round.
        WordScoreTopView.EraseScore();
        SetHandLettersControlButtonsVisible(false);
        StopTimer();
        var userWord = TrainingManager.CurrentWord;
        // Overrides are called with a null word when the player is only dropping letters.
        if (userWord != null || TrainingManager.IsDroppingLetters)
        {
            HandleRoundEndUserWord(userWord);
        }

        TryDismissBubble();
        StopUserPlayEnd();
        // Done last so the per-round vocabulary level is restored after all end-of-round handling.
        ResetRoundVocLevel();
    }

    public void ResetRoundVocLevel()
    {
        // Copies the stored preference back over any level changed during the round.
        RoundVocLevel = StoredVocLevel;
    }

    protected virtual void HandleRoundEndUserWord(NewWord userWord)
    {
    }

    public bool IsFirstRound => Board.FirstRound;

    /// <summary>
    /// Called after HandleRoundEndUserWord() when a round has ended (user has clicked "new word")
    /// </summary>
    protected virtual void StopUserPlayEnd()
    {
    }

    protected virtual void SetHandLettersControlButtonsVisible(bool setVisible)
    {
        HandLettersControlButtons.IsVisible = setVisible;
        // Hiding or showing the control buttons changes available width, so the replay layout is
        // recomputed right after.
        UpdateControlButtonsWidth();
    }

    protected virtual void UpdateControlButtonsWidth()
    {
        UpdateReplayLayout();
    }

    private static CustomAudioPlayer EndTimeAlertPlayer { get; set; }

    protected int EndTimeAlertsPlayedNumber { get; set; }

    private bool IsAlertSoundEnabled => IsOptionEnabled(OptionsMenuItem.ENABLE_ALERTS_SOUND) && CouldPlayAlerts;

    private bool IsAlertVibrateEnabled => IsOptionEnabled(OptionsMenuItem.ENABLE_ALERTS_VIBRATION) && CouldPlayVibrationAlert;

    protected override void InitAudioPlayers()
    {
        base.InitAudioPlayers();
        BellPlayer = CustomAudioPlayer.Create("bell.mp3");
        EndTimeAlertPlayer = CustomAudioPlayer.Create("end_time_alert.mp3");
    }

    protected void TryQuitReplay()
    {
        BaseAskDialog d = SimpleAskDialog.NewInstance(this, "Voulez-vous vraiment sortir du mode Replay ?", "ask_leave_replay_mode_dialog");
        d.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", null);
        // Only the positive button leaves replay, and it jumps to the last round; the negative
        // button does nothing beyond closing.
        d.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Sortir du Replay", () => QuitReplay(true));
        ShowDialog(d);
    }

    /// <summary>
    /// Leaves the replay for the game as it stands now.
    /// </summary>
    public virtual void QuitReplay()
    {
        QuitReplay(true);
    }

    protected virtual void QuitReplay(bool goToLastRound)
    {
        if (goToLastRound)
        {
            // Steps forward from the replayed round to the last one, e.g. 10 rounds while
            // replaying round 4 gives 6 steps; board and hand are redrawn once afterwards.
            TryGoToLastReplayRound(RoundsNumber - ReplayRoundNumber);
            UpdateBoardUi();
            UpdateHandUi();
        }
        // ReplayRoundNumber is set to 0 whether or not the jump to the last round was done.
        ReplayRoundNumber = 0;
        BestWordsListView.IsVisible = true;
        UpdateQuitReplayUi();
    }

    protected virtual void TryGoToLastReplayRound(int iterationsNumber)
    {
        // A zero or negative count makes no call; only the first step gets true as its second
        // argument.
        for (int i = 0; i < iterationsNumber; i++)
        {
            GoToReplayRoundNumber(true, i == 0, false, true);
        }
    }

    protected virtual void UpdateQuitReplayUi()
    {
        UpdateMoreMenuItemsLayout();
        UpdateAboveHandReliquate();
        UpdateEndGameUi();
        UpdateHideListButtonState();
        if (IsInOnlineMode)
        {
            UpdateSpectateLayoutVisibility();
        }
    }

    protected static bool IsReplayWordsListVisible
    {
        // Persisted in preferences, defaulting to visible when never stored.
        get => PreferencesHelper.GetBooleanFromPrefs("is_topping_replay_words_list_visible", true);
        set => PreferencesHelper.StoreBooleanInPrefs("is_topping_replay_words_list_visible", value);
    }

    protected virtual void UpdateEndGameUi()
    {
        SetGameEndedTextViewVisible(true);
        TimerView.IsVisible = false;
        UpdateReplayButtons(false);
        UpdateValidateButtonState();
        // The replay bubble is deferred by 1000 ms on the UI thread rather than shown at once.
        DelayTool.DelayUiThreadAction(1000, () => TryDisplayReplayBubble(false));
        if (IsTournamentSession || IsInOnlineMode)
        {
            UpdateCheckWordButtonImage();
            if (IsInOnlineMode)
            {
                UpdateSpectateLayoutVisibility(true);
            }
        }
    }

    protected void SetGameEndedTextViewVisible(bool visible)
    {
        GameEndedLabelContainer.IsVisible = visible;
    }

    public static double HandLettersIncreasedScale => 1.2;

    public static double HandLettersBaseScale => 1;

    public virtual void UpdateAboveHandReliquate()
    {
        HandReliquateLabel.Text = DisplayableReliquate;
    }

    public virtual List<char> GetStillLetters()
    {
        // Spectators and players waiting for a new game do not own the current hand, so a fresh
        // HandLetters sized from PulledLettersNumber is used instead of BaseHandLetters.
        var isInCurrentPlayerState = !IsInOnlineMode || !Client.IsSpectatingOrWaitingForNewGame;
        // A running round or the pause between rounds uses the special pull computation; any other
        // state uses the round-ended computation.
        if (TrainingManager.IsRoundRunning || TrainingManager.IsBetweenTwoRounds)
        {
            return BaseLettersPull.GetLettersPullSpecial(Board, isInCurrentPlayerState ? BaseHandLetters : new HandLetters(StoredGameSettings.PulledLettersNumber));
        }
        return GetStillLettersPullRoundEnded(Board, isInCurrentPlayerState ? BaseHandLetters : new HandLetters(StoredGameSettings.PulledLettersNumber));
    }

    private void GoBackInMenu()
    {
        Action action = null;
        // Back navigation goes Settings to More and Options to Settings; from any other menu the
        // layout just closes.
        if (IsSettingsMenuDisplayed)
        {
            action = OpenMoreMenu;
        }
        else if (IsOptionsMenuDisplayed)
        {
            action = OpenSettingsMenu;
        }
        CloseMenuLayout(action);
    }

    /// <summary>
    /// action is always null except to go back to previous menu while browsing the menus.
    /// </summary>
    public override void CloseMenuLayout(Action dismissAction = null)
    {
        // All three menu grids are hidden first, so the dismiss action opens its menu on a clean
        // state.
        MoreMenuOverallGrid.IsVisible = false;
        SettingsMenuOverallGrid.IsVisible = false;
        OptionsMenuOverallGrid.IsVisible = false;
        // The background overlay is hidden only on a full close; when going back to a previous
        // menu it stays so the next menu opens over it.
        if(dismissAction == null)
        {
            SetMenuBackgroundOpacityViewVisible(false);
        }
        else
        {
            dismissAction();
        }
    }

    protected override void TryToQuit(bool forceCloseApp = false)
    {
        var sureToQuitMsg = GetSureToQuitGameMessage(forceCloseApp);
        // The confirmed action closes the whole app when forceCloseApp is set, otherwise only this
        // page.
        ShowSureToQuitDialog(sureToQuitMsg, () => { if (forceCloseApp) { CloseApp(); } else { ClosePage(); } });
        if (forceCloseApp)
        {
            // Brings the window forward so the confirmation dialog is visible when the app is
            // being closed.
            PlatformDependant.BringWindowToFront();
        }
    }

    /// <summary>
    /// Names the app when closing it, the room string online, or the game otherwise, then appends
    /// the situation-specific warning.
    /// </summary>
    protected virtual string GetSureToQuitGameMessage(bool forceCloseApp) => "Voulez-vous vraiment quitter " + (forceCloseApp ? "TalreLia": (IsInOnlineMode ? Connector.TheRoomString: "la partie")) + " ?" +
            GetTryToQuitMessageEnd();

    private string GetTryToQuitMessageEnd()
    {
        // Offline training games are saved on quit, and a running move is cancelled first.
        if (!IsTournamentSession && !IsInOnlineMode)
        {
            return "\n" + (TrainingManager.IsRoundRunning ? "Le coup en cours sera annulé et la partie sauvegardée." : "La partie sera sauvegardée.");
        }
        // A synchronized tournament game that has not ended cannot be resumed, so the player is
        // warned.
        if (IsTournamentSession && TournamentDataHandler.CurrentGameIsSynchronized && !TrainingManager.IsGameEnded)
        {
            return "\n//Attention, vous ne pourrez pas continuer cette partie synchronisée.";
        }
        return "";
    }

    protected override void DoBeforeFinish(bool closeApp = false)
    {
        base.DoBeforeFinish(closeApp);
        HighlightWordTopView.Reset();
        FlashTopView.Reset();
        if (IsInOnlineMode)
        {
            // Stops any pending start countdown before leaving the online room.
            StartBattleCancellationToken?.Cancel();
            Client.LeaveGameRoom();
        }
        // The synchronized start manager and both timers are stopped on every exit, online or not.
        SynchronizedGameStartManager.Stop();
        StopTimer();
        StopBetweenRoundsTimer();
    }

    /// <summary>
    /// Options that can be modified only in Settings Menu
    /// </summary>
    private static Dictionary<OptionsMenuItem, bool> EnabledOptions { get; set; } = new();

    public static bool IsOptionEnabled(OptionsMenuItem optionsMenuItem)
    {
        // Values are read from preferences once per option, using the option's default when
        // missing, then served from this static cache for all pages; writes must go through
        // StoreOption to be seen here.
        if (EnabledOptions.TryGetValue(optionsMenuItem, out var isEnabled))
        {
            return isEnabled;
        }
        isEnabled = PreferencesHelper.GetBooleanFromPrefs(OptionsMenuItemHelper.GetPreferencesKey(optionsMenuItem), OptionsMenuItemHelper.GetDefaultValue(optionsMenuItem));
        EnabledOptions.Add(optionsMenuItem, isEnabled);
        return isEnabled;
    }

    public static void EnableKeepScreenOn(bool enable)
    {
        PlatformDependant.EnableKeepScreenOn(enable);
    }

    public bool CanPullLetter(HandLetters newHand, char letter)
    {
        int nbOnBoard = Board.GetLettersNumberOnBoard(letter);
        int nbOnHand = newHand.GetNumberOf(letter);
        int nbInPool = BaseLettersPull.GetNumberOf(letter);
        // A letter can be pulled only while copies on the board plus in the new hand are fewer
        // than the pool's total, e.g. 3 E in the pool, 1 on the board and 1 in hand gives 2 < 3,
        // but 2 in hand gives 3 < 3, false.
        return nbOnBoard + nbOnHand < nbInPool;
    }

    public void UpdateDisplayAlphanumericUi(bool enable)
    {
        // The option is saved before relayout, since layout code reads it back through
        // IsOptionEnabled.
        StoreOption(OptionsMenuItem.DISPLAY_ALPHANUMERIC, enable);
        UpdateLayout();
        BoardLettersGrid.UpdateUi(false);
    }

    protected static void StoreOption(OptionsMenuItem optionsMenuItem, bool enable)
    {
        // Writes both preferences and the cache, so IsOptionEnabled returns the new value
        // immediately.
        PreferencesHelper.StoreBooleanInPrefs(OptionsMenuItemHelper.GetPreferencesKey(optionsMenuItem), enable);
        if (EnabledOptions.ContainsKey(optionsMenuItem))
        {
            EnabledOptions[optionsMenuItem] = enable;
        }
        else
        {
            EnabledOptions.Add(optionsMenuItem, enable);
        }
    }

    private void InitResizeRightPanelFeature()
    {
        // Desktop only; on other platforms RightPanelResizeView stays unset and the resize
        // overrides would fail their asserts.
        if (PlatformTool.IsDesktop)
        {
            RightPanelResizeView = new RightPanelResizeView();
            RightPanelResizeView.HorizontalOptions = LayoutOptions.FillAndExpand;
            RightPanelResizeView.VerticalOptions = LayoutOptions.FillAndExpand;
            // The overlay covers the main grid but stays input transparent, so it only draws the
            // grip and never takes pointer events.
            RightPanelResizeView.InputTransparent = true;
            MainGridLayout.Add(RightPanelResizeView);
            PlatformDependant.InitCursorStyleUpdate(BoardRightSeparatorView);
        }
    }

    public override void ResizeRightPanel(double xPosition)
    {
        // Only valid after InitResizeRightPanelFeature created the view on desktop.
        AssertTool.AssertNotNull(RightPanelResizeView);
        RightPanelResizeView.DrawResizeGrip(xPosition);
    }

    public override void StopResizeRightPanel(double xPosition)
    {
        AssertTool.AssertNotNull(RightPanelResizeView);
        RightPanelResizeView.HideGrip();
        // The new panel width is the screen width in dp minus the drop position, e.g. 1920 - 1500
        // = 420.
        var rightPanelWidth = (int) Math.Round(ScreenTool.PxToDp(ScreenTool.GetDefaultResolutionPx().Width) - xPosition);
        // Layout is only recomputed when the width actually changed.
        if (LayoutTool.GetRightPanelUserWidth() != rightPanelWidth)
        {
            LayoutTool.SetRightPanelUserWidth(rightPanelWidth);
            UpdateLayout();
        }
    }

    public override void NewGameStartingReceived()
    {
        base.NewGameStartingReceived();
        // Cancelling makes the next countdown poll pass -1, which clears the countdown without
        // starting the game.
        StartBattleCancellationToken?.Cancel();
    }

    public override void StartGameReceived()
    {
        base.StartGameReceived();
        UpdateOnlineMenuLayout();
        UpdateSpectateLayoutVisibility(false);
        UpdateCheckWordButtonImage();
        TryResetSpectatePlayersLayout();
        TryResetHistoryLayout();
        (FindDialogById("wait_for_battle_players_progress_dialog") as WaitForOnlinePlayersProgressDialog)?.Dismiss();
    }

    public static int GameStartAfterSec => Connector.GameStartAfterSec;

    private long OnlineGameStartTime { get; set; }

    protected CancellationTokenSource StartBattleCancellationToken { get; set; }

    protected virtual void StartOnlineGameCountDown(int countdownCurrentTimeMs)
    {
        var currentSystemTimeMs = TimeUtils.CurrentTickTimeMillis();
        // Stored as an absolute tick time so each poll can recompute the remaining seconds.
        OnlineGameStartTime = currentSystemTimeMs + countdownCurrentTimeMs;
        // A new token per countdown; cancelling it is the only way to stop the polling loop.
        StartBattleCancellationToken = new CancellationTokenSource();
        UpdateOnlineGameStartCountdown();
    }

    private void UpdateOnlineGameStartCountdown(int countdownSec)
    {
        // Positive values show the seconds left; 0 clears the view and starts the game; -1, from
        // cancellation, only clears it.
        if (countdownSec > 0)
        {
            FlashTopView.ShowCountdown(countdownSec);
        }
        else
        {
            FlashTopView.Reset();
            if (countdownSec == 0)
            {
                StartOnlineGame();
            }
        }
    }

    protected virtual void StartOnlineGame()
    {
        // Cleared so a later NewGameStartingReceived or page exit has no countdown to cancel.
        StartBattleCancellationToken = null;
        GoToNextStep();
        UpdateOnlineModeScoresLayout();
    }

    private void UpdateOnlineGameStartCountdown()
    {
        int countdownSec;
        if (StartBattleCancellationToken is {IsCancellationRequested: false})
        {
            var nowTime = TimeUtils.CurrentTickTimeMillis();
            // While paused, the start is pushed back by the time spent paused since
            // RoundStartPauseTimeMs, so the countdown freezes.
            var futureStartTime = OnlineGameStartTime + (IsGameInPause ? nowTime - RoundStartPauseTimeMs : 0);
            var timeDiffInMs = futureStartTime - nowTime;
            // Seconds are floor(ms / 1000) + 1 clamped to 0 through GameStartAfterSec: 2500 ms
            // gives 3, 0 ms gives 1, and -10 ms gives 0, so the game starts only once the start
            // time has passed.
            countdownSec = (int) MathTool.MinMax(0, Math.Floor((double) timeDiffInMs / 1000) + 1, GameStartAfterSec);
            if (countdownSec > 0)
            {
                // Re-polls every 20 ms only while time remains; once the value reaches 0 the loop
                // ends.
                DelayTool.DelayUiThreadAction(20, UpdateOnlineGameStartCountdown);
            }
        }
        else
        {
            countdownSec = -1;
        }
        UpdateOnlineGameStartCountdown(countdownSec);
    }

    public SKPoint GetAbsoluteBoardPosition()
    {
        (double x, double y) = GetAbsolutePosition(BoardLayout);
        var thickness = LayoutTool.GetAlphanumericLayoutThickness();
        float xFloat = (float) (x + thickness);
        float yFloat = (float) (y + thickness);
        return new SKPoint(xFloat, yFloat);
    }

    private void DoTutorialAgain()
    {
        BubbleStepHelper.Reset(CurrentTrainingMode);
        DoTutoAgainPrefsUpdate();
        // Unsubscribed players restart on a bundled free driven game; others get a normal new
        // game.
        StartNewGame(true, SecurityTool.IsUnsubscribedPlayer ? FreeDrivenGameToPlay : null);
        CloseMenuLayout();
    }

    protected static DrivenGame FreeDrivenGameToPlay
    {
        get
        {
            // The file name is rebuilt from the current free game number on every access, and the
            // file is loaded again each time.
            string gameName = "free_P" + SecurityTool.FreeGameToPlayNum + ".txt";
            return FileTool.LoadDrivenGame(Path.Combine(FileTool.FreeGamesFolder, gameName), false, false);
        }
    }

    private bool CouldPlayAlerts => !IsDuplicateTournamentMode;

    private bool CouldPlayVibrationAlert => PlatformTool.IsMobile && !IsDuplicateTournamentMode;

    /// <summary>
    /// Automatic pause is allowed only on mobile and never in a synchronized online game.
    /// </summary>
    protected static bool CanAutomaticallyPauseGame => PlatformTool.IsMobile && !IsSynchronizedOnlineGame;

    /// <summary>
    /// Simplified validation needs free training, and in a tournament session also needs round
    /// skipping to be authorized.
    /// </summary>
    protected bool CanUseSimplifiedValidation =>  CurrentTrainingMode == TrainingMode.FREE_TRAINING && (!IsTournamentSession || TournamentDataHandler.IsRoundSkipAuthorized);

    public static bool IncreaseHandLettersSize => IsOptionEnabled(OptionsMenuItem.INCREASE_HAND_LETTERS_SIZE);

    public static bool AreColorsSmooth => IsOptionEnabled(OptionsMenuItem.SMOOTH_COLORS);

    public static bool ReduceBoardSize => IsOptionEnabled(OptionsMenuItem.REDUCE_BOARD_SIZE);

    public void ChatButton_OnClicked(object sender, EventArgs e)
    {
        ClickOnChatButton();
    }

    public virtual void ClickOnChatButton()
    {
        // Toggles the stored expansion and clears the unread flag before the button, visibility
        // and height are refreshed.
        StoredIsChatExpanded = !StoredIsChatExpanded;
        UnreadTchatMessage = false;
        UpdateTchatButton();
        UpdateTchatVisibility();
        UpdateTchatHeight();
    }

    protected virtual void InitSpectateLayout()
    {
        UpdateOnlineModeScoresLayout();
        TryResetSpectatePlayersLayout();
        TryResetHistoryLayout();
    }

    protected override void SwitchedToWaitingForNewGame()
    {
        // This can happen if lost connection and game is ended while waiting
        if (!TrainingManager.IsGameEnded)
        {
            base.SwitchedToWaitingForNewGame();
        }
    }

    public override void AcceptSpectateUiUpdate()
    {
        base.AcceptSpectateUiUpdate();
        TryUpdateSpectatePlayersLayout();
        TryUpdateHistoryLayout();
    }

    protected void TryResetHistoryLayout()
    {
        // View children and the dictionary are cleared together so the keyed layouts and the
        // displayed ones stay in step.
        SpecHistoryLayout.Children.Clear();
        SpecHistoryLayouts.Clear();
        if (Client != null)
        {
            TryUpdateHistoryLayout();
        }
    }

    protected virtual void TryUpdateHistoryLayout()
    {
        // Key 0 holds the single best-words layout; keys 1 and up hold one layout per round.
        var bestWordsHistoryLayout = SpecHistoryLayouts.ContainsKey(0) ? SpecHistoryLayouts[0] : null;
        // A zero maximum shows only the best-words layout; otherwise it is removed and rounds 1 to
        // N get their own layouts, e.g. N = 3 gives keys 1, 2 and 3.
        if (Client.MaxHistoryRoundNumToDisplay == 0)
        {
            if (bestWordsHistoryLayout == null)
            {
                bestWordsHistoryLayout = CreateSpecHistoryLayout(true);
                SpecHistoryLayouts.Add(0, bestWordsHistoryLayout);
                SpecHistoryLayout.Children.Add(bestWordsHistoryLayout);
            }
        }
        else
        {
            if (bestWordsHistoryLayout != null)
            {
                SpecHistoryLayouts.Remove(0);
                SpecHistoryLayout.Children.Remove(bestWordsHistoryLayout);
            }
            for (int i = 0; i < Client.MaxHistoryRoundNumToDisplay; i++)
            {
                int roundNumber = i + 1;
                var historyRoundLayout = SpecHistoryLayouts.ContainsKey(roundNumber) ? SpecHistoryLayouts[roundNumber] : null;
                if (historyRoundLayout == null)
                {
                    historyRoundLayout = CreateSpecHistoryLayout(false);
                    SpecHistoryLayouts.Add(roundNumber, historyRoundLayout);
                    SpecHistoryLayout.Children.Add(historyRoundLayout);
                }
                var clientRoundResults = Client.GetRoundResults(roundNumber);
                // A round layout is created even when that round has no results yet, but it is
                // only filled once results arrive.
                if (clientRoundResults != null)
                {
                    historyRoundLayout.Update(roundNumber, clientRoundResults, Client.GetRoundPoints(roundNumber));
                }
            }
        }
    }

    protected virtual void TryResetSpectatePlayersLayout()
    {
        // Does nothing unless spectating or waiting for a new game.
        if (Client.IsSpectatingOrWaitingForNewGame)
        {
            SpecPlayersLayout.Children.Clear();
            SpecPlayerLayouts.Clear();
            // A followed player who is no longer playing is dropped, and the board is refreshed to
            // show no followed word.
            if (Client.SpecFollowedPlayerId != null && !Client.IsPlayerPlaying(Client.SpecFollowedPlayerId))
            {
                Client.SpecFollowedPlayerId = null;
                UpdateSpectateBoard();
            }
            TryUpdateSpectatePlayersLayout();
        }
    }

    protected void TryUpdateSpectatePlayersLayout()
    {
        if (Client.IsSpectatingOrWaitingForNewGame)
        {
            // Sorting a copy leaves the client's own player list in its original order.
            var players = new List<OnlinePlayer>(Client.SpectatablePlayers);
            players.Sort(Client.BuildSpectateLayoutPlayersComparer());
            foreach (var player in players)
            {
                var g = SpecPlayerLayouts.ContainsKey(player.Id) ? SpecPlayerLayouts[player.Id] : null;
                if (g == null)
                {
                    // A one-pixel separator goes before every new layout except that of the first
                    // sorted player.
                    if (!player.Id.Equals(players.First().Id))
                    {
                        SpecPlayersLayout.Children.Add(new BoxView {BackgroundColor = Colors.Black, HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand});
                    }
                    g = CreateSpecPlayerLayout(player);
                    // Each layout is created once per player id, so its click handler is attached
                    // only once.
                    g.Clicked += (_, _) => ChangeFollowedPlayer(player.Id);
                    SpecPlayerLayouts.Add(player.Id, g);
                    SpecPlayersLayout.Children.Add(g);
                }
                UpdateSpectatePlayerLayout(g, player);
            }
        }
    }

    /// <summary>
    /// To be overridden by to do fit layout with player list
    /// </summary>
    protected virtual void UpdateSpectatePlayerLayout(IBaseSpecPlayerLayout specPlayerLayout, OnlinePlayer player)
    {
        specPlayerLayout.Update(Client.GetSpecPlayerInfo(player.Id), Client.IsSpecFollowedPlayer(player.Id));
    }

    protected void ChangeFollowedPlayer(string playerId)
    {
        // Clicking the followed player unfollows them; clicking anyone else follows that player.
        UpdateSpecFollowedPlayerId(Client.IsSpecFollowedPlayer(playerId) ? null : playerId);
        TryUpdateSpectatePlayersLayout();
        UpdateSpectateBoard();
        FlashTopView.Reset();
    }

    protected virtual void UpdateSpecFollowedPlayerId(string playerId)
    {
        Client.SpecFollowedPlayerId = playerId;
    }

    private void UpdateSpectateBoard()
    {
        BaseSpecPlayerInfo player = Client.SpecFollowedPlayerInfo;
        var squareToTakeBackFrom = player?.CurrentSquare;
        var onlineWord = player?.CurrentWord;
        // Letters from the previous followed word are taken back first; with no followed player
        // only this and the redraw happen.
        IEnumerable<Square> updatedSquares = TakeBackAllLetters(squareToTakeBackFrom, TrainingManager.UpdateWordType.SPEC_UPDATE_RECEIVED);
        if (onlineWord != null)
        {
            var oWordSquare = new SquareMove(onlineWord.StartingSquare);
            var firstLetterStillMissingIndex = 0;
            List<int> lettersIndexToKeep = new();
            // Walks the word's squares; indexes whose board square already holds a letter are
            // kept, since those letters are not taken from the hand.
            do
            {
                if (!Board.GetBoardLetter(oWordSquare).IsEmpty)
                {
                    lettersIndexToKeep.Add(firstLetterStillMissingIndex);
                }
                oWordSquare.GoNext();
                firstLetterStillMissingIndex++;
            } while (firstLetterStillMissingIndex < onlineWord.Word.Length);
            // Letters still to place: a 5-letter word crossing 2 board letters needs 3 from the
            // hand.
            int nb = onlineWord.Word.Length - lettersIndexToKeep.Count;
            NewWord word = onlineWord.BuildNewWord(nb, lettersIndexToKeep);
            var updatedHandValues = TrainingManager.InitFromWord(this, Board, -1, word, BaseHandLetters, StoredGameSettings,
                StoredOdsNum, TrainingManager.UpdateWordType.SPEC_UPDATE_RECEIVED, ShouldOptimizeFirstRoundScore);
            TrainingManager.UpdateCurrentSquare(squareToTakeBackFrom);
            // A copy of the base hand minus the letters placed on the board becomes the shown
            // hand, leaving BaseHandLetters untouched.
            var newHand = new HandLetters(BaseHandLetters);
            newHand.RemoveLetters(updatedHandValues);
            HandLetters.Apply(newHand);
            // Squares cleared by the take-back and squares filled by the new word are redrawn
            // together.
            updatedSquares = updatedSquares.Concat(TrainingManager.UpdatedSquares);
            ItemChangedSearchingWord();
        }
        UpdateSpecWordBoardScore(onlineWord);
        UpdateBoardUi(updatedSquares);
        UpdateHandUi();
        UpdateHandLettersControlButtons();
    }

    protected void ClickOnSpecPlayersSwitchButton()
    {
        // Switches only if the players tab is not already shown, so repeated clicks keep the tab.
        if (!IsSpectatingPlayers)
        {
            SwitchSpectateView();
        }
    }

    protected virtual void ClickOnSpecHistorySwitchButton()
    {
        // Switches only if the history tab is not already shown.
        if (IsSpectatingPlayers)
        {
            SwitchSpectateView();
        }
    }

    private void SwitchSpectateView()
    {
        IsSpectatingPlayers = !IsSpectatingPlayers;
        UpdateSpectateLayoutVisibility();
    }

    protected virtual void UpdateSpectateLayoutVisibility()
    {
        // The whole spectate panel needs online mode, a game in progress, a spectating client and
        // no replay.
        var isSpecLayoutVisible = IsInOnlineMode && Client.IsGameInProgress && Client.IsSpectatingOrWaitingForNewGame && !IsInReplay;
        var isSpecPlayersLayoutVisible = IsInOnlineMode && Client.IsSpectatingOrWaitingForNewGame && IsSpectatingPlayers && !TrainingManager.IsGameEnded;
        SpecLayout.IsVisible = isSpecLayoutVisible;
        SpecPlayersLayout.IsVisible = isSpecPlayersLayoutVisible;
        // The players and history panels are mutually exclusive; history shows whenever the
        // players panel is not visible.
        SpecHistoryLayout.IsVisible = !isSpecPlayersLayoutVisible;
        // On macOS the tab highlight is set on the button's first child view instead of through
        // UpdateBackgroundColor.
        if (PlatformTool.IsMacOs)
        {
            ((View) ((Layout) SpecPlayersSwitchButton).Children[0]).BackgroundColor = isSpecPlayersLayoutVisible ? PlatformDependant.SpectateLayoutSelectedTabColor : Colors.Transparent;
            ((View) ((Layout) SpecHistorySwitchButton).Children[0]).BackgroundColor = isSpecPlayersLayoutVisible ? Colors.Transparent : PlatformDependant.SpectateLayoutSelectedTabColor;
        }
        else
        {
            SpecPlayersSwitchButton.UpdateBackgroundColor(isSpecPlayersLayoutVisible ? PlatformDependant.SpectateLayoutSelectedTabColor : Colors.Transparent);
            SpecHistorySwitchButton.UpdateBackgroundColor(isSpecPlayersLayoutVisible ? Colors.Transparent : PlatformDependant.SpectateLayoutSelectedTabColor);
        }
    }

    protected void UpdateSpectateLayoutVisibility(bool endGame)
    {
        // At game end the history tab is forced and the tab buttons hidden; otherwise the players
        // tab and its buttons are shown.
        IsSpectatingPlayers = !endGame;
        SpecSwitchButtons.IsVisible = !endGame;
        UpdateSpectateLayoutVisibility();
    }

    protected virtual void TryUpdateCurrentRoadMapDialog()
    {
        // Refreshes the road map dialog only when one is open.
        CurrentRoadMapDialog?.Update((IMovesHistory)StoredMovesHistory);
    }
}
