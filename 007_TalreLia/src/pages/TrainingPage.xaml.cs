/*
 * Runs the shared page logic of duplicate-style training games, in solo play, tournament sessions
 * and online Battle games, on top of BoardPage; subclasses supply the score container, result
 * storage and score text through the abstract members. A round goes from hand filling (FillHand,
 * which can draw letters one by one with speech), through the timer and the user's word entry, to
 * a FindWordsCommand whose WordsFound callback fills BestWordsForCurrentMove, and WordsFoundEnd
 * then lays the top word through AddEndRoundNewWord, which adds its points to MaxScore. When the
 * game ends, the result and a text record are saved, and a replay mode walks the stored move
 * results round by round. Synchronized online games keep an expected timeline so that letter draws
 * and pauses stay aligned with a common start time. A Battle game already in progress can be
 * rebuilt quietly round by round before play resumes.
 */
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.pagesimpl;
using TalreLia.save;
using TalreLia.tools;
using TalreLia.uiutils;
using Color = System.Drawing.Color;
using TalreLia.dawg;
using TalreLia.dialogs;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.Code.board;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using TalreLia.utils.bubble;
using Colors = TalreLia.utils.Colors;
using TalreLia.uiutils.spectate;
using CALVINEX.Gestures;
using Grid = Microsoft.Maui.Controls.Grid;
using Label = Microsoft.Maui.Controls.Label;
using BoxView = Microsoft.Maui.Controls.BoxView;
using VerticalStackLayout = Microsoft.Maui.Controls.VerticalStackLayout;
using Newtonsoft.Json;

namespace TalreLia.pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract partial class TrainingPage : BoardPage
{
    /// <summary>
    /// Dialog id shared by every progress dialog opened through ShowWaitNewGameProgressDialog, so
    /// StartNewBattleRoundQuietly can find and dismiss the loading dialog by id once the
    /// in-progress Battle game has caught up with the server.
    /// </summary>
    public const string DISMISSABLE_ONLINE_GAME_PROGRESS_DIALOG_ID = "dismissable_online_game_progress_dialog";
    /// <summary>
    /// Prefix that GetCurrentDrivenGameFilepath puts before StoredEndGameRelativeFilePath when
    /// asked to. LoadGame(int, int, string, bool) recognises it, strips the first character and
    /// keeps the rest as the just-ended game record instead of loading it as a DrivenGame.
    /// </summary>
    private const string DRIVEN_GAME_JUST_ENDED_MARKER = "|";
    /// <summary>
    /// Waits before each resend of a tournament round result. The array length (3) is the retry
    /// budget in SendRoundResultFailed, so a result is sent at most four times: once, then again
    /// after 1, 2 and 4 seconds.
    /// </summary>
    private static readonly int[] SendRoundResultRetryDelaysMs = { 1000, 2000, 4000 };

    protected TrainingPage()
    {
        InitializeComponent();
    }

    protected Dictionary<string, Label> ScoresCountdownLabels { get; } = new();

    /// <summary>
    /// Preferences key for the round time, read in InitPerfVars and written in
    /// StoreTimeSettingsInPrefs; each subclass chooses its own key so modes keep separate round
    /// times.
    /// </summary>
    protected abstract string RoundTimeKey { get; }

    protected abstract void ShowResults(string stackTrace);
    protected abstract TrainingContainer GetCurrentTrainingContainer();
    protected abstract void SetScoreViewBestScorePercent(float bestScorePercent, float secondaryScorePercent, TrainingContainer trainingContainer, bool shouldSelectLetters);
    public abstract Dictionary<int, TournamentGameRoundResultJson> GetTournamentGameRoundResultsJson(params int[] roundNums);
    protected abstract VerticalStackLayout ReplayLeftButtonsLayout { get; }
    protected abstract CustomImageGridButton LeaveReplayButton { get; }

    /// <summary>
    /// Set by TryShowResults when results are asked for before the word search has finished;
    /// WordsFound checks it to resume the game and show the results, and StartUserPlayEnd clears it
    /// for each new search.
    /// </summary>
    private bool ShowResultsWhenWordsRetrieved { get; set; }
    /// <summary>
    /// Ranked solutions of the round being played or replayed. It is set to null when a search
    /// starts (StartUserPlayEnd, StartNewBattleRoundQuietly), filled by WordsFound, and swapped for
    /// the stored list while moving through the replay.
    /// </summary>
    protected SolutionsList BestWordsForCurrentMove { get; set; }

    /// <summary>
    /// Copy of the base hand taken just before a new hand is filled (StartUserPlayStart,
    /// StartNewBattleRoundQuietly); StartNewGame resets it to the default hand.
    /// </summary>
    protected HandLetters? OldHandLetters { get; set; }

    /// <summary>
    /// Relative path of the text record written at game end. BeginGame clears it,
    /// TryStoreGameTextFiles sets it, and a failed save clears it again, so Rejouer finds no path
    /// after a failed save.
    /// </summary>
    private string StoredEndGameRelativeFilePath { get; set; }

    /// <summary>
    /// Soft cast of the page implementation; stored move results, round texts and the end-of-game
    /// statistics are all read through it.
    /// </summary>
    private ITraining TrainingImpl => GetImpl as ITraining;


    private bool PlayingDrivenGame => DrivenGame != null;

    /// <summary>
    /// Sum of the top word's points over the rounds laid so far: StartNewGame resets it to 0,
    /// AddEndRoundNewWord adds to it and LoadGame restores it. UserScore is compared with it for
    /// the score text, percent and the negative top value.
    /// </summary>
    public int MaxScore { get; protected set; }

    /// <summary>
    /// True from LoadInProgressBattleGame until StartNewBattleRoundQuietly finds that the board has
    /// caught up with the server's round.
    /// </summary>
    protected bool LoadingInProgressBattleGame { get; set; }

    /// <summary>
    /// ReplayRoundNumber is 1-based, so replay round 1 reads stored result 0; the joker, held as a
    /// space, is written as '?', as DisplayableReliquate also does.
    /// </summary>
    protected override string GetReplayTirageToCheck()
    {
        return TrainingImpl.GetStoredMoveResult(ReplayRoundNumber - 1).HandLetters.ToString().Replace(" ", "?");
    }

    protected override void ClickAlternativeOnCheckWordButton()
    {
        // The replay variant passes TirageToCheck twice, where the normal click passes
        // BaseWordToCheck as second argument.
        ClickOnCheckWordOrOptionsButton(TirageToCheck, TirageToCheck);
        
        base.ClickAlternativeOnCheckWordButton();
    }

    /// <summary>
    /// Hard cast of the shared Client to the Battle client, used by the online-mode paths of this
    /// page.
    /// </summary>
    private static BattleClient BattleClient => (BattleClient)Client;

    public override Thickness TchatLayoutMargin => new Thickness(5, 0, 0, 5);

    public override string SoundAlertsMenuItemDescription =>
        "Une cloche retentit lorsque le temps est presque écoulé (20 secondes restantes lorsque le temps d'un tour " +
        "est d'une minute, 30 secondes restantes pour un temps supérieur). 4 bips sont également émis sur les 4 " +
        "dernières secondes.\n\n" +
        "Pensez à augmenter le volume de votre appareil si vous n'entendez pas les alertes sonores.";

    protected override string OnlineModeScoresLayoutTitle => "Scores";

    protected CancellationTokenSource TextToSpeechCancellationTokenSource { get; private set; }
    /// <summary>
    /// Tick-clock time in milliseconds at which a synchronized game's timeline began; null for
    /// other games and until ResetSynchronizedTimeline or EnsureSynchronizedTimelineInitialized
    /// sets it.
    /// </summary>
    private long? SynchronizedTimelineStartTimeMs { get; set; }
    /// <summary>
    /// Milliseconds of planned activity (round times, speech, gaps between letters, pauses) added
    /// since the timeline start; start plus this sum is where a synchronized game should be now.
    /// </summary>
    private long SynchronizedTimelineExpectedElapsedMs { get; set; }

    /// <summary>
    /// Round time in seconds chosen by precedence: the tournament's settings, then the Battle
    /// server's settings when online, then the value cached from preferences.
    /// </summary>
    private int StoredRoundTime =>
        IsTournamentSession
            ? TournamentDataHandler.CurrentDuplicateTimeSettings.RoundTime
            : (IsInOnlineMode ? BattleClient.TimeSettings.Time : StoredRoundTimePerf);

    /// <summary>
    /// Always builds a DuplicateTimeSettings, which the cast in StoredDuplicateTimeSettings depends
    /// on.
    /// </summary>
    public override TimeSettings StoredTimeSettings =>
        new DuplicateTimeSettings(StoredRoundTime, StoredIsChronoEnabled);

    protected DuplicateTimeSettings StoredDuplicateTimeSettings => (DuplicateTimeSettings)StoredTimeSettings;

    private int StoredCustomRoundTime =>
        PreferencesHelper.GetIntFromPrefs(CustomTimeSettingsTimeKey, Constants.DefaultCustomTimeSettingsRoundTime);

    private bool StoredCustomIsChronoEnabled =>
        PreferencesHelper.GetBooleanFromPrefs(CustomTimeSettingsIsChronoEnabledKey, true);

    public override TimeSettings StoredCustomTimeSettings =>
        new DuplicateTimeSettings(StoredCustomRoundTime, StoredCustomIsChronoEnabled);

    /// <summary>
    /// Cached copy of the preference stored under RoundTimeKey, loaded in InitPerfVars and
    /// refreshed by StoreTimeSettingsInPrefs, so StoredRoundTime does not read preferences each
    /// time.
    /// </summary>
    private int StoredRoundTimePerf { get; set; }

    /// <summary>
    /// The duplicate tournament mode is tested first, so it takes a default alarm derived from the
    /// round time even inside a tournament session; then come the tournament's alarm, the server's
    /// chrono options online, and the cached preference.
    /// </summary>
    protected override int StoredAlarmTime =>
        IsDuplicateTournamentMode ? TimeModeHelper.GetDefaultAlarmTimeFromStart(StoredRoundTime) :
        IsTournamentSession ? TournamentDataHandler.AlarmTime :
        (IsInOnlineMode ? BattleClient.ChronoOptions.FirstAlarmTime : StoredAlarmTimePerf);

    protected override bool StoredIsFirstAlarmEnabled => IsTournamentSession ? TournamentDataHandler.IsFirstAlarmEnabled :
        (IsInOnlineMode ? BattleClient.ChronoOptions.IsFirstAlarmEnabled : PreferencesHelper.GetBooleanFromPrefs(IsFirstAlarmEnabledKey, true));

    protected override bool StoredIsSecondAlarmEnabled => IsTournamentSession ? TournamentDataHandler.IsSecondAlarmEnabled :
        (IsInOnlineMode ? BattleClient.ChronoOptions.IsSecondAlarmEnabled : PreferencesHelper.GetBooleanFromPrefs(IsSecondAlarmEnabledKey, true));

    protected override int StoredCustomAlarmTime =>
        PreferencesHelper.GetIntFromPrefs(CustomAlarmTimeKey, Constants.DefaultCustomChronoOptionsAlarmTime);

    protected override bool StoredCustomIsFirstAlarmEnabled =>
        PreferencesHelper.GetBooleanFromPrefs(CustomIsFirstAlarmEnabledKey, true);

    protected override bool StoredCustomIsSecondAlarmEnabled =>
        PreferencesHelper.GetBooleanFromPrefs(CustomIsSecondAlarmEnabledKey, true);

    /// <summary>
    /// Converts the tick-based RoundStartTimeMs to wall-clock time by subtracting the elapsed ticks
    /// from now: if 25000 ms have passed since the round start tick, it returns DateTime.Now minus
    /// 25 seconds.
    /// </summary>
    protected DateTime AbsoluteRoundStartTime
    {
        get
        {
            long elapsedTimeMs = TimeUtils.CurrentTickTimeMillis() - RoundStartTimeMs;
            return DateTime.Now.AddMilliseconds(-elapsedTimeMs);
        }
    }

    protected override int MinDisplayedWordsNumber => 400;

    public bool CanPutMoreThan7LettersWords => StoredGameSettings.MaxPlayedLettersNumber > 7;

    private bool IsSelectedWordHighlightEnabled => IsOptionEnabled(OptionsMenuItem.SELECTED_WORD_HIGHLIGHT);

    protected override bool IsAlphabeticallySortingEnabled =>
        PreferencesHelper.GetBooleanFromPrefs("enable_letters_alphabetic_sorting_key", false);

    public bool AreAllLettersRejected { get; set; }

    /// <summary>
    /// Score line of the More menu. With UserScore 450 and MaxScore 500 the gap is 50 and the
    /// percent 90 with one decimal, so the parenthesis holds -50 and that percent; equal scores
    /// show "top" instead, and a MaxScore of 0 drops the parenthesis, which also keeps
    /// GetScorePercent away from its non-zero assertion.
    /// </summary>
    protected string DetailedScoreStr
    {
        get
        {
            int difference = MaxScore - UserScore;
            var percentStr = MaxScore != 0 ? "//" + GetScorePercent(UserScore, MaxScore) + "//" : "";
            var toDisplayScoreDifferenceAndPercent = MaxScore != 0 ? (difference == 0 ? "//top//" : ("//-" + Math.Abs(MaxScore - UserScore) + "// | " + percentStr)) : "";
            return UserScore + " / " + MaxScore + " pts" + (MaxScore != 0 ? " (" + toDisplayScoreDifferenceAndPercent + ")" : "");
        }
    }

    protected virtual Grid LayoutToAddScoreBar => UserScoreViewLayout;

    protected abstract float ComputeScoreViewLayoutScale();
    protected abstract string GetScoreString();

    /// <summary>
    /// Automatic pause needs both the platform capability and the user's option.
    /// </summary>
    private static bool ShouldPutAutomaticPause =>
        CanAutomaticallyPauseGame && IsOptionEnabled(OptionsMenuItem.ENABLE_AUTOMATIC_PAUSE);

    protected virtual bool IsTopping => false;
    /// <summary>
    /// Only usable once StoredEndGameRelativeFilePath is set, as TryStoreGameTextFiles does right
    /// before reading it.
    /// </summary>
    private string AbsoluteGameFilePath => Path.Combine(BasePaths.TalreLiaGamesDirectoryPath, StoredEndGameRelativeFilePath);

    protected override string GetWindowTitle
    {
        get
        {
            // Title parts: game mode, then either the time explanation or "Sans chrono", and a
            // suffix for synchronized online games; the round description picks tournament name,
            // Battle, Topping or training in that order.
            string gameMode = GetWindowTitleGameModeText(StoredGameSettings, StoredIsJokerGame);
            string timeCondition = StoredTimeSettings.IsChronoEnabled
                    ? StoredTimeSettings.DisplayExplanation
                    : "Sans chrono";
            string synchronizedGameText = IsSynchronizedOnlineGame ? " - Partie synchronisée" : "";
            string roundDescription = IsTournamentSession ?
                TournamentDataHandler.TournamentName :
                IsInOnlineMode ?
                    GetOnlineModeWindowTitle :
                    IsTopping ?
                        "Topping" :
                        "Partie d'entraînement";

            return base.GetWindowTitle + " - " + roundDescription + " - " + gameMode + " - " + timeCondition + synchronizedGameText;
        }
    }

    /// <summary>
    /// The arena name is added only while the client is inside a room.
    /// </summary>
    private static string GetOnlineModeWindowTitle => "Battle" + (Client.IsInRoom ? " (arène " + Client.GameRoomName + ")" : "");


    public override bool ShouldDisplayHandLettersForeground => !IsGameInPause;

    /// <summary>
    /// The score bar is created before base.Init and the other setup runs after it, both only when
    /// the words list is initialized. Speech is initialized with a flag that is false only for
    /// synchronized games where this player is not the arbiter, and a fresh cancellation source is
    /// made for the letter draws.
    /// </summary>
    public override void Init(bool isFirstInit)
    {
        if (WordsList.Initialized)
        {
            InitScoreBarLayout();
        }

        base.Init(isFirstInit);

        if (WordsList.Initialized)
        {
            TextToSpeechManager.InitAsync(!IsSynchronizedOnlineGame || TournamentDataHandler.SynchronizedOnlineGameRole == SynchronizedGameRole.ARBITER);
            TextToSpeechCancellationTokenSource = new CancellationTokenSource();

            InitScoreLayout(ScreenTool.IsTinyScreen());
            
            UpdateTopLeftAndRightValues();
            
            PageLoaded();

            TryDisplayDisappearingLinesDialog();
        }
    }

    /// <summary>
    /// Shown at most once: the preference flag is stored right after showing the dialog, and only
    /// on Windows and Android until a fixed cutoff.
    /// </summary>
    private void TryDisplayDisappearingLinesDialog()
    {
        if (DateTime.Now < DateTools.ConvertToDateTime("15/09/2025", "dd/MM/yyyy"))
        {
            if (PlatformTool.IsWindows || PlatformTool.IsAndroid)
            {
                if (!PreferencesHelper.GetBooleanFromPrefs("disappearing_board_lines_helper_dialog", false))
                {
                    ShowDialog(BaseOkDialog.NewInstance(this, "Lignes cachées", "Si certaines lignes du plateau n'apparaissent pas, ouvrez le menu > \"Paramètres\" > \"Options\" et cochez \"//" + OptionsMenuItemHelper.GetDisplayName(OptionsMenuItem.INCREASE_TILES_SPACE) + "//\".", "disappearing_lines_dialog_key"));
                    PreferencesHelper.StoreBooleanInPrefs("disappearing_board_lines_helper_dialog", true);
                }
            }
        }
    }

    protected override void InitPerfVars()
    {
        base.InitPerfVars();

        StoredRoundTimePerf = PreferencesHelper.GetIntFromPrefs(RoundTimeKey, Constants.DefaultTimeSettingsRoundTime);
    }

    /// <summary>
    /// For a non-synchronized game the timeline is cleared. Otherwise its start is the tournament's
    /// recorded game start when there is one, else now, moved onto the tick clock: a game that
    /// started 10 seconds ago gets the current tick minus 10000, and the expected elapsed time
    /// restarts at 0.
    /// </summary>
    private void ResetSynchronizedTimeline()
    {
        if (!IsSynchronizedOnlineGame)
        {
            SynchronizedTimelineStartTimeMs = null;
            SynchronizedTimelineExpectedElapsedMs = 0;
            return;
        }

        DateTime referenceStartTime = IsTournamentSession && TournamentDataHandler.CurrentGameStartTime.HasValue
            ? TournamentDataHandler.CurrentGameStartTime.Value
            : DateTime.Now;

        SynchronizedTimelineStartTimeMs = TimeUtils.CurrentTickTimeMillis() + (long)(referenceStartTime - DateTime.Now).TotalMilliseconds;
        SynchronizedTimelineExpectedElapsedMs = 0;
    }

