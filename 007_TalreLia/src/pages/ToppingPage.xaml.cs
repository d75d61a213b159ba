/*
 * Runs topping training on a board page: the player enters words during a round, and the page
 * rates them against the best words for the move, keeps an averaged score or time, and stores the
 * game result. Init picks a tournament or a normal ITopping implementation before base
 * initialization, and the base class reaches it through GetImpl and StoredMovesHistory.
 * ShowResults is where control splits after a submission: IsEndingRound selects either settling
 * the round, by choosing which word counts or finalizing it with zero points and an optional
 * penalty, or checking one word in mid-round. Behaviour depends on the static ToppingModePerf,
 * read from preferences in InitPerfVars, and on IsTalreLiaTopping: TalreLia topping shows an
 * averaged point score, while classic topping shows times and allows clues. The static layout
 * helpers take an IToppingAndClassicLayout, so other pages implementing it can share the same
 * setup.
 */
using TalreLia.drivengame;
using System;
using System.Collections.Generic;
using TalreLia.board;
using TalreLia.dialogs;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;
using Newtonsoft.Json;
using Color = Microsoft.Maui.Graphics.Color;
using Colors = Microsoft.Maui.Graphics.Colors;
using TalreLia.game;
using TalreLia.ToppingTournament;
using static TalreLia.board.TrainingManager;
using static TalreLia.pages.BoardPage;
using TalreLia.pagesimpl;
using TalreLia.tools;
using TalreLia.utils;
using TimeUtils = TalreLia.utils.TimeUtils;
using TrainingManager = TalreLia.board.TrainingManager;
using TalreLia.uiutils;
using TalreLia.utils.bubble;
using static TalreLia.tools.LayoutTool;

namespace TalreLia.pages;

public partial class ToppingPage : TrainingPage, IToppingAndClassicLayout
{
    public ToppingPage() => InitializeComponent();

    protected override void DoOrCancelTutoPrefsUpdate()
    {
        base.DoOrCancelTutoPrefsUpdate();
        if (IsTalreLiaTopping)
        {
            // Completing the TalreLia tutorial also marks the classic topping tutorial as done.
            PreferencesHelper.StoreBooleanInPrefs("BUBBLES_EXPLANATION_CLASSIC_TOPPING_OK_KEY", true);
        }
    }

    /// <summary>
    /// Clears the tutorial flags of both topping modes and does not call base, so the bubbles
    /// replay whichever mode is played next.
    /// </summary>
    protected override void DoTutoAgainPrefsUpdate()
    {
        PreferencesHelper.RemoveKeys("BUBBLES_EXPLANATION_TALRELIA_TOPPING_OK_KEY");
        PreferencesHelper.RemoveKeys("BUBBLES_EXPLANATION_CLASSIC_TOPPING_OK_KEY");
    }

    public override void Init(bool isFirstInit)
    {
        // Assigned before base.Init so that anything reading GetImpl or StoredMovesHistory during
        // base initialization sees the chosen implementation; a tournament session gets the
        // tournament variant.
        ToppingImpl = IsTournamentSession ? new TournamentTopping(this) : new NormalTopping(this);
        // Control buttons start hidden; StartUserPlay shows them again, subject to
        // CanDisplayHandLettersTopControlButtons.
        HandleToppingControlButtonsLayoutVisibility(false);
        base.Init(isFirstInit);
        InitTournamentTimeInfoLabel();
        InitClueButtonsLayout();
        InitMoveResultLayout(this);
        InitBestAndLastEnteredWordLayout(this);
        // The best word layout takes its list style or its framed style from
        // IsTemporaryWordInWordsList.
        SwitchBestWordLayoutStyle(this, IsTemporaryWordInWordsList);
        InitOnlineModeLayout();
    }

    /// <summary>
    /// Holds null until Init runs, so any member that forwards to it must not be used before Init.
    /// </summary>
    private ITopping ToppingImpl { get; set; } = null!;
    protected override IBoard GetImpl => ToppingImpl;
    public override IBaseMovesHistory StoredMovesHistory => ToppingImpl.StoredMovesHistory;
    protected override TrainingMode CurrentTrainingMode => TrainingMode.TOPPING;
    /// <summary>
    /// Any mode other than CLASSIC maps to the TalreLia variant, here and in the two properties
    /// below.
    /// </summary>
    protected override PreciseTrainingMode PreciseTrainingMode => StoredToppingMode == ToppingMode.CLASSIC ? PreciseTrainingMode.CLASSIC_TOPPING : PreciseTrainingMode.TALRELIA_TOPPING;
    protected override BubbleType CurrentBubbleType => StoredToppingMode == ToppingMode.CLASSIC ? BubbleType.CLASSIC_TOPPING : BubbleType.TALRELIA_TOPPING;
    /// <summary>
    /// Preference key marking the tutorial as seen for the current mode; DoTutoAgainPrefsUpdate
    /// removes both possible keys.
    /// </summary>
    protected override string GetBubbleExplanationKey => StoredToppingMode == ToppingMode.CLASSIC ? "BUBBLES_EXPLANATION_CLASSIC_TOPPING_OK_KEY" : "BUBBLES_EXPLANATION_TALRELIA_TOPPING_OK_KEY";
    protected override string TrainingModeIdentifierLogEvent => "topping";
    protected override string PulledLettersNumberKey => "topping_pulled_letters_numbers_key";
    protected override string MaxPlayedLettersNumberKey => "topping_max_played_letters_numbers_key";
    protected override string ScrabbleBonusValuesKey => "topping_scrabble_bonus_values_key";
    protected override string IsJokerGameKey => "topping_is_joker_game_key";
    protected override string CustomGamePulledLettersNumberKey => "topping_custom_game_pulled_letters_numbers_key";
    protected override string CustomGameMaxPlayedLettersNumberKey => "topping_custom_game_max_played_letters_numbers_key";
    protected override string CustomGameScrabbleBonusValuesKey => "topping_custom_game_scrabble_bonus_values_key";
    protected override string RoundTimeKey => "topping_round_time_key";
    protected override string IsChronoEnabledKey => "topping_is_chrono_enabled_key";
    protected override string CustomTimeSettingsTimeKey => "topping_custom_game_round_time_key";
    protected override string CustomTimeSettingsIsChronoEnabledKey => "topping_custom_game_is_chrono_enabled_key";
    protected override string AlarmTimeKey => "topping_alarm_time_key";
    protected override string IsFirstAlarmEnabledKey => "topping_is_first_alarm_enabled_key";
    protected override string IsSecondAlarmEnabledKey => "topping_is_second_alarm_enabled_key";
    protected override string CustomAlarmTimeKey => "topping_custom_alarm_time_key";
    protected override string CustomIsFirstAlarmEnabledKey => "topping_custom_is_first_alarm_enabled_key";
    protected override string CustomIsSecondAlarmEnabledKey => "topping_custom_is_second_alarm_enabled_key";
    protected override string OdsNumKey => Keys.ToppingOdsNumKey;
    protected override string VocLevelKey => "topping_voc_level_key";
    private static string ToppingModeKey => "topping_mode_key";
    /// <summary>
    /// Stored in seconds; the default of 0 means no penalty outside tournaments.
    /// </summary>
    private static string TopNotFoundPenaltySecKey => "topping_top_not_found_penalty_sec_key";
    protected override string StoreGameFileModeText => "Topping";
    /// <summary>
    /// The text kept with the game file is the average score for TalreLia topping and the average
    /// time per round for classic topping.
    /// </summary>
    protected override string ScoreDetailsTextFile => IsTalreLiaTopping ? FormatFloatScore(UserAverageToppingScore) : TimeTool.FormatMsToSecondsAndDs(UserAverageTimeMs);
    protected override string NotificationSubtitle => "Partie de topping";
    protected override bool IsWordsListExpandedOrVisible => true;

    /// <summary>
    /// Static, so every page instance and any class reading StoredToppingMode sees the same mode;
    /// it changes only when InitPerfVars runs.
    /// </summary>
    private static ToppingMode ToppingModePerf { get; set; }
    public static ToppingMode StoredToppingMode => ToppingModePerf;
    /// <summary>
    /// A tournament applies the penalty of the player's division.
    /// </summary>
    private static int StoredTopNotFoundPenaltySec => IsTournamentSession ? TournamentDataHandler!.NotFoundTopPenaltySec : PreferencesHelper.GetIntFromPrefs(TopNotFoundPenaltySecKey, 0);
    /// <summary>
    /// Any positive value enables the penalty; the preference default of 0 disables it outside
    /// tournaments.
    /// </summary>
    public static bool IsStoredTopNotFoundPenaltyEnabled => StoredTopNotFoundPenaltySec > 0;

    /// <summary>
    /// Sum of the points of the rounds played: the top (100), its bonus (200 less 40 a clue) and
    /// the seconds left out of 180.
    /// </summary>
    public float ToppingScore { get; set; }
    /// <summary>
    /// The best a round can give: the top found without clue in no time.
    /// </summary>
    public static int MaxAverageScore => 100 + 200 + 180;
    private int PlayedRoundsNumber => ToppingImpl.GetPlayedRoundsNumber();
    /// <summary>
    /// Zero rounds gives 0 instead of dividing by zero. Example: ToppingScore 900 over 3 rounds
    /// gives 300, which ComputeScoreViewLayoutScale turns into 300 / 480 = 0.625.
    /// </summary>
    private float UserAverageToppingScore => PlayedRoundsNumber > 0 ? ToppingScore / PlayedRoundsNumber : 0;
    /// <summary>
    /// Each round counts its spent time plus its penalties converted from seconds, so a 20000 ms
    /// round with 10 s of penalties adds 30000 ms.
    /// </summary>
    private int UserTotalTimeMs => ToppingStoredMovesHistory.Sum(storedMoveResult => storedMoveResult.SpentTimeMs + storedMoveResult.PenaltiesTotalTimeSec * 1000);
    /// <summary>
    /// Integer division truncates: 70001 ms over 2 rounds gives 35000 ms.
    /// </summary>
    public int UserAverageTimeMs => PlayedRoundsNumber > 0 ? UserTotalTimeMs / PlayedRoundsNumber : 0;
    /// <summary>
    /// Read by ShowResults to choose between settling the round and checking a word entered
    /// mid-round.
    /// </summary>
    private bool IsEndingRound { get; set; }
    private int ClueNumberUsed => RevealedClues.Count;
    /// <summary>
    /// Clues are for the player of a running round, in classic topping.
    /// </summary>
    private bool CanDisplayClue => TrainingManager.IsRoundRunning && !IsTalreLiaTopping;
    public bool ShouldShowWordInfoIcon => true;
    /// <summary>
    /// Penalties of the game per penalty label, in number and in seconds.
    /// </summary>
    private Dictionary<string, int> PenaltiesTotalNumberDetail => Enum.GetValues<PenaltyType>().ToDictionary(PenaltyTypeHelper.GetLabel, ToppingStoredMovesHistory.GetPenaltiesTotalNumber);
    private Dictionary<string, int> PenaltiesTotalTimeSecDetail => Enum.GetValues<PenaltyType>().ToDictionary(PenaltyTypeHelper.GetLabel, ToppingStoredMovesHistory.GetPenaltiesTotalTimeSec);