    /// <summary>
    /// Starts the timeline lazily for a synchronized game whose start was not set yet.
    /// </summary>
    private void EnsureSynchronizedTimelineInitialized()
    {
        if (IsSynchronizedOnlineGame && (SynchronizedTimelineStartTimeMs == null))
        {
            ResetSynchronizedTimeline();
        }
    }

    /// <summary>
    /// Zero or negative durations and non-synchronized games leave the timeline unchanged.
    /// </summary>
    protected void AdvanceSynchronizedTimelineByMs(int durationMs)
    {
        if (!IsSynchronizedOnlineGame || (durationMs <= 0))
        {
            return;
        }

        EnsureSynchronizedTimelineInitialized();
        SynchronizedTimelineExpectedElapsedMs += durationMs;
    }

    /// <summary>
    /// Returns how long a pause should last so the game lands back on the common timeline. The
    /// default pause is first added to the expected elapsed time, then the gap to that marker is
    /// returned, floored at 0. Example: with start tick S and 60000 ms already expected, a 5000 ms
    /// pause sets the marker at S + 65000; at tick S + 63000 the pause lasts 2000 ms, and a player
    /// already past the marker gets 0.
    /// </summary>
    protected int GetSynchronizedPauseDurationMs(int defaultPauseDurationMs)
    {
        if (!IsSynchronizedOnlineGame)
        {
            return defaultPauseDurationMs;
        }

        EnsureSynchronizedTimelineInitialized();

        SynchronizedTimelineExpectedElapsedMs += defaultPauseDurationMs;

        long syncTimeMarkerMs = SynchronizedTimelineStartTimeMs!.Value + SynchronizedTimelineExpectedElapsedMs;
        long currentTimeMs = TimeUtils.CurrentTickTimeMillis();
        return (int)Math.Max(0, syncTimeMarkerMs - currentTimeMs);
    }

    /// <summary>
    /// Buttons for the room master: inviting players and opening the arena settings.
    /// </summary>
    protected override View HandleRoomMasterButtonsLayout()
    {
        MainMenuButton invitePlayersButton = new("Inviter des joueurs", "invite_icon", LayoutTool.MainMenuButtonHeight) { Margin = 5 };
        invitePlayersButton.Clicked += InvitePlayersButton_OnClicked;
        MainMenuButton arenaSettingsButton = new("Paramètres de l'arène", "settings_wheel_icon", LayoutTool.MainMenuButtonHeight) { Margin = 5 };
        arenaSettingsButton.Clicked += ArenaSettingsButton_OnClicked;
        return new CustomStackLayout
        {
            Orientation = StackOrientation.Vertical,
            Children =
            {
                invitePlayersButton,
                arenaSettingsButton
            }
        };
    }

    protected void HideWordsListButton_OnClicked(object sender, EventArgs e)
    {
        ClickOnHideShowListButton();
    }

    protected void SortLettersButton_OnClicked(object sender, EventArgs e)
    {
        ClickOnSortLettersButton();
    }

    protected void ShuffleLettersButton_OnClicked(object sender, EventArgs e)
    {
        ClickOnShuffleLettersButton();
    }

    protected void TakeBackLastLetterButton_OnClicked(object sender, EventArgs e)
    {
        TakeBackLetter(null, true);
    }

    protected void MoreButton_OnClicked(object? sender, EventArgs e)
    {
        OpenMoreMenu();
    }

    protected void MainButton_OnClicked(object sender, EventArgs e)
    {
        ClickOnMainButton(false);
    }

    protected void CheckWordButton_OnClicked(object sender, EventArgs e)
    {
        ClickOnCheckWordOrOptionsButton(TirageToCheck, BaseWordToCheck);
    }

    protected void CheckWordButton_OnAlternativeClicked(object sender, EventArgs e)
    {
        ClickAlternativeOnCheckWordButton();
    }

    protected void ClickOutsideMenu(object sender, EventArgs e)
    {
        CloseMenuLayout(null);
    }

    protected override EventHandler GetMoreMenuButtonClickEvent(MoreMenuItem moreMenuItem)
    {
        // Only the three items added by this page are handled here; every other item goes to the
        // base class.
        switch (moreMenuItem)
        {
            case MoreMenuItem.PAUSE_RESUME_GAME:
                return (_, _) =>
                {
                    PauseResumeGame(false);
                };
            case MoreMenuItem.CHRONO_OPTIONS:
                return (_, _) =>
                {
                    ShowDialog(CustomDuplicateTimeSettingsDialog.NewInstance(this, null, StoredDuplicateTimeSettings,
                            StoredChronoOptions, IsDuplicateTournamentMode));
                };
            case MoreMenuItem.TOURNAMENT_GAME_RESULTS:
                return (_, _) =>
                {
                    // Online tournament games open the web results page only once the stored game
                    // has ended, falling back to a dialog with the address as plain text when the
                    // browser cannot be opened; offline sessions show the results dialog.
                    if (TournamentDataHandler.IsOnlineGame)
                    {
                        if (TournamentDataHandler.IsStoredGameEnded)
                        {
                            try
                            {
                                PlatformDependant.OpenWebPage(TournamentDataHandler.GetSimultaneResultsUrl(TournamentDataHandler.TournamentPublicId, true));
                            }
                            catch (Exception)
                            {
                                ShowDialog(BaseOkDialog.NewInstance(this, "Il y a eu un problème lors de l'ouverture de la page web.\n\n" +
                                    "Merci d'ouvrir manuellement cette page dans votre navigateur : //" + TournamentDataHandler.GetSimultaneResultsUrl(TournamentDataHandler.TournamentPublicId, false) + "//",
                                    "open_online_game_results_problem", true));
                            }
                        }
                        else
                        {
                            ShowDialog(BaseOkDialog.NewInstance(this, "Vous devez terminer la partie avant de pouvoir accéder aux résultats.",
                                "game_must_be_ended_to_see_results_dialog", true));
                        }
                    }
                    else
                    {
                        ShowTournamentGameResultsDialog();
                    }
                };
        }

        return base.GetMoreMenuButtonClickEvent(moreMenuItem);
    }

    protected override void ShowShortcutsDialog()
    {
        // The "//" pairs mark parts of the text in the same way as the other dialog strings of
        // this page.
        string shortcutsExplanation = "";
        shortcutsExplanation += "//Général//\n";
        shortcutsExplanation += "      //Entrée// pour valider le mot\n";
        shortcutsExplanation += "      //Ctrl+A// pour trier les lettres alphabétiquement\n";
        shortcutsExplanation += "      //Ctrl+E// pour mélanger les lettres\n";
        shortcutsExplanation += "      //Échap// pour remettre dans la main toutes les lettres du mot posé et désélectionner la case de départ\n";
        shortcutsExplanation += "      //Ctrl+Backspace// pour effacer tout le mot en gardant la case de départ sélectionnée\n";
        shortcutsExplanation += "      //Espace// pour changer l'orientation de la case de départ\n";
        shortcutsExplanation += "      //Maj+lettre// pour forcer l'utilisation du joker si présent (par exemple pour rentrer D(E)CRETA au lieu de DECR(E)TA) - en Topping, la place du joker est optimisée automatiquement\n";
        shortcutsExplanation += "      //F7// pour afficher la fenêtre de vérification de mot (sauf en e‑tournoi/partie en ligne)\n";
        shortcutsExplanation += "      //F8// pour mettre la partie en pause\n";
        shortcutsExplanation += "      //F9// pour ouvrir la feuille de route\n";
        shortcutsExplanation += "      //Tab// pour poser à nouveau sur le plateau le meilleur mot trouvé\n";
        shortcutsExplanation += "      //Ctrl+N// pour recommencer une partie sans demander confirmation (sauf en e‑tournoi/partie en ligne)\n\n";
        shortcutsExplanation += "//Topping//\n";
        shortcutsExplanation += "      //Ctrl+Entrée// pour passer le tour\n";
        shortcutsExplanation += "      //F1, F2, F3, F4// pour afficher chacun des 4 indices\n\n";
        shortcutsExplanation += "//Replay Topping//\n";
        shortcutsExplanation += "      //Flèches gauche/droite// pour aller au coup précédent/suivant\n";
        shortcutsExplanation += "      //Flèches haut/bas// pour changer le mot sélectionné afin de l'afficher sur le plateau\n";
        shortcutsExplanation += "      //Entrée// pour faire \"avancer\" la partie\n";
        shortcutsExplanation += "      //Ctrl+Entrée// pour la faire \"reculer\"\n\n";
        ShowDialog(BaseOkDialog.NewInstanceWide(this, "Raccourcis clavier", shortcutsExplanation, "shortcuts_explanation_dialog"));
    }

    protected override double InitMoreMenuTopLayout()
    {
        // Larger centred fonts for the score and info labels of the More menu, smaller on tiny
        // screens, set before the base computes the menu layout.
        if (ShouldSetMaxScoreMenuViewVisible)
        {
            MoreMenuScoreLabel.FontSize = ScreenTool.IsTinyScreen() ? 17 : 19;
            MoreMenuScoreLabel.HorizontalTextAlignment = TextAlignment.Center;
        }
        if (ShouldSetGameInfoMenuViewVisible)
        {
            MoreContextualMenuInfoLabel.FontSize = ScreenTool.IsTinyScreen() ? 17 : 19;
            MoreContextualMenuInfoLabel.HorizontalTextAlignment = TextAlignment.Center;
        }
        return base.InitMoreMenuTopLayout();
    }

    protected override bool CanLeaveGame => IsInOnlineMode;
    protected override bool CanExportGameToPdf => TrainingManager.IsGameEnded;
    protected override bool ShowReliquateMenuItem => true;
    protected override bool ShowRoadmapMenuItem => true;

    protected override void AddAdditionalMoreMenuItems(List<Pair<MoreMenuItem, string>> items)
    {
        // Chrono options only in plain solo training; the cancel/go-back item only in
        // letter-selection mode while the game is not over, its label depending on whether a round
        // is running.
        if (!IsTournamentSession && !IsInOnlineMode && !IsDuplicateTournamentMode)
        {
            items.Add(new(MoreMenuItem.CHRONO_OPTIONS, "Configurer le chronomètre"));
        }

        if (ShouldSelectLetters && (TrainingManager.State != State.GAME_ENDED))
        {
            string text = TrainingManager.IsRoundRunning ? "Annuler le coup en cours" : "Revenir au coup précédent";
            items.Add(new(MoreMenuItem.CANCEL_CURRENT_OR_BACK_TO_PREVIOUS_ROUND, text));
        }

        if (CanPauseGame)
        {
            items.Add(new(MoreMenuItem.PAUSE_RESUME_GAME, IsGameInPause ? "Reprendre le jeu" : "Mettre le jeu en pause"));
        }

        if (ShouldDisplaySeeResultsButton)
        {
            items.Add(new(MoreMenuItem.TOURNAMENT_GAME_RESULTS, TournamentDataHandler.IsOnlineGame ? "Voir les résultats" : "Voir le résultat des parties"));
        }
    }

    /// <summary>
    /// Pausing needs IsPauseAuthorized, which is false online, and either a running round or the
    /// gap between duplicate tournament rounds in free training.
    /// </summary>
    protected bool CanPauseGame => IsPauseAuthorized && (TrainingManager.IsRoundRunning || CanPauseBetweenDuplicateTournamentRounds);

    private bool CanPauseBetweenDuplicateTournamentRounds
    {
        get
        {
            return (CurrentTrainingMode == TrainingMode.FREE_TRAINING) &&
                   IsDuplicateTournamentMode &&
                   (TrainingManager.State == State.WORD_VALIDATED) &&
                   IsBetweenRoundsTimerRunning;
        }
    }

    public override bool CanDragLetter()
    {
        // On top of the base rules, letters can only be dragged during a round or between two
        // rounds.
        return base.CanDragLetter() && (TrainingManager.IsRoundRunning || TrainingManager.IsBetweenTwoRounds);
    }


    private IScoreBarView ScoreBarView { get; set; }
    private CustomSpannableLabel MoreMenuScoreLabel => MoreMenuLayout?.MoreMenuScoreLabel;
    