    protected override void InitPerfVars()
    {
        base.InitPerfVars();
        // Mode is re-read on every perf init, so a mode changed in preferences applies from the
        // next init.
        ToppingModePerf = ToppingModeHelper.GetFromKey(PreferencesHelper.GetStringFromPrefs(ToppingModeKey, null));
    }

    protected override void InitTchatLayout(bool isFirstInit)
    {
        // Offline, on first init, the chat container is removed from its parent, which is cast to
        // Grid, and base setup is skipped; every other call goes to base.
        if (isFirstInit && !IsInOnlineMode)
        {
            ((Grid)TchatContainerGrid.Parent).Children.Remove(TchatContainerGrid);
            return;
        }

        base.InitTchatLayout(isFirstInit);
    }

    private void HandleToppingControlButtonsLayoutVisibility(bool setVisible)
    {
        // Visible only when requested and when the base page allows the top control buttons.
        ToppingControlButtonsLayout.IsVisible = setVisible && CanDisplayHandLettersTopControlButtons;
    }

    private void InitTournamentTimeInfoLabel()
    {
        // Average, penalty and total time labels show only when the normal chrono is hidden and a
        // chrono is running; otherwise the whole time layout is hidden.
        if (!ShowNormalChrono && StoredTimeSettings.IsChronoEnabled)
        {
            // Labels on Android are 2 units smaller than the score text size.
            double fontSize = GetUserScoreTextViewFontSize(ScreenTool.IsTinyScreen()) - (PlatformTool.IsAndroid ? 2 : 0);
            TournamentToppingAverageTimeTitleLabelVar.FontSize = fontSize;
            TournamentToppingPenaltyTimeTitleLabelVar.FontSize = fontSize;
            TournamentToppingTotalTimeTitleLabelVar.FontSize = fontSize;
            TournamentToppingAverageTimeLabelVar.FontSize = fontSize;
            TournamentToppingPenaltyTimeLabelVar.FontSize = fontSize;
            TournamentToppingTotalTimeLabelVar.FontSize = fontSize;
            // The same 5-unit gap after each title is given as padding on macOS and as margin
            // elsewhere.
            if (PlatformTool.IsMacOs)
            {
                TournamentToppingAverageTimeTitleLabelVar.Padding = new Thickness(0, 0, 5, 0);
                TournamentToppingPenaltyTimeTitleLabelVar.Padding = new Thickness(0, 0, 5, 0);
                TournamentToppingTotalTimeTitleLabelVar.Padding = new Thickness(0, 0, 5, 0);
            }
            else
            {
                TournamentToppingAverageTimeTitleLabelVar.Margin = new Thickness(0, 0, 5, 0);
                TournamentToppingPenaltyTimeTitleLabelVar.Margin = new Thickness(0, 0, 5, 0);
                TournamentToppingTotalTimeTitleLabelVar.Margin = new Thickness(0, 0, 5, 0);
            }

            // Penalty time row is hidden in online mode.
            ToppingPenaltyTimeLayoutVar.IsVisible = !IsInOnlineMode;
            UpdateTournamentTimeInfo();
        }
        else
        {
            TournamentToppingTimeInfoLayoutVar.IsVisible = false;
        }
    }

    protected override BaseDialog CreateRoadMapDialogInstance(string playerId)
    {
        // Desktop uses the topping road map offline and the battle road map online; other
        // platforms always use the mobile topping dialog. playerId is not used here.
        if (PlatformTool.IsDesktop)
        {
            if (!IsInOnlineMode)
            {
                return DesktopToppingRoadMapDialog.NewInstance(this, ToppingStoredMovesHistory);
            }

            return DesktopBattleRoadMapDialog.NewInstance(this, ToppingStoredMovesHistory);
        }

        return ToppingMobileRoadMapDialog.NewInstance(this, ToppingStoredMovesHistory);
    }

    private void InitClueButtonsLayout()
    {
        ClueButtonsLayout.Init();
    }

    protected override void UpdateControlButtonsWidth()
    {
        // Width is shared among 3 slots on desktop and 4 elsewhere, and four buttons get that
        // width. Example: a 260-wide area with a 10 horizontal margin on 4 slots gives (260 - 40)
        // / 4 = 55, capped to 50.
        int buttonsNumber = PlatformTool.IsDesktop ? 3 : 4;
        double givenWidth = (LayoutTool.GetControlsAreaWidthWithoutRightButtons() - HandControlButtonsMargin.HorizontalThickness * buttonsNumber) / buttonsNumber;
        double width = Math.Min(50, givenWidth);
        DisplayIndicesListButton.WidthRequest = width;
        SortLettersButton.WidthRequest = width;
        ShuffleLettersButton.WidthRequest = width;
        TakeBackLastLetterButton.WidthRequest = width;

        base.UpdateControlButtonsWidth();
    }

    /// <summary>
    /// Applies one of two styles. With the temporary word in the words list: transparent, no
    /// padding, height -1. Otherwise: a 90-high black block whose secondary-coloured word and score
    /// rows are inset by 1, leaving a black edge. The whole layout starts GONE.
    /// </summary>
    public static void InitMoveResultLayout(IToppingAndClassicLayout toppingAndClassicLayout)
    {
        SetLayoutVisibility(toppingAndClassicLayout.LastRoundResultLayout, VisibilityType.GONE);
        toppingAndClassicLayout.LastRoundResultLayout.Margin = toppingAndClassicLayout.IsTemporaryWordInWordsList ? new Thickness(3, 0) : Constants.toppingBestWordExpandedLayoutMargin;
        double layoutHeight = toppingAndClassicLayout.IsTemporaryWordInWordsList ? -1 : 90;
        toppingAndClassicLayout.LastRoundResultLayout.HeightRequest = layoutHeight; 
        toppingAndClassicLayout.LastRoundResultLayout.MinimumHeightRequest = layoutHeight;
        toppingAndClassicLayout.ToppingLastRoundWordLayout.Margin = toppingAndClassicLayout.IsTemporaryWordInWordsList ? new Thickness(0) : new Thickness(1, 1, 1, 0);
        toppingAndClassicLayout.ToppingLastRoundScoreLayout.Margin = toppingAndClassicLayout.IsTemporaryWordInWordsList ? new Thickness(0) : new Thickness(1, 0, 1, 1);
        toppingAndClassicLayout.ToppingLastRoundWordLayout.Padding = new Thickness(toppingAndClassicLayout.IsTemporaryWordInWordsList ? 0 : 3);
        toppingAndClassicLayout.ToppingLastRoundScoreLayout.Padding = new Thickness(toppingAndClassicLayout.IsTemporaryWordInWordsList ? 0 : 3);
        toppingAndClassicLayout.LastRoundResultLayout.BackgroundColor = toppingAndClassicLayout.IsTemporaryWordInWordsList ? Colors.Transparent : Colors.Black;
        toppingAndClassicLayout.ToppingLastRoundWordLayout.BackgroundColor = toppingAndClassicLayout.IsTemporaryWordInWordsList ? Colors.Transparent : BasePage.PlatformDependant.SecondaryColor;
        toppingAndClassicLayout.ToppingLastRoundScoreLayout.BackgroundColor = toppingAndClassicLayout.IsTemporaryWordInWordsList ? Colors.Transparent : BasePage.PlatformDependant.SecondaryColor;
        toppingAndClassicLayout.ClassicScoreResultLabel.FontSize = ToppingResultInfoFontSize;
        // Score info button can be null for a given layout; when present it shows only in TalreLia
        // topping.
        if (toppingAndClassicLayout.ClassicScoreResultInfoButton != null)
        {
            toppingAndClassicLayout.ClassicScoreResultInfoButton.IsVisible = toppingAndClassicLayout.IsTalreLiaTopping;
            toppingAndClassicLayout.ClassicScoreResultInfoButton.ImageSourceName = "information_button_background";
        }
        toppingAndClassicLayout.ClassicWordResultInfoButton.ImageSourceName = "information_button_background";
        toppingAndClassicLayout.ClassicWordResultWordLabel.FontSize = ToppingResultInfoFontSize;
        toppingAndClassicLayout.ClassicWordResultPositionLabel.FontSize = ToppingResultInfoFontSize;
        toppingAndClassicLayout.ClassicWordResultScoreLabel.FontSize = ToppingResultInfoFontSize;
    }

    /// <summary>
    /// Shared by the result labels and the entered-word labels: 16 on tiny screens, 18 otherwise.
    /// </summary>
    private static int ToppingResultInfoFontSize => ScreenTool.IsTinyScreen() ? 16 : 18;

    /// <summary>
    /// Both word layouts start GONE; HandleStartUserPlayWordsLayouts and StartReplay make them
    /// visible again.
    /// </summary>
    public static void InitBestAndLastEnteredWordLayout(IToppingAndClassicLayout battleAndToppingLayout)
    {
        battleAndToppingLayout.LastEnteredWordInfoButton.ImageSourceName = "information_button_background";
        SetLayoutVisibility(battleAndToppingLayout.LastEnteredWordLayout, VisibilityType.GONE);
        SetLayoutVisibility(battleAndToppingLayout.BestEnteredWordLayout, VisibilityType.GONE);
        int fontSize = ToppingResultInfoFontSize;
        battleAndToppingLayout.LastEnteredWordTitleLabel.FontSize = fontSize;
        battleAndToppingLayout.LastEnteredWordWordLabel.FontSize = fontSize;
        battleAndToppingLayout.LastEnteredWordPositionLabel.FontSize = fontSize;
        battleAndToppingLayout.LastEnteredWordScoreLabel.FontSize = fontSize;
        battleAndToppingLayout.LastEnteredWordValidityInfoLabel.FontSize = fontSize;
        battleAndToppingLayout.BestEnteredWordTitleLabel.FontSize = fontSize;
    }

    protected override void OnConfigurationChanged()
    {
        base.OnConfigurationChanged();
        // Clue buttons are rebuilt after a configuration change so they follow the new layout.
        InitClueButtonsLayout();
    }

    /// <summary>
    /// Replay hides live-round and online information and shows the best word layout in its list
    /// style.
    /// </summary>
    protected override void StartReplay()
    {
        base.StartReplay();
        LastRoundResultLayout.IsVisible = false;
        OnlineModeLayout.IsVisible = false;
        LatencyLabel.IsVisible = false;
        SetLayoutVisibility(BestEnteredWordLayout, VisibilityType.VISIBLE);
        SwitchBestWordLayoutStyle(this, true);
    }

    protected override void InitReplay()
    {
        base.InitReplay();
        // First row of the right layout stretches during replay; QuitReplay sets it back to Auto
        // and collapses the list again.
        ListAndToastRightLayoutVar.RowDefinitions[0].Height = GridLength.Star;
        ExpandBestWordsListView(true);
    }