    /// <summary>
    /// The bar goes in row 1, column 0 of the grid given by LayoutToAddScoreBar; it must exist
    /// before InitScoreLayout sets its height, percentages and scale.
    /// </summary>
    private void InitScoreBarLayout()
    {
        ScoreBarView = new ScoreBarView
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.End
        };
        LayoutToAddScoreBar.Add((View)ScoreBarView, 0, 1);
    }

    /// <summary>
    /// Order: bar percentages from the best scores, sizes, visibility of the score text, then the
    /// text, bar visibility and bar scale.
    /// </summary>
    private void InitScoreLayout(bool isTinyScreen)
    {
        TrainingContainer trainingContainer = GetCurrentTrainingContainer();
        SetScoresBarPercentages(trainingContainer, TrainingManager.IsGameEnded);

        ScoreBarView.HeightRequest = isTinyScreen ? 6 : 8;
        UserScoreTextView.FontSize = GetUserScoreTextViewFontSize(isTinyScreen);
        UserScoreTextView.HorizontalTextAlignment = TextAlignment.Center;

        UpdateScoreLayout();

        UpdateScoreTextUi();
        UpdateScoreBarVisibility();
        UpdateScoreBar();
    }

    protected void UpdateScoreLayout()
    {
        UserScoreTextView.IsVisible = ShouldShowScoreTextView;
    }

    protected virtual bool ShouldShowScoreTextView => true;

    protected static double GetUserScoreTextViewFontSize(bool isTinyScreen)
    {
        return isTinyScreen ? 17 : 20;
    }

    private void UpdateScoreBar()
    {
        ((View)ScoreBarView).Scale = ComputeScoreViewLayoutScale();
    }

    private void UpdateScoreTextUi()
    {
        UserScoreTextView.FormattedText = GetScoreString().MakeBold(UserScoreTextView.FontSize);

        // When the normal chrono is not shown, the tournament time info is refreshed along with
        // the score text.
        if (!ShowNormalChrono)
        {
            UpdateTournamentTimeInfo(TrainingManager.IsGameEnded);
        }
    }

    /// <summary>
    /// Returns true when the text, measured at 1.08 times the score font size, fits in the controls
    /// width minus 5, minus the timer's width plus 4 when the chrono is on, minus 3 more.
    /// </summary>
    protected bool IsEnoughSpaceForScoreText(string text)
    {
        var textScale = 1.08f;
        double fontSize = UserScoreTextView.FontSize * textScale;
        double extent = text.GetTextExtent(fontSize, false);
        return (LayoutTool.GetControlsAreaWidthWithoutRightButtons() - 5 -
                (StoredTimeSettings.IsChronoEnabled ? LayoutTool.GetTimeViewLayoutWidth(ChronoType) + 4 : 0) - 3) > extent;
    }

    /// <summary>
    /// Loads a game file and returns it whatever happens. When TryDisplayGameError showed nothing
    /// and the game is invalid, it shows a generic error if there is no fallback action or the game
    /// has ended; otherwise a non-cancelable dialog with the game's own error text whose OK runs
    /// the fallback, which LoadGame uses to start a new game.
    /// </summary>
    public DrivenGame LoadDrivenGameWithError(string gameFilePath, bool isPathRelative, Action notCancelableAction)
    {
        var driveGame = FileTool.LoadDrivenGame(gameFilePath, isPathRelative);
        if (!TryDisplayGameError(driveGame, notCancelableAction) && !driveGame.IsValid)
        {
            BaseOkDialog dialog;
            if ((notCancelableAction == null) || TrainingManager.IsGameEnded)
            {
                dialog = BaseOkDialog.NewInstance(this, "Un problème est survenu lors du chargement de la partie.\nContactez support@mail.example si le problème se présente sur d'autres parties.",
                    "problem_while_loading_game_dialog", true);
            }
            else
            {
                dialog = BaseOkDialog.NewInstance(this, driveGame.ErrorText, "driven_game_loading_error_dialog", false);
                dialog.SetOkRunnable(() =>
                {
                    dialog.Dismiss(null);
                    notCancelableAction.Invoke();
                }, "OK");
            }
            ShowDialog(dialog);
        }

        return driveGame;
    }

    public override Thickness AboveHandReliquateLayoutPadding => new(2, 0);
    public override int HandReliquateLayoutHeight => 20;

    /// <summary>
    /// Letters above the board are never used on tiny screens, whatever the option says.
    /// </summary>
    public static bool AreLettersAboveBoard => !ScreenTool.IsTinyScreen() && IsOptionEnabled(OptionsMenuItem.LETTERS_ABOVE_BOARD);

    /// <summary>
    /// One side layout per hand side online, two otherwise.
    /// </summary>
    protected override int GetEachHandSideLayoutsNumber => IsInOnlineMode ? 1 : 2;

    protected override void StartOnlineGameCountDown(int countdownCurrentTimeMs)
    {
        // The main button stays disabled during the countdown; StartOnlineGame enables it again
        // unless the client is spectating or waiting for a new game.
        EnableMainButton(false);
        base.StartOnlineGameCountDown(countdownCurrentTimeMs);
    }

    protected override void StartOnlineGame()
    {
        base.StartOnlineGame();

        EnableMainButton(!Client.IsSpectatingOrWaitingForNewGame);
    }

    protected override IBaseSpecHistoryLayout CreateSpecHistoryLayout(bool noRoundPlayed = false)
    {
        return new BattleSpecHistoryLayout(noRoundPlayed);
    }

    protected override IBaseSpecPlayerLayout CreateSpecPlayerLayout(OnlinePlayer player)
    {
        return new BattleSpecPlayerLayout(player);
    }

    protected override bool ShouldOptimizeFirstRoundScore => Board.FirstRound;

    protected override void ShowOnlineModeStartDialog()
    {
        // While the server generates a game, the start dialog opens with no game and a progress
        // dialog is stacked on it; when a game is already in progress nothing is shown here.
        if (BattleClient.IsServerGeneratingNewGame)
        {
            ShowGameStartDialog(null);
            ShowWaitNewGameProgressDialog();
        }
        else if (!Client.IsGameInProgress)
        {
            ShowGameStartDialog(BattleDrivenGameToPlay);
        }
    }

    /// <summary>
    /// Uses DISMISSABLE_ONLINE_GAME_PROGRESS_DIALOG_ID so the dialog can be closed later by id. A
    /// cancelable dialog gets a button reading "Quitter " plus the room word that closes the page;
    /// a non-cancelable one gets neither button nor action.
    /// </summary>
    protected void ShowWaitNewGameProgressDialog(string title = "Génération de partie", string message = "Veuillez patienter pendant que le serveur génère une nouvelle partie...", bool canCancel = true)
    {
        Action exitAction = null;
        if (canCancel)
        {
            exitAction = ClosePage;
        }
        ProgressDialog dialog = ProgressDialog.NewInstance(this, title, message, DISMISSABLE_ONLINE_GAME_PROGRESS_DIALOG_ID, canCancel ? "Quitter " + Connector.TheRoomString : null, exitAction);
        ShowDialog(dialog);
    }

    protected static DrivenGame BattleDrivenGameToPlay => BattleClient.GetDrivenGameToPlay;

    protected override void ShowGameStartDialog(DrivenGame drivenGame)
    {
        // After the base dialog, a missing or invalid game shows the error dialog, with ClosePage
        // run for a failed trial game.
        base.ShowGameStartDialog(drivenGame);

        TryDisplayGameError(drivenGame, ClosePage);
    }

    protected override bool IsDrivenGame => DrivenGame != null;
    protected override int DrivenGameRoundsNumber => DrivenGame.RoundsNum;

    /// <summary>
    /// Unsubscribed players move to the next trial game number. The result is stored for games not
    /// replaying a driven game and for every tournament session, and a text record is tried in
    /// every case.
    /// </summary>
    protected override void GameEndedJustNow(string stackTrace)
    {
        base.GameEndedJustNow(stackTrace);

        if (SecurityTool.IsUnsubscribedPlayer)
        {
            SecurityTool.FreeGameToPlayNum += 1;
        }

        if (!PlayingDrivenGame || IsTournamentSession)
        {
            StoreGameResult(stackTrace);
        }

        TryStoreGameTextFiles();
    }

    protected override string GameEndedLabelText => "Partie terminée !\nCliquez ici pour voir " + (IsTournamentSession || IsInOnlineMode ? "la feuille de route" : "le récapitulatif");

    protected override double ReliquateLabelFontSize => 16;

    protected override Microsoft.Maui.Controls.Grid CreateAboveOrBelowHandLayout(GridButton handReliquateLayout)
    {
        Grid aboveOrBelowHandLayout = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            }
        };
        // Middle column to center the handReliquateLayout
        aboveOrBelowHandLayout.Add(handReliquateLayout, 1, 0);
        return aboveOrBelowHandLayout;
    }

    protected override Microsoft.Maui.Controls.View CreateOverallHandReliquateLayout(BoxView topSeparator, Grid aboveOrBelowHandLayout, GridButton handReliquateLayout)
    {
        VerticalStackLayout overallHandReliquateLayout = new VerticalStackLayout
        {
            BackgroundColor = PlatformDependant.HandReliquateBackgroundColor,
            Children =
            {
                topSeparator,
                aboveOrBelowHandLayout,
            }
        };

        return overallHandReliquateLayout;
    }

    protected override LineBreakMode ReliquateLineBreakMode => LineBreakMode.TailTruncation;

    protected override void InitOverallHandLayoutPosition()
    {
        UpdateOverallHandLayoutPosition(AreLettersAboveBoard);
    }

    /// <summary>
    /// A view can have only one parent, so both hand layouts are detached before being added again.
    /// Above the board, MainLeftLayout takes the time bar in row 0, the hand container in row 1 and
    /// the reliquate in row 2; below it, ControlsLayout takes the reliquate in row 0, the time bar
    /// in row 1 and the hand container in row 2. The time bar is moved only when its parent
    /// differs.
    /// </summary>
    public override void UpdateOverallHandLayoutPosition(bool areLettersAboveBoard)
    {
        ((Grid)TopLeftAndHandAndTopRightContainerLayout.Parent)?.Remove(TopLeftAndHandAndTopRightContainerLayout);
        ((Grid)OverallHandReliquateLayout.Parent)?.Remove(OverallHandReliquateLayout);
        if (areLettersAboveBoard)
        {
            MainLeftLayout.Add(TopLeftAndHandAndTopRightContainerLayout, 0, 1);
            MainLeftLayout.Add(OverallHandReliquateLayout, 0, 2);
            if (TopTimeBarView.Parent != MainLeftLayout)
            {
                ((Grid)TopTimeBarView.Parent)?.Remove(TopTimeBarView);
                MainLeftLayout.Add(TopTimeBarView, 0, 0);
            }
        }
        else
        {
            ControlsLayout.Add(OverallHandReliquateLayout, 0, 0);
            ControlsLayout.Add(TopLeftAndHandAndTopRightContainerLayout, 0, 2);
            if (TopTimeBarView.Parent != ControlsLayout)
            {
                ((Grid)TopTimeBarView.Parent)?.Remove(TopTimeBarView);
                ControlsLayout.Add(TopTimeBarView, 0, 1);
            }
        }
    }

    public static bool IsTopTimeBarViewEnabled => true;

    /// <summary>
    /// Throws when the server has not generated the game yet; a null or invalid game starts
    /// retrieval again through the error dialog instead of loading it.
    /// </summary>
    protected void TryLoadInProgressBattleGame(DrivenGame drivenGame)
    {
        if (!BattleClient.HasGameBeenGenerated)
        {
            throw new Exception("Game should have been generated");
        }

        if ((drivenGame == null) || !drivenGame.IsValid)
        {
            TryDisplayBattleRetrievingGameError();
        }
        else
        {
            LoadInProgressBattleGame(drivenGame);
        }
    }

    /// <summary>
    /// Shows a non-cancelable loading dialog, sets the loading flag, starts the game quietly with
    /// the server's container and chrono options, then starts catching up with the rounds already
    /// played.
    /// </summary>
    private void LoadInProgressBattleGame(DrivenGame drivenGame)
    {
        ShowWaitNewGameProgressDialog("Chargement de la partie", "Veuillez patienter pendant que la partie en cours est chargée...", false);
        LoadingInProgressBattleGame = true;

        BeginGameFromStartDialog(drivenGame, BattleClient.CurrentContainer, BattleClient.ChronoOptions, true);
        StartNewBattleRoundQuietly();
    }

    /// <summary>
    /// While the board holds fewer moves than the rounds finished on the server (current round
    /// number minus 1), it plays the next round silently: joker word change, hand snapshot, quiet
    /// hand fill and a word search flagged as loading. Once caught up, it closes the loading
    /// dialog, either ends the game or resumes the current round with the time left, and refreshes
    /// the whole UI.
    /// </summary>
    protected void StartNewBattleRoundQuietly()
    {
        if (Board.MovesNumber < Client.CurrentPlayedRoundNum - 1)
        {
            if (StoredIsJokerGame)
            {
                TryChangeWordForJokerGame();
            }

            OldHandLetters = new HandLetters(BaseHandLetters);
            FillHand(null, null, true);

            BestWordsForCurrentMove = null;
            FindWords(true);
        }
        else
        {
            FindDialogById(DISMISSABLE_ONLINE_GAME_PROGRESS_DIALOG_ID)?.Dismiss(null);
            LoadingInProgressBattleGame = false;

            // The server's round number is one past the last round, so every round has been played
            // and the game is ended locally.
            if (DrivenGameRoundsNumber == Client.CurrentPlayedRoundNum - 1)
            {
                CheckEndGame(">StartNewBattleRoundQuietly", true, false);
                GameEndedReceived();
            }
            else
            {
                AssertTool.AssertNotNull(Client.StartRoundTimeMs);
                
                // Time left in the server's round: round time minus the ticks since the round
                // began. A 60 s round that started 20000 ms ago leaves 40000 ms.
                int durationBeforeNewRoundMs = StoredDuplicateTimeSettings.RoundTime * 1000 -
                                            (int)(TimeUtils.CurrentTickTimeMillis() - Client.StartRoundTimeMs.Value);
                // For round 1 the pre-game delay is added; a result longer than a whole round
                // means the pre-game countdown is still running. Example: a 60 s round, 5000 ms
                // elapsed and a 10 s delay give 65000 ms, so a countdown of 5000 ms starts;
                // otherwise the round resumes with the time left.
                if (Client.CurrentPlayedRoundNum == 1)
                {
                    durationBeforeNewRoundMs += GameStartAfterSec * 1000;
                }

                int defaultRoundDurationMs = StoredDuplicateTimeSettings.RoundTime * 1000;
                if (Client.CurrentPlayedRoundNum == 1 && durationBeforeNewRoundMs > defaultRoundDurationMs)
                {
                    StartOnlineGameCountDown(durationBeforeNewRoundMs - defaultRoundDurationMs);
                }
                else
                {
                    StartNextRoundReceived(durationBeforeNewRoundMs);
                }
            }

            UpdateBoardUi();
            UpdateHandUi();
            UpdateMaxScoreUi();
            UpdateScoreUi();
            UpdateMoreMenuItemsLayout();
            UpdateTopLeftAndRightValues();
            UpdateAboveHandReliquate();
        }
    }

    /// <summary>
    /// Returns true only when it has shown a dialog for a null or invalid game: first for
    /// free-trial players' trial games (a tournament session plays the tournament's games, never a
    /// trial game), then for a generated Battle game. Otherwise the caller shows its own error.
    /// </summary>
    protected bool TryDisplayGameError(DrivenGame drivenGame, Action freeGameErrorAction)
    {
        if ((drivenGame == null) || !drivenGame.IsValid)
        {
            if (SecurityTool.IsUnsubscribedPlayer && !IsTournamentSession)
            {
                string message = "Un problème est survenu lors du chargement de la partie d'essai n°" + SecurityTool.FreeGameToPlayNum +
                                 ".\n\nSi le problème persiste, réinstallez TalreLia.";
                BaseOkDialog errorDialog = BaseOkDialog.NewInstance(this, message, "free_driven_game_loading_error_dialog", false);
                errorDialog.SetOkRunnable(() =>
                {
                    errorDialog.Dismiss(null);
                    freeGameErrorAction?.Invoke();
                }, "OK");
                ShowDialog(errorDialog);
                return true;
            }

            // A Battle game read before the server's game arrived is null, not a loading error.
            if (IsInOnlineMode && drivenGame != null)
            {
                TryDisplayBattleRetrievingGameError();
                return true;
            }
        }

        return false;
    }

    private void TryDisplayBattleRetrievingGameError()
    {
        // The OK action closes this dialog, shows a non-cancelable progress dialog and sends the
        // server a new request for the game.
        BaseOkDialog errorDialog = BaseOkDialog.NewInstance(this,
            "Un problème est survenu lors du chargement de la partie Battle, TalreLia va essayer de la récupérer à nouveau.",
            "battle_game_loading_error_dialog", false);
        errorDialog.SetOkRunnable(() =>
        {
            errorDialog.Dismiss(null);
            ShowWaitNewGameProgressDialog("Récupération de la partie", "Veuillez patienter pendant que la partie est récupérée...", false);
            BattleClient.SendRequestGameMessage();
        }, "OK");
        ShowDialog(errorDialog);
    }

    private void StoreGameResult(string stackTrace)
    {
        StoreGameResult(stackTrace, CreateGameResult());
    }

    /// <summary>
    /// Makes sure the save folder exists, then writes the compressed serialized result over the
    /// results file of the current training mode; a write error is only logged. Tournament sessions
    /// also store the tournament result, whether the write worked or not.
    /// </summary>
    private void StoreGameResult(string stackTrace, GameResult gameResult)
    {
        if ((FileTool.DoesFolderExist(FileTool.SaveFolder) || FileTool.CreateDirectory(FileTool.SaveFolder)))
        {
            var compressedGameResults = ZipStrTool.CompressString(SerializeGameResult(gameResult));
            try
            {
                FileTool.WriteIntoFile(FileTool.GetResultsSaveFilePath(CurrentTrainingMode),
                    compressedGameResults,
                    false);
            }
            catch (Exception e)
            {
                Logger.Log("StoreGameResults error: " + e);
            }
        }

        if (IsTournamentSession)
        {
            StoreTournamentGameResult(stackTrace, gameResult);
        }
    }

    /// <summary>
    /// Same write for any results object serialized with Newtonsoft.Json, callable without a page
    /// instance for any training mode.
    /// </summary>
    public static void StoreGameResults(IGameResults gameResults, TrainingMode trainingMode)
    {
        if ((FileTool.DoesFolderExist(FileTool.SaveFolder) || FileTool.CreateDirectory(FileTool.SaveFolder)))
        {
            var compressedGameResults = ZipStrTool.CompressString(JsonConvert.SerializeObject(gameResults));
            try
            {
                FileTool.WriteIntoFile(FileTool.GetResultsSaveFilePath(trainingMode),
                    compressedGameResults,
                    false);
            }
            catch (Exception e)
            {
                Logger.Log("StoreGameResults error: " + e);
            }
        }
    }

    protected abstract GameResult CreateGameResult();
    protected abstract void StoreTournamentGameResult(string stackTrace, GameResult gameResult);
    protected abstract string SerializeGameResult(GameResult gameResult);

    protected void SetScoreViewBestScorePercent(float bestScorePercent, float secondaryScorePercent) => ScoreBarView.SetBestScorePercent(bestScorePercent, secondaryScorePercent);

    /// <summary>
    /// The record path is computed and stored first because AbsoluteGameFilePath reads it; for
    /// subscribed players playing an external game file, the driven game is then pointed at the new
    /// record.
    /// </summary>
    private void TryStoreGameTextFiles()
    {
        string folderPath = FileTool.CurrentMonthGameFolderName;
        StoredEndGameRelativeFilePath = GetEndedGameRelativePathFileToStore(folderPath);
        if (StoreGameTextFiles(FileTool.CurrentMonthGameFolderPath, AbsoluteGameFilePath))
        {
            if (!SecurityTool.IsUnsubscribedPlayer && (DrivenGame != null) && DrivenGame.IsExternalGameFile)
            {
                DrivenGame.SetRelativeFilePath(StoredEndGameRelativeFilePath);
            }
        }
    }

    /// <summary>
    /// A new file named from the current time plus ".txt" in the month folder for tournament
    /// sessions, games not replaying a driven game and external game files; otherwise the driven
    /// game's own file is reused so its score line is appended there.
    /// </summary>
    private string GetEndedGameRelativePathFileToStore(string folderPath)
    {
        string gameFileRelativePath;
        if (IsTournamentSession || !IsPlayingDrivenGame() || DrivenGame.IsExternalGameFile)
        {
            string gameFileName = DateTools.GameFileNamePattern;
            string gameFileNameWithExtension = DateTools.DateToString(DateTime.Now, gameFileName) + ".txt";
            gameFileRelativePath = Path.Combine(folderPath, gameFileNameWithExtension);
        }
        else
        {
            gameFileRelativePath = DrivenGame.GameFilePath;
        }

        return gameFileRelativePath;
    }

    /// <summary>
    /// The full game text is written, replacing any content, only when the game is not driven, is
    /// invalid or is external; offline games then append one line with date, time, mode, time
    /// settings and score, and driven games also get a score history item. A folder failure gives a
    /// detailed message; an exception gives an empty detail and clears the record path.
    /// </summary>
    private bool StoreGameTextFiles(string folderPath, string gameFilePath)
    {
        bool success = false;
        InitAppDirectories(false);

        string errorText = null;
        if (!(FileTool.DoesFolderExist(folderPath) || FileTool.CreateDirectory(folderPath)))
        {
            errorText = "le dossier n'a pas pu être créé";
        }
        else
        {
            try
            {
                if (!IsPlayingDrivenGame() || !DrivenGame.IsValid || DrivenGame.IsExternalGameFile)
                {
                    FileTool.WriteIntoFile(gameFilePath, GetGameTxtContent(), false);
                }

                if (!IsInOnlineMode)
                {
                    string date = DateTools.DateToString(DateTime.Now, "dd/MM/yyyy");
                    string time = DateTools.DateToString(DateTime.Now, "HH:mm");
                    string textFileLine = date + " " + time + " " + StoreGameFileModeText +
                        " " + StoredDuplicateTimeSettings.ToFileString() + " " + ScoreDetailsTextFile;
                    FileTool.WriteIntoFile(gameFilePath, textFileLine, true);
                    
                    if (IsPlayingDrivenGame())
                    {
                        DrivenGame.AddScore(CreateGameScoreHistoryItem(date, time));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.ToString());
                errorText = "";
                StoredEndGameRelativeFilePath = null;
            }
        }

        if (errorText != null)
        {
            ShowDialog(BaseOkDialog.NewInstance(this, "Un problème est survenu lors de la sauvegarde " +
                (IsPlayingDrivenGame() ? "du score" : "de la partie") + (errorText.Length > 0 ? " : " + errorText : "") +
                ".\nContactez support@mail.example si le problème se présente sur d'autres parties.",
                "problem_while_saving_game_or_score_dialog", true));
        }
        else
        {
            success = true;
        }

        return success;
    }

    protected abstract GameFileHistoryItem CreateGameScoreHistoryItem(string date, string time);

    private string GetGameTxtContent()
    {
        return GameFileExport.GetGameTxtContent(
            TrainingImpl.GetTextRounds(), StoredGameSettings, StoredIsJokerGame, StoredOdsNum, StoredVocLevel, MaxScore);
    }

    public static string GetCompleteGameModeDisplayName(bool compact, bool feminine, GameSettings gameSettings, bool isJokerGame)
    {
        // Examples: a normal game without joker gives the default settings' name, a normal joker
        // game gives "Joker", another mode with joker gives its name, a space and "Joker", and
        // another mode alone gives its name.
        string gameMode = GameSettings.DefaultValue.GetDisplayName(compact, feminine);
        bool isNormalGame = gameSettings.IsNormalGame;
        if (!isNormalGame || isJokerGame)
        {
            string betweenWhitespace = (!isNormalGame && isJokerGame) ? " " : "";
            gameMode = (isNormalGame ? "" : gameSettings.GetDisplayName(compact, feminine)) + betweenWhitespace + (isJokerGame ? "Joker" : "");
        }

        return gameMode;
    }

    private static string GetWindowTitleGameModeText(GameSettings gameSettings, bool isJokerGame)
    {
        string gameMode;
        string gameModeCompleteDisplayText = GetGameModeCompleteDisplayText(gameSettings, isJokerGame);
        // Offline tournament sessions add the game number and put the mode in parentheses, as
        // "Partie n°3 (mode)"; online sessions and other games show only "Partie" and the mode.
        if (IsTournamentSession)
        {
            gameMode = "Partie " + (!TournamentDataHandler.IsOnlineGame ? "n°" + TournamentDataHandler.CurrentPlayedSessionGameNum + " (" : "") + gameModeCompleteDisplayText + (!TournamentDataHandler.IsOnlineGame ? ")" : "");
        }
        else
        {
            gameMode = "Partie " + gameModeCompleteDisplayText;
        }
        return gameMode;
    }

    public static string GetGameModeCompleteDisplayText(GameSettings gameSettings, bool isJokerGame, bool compact = false, bool feminine = true)
    {
        // Unlike GetCompleteGameModeDisplayName, a normal game without joker takes its name from
        // gameSettings itself rather than from the default settings.
        string spaceOnlyIfOtherMode = !gameSettings.IsNormalGame && isJokerGame ? " " : "";
        return (gameSettings.IsNormalGame && isJokerGame ? "" : gameSettings.GetDisplayName(compact, feminine)) + spaceOnlyIfOtherMode + (isJokerGame ? "Joker" : "");
    }

    protected static string GetScorePercent(float userScore, int overallMaxScore)
    {
        // Asserts a non-zero maximum; 450 out of 500 gives 90 formatted with one decimal.
        AssertTool.AssertIsTrue(overallMaxScore != 0);
        return FormatFloatToPercent(userScore / overallMaxScore * 100f, 1);
    }

    public static string FormatFloatToPercent(float value, int decimalNumbers = 0)
    {
        // The non-breaking space keeps the percent sign on the same line as the number.
        return value.FloatToString(decimalNumbers) + "\u00A0%";
    }

    public static string FormatScore(int value)
    {
        return value.HandlePlural(true, "pt");
    }

    protected override void OnItemClickNotSearchingWord(int itemClickedIndex)
    {
        // In replay, clicking another list item lays that word on the board; outside replay
        // nothing happens here.
        if (IsInReplay && (GetAdapter().SelectedItemIndex != itemClickedIndex))
        {
            ChangeChosenWord(itemClickedIndex);
        }
    }

    /// <summary>
    /// The running word search, null between searches; kept so it can be cancelled and so
    /// TryShowResults can show its progress dialog.
    /// </summary>
    private FindWordsCommand FindWordsCommand { get; set; }

    private void FindWords(bool loadingInProgressBattleGame = false)
    {
        FindWordsCommand = new FindWordsCommand(loadingInProgressBattleGame);
        FindWordsCommand.Execute(this);
    }

    private void CancelAndResetFindWordsCommand()
    {
        TryCancelFindWordsTask();
        ResetFindWordsCommand();
    }

    public void TryCancelFindWordsTask()
    {
        FindWordsCommand?.TryCancelFindWordsTask();
    }

    public void ResetFindWordsCommand()
    {
        FindWordsCommand = null;
    }

    /// <summary>
    /// Ends the round and the game when no word is possible: toast, hand buttons hidden, timer
    /// stopped, then the end-game check.
    /// </summary>
    public void NoWordCanBeFound()
    {
        ShowToast("Aucun mot n'est possible");
        ResetFindWordsCommand();
        SetHandLettersControlButtonsVisible(false);
        StopTimer();
        Logger.Log("Aucun mot n'est possible");
        CheckEndGame(">NoWordCanBeFound", true, true);
        UpdateButtonsState();
    }
    
    public void WordsFound(SolutionsList bestWords, int chosenWordIndex)
    {
        // If results were asked for during the search, the pause taken by TryShowResults is lifted
        // and the results are shown.
        BestWordsForCurrentMove = bestWords;

        if (ShowResultsWhenWordsRetrieved)
        {
            ResumeGame(true);
            ShowResults(">WordsFound");
        }

    }

    /// <summary>
    /// When the search has not finished, the request is recorded, the search's progress dialog is
    /// shown and the game paused until WordsFound arrives.
    /// </summary>
    protected void TryShowResults(string stackTrace)
    {
        if (BestWordsForCurrentMove != null)
        {
            ShowResults(stackTrace + ">TryShowResults");
        }
        else
        {
            ShowResultsWhenWordsRetrieved = true;
            ShowFindWordsProgressDialog();
            PauseGame(true);
        }
    }

    private void ShowFindWordsProgressDialog()
    {
        FindWordsCommand.FindWordsTask?.ShowProgressDialog(this);
    }

    protected void WordsFoundEnd(SolutionsList bestWords, int chosenWordIndex, int userWordIndex, ISet<Square> squaresToUpdate)
    {
        // Lays the top word (index 0) with checks, which adds its points to MaxScore; a chosen
        // index other than 0 then puts that word on the board instead, and offline the top word is
        // highlighted when the option is on.
        AddEndRoundNewWord(bestWords, true, userWordIndex, squaresToUpdate);
        if (chosenWordIndex != 0)
        {
            ChangeChosenWord(chosenWordIndex);
        }

        if (!IsInOnlineMode)
        {
            if (IsSelectedWordHighlightEnabled)
            {
                HighlightWordTopView.HighlightWord(bestWords.Get(0), null);
            }
        }

        UpdateMoreMenuItemsLayout();
        UpdateTopLeftAndRightValues();
        UpdateAboveHandReliquate();
    }

    /// <summary>
    /// First round only: tries every horizontal placement on row 7 that covers column 7 and fits in
    /// columns 0 to 14, from max(0, 8 - length) to min(7, 15 - length); a 5-letter word tries
    /// columns 3 to 7, an 8-letter word 0 to 7. All best-scoring placements, with their joker
    /// arrangements, are ranked by SortSolutions against an empty board and the base hand, and the
    /// first one's points, start square and joker indices are copied onto the entered word.
    /// </summary>
    protected void TryOptimizeFirstRoundUserWordPosition(NewWord enteredUserWord, bool canOptimizeJokerPosition)
    {
        if (IsFirstRound)
        {
            int bestPointsNum = -1;
            var newWords = new List<NewWord>();
            for (int column = Math.Max(0, 8 - enteredUserWord.Word.Length); column <= Math.Min(7, 15 - enteredUserWord.Word.Length); column++)
            {
                var putWordEntryPoint = new SquareMove(7, column, DirectionHelper.Direction.HORIZONTAL);
                var putWord = new NewWord(enteredUserWord, putWordEntryPoint);
                // forceUpdateScore is true so each placement is scored at its own position rather
                // than keeping the entered word's points.
                foreach (NewWord possibleNewWord in TryOptimizeWordJokerPosition(putWord, true, canOptimizeJokerPosition))
                {
                    int points = possibleNewWord.Points;
                    if (points > bestPointsNum)
                    {
                        newWords.Clear();
                        bestPointsNum = points;
                    }

                    if (points >= bestPointsNum)
                    {
                        newWords.Add(possibleNewWord);
                    }
                }
            }

            SolutionsList bestWords = new SolutionsList();
            foreach (var newWord in newWords)
            {
                bestWords.Add(newWord);
            }

            var board = new Board();
            var lettersPull = BaseLettersPull.GetLettersPull(board, BaseHandLetters);
            bestWords.SortSolutions(CanOptimizeFirstRoundPlaces, LettersPullMode, StoredIsJokerGame, board, BaseHandLetters, lettersPull,
                GetCurrentDrivenGameSelectedWord(), StoredOdsNum, StoredVocLevel, RoundVocLevel);
            NewWord bestWord = bestWords.Get(0);
            enteredUserWord.Points = bestWord.Points;
            enteredUserWord.StartingSquare = new SquareMove(bestWord.StartingSquare);
            enteredUserWord.JokerIndices = new List<int>(bestWord.JokerIndices);
        }
    }

    /// <summary>
    /// Returns the arrangements of the word's jokers that score best, ties included, or a single
    /// copy of the word when no joker can move.
    /// </summary>
    protected List<NewWord> TryOptimizeWordJokerPosition(NewWord word, bool forceUpdateScore = false, bool canOptimizeJokerPosition = true)
    {
        List<NewWord> newWords = new List<NewWord>();
        bool optimized = false;
        if (canOptimizeJokerPosition && word.ContainsJoker)
        {
            // First pass: the letters the jokers stand for, read only on free or user-added
            // squares, since a joker already fixed on the board cannot be moved.
            char? firstJokerLetter = null, secondJokerLetter = null;
            SquareMove nextSquareMove = new SquareMove(word.StartingSquare);
            for (int letterIndex = 0; letterIndex < word.Word.Length; letterIndex++)
            {
                BoardLetter boardLetter = Board.GetBoardLetter(nextSquareMove);
                if (word.JokerIndices.Contains(letterIndex) &&
                    (boardLetter.IsEmpty || boardLetter.IsUserAdded))
                {
                    if (firstJokerLetter == null)
                    {
                        firstJokerLetter = word.Word[letterIndex];
                    }
                    else
                    {
                        secondJokerLetter = word.Word[letterIndex];
                    }
                }
                nextSquareMove.GoNext();
            }

            // Second pass: every free or user-added position carrying the same letter as a joker
            // is a candidate position for that joker.
            if (firstJokerLetter != null)
            {
                var movableFirstJokerLetterIndices = new List<int>();
                var movableSecondJokerLetterIndices = new List<int>();
                nextSquareMove = new SquareMove(word.StartingSquare);
                for (int letterIndex = 0; letterIndex < word.Word.Length; letterIndex++)
                {
                    BoardLetter boardLetter = Board.GetBoardLetter(nextSquareMove);
                    if (boardLetter.IsEmpty || boardLetter.IsUserAdded)
                    {
                        if (word.Word[letterIndex] == firstJokerLetter)
                        {
                            movableFirstJokerLetterIndices.Add(letterIndex);
                        }
                        if (secondJokerLetter != null)
                        {
                            if (word.Word[letterIndex] == secondJokerLetter)
                            {
                                movableSecondJokerLetterIndices.Add(letterIndex);
                            }
                        }
                    }
                    nextSquareMove.GoNext();
                }

                // Example: DECRETA with the joker on the E at index 1 and a free E at index 4
                // gives candidates 1 and 4; both are scored, the higher kept and ties both kept.
                // With two jokers every pair of distinct positions is tried, sorted so the indices
                // stay in order.
                if ((movableFirstJokerLetterIndices.Count > 1) || (movableSecondJokerLetterIndices.Count > 1))
                {
                    int bestPointsNum = -1;
                    foreach (int firstJokerLetterIndex in movableFirstJokerLetterIndices)
                    {
                        if (secondJokerLetter == null)
                        {
                            var jokerIndices = new List<int> { firstJokerLetterIndex };
                            int newPoints = PointTools.ComputePotentialWordScore(Board, word.Word, jokerIndices, word.StartingSquare, StoredGameSettings, StoredOdsNum);
                            if (newPoints > bestPointsNum)
                            {
                                newWords.Clear();
                                bestPointsNum = newPoints;
                            }
                            if (newPoints >= bestPointsNum)
                            {
                                newWords.Add(new NewWord(word, jokerIndices, newPoints));
                            }
                        }
                        else
                        {
                            foreach (int secondJokerLetterIndex in movableSecondJokerLetterIndices)
                            {
                                if (firstJokerLetterIndex != secondJokerLetterIndex)
                                {
                                    var newJokerIndices = new List<int> { firstJokerLetterIndex, secondJokerLetterIndex };
                                    newJokerIndices.Sort();
                                    int newPoints = PointTools.ComputePotentialWordScore(Board, word.Word, newJokerIndices, word.StartingSquare, StoredGameSettings, StoredOdsNum);
                                    if (newPoints > bestPointsNum)
                                    {
                                        newWords.Clear();
                                        bestPointsNum = newPoints;
                                    }
                                    if (newPoints >= bestPointsNum)
                                    {
                                        newWords.Add(new NewWord(word, newJokerIndices, newPoints));
                                    }
                                }
                            }
                        }
                    }

                    optimized = true;
                }
            }
        }

        // Nothing to choose: the word is returned alone, its points recomputed only when
        // forceUpdateScore is set.
        if (!optimized)
        {
            newWords.Clear();
            int points = forceUpdateScore ? PointTools.ComputePotentialWordScore(Board, word.Word, word.JokerIndices,
                word.StartingSquare, StoredGameSettings, StoredOdsNum) : word.Points;
            newWords.Add(new NewWord(word, points));
            return newWords;
        }

        return newWords;
    }

    protected override bool CanDisplayHandLettersTopControlButtons => true;

    protected override void SetLettersHaveBeenRejected(bool lettersHaveBeenRejected)
    {
        base.SetLettersHaveBeenRejected(lettersHaveBeenRejected);

        // Offline, a toast tells the player that the reliquate was rejected as invalid.
        AreAllLettersRejected = lettersHaveBeenRejected;
        if (!IsTournamentSession && !IsInOnlineMode && lettersHaveBeenRejected)
        {
            ShowToast("Tirage invalide : le reliquat a été rejeté", !ScreenTool.IsTinyScreen());
        }
    }

    protected override DrivenGameRound GetCurrentDrivenGameRound(bool logError)
    {
        if (IsPlayingDrivenGame())
        {
            // The round index is the number of moves on the board, that is the round about to be
            // played; a missing round shows a toast when logError is set.
            DrivenGameRound driveGamerRound = DrivenGame.GetRound(Board.MovesNumber);
            if (logError && (driveGamerRound == null))
            {
                ShowToast("Problème lors du déroulement de la partie à rejouer !");
            }
            return driveGamerRound;
        }

        return null;
    }

    protected bool IsPlayingDrivenGame()
    {
        return DrivenGame != null;
    }

    protected DrivenGame DrivenGame { get; set; }

    protected override void StartNewGame(bool closeMenu, DrivenGame drivenGame, StartNewGameActionType startNewGameActionType = StartNewGameActionType.SHOW_START_DIALOG)
    {
        // Scores, replay, rejection flag and old hand are reset, and any letter drawing and word
        // search stopped, before the base starts the game.
        MaxScore = 0;
        UserScore = 0;

        if (ReplayRoundNumber > 0)
        {
            QuitReplay(false);
        }

        AreAllLettersRejected = false;
        OldHandLetters = CreateDefaultHandLetters();
        StopLettersDrawing();

        CancelAndResetFindWordsCommand();

        base.StartNewGame(closeMenu, drivenGame, startNewGameActionType);

        UpdateTopLeftAndRightValues();
    }

    protected void AddEndRoundNewWord(SolutionsList bestWords, bool makeChecks, int userWordIndex, ISet<Square> squaresToUpdate, bool quietly = false)
    {
        // The board lays the top word and returns the hand left. Only checked calls add that
        // word's points to MaxScore, and quiet calls skip the UI updates.
        HandLetters newLetters = Board.AddWord(BaseHandLetters, bestWords, makeChecks, StoredOdsNum, squaresToUpdate);
        InitCurrentAndBaseHandLetters(newLetters);
        if (makeChecks)
        {
            NewWord word = bestWords.Get(0);
            AssertTool.AssertNotNull(word);
            MaxScore += word.Points;
        }

        if (!quietly)
        {
            UpdateHideListButtonState();
            UpdateNewMoveUi(squaresToUpdate, userWordIndex);
        }
    }

    protected override int FillWordsList(MoveResult moveResult, SolutionsList legalMoves, int userWordIndex, int minWordsNumber)
    {
        // With the list hidden outside replay, only the top word and, when it sits further down,
        // the user's word are added, and the user's index becomes 1. Example: a user word at index
        // 12 gives [top, user] and returns 1; indices 0 and -1 are returned unchanged.
        if (IsWordsListExpandedOrVisible || IsInReplay)
        {
            return base.FillWordsList(moveResult, legalMoves, userWordIndex, minWordsNumber);
        }
        else
        {
            WeightedSolution weightedBestWord = moveResult.SolutionsList.GetWeightedSolution(0);
            AssertTool.AssertNotNull(weightedBestWord);

            NewWord bestWord = weightedBestWord.NewWord;
            AssertTool.AssertNotNull(bestWord);
            legalMoves.Add(bestWord, weightedBestWord.Weight);
            int resUserWordIndex = userWordIndex;
            if ((userWordIndex > 0) && (userWordIndex < moveResult.SolutionsList.Count))
            {
                WeightedSolution weightedUserWord = moveResult.SolutionsList.GetWeightedSolution(userWordIndex);
                AssertTool.AssertNotNull(weightedUserWord);

                NewWord userWord = weightedUserWord.NewWord;
                AssertTool.AssertNotNull(userWord);
                HandleWordToAddToBestWordsList(userWord, userWordIndex, false, userWord.Points == bestWord.Points);
                legalMoves.Add(userWord, weightedUserWord.Weight);
                resUserWordIndex = 1;
            }

            return resUserWordIndex;
        }
    }

    protected int UpdateReplayBestWordsList(StoredMoveResult storedMoveResult, bool displayList)
    {
        int userWordIndex = storedMoveResult.UserWordIndex;
        UpdateIsWordsListExpandedOrVisible(displayList);
        UpdateBestWordsList(userWordIndex, displayList);
        return userWordIndex;
    }

    protected virtual void UpdateIsWordsListExpandedOrVisible(bool expandList)
    {
        IsReplayWordsListVisible = expandList;
    }

    /// <summary>
    /// Online mode has one more right action button than offline play.
    /// </summary>
    public static int RightActionButtonsNumber => IsInOnlineMode ? 4 : 3;

    protected override void HandleRightButtonsBar(double width, int buttonMargin)
    {
        RightButtonsLayout.WidthRequest = width + (2 * buttonMargin);
    }

    protected override bool ShouldShowValidateWordButton => true;

    protected override void ClickOnHideShowListButton()
    {
        // In replay the list is toggled: hiding it takes the shown word off the board and restores
        // that round's hand, showing it lays the chosen word again. The user word index is -1 when
        // the solutions or the user word are missing; the hide-list hint bubble is then marked as
        // done.
        if (IsInReplay)
        {
            IsReplayWordsListVisible = !IsReplayWordsListVisible;

            var storedMoveResult = TrainingImpl.GetStoredMoveResult(ReplayRoundNumber - 1);
            if (!IsReplayWordsListVisible)
            {
                IEnumerable<Square> updatedSquares = RemoveCurrentReplayWord(storedMoveResult.HandLetters);
                UpdateBoardUi(updatedSquares);
                UpdateHandUi();
            }
            else
            {
                ChangeChosenWord(storedMoveResult.ChosenWordIndex);
            }

            var omcUserWord = storedMoveResult.UserWord;
            int userWordIndex = (BestWordsForCurrentMove != null) && (omcUserWord != null) ? BestWordsForCurrentMove.IndexOf(omcUserWord) : -1;
            UpdateBestWordsList(userWordIndex, IsReplayWordsListVisible);
            UpdateHideListButtonState();
            UpdateHideListReplayButtonImage();
            UpdateReplayTopLeftAndRightValues();

            BubbleHasBeenValidated(BubbleStep.REPLAY_HIDE_LIST);
            if (IsShowingBubble(BubbleStep.REPLAY_HIDE_LIST))
            {
                TryDismissBubble();
            }
        }
    }

    protected void ReplayLeftButton_OnClicked(object sender, EventArgs e)
    {
        // In replay this goes back one round; after the game end it starts the replay, closes the
        // game-ended bubble and shows the hide-list bubble half a second later.
        if (IsInReplay)
        {
            GoToPreviousReplayRound();
        }
        else
        {
            if (IsShowingBubble(BubbleStep.GAME_ENDED))
            {
                TryDismissBubble();
            }
            BubbleHasBeenValidated(BubbleStep.GAME_ENDED);

            DelayTool.DelayUiThreadAction(500, () =>
            {
                TryDisplayReplayHideListBubble();
            });
            StartReplay();
        }
    }

    protected virtual void StartReplay()
    {
        InitReplay();

        ScoreTimeLayout.IsVisible = false;

        HighlightWordTopView.Reset();
        FlashTopView.Reset();
    }

    protected virtual void InitReplay()
    {
        // The move count is read before the board reset so the rebuilt history keeps it; replay
        // starts at round 1 with the first stored result and its top word laid.
        int boardsRoundNumber = Board.MovesNumber;
        ResetBoard();

        StoredMoveResult storedMoveResult = TrainingImpl.GetStoredMoveResult(0);
        BestWordsForCurrentMove = storedMoveResult.SolutionsList;
        ReplayUpdateLastMoveResult(storedMoveResult, boardsRoundNumber);
        ReplayRoundNumber = 1;

        UpdateReplayBestWordsList(storedMoveResult, true);
        ReplayInsertBestWordOnBoard(storedMoveResult, new HashSet<Square>());

        SetGameEndedTextViewVisible(false);
        UpdateBoardUi();
        UpdateHandUi();
        UpdateMoreMenuItemsLayout();
        UpdateReplayTopLeftAndRightValues();
        UpdateAboveHandReliquate();
        UpdateReplayButtons();
        UpdateHideListReplayButtonImage();
    }

    /// <summary>
    /// Takes the word selected in the list off the board and restores the given hand; the changed
    /// squares are returned for the board redraw.
    /// </summary>
    private IEnumerable<Square> RemoveCurrentReplayWord(HandLetters handLetters)
    {
        ISet<Square> updatedSquares = Board.RemoveWord(GetAdapter().GetNewWordAt(GetAdapter().SelectedItemIndex), StoredOdsNum);
        HandLetters = handLetters;

        return updatedSquares;
    }

    protected override void UpdateReplayLayout()
    {
        ControlButtonsLayout buttonsLayout = GetControlButtonsLayoutValues();
        ReplayLeftButtonsLayout.WidthRequest = buttonsLayout.ButtonsWidth + (2 * buttonsLayout.ButtonsMargin);
        ReplayLeftButton.HeightRequest = buttonsLayout.ButtonsHeight;
        LeaveReplayButton.HeightRequest = buttonsLayout.ButtonsHeight; 
        // On macOS the replay buttons get explicit widths and left alignment.
        if (PlatformTool.IsMacOs)
        {
            ReplayLeftButtonsLayout.HorizontalOptions = LayoutOptions.Start;
            ReplayLeftButton.WidthRequest = buttonsLayout.ButtonsWidth;
            LeaveReplayButton.WidthRequest = buttonsLayout.ButtonsWidth;
            ReplayLeftButton.HorizontalOptions = LayoutOptions.Start;
            LeaveReplayButton.HorizontalOptions = LayoutOptions.Start;
        }
        ReplayLeftButton.Margin = buttonsLayout.ButtonsMargin;
        LeaveReplayButton.Margin = buttonsLayout.ButtonsMargin;
    }

    protected override int RoundsNumber => Board.MovesNumber;

    /// <summary>
    /// The left button shows the start-replay image after the game end and the previous-step image
    /// in replay, and is enabled outside replay at game end or from replay round 2. The main button
    /// is enabled in replay while rounds remain, or outside replay unless spectating or waiting
    /// online.
    /// </summary>
    protected override void UpdateReplayButtons(bool forceHide = false)
    {
        bool endOfGame = TrainingManager.State == State.GAME_ENDED;
        ReplayLeftButton.ImageSourceName = (!IsInReplay && endOfGame) ? "start_topping_replay_button_background" : "previous_step_button_background";
        UpdateReplayMainButtonImage();

        EnableMainActionButton(IsInReplay && (ReplayRoundNumber < Board.MovesNumber) || 
            !IsInReplay && (!IsInOnlineMode || !Client.IsSpectatingOrWaitingForNewGame));
        EnableReplayLeftButton(!IsInReplay && endOfGame || (ReplayRoundNumber > 1));

        ReplayLeftButtonsLayout.IsVisible = endOfGame && !forceHide;
        LeaveReplayButton.IsVisible = IsInReplay;
    }

    private void UpdateReplayMainButtonImage()
    {
        if (MainButton != null)
        {
            MainButton.ImageSourceName = IsInReplay ? "next_step_button_background" : GetGameEndedFindButtonImage;
        }
    }

    /// <summary>
    /// Remaining letters, sorted, so the joker (a space) comes first and is shown as '?'. Each
    /// letter is followed by a zero-width space and a NUL character separates consecutive letters.
    /// Example: E, space, A gives ?, A and E, each followed by a zero-width space, with NULs
    /// between them and none after the last.
    /// </summary>
    protected override string DisplayableReliquate
    {
        get    
        {
            List<char> stillLetters = GetStillLetters();
            stillLetters.Sort();
            string str = "";
            for (int letterIndex = 0; letterIndex < stillLetters.Count; letterIndex++)
            {
                char letter = stillLetters[letterIndex];
                char letterToAdd = letter == ' ' ? '?' : letter;
                str += letterToAdd + "\u200B";
                if (letterIndex < stillLetters.Count - 1)
                {
                    str += "\0";
                }
            }
            return str;
        }
    }

    private void EnableReplayLeftButton(bool enable)
    {
        ReplayLeftButton.IsButtonEnabled = enable;
    }

    protected override bool TryEndOnlineModeRound()
    {
        // A RoundLimitTimeMs of 0 means no limit; otherwise the round ends locally once the ticks
        // since its start exceed it.
        if (IsInOnlineMode && (BattleClient.RoundLimitTimeMs != 0) &&
            (TimeUtils.CurrentTickTimeMillis() - RoundStartTimeMs > BattleClient.RoundLimitTimeMs))
        {
            BattleRoundTimeLimitReached();
            return true;
        }

        return false;
    }

    /// <summary>
    /// User score minus max score, so 0 or negative.
    /// </summary>
    protected override int GetTopLayoutNegativeValue => UserScore - MaxScore;

    /// <summary>
    /// One more while a round runs, so the number shown is the round being played.
    /// </summary>
    protected override int GetTopLayoutRoundNumValue => Board.MovesNumber + (TrainingManager.IsRoundRunning ? 1 : 0);

    protected override int GetTopLayoutCumulValue => MaxScore;
    
    protected void UpdateTopLeftAndRightValues()
    {
        if (IsInReplay)
        {
            UpdateReplayTopLeftAndRightValues();
        }
        else
        {
            UpdateTopLeftAndRightValues(GetTopLayoutRoundNumValue,
                GetTopLayoutCumulValue,
                UserScore,
                GetTopLayoutNegativeValue);
        }
    }

    /// <summary>
    /// Sums the stored results of the rounds shown; with the list hidden the current round is left
    /// out. Example: tops of 30 and 40 with user words of 30 and 25 give cumul 70, negative -15 and
    /// user score 55; a round with no user word counts 0.
    /// </summary>
    protected override void UpdateReplayTopLeftAndRightValues()
    {
        var negativeScore = 0;
        var cumulScore = 0;
        var roundsNumForScoreComputing = ReplayRoundNumber - (IsReplayWordsListVisible ? 0 : 1);
        for (int i = 0; i < roundsNumForScoreComputing; i++)
        {
            StoredMoveResult storedMoveResult = TrainingImpl.GetStoredMoveResult(i);
            cumulScore += storedMoveResult.BestWord.Points;
            var userWordPoints = storedMoveResult.UserWord?.Points ?? 0;
            negativeScore += userWordPoints - storedMoveResult.BestWord.Points;
        }
        UpdateTopLeftAndRightValues(ReplayRoundNumber, cumulScore, cumulScore + negativeScore, negativeScore);
    }

    private void ReplayInsertBestWordOnBoard(StoredMoveResult storedMoveResult, ISet<Square> squaresToUpdate)
    {
        // Lays the stored hand's new letters on the board and keeps, as the hand, the letters left
        // over.
        HandLetters handLetters = storedMoveResult.HandLetters;
        AssertTool.AssertNotNull(handLetters);
        var resSparseArray = Board.UpdateNewWord(handLetters, false, squaresToUpdate, false, StoredOdsNum);
        HandLetters = HandLetters.HandSparseArrayToHandLetters(resSparseArray, handLetters.MaxLettersNumber);
    }

    private void UpdateHideListReplayButtonImage()
    {
        // Both hide-list buttons get the same image; which of them is visible depends on the
        // button position.
        CustomImageGridButton buttonToDisplay = GetHideListButtonToDisplay(ShouldShowRightHideListButton);
        CustomImageGridButton buttonToHide = GetHideListButtonToHide(ShouldShowRightHideListButton);
        buttonToDisplay.ImageSourceName = IsReplayWordsListVisible ? "hide_button_background" : "show_button_background";
        buttonToHide.ImageSourceName = IsReplayWordsListVisible ? "hide_button_background" : "show_button_background";
    }

    /// <summary>
    /// ReplayRoundNumber is 1-based while stored results are 0-based, and newBoardRoundNumber is
    /// the index of the target result. Going back from round 3 removes the top word of result 2,
    /// restores its old hand, loads result 1 and sets the number to 2; going forward from round 3
    /// loads result 3 and sets it to 4.
    /// </summary>
    protected override void GoToReplayRoundNumber(bool goToNextRound, bool updateChosenWord, bool updateUi, bool isLeavingReplay)
    {
        // The round's own chosen word is put back first so the board matches the stored result
        // before words are removed or added.
        if (updateChosenWord)
        {
            StoredMoveResult oldStoredMoveResult = TrainingImpl.GetStoredMoveResult(ReplayRoundNumber - 1);
            ChangeChosenWord(oldStoredMoveResult.ChosenWordIndex);
        }

        if (StoredIsJokerGame)
        {
            // In joker games the joker word change is asserted to succeed.
            AssertTool.AssertNotNull(TryChangeWordForJokerGame().first);
        }

        int newBoardRoundNumber = ReplayRoundNumber - 1 + (goToNextRound ? 1 : -1);
        var updatedSquares = new HashSet<Square>();
        if (!goToNextRound)
        {
            StoredMoveResult currentStoredMoveResult = TrainingImpl.GetStoredMoveResult(newBoardRoundNumber + 1);
            updatedSquares.UnionWith(Board.RemoveWord(currentStoredMoveResult.BestWord, StoredOdsNum));
            AssertTool.AssertNotNull(currentStoredMoveResult.OldHandLetters);
            HandLetters = currentStoredMoveResult.OldHandLetters;

            StoredMoveResult storedMoveResult = TrainingImpl.GetStoredMoveResult(newBoardRoundNumber);
            BestWordsForCurrentMove = storedMoveResult.SolutionsList;
            ReplayUpdateLastMoveResult(storedMoveResult, Board.MovesNumber);
            ReplayRoundNumber--;
            UpdateReplayBestWordsList(storedMoveResult, IsReplayWordsListVisible);
            Board.UpdateNewWord(null, false, updatedSquares, false, StoredOdsNum);
            if (!IsReplayWordsListVisible)
            {
                updatedSquares.UnionWith(RemoveCurrentReplayWord(storedMoveResult.HandLetters));
            }
        }
        else
        {
            Board.ResetLettersFlags(updatedSquares);
            StoredMoveResult storedMoveResult = TrainingImpl.GetStoredMoveResult(newBoardRoundNumber);
            BestWordsForCurrentMove = storedMoveResult.SolutionsList;
            ReplayUpdateLastMoveResult(storedMoveResult, Board.MovesNumber);
            ReplayRoundNumber++;

            if (updateUi)
            {
                int userWordIndex = storedMoveResult.UserWordIndex;
                UpdateBestWordsList(userWordIndex, IsReplayWordsListVisible);
            }

            // The word is laid when the list is visible or replay is being left, so the board is
            // complete afterwards; otherwise only the hand is set.
            if (IsReplayWordsListVisible || isLeavingReplay)
            {
                ReplayInsertBestWordOnBoard(storedMoveResult, updatedSquares);
            }
            else
            {
                HandLetters = storedMoveResult.HandLetters;
            }
        }

        if (updateUi)
        {
            UpdateBoardUi(updatedSquares);
            UpdateHandUi();
            UpdateMoreMenuItemsLayout();
            UpdateReplayTopLeftAndRightValues();
            UpdateAboveHandReliquate();
            UpdateReplayButtons();
        }
    }

    protected override void TryToExportGameToPdf()
    {
        string confirmationMessage = "Voulez-vous exporter la partie en PDF ?";

        BaseAskDialog confirmationDialog = SimpleAskDialog.NewInstance(this, confirmationMessage, "ask_print_game_dialog");
        confirmationDialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", null);
        confirmationDialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Exporter", async () =>
        {
            await AskOutputPdfFilePathAndPrintGameAsync();
        });

        ShowDialog(confirmationDialog);
    }

    private async Task AskOutputPdfFilePathAndPrintGameAsync()
    {
        // On mobile the PDF goes to the temp folder, or an app-data folder when that is blank, and
        // is then shared; on desktop the user picks the path and a blank answer cancels. The
        // progress dialog closes in the finally block even if generation throws.
        string defaultPdfFileName = "Partie-TalreLia-" + DateTools.DateToString(DateTime.Now, "yyyy-MM-dd_HH-mm");
        string outputPdfFilePath;

        if (PlatformTool.IsMobile)
        {
            string tempDirectoryPath = Path.GetTempPath();
            if (string.IsNullOrWhiteSpace(tempDirectoryPath))
            {
                tempDirectoryPath = Path.Combine(FileTool.BaseAppDataSystemFolder, "tmp");
            }

            if (!Directory.Exists(tempDirectoryPath))
            {
                Directory.CreateDirectory(tempDirectoryPath);
            }

            outputPdfFilePath = Path.Combine(tempDirectoryPath, defaultPdfFileName + ".pdf");
        }
        else
        {
            outputPdfFilePath = await PlatformDependant.ChooseFilePath(defaultPdfFileName, "pdf");
            if (string.IsNullOrWhiteSpace(outputPdfFilePath))
            {
                ShowToast("Enregistrement annulé.");
                return;
            }
        }

        ProgressDialog progressDialog = ProgressDialog.NewInstance(
            this,
            "Export PDF",
            "Veuillez patienter pendant la génération du PDF...",
            "export_game_pdf_progress_dialog");
        ShowDialog(progressDialog);

        PlayedGamePdfPrintHelper.PlayedGamePdfResult result = null;
        try
        {
            result = await PlayedGamePdfPrintHelper.GenerateAndPrintAsync(this, outputPdfFilePath);
        }
        finally
        {
            progressDialog.Dismiss(this);
        }

        // A generation error stops here with a toast; failures to open or share are only logged
        // and toasted.
        if (!string.IsNullOrWhiteSpace(result?.ErrorMessage))
        {
            ShowToast(result.ErrorMessage);
            return;
        }

        try
        {
            if (PlatformTool.IsMobile)
            {
                var shareRequest = new ShareFileRequest
                {
                    Title = "Partager la partie PDF",
                    File = new ShareFile(result.PdfFilePath),
                };

                await Share.Default.RequestAsync(shareRequest);
            }
            else
            {
                await Launcher.Default.OpenAsync(new OpenFileRequest
                {
                    Title = "Partie jouée",
                    File = new ReadOnlyFile(result.PdfFilePath),
                });
            }
        }
        catch (Exception e)
        {
            Logger.Log("Open/share generated PDF failed from TrainingPage: " + e);
            ShowToast("Le PDF a été enregistré, mais n'a pas pu être ouvert/partagé.");
        }
    }

    protected override void DoBeforeFinish(bool closeApp = false)
    {
        // Letter drawing and word search are stopped before the base finishes the page.
        StopLettersDrawing();
        TryCancelFindWordsTask();
        base.DoBeforeFinish(closeApp);
    }

    protected override void EnableMainActionButton(bool enable) => EnableMainButton(enable);

    public void EnableMainButton(bool enable = true)
    {
        if (MainButton != null)
        {
            MainButton.IsButtonEnabled = enable;
        }
    }


    protected void LeaveReplayButton_OnClicked(object sender, EventArgs e)
    {
        TryQuitReplay();
    }

    protected override void QuitReplay(bool goToLastRound)
    {
        base.QuitReplay(goToLastRound);

        // Shows again the score and time layout that StartReplay hid.
        ScoreTimeLayout.IsVisible = true;

        UpdateTopLeftAndRightValues();
    }

    protected override void UpdateQuitReplayUi()
    {
        // The list returns to the last played round, with that round's user word index.
        UpdateBestWordsList(TrainingImpl.GetStoredMoveResult(Board.MovesNumber - 1).UserWordIndex, true);
        base.UpdateQuitReplayUi();
    }

    protected void ReplayUpdateLastMoveResult(StoredMoveResult storedMoveResult, int boardsRoundNumber)
    {
        // Rebuilds the board history as one last move built from the stored hand and
        // BestWordsForCurrentMove, so BestWordsForCurrentMove must be set first, as the callers
        // do.
        MoveResult moveResult = new MoveResult(BestWordsForCurrentMove, storedMoveResult.ChosenWordIndex);
        HistoryMove lastHistoryMove = new HistoryMove(storedMoveResult.HandLetters, moveResult);
        Board.WordsHistory = new WordsHistory(lastHistoryMove, boardsRoundNumber);
    }

    public override void StartNextRoundReceived(int fromTimeMs = -1, bool isServerWaitingForUsToBeReady = false)
    {
        base.StartNextRoundReceived(fromTimeMs, isServerWaitingForUsToBeReady);

        // The main button is left alone while an in-progress game is loading.
        if (!LoadingInProgressGame)
        {
            EnableMainButton(!Client.IsSpectatingOrWaitingForNewGame);
        }
    }

    public override void GameEndedReceived()
    {
        base.GameEndedReceived();

        if (!LoadingInProgressGame)
        {
            EnableMainButton(!Client.IsSpectatingOrWaitingForNewGame);
        }
    }

    protected override void UpdateOnlineModeResultsLayout()
    {
        base.UpdateOnlineModeResultsLayout();

        UpdateTournamentTimeInfo(false);
    }

    protected virtual void UpdateTournamentTimeInfo(bool includeDecS = false)
    {
    }

    protected override IEnumerable<string> GetOnlineModeScoresSortedPlayingPlayers
    {
        get
        {
            // Without the sort option, players in play are ordered by OnlinePlayerSortComparer and
            // unknown ids are skipped; with it, their ids are ordered by the scores from GetScore
            // with -1.
            if (!IsOptionEnabled(OptionsMenuItem.SORT_BATTLE_PLAYERS_BY_SCORE))
            {
                var onlinePlayers = new List<OnlinePlayer>();
                foreach (GameRoomPlayer gameRoomPlayer in Client.GameRoomPlayers.Values)
                {
                    if (!gameRoomPlayer.IsSpectatingOrWaitingForNewGame)
                    {
                        OnlinePlayer onlinePlayer = Client.GetOnlinePlayerFromId(gameRoomPlayer.PlayerId);
                        if (onlinePlayer != null)
                        {
                            onlinePlayers.Add(onlinePlayer);
                        }
                    }
                }

                onlinePlayers.Sort(new OnlinePlayerSortComparer());
                return onlinePlayers.Select(player => player.Id);
            }

            var scores = new List<Pair<string, float>>();
            foreach (GameRoomPlayer gameRoomPlayer in Client.GameRoomPlayers.Values)
            {
                if (!Client.GameRoomPlayers[gameRoomPlayer.PlayerId].IsSpectatingOrWaitingForNewGame)
                {
                    scores.Add(new Pair<string, float>(gameRoomPlayer.PlayerId, Client.GetScore(gameRoomPlayer.PlayerId, -1)));
                }
            }

            scores.Sort(new BattleClient.ScoresComparer());
            return scores.Select(score => score.first);
        }
    }

    protected override void TryDisplayBubbleAgain(BubbleStepInfoContainer bubbleContainer)
    {
        base.TryDisplayBubbleAgain(bubbleContainer);
        if (bubbleContainer.BubbleStep == BubbleStep.REPLAY_HIDE_LIST)
        {
            TryDisplayReplayHideListBubble(true);
        }
    }

    protected override void OnConfigurationChanged()
    {
        base.OnConfigurationChanged();

        UpdateControlButtonsWidth();
    }

    public override void UpdateLayout()
    {
        base.UpdateLayout();

        UpdatePauseUi();
        UpdateScoreTextUi();
    }

    protected override double GameEndedLabelFontSizeScale => 0.3f;
    public override bool IsReliquateAlwaysDisplayed => true;

    protected override void UpdateMenuScoreUi()
    {
        base.UpdateMenuScoreUi();

        if (MoreMenuScoreLabel != null)
        {
            MoreMenuScoreLabel.FormattedText = DetailedScoreStr.MakeBold(MoreMenuScoreLabel.FontSize);
        }
    }

    protected override void BeginGame()
    {
        // Begins with the current driven game and training container.
        BeginGame(DrivenGame, GetCurrentTrainingContainer());
    }

    public override void BeginGame(DrivenGame drivenGame, IGameContainer gameContainer = null, bool quietly = false)
    {
        // Time settings are stored before the base call so the cached round time follows the
        // container from then on. Afterwards come the vocabulary level, bar percentages, driven
        // game and a cleared record path; online games begin and dialogs open unless quiet.
        TrainingContainer trainingContainer = gameContainer as TrainingContainer;
        if (trainingContainer != null)
        {
            StoreTimeSettingsInPrefs(trainingContainer.TimeSettings);
        }

        base.BeginGame(drivenGame, gameContainer, quietly);

        if (trainingContainer != null)
        {
            PreferencesHelper.StoreIntInPrefs(VocLevelKey, (int)trainingContainer.VocLevel);
            SetScoresBarPercentages(trainingContainer, false);
        }

        ResetRoundVocLevel();
        DrivenGame = drivenGame;
        StoredEndGameRelativeFilePath = null;

        UpdateScoreLayout();
        UpdateScoreUi();
        UpdateScoreBarVisibility();

        if (IsInOnlineMode)
        {
            BeginOnlineGame(quietly);
        }

        if (!quietly)
        {
            if (ShouldSelectLetters)
            {
                ShowSetHandLettersDialog();
            }

            if (CanBubbleBeDisplayed)
            {
                TryShowBubblesExplanationDialog();
            }
        }

        // The tournament's start time is recorded only once per game, and before
        // ResetSynchronizedTimeline, which reads it.
        if (IsTournamentSession && !TournamentDataHandler.CurrentGameStartTime.HasValue)
        {
            TournamentDataHandler.CurrentGameStartTime = DateTime.Now;
        }

        ResetSynchronizedTimeline();
    }

    private void StoreTimeSettingsInPrefs(DuplicateTimeSettings timeSettings)
    {
        // Writes both preferences and refreshes the cached values used by StoredRoundTime.
        PreferencesHelper.StoreIntInPrefs(RoundTimeKey, timeSettings.RoundTime);
        PreferencesHelper.StoreBooleanInPrefs(IsChronoEnabledKey, timeSettings.IsChronoEnabled);
        StoredRoundTimePerf = timeSettings.RoundTime;
        StoredIsChronoEnabledPerf = timeSettings.IsChronoEnabled;
    }

    public Pair<GameScoreContainer, GameScoreContainer> GetBestScoresContainers(
        TrainingContainer trainingContainer, DrivenGame drivenGame, PreciseTrainingMode preciseTrainingMode, bool isTheEndOfGame)
    {
        return TrainingImpl.GetBestScoresContainers(trainingContainer, drivenGame, preciseTrainingMode, isTheEndOfGame);
    }

    public override void BeginGameFromStartDialog(DrivenGame drivenGame, IGameContainer gameContainer, ChronoOptions chronoOptions, bool quietly = false)
    {
        base.BeginGameFromStartDialog(drivenGame, gameContainer, chronoOptions, quietly);
    }

    public virtual bool ShouldSelectLetters => false;

    /// <summary>
    /// Returns true when letter-selection mode already holds a full hand. Otherwise a temporary
    /// selected word is replaced by the top word, the joker word is changed in joker games, and the
    /// base hand is copied into OldHandLetters.
    /// </summary>
    protected override bool StartUserPlayStart()
    {
        ResetRoundVocLevel();

        bool hasPulledLetters = ShouldSelectLetters && BaseHandLetters.LettersNumber == BoardPage.StoredPulledLettersNumber;
        if (!hasPulledLetters)
        {
            if (!GetAdapter().IsSolutionsListEmpty)
            {
                int omcPos = GetAdapter().SelectedItemIndex;
                if (omcPos > -1)
                {
                    WeightedSolution w = GetAdapter()[omcPos];
                    AssertTool.AssertNotNull(w);
                    NewWord omcWord = w.NewWord;
                    if (omcWord.IsTemporary)
                    {
                        ChangeChosenWord(0);
                    }
                }
            }

            if (StoredIsJokerGame)
            {
                TryChangeWordForJokerGame();
            }

            OldHandLetters = new HandLetters(BaseHandLetters);
        }

        return hasPulledLetters;
    }

    protected override void StartUserPlay(int fromTimeMs = -1)
    {
        base.StartUserPlay(fromTimeMs);

        UpdateTopLeftAndRightValues();
    }

    protected override void StartPlayAfterHandFilled(IEnumerable<Square> squaresToUpdate, int fromTimeMs)
    {
        base.StartPlayAfterHandFilled(squaresToUpdate, fromTimeMs);

        // Advances the synchronized timeline by the round's length: the time left when resuming,
        // else the full setting, which is 300 s without chrono.
        int durationMs = fromTimeMs != -1 ? fromTimeMs : (GetTimeSecondsFromStoredTimeSettings() * 1000);
        AdvanceSynchronizedTimelineByMs(durationMs);

        UpdateTopLeftAndRightValues();
    }

    protected override void StartUserPlayEnd()
    {
        // Results are null until WordsFound fills them for this new search.
        BestWordsForCurrentMove = null;
        ShowResultsWhenWordsRetrieved = false;

        FindWords();
    }

    protected override void StartTimer()
    {
        ResetTimerText(Colors.defaultTimerTextColor);

        base.StartTimer();
    }

    protected override void ResetAlertsAtRoundStart()
    {
        base.ResetAlertsAtRoundStart();

        // Four end beeps are armed for each round, counted down by HandleTimeEndAlerts.
        EndTimeAlertsPlayedNumber = 4;
    }

    /// <summary>
    /// fromTimeMs is the time left, so the start is moved back by the time already used: a 120 s
    /// round with 90000 ms left starts 30000 ms before now; -1 starts the round now.
    /// </summary>
    protected override long ComputeRoundStartTimeMs(int fromTimeMs)
    {
        return TimeUtils.CurrentTickTimeMillis() - (fromTimeMs != -1 ?
            (StoredTimeSettings.Time * 1000) - fromTimeMs : 0);
    }

    public override long ComputeEndRoundTimeMs => RoundStartTimeMs + (GetTimeSecondsFromStoredTimeSettings() * 1000);

    protected override void HandleTimeEndAlerts(long displayedTimeDiffMs)
    {
        // Beeps as the counter falls: under 4000 ms with 4 left, under 3000 with 3, under 2000
        // with 2 and under 1000 with 1; other cases, including after the fourth beep, go to the
        // base alerts.
        if ((displayedTimeDiffMs < 1000 && EndTimeAlertsPlayedNumber == 1) ||
            (displayedTimeDiffMs < 2000 && EndTimeAlertsPlayedNumber == 2) ||
            (displayedTimeDiffMs < 3000 && EndTimeAlertsPlayedNumber == 3) ||
            (displayedTimeDiffMs < 4000 && EndTimeAlertsPlayedNumber == 4))
        {
            PlayEndTimeAlert();
            EndTimeAlertsPlayedNumber--;
        }
        else
        {
            base.HandleTimeEndAlerts(displayedTimeDiffMs);
        }
    }

    public override int GetTimeSecondsFromStoredTimeSettings()
    {
        return GetTimeSecondsFromTimeSettings(StoredDuplicateTimeSettings);
    }

    private static int GetTimeSecondsFromTimeSettings(DuplicateTimeSettings timeSettings)
    {
        // Without chrono, rounds are timed as 300 seconds.
        return timeSettings.IsChronoEnabled ? timeSettings.RoundTime : 300;
    }

    protected override void ClearWordsList()
    {
        // During a round the user's saved list is replaced by an empty user list instead of the
        // base clearing.
        if (TrainingManager.IsRoundRunning)
        {
            UserWordsListSource wordsListAdapter = CreateUserWordsListAdapter(new SolutionsList(), false);
            SetItemsSource(wordsListAdapter);
        }
        else
        {
            base.ClearWordsList();
        }
    }

    /// <summary>
    /// The generator sees the whole rack: letters in hand plus those put on the board this round.
    /// After generation those on-board letters are removed from the new hand so the word being
    /// entered stays in place; on rejection every letter is taken back from the board instead.
    /// </summary>
    protected override void FillHand(HandLetters userSelectedHandLetters = null, Action endAction = null, bool quietly = false, bool isRoundInProgress = false)
    {
        var currentHandLetters = new HandLetters(HandLetters);
        var onBoardLetters = currentHandLetters.GetNewlyAddedLetters(BaseHandLetters);
        foreach (char? letter in onBoardLetters.LettersTable)
        {
            if (letter.HasValue)
            {
                currentHandLetters.AddLetter(letter.Value);
            }
        }

        Action<HandLetters> handLettersGenerated = newGeneratedHandLetters =>
        {
            var newHandLetters = new HandLetters(newGeneratedHandLetters);
            if (AreAllLettersRejected)
            {
                ClickOnTakeBackAllLettersButton(null, TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, false);
            }
            else
            {
                foreach (char? letter in onBoardLetters.LettersTable)
                {
                    if (letter != null)
                    {
                        newHandLetters.Remove(letter);
                    }
                }
            }

            HandLettersChanged(BaseHandLetters, newGeneratedHandLetters, newHandLetters, quietly, isRoundInProgress, endAction);
        };

        if (userSelectedHandLetters == null)
        {
            TryGenerateNewHand(currentHandLetters, handLettersGenerated, quietly);
        }
        else
        {
            handLettersGenerated(new HandLetters(userSelectedHandLetters));
        }
    }

    private void HandLettersChanged(HandLetters oldBaseHandLetters, HandLetters newBaseHandLetters, HandLetters currentHandLetters,
        bool quietly = false, bool isRoundInProgress = false, Action endAction = null)
    {
        // In duplicate tournament mode between rounds the letters are drawn one by one; otherwise
        // they appear at once and endAction runs right away.
        if (IsDuplicateTournamentMode && !isRoundInProgress)
        {
            DrawLettersOneByOne(oldBaseHandLetters, newBaseHandLetters, endAction);
        }
        else
        {
            HandLettersDrawn(newBaseHandLetters, currentHandLetters, quietly);
            endAction?.Invoke();
        }
    }

    protected virtual void HandLettersDrawn(HandLetters newBaseHandLetters, HandLetters currentHandLetters, bool quietly)
    {
        // Base hand, training manager and displayed hand are updated together.
        BaseHandLetters = new HandLetters(newBaseHandLetters);
        TrainingManager.UpdateBaseHandLetters(newBaseHandLetters);
        SetHandLettersAndUpdateUi(currentHandLetters, !quietly);
    }

    /// <summary>
    /// Speaks the reliquate, then adds the new letters one by one. Letters to draw are the whole
    /// new hand on rejection, else those added to the reliquate. The round type is first round with
    /// no moves yet, then reject, then no new letters, else new letters. A new cancellation source
    /// shared by all steps is created here, and StopLettersDrawing cancels it.
    /// </summary>
    private void DrawLettersOneByOne(HandLetters reliquateHandLetters, HandLetters newHandLetters, Action endAction)
    {
        var newHandLettersToDrawOneByOne = AreAllLettersRejected ?
            new HandLetters(newHandLetters) : reliquateHandLetters.GetNewlyAddedLetters(newHandLetters);
        var initialLetters = reliquateHandLetters.LettersTable.Where(letter => letter != null).Select(letter => letter.Value).ToList();
        var newAddedLetters = newHandLettersToDrawOneByOne.LettersTable.Where(letter => letter != null).Select(letter => letter.Value).ToList();
        TextToSpeechCancellationTokenSource = new CancellationTokenSource();
        TextToSpeechManager.NewRoundType roundType;
        if (RoundsNumber == 0)
        {
            roundType = TextToSpeechManager.NewRoundType.FIRST_ROUND;
        }
        else if (AreAllLettersRejected)
        {
            roundType = TextToSpeechManager.NewRoundType.REJECT;
        }
        else if (newAddedLetters.Count == 0)
        {
            roundType = TextToSpeechManager.NewRoundType.NO_NEW_LETTERS;
        }
        else
        {
            roundType = TextToSpeechManager.NewRoundType.NEW_LETTERS;
        }

        string reliquateText = TextToSpeechManager.GetReliquateSpeechText(initialLetters, StoredGameSettings.PulledLettersNumber, roundType, out int durationMs);
        // On rejection the hand is rebuilt from an empty hand of the pulled-letters size.
        var incrementalHandLetters = AreAllLettersRejected ? new HandLetters(StoredGameSettings.PulledLettersNumber) : new HandLetters(reliquateHandLetters);

        // Runs once the reliquate has been spoken. No new letters goes straight to the summary; on
        // rejection the letters are taken back, the user list emptied and the hand cleared, and
        // the first letter waits 2500 ms.
        Action reliquateSpoken = () =>
        {
            if (roundType == TextToSpeechManager.NewRoundType.NO_NEW_LETTERS)
            {
                PlaySumupLetterSoundOneByOne(new HandLetters(newHandLetters), endAction);
                return;
            }

            if (roundType == TextToSpeechManager.NewRoundType.REJECT)
            {
                ClickOnTakeBackAllLettersButton(null, TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, false);
                if (GetAdapter() is UserWordsListSource)
                {
                    UserWordsListSource wordsListAdapter = CreateUserWordsListAdapter(new SolutionsList(), false);
                    SetItemsSource(wordsListAdapter);
                }

                HandLetters = new HandLetters(StoredGameSettings.PulledLettersNumber);
            }

            int delayBeforeFirstLetterMs = roundType == TextToSpeechManager.NewRoundType.REJECT ? 2500 : 0;
            AdvanceSynchronizedTimelineByMs(delayBeforeFirstLetterMs);
            DelayTool.DelayUiThreadAction(delayBeforeFirstLetterMs, () =>
            {
                DrawLetterAndScheduleNextOne(incrementalHandLetters, newAddedLetters, endAction);
            }, TextToSpeechCancellationTokenSource);
        };

        // Synchronized games wait the computed speech duration and advance the timeline by it so
        // every player moves on together; other games continue from the speech end callback.
        if (IsSynchronizedOnlineGame)
        {
            TextToSpeechManager.PlayTts(reliquateText, TextToSpeechCancellationTokenSource, null, 0);

            AdvanceSynchronizedTimelineByMs(durationMs);
            DelayTool.DelayUiThreadAction(durationMs, reliquateSpoken, TextToSpeechCancellationTokenSource);
        }
        else
        {
            TextToSpeechManager.PlayTts(reliquateText, TextToSpeechCancellationTokenSource, reliquateSpoken, 1000);
        }
    }

    /// <summary>
    /// Each step stops once the source is cancelled. A letter goes into the base hand, into the
    /// manager while a word is being entered, and into the displayed hand at the drop target index,
    /// then is spoken. The next letter comes after the gap; after the last one, the same gap leads
    /// to the summary.
    /// </summary>
    private void DrawLetterAndScheduleNextOne(HandLetters incrementalHandLetters, IList<char> lettersToAdd, Action endAction)
    {
        if ((TextToSpeechCancellationTokenSource != null) && !TextToSpeechCancellationTokenSource.IsCancellationRequested)
        {
            char letter = lettersToAdd.First();
            incrementalHandLetters.AddLetter(letter);
            lettersToAdd.RemoveAt(0);
            BaseHandLetters = new HandLetters(incrementalHandLetters);
            if (TrainingManager.IsEnteringWord)
            {
                TrainingManager.UpdateBaseHandLetters(BaseHandLetters);
            }

            var newHandLetters = new HandLetters(HandLetters);
            newHandLetters.AddLetter(letter, DragHoverLayout.CurrentDropHandTargetIndex);
            SetHandLettersAndUpdateUi(newHandLetters);

            UpdateAboveHandReliquate();

            TextToSpeechManager.PlayTts(TextToSpeechManager.GetLetterSpeechText(letter),
                TextToSpeechCancellationTokenSource);

            int durationBetweenEachLetterMs = GetTimeMsBetweenEachLettersDraw(StoredTimeSettings);
            if (lettersToAdd.Count > 0)
            {
                AdvanceSynchronizedTimelineByMs(durationBetweenEachLetterMs);
                DelayTool.DelayUiThreadAction(durationBetweenEachLetterMs, () =>
                {
                    DrawLetterAndScheduleNextOne(incrementalHandLetters, lettersToAdd, endAction);
                },TextToSpeechCancellationTokenSource);
            }
            else
            {
                AdvanceSynchronizedTimelineByMs(durationBetweenEachLetterMs); 
                DelayTool.DelayUiThreadAction(durationBetweenEachLetterMs, () =>
                {
                    PlaySumupLetterSoundOneByOne(incrementalHandLetters, endAction);
                }, TextToSpeechCancellationTokenSource);
            }
        }
    }

    private static int GetTimeMsBetweenEachLettersDraw(TimeSettings timeSettings)
    {
        // Rounds of 60 s or less wait 2500 ms between drawn letters, longer rounds 3500 ms.
        return timeSettings.Time <= 60 ? 2500 : 3500;
    }

    private void PlaySumupLetterSoundOneByOne(HandLetters newHandLetters, Action endAction)
    {
        // Reads the letters of the full hand and starts the summary on the UI thread.
        if ((TextToSpeechCancellationTokenSource != null) && !TextToSpeechCancellationTokenSource.IsCancellationRequested)
        {
            var lettersToPlay = newHandLetters.LettersTable.Where(letter => letter.HasValue).
                Select(letter => letter.Value).ToList();

            DelayTool.DelayUiThreadAction(0, () =>
            {
                PlaySumupLetterSoundAndScheduleNextOne(newHandLetters, lettersToPlay, endAction);
            }, TextToSpeechCancellationTokenSource);
        }
    }

    private void PlaySumupLetterSoundAndScheduleNextOne(HandLetters newHandLetters, IList<char> lettersToPlay, Action endAction)
    {
        if ((TextToSpeechCancellationTokenSource != null) && !TextToSpeechCancellationTokenSource.IsCancellationRequested)
        {
            // After the summary the drawn hand is applied through HandLettersDrawn and endAction
            // runs; synchronized games use the computed duration, others the speech end callback.
            string letterText = TextToSpeechManager.GetLettersSumupSpeechText(lettersToPlay, StoredTimeSettings, out int durationMs);
            if (IsSynchronizedOnlineGame)
            {
                TextToSpeechManager.PlayTts(letterText, TextToSpeechCancellationTokenSource);

                AdvanceSynchronizedTimelineByMs(durationMs);
                DelayTool.DelayUiThreadAction(durationMs, () =>
                {
                    HandLettersDrawn(newHandLetters, HandLetters, false);
                    endAction.Invoke();
                }, TextToSpeechCancellationTokenSource);
            }
            else
            {
                TextToSpeechManager.PlayTts(letterText, TextToSpeechCancellationTokenSource, () =>
                {
                    HandLettersDrawn(newHandLetters, HandLetters, false);
                    endAction.Invoke();
                }, 3000);
            }
        }
    }

    private void StopLettersDrawing()
    {
        TextToSpeechCancellationTokenSource?.Cancel();
    }

    public override bool LoadGame(IGameStorage gameStorage)
    {
        // MaxScore is taken from the storage only when the base load succeeded.
        bool success = base.LoadGame(gameStorage);
        var trainingGameStorage = (ITrainingGameStorage)gameStorage;
        if (success)
        {
            MaxScore = trainingGameStorage.MaxScore;
        }

        return success;
    }

    private void TryDisplayReplayHideListBubble(bool forceDisplay = false)
    {
        // Desktop only; the bubble position depends on orientation and on which side the visible
        // hide-list button sits.
        if (CanShowDisplayListButtonInReplay && CanDisplayBubble(BubbleStep.REPLAY_HIDE_LIST, forceDisplay))
        {
            DisplayBubble(BubbleStep.REPLAY_HIDE_LIST, GetHideListButtonToDisplay(ShouldShowRightHideListButton),
                BasePage.ScreenTool.IsLandscape() ? BubblePosition.LEFT : BubblePosition.BELOW,
                ShouldShowRightHideListButton ? BubbleAlignPosition.RIGHT : BubbleAlignPosition.LEFT,
                "Vous pouvez cacher ou afficher la liste des solutions, ainsi que le mot posé sur le plateau, en cliquant ici.",
                BasePage.ScreenTool.IsLandscape() ? BubbleHeightType.TINY : BubbleHeightType.MEDIUM);
        }
    }

    protected static bool CanShowDisplayListButtonInReplay => PlatformTool.IsDesktop;

    protected override void HandleRoundEndUserWord(NewWord userWord)
    {
        // A vertical first-round word is turned horizontal, matching the row-7 placements of the
        // first-round optimization.
        if (userWord != null && IsFirstRound && userWord.Direction == DirectionHelper.Direction.VERTICAL)
        {
            TrainingManager.SetCurrentWord(userWord.ConvertedToHorizontal);
        }
    }

    /// <summary>
    /// Only after the first move: takes the word at GetChangeLetterForJokerWordIndex, records it as
    /// the history choice, copies it, replaces its joker letter on the board and selects it again.
    /// Returns null when no move has been played.
    /// </summary>
    protected Pair<NewWord, string> TryChangeWordForJokerGame()
    {
        NewWord newWord = null;
        string replacementLetter = null;
        if (Board.MovesNumber > 0)
        {
            newWord = BestWordsForCurrentMove.Get(GetChangeLetterForJokerWordIndex());
            Board.WordsHistory.ChooseWord(newWord);
            newWord = new NewWord(newWord, true);
            replacementLetter = newWord.TryReplaceJokerLetter(Board);
            ChangeChosenWord(GetChangeLetterForJokerWordIndex(), newWord, false, true);
        }

        return newWord == null ? null : new Pair<NewWord, string>(newWord, replacementLetter);
    }

    protected virtual int GetChangeLetterForJokerWordIndex()
    {
        return 0;
    }

    private void UpdateScoreBarVisibility()
    {
        UpdateScoreBarVisibility(ShouldDisplayScoreViewLayout());
    }

    public override LettersPullMode LettersPullMode => LettersPullMode.DUPLICATE;

    public override void UpdateScoreBarVisibility(bool isVisible)
    {
        ScoreBarView.IsVisible = isVisible;
    }

    protected virtual bool ShouldDisplayScoreViewLayout()
    {
        return true;
    }

    protected void UpdateScoreUi()
    {
        UpdateScoreTextUi();
        UpdateScoreBar();
    }

    private void SetScoresBarPercentages(TrainingContainer trainingContainer, bool isTheEndOfGame)
    {
        // Best and secondary score containers for this container and driven game feed the bar
        // percentages.
        Pair<GameScoreContainer, GameScoreContainer> scoreContainers = GetBestScoresContainers(trainingContainer, DrivenGame, PreciseTrainingMode, isTheEndOfGame);
        SetScoresBarPercentages(trainingContainer, scoreContainers.first, scoreContainers.second, DrivenGame, ShouldSelectLetters);
    }

    /// <summary>
    /// The secondary percent is shown only when a best score exists and either no driven game is
    /// played or its best score used other time settings; replaying a driven game with the same
    /// settings shows only the best percent. A missing container counts as 0.
    /// </summary>
    public void SetScoresBarPercentages(TrainingContainer trainingContainer, GameScoreContainer bestScoreContainer,
        GameScoreContainer secondaryScoreContainer, DrivenGame drivenGame, bool shouldSelectLetters)
    {
        bool displayDrivenGameHistory = (drivenGame != null);
        bool displaySecondaryColor = bestScoreContainer != null &&
            (!displayDrivenGameHistory || !trainingContainer.TimeSettings.Equals(bestScoreContainer.DuplicateTimeSettings, false));
        float bestScorePercent = bestScoreContainer?.Percent ?? 0;
        float secondaryScorePercent = displaySecondaryColor && (secondaryScoreContainer != null) ? secondaryScoreContainer.Percent : 0;
        SetScoreViewBestScorePercent(bestScorePercent, secondaryScorePercent, trainingContainer, shouldSelectLetters);
    }

    protected void ShowEndGameDialog(string text)
    {
        GameEndDialog endGameDialog = GameEndDialog.NewInstance(this, text);
        ShowDialog(endGameDialog);
    }

    public override void OnPageSpentToBackground()
    {
        base.OnPageSpentToBackground();

        // Mobile only: a notification appears whenever the game can be paused, and the game is
        // paused only when not already paused and automatic pause is on.
        if (PlatformTool.IsMobile)
        {
            bool shouldDisplayNotification = false;
            if (CanPauseGame)
            {
                shouldDisplayNotification = true;
                if (!IsGameInPause && ShouldPutAutomaticPause)
                {
                    PauseGame(false);
                    UpdateMoreMenuItemsLayout();
                }
            }

            if (shouldDisplayNotification)
            {
                DisplayNotification();
            }
        }
    }

    public override void OnPageSpentToForeground()
    {
        base.OnPageSpentToForeground();

        if (PlatformTool.IsMobile)
        {
            PlatformDependant.HideNotification();
        }
    }

    private void DisplayNotification()
    {
        string notificationSubtitle = "Partie " + (StoredIsJokerGame ? "Joker " : "") + "en " + (IsGameInPause ? "pause" : "cours");
        PlatformDependant.DisplayNotification("TalreLia", NotificationSubtitle, notificationSubtitle);
    }

    public override void ClickOnRestartGameButton()
    {
        // Online, restart goes straight to the new-game path. Offline, subscribed players can also
        // pick Rejouer, which reloads the current game file, the just-ended record without its
        // marker, as a relative driven game; the positive button starts the next trial game, the
        // licence dialog or a new game.
        if (IsInOnlineMode)
        {
            PositiveRunnable();
        }
        else
        {
            string message = (SecurityTool.IsUnsubscribedPlayer ? RestartGameButtonNextFreeGameText :
                "Voulez-vous rejouer cette partie ou commencer une nouvelle partie\u00A0?");
            BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, message, "ask_play_again_or_start_new_game_dialog");
            if (!SecurityTool.IsUnsubscribedPlayer)
            {
                dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Rejouer", () =>
                {
                    string gameFilePath = GetCurrentDrivenGameFilepath(false);
                    DrivenGame drivenGame = gameFilePath == null ? null : FileTool.LoadDrivenGame(gameFilePath, true);
                    TryStartNewGame(drivenGame);
                });
            }
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE,
                SecurityTool.IsUnsubscribedPlayer ? (SecurityTool.StillFreeGamesToPlay ? "Partie suivante" : "Me licencier") : "Nouvelle partie", PositiveRunnable);
            ShowDialog(dialog);
        }

        void PositiveRunnable()
        {
            if (SecurityTool.IsUnsubscribedPlayer)
            {
                if (SecurityTool.StillFreeGamesToPlay)
                {
                    StartNewGame(true, FreeDrivenGameToPlay, StartNewGameActionType.SHOW_START_DIALOG);
                }
                else
                {
                    UserValidationKeyDialog.ShowNotSubscribedToRenneToDialog();
                }
            }
            else
            {
                TryStartNewGame(null);
            }
        }
    }

    protected override bool ClickOnMainButton(bool fromEnterKey, bool isCtrlKeyPressed = false)
    {
        // The base handles the click first; when it does not and the game has ended in replay, the
        // click moves to the next replay round.
        bool res = base.ClickOnMainButton(fromEnterKey, isCtrlKeyPressed);
        if (!res)
        {
            if ((TrainingManager.State == State.GAME_ENDED) && IsInReplay)
            {
                GoToNextReplayRound();
                res = true;
            }
        }

        return res;
    }
        
    protected void TournamentSessionGameEndedMainButtonClicked()
    {
        // At the last game, online sessions ask to play another online game and offline sessions
        // quit; otherwise the next game is proposed.
        if (TournamentDataHandler.ReachedLastGame)
        {
            if (TournamentDataHandler.IsOnlineGame)
            {
                AskPlayAnotherOnlineGame();
            }
            else
            {
                TryToQuit(false);
            }
        }
        else
        {
            ClickOnPlayNextGameButton();
        }
    }

    protected virtual Dictionary<int, TournamentGameRoundResultJson> TournamentGameRoundResultJsons
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return null;
        }
    }

    private void AskPlayAnotherOnlineGame()
    {
        string message = "Voulez-vous jouer une autre partie en ligne\u00A0?";
        BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, message, "ask_play_another_online_game_dialog");
        dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Annuler", null);
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Jouer", () =>
        {
            // Playing again sets the flag that shows the online games list, then closes the page.
            DisplayOnlineGamesWhenAppearing = true;
            ClosePage();
        });
        ShowDialog(dialog);
    }
        
    private void ClickOnPlayNextGameButton()
    {
        string message = "Voulez-vous jouer la partie suivante (partie " + (TournamentDataHandler.CurrentPlayedSessionGameNum + 1) + ")\u00A0?";
        BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, message, "ask_play_next_game_dialog");
        dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Annuler", null);
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Jouer", StartNextTournamentGame);
        ShowDialog(dialog);
        Logger.Log("Ask play next game (n°" + (TournamentDataHandler.CurrentPlayedSessionGameNum + 1) + ")");
    }

    private void StartNextTournamentGame()
    {
        // The number comes from the last ended game plus one, not from the current game.
        TournamentDataHandler.CurrentPlayedSessionGameNum = TournamentDataHandler.LastEndedGameNum + 1;
        Logger.Log("Start next tournament game (CurrentPlayedGameNum = " + TournamentDataHandler.CurrentPlayedSessionGameNum + ")");
            
        StartNewGame(false, TournamentDataHandler.CurrentDrivenGame);
            
        UpdateCheckWordButtonImage();
        UpdateWindowTitle();
    }

    private static string RestartGameButtonNextFreeGameText
    {
        get
        {
            if (SecurityTool.StillFreeGamesToPlay)
            {
                return "Voulez-vous jouer la partie d'essai suivante (partie n°" + SecurityTool.FreeGameToPlayNum + ")\u00A0?";
            }

            return "Vous avez joué les 10 parties d'essai. Prenez votre licence auprès de l'Union Lexica pour jouer sans limite avec TalreLia !";
        }
    }

    protected override void UpdateTimerLayout()
    {
        base.UpdateTimerLayout();

        if (!StoredTimeSettings.IsChronoEnabled)
        {
            SetTimerViewVisible(false);
        }
    }

    public string GetCurrentDrivenGameFilepath(bool includeMarker)
    {
        // The driven game's path comes first, then the just-ended record with the optional marker,
        // else null.
        if (DrivenGame != null)
        {
            return DrivenGame.GameFilePath;
        }

        if (StoredEndGameRelativeFilePath != null)
        {
            return (includeMarker ? DRIVEN_GAME_JUST_ENDED_MARKER : "") + StoredEndGameRelativeFilePath;
        }

        return null;
    }

    public bool IsCurrentDrivenGamePathRelative()
    {
        // True when no driven game is played.
        return (DrivenGame == null) || DrivenGame.IsPathRelative;
    }

    protected void ShowSetHandLettersDialog()
    {
        SetHandDialog dialog = SetHandDialog.NewInstance(this, BaseHandLetters);
        ShowDialog(dialog);

        if (CanExplanationDialogBeShowed(ExplanationDialogType.SET_TRAINING_HAND_DIALOG))
        {
            ExplainGenerateHandAndRejectLettersDialog dialog2 = ExplainGenerateHandAndRejectLettersDialog.NewInstance();
            dialog2.SetButton(BaseAskDialog.ButtonType.POSITIVE, "OK", null);
            ShowDialog(dialog2);
        }
    }

    /// <summary>
    /// Fills the hand with the user's chosen letters and moves on; at the third move an explanation
    /// about cancelling a round is offered.
    /// </summary>
    public void StartNextRoundWithLetters(HandLetters newHandLetters, bool areAllLettersRejected)
    {
        AreAllLettersRejected = areAllLettersRejected;
        FillHand(newHandLetters);
        GoToNextStep(-1);

        if ((Board.MovesNumber == 3) && CanExplanationDialogBeShowed(ExplanationDialogType.CANCEL_CURRENT_ROUND_DIALOG))
        {
            BaseAskDialog dialog = SimpleAskDialog.NewInstanceDontShowAgain(
                this, "Si vous vous êtes trompé dans le tirage, vous pouvez à tout moment //annuler le coup depuis le menu//.",
                ExplanationDialogType.CANCEL_CURRENT_ROUND_DIALOG, "cancel_round_explanation_dialog");
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "OK", null);
            ShowDialog(dialog);
        }
    }

    public void TryInsertWordJokerBack()
    {
        if (StoredIsJokerGame)
        {
            ChangeChosenWord(GetChangeLetterForJokerWordIndex());
        }
    }

    public void UpdateAfterLoadGame<Smr>(TrainingGameStorage<Smr> trainingGameStorage) where Smr : StoredMoveResult
    {
        CreateHandLettersLayout(HandLetters.MaxLettersNumber);
        // User word indices of 1000 or more are passed as -1; a chosen word index above 0 toggles
        // the list, and the training manager is initialized last.
        UpdateNewMoveUi(null, trainingGameStorage.UserWordIndex < 1000 ? trainingGameStorage.UserWordIndex : -1, true);
        if (trainingGameStorage.LastHistoryMoveChosenWordIndex > 0)
        {
            ClickOnHideShowListButton();
        }

        UpdateScoreBarVisibility();
        UpdateAboveHandReliquate();

        InitTrainingManager();
    }

    /// <summary>
    /// Restores the score and last solutions. Tournament sessions take the driven game from the
    /// tournament data; a marked path becomes the just-ended record without loading; any other path
    /// is loaded with error handling whose fallback starts a new game, a trial game for
    /// unsubscribed players.
    /// </summary>
    public void LoadGame(int userScore, int userWordIndex, string gameFilePath, bool isPathRelative)
    {
        UserScore = userScore;

        MoveResult lastMoveResult = Board.WordsHistory.LastMoveResult;
        if (lastMoveResult != null)
        {
            BestWordsForCurrentMove = lastMoveResult.SolutionsList;
        }

        if (IsTournamentSession)
        {
            DrivenGame = TournamentDataHandler.CurrentDrivenGame;
            ResetRoundVocLevel();
        }
        else if (gameFilePath != null)
        {
            if (gameFilePath.Contains(DRIVEN_GAME_JUST_ENDED_MARKER))
            {
                StoredEndGameRelativeFilePath = gameFilePath.Substring(1);
            }
            else
            {
                DrivenGame = LoadDrivenGameWithError(gameFilePath, isPathRelative, () =>
                {
                    StartNewGame(false, SecurityTool.IsUnsubscribedPlayer ? FreeDrivenGameToPlay : null);
                });
                ResetRoundVocLevel();
            }
        }
    }

    public override bool KeyPressed(KeyPressedType key, bool isShiftKeyPressed, bool isCtrlKeyPressed)
    {
        // The base handles keys first; only unhandled keys are processed here.
        bool res = base.KeyPressed(key, isShiftKeyPressed, isCtrlKeyPressed);
        if (!res)
        {
            switch (key)
            {
                case KeyPressedType.F8:
                    if (CanPauseGame && (!IsInOnlineMode || IsClientConnected))
                    {
                        PauseResumeGame(false);
                    }
                    break;
                case KeyPressedType.UP_ARROW:
                    if (!IsDialogDisplayed && !IsSomeMenuDisplayed && IsInReplay && IsReplayWordsListVisible && !IsEnteringTchatMessage)
                    {
                        SelectReplayAboveWord();
                    }

                    break;
                case KeyPressedType.DOWN_ARROW:
                    if (!IsDialogDisplayed && !IsSomeMenuDisplayed && IsInReplay && IsReplayWordsListVisible && !IsEnteringTchatMessage)
                    {
                        SelectReplayBelowWord();
                    }

                    break;
                case KeyPressedType.TAB:
                    if (!IsDialogDisplayed && !IsGameInPause && !IsSomeMenuDisplayed)
                    {
                        // Tab lays saved word 0 when a round runs, or between duplicate tournament
                        // rounds, with no word entered and a non-empty saved list; focus is
                        // removed 100 ms later in every case.
                        if ((TrainingManager.IsRoundRunning || IsDuplicateTournamentMode && TrainingManager.IsBetweenTwoRounds) && (TrainingManager.CurrentWord == null) &&
                            !GetUserWordsListAdapter().IsSolutionsListEmpty && !IsEnteringTchatMessage)
                        {
                            TryManuallySelectStoredWord(0, false);
                        }
                    }

                    DelayTool.DelayUiThreadAction(100, RemoveFocus);
                    break;
            }
        }

        return res;
    }

    /// <summary>
    /// Moves the selection up and stops at the first word; focus is removed, and again 100 ms later
    /// on Windows.
    /// </summary>
    private void SelectReplayAboveWord()
    {
        int selectedItemIndex = GetAdapter().SelectedItemIndex;
        if (selectedItemIndex > 0)
        {
            ChangeChosenWord(selectedItemIndex - 1);
        }
        
        RemoveFocus();
        if (PlatformTool.IsWindows)
        {
            DelayTool.DelayUiThreadAction(100, RemoveFocus);
        }
    }

    private void SelectReplayBelowWord()
    {
        int selectedItemIndex = GetAdapter().SelectedItemIndex;
        if (selectedItemIndex < GetAdapter().Count - 1)
        {
            ChangeChosenWord(selectedItemIndex + 1);
        }

        RemoveFocus();
        if (PlatformTool.IsWindows)
        {
            DelayTool.DelayUiThreadAction(100, RemoveFocus);
        }
    }

    /// <summary>
    /// Pausing and skipping rounds are never allowed online; in tournament sessions only when the
    /// tournament allows them.
    /// </summary>
    private static bool IsPauseAuthorized => !IsInOnlineMode && (!IsTournamentSession || TournamentDataHandler.IsPauseAuthorized);
    protected static bool IsRoundSkipAuthorized => !IsInOnlineMode && (!IsTournamentSession || TournamentDataHandler.IsRoundSkipAuthorized);

    /// <summary>
    /// Saves the current word in the user's list. A temporary entry is dropped first: the one equal
    /// to the non-optimized word, or the first when none matches. The word gets the highest weight
    /// plus one, 1 on an empty list; weights 3 and 1 give 4. An equal entry already saved is
    /// replaced with a toast, the list is resorted and nothing stays selected.
    /// </summary>
    protected virtual void SaveCurrentUserWord(TrainingManager.UpdateWordType updateWordType = TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, NewWord nonOptimizedWord = null, bool removeWordFromBoard = true)
    {
        NewWord userMove = TrainingManager.CurrentWord;
        AssertTool.AssertNotNull(userMove);

        var solutionsList = GetAdapter().Solutions;
        if (IsTemporaryWordInWordsList)
        {
            nonOptimizedWord = nonOptimizedWord ?? userMove;
            int pos = solutionsList.IndexOf(nonOptimizedWord);
            if (solutionsList.Any())
            {
                solutionsList.RemoveAt(pos == -1 ? 0 : pos);
            }
        }

        int maxWeight = solutionsList.Select(weightedSolution => weightedSolution.Weight).Prepend(0).Max();
        if (solutionsList.Contains(userMove))
        {
            int pos = solutionsList.IndexOf(userMove);
            solutionsList.RemoveAt(pos);
            ShowToast("Ce mot était déjà sauvegardé");
        }

        solutionsList.Add(userMove, maxWeight + 1);
        solutionsList.Sort();
        UserWordsListSource wordsListAdapter = CreateUserWordsListAdapter(solutionsList, false);
        SetItemsSource(wordsListAdapter);
        wordsListAdapter.SelectedItemIndex = -1;

        if (removeWordFromBoard)
        {
            ClickOnTakeBackAllLettersButton(null, updateWordType, true);
        }
        UpdateValidateButtonState();
    }

    public void RemoveStoredWordAt(int index, bool stillHasTemporaryUserWord)
    {
        // Validate button and board score are refreshed after the removal.
        RemoveWordAt(index, stillHasTemporaryUserWord);
        UpdateValidateButtonState();
        UpdateWordBoardScore();
        if (IsShowingBubble(BubbleStep.SAVED_WORD))
        {
            TryDismissBubble();
        }
    }

    /// <summary>
    /// Pauses the game and shows an error whose OK closes the page in a tournament session or
    /// starts a new game elsewhere.
    /// </summary>
    public void ProblemWhileSearchingDrivenWord()
    {
        if (!IsGameInPause)
        {
            PauseResumeGame(false);
        }

        string displayedMessage = "Un problème est survenu, " + (IsTournamentSession ? "veuillez contacter l'organisateur du tournoi." : "la partie va malheureusement être annulée.\n\nContactez support@mail.example si le problème persiste.");
        BaseOkDialog dialog = BaseOkDialog.NewInstance(this, displayedMessage, "problem_while_searching_driven_word_dialog", false);
        dialog.SetOkRunnable(() =>
        {
            dialog.Dismiss(null);
            if (IsTournamentSession)
            {
                ClosePage();
            }
            else
            {
                StartNewGame(true, SecurityTool.IsUnsubscribedPlayer ? FreeDrivenGameToPlay : null);
            }
        }, "OK");
        ShowDialog(dialog);
    }

    /// <summary>
    /// Counts score changes from index 0 to userWordIndex. Example: points 50, 50, 42, 42, 30 with
    /// index 3 change once at index 2, so 1 is returned.
    /// </summary>
    protected static int GetBestScoreIndex(SolutionsList bestWords, int userWordIndex)
    {
        int maxScore = bestWords.Get(0).Points;
        int pos = 0;
        for (int wordIndex = 0; wordIndex <= userWordIndex; wordIndex++)
        {
            NewWord word = bestWords.Get(wordIndex);
            if (maxScore != word.Points)
            {
                pos++;
                maxScore = word.Points;
            }
        }
        return pos;
    }

    /// <summary>
    /// For each letter a joker stood for, the remaining pool is checked: found letters are removed
    /// from it, missing ones counted. jokersNumber is jokers in the full set minus those still in
    /// the pull, so with one joker played the message reads "Le 1er joker"; two missing letters
    /// give the plural message. The toast waits 3500 ms when delayed.
    /// </summary>
    protected void HandleLostJokerMessage(NewWord newWord, bool delayToast = false)
    {
        if (!TrainingManager.IsGameEnded)
        {
            List<char> replacementLetters = newWord.JokerReplacementLetters;
            List<char> stillLetters = BoardPage.GetStillLettersPullRoundEnded(Board, BaseHandLetters);
            int delayedLettersCount = 0;
            foreach (char letter in replacementLetters)
            {
                if (stillLetters.Contains(letter))
                {
                    stillLetters.Remove(letter);
                }
                else
                {
                    delayedLettersCount++;
                }
            }

            if (delayedLettersCount > 0)
            {
                int jokersNumber = BaseLettersPull.GetNumberOf(' ') - BaseLettersPull.GetLettersPull(Board).Count(c => c == ' ');
                string message = delayedLettersCount > 1 ? "Les 2 jokers n'ont pas pu être remplacés" : 
                    "Le " + jokersNumber + GetTermination(jokersNumber) + " joker n'a pas pu être remplacé";
                DelayTool.DelayToast(this, delayToast ? 3500 : 0, message, !ScreenTool.IsTinyScreen());
            }
        }
    }

    protected static string GetTermination(int number)
    {
        // Returns "er" for 1, "ème" for every other number.
        return number == 1 ? "er" : "ème";
    }

    protected string GetFoundTopsNumberString()
    {
        int roundNum = TrainingImpl.GetPlayedRoundsNumber();
        int foundTopsNumber = TrainingImpl.GetFoundTopsNumber();
        bool plural = foundTopsNumber > 1;
        // Example: 7 tops in 20 rounds shows 35 percent with no decimal.
        return "Vous avez trouvé //" + foundTopsNumber + "// top" + (plural ? "s" : "") +
               " sur " + roundNum + 
               " (//" + FormatFloatToPercent(((float)foundTopsNumber * 100) / roundNum, 0) + "//).";
    }

    protected string GetFoundScrabblesNumberString()
    {
        // The 7-letter line mentions the length only when longer words are allowed; then one line
        // follows for each length from 8 to the maximum.
        string textStr = GetFoundScrabblesByLettersNumberString(7, CanPutMoreThan7LettersWords);
        for (int lettersNumber = 8; lettersNumber <= StoredMaxPlayedLettersNumber; lettersNumber++)
        {
            textStr += "\n" + GetFoundScrabblesByLettersNumberString(lettersNumber, true);
        }

        return textStr;
    }

    private string GetFoundScrabblesByLettersNumberString(int lettersNumber, bool includeLettersNumberInText)
    {
        string foundScrabblesNumberString;
        int totalScrabblesNumber = TrainingImpl.GetTotalScrabblesNumber(lettersNumber);
        // With no scrabble of that length a plain sentence is returned and no percentage is
        // computed.
        if (totalScrabblesNumber > 0)
        {
            int foundScrabblesNumber = TrainingImpl.GetFoundScrabblesNumber(lettersNumber);
            bool plural = foundScrabblesNumber > 1;
            foundScrabblesNumberString = "Vous avez trouvé //" + foundScrabblesNumber + "// scrabble" + (plural ? "s" : "") +
                                         (includeLettersNumberInText ? " de " + lettersNumber + " lettres" : "") + " sur " +
                                         totalScrabblesNumber + 
                                         " (//" + FormatFloatToPercent(((float)foundScrabblesNumber * 100) / totalScrabblesNumber, 0) + "//).";
        }
        else
        {
            foundScrabblesNumberString = "Il n'y a eu aucun scrabble" + (includeLettersNumberInText ? " de " + lettersNumber + " lettres" : "") + ".";
        }

        return foundScrabblesNumberString;
    }

    /// <summary>
    /// Tournament sessions only, and for online games only after the game has ended.
    /// </summary>
    private bool ShouldDisplaySeeResultsButton => IsTournamentSession && (!TournamentDataHandler.IsOnlineGame || TrainingManager.IsGameEnded);

    private int SendRoundResultRetriesCount { get; set; }

    /// <summary>
    /// First failure (attempt 1) waits 1000 ms and resends, the second 2000 and the third 4000; at
    /// the fourth the count is 3, not below 3, so the game pauses, the count resets and a dialog
    /// whose button closes the page is shown.
    /// </summary>
    public void SendRoundResultFailed(string errorMessage)
    {
        var currentAttempt = SendRoundResultRetriesCount + 1;
        var maxRetriesNumber = SendRoundResultRetryDelaysMs.Length;
        if (SendRoundResultRetriesCount < maxRetriesNumber)
        {
            int retryDelayMs = SendRoundResultRetryDelaysMs[SendRoundResultRetriesCount];
            SendRoundResultRetriesCount++;
            Logger.Log("SendRoundResultFailed (attempt " + currentAttempt + "/" + (maxRetriesNumber + 1) + "): " + errorMessage + " | retry_in_ms=" + retryDelayMs);
            DelayTool.DelayUiThreadAction(retryDelayMs, () =>
            {
                SendTournamentRoundResult(false);
            });
        }
        else
        {
            if (!IsGameInPause)
            {
                PauseResumeGame(false);
            }

            Logger.Log("SendRoundResultFailed (attempt " + currentAttempt + "/" + (maxRetriesNumber + 1) + "): " + errorMessage + " | no_retry_left");
            SendRoundResultRetriesCount = 0;
            BaseOkDialog dialog = BaseOkDialog.NewInstance(this, "Le résultat du coup n'a pas pu être envoyé au serveur après plusieurs tentatives.\n" +
                                                                 "Erreur : " + errorMessage, "send_round_result_error_dialog", false);
            dialog.SetOkRunnable(ClosePage, "Quitter la partie");
            ShowDialog(dialog);
        }
    }

    public void SendRoundResultSuccessed()
    {
        // A success resets the retry count before the next step.
        SendRoundResultRetriesCount = 0;
        SendRoundResultSuccessedAction();
    }

    protected virtual void SendRoundResultSuccessedAction()
    {
        // The last round's result is sent once the game has ended: no next step follows it.
        if (!TrainingManager.IsGameEnded)
        {
            GoToNextStep(-1);
        }
    }

    protected override BubbleStep? ClickOnBubble(string bubbleText)
    {
        // Marks as done the bubble the base reports as clicked; validating either word-validated
        // bubble marks both, and some steps chain to the next bubble.
        var currentBubbleStep = base.ClickOnBubble(bubbleText);
        switch (currentBubbleStep)
        {
            case BubbleStep.BEST_WORDS_LIST:
                BubbleHasBeenValidated(BubbleStep.BEST_WORDS_LIST);
                TryDisplayNextRoundBubble();
                break;
            case BubbleStep.BEST_WORDS_LIST_EXPANDED:
                BubbleHasBeenValidated(BubbleStep.BEST_WORDS_LIST_EXPANDED);
                TryDisplayNextRoundBubble();
                break;
            case BubbleStep.GO_TO_NEXT_ROUND:
                BubbleHasBeenValidated(BubbleStep.GO_TO_NEXT_ROUND);
                break;
            case BubbleStep.SAVE_WORD:
                BubbleHasBeenValidated(BubbleStep.SAVE_WORD);
                break;
            case BubbleStep.SAVED_WORD:
                BubbleHasBeenValidated(BubbleStep.SAVED_WORD);
                break;
            case BubbleStep.INVALID_WORD_VALIDATED:
                BubbleHasBeenValidated(BubbleStep.INVALID_WORD_VALIDATED);
                BubbleHasBeenValidated(BubbleStep.VALID_WORD_VALIDATED);
                TryDisplayDisplayCluesListBubble();
                break;
            case BubbleStep.VALID_WORD_VALIDATED:
                BubbleHasBeenValidated(BubbleStep.VALID_WORD_VALIDATED);
                BubbleHasBeenValidated(BubbleStep.INVALID_WORD_VALIDATED);
                TryDisplayDisplayCluesListBubble();
                break;
            case BubbleStep.TOPPING_ROUND_ENDED:
                BubbleHasBeenValidated(BubbleStep.TOPPING_ROUND_ENDED);
                TryDisplayToppingTalreLiaExplanationBubble();
                break;
            case BubbleStep.REPLAY_HIDE_LIST:
                BubbleHasBeenValidated(BubbleStep.REPLAY_HIDE_LIST);
                break;
            case BubbleStep.DISPLAY_CLUES_LIST:
                BubbleHasBeenValidated(BubbleStep.DISPLAY_CLUES_LIST);
                break;
            case BubbleStep.CLUES:
                BubbleHasBeenValidated(BubbleStep.CLUES);
                break;
        }

        return currentBubbleStep;
    }

    protected override void TryShowFirstBubble(bool forceDisplay = false)
    {
        // Non-desktop platforms get the insert-word help dialog; the alerts bubble on the timer is
        // marked done right after display so it appears once.
        if (!PlatformTool.IsDesktop)
        {
            TryDisplayInsertWordDialog();
        }

        if (!ShouldSelectLetters && CanDisplayBubble(BubbleStep.ALERTS, forceDisplay))
        {
            string explanation = (IsDuplicateTournamentMode ? "La partie" : "Le chronomètre")
                                 + " débutera dès que vous appuierez sur "
                                 + (PlatformTool.IsDesktop ? "la touche 'entrée' ou sur " : "")
                                 + "le bouton en bas à droite"
                                 + (IsDuplicateTournamentMode ? "" : ". Des //alertes sonores// vous avertiront lorsque le temps sera bientôt écoulé.");
            DisplayBubble(
                BubbleStep.ALERTS,
                (View)TimerView,
                BubblePosition.ABOVE,
                BasePage.ScreenTool.IsLandscape() ? BubbleAlignPosition.LEFT : BubbleAlignPosition.CENTER,
                explanation,
                BasePage.ScreenTool.IsLandscape() ? BubbleHeightType.TINY : BubbleHeightType.MEDIUM);

            BubbleHasBeenValidated(BubbleStep.ALERTS);
        }
    }

    /// <summary>
    /// Example, not tiny with 3 buttons: width 65, paddings 12, height needed 207. With 180
    /// available: width (180 - 12) / 3 = 56, margin 2. With 250: width 65, margin 4 and a new need
    /// of 3 × 65 + 24 = 219; 31 remains, so alignRight if that is at least the button height. Below
    /// 219 the margin falls to 2.
    /// </summary>
    public static ControlButtonsLayout GetControlButtonsLayoutValues()
    {
        var availableHeight = LayoutTool.GetAvailableHeightForButtons();
        bool tinyScreen = BasePage.ScreenTool.IsTinyScreen();

        int actionButtonsNumber = RightActionButtonsNumber;

        double prevWidth = tinyScreen ? 55 : 65;
        double paddings = 2 * 2 * actionButtonsNumber;
        double heightNeeded = actionButtonsNumber * prevWidth + paddings;
        int buttonsWidth;
        int buttonsMargin;
        int buttonsHeight;
        bool alignRight = false;
        if (availableHeight < heightNeeded)
        {
            buttonsWidth = (int)((availableHeight - paddings) / actionButtonsNumber);
            buttonsMargin = 2;
            buttonsHeight = (int)(buttonsWidth * LayoutTool.GetControlButtonsScale());
        }
        else
        {
            buttonsWidth = (int)prevWidth;
            buttonsMargin = 4;

            heightNeeded = 3 * prevWidth + 6 * buttonsMargin;
            buttonsHeight = (int)(buttonsWidth * LayoutTool.GetControlButtonsScale());
            if (availableHeight < heightNeeded)
            {
                buttonsMargin = 2;
            }
            else
            {
                if (availableHeight - heightNeeded >= buttonsHeight)
                {
                    alignRight = true;
                }
            }
        }

        return new ControlButtonsLayout(buttonsHeight, buttonsWidth, buttonsMargin, alignRight);
    }

    private void TryDisplayInsertWordDialog()
    {
        if (CanDisplayBubble(BubbleStep.INSERT_WORD, false))
        {
            ShowDialog(InsertWordHelpDialog.NewInstance());
        }
    }

    protected void TryDisplayNextRoundBubble(bool forceDisplay = false)
    {
        // Not shown in duplicate tournament mode, where rounds advance without the player.
        if (CanDisplayBubble(BubbleStep.GO_TO_NEXT_ROUND, forceDisplay) && !IsDuplicateTournamentMode)
        {
            DisplayBubble(BubbleStep.GO_TO_NEXT_ROUND, MainButton, BubblePosition.ABOVE, BubbleAlignPosition.RIGHT,
                "Passez au coup suivant en cliquant ici" + (PlatformTool.IsDesktop ? " ou sur la touche 'entrée' de votre clavier" : ""),
                BubbleHeightType.VERY_TINY);
        }
    }

    protected virtual void TryDisplayDisplayCluesListBubble(bool forceDisplay = false) { }
}