    protected override void QuitReplay(bool goToLastRound)
    {
        base.QuitReplay(goToLastRound);
        ListAndToastRightLayoutVar.RowDefinitions[0].Height = GridLength.Auto;
        ExpandBestWordsListView(false);
        // Online controls come back only in online mode.
        OnlineModeLayout.IsVisible = IsInOnlineMode;
        LatencyLabel.IsVisible = IsInOnlineMode;
        SetLayoutVisibility(BestEnteredWordLayout, VisibilityType.GONE);
    }

    protected override void TryDisplayBubbleAgain(BubbleStepInfoContainer bubbleContainer)
    {
        // Base handles the shared steps first; this switch re-shows the topping-specific bubbles
        // and ignores any other step.
        base.TryDisplayBubbleAgain(bubbleContainer);
        switch (bubbleContainer.BubbleStep)
        {
            case BubbleStep.INVALID_WORD_VALIDATED:
                TryDisplayInvalidWordBubble(true);
                break;
            case BubbleStep.VALID_WORD_VALIDATED:
                TryDisplayValidWordBubble(true);
                break;
            case BubbleStep.TOPPING_ROUND_ENDED:
                TryDisplayIsTopWordBubble(true);
                break;
            case BubbleStep.TOPPING_TALRELIA_EXPLANATION:
                TryDisplayToppingTalreLiaExplanationBubble(true);
                break;
            case BubbleStep.DISPLAY_CLUES_LIST:
                TryDisplayDisplayCluesListBubble(true);
                break;
            case BubbleStep.CLUES:
                TryDisplayCluesBubble(true);
                break;
        }
    }

    protected override NewWord GetNewSelectedWord(int wordIndex)
    {
        // Without an adapter the page closes and null is returned, so callers must handle a null
        // word.
        if (GetAdapter() == null)
        {
            ClosePage();
            return null;
        }

        return base.GetNewSelectedWord(wordIndex);
    }

    protected override TrainingContainer GetCurrentTrainingContainer()
    {
        // Stored time settings are cast to DuplicateTimeSettings; any other type throws
        // InvalidCastException.
        return ToppingImpl.GetCurrentTrainingContainer(StoredGameSettings, StoredIsJokerGame, (DuplicateTimeSettings)StoredTimeSettings, StoredOdsNum, StoredVocLevel, StoredToppingMode, StoredTopNotFoundPenaltySec);
    }

    protected override void StartUserPlay(int fromTimeMs = -1)
    {
        BestWordsListView.IsVisible = true;
        HandleToppingControlButtonsLayoutVisibility(true);
        // Indices list button exists only in TalreLia topping.
        DisplayIndicesListButton.IsVisible = IsTalreLiaTopping;
        if (IsInOnlineMode)
        {
            // Best-word time in online mode resets at the start of each round.
            BattleBestWordFoundTimeMs = 0;
        }

        // Word layouts are reset before base starts play.
        HandleStartUserPlayWordsLayouts(this);
        base.StartUserPlay(fromTimeMs);
    }

    public static void HandleStartUserPlayWordsLayouts(IToppingAndClassicLayout toppingAndClassicLayout)
    {
        // The layout itself decides whether the best word layout is visible at the start of play.
        SetLayoutVisibility(toppingAndClassicLayout.BestEnteredWordLayout, toppingAndClassicLayout.StartUserPlayBestEnteredWordLayoutVisibility);
        ResetLastEnteredWordLayout(toppingAndClassicLayout);
    }

    protected override void SetHandLettersControlButtonsVisible(bool setVisible)
    {
        base.SetHandLettersControlButtonsVisible(setVisible);
        // Widths are recomputed because the set of visible buttons has just changed.
        UpdateControlButtonsWidth();
    }

    protected override void InitScoreTimeLayout(bool isTinyScreen, bool update = false)
    {
        base.InitScoreTimeLayout(isTinyScreen, update);
        InitScoreTimeLayoutClick(update);
    }
    
    private void InitScoreTimeLayoutClick(bool update)
    {
        // Score area is clickable only in TalreLia topping.
        ScoreButtonGrid.IsButtonEnabled = IsTalreLiaTopping;
        if (IsTalreLiaTopping)
        {
            if (update)
            {
                // On update the handler is removed before it is added, so it is never subscribed
                // twice; removing a handler that is not subscribed does nothing.
                ScoreButtonGrid.Clicked -= ScoreTimeView_OnClick;
            }
            ScoreButtonGrid.Clicked += ScoreTimeView_OnClick;
        }
    }

    protected override bool ShouldShowScoreTextView => ShowNormalChrono;

    protected override float ComputeScoreViewLayoutScale()
    {
        if (MaxAverageScore <= 0)
        {
            return 0;
        }

        // Returns the fraction of the best possible average, so an average of 240 gives 240 / 480
        // = 0.5.
        return UserAverageToppingScore / MaxAverageScore;
    }

    /// <summary>
    /// Each mode builds up to three texts from long to short. A text is tested for width with its
    /// "//" markers removed, and the last, shortest text is returned without a width check.
    /// </summary>
    protected override string GetScoreString()
    {
        float score = UserAverageToppingScore;
        string formattedFullScore;
        if (IsTalreLiaTopping)
        {
            formattedFullScore = "//" + FormatFloatScore(score) + "// (" + FormatFloatToPercent(ComputeScoreViewLayoutScale() * 100f) + ") | Tps : //" + TimeTool.FormatMsToSecondsAndDs(UserAverageTimeMs) + "//";
            string formattedScoreOnly = "//" + FormatFloatScore(score) + "// (" + FormatFloatToPercent(ComputeScoreViewLayoutScale() * 100f) + ") | //" + TimeTool.FormatMsToSecondsAndDs(UserAverageTimeMs) + "//";
            // Shortest TalreLia text drops the percentage and keeps only the score and the average
            // time.
            string formattedNoChrono = "//" + FormatFloatScore(score) + "// | //" + TimeTool.FormatMsToSecondsAndDs(UserAverageTimeMs) + "//";
            if (!IsEnoughSpaceForScoreText(formattedFullScore.Replace("//", "")))
            {
                return IsEnoughSpaceForScoreText(formattedScoreOnly.Replace("//", "")) ? formattedScoreOnly : formattedNoChrono;
            }
            return formattedFullScore;
        }
        else
        {
            // Classic topping shows the average time and the total time, both with penalties
            // included.
            int totalTime = UserTotalTimeMs;
            string formattedOriginal = "Tps moyen : //" + TimeTool.FormatMsToSecondsAndDs(UserAverageTimeMs) + "// | Tps total : //" + TimeTool.FormatMsToMinSec(totalTime) + "//";
            string formattedShort = "Moy. : //" + TimeTool.FormatMsToSecondsAndDs(UserAverageTimeMs) + "// | Tot. : //" + TimeTool.FormatMsToMinSec(totalTime) + "//";
            string formattedNoPtsShort = "//" + TimeTool.FormatMsToSecondsAndDs(UserAverageTimeMs) + "// | //" + TimeTool.FormatMsToMinSec(totalTime) + "//";
            if (!IsEnoughSpaceForScoreText(formattedOriginal.Replace("//", "")))
            {
                return IsEnoughSpaceForScoreText(formattedShort.Replace("//", "")) ? formattedShort : formattedNoPtsShort;
            }
            return formattedOriginal;
        }
    }

    /// <summary>
    /// Same sum as UserTotalTimeMs, but for any history passed in; an empty history gives 0.
    /// </summary>
    public static int GetTotalSpentTimeMs(ToppingMovesHistory storedMovesHistory)
    {
        int toppingTotalTimeSpentMs = 0;
        foreach (var storedToppingGameResult in storedMovesHistory)
        {
            toppingTotalTimeSpentMs += storedToppingGameResult.SpentTimeMs + storedToppingGameResult.PenaltiesTotalTimeSec * 1000;
        }
        return toppingTotalTimeSpentMs;
    }

    public static string FormatFloatScore(float value)
    {
        // One decimal, a no-break space and "pt", with "s" only above 1: 1.0 gives "1.0 pt", 1.5
        // gives "1.5 pts". The decimal separator follows the current culture.
        return FormatFloatScoreWithoutPts(value) + "\u00A0pt" + (value > 1 ? "s" : "");
    }

    private static string FormatFloatScoreWithoutPts(float value)
    {
        return value.ToString("0.0");
    }

    // Battle

    protected override void TryLoadInProgressOnlineModeGame()
    {
        // An online game is loaded from BattleDrivenGameToPlay.
        TryLoadInProgressBattleGame(BattleDrivenGameToPlay);
    }

    private void UpdateBattleLastRoundResult()
    {
        // Restore last round result
        if (Board.MovesNumber > 0)
        {
            // Restores the board's last move with every score and time set to 0.
            UpdateLastRoundResult(Board.MovesNumber, 0, null, Board.WordsHistory.LastMove, 0, 0, 0, false);
        }
    }

    protected override BaseDialog CreateGameStartDialog(DrivenGame drivenGame)
    {
        return ToppingGameStartDialog.NewInstance(this, drivenGame);
    }

    protected override GameResult CreateGameResult()
    {
        // Board.MovesNumber is passed both as the moves number and as the words list size.
        int wordsListSize = Board.MovesNumber;
        // Count of tops not found is the history count minus the found tops: 10 rounds with 7 tops
        // gives 3.
        return new ToppingGameResult(StoredToppingMode, (DuplicateTimeSettings)StoredTimeSettings, StoredGameSettings, StoredIsJokerGame, StoredTopNotFoundPenaltySec, TimeUtils.NowMs(), UserTotalTimeMs, UserAverageTimeMs, StoredMovesHistory.Count - ToppingStoredMovesHistory.FoundTopsNumber, UserAverageToppingScore, UserScore, MaxScore, Board.MovesNumber, wordsListSize, ShouldSelectLetters);
    }

    protected override void StoreTournamentGameResult(string stackTrace, GameResult gameResult)
    {
        ToppingGameResult toppingGameResult = (ToppingGameResult) gameResult;
        // Export starts only when the store call reports success, and it runs in the background
        // without being awaited.
        if (BasePage.TournamentDataHandler.StoreToppingGameResult(stackTrace, toppingGameResult, PenaltiesTotalNumberDetail, PenaltiesTotalTimeSecDetail, TournamentGameRoundResultJsons))
        {
            new ExportTournamentGameResultsTask().DoInBackgroundAsync();
        }
    }

    protected override string SerializeGameResult(GameResult gameResult)
    {
        // Loads the results already saved for this training mode, or an empty list, appends this
        // game and serializes the whole list.
        ToppingGameResults gameResults = GameResultsHelper.GetGameResults<ToppingGameResults>(CurrentTrainingMode, new ToppingGameResults());
        gameResults.Add(gameResult);
        return JsonConvert.SerializeObject(gameResults);
    }

    protected override GameFileHistoryItem CreateGameScoreHistoryItem(string date, string time)
    {
        // Classic topping keeps times while TalreLia topping keeps the score.
        return !IsTalreLiaTopping ? new GameFileHistoryItemTopping(date, time, StoredGameSettings, (DuplicateTimeSettings)StoredTimeSettings, UserAverageTimeMs, UserTotalTimeMs) : new GameFileHistoryItemTopping(date, time, StoredGameSettings, (DuplicateTimeSettings)StoredTimeSettings, ToppingScore);
    }

    protected override bool IsScoreConsequentEnough()
    {
        // TalreLia: the average must exceed 100. Classic: the chrono must be on and the average at
        // least 10 s under the round time, so a 180 s round needs an average below 170000 ms.
        return IsTalreLiaTopping ? UserAverageToppingScore > 100 : StoredTimeSettings.IsChronoEnabled && UserAverageTimeMs < (StoredDuplicateTimeSettings.RoundTime - 10) * 1000;
    }

    protected override void ShowResults(string stackTrace)
    {
        // Elapsed time since the round start is capped at the round length when the chrono is on;
        // the long multiplication keeps RoundTime * 1000 from overflowing int before the
        // comparison.
        int spentTimeMs = (int) Math.Min(StoredTimeSettings.IsChronoEnabled ? StoredDuplicateTimeSettings.RoundTime * (long) 1000 : int.MaxValue, TimeUtils.CurrentTickTimeMillis() - RoundStartTimeMs);
        // A negative elapsed time is logged and replaced by the full round time, or by 0 without a
        // chrono.
        if (spentTimeMs < 0)
        {
            Logger.Log("spentTimeMs < 0 (" + spentTimeMs + " ms) | current: " + TimeUtils.CurrentTickTimeMillis() + " - RoundStartTimeMs: " + RoundStartTimeMs + ")");
            spentTimeMs = StoredTimeSettings.IsChronoEnabled ? StoredDuplicateTimeSettings.RoundTime * 1000 : 0;
        }

        if (IsEndingRound)
        {
            ShowResultsEndingRound(stackTrace + ">ShowResults", spentTimeMs);
        }
        else
        {
            ShowResultsNotEndingRound(stackTrace + ">ShowResults", spentTimeMs);
        }
    }

    private void ShowResultsEndingRound(string stackTrace, int spentTimeMs)
    {
        AssertTool.AssertNotNull(BestWordsForCurrentMove);

        // Adapter can be null; that case is logged and bestUserWord becomes null through the
        // null-conditional call.
        UserWordsListSource userWordsListSource = GetUserWordsListAdapter();
        if (userWordsListSource == null)
        {
            Logger.Log("getUserWordsListAdapter() is null (Round " + Board.MovesNumber + ") | " + (GetAdapter() == null ? "adapter null" : GetAdapter().ToString()));
        }
        NewWord whatIEnteredWord = TrainingManager.CurrentWord;
        NewWord bestUserWord = userWordsListSource?.GetBestWordNotTemporary();

        NewWord wordToSaveAndValidate;
        // With no word on the board and no letters being dropped, the best saved word counts for
        // the round.
        if (whatIEnteredWord is null && !TrainingManager.IsDroppingLetters)
        {
            wordToSaveAndValidate = bestUserWord;
        }
        else
        {
            bool isWhatIEnteredCorrectlyAnchored = TrainingManager.IsCorrectlyAnchored(Board.FirstRound);
            CustomList<string> notExistingWordInWhatIEntered = TrainingManager.NotExistingWords;
            bool tooManyLettersInWhatIEntered = whatIEnteredWord != null && whatIEnteredWord.UsedFromHandLettersNumber > StoredMaxPlayedLettersNumber;
            // Saved best word wins when the entered word is misplaced, contains non-existing
            // words, uses too many hand letters, is null, or scores less. Example: a saved 30
            // beats an entered valid 25; on a tie the entered word is kept.
            if (!isWhatIEnteredCorrectlyAnchored || !notExistingWordInWhatIEntered.IsEmpty || tooManyLettersInWhatIEntered || whatIEnteredWord is null || (bestUserWord != null && bestUserWord.Points > whatIEnteredWord.Points))
            {
                wordToSaveAndValidate = bestUserWord;
                if (bestUserWord is null)
                {
                    // With no saved word, the check runs only so that the reason for rejecting the
                    // entered word is shown.
                    IsCurrentEnteredWordValid();
                }
                else if (tooManyLettersInWhatIEntered)
                {
                    ShowTooManyLettersPosedToast();
                }
            }
            else
            {
                IsCurrentEnteredWordValid();
                wordToSaveAndValidate = whatIEnteredWord;
            }
        }
        if (wordToSaveAndValidate != null)
        {
            ComputeToppingPointsAndValidateWord(stackTrace + ">ShowResultsEndingRound", IsEndingRound, wordToSaveAndValidate, spentTimeMs);
        }
        else // 0 points
        {
            TrySendPlayerDidntFindTopMessage(null, -1);
            // No word counts, so the first best posable word is shown as the answer. The round is
            // finalized with -1 and the full round time, and a penalty applies in a tournament or
            // when the stored penalty is set.
            NewWord bestPosableWord = BestWordsForCurrentMove.Get(0);
            AssertTool.AssertNotNull(bestPosableWord);
            UpdateLastRoundResult(Board.MovesNumber, 0, null, // We don't know the new word
                bestPosableWord, 0, 0, spentTimeMs, true);
            bool performPenalty = IsTournamentSession || IsStoredTopNotFoundPenaltyEnabled;
            // Non-existing words are copied into a new list before being handed over.
            FinalizeRound(stackTrace + ">ShowResultsEndingRound", -1, null, GetTimeSecondsFromStoredTimeSettings() * 1000,
                performPenalty, StoredTopNotFoundPenaltySec, new List<String>(TrainingManager.NotExistingWords), whatIEnteredWord);
        }
    }

    private void ShowResultsNotEndingRound(string stackTrace, int spentTimeMs)
    {
        AssertTool.AssertNotNull(BestWordsForCurrentMove);
        NewWord newWord = TrainingManager.CurrentWord;
        // Short-circuit: without a word and without dropped letters, the check and its messages
        // are skipped and the word is invalid.
        bool isUserWordValid = (newWord != null || TrainingManager.IsDroppingLetters) && IsCurrentEnteredWordValid();
        UserWordState endWordState = UserWordState.IS_INVALID;
        if (isUserWordValid)
        {
            float CalculatedToppingLetterPoints = ComputeToppingPointsAndValidateWord(stackTrace + ">ShowResultsNotEndingRound", IsEndingRound, newWord, spentTimeMs);
            endWordState = CalculatedToppingLetterPoints == 0 ? UserWordState.IS_VALID_BUT_TOPPED : UserWordState.IS_VALID; // not true, the word could have been already played
            if (CalculatedToppingLetterPoints == 0)
            {
                // Replace last added valid user word in list by the newly found word if the newly found word has less score
                UserWordsListSource userWordsListSource = GetUserWordsListAdapter();
                if (userWordsListSource != null)
                {
                    UpdateLastEnteredWordLayout(this, newWord);
                    // Three outcomes for a topped word. With no saved best, the word is saved. If
                    // the saved best scores no more than the new word and is a different word, the
                    // new word is saved and the saved best is removed. Otherwise the new word is
                    // dropped.
                    bool toppedBecauseAlreadyInList = userWordsListSource.GetBestWordNotTemporary() == null;
                    if (toppedBecauseAlreadyInList)
                    {
                        SaveCurrentUserWord(UpdateWordType.NONE);
                    }
                    else
                    {
                        bool toppedBecauseOfOtherBetterWord = userWordsListSource.GetBestWordNotTemporary().Points <= newWord.Points && !userWordsListSource.GetBestWordNotTemporary().Equals(newWord);
                        if (toppedBecauseOfOtherBetterWord)
                        {
                            SaveCurrentUserWord(UpdateWordType.NONE);
                            // Saved best sits at the adapter's index when the temporary word is in
                            // the list, and at index 1 otherwise.
                            RemoveWordAt(IsTemporaryWordInWordsList ? userWordsListSource.GetBestWordNotTemporaryIndex() : 1, false); // We remove the best word, that has replaced the old one
                        }
                        else
                        {
                            RemoveCurrentWordFromBoardAndList(true); // We are not going to save it
                        }
                    }
                }
            }
        }
        else
        {
            RemoveCurrentWordFromBoardAndList(true); // invalid user word
            InvalidWordEntered();
        }
        // The bubble receives IS_INVALID unless the word passed the check.
        UserWordValidatedBubble(endWordState);
    }

    private void InvalidWordEntered()
    {
        // Invalid words flash red; online, the battle is also told.
        FlashTopView.ShowRedFlash();
        if (IsInOnlineMode)
        {
            BattleInvalidWordEntered();
        }
    }

    /// <summary>
    /// Checks run in order and the first failure reports its message and stops, so placement is
    /// reported before malformation, unset jokers, letter count and unknown words.
    /// </summary>
    private bool IsCurrentEnteredWordValid()
    {
        bool isValid = false;
        bool isCorrectlyAnchored = TrainingManager.IsCorrectlyAnchored(Board.FirstRound);
        CustomList<string> notExistingWordInWhatIEntered = TrainingManager.NotExistingWords;
        if (!isCorrectlyAnchored)
        {
            HandleInvalidWordInfo("Votre mot n'est pas placé correctement");
        }
        else if (TrainingManager.CurrentWord is null && TrainingManager.IsDroppingLetters)
        {
            HandleInvalidWordInfo("Votre mot est malformé");
        }
        else if (TrainingManager.CurrentWord != null && TrainingManager.CurrentWord.ContainsNotSetJoker())
        {
            HandleInvalidWordInfo("La lettre d'au moins un joker n'est pas spécifiée");
        }
        else if (TrainingManager.IsLettersNumberInvalid(StoredGameSettings.MaxPlayedLettersNumber, TrainingManager.CurrentWord))
        {
            ShowTooManyLettersPosedToast();
        }
        else if (!notExistingWordInWhatIEntered.IsEmpty)
        {
            string errorMessage = GetInvalidWordsText(notExistingWordInWhatIEntered);
            HandleInvalidWordInfo(errorMessage);
        }
        else
        {
            isValid = true;
        }
        return isValid;
    }

    private void HandleInvalidWordInfo(string message)
    {
        // Invalid-word messages show as a toast when the temporary word is in the words list, and
        // otherwise in the validity line of the last entered word layout.
        if (IsTemporaryWordInWordsList)
        {
            ShowToast(message, !ScreenTool.IsTinyScreen(), true);
        }
        else
        {
            UpdateLastEnteredWordLayoutValidity(this, message);
        }
    }

    private void ShowTooManyLettersPosedToast()
    {
        // Message combines the letter limit with the display name of the game settings.
        HandleInvalidWordInfo("Mots de plus de " + StoredMaxPlayedLettersNumber + " lettres interdits en partie " + StoredGameSettings.GetDisplayName(false, false));
    }

    /// <summary>
    /// Reset to 0 at the start of each online round in StartUserPlay.
    /// </summary>
    private int BattleBestWordFoundTimeMs { get; set; }
}
