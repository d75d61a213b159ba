/*
 * Runs one player's word-placement training game, one round at a time. Each proposed word is
 * judged against a ranked list of solutions, and the page also handles a duplicate tournament mode
 * and a manual-draw mode. Init picks the implementation behind FreeTrainingImpl and GetImpl,
 * normal or tournament, and the save task and game storer are picked the same way. A round flows
 * from main-button or Enter clicks, through the validation dialogs and StartNextRoundAction, to
 * GoToNextStep. When a round ends, ShowResults scores the word, appends a StoredMoveResult to
 * FreeTrainingStoredMovesHistory and saves. Rollback, tournament result export and word
 * re-selection all read that history, while ShouldExpandWordsList drives both the grid rows and
 * the hide-list button.
 */
using System.Linq;
using CommunityToolkit.Maui.Core;
using TalreLia.board;
using TalreLia.Code.board;
using TalreLia.definitions;
using TalreLia.dialogs;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.pagesimpl;
using TalreLia.save;
using TalreLia.security;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.utils.bubble;
using Microsoft.Maui.Controls.Xaml;
using Newtonsoft.Json;

namespace TalreLia.pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FreeTrainingPage : TrainingPage, ILoadingGamePage
{
    /// <summary>
    /// Id shared by the two end-of-round confirmation dialogs: the one in ClickOnMainButton and the
    /// one in ShowValidateCurrentWordDialog. ShowResults looks this id up to dismiss whichever is
    /// still open once the round has ended.
    /// </summary>
    private const string ASK_FREE_TRAINING_END_ROUND_DIALOG_ID =
        "ask_free_training_validate_word_dialog";

    /// <summary>
    /// Id of the skip-between-rounds dialog. BetweenRoundsTimeEndReached and StartUserPlay look it
    /// up to dismiss it, so a stale "skip" prompt never outlives the wait it was offering to cut
    /// short.
    /// </summary>
    private const string ASK_FREE_TRAINING_SKIP_BETWEEN_ROUNDS_DIALOG_ID =
        "ask_free_training_skip_between_rounds_dialog";

    public FreeTrainingPage() => InitializeComponent();

    /// <summary>
    /// GetImpl hands out FreeTrainingImpl. That property starts as null! and is only assigned in
    /// Init, so nothing may reach GetImpl before Init has run.
    /// </summary>
    protected override IBoard GetImpl => FreeTrainingImpl;
    private IFreeTraining FreeTrainingImpl { get; set; } = null!;
    /// <summary>
    /// Both history properties go through the same implementation object. StoredMovesHistory is the
    /// base-typed view; FreeTrainingStoredMovesHistory gives the free-training type needed for
    /// RemoveLast, ReplacePreviousMove and Get.
    /// </summary>
    public override IBaseMovesHistory StoredMovesHistory => FreeTrainingStoredMovesHistory;
    private FreeTrainingMovesHistory FreeTrainingStoredMovesHistory => FreeTrainingImpl.StoredMovesHistory;
    protected override bool ShouldSetMaxScoreMenuViewVisible => false;
    /// <summary>
    /// Created by ShowLoadGameDialog and dismissed by HideLoadGameDialog. Hiding uses the
    /// null-forgiving operator, so it expects the show call to have happened first.
    /// </summary>
    private ProgressDialog? LoadGameProgressDialog { get; set; }
    protected override TrainingMode CurrentTrainingMode => TrainingMode.FREE_TRAINING;

    /// <summary>
    /// Stays true while any bubble the base counts as important, or any of these three
    /// free-training steps, has not yet been displayed.
    /// </summary>
    public override bool ImportantBubblesStillToDisplay => base.ImportantBubblesStillToDisplay
                                                    || !HasBubbleBeenDisplayed(BubbleStep.BEST_WORDS_LIST)
                                                    || !HasBubbleBeenDisplayed(BubbleStep.GO_TO_NEXT_ROUND)
                                                    || !HasBubbleBeenDisplayed(BubbleStep.SAVE_WORD);

    protected override string GetBubbleExplanationKey => "BUBBLES_EXPLANATION_FREE_TRAINING_OK_KEY";

    protected override BubbleType CurrentBubbleType => BubbleType.FREE_TRAINING;

    protected override string TrainingModeIdentifierLogEvent => "free_training";

    /// <summary>
    /// Every preference key below carries the "free_training_" prefix. Settings stored by this mode
    /// therefore live apart from those of the other training modes that share the same property
    /// names.
    /// </summary>
    protected override string PulledLettersNumberKey => "free_training_pulled_letters_numbers_key";

    protected override string MaxPlayedLettersNumberKey => "free_training_max_played_letters_numbers_key";

    protected override string ScrabbleBonusValuesKey => "free_training_scrabble_bonus_values_key";

    protected override string IsJokerGameKey => "free_training_is_joker_game_key";

    /// <summary>
    /// The custom-game keys are kept apart from the regular ones, so a custom setup does not
    /// overwrite the regular game's stored letter counts, bonus values, time and alarm settings.
    /// </summary>
    protected override string CustomGamePulledLettersNumberKey => "free_training_custom_game_pulled_letters_numbers_key";

    protected override string CustomGameMaxPlayedLettersNumberKey => "free_training_custom_game_max_played_letters_numbers_key";

    protected override string CustomGameScrabbleBonusValuesKey => "free_training_custom_game_scrabble_bonus_values_key";

    protected override string RoundTimeKey => "free_training_round_time_key";

    protected override string IsChronoEnabledKey => "free_training_is_chrono_enabled_key";

    protected override string CustomTimeSettingsTimeKey => "free_training_custom_game_round_time_key";

    protected override string CustomTimeSettingsIsChronoEnabledKey => "free_training_custom_game_is_chrono_enabled_key";

    protected override string AlarmTimeKey => "free_training_alarm_time_key";

    protected override string IsFirstAlarmEnabledKey => "free_training_is_first_alarm_enabled_key";

    protected override string IsSecondAlarmEnabledKey => "free_training_is_second_alarm_enabled_key";

    protected override string CustomAlarmTimeKey => "free_training_custom_alarm_time_key";

    protected override string CustomIsFirstAlarmEnabledKey => "free_training_custom_is_first_alarm_enabled_key";

    protected override string CustomIsSecondAlarmEnabledKey => "free_training_custom_is_second_alarm_enabled_key";

    /// <summary>
    /// The icon is hidden only in a tournament session, outside replay and while no round is
    /// running. Example: tournament, no replay, between rounds gives false; the same state during a
    /// running round gives true.
    /// </summary>
    public override bool ShouldShowWordRightIconInList => !IsTournamentSession || IsInReplay || TrainingManager.IsRoundRunning;

    protected override string OdsNumKey => Keys.FreeTrainingOdsNumKey;

    protected override string VocLevelKey => "free_training_voc_level_key";

    /// <summary>
    /// In a tournament session the getter returns true whatever the stored preference holds. The
    /// setter writes the preference in every case, so the stored value only has an effect outside
    /// tournament sessions.
    /// </summary>
    public override bool IsDuplicateTournamentMode
    {
        get => IsTournamentSession || PreferencesHelper.GetBooleanFromPrefs("duplicate_tournament_mode_key", false);
        set => PreferencesHelper.StoreBooleanInPrefs("duplicate_tournament_mode_key", value);
    }

    /// <summary>
    /// Manual letter selection needs both duplicate tournament mode off and the preference on. As a
    /// result a tournament session, which forces duplicate mode, never lets the player choose
    /// letters.
    /// </summary>
    public override bool ShouldSelectLetters => !IsDuplicateTournamentMode
                                                && PreferencesHelper.GetBooleanFromPrefs("select_letters_at_each_round_key", false);

    protected override PreciseTrainingMode PreciseTrainingMode => PreciseTrainingMode.FREE_TRAINING;

    /// <summary>
    /// First-round placement optimization is allowed only when letters are drawn automatically,
    /// that is when ShouldSelectLetters is false.
    /// </summary>
    public override bool CanOptimizeFirstRoundPlaces => !ShouldSelectLetters;

    /// <summary>
    /// Change this only through SwitchShouldExpandWordsList, which also resizes the grid rows;
    /// setting the property directly would leave the layout out of step.
    /// </summary>
    private bool ShouldExpandWordsList { get; set; }

    /// <summary>
    /// Returns the first SetHandDialog among the displayed dialogs, or null when none is open.
    /// KeyPressed uses it to forward typed letters into that dialog.
    /// </summary>
    private SetHandDialog? CurrentSetHandDialog => (SetHandDialog?) DisplayedDialogs.FirstOrDefault(
        dialog => dialog is SetHandDialog);

    protected override string StoreGameFileModeText => "Entraînement";

    protected override string ScoreDetailsTextFile => UserScore.ToString();

    protected override string NotificationSubtitle => "Partie d'entraînement";

    /// <summary>
    /// The expanded-or-visible state reported to the base is simply the local expansion flag.
    /// </summary>
    protected override bool IsWordsListExpandedOrVisible => ShouldExpandWordsList;

    /// <summary>
    /// Progress dialog shown while a game is reloaded. Its texts speak of cancelling a move, which
    /// matches the reload that CancelCurrentRound starts in the background; the members below are
    /// this page's side of that load.
    /// </summary>
    public void ShowLoadGameDialog()
    {
        LoadGameProgressDialog = ProgressDialog.NewInstance(this, "Annulation du coup", "Veuillez patienter pendant que le coup est annulé...", "free_training_round_cancelling_dialog", null, null);
        ShowDialog(LoadGameProgressDialog);
    }

    public void HideLoadGameDialog()
    {
        LoadGameProgressDialog!.Dismiss(null);
    }

    /// <summary>
    /// Closes the progress dialog first, then hands the storage to the implementation. On success
    /// during the first round, the hand-letter dialog is shown again so letters can be set anew; on
    /// failure only a toast is shown and the page stays as it is.
    /// </summary>
    public void GameLoaded(IGameStorage gameStorage, TrainingMode mode)
    {
        HideLoadGameDialog();
        if (GetImpl.TryLoadGame(gameStorage))
        {
            if (IsFirstRound)
            {
                ShowSetHandLettersDialog();
            }
        }
        else
        {
            ShowToast("Problème pendant l'annulation du coup");
        }
    }

    /// <summary>
    /// The dialog is created with false as its last argument. Its OK action dismisses it and then
    /// closes the whole page, so after a failed reload there is no way back into this game from
    /// here.
    /// </summary>
    public void GameLoadingFailed()
    {
        BaseOkDialog dialog = BaseOkDialog.NewInstance(this,
            "Un problème est survenu lors du rechargement de la partie, qui va être supprimée.\nContactez assistance@jeu-assistance.example"
            + " si le problème se présente sur d'autres parties.", "problem_while_loading_saved_game_dialog", false);
        dialog.SetOkRunnable(() =>
        {
            dialog.Dismiss(null);
            ClosePage();
        }, "OK");
        ShowDialog(dialog);
    }

    /// <summary>
    /// The implementation is chosen before base.Init runs. Anything reached through GetImpl during
    /// base initialization therefore sees the normal or tournament object matching
    /// IsTournamentSession, not null.
    /// </summary>
    public override void Init(bool isFirstInit)
    {
        FreeTrainingImpl = !IsTournamentSession
                               ? new NormalFreeTraining(this)
                               : new TournamentFreeTraining(this);

        base.Init(isFirstInit);
    }

    /// <summary>
    /// Builds a throwaway NewWord from the word, the parsed position and the points, with empty
    /// index lists and the word's length. It then awaits the accentuated spelling, applies the
    /// special-case handling, lowercases it and plays the top-word speech; endAction is handed to
    /// PlayTts together with the computed duration.
    /// </summary>
    public static async Task TestWordPronunciation(string word, string positionStr, int points, Action? endAction = null)
    {
        SquareMove position = SquareMove.ParseFromStringPosition(positionStr);
        NewWord newWord = new(word, position, points, new List<int>(), word.Length, new List<int>());
        string adjustedWord = TextToSpeechManager.HandleWordSpecialCases(await WordsDefinitions.GetAccentuatedWord(word, 9)).ToLower();
        string ttsText = TextToSpeechManager.GetTopWordSpeechText(newWord, adjustedWord, out int ttsDurationMs);
        TextToSpeechManager.PlayTts(ttsText, new CancellationTokenSource(), endAction, ttsDurationMs);
    }

    /// <summary>
    /// Maps menu items to handlers, and anything not listed falls through to the base mapping. The
    /// cancel/back item picks its action when clicked, not when the menu is built: cancel the
    /// running round, or roll back to the previous one between rounds.
    /// </summary>
    protected override EventHandler GetMoreMenuButtonClickEvent(MoreMenuItem moreMenuItem) => moreMenuItem switch
    {
        MoreMenuItem.CANCEL_CURRENT_OR_BACK_TO_PREVIOUS_ROUND =>
            (_, _) =>
            {
                if (TrainingManager.IsRoundRunning)
                {
                    TryCancelCurrentRound();
                }
                else
                {
                    TryRollBackToPreviousRound();
                }
            },
        MoreMenuItem.CHOOSE_NARRATOR_VOICE =>
            (_, _) => TryShowNarratorVoiceDialog(),
        MoreMenuItem.TIME_BETWEEN_ROUNDS =>
            (_, _) => TryShowTimeBetweenRoundsDialog(),
        _ => base.GetMoreMenuButtonClickEvent(moreMenuItem)
    };

    private void TryShowNarratorVoiceDialog()
    {
        ShowDialog(NarratorVoicesDialog.NewInstance());
    }

    private void TryShowTimeBetweenRoundsDialog()
    {
        ShowDialog(TimeBetweenRoundsSettingsDialog.NewInstance());
    }

    /// <summary>
    /// Desktop and mobile variants get the same history object. playerId is not used, since this
    /// mode has a single player.
    /// </summary>
    protected override BaseDialog CreateRoadMapDialogInstance(string playerId)
    {
        return PlatformTool.IsDesktop
                   ? DesktopFreeTrainingRoadMapDialog.NewInstance(this, FreeTrainingStoredMovesHistory)
                   : FreeTrainingMobileRoadMapDialog.NewInstance(this, FreeTrainingStoredMovesHistory);
    }

    /// <summary>
    /// Pauses the game first if it is not already paused. DismissAction then calls
    /// PauseResumeGame(false) however the dialog closes, whether through "Retour", "Annuler le
    /// coup" or dismissal.
    /// </summary>
    private void TryCancelCurrentRound()
    {
        if (!IsGameInPause)
        {
            PauseResumeGame(true);
        }

        const string dialogMessage = "Voulez-vous vraiment annuler le coup en cours ?";
        const string dialogId = "ask_cancel_current_round_dialog";
        BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, dialogMessage, dialogId, true);
        dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Retour");
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Annuler le coup", CancelCurrentRound);
        dialog.DismissAction = () => PauseResumeGame(false);
        ShowDialog(dialog);
    }

    /// <summary>
    /// The order matters. The menu is closed, the word-search task cancelled, the hand controls
    /// hidden and the timer stopped before the letters are taken back. Only then is the round
    /// cancelled in TrainingManager using the current move count, the UI refreshed, and the stored
    /// game reloaded by a background task.
    /// </summary>
    private void CancelCurrentRound()
    {
        CloseMenuLayout();
        TryCancelFindWordsTask();
        SetHandLettersControlButtonsVisible(false);
        StopTimer();
        ClickOnTakeBackAllLettersButton(null, TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, false);
        TrainingManager.CancelCurrentRound(Board.MovesNumber);
        UpdateButtonsState();
        UpdateMoreMenuItemsLayout();
        UpdateTopLeftAndRightValues();
        UpdateAboveHandReliquate();

        // Chargement de la partie
        new LoadNormalFreeTrainingGameTask(this).DoInBackgroundAsync();
    }

    /// <summary>
    /// Confirmation only; the rollback itself happens in RollBackToPreviousRound when the positive
    /// button is pressed.
    /// </summary>
    private void TryRollBackToPreviousRound()
    {
        const string dialogMessage = "Voulez-vous vraiment revenir au coup précédent ?";
        const string dialogId = "ask_go_back_previous_round_dialog";
        BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, dialogMessage, dialogId, true);
        dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler");
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Confirmer", RollBackToPreviousRound);
        ShowDialog(dialog);
    }

    /// <summary>
    /// Undoes the last completed round: clears highlights, removes the last word from the board,
    /// pops its history entry and restores the hand from that entry's OldHandLetters. It then
    /// subtracts points and restores the previous round's results view. Example with three moves:
    /// the third history entry is removed, and the second becomes Last and is replayed as move 2.
    /// </summary>
    private void RollBackToPreviousRound()
    {
        HighlightWordTopView.Reset();
        FlashTopView.Reset();

        // With a single move on the board there is no earlier round to return to, so a new game is
        // started directly and none of the removal steps below run.
        if (Board.MovesNumber == 1)
        {
            // Revenir in free training au premier coup revient à démarrer un nouveau coup
            StartNewGame(true, DrivenGame, BoardPage.StartNewGameActionType.START_DIRECTLY);
            return;
        }

        CloseMenuLayout();

        // Letters still placed from the hand are taken back before the board word is removed, so
        // only the committed word's squares are affected.
        ClickOnTakeBackAllLettersButton(null, TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, false);

        AssertTool.AssertNotNull(Board.WordsHistory.LastMoveResult);
        ISet<Square> removeWordUpdatedSquare = Board.RemoveWord(Board.WordsHistory.LastMoveResult!.CurrentMove,
                                                                StoredOdsNum, false);

        StoredMoveResult storedMoveResult = FreeTrainingStoredMovesHistory.RemoveLast();
        AssertTool.AssertNotNull(storedMoveResult.OldHandLetters);
        InitCurrentAndBaseHandLetters(storedMoveResult.OldHandLetters!);

        NewWord? userWord = storedMoveResult.UserWord;
        // Only a valid user word has points to take back; for an invalid or missing word UserWord
        // is null and the score stays unchanged.
        if (userWord != null) RemoveScore(userWord.Points);

        NewWord? lastMove = Board.WordsHistory.LastMove;
        AssertTool.AssertNotNull(lastMove);
        MaxScore -= lastMove.Points;

        // After RemoveLast, Last is the previous round's entry. Its solutions list becomes the
        // current best-words list again.
        StoredMoveResult previousMoveResult = FreeTrainingStoredMovesHistory.Last;
        BestWordsForCurrentMove = previousMoveResult.SolutionsList;
        // A stored index of -1 is treated as the top word (0).
        int previousUserWordIndex = previousMoveResult.ChosenWordIndex;
        if (previousUserWordIndex == -1)
        {
            previousUserWordIndex = 0;
        }

        ReplayUpdateLastMoveResult(previousMoveResult, Board.MovesNumber - 1);

        int listScrollPos = UpdateReplayBestWordsList(previousMoveResult, false);
        // When the previous choice was not the top word, the list toggle is clicked so the chosen
        // lower-ranked word can be seen.
        if (previousUserWordIndex > 0)
        {
            ClickOnHideShowListButton();
        }

        // The board is refreshed with the squares returned by RemoveWord; the same set then drives
        // UpdateBoardUi.
        Board.UpdateNewWord(null, false, removeWordUpdatedSquare, true, StoredOdsNum);

        UpdateBoardUi(removeWordUpdatedSquare);
        UpdateHandUi();

        UpdateMaxScoreUi();
        UpdateScoreUi();
        UpdateMoreMenuItemsLayout();
        UpdateTopLeftAndRightValues();
        UpdateAboveHandReliquate();

        EnableMainButton(false);

        // Saves every stored value, passing the list scroll position returned by
        // UpdateReplayBestWordsList so the saved view matches what is shown.
        SaveGame(WhatToStoreHelper.AllValues, false, listScrollPos);
    }

    /// <summary>
    /// Extra menu entries exist only in duplicate tournament mode. Voice choice is offered outside
    /// synchronized online games, or to the arbiter inside one; the between-rounds time is offered
    /// only outside synchronized games.
    /// </summary>
    protected override void AddAdditionalMoreMenuItems(List<Pair<MoreMenuItem, string>> items)
    {
        base.AddAdditionalMoreMenuItems(items);

        if (IsDuplicateTournamentMode)
        {
            // La sélection de la voix n'est pas pertinent pour le mode tournoi synchronisé online.
            if (!IsSynchronizedOnlineGame || BasePage.TournamentDataHandler.SynchronizedOnlineGameRole == SynchronizedGameRole.ARBITER)
            {
                items.Add(new(MoreMenuItem.CHOOSE_NARRATOR_VOICE, "Choisir la voix de synthèse"));
            }

            if (!IsSynchronizedOnlineGame)
            {
                items.Add(new(MoreMenuItem.TIME_BETWEEN_ROUNDS, "Choisir le temps entre 2 coups"));
            }
        }
    }

    /// <summary>
    /// Returns the fraction of the maximum reached. Example: 150 of 200 gives 0.75. A MaxScore of
    /// zero or less returns 0 instead of dividing.
    /// </summary>
    protected override float ComputeScoreViewLayoutScale() =>
        MaxScore <= 0f ? 0f : (float) UserScore / MaxScore;

    /// <summary>
    /// Tries three texts from longest to shortest and keeps the first one that fits. Text between
    /// "//" markers is emphasis markup, so the markers are removed before measuring. The shortest
    /// variant drops " pts" and is returned even when it does not fit; with MaxScore 0 the percent
    /// part is left out.
    /// </summary>
    protected override string GetScoreString()
    {
        string scorePercent = MaxScore != 0 ? "//" + GetScorePercent(UserScore, MaxScore) + "//" : "";
        const string pts = " pts";
        string detailedScoreStr = DetailedScoreStr;

        string unspecifiedSizeScoreStr = UserScore + "/" + MaxScore + pts + (MaxScore != 0 ? " (" + scorePercent + ")" : "");

        string unspecifiedSizeScoreWithPercentOnly = UserScore + "/" + MaxScore + (MaxScore != 0 ? " (" + scorePercent + ")" : "");

        if (!IsEnoughSpaceForScoreText(detailedScoreStr.Replace("//", "")))
        {
            return IsEnoughSpaceForScoreText(unspecifiedSizeScoreStr.Replace("//", ""))
                        ? unspecifiedSizeScoreStr
                        : unspecifiedSizeScoreWithPercentOnly;
        }

        return detailedScoreStr;
    }

    /// <summary>
    /// In replay, the button only flips the list's visibility. Otherwise it toggles expansion,
    /// rebuilds the list and updates the bubbles.
    /// </summary>
    protected override void ClickOnHideShowListButton()
    {
        if (IsInReplay)
        {
            BestWordsListView.IsVisible = !BestWordsListView.IsVisible;
            base.ClickOnHideShowListButton();
            return;
        }

        SwitchShouldExpandWordsList(!ShouldExpandWordsList);

        // Collapsing while a non-top word is selected puts the top word (index 0) back on the
        // board first, so the collapsed view never shows a lower-ranked choice.
        if (!ShouldExpandWordsList && GetAdapter().SelectedItemIndex != 0)
        {
            ClickOnTakeBackAllLettersButton(null, TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, false);
            ChangeChosenWordAndUpdateMoveHistory(0, false);
        }

        NewWord? userWord = FreeTrainingStoredMovesHistory.Last.UserWord;
        // The position of the last round's user word in the current list, or -1 when either the
        // list or the user word is missing.
        int userWordIndex =
            BestWordsForCurrentMove != null && userWord != null
                ? BestWordsForCurrentMove.IndexOf(userWord)
                : -1;

        UpdateBestWordsList(userWordIndex, false);

        UpdateHideListButtonState();

        // Opening the list counts as having used the list bubble and may lead on to the
        // expanded-list bubble. Closing it validates the expanded-list bubble and, if no bubble is
        // up, moves on to the next-round bubble.
        if (ShouldExpandWordsList)
        {
            BoardPage.BubbleHasBeenValidated(BubbleStep.BEST_WORDS_LIST);

            if (IsShowingBubble(BubbleStep.BEST_WORDS_LIST))
            {
                TryDismissBubble();
            }

            if (CanDisplayBubble(BubbleStep.BEST_WORDS_LIST_EXPANDED))
            {
                DisplayListExpandedBubble();
            }
        }
        else
        {
            BoardPage.BubbleHasBeenValidated(BubbleStep.BEST_WORDS_LIST_EXPANDED);

            if (IsShowingBubble(BubbleStep.BEST_WORDS_LIST_EXPANDED))
            {
                TryDismissBubble();
            }

            if (!IsShowingSomeBubble)
            {
                TryDisplayNextRoundBubble();
            }
        }
    }

    /// <summary>
    /// The only place where the flag and the grid rows change together.
    /// </summary>
    private void SwitchShouldExpandWordsList(bool expand)
    {
        ShouldExpandWordsList = expand;
        UpdateRightGridRowDefinitions();
    }

    /// <summary>
    /// When expanded, the list row takes the remaining space (Star) and the toast row shrinks to
    /// its content (Auto); when collapsed it is the other way round. The toast container's parent
    /// is cast to Grid, so the layout must keep it inside one.
    /// </summary>
    private void UpdateRightGridRowDefinitions()
    {
        ListAndToastRightLayoutVar.RowDefinitions[0].Height =
            ShouldExpandWordsList ? GridLength.Star : GridLength.Auto;

        ((Grid?) NotInvasiveToastContainer.Parent)!.RowDefinitions[1].Height =
            ShouldExpandWordsList ? GridLength.Auto : GridLength.Star;
    }

    protected override BaseDialog CreateGameStartDialog(DrivenGame? drivenGame) => FreeTrainingGameStartDialog.NewInstance(this, drivenGame);
    protected override GameResult CreateGameResult()
    {
        int movesNumber = Board.MovesNumber;
        return new FreeTrainingGameResult(StoredGameSettings, StoredIsJokerGame, (DuplicateTimeSettings)StoredTimeSettings, TimeUtils.NowMs(), UserScore, MaxScore, Board.MovesNumber, movesNumber, ShouldSelectLetters);
    }

    /// <summary>
    /// Stores the result through the tournament handler. The background export of results runs only
    /// when that call reports a new best record.
    /// </summary>
    protected override void StoreTournamentGameResult(string stackTrace, GameResult gameResult)
    {
        FreeTrainingGameResult freeTrainingGameResult = (FreeTrainingGameResult) gameResult;
        bool isNewRecordBestResult = TournamentDataHandler.StoreFreeTrainingGameResult(stackTrace, freeTrainingGameResult, TournamentGameRoundResultJsons);
        if (isNewRecordBestResult)
        {
            // Il faut remettre à jour le fichier json de résultat
            new ExportTournamentGameResultsTask().DoInBackgroundAsync();
        }
    }

    /// <summary>
    /// Loads the results already stored for this mode, using an empty list as the default, and
    /// appends the new one. The returned JSON is therefore the whole list, for example two earlier
    /// results plus this one.
    /// </summary>
    protected override string SerializeGameResult(GameResult gameResult)
    {
        FreeTrainingGameResults resultsListStored = GameResultsHelper.GetGameResults(CurrentTrainingMode, new FreeTrainingGameResults());
        resultsListStored.Add(gameResult);
        return JsonConvert.SerializeObject(resultsListStored);
    }

    protected override GameFileHistoryItem CreateGameScoreHistoryItem(string date, string time) =>
        new GameFileHistoryItemFreeTraining(date, time, StoredGameSettings, (DuplicateTimeSettings)StoredTimeSettings, UserScore);

    protected override string GameStartDialogId => "free_training_game_start_dialog";

    /// <summary>
    /// Online-mode games do not exist on this page, so reaching this member is treated as an error.
    /// </summary>
    protected override void TryLoadInProgressOnlineModeGame() => AssertTool.ShouldNotBeCalled();

    /// <summary>
    /// True only above 30% of the maximum. Example: 70/200 = 0.35 is true, while exactly 60/200 =
    /// 0.30 is false.
    /// </summary>
    protected override bool IsScoreConsequentEnough() => (float) UserScore / MaxScore > 0.3f;

    /// <summary>
    /// In replay, clicks go to the base. Otherwise the click only acts when the list is not the
    /// user-words list and a different item was clicked; the explanation shown depends on the mode
    /// and on whether the word can be kept.
    /// </summary>
    protected override void OnItemClickNotSearchingWord(int itemClickedIndex)
    {
        if (IsInReplay)
        {
            base.OnItemClickNotSearchingWord(itemClickedIndex);
            return;
        }

        if (GetAdapter() is not TalreLia.uiutils.UserWordsListSource &&
            GetAdapter().SelectedItemIndex != itemClickedIndex)
        {
            HighlightWordTopView.Reset();
            FlashTopView.Reset();

            // Only one explanation is tried per click. Manual draws outside a driven game come
            // first, then keepable words (iso-tops), and any other word is shown as temporary.
            if (itemClickedIndex != 0)
            {
                if (ShouldSelectLetters && !IsDrivenGame)
                {
                    TryDisplayChooseOtherWordDialog(itemClickedIndex);
                }
                else if (CanKeepSelectedWordForNextRound(itemClickedIndex))
                {
                    TryDisplayChooseAndKeepIsoTopWordDialog();
                }
                else
                {
                    TryDisplayInsertTransparentWordDialog();
                }
            }

            // The hand letters are taken back before the chosen word changes, so the board only
            // shows the newly selected solution.
            ClickOnTakeBackAllLettersButton(null, TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, false);
            ChangeChosenWordAndUpdateMoveHistory(itemClickedIndex, false);

            if (IsShowingBubble(BubbleStep.BEST_WORDS_LIST_EXPANDED))
            {
                TryDismissBubble();
            }

            BoardPage.BubbleHasBeenValidated(BubbleStep.BEST_WORDS_LIST_EXPANDED);
            if (!IsShowingSomeBubble)
            {
                TryDisplayNextRoundBubble();
            }
        }
    }

    /// <summary>
    /// Index 50 is the cut-off shared with CanKeepSelectedWordForNextRound and
    /// HandleWordToAddToBestWordsList. Words below it are kept for the next round in manual mode;
    /// from 50 on, the explanation says the best word will return. Each dialog is gated by its own
    /// don't-show-again type and shows nothing once the game has ended.
    /// </summary>
    private void TryDisplayChooseOtherWordDialog(int chosenWordIndex)
    {
        if (TrainingManager.IsGameEnded)
        {
            return;
        }

        if (chosenWordIndex < 50)
        {
            if (CanExplanationDialogBeShowed(ExplanationDialogType.CHOOSE_AND_KEEP_OTHER_WORD_DIALOG))
            {
                const string message
                    = "Puisque vous êtes en mode \"Tirages manuels\", le " +
                      "//mot que vous sélectionnez// et qui s'affiche sur le plateau sera " +
                      "//le mot conservé lorsque vous passerez au tour suivant//.";

                BaseAskDialog dialog = SimpleAskDialog.NewInstanceDontShowAgain(this, message,
                            ExplanationDialogType.CHOOSE_AND_KEEP_OTHER_WORD_DIALOG,
                            "display_choose_and_keep_other_word_explanation_dialog");

                dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "OK");
                ShowDialog(dialog);
            }
        }
        else if (CanExplanationDialogBeShowed(ExplanationDialogType
                                                                  .CHOOSE_AND_DONT_KEEP_OTHER_WORD_DIALOG))
        {
            const string message
                = "En mode \"Tirages manuels\", le //mot que vous sélectionnez// et qui " +
                  "s'affiche sur le plateau sera //le mot conservé lorsque vous passerez au " +
                  "tour suivant//" + ", s'il est parmi les //" +
                  "50 premiers mots//, ce qui n'est pas le cas ici." +
                  "\n\nLors du passage au tour " +
                  "suivant, //le meilleur mot se remettra automatiquement sur le " + "plateau//.";
            BaseAskDialog dialog = SimpleAskDialog.NewInstanceDontShowAgain(this, message,
                        ExplanationDialogType.CHOOSE_AND_DONT_KEEP_OTHER_WORD_DIALOG,
                        "display_choose_and_dont_keep_other_word_explanation_dialog");

            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "OK");
            ShowDialog(dialog);
        }
    }

    /// <summary>
    /// Called from ShowResults in manual-draw mode when the round's list has iso-tops, to point out
    /// that any word can be placed from the expanded list.
    /// </summary>
    private void TryShowChooseTopExplanationDialog()
    {
        if (CanExplanationDialogBeShowed(ExplanationDialogType.CHOOSE_TOP_WORD_DIALOG))
        {
            const string message
                = "En mode \"Tirages manuels\", lorsque le coup est fini, vous pouvez //développer la liste des " +
                  "solutions// et //placer sur le plateau le mot que vous voulez//.";
            BaseAskDialog dialog = SimpleAskDialog.NewInstanceDontShowAgain(this, message,
                        ExplanationDialogType.CHOOSE_TOP_WORD_DIALOG,
                        "choose_word_explanation_dialog");

            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "OK");
            ShowDialog(dialog);
        }
    }

    /// <summary>
    /// Explains why a non-keepable word is drawn see-through: on the next round the best word goes
    /// back on the board automatically. Nothing is shown after the game ends or when the user has
    /// opted out.
    /// </summary>
    private void TryDisplayInsertTransparentWordDialog()
    {
        if (!TrainingManager.IsGameEnded
            && CanExplanationDialogBeShowed(
                ExplanationDialogType.INSERT_TEMPORARY_WORD_DIALOG))
        {
            const string message
                = "Le mot sélectionné s'affiche en clair sur le plateau car ce ne sera pas le mot sélectionné pour le " +
                  "tour suivant.\n\nLors du passage au tour suivant, " +
                  "//le meilleur mot se remettra automatiquement sur le plateau//.";
            BaseAskDialog dialog = SimpleAskDialog.NewInstanceDontShowAgain(this, message,
                        ExplanationDialogType.INSERT_TEMPORARY_WORD_DIALOG,
                        "insert_transparent_word_explanation_dialog");

            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "OK");
            ShowDialog(dialog);
        }
    }

    /// <summary>
    /// Iso-top variant of the explanation: the selected word, though not first, is the one carried
    /// into the next round.
    /// </summary>
    private void TryDisplayChooseAndKeepIsoTopWordDialog()
    {
        if (!TrainingManager.IsGameEnded
            && CanExplanationDialogBeShowed(
                ExplanationDialogType.CHOOSE_AND_KEEP_ISO_TOP_WORD_DIALOG))
        {
            const string message
                = "Puisque le mot sélectionné est un //iso-top//, le " +
                  "//mot que vous sélectionnez// et qui s'affiche sur le plateau sera " +
                  "//le mot conservé lorsque vous passerez au tour suivant//.";

            BaseAskDialog dialog = SimpleAskDialog.NewInstanceDontShowAgain(this, message,
                        ExplanationDialogType.CHOOSE_AND_KEEP_ISO_TOP_WORD_DIALOG,
                        "display_choose_and_keep_isotop_word_explanation_dialog");

            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "OK");
            ShowDialog(dialog);
        }
    }

    /// <summary>
    /// Round numbers are 1-based and history indices 0-based, so round 3 reads Get(2). A round
    /// number repeated in roundNums makes Dictionary.Add throw.
    /// </summary>
    public override Dictionary<int, TournamentGameRoundResultJson> GetTournamentGameRoundResultsJson(params int[] roundNums)
    {
        Dictionary<int, TournamentGameRoundResultJson> resultsJson = new();
        foreach (int roundNum in roundNums)
        {
            // Les indices des mouvements commencent à 0
            StoredMoveResult store = FreeTrainingStoredMovesHistory.Get(roundNum - 1);
            resultsJson.Add(roundNum, new TournamentGameRoundResultJson(store));
        }

        return resultsJson;
    }

    /// <summary>
    /// The task type follows the session kind, like the implementation chosen in Init.
    /// executeSynchronously runs the save on the calling thread with Run; otherwise
    /// DoInBackgroundAsync starts it without waiting.
    /// </summary>
    protected override void ExecuteSaveGameTask(ISet<WhatToStoreFlag> whatToStore, bool executeSynchronously, int userWordIndex, bool isRoundEnd)
    {
        ISaveGameTask saveGameTask = !IsTournamentSession
                                         ? new SaveNormalFreeTrainingGameTask(this, whatToStore, isRoundEnd)
                                         : new SaveFreeTrainingTournamentGameTask(this, whatToStore, isRoundEnd);

        if (executeSynchronously)
        {
            saveGameTask.Run(userWordIndex);
        }
        else
        {
            saveGameTask.DoInBackgroundAsync(userWordIndex);
        }
    }

    /// <summary>
    /// Ends a round. An end-of-round dialog left open is dismissed, the proposal is checked in a
    /// fixed order, the move is appended to the history and the game is saved.
    /// BestWordsForCurrentMove must already be set.
    /// </summary>
    protected override void ShowResults(string stackTrace)
    {
        AssertTool.AssertNotNull(BestWordsForCurrentMove);

        BaseDialog? endDialog = FindDialogById(ASK_FREE_TRAINING_END_ROUND_DIALOG_ID);
        endDialog?.Dismiss(null);

        int bestMoveIndex = -1;
        // A copy of the manager's updated squares; squares freed by taking back letters are added
        // to it later, so one set can refresh the board.
        ISet<Square> resultUpdatedSquares = new HashSet<Square>(TrainingManager.UpdatedSquares);

        NewWord? currentWord = TrainingManager.CurrentWord;
        List<string> notExistingWords = TrainingManager.NotExistingWords;

        bool movedWorkCorrectlyAnchored = TrainingManager.IsCorrectlyAnchored(Board.FirstRound);

        NewWord? storedCurrentWord = null;

        bool shouldShowToast = false;
        bool wordFound = false;

        // The first failing check wins: bad anchoring, then a malformed drop (no word while
        // dropping letters), then an unset joker, then too many letters, then no word at all, then
        // non-existent words. Only when none of these hold is the word scored.
        if (!movedWorkCorrectlyAnchored)
        {
            DisplayOkDialog("Votre mot n'était pas placé correctement !", "work_not_correctly_positioned_dialog");
        }
        else if (currentWord == null && TrainingManager.IsDroppingLetters)
        {
            DisplayOkDialog("Votre mot était malformé.", "malformed_word_dialog");
        }
        else if (currentWord != null && currentWord.ContainsNotSetJoker())
        {
            DisplayOkDialog("La lettre d'au moins un joker n'était pas spécifiée.",
                            "joker_not_specified_dialog");
        }
        else if (TrainingManager.IsLettersNumberInvalid(StoredMaxPlayedLettersNumber, currentWord))
        {
            DisplayOkDialog("Vous ne pouvez pas proposer des mots de plus de " + StoredMaxPlayedLettersNumber
                      + " lettres en partie " + StoredGameSettings.GetDisplayName(false) + ".",
                      "too_many_letters_inserted_word_dialog");
        }
        else if (notExistingWords.Count == 0 && currentWord == null)
        {
            // The "no word" toast is skipped only for a non-player role in a synchronized online
            // game; shouldShowToast records that a toast went out, for HandleLostJokerMessage.
            if (!IsSynchronizedOnlineGame || BasePage.TournamentDataHandler.SynchronizedOnlineGameRole == SynchronizedGameRole.PLAYER)
            {
                ShowToast("Vous n'avez proposé aucun mot", IsDuplicateTournamentMode, true, true);
                shouldShowToast = true;
            }
        }
        else if (notExistingWords.Count > 0)
        {
            // Any non-existent word scores zero for the round; the dialog lists the invalid words.
            string dialogMessage = "//Vous avez eu 0.//\n\n";
            dialogMessage += GetInvalidWordsText(notExistingWords, true);
            DisplayOkDialog(dialogMessage, "not_existing_words_dialog");
        }
        else
        {
            // Valid word: it is kept for the history, its first-round position may be optimized,
            // and its points are added before its rank is looked up.
            storedCurrentWord = currentWord;

            TryOptimizeFirstRoundUserWordPosition(currentWord, PlatformTool.IsDesktop);
            AddScore(currentWord!.Points);

            bestMoveIndex = BestWordsForCurrentMove.IndexOf(currentWord);
            if (bestMoveIndex < 0)
            {
                try
                {
                    string hideWordOccurrenceAdded = "";
                    foreach (WeightedSolution solution in BestWordsForCurrentMove)
                    {
                        NewWord newWord = solution.NewWord;
                        if (newWord.Word.Equals(currentWord.Word, StringComparison.InvariantCultureIgnoreCase))
                        {
                            hideWordOccurrenceAdded += newWord.ToDebugString() + "\n";
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(e.ToString());
                }
            }
            else
            {
                string? toShowString = null;
                // GetBestScoreIndex is applied to the list position and one is added to give a
                // 1-based rank. Example: rank 1 gives the "top" toast, while rank 3 gives a
                // third-best toast that is shown only outside duplicate tournament mode.
                int wordIndex = TrainingPage.GetBestScoreIndex(BestWordsForCurrentMove, bestMoveIndex) + 1;
                if (wordIndex == 1)
                {
                    toShowString = "Vous avez trouvé le top !";
                }
                else if (!IsDuplicateTournamentMode)
                {
                    toShowString = "Vous avez trouvé le " + wordIndex + TrainingPage.GetTermination(wordIndex)
                                       + " meilleur score";
                }

                if (toShowString != null)
                {
                    ShowToast(toShowString, IsDuplicateTournamentMode, false, true);
                    shouldShowToast = true;
                }
            }

            wordFound = true;
        }

        List<string> invalidWords = new(notExistingWords);
        // The user's word is stored as invalid only when no valid word was kept and at least one
        // invalid word exists; otherwise this is null.
        NewWord? invalidUserWord = storedCurrentWord == null && invalidWords.Any() ? currentWord : null;

        // Letters still on the board are taken back quietly (UpdateWordType.NONE), and every
        // square this frees is merged into the refresh set.
        foreach (Square updated in TakeBackAllLetters(null, TrainingManager.UpdateWordType.NONE))
        {
            resultUpdatedSquares.Add(updated);
        }

        // Récupérer l'état du tirage avant le coup maintenant est nécessaire pour créer l'objet StoredMoveResult
        NewWord bestWord = BestWordsForCurrentMove!.Get(0);

        // The record uses the hands from before the round and the best word at index 0.
        // storedCurrentWord is null for any rejected or missing proposal.
        AddNewMoveToHistory(BaseHandLetters, OldHandLetters, bestWord, storedCurrentWord, BestWordsForCurrentMove,
                            invalidWords, invalidUserWord);

        // bestMoveIndex stays -1 whenever no valid word was found in the list.
        WordsFoundEnd(BestWordsForCurrentMove, 0, bestMoveIndex, resultUpdatedSquares);

        // The lost-joker message applies only to joker games with automatic draws; in manual mode
        // the player chooses the letters.
        if (StoredIsJokerGame && !ShouldSelectLetters)
        {
            HandleLostJokerMessage(bestWord, shouldShowToast);
        }

        if (IsDuplicateTournamentMode)
        {
            UpdateAboveHandReliquate();
        }

        TryUpdateCurrentRoadMapDialog();

        // The end-of-game check runs before the save, so the saved state already reflects a
        // finished game.
        CheckEndGame(">ShowResults");

        UpdateButtonsState();
        EnableMainButton(false);

        // Saves everything with isRoundEnd true, which is what lets SavingDone send a tournament
        // round result.
        SaveGame(WhatToStoreHelper.AllValues, false, bestMoveIndex, true);

        // The validated-word bubble is delayed by 500 ms.
        DelayTool.DelayUiThreadAction(500,
            () => TryDisplayUserWordValidatedBubble());

        if (ShouldSelectLetters && BestWordsForCurrentMove.HasIsoTops)
        {
            TryShowChooseTopExplanationDialog();
        }
    }

    /// <summary>
    /// Builds the history record for the finished round. The timer duration is converted from
    /// seconds, so 180 s gives 180000 ms. Revealed clues are copied into a new list and the
    /// solutions go through SolutionsList.CloneCroppedList instead of keeping the live list.
    /// </summary>
    private void AddNewMoveToHistory(HandLetters? baseHandLetters, HandLetters? oldHandLetters, NewWord bestWord,
        NewWord? userWord, SolutionsList solutionsList, List<string> invalidWords, NewWord? invalidUserWord)
    {
        int timerTotalDurationMs = GetTimeSecondsFromStoredTimeSettings() * 1000;
        StoredMoveResult storedMoveResult = new(
                baseHandLetters, oldHandLetters, AreAllLettersRejected,
                bestWord, userWord, new List<ClueType>(RevealedClues),
                SolutionsList.CloneCroppedList(solutionsList), timerTotalDurationMs,
                AbsoluteRoundStartTime, DateTime.Now, 0, invalidWords, invalidUserWord);

        FreeTrainingStoredMovesHistory.Add(storedMoveResult);
    }

    /// <summary>
    /// Starts the next round. In manual-draw mode, when the hand is short, a pull is first checked
    /// against the bag. Example: with 7 letters to pull and 3 in hand, 4 are missing; a bag of 10
    /// opens the hand dialog, a bag of 4 or fewer asks first, and any other case goes straight on.
    /// </summary>
    private void StartNextRoundAction()
    {
        void GoToNextStepRunnable()
        {
            GoToNextStep();
        }

        int pulledLettersNumber = BoardPage.StoredPulledLettersNumber;
        bool shouldPullLetters = !TrainingManager.IsRoundRunning &&
                                 BaseHandLetters!.LettersNumber < pulledLettersNumber &&
                                 ShouldSelectLetters;

        if (shouldPullLetters && GetStillLetters().Count > pulledLettersNumber - BaseHandLetters!.LettersNumber)
        {
            // Before the new hand is chosen, the selected solution is settled. A temporary word is
            // swapped back for the top word with a toast, and in joker games the word may be
            // changed.
            if (!GetAdapter().IsSolutionsListEmpty)
            {
                WeightedSolution? chosenWeightedSolution = GetAdapter()[GetAdapter().SelectedItemIndex];
                AssertTool.AssertNotNull(chosenWeightedSolution);

                NewWord chosenSolution = chosenWeightedSolution!.NewWord;
                bool keptWord = false;
                if (chosenSolution.IsTemporary)
                {
                    // Le mot temporaire sera enlevé, puis le meilleur sera automatiquement remis et
                    // l'utilisateur en sera prévenu (par toast)
                    ClickOnTakeBackAllLettersButton(null, TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, false);
                    ChangeChosenWordAndUpdateMoveHistory(0, true);

                    WeightedSolution? firstSolution = GetAdapter()[0];
                    AssertTool.AssertNotNull(firstSolution);
                    NewWord bestWord = firstSolution!.NewWord;
                    ShowToast(
                        "Le mot " + bestWord.Word + " en " + bestWord.StartingSquare + " a été replacé sur le plateau");
                    keptWord = true;
                }

                if (StoredIsJokerGame)
                {
                    Pair<NewWord, string?>? changedWordAndErrorMessage = TryChangeWordForJokerGame();
                    AssertTool.AssertNotNull(changedWordAndErrorMessage);

                    if (changedWordAndErrorMessage!.second != null)
                    {
                        // When the temporary-word toast was just shown, the joker message waits
                        // 3500 ms so the two toasts do not overlap.
                        DelayTool.DelayToast(this, keptWord ? 3500 : 0,
                                    changedWordAndErrorMessage.second!);
                    }
                }
            }

            // The current base hand is copied into OldHandLetters before the hand dialog opens, so
            // the next round's history record keeps the hand as it was before new letters were
            // picked.
            OldHandLetters = new HandLetters(BaseHandLetters);

            ShowSetHandLettersDialog();
            EnableMainButton(false);
        }
        else if (shouldPullLetters && GetStillLetters().Count <= pulledLettersNumber - BaseHandLetters!.LettersNumber)
        {
            // The dialog shows the hand completed with every remaining bag letter. When the bag is
            // empty, the text includes that hand; otherwise it only asks about completing the hand
            // automatically.
            HandLetters handLettersWithStillLetters = new(BaseHandLetters);
            handLettersWithStillLetters.AddLetters(GetStillLetters());

            string dialogMessage = GetStillLetters().Count == 0
                                       ? "Il n'y a plus de lettres dans le sac. Voulez-vous commencer le nouveau " +
                                         "tour avec le tirage [//" + handLettersWithStillLetters.HandLettersStringQuestionMark + "//] ?"
                                       : "Voulez-vous commencer le nouveau tour en complétant automatiquement la " +
                                         "main avec les dernières lettres restantes dans le sac ?";
            BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, dialogMessage, "ask_start_new_round_with_letters_dialog", true);
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Démarrer", GoToNextStepRunnable);
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Retour");
            ShowDialog(dialog);
        }
        else
        {
            GoToNextStepRunnable();
        }
    }

    private static bool IsSimplifiedValidationEnabled => BoardPage.IsOptionEnabled(OptionsMenuItem.SIMPLIFIED_VALIDATION);

    /// <summary>
    /// Skipping is offered only in duplicate tournament mode, after validation with no word
    /// entered, while the between-rounds timer runs and when skipping is authorized; all four must
    /// hold.
    /// </summary>
    private bool CanSkipBetweenRoundsWait => IsDuplicateTournamentMode
                                             && TrainingManager is
                                             { State: State.WORD_VALIDATED, CurrentWord: null }
                                             && IsBetweenRoundsTimerRunning
                                             && IsDuplicateModeRoundSkipAuthorized;

    /// <summary>
    /// Runs only when the base did not handle the click. It then picks one action from the round
    /// state, and whatever branch ran, the trailing switch on TrainingManager.State handles
    /// tournament start and end. The base result is returned unchanged.
    /// </summary>
    protected override bool ClickOnMainButton(bool fromEnterKey, bool isCtrlKeyPressed = false)
    {
        bool res = base.ClickOnMainButton(fromEnterKey, isCtrlKeyPressed);
        if (!res)
        {
            if (CanSkipBetweenRoundsWait)
            {
                ShowSkipBetweenRoundsDialog();
            }
            else if (!IsDuplicateTournamentMode
                     || TrainingManager.State != State.WORD_VALIDATED
                     || TrainingManager.CurrentWord != null
                )
            {
                // In duplicate mode between rounds, a word on the board is saved to the user list
                // rather than validated.
                if (IsDuplicateTournamentMode && TrainingManager.IsBetweenTwoRounds
                    && TrainingManager.CurrentWord != null)
                {
                    ClickOnUserWordsListRightButton();
                }
                else
                {
                    // A word being entered: an unset joker only triggers a toast. When no round is
                    // running, or skipping is not authorized in duplicate mode, the word is saved
                    // to the list. Ctrl asks for immediate validation, and otherwise the
                    // validation-action choice applies.
                    if (TrainingManager.IsEnteringWord && TrainingManager.CurrentWord != null
                        && (!TrainingManager.IsBetweenTwoRounds || IsDuplicateTournamentMode))
                    {
                        if (TrainingManager.IsSomeJokerTileNotSet(Board))
                        {
                            DisplaySpecifyJokerToast();
                        }
                        else
                        {
                            if (!TrainingManager.IsRoundRunning
                                || (IsDuplicateTournamentMode && !IsDuplicateModeRoundSkipAuthorized))
                            {
                                ClickOnUserWordsListRightButton();
                            }
                            else if (isCtrlKeyPressed)
                            {
                                ShowValidateCurrentWordDialog(TrainingManager.CurrentWord);
                            }
                            else
                            {
                                TryShowValidationActionChoiceDialog(TrainingManager.CurrentWord);
                            }
                        }
                    }
                    else if (TrainingManager.IsRoundRunning && TrainingManager.CurrentWord == null
                             && !TrainingManager.IsDroppingLetters)
                    {
                        // No word on the board during a running round. The question depends on
                        // whether the user list has words: it proposes validating the best of them
                        // (index 0) or passing the round.
                        string dialogMessage;
                        if (UserWordsListSource is not { IsSolutionsListEmpty: false })
                        {
                            dialogMessage = "Vous n'avez aucun mot entré sur le plateau ou dans votre liste.\n" +
                                            "Voulez-vous passer le tour ?";
                        }
                        else
                        {
                            dialogMessage = "Voulez-vous terminer le tour en validant le meilleur mot de " +
                                            "votre liste ? (//" + UserWordsListSource.GetNewWordAt(0).Word
                                            + " en " + UserWordsListSource.GetNewWordAt(0).StartingSquare + " pour "
                                            + TrainingPage.FormatScore(UserWordsListSource.GetNewWordAt(0).Points)
                                            + "//)";
                        }

                        BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, dialogMessage, ASK_FREE_TRAINING_END_ROUND_DIALOG_ID, true);

                        // On confirmation, the top user word is played first when the list is not
                        // empty, then the next round starts.
                        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Valider",
                            () =>
                            {
                                if (GetUserWordsListAdapter() is { IsSolutionsListEmpty: false })
                                {
                                    OnItemClickSearchingWord(0, false);
                                }
                                StartNextRoundAction();
                            });
                        dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler");
                        ShowDialog(dialog);
                    }
                    else if (TrainingManager.IsRoundRunning && TrainingManager.IsSomeJokerTileNotSet(Board))
                    {
                        DisplaySpecifyJokerToast();
                    }
                    else if (TrainingManager.State == State.GAME_ENDED)
                    {
                        // A plain Enter on a finished game does nothing here; a click or
                        // Ctrl+Enter restarts, and only outside a tournament session.
                        if ((!fromEnterKey || isCtrlKeyPressed) && !IsTournamentSession)
                        {
                            ClickOnRestartGameButton();
                        }
                    }
                    else if (TrainingManager.CurrentWord != null)
                    {
                        if (TrainingManager.IsRoundRunning && isCtrlKeyPressed)
                        {
                            ShowValidateCurrentWordDialog(TrainingManager.CurrentWord);
                        }
                        else
                        {
                            TryShowValidationActionChoiceDialog(TrainingManager.CurrentWord);
                        }
                    }
                    else
                    {
                        // Nothing on the board and no running round: go straight to the next
                        // round.
                        StartNextRoundAction();
                    }
                }
            }

            switch (TrainingManager.State)
            {
                // On a tournament's first move, the button is disabled while the background task
                // tells the server that the game started.
                case State.IDLE:
                {
                    // Si en mode Tournoi et placement du premier mot, il faut signaler auprès du serveur le démarrage de la partie,
                    // informer du début d'une nouvelle partie (pour commencer à compter les 20 minutes)
                    if (IsTournamentSession && BasePage.TournamentDataHandler.ShouldAdviseServerNewGameStarted
                                            && Board.MovesNumber == 0)
                    {
                        EnableMainButton(false);
                        new AdviseTournamentGameStartedTask(BasePage.TournamentDataHandler.TournamentPublicId, BasePage.TournamentDataHandler.CurrentPlayedSessionGameNum, BasePage.TournamentDataHandler.CurrentPlayer)
                            .DoInBackgroundAsync();
                    }
                    break;
                }
                case State.GAME_ENDED:
                {
                    // Tournament sessions use their own end-of-game handler, again only for a
                    // click or Ctrl+Enter.
                    if ((!fromEnterKey || isCtrlKeyPressed) && IsTournamentSession)
                    {
                        TournamentSessionGameEndedMainButtonClicked();
                    }

                    break;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// The condition is checked again on confirmation, because the between-rounds wait may have
    /// ended while the dialog was open; in that case the button does nothing.
    /// </summary>
    private void ShowSkipBetweenRoundsDialog()
    {
        BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, "Voulez-vous passer au coup suivant ?",
            ASK_FREE_TRAINING_SKIP_BETWEEN_ROUNDS_DIALOG_ID, true);

        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Passer", () =>
        {
            if (!CanSkipBetweenRoundsWait)
            {
                return;
            }
            StopBetweenRoundsTimer();
            StartNextRoundAction();
        });

        dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler");
        ShowDialog(dialog);
    }

    /// <summary>
    /// The skip dialog is closed before the base moves on, since the wait it offered to skip has
    /// just ended.
    /// </summary>
    protected override void BetweenRoundsTimeEndReached()
    {
        BaseDialog? dialog = FindDialogById(ASK_FREE_TRAINING_SKIP_BETWEEN_ROUNDS_DIALOG_ID);
        dialog?.Dismiss(null);
        base.BetweenRoundsTimeEndReached();
    }

    /// <summary>
    /// The word is first stored in the user list through the base method, which leaves out this
    /// page's bubble handling; if that fails, nothing else happens. It is saved with
    /// removeWordFromBoard false, so it stays on the board while the player confirms, and "Annuler"
    /// takes its letters back.
    /// </summary>
    private void ShowValidateCurrentWordDialog(NewWord word)
    {
        if (!base.ClickOnUserWordsListRightButton())
        {
            return;
        }

        SaveCurrentUserWord(TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, null, false);

        string dialogMessage = "Voulez-vous terminer le tour en validant le mot entré ? (//" + word.Word
                               + " en " + word.StartingSquare + " pour " + FormatScore(word.Points) + "//)";

        BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, dialogMessage, ASK_FREE_TRAINING_END_ROUND_DIALOG_ID, true);
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Valider", StartNextRoundAction);
        dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler",
            () => ClickOnTakeBackAllLettersButton(null, TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, false));

        ShowDialog(dialog);
    }

    /// <summary>
    /// The first time, governed by a preference that defaults to true, the player picks what
    /// confirming a word means. The choice is stored for good: the preference is cleared and the
    /// simplified-validation option is stored and enabled. The game is paused during the question
    /// and resumed after, and later confirmations follow the stored option without asking.
    /// </summary>
    private void TryShowValidationActionChoiceDialog(NewWord currentWord)
    {
        if (PreferencesHelper.GetBooleanFromPrefs("should_show_word_confirmation_action_dialog", true))
        {
            void Inner(bool enableSimplifiedValidation)
            {
                PreferencesHelper.StoreBooleanInPrefs("should_show_word_confirmation_action_dialog", false);
                StoreOption(OptionsMenuItem.SIMPLIFIED_VALIDATION, enableSimplifiedValidation);
                OptionsMenuItemHelper.EnableOption(this, OptionsMenuItem.SIMPLIFIED_VALIDATION, enableSimplifiedValidation);
                if (IsGameInPause)
                {
                    ResumeGame(false);
                }
            }


            if (CanPauseGame && !IsGameInPause)
            {
                PauseGame(false);
            }

            BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, "Action de confirmation",
                "//Choisissez// l'action à réaliser lorsque vous confirmez un mot en 'Partie d'entraînement' :\n\n    - //Terminer le tour// en validant le mot entré\n    - //Enregistrer le mot// dans la liste de droite, pour continuer à chercher" +
                "\n\nVous pourrez modifier ce choix dans les paramètres de jeu, avec l'option \"//Validation simplifiée//\".",
                "choose_validate_action_dialog", false);
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Terminer le tour",
                () =>
                {
                    Inner(true);
                    ShowValidateCurrentWordDialog(currentWord);
                    dialog.Dismiss(null);
                });
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Enregistrer le mot",
                () =>
                {
                    Inner(false);
                    ClickOnUserWordsListRightButton();
                    dialog.Dismiss(null);
                });

            ShowDialog(dialog);
        }
        else if (IsSimplifiedValidationEnabled)
        {
            ShowValidateCurrentWordDialog(currentWord);
        }
        else
        {
            ClickOnUserWordsListRightButton();
        }
    }

    /// <summary>
    /// Numbers rounds from 1 in history order, so the third stored move is key 3, the same
    /// numbering GetTournamentGameRoundResultsJson expects.
    /// </summary>
    protected override Dictionary<int, TournamentGameRoundResultJson> TournamentGameRoundResultJsons
    {
        get
        {
            Dictionary<int, TournamentGameRoundResultJson> results = new();

            // On récupère les mots recherchés pour tous les coups
            int i = 1;
            foreach (StoredMoveResult? store in StoredMovesHistory)
            {
                TournamentGameRoundResultJson resultJson = new(store);
                results.Add(i, resultJson);
                i++;
            }

            return results;
        }
    }

    /// <summary>
    /// In duplicate mode between rounds, when no user list exists yet, the results list is
    /// collapsed and its button hidden. The hand controls are then shown and an empty user-words
    /// list is attached so words can be entered during the wait.
    /// </summary>
    protected override void TryReplaceBestWordsListWithUserWordsList()
    {
        base.TryReplaceBestWordsListWithUserWordsList();

        if (IsDuplicateTournamentMode && TrainingManager.IsBetweenTwoRounds
            && GetUserWordsListAdapter() == null)
        {
            if (ShouldExpandWordsList)
            {
                ClickOnHideShowListButton();
            }

            GetHideListButtonToDisplay(ShouldShowRightHideListButton).IsVisible = false;
            SetHandLettersControlButtonsVisible(true);

            // On crée l'adapter pour saisir les mots
            UserWordsListSource? adapter = GetUserWordsListAdapter();
            if (adapter == null)
            {
                adapter = CreateUserWordsListAdapter(new SolutionsList(), false);
                SetItemsSource(adapter);
            }
        }
    }

    /// <summary>
    /// A word can be kept for the next round only while the game runs, outside driven games and
    /// below index 50. Then manual draws keep any such word, otherwise only iso-tops do. Example:
    /// IsoTopsNumber 3 makes indices 0 to 2 keepable, and index 3 is not.
    /// </summary>
    private bool CanKeepSelectedWordForNextRound(int wordIndex)
    {
        if (TrainingManager.IsGameEnded || IsDrivenGame || wordIndex >= 50)
        {
            return false;
        }

        return ShouldSelectLetters || wordIndex < FreeTrainingStoredMovesHistory.Last.SolutionsList.IsoTopsNumber;
    }

    /// <summary>
    /// For a keepable word, the board and hands are saved with only the listed flags, passing the
    /// last history move's UserWordIndex read before ReplacePreviousMove records the new choice.
    /// Other words go through the base handling.
    /// </summary>
    protected override void ChangeChosenWordAndUpdateMoveHistory(int wordIndex, bool synchronousSave)
    {
        if (CanKeepSelectedWordForNextRound(wordIndex) && wordIndex < 50)
        {
            ChangeChosenWord(wordIndex);

            ISet<WhatToStoreFlag> whatToStore = WhatToStoreHelper.Of(WhatToStoreFlag.BOARD_LETTERS,
                WhatToStoreFlag.LAST_HISTORY_MOVE_HAND_LETTERS, WhatToStoreFlag.LAST_HISTORY_MOVE_CHOSEN_WORD_INDEX,
                WhatToStoreFlag.HAND_LETTERS);

            SaveGame(whatToStore, synchronousSave, FreeTrainingStoredMovesHistory.Last.UserWordIndex);

            FreeTrainingStoredMovesHistory.ReplacePreviousMove(GetNewSelectedWord(wordIndex), wordIndex);
        }
        else
        {
            base.ChangeChosenWordAndUpdateMoveHistory(wordIndex, synchronousSave);
        }
    }

    protected override void StartNewGame(bool closeMenu, DrivenGame? drivenGame, BoardPage.StartNewGameActionType startNewGameActionType = BoardPage.StartNewGameActionType.SHOW_START_DIALOG)
    {
        if (IsTournamentSession)
        {
            Logger.Log("Starting new game (CurrentPlayedGameNum = " + BasePage.TournamentDataHandler.CurrentPlayedSessionGameNum + ")");
        }

        base.StartNewGame(closeMenu, drivenGame, startNewGameActionType);
    }

    protected override bool CanDisplayShowHideListButton() =>
        !IsDuplicateTournamentMode && base.CanDisplayShowHideListButton();

    /// <summary>
    /// Marks words drawn see-through. In replay, after the game or in a driven game, every word
    /// except the selected one is temporary. Otherwise &amp;&amp; binds first: a word is temporary
    /// when draws are automatic and it is not a top, or when its index is 50 or more. Example:
    /// manual mode, index 60, gives temporary.
    /// </summary>
    protected override NewWord HandleWordToAddToBestWordsList(NewWord word, int wordIndex, bool isSelectedWord, bool isTopWord)
    {
        bool isTemporaryWord = IsInReplay || TrainingManager.IsGameEnded || IsDrivenGame
                                   ? !isSelectedWord
                                   : !ShouldSelectLetters && !isTopWord || wordIndex >= 50;
        word.IsTemporary = isTemporaryWord;

        return word;
    }

    /// <summary>
    /// Uses the storer matching the session kind, as the save task does.
    /// </summary>
    public override void RemoveStoredGame()
    {
        IFreeTrainingGameStorer gameStorer = !IsTournamentSession
                                                 ? new FreeTrainingGameStorer() :
                                                 new FreeTrainingTournamentGameStorer();
        gameStorer.RemoveStoredGame();
    }

    /// <summary>
    /// The base update is followed by the local switch, so the grid rows follow the new expansion
    /// state.
    /// </summary>
    protected override void UpdateIsWordsListExpandedOrVisible(bool expandList)
    {
        base.UpdateIsWordsListExpandedOrVisible(expandList);
        SwitchShouldExpandWordsList(expandList);
    }

    /// <summary>
    /// The list is collapsed before the base leaves replay.
    /// </summary>
    protected override void QuitReplay(bool goToLastRound)
    {
        SwitchShouldExpandWordsList(false);
        base.QuitReplay(goToLastRound);
    }

    #region Partie TALRELIA SPEC

    /// <summary>
    /// The members in this region belong to modes this page never enters; each one treats a call as
    /// an error and returns an empty value.
    /// </summary>
    protected override string GetScoresLayoutCountdownValueToDisplay(string playerId)
    {
        AssertTool.ShouldNotBeCalled();
        return "";
    }

    protected override Color GetScoresLayoutCountdownColor(string playerId)
    {
        AssertTool.ShouldNotBeCalled();
        return null!;
    }

    protected override void UpdateScoresLayoutCountdownLabel(string playerId)
    {
        AssertTool.ShouldNotBeCalled();
    }

    protected override bool LoadingInProgressGame
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return false;
        }
    }

    protected override bool ShouldDisplayScoresLayoutCountdown(string playerId)
    {
        AssertTool.ShouldNotBeCalled();
        return false;
    }

    #endregion

    /// <summary>
    /// After the base re-display, each free-training step is shown again with forceDisplay where
    /// the helper accepts it. Steps not listed get nothing more.
    /// </summary>
    protected override void TryDisplayBubbleAgain(BubbleStepInfoContainer bubbleContainer)
    {
        base.TryDisplayBubbleAgain(bubbleContainer);

        switch (bubbleContainer.BubbleStep)
        {
            case BubbleStep.BEST_WORDS_LIST:
            {
                TryDisplayUserWordValidatedBubble(true);
                break;
            }
            case BubbleStep.BEST_WORDS_LIST_EXPANDED:
            {
                DisplayListExpandedBubble();
                break;
            }
            case BubbleStep.GO_TO_NEXT_ROUND:
            {
                TryDisplayNextRoundBubble(true);
                break;
            }
            case BubbleStep.SAVE_WORD:
            {
                TryDisplaySaveWordBubble(true);
                break;
            }
            case BubbleStep.SAVED_WORD:
            {
                TryDisplaySavedWordBubble(true);
                break;
            }
        }
    }

    /// <summary>
    /// In duplicate mode, a new hand enables the main button only when skipping a round is
    /// authorized.
    /// </summary>
    protected override void HandLettersDrawn(HandLetters? newBaseHandLetters, HandLetters? currentHandLetters, bool quietly)
    {
        base.HandLettersDrawn(newBaseHandLetters, currentHandLetters, quietly);

        if (IsDuplicateTournamentMode)
        {
            EnableMainButton(IsDuplicateModeRoundSkipAuthorized);
        }
    }

    /// <summary>
    /// No list button during a running round, before any result exists (IDLE with MaxScore 0), or
    /// while the duplicate-mode user list is shown between rounds. Otherwise the button is visible
    /// when the list has words and showing it is allowed, and both buttons' images follow the
    /// expansion. The unused side's button is always hidden.
    /// </summary>
    protected override void UpdateHideListButtonState()
    {
        bool shouldShowRightHideListButton = ShouldShowRightHideListButton;

        // Pour un tour de mode tournoi, pas de bouton
        if (TrainingManager.IsRoundRunning
            || (TrainingManager.State == State.IDLE && MaxScore == 0)
            || (IsDuplicateTournamentMode && TrainingManager is
                    { IsBetweenTwoRounds: true } && GetAdapter() is UserWordsListSource))
        {
            GetHideListButtonToDisplay(shouldShowRightHideListButton).IsVisible = false;
        }
        else
        {
            GetHideListButtonToDisplay(shouldShowRightHideListButton).IsVisible
                = GetAdapter() is { IsSolutionsListEmpty: false } && CanDisplayShowHideListButton();

            GetHideListButtonToDisplay(shouldShowRightHideListButton).ImageSourceName = ShouldExpandWordsList
                ? "shrink_button_background"
                : "expand_button_background";

            GetHideListButtonToHide(shouldShowRightHideListButton).ImageSourceName = ShouldExpandWordsList
                ? "shrink_button_background"
                : "expand_button_background";
        }

        GetHideListButtonToHide(shouldShowRightHideListButton).IsVisible = false;
    }

    /// <summary>
    /// The maximum score is part of the score text, so updating the maximum just redraws the score.
    /// </summary>
    protected override void UpdateMaxScoreUi() => UpdateScoreUi();

    /// <summary>
    /// The training container is built from the stored settings; the time settings are cast to
    /// DuplicateTimeSettings.
    /// </summary>
    protected override TrainingContainer GetCurrentTrainingContainer() =>
        FreeTrainingImpl.GetCurrentTrainingContainer(StoredGameSettings, StoredIsJokerGame, (DuplicateTimeSettings)StoredTimeSettings,
            StoredOdsNum, StoredVocLevel);

    /// <summary>
    /// Before play starts, the list is collapsed and any skip dialog closed. In duplicate mode the
    /// main button is disabled and the between-rounds timer stopped, so the wait cannot end a
    /// second time.
    /// </summary>
    protected override void StartUserPlay(int fromTimeMs = -1)
    {
        SwitchShouldExpandWordsList(false);

        BaseDialog? dialog = FindDialogById(ASK_FREE_TRAINING_SKIP_BETWEEN_ROUNDS_DIALOG_ID);
        dialog?.Dismiss(null);

        if (IsDuplicateTournamentMode)
        {
            EnableMainButton(false);
            StopBetweenRoundsTimer();
        }

        base.StartUserPlay(fromTimeMs);
    }

    /// <summary>
    /// When time runs out with no word on the board but saved words in the list, the first saved
    /// word (index 0) is played before the base ends the round.
    /// </summary>
    protected override void TimeEndReached()
    {
        AssertTool.AssertNotNull(UserWordsListSource);
        ClickOnTakeBackAllLettersButton(null, TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, false);
        if (TrainingManager.CurrentWord == null && UserWordsListSource!.SolutionsNumber > 0)
        {
            OnItemClickSearchingWord(0, false);
        }
        base.TimeEndReached();
    }

    /// <summary>
    /// In duplicate mode after validation, the timer is drawn gray.
    /// </summary>
    protected override Color GetTimerViewTextColor(long timeMs)
    {
        if (IsDuplicateTournamentMode && TrainingManager.State == State.WORD_VALIDATED)
        {
            return Microsoft.Maui.Graphics.Colors.Gray;
        }

        return base.GetTimerViewTextColor(timeMs);
    }

    /// <summary>
    /// Adds a spoken "time left" alert in duplicate mode, skipped when the computed time left is
    /// zero or less.
    /// </summary>
    protected override void PlayNotMuchTimeLeftAlert()
    {
        base.PlayNotMuchTimeLeftAlert();

        // Ajout d'une alerte vocale ('Il vous reste x')
        if (IsDuplicateTournamentMode)
        {
            int timeLeft = GetTtsAlertTimeFromEnd;
            if (timeLeft <= 0)
            {
                return;
            }

            TextToSpeechManager.PlayTts(
                    "Il vous reste " + TextTool.HandlePlural(timeLeft, false, "seconde") + ".",
                    TextToSpeechCancellationTokenSource);
        }
    }

    protected override UserWordsListSource CreateUserWordsListAdapter(SolutionsList wordsList, bool hasTemporaryUserWord) =>
              UserWordsListSource.NewInstance(wordsList, hasTemporaryUserWord);

    /// <summary>
    /// The joker letter change applies to whichever word is currently selected in the list.
    /// </summary>
    protected override int GetChangeLetterForJokerWordIndex() => GetAdapter().SelectedItemIndex;

    protected override void StopUserPlayEnd()
    {
        TryShowResults(">StopUserPlayEnd");
    }

    /// <summary>
    /// Pending tile insertions are cancelled before the base stops play. In duplicate mode the
    /// button stays disabled unless the game has ended, and the spoken announcements start on the
    /// thread pool.
    /// </summary>
    protected override void StopUserPlay()
    {
        TouchableHandTileView.CancelCurrentWordInsertionAction();
        TouchableBoardTileView.CancelCurrentWordInsertionAction();

        base.StopUserPlay();

        if (IsDuplicateTournamentMode)
        {
            bool gameEnded = TrainingManager.IsGameEnded;
            if (!gameEnded)
            {
                EnableMainButton(false);
            }

            Task.Run(() => AnnounceTop(gameEnded));
        }
    }

    /// <summary>
    /// First link of the spoken chain: top word, then the sum-up, then either the game-end text or
    /// the between-rounds delay. The accentuated word is awaited off the UI thread, then speech is
    /// started on it.
    /// </summary>
    private async void AnnounceTop(bool isGameEnded)
    {
        NewWord bestWord = BestWordsForCurrentMove!.Get(0);

        string rawWord = await WordsDefinitions.GetAccentuatedWord(bestWord.Word, StoredOdsNum);
        string adjustedWord = TextToSpeechManager.HandleWordSpecialCases(rawWord).ToLower();

        PlatformDependant.RunOnUiThread(() =>
        {
            // Annonce vocale du mot trouvé, de son placement et de son nombre de points pour le top
            string rawTtsText = TextToSpeechManager.GetTopWordSpeechText(bestWord, adjustedWord, out int ttsDurationMs);

            // Synchronized games play at once and push the shared timeline forward by the speech
            // length. The sum-up is then delayed by exactly that length, with the same token so a
            // cancellation also stops the chain.
            if (IsSynchronizedOnlineGame)
            {
                // On joue l'annonce immédiatement (sans queue_flush) et on différe la transition vers le
                // "word sum-up" de la MÊME durée que l'annonce, pour ne laisser aucun silence entre les deux.
                TextToSpeechManager.PlayTts(rawTtsText, TextToSpeechCancellationTokenSource);
                // On incrémente le vals_end_ms de la durée de l'annonce, pour que la pause synchronisée en cours ne soit pas dépassée
                AdvanceSynchronizedTimelineByMs(ttsDurationMs);
                DelayTool.DelayUiThreadAction(ttsDurationMs,
                    () => AnnounceWordSumup(bestWord, adjustedWord, isGameEnded),
                    TextToSpeechCancellationTokenSource);
            }
            else
            {
                // En ligne classique, queue_flush=true interromprait TextToSpeechManager.AskForMute → on attend
                // 1s avant de lancer l'annonce du "word sum-up" pour laisser le temps au CancellationToken asynchrone de résoudre.
                TextToSpeechManager.PlayTts(rawTtsText, TextToSpeechCancellationTokenSource,
                    () => AnnounceWordSumup(bestWord, adjustedWord, isGameEnded),
                    1000);
            }
        });
    }

    /// <summary>
    /// Same pattern as AnnounceTop. The next step is the game-end text when the game ended when
    /// play stopped, otherwise the between-rounds delay.
    /// </summary>
    private void AnnounceWordSumup(NewWord bestWord, string adjustedWord, bool isGameEnded)
    {
        string rawText = TextToSpeechManager.GetTopWordSumupSpeechText(bestWord, adjustedWord, out int ttsDurationMs);

        if (IsSynchronizedOnlineGame)
        {
            TextToSpeechManager.PlayTts(rawText, TextToSpeechCancellationTokenSource);
            // On incrémente le vals_end_ms de la durée de l'annonce, pour que la pause synchronisée en cours ne soit pas dépassée
            AdvanceSynchronizedTimelineByMs(ttsDurationMs);
            // Avance de la timeline 'connue' par les clients du même delta que le délai TTS :
            // la transition "Prochaine étape" ci-dessous démarre après que l’annonce vocale soit terminée (même chronologie ms).
            DelayTool.DelayUiThreadAction(ttsDurationMs,
                isGameEnded ? (Action) AnnounceGameEndAfterTtsDelay : AnnounceDelayUntilNextRound,
                TextToSpeechCancellationTokenSource);
        }
        else
        {
            TextToSpeechManager.PlayTts(rawText, TextToSpeechCancellationTokenSource,
                isGameEnded ? AnnounceGameEndAfterTtsDelay : AnnounceDelayUntilNextRound,
                1000);
        }
    }

    private void AnnounceGameEndAfterTtsDelay()
    {
        TextToSpeechManager.PlayTts(TextToSpeechManager.GetGameEndedText(RoundsNumber, MaxScore),
            TextToSpeechCancellationTokenSource, null);
    }

    /// <summary>
    /// Sets up the wait before the next round: 20 s in synchronized games, otherwise the stored
    /// setting. Example: a stored 15 gives 15000 ms. In synchronized games the delay is recomputed
    /// against the shared deadline; a result of zero or less goes straight to the next step instead
    /// of starting a 0 ms timer.
    /// </summary>
    private void AnnounceDelayUntilNextRound()
    {
        // Annonce vocale pour le temps qui reste avant le prochain coup
        int timeBeforeNextRoundSec = IsSynchronizedOnlineGame ? 20
            : BoardPage.StoredTimeBetweenRounds;
        int delayMillis = timeBeforeNextRoundSec * 1000;

        // En mode synchronisé, un client en retard (ou dont le TTS a dépassé la deadline absolue)
        // verra son annonce clampée à 0 par GetSynchronizedPauseDurationMs. Sans garde-fou, un
        // BetweenRoundsTimer de 0 ms expire immédiatement → GoToNextStep() puis une 2e fois via
        // la deadline affichée → CreateTrainingRound() / GenerateHand() en double.
        int computedDelayMs = IsSynchronizedOnlineGame ? GetSynchronizedPauseDurationMs(delayMillis) : delayMillis;
        if (computedDelayMs <= 0)
        {
            // Deadline synchronisée déjà passée côté client : on passe directement au prochain coup.
            GoToNextStep();
            return;
        }

        // The top bar becomes a countdown over the computed delay, and the between-rounds timer
        // starts with the same duration.
        UpdateRoundStartTimeMs(-1);
        SetTopTimeBarMaxMs(computedDelayMs);
        ShowTopTimeBarView(true);
        StartBetweenRoundsTimer(computedDelayMs);
    }

    #region Bubbles

    /// <summary>
    /// Only a user-driven change counts as having seen the saved-word bubble.
    /// </summary>
    protected override void ItemChangedSearchingWord(bool fromUser)
    {
        if (fromUser)
        {
            // Si l'utilisateur a consulté la position d'un mot sur le plateau, la bulle d'affichage du mot sauvegardé peut être cachée
            if (IsShowingBubble(BubbleStep.SAVED_WORD))
            {
                TryDismissBubble();
            }

            BoardPage.BubbleHasBeenValidated(BubbleStep.SAVED_WORD);
        }
    }

    /// <summary>
    /// In manual-draw mode, both best-score percentages shown are forced to zero.
    /// </summary>
    protected override void SetScoreViewBestScorePercent(float bestScorePercent, float secondaryScorePercent, TrainingContainer trainingContainer, bool shouldSelectLetters) =>
        SetScoreViewBestScorePercent(shouldSelectLetters ? 0f : bestScorePercent, shouldSelectLetters ? 0f : secondaryScorePercent);

    /// <summary>
    /// Checked in order. Duplicate mode between rounds always shows the save image; a running round
    /// without simplified validation, or duplicate mode without skip rights, shows save when a word
    /// is present. Otherwise the image is validate, and it is the no-word variant whenever
    /// CurrentWord is null.
    /// </summary>
    protected override string GetSearchingForWordValidateButtonImage()
    {
        if (IsDuplicateTournamentMode && TrainingManager.IsBetweenTwoRounds)
        {
            return "save_button_background";
        }

        if (!IsSimplifiedValidationEnabled && TrainingManager.IsRoundRunning)
        {
            return TrainingManager.CurrentWord != null ? "save_button_background" : "validate_without_word_button_background";
        }

        if (IsDuplicateTournamentMode && !IsDuplicateModeRoundSkipAuthorized)
        {
            return TrainingManager.CurrentWord != null ? "save_button_background" : "validate_without_word_button_background";
        }

        return TrainingManager.CurrentWord != null ? "validate_button_background" : "validate_without_word_button_background";
    }

    #endregion

    /// <summary>
    /// The main button is re-enabled after a save, except in duplicate mode while the game is still
    /// going. A round result is sent at the end of a round in tournament sessions that send every
    /// round, except for the final round of a synchronized online game.
    /// </summary>
    public override void SavingDone(bool isRoundEnd)
    {
        base.SavingDone(isRoundEnd);

        if (!IsDuplicateTournamentMode || TrainingManager.IsGameEnded)
        {
            EnableMainButton();
        }

        // En profiter pour envoyer les résultats au serveur
        bool isTournamentRoundOrLastTournamentRoundWhilePlaying = isRoundEnd && IsTournamentSession && BasePage.TournamentDataHandler.ShouldSendResultsAtEachRound;
        // Ne pas envoyer les résultats de chaque coup pour un tournoi online synchronisé, sinon on va envoyer 3 fois le résultat final (ROUND_END + GAME_END + TOURNAMENT_GAME_RESULT_END_END)
        // et le serveur risque de recevoir un résultat plus tôt, fermer et traiter le jeu, provocant le crash final quand un ROUND_END s’apprête à être envoyé
        if (isTournamentRoundOrLastTournamentRoundWhilePlaying && (!TrainingManager.IsGameEnded || !IsSynchronizedOnlineGame))
        {
            SendTournamentRoundResult();
        }
    }

    /// <summary>
    /// Synchronized games skip the base success handling.
    /// </summary>
    protected override void SendRoundResultSuccessedAction()
    {
        if (!IsSynchronizedOnlineGame)
        {
            base.SendRoundResultSuccessedAction();
        }
    }

    /// <summary>
    /// When the base leaves Enter unhandled and no pause or menu is showing, it acts as the main
    /// button and is reported as handled.
    /// </summary>
    protected override bool EnterKeyPressed(bool isCtrlKeyPressed)
    {
        bool res = base.EnterKeyPressed(isCtrlKeyPressed);

        if (!res)
        {
            if (IsGameInPause || IsSomeMenuDisplayed)
            {
                return res;
            }

            TryClickOnMainButton(isCtrlKeyPressed);
            res = true;
        }

        return res;
    }

    protected override Color MainLayoutBackgroundColor => TalreLia.utils.Colors.overallBoardBackgroundColor;

    public override void ClickOnGameEndedLabel()
    {
        ShowEndGameDialog();
    }

    public override void KeyPressed(char letter, bool isShiftKeyPressed)
    {
        base.KeyPressed(letter, isShiftKeyPressed);

        // Typed letters also go to an open hand-setting dialog, if one is open.
        CurrentSetHandDialog?.KeyPressed(letter);
    }

    /// <summary>
    /// The save-word bubble is offered once a word uses at least two hand letters, from the second
    /// round on, and not while topping.
    /// </summary>
    protected override void TryDisplayBubbleAfterLetterAdd()
    {
        base.TryDisplayBubbleAfterLetterAdd();

        if (!IsShowingSomeBubble && TrainingManager.CurrentWord.UsedFromHandLettersNumber >= 2 && Board.MovesNumber >= 1
            && !IsTopping)
        {
            TryDisplaySaveWordBubble();
        }
    }

    /// <summary>
    /// Adds bubble handling around the base save. A successful save validates the save and validate
    /// steps and may then show the saved-word bubble.
    /// </summary>
    public override bool ClickOnUserWordsListRightButton()
    {
        if (base.ClickOnUserWordsListRightButton())
        {
            SaveCurrentUserWord(TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, null, true);

            if (IsShowingBubble(BubbleStep.SAVE_WORD) || IsShowingBubble(BubbleStep.VALIDATE_WORD))
            {
                TryDismissBubble();
            }

            BoardPage.BubbleHasBeenValidated(BubbleStep.SAVE_WORD);
            BoardPage.BubbleHasBeenValidated(BubbleStep.VALIDATE_WORD);

            if (!IsShowingSomeBubble)
            {
                TryDisplaySavedWordBubble();
            }
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// A copy of the word is taken before any optimization and passed on as the non-optimized word.
    /// The first round optimizes placement; later rounds on desktop take the points and joker
    /// indices of the first joker optimization result. Later rounds on mobile save the word as
    /// placed.
    /// </summary>
    protected override void SaveCurrentUserWord(TrainingManager.UpdateWordType updateWordType = TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, NewWord? nonOptimizedWord = null, bool removeWordFromBoard = true)
    {
        NewWord currentWord = TrainingManager.CurrentWord;
        NewWord nonOptimizedCurrentWord = new(TrainingManager.CurrentWord!);

        if (IsFirstRound)
        {
            TryOptimizeFirstRoundUserWordPosition(currentWord, PlatformTool.IsDesktop);
        }
        else if (PlatformTool.IsDesktop)
        {
            List<NewWord> words = TryOptimizeWordJokerPosition(currentWord, true, true);

            currentWord.Points = words[0].Points;
            currentWord.JokerIndices = words[0].JokerIndices;
        }

        base.SaveCurrentUserWord(updateWordType, nonOptimizedCurrentWord, removeWordFromBoard);
    }

    /// <summary>
    /// The negative is MaxScore minus UserScore, and the detail lines appear only when it is
    /// positive. The record comes from the first best-score container, or 0 when there is none.
    /// Remarks are added only for automatic draws, outside driven games or for valid ones.
    /// </summary>
    private void ShowEndGameDialog()
    {
        int negativPoints = MaxScore - UserScore;

        string dialogMessage
            = $"Score : //{UserScore} / {MaxScore} pts//";

        if (negativPoints > 0)
        {
            dialogMessage += "\n";
            dialogMessage += $"Vous avez fait //{getScorePercent()}//, avec un négatif de //-" +
                             $"{FormatScore(negativPoints)}//.\n";
            dialogMessage += GetFoundTopsNumberString() + "\n";
            dialogMessage += GetFoundScrabblesNumberString();
        }

        float bestRecord = FreeTrainingImpl.GetBestScoresContainers(GetCurrentTrainingContainer(),
            DrivenGame, PreciseTrainingMode).first?.Percent ?? 0f;
        float score = (float) UserScore / MaxScore * 100;

        if (!ShouldSelectLetters && (!IsPlayingDrivenGame() || DrivenGame!.IsValid))
        {
            string endGameDialogMessage = "\n\n";
            string record = IsPlayingDrivenGame() ? " sur cette partie" : "";
            if (score == 100)
            {
                if (bestRecord == 100)
                {
                    endGameDialogMessage += "Bravo, vous avez (encore) topé la partie !"
                                            + (IsPlayingDrivenGame() ? "" : " Vous n'avez peut-être plus besoin de TalreLia maintenant ! ;)");
                }
                else
                {
                    endGameDialogMessage += "Waouh, vous avez topé la partie ! Ça va être dur de battre votre record" + record + " maintenant...";
                }
            }
            else if (score == 0)
            {
                endGameDialogMessage += "0 %, c'est pas mal... mais vous pouvez faire mieux ! ;)";
            }
            else
            {
                if (bestRecord > 0)
                {
                    if (bestRecord == 100)
                    {
                        endGameDialogMessage +=
                            "Impossible de faire mieux que votre précédent record de 100%" + record + " !";
                    }
                    else
                    {
                        // Remarks depend on the absolute gap between record and score. Example:
                        // record 62.0 and score 65.5 give a gap of 3.5, which falls in the "more
                        // than 2" band.
                        float bestScoreDelta = Math.Abs(bestRecord - score);
                        string bestRecordPercent = TrainingPage.FormatFloatToPercent(bestRecord, 1);
                        if (score > bestRecord)
                        {
                            if (bestScoreDelta > 10)
                            {
                                endGameDialogMessage += "Félicitations, vous avez explosé votre précédent record" + record
                                                        + " qui était de " + bestRecordPercent + " !";
                            }
                            else if (bestScoreDelta > 5)
                            {
                                endGameDialogMessage += "Bravo, vous avez largement battu votre record" + record
                                                        + " qui était de " + bestRecordPercent + " !";
                            }
                            else if (bestScoreDelta > 2)
                            {
                                endGameDialogMessage += "Bravo, vous avez battu votre record" + record
                                                        + " qui était de " + bestRecordPercent + " !";
                            }
                            else if (bestScoreDelta > 1)
                            {
                                endGameDialogMessage += "Bravo, vous avez amélioré de peu votre record" + record
                                                        + " qui était de " + bestRecordPercent + " !";
                            }
                            else
                            {
                                endGameDialogMessage += "Vous avez battu d'un chouïa votre record" + record
                                                        + " qui était de " + bestRecordPercent + " !";
                            }
                        }
                        else if (score < bestRecord)
                        {
                            if (bestScoreDelta > 10)
                            {
                                endGameDialogMessage +=
                                    "Aïe, vous n'étiez pas en forme sur ce coup-là, votre record de "
                                    + bestRecordPercent + record + " reste loin.\n";
                                endGameDialogMessage += "Vous ferez mieux la prochaine fois !";
                            }
                            else if (bestScoreDelta > 5)
                            {
                                endGameDialogMessage += "Dommage, vous n'étiez pas très loin de votre record de "
                                                        + bestRecordPercent
                                                        + record + " !";
                            }
                            else if (bestScoreDelta > 2)
                            {
                                endGameDialogMessage +=
                                    "Pas mal, vous étiez tout près de votre record de " + bestRecordPercent + record
                                    + " !";
                            }
                            else if (bestScoreDelta > 1)
                            {
                                endGameDialogMessage += "Vous êtes passé à rien de battre votre record de " +
                                                        bestRecordPercent + record + " !\n";
                                endGameDialogMessage += "La prochaine fois, c'est la bonne !";
                            }
                            else
                            {
                                endGameDialogMessage +=
                                    "Quelques points de plus et vous battiez votre record de " + bestRecordPercent
                                    + record
                                    + ", dommage !\n";
                                endGameDialogMessage += "La prochaine fois, c'est la bonne !";
                            }
                        }
                        else
                        {
                            endGameDialogMessage += "Incroyable, vous avez égalisé votre record" + record
                                                    + " ! C'est sûr, vous allez le " + "battre " + "la " +
                                                    "prochaine " +
                                                    "fois !";
                        }
                    }
                }
                else
                {
                    endGameDialogMessage += "Nouveau record établi" + record + " !";
                }
            }

            dialogMessage += endGameDialogMessage;
        }

        ShowEndGameDialog(dialogMessage);
    }

    private string getScorePercent() => GetScorePercent(UserScore, MaxScore);

    public override void ClickOnWordInfoButton(string baseTirage, string word)
    {
        base.ClickOnWordInfoButton(baseTirage, word);

        if (IsShowingBubble(BubbleStep.BEST_WORDS_LIST_EXPANDED))
        {
            TryDismissBubble();
        }

        BoardPage.BubbleHasBeenValidated(BubbleStep.BEST_WORDS_LIST_EXPANDED);
        if (!IsShowingSomeBubble)
        {
            TryDisplayNextRoundBubble();
        }
    }

    /// <summary>
    /// Points at the visible hide-list button. Placement follows orientation and alignment follows
    /// the button's side.
    /// </summary>
    private void TryDisplayUserWordValidatedBubble(bool forceDisplay = false)
    {
        if (CanDisplayBubble(BubbleStep.BEST_WORDS_LIST, forceDisplay))
        {
            string message
                = "Le \"top\" (= meilleur mot) et votre mot (s'il est valide) s'affichent. Cliquez ici pour " +
                  "afficher tous les mots possibles, triés par ordre de points.";
            DisplayBubble(BubbleStep.BEST_WORDS_LIST, GetHideListButtonToDisplay(ShouldShowRightHideListButton),
                BasePage.ScreenTool.IsLandscape() ? BubblePosition.RIGHT_OPPOSITE : BubblePosition.ABOVE,
                ShouldShowRightHideListButton ? BubbleAlignPosition.RIGHT : BubbleAlignPosition.LEFT, message,
                BasePage.ScreenTool.IsLandscape() ? BubbleHeightType.SMALL : BubbleHeightType.NORMAL);
        }
    }

    /// <summary>
    /// Always displays when called; callers check CanDisplayBubble first, or force it when
    /// replaying a bubble.
    /// </summary>
    private void DisplayListExpandedBubble()
    {
        const string message
            = "Cliquez sur n'importe quel mot pour voir son placement sur le plateau, ou cliquez sur l'icône " +
              "d'information pour voir sa définition";
        DisplayBubble(BubbleStep.BEST_WORDS_LIST_EXPANDED, BestWordsListView,
            BasePage.ScreenTool.IsLandscape() ? BubblePosition.RIGHT_OPPOSITE : BubblePosition.ABOVE,
            BubbleAlignPosition.WIDE,
            message, BasePage.ScreenTool.IsLandscape() ? BubbleHeightType.SMALL : BubbleHeightType.NORMAL);
    }

    /// <summary>
    /// The keyboard hint about the space key is added only on desktop.
    /// </summary>
    private void TryDisplaySaveWordBubble(bool forceDisplay = false)
    {
        if (CanDisplayBubble(BubbleStep.SAVE_WORD, forceDisplay))
        {
            string message
                = "Cliquez sur la disquette à droite du mot" + (PlatformTool.IsDesktop ? " ou sur la touche 'espace' de votre clavier" : "")
                                                       + " si vous voulez le sauvegarder";
            DisplayBubble(BubbleStep.SAVE_WORD, BestWordsListView, BubblePosition.ABOVE,
                BubbleAlignPosition.WIDE, message,
                BasePage.ScreenTool.IsLandscape() ? BubbleHeightType.VERY_SMALL : BubbleHeightType.SMALL);
        }
    }

    private void TryDisplaySavedWordBubble(bool forceDisplay = false)
    {
        if (CanDisplayBubble(BubbleStep.SAVED_WORD, forceDisplay))
        {
            const string message
                = "Vous pouvez stocker plusieurs mots dans cette liste, comme un brouillon. Pour en remettre un sur" +
                  " le plateau, cliquez dessus.";
            DisplayBubble(BubbleStep.SAVED_WORD, BestWordsListView,
                BasePage.ScreenTool.IsLandscape() ? BubblePosition.RIGHT_OPPOSITE : BubblePosition.ABOVE,
                BubbleAlignPosition.WIDE, message,
                BasePage.ScreenTool.IsLandscape() ? BubbleHeightType.SMALL : BubbleHeightType.NORMAL);
        }
    }

    #region Champs graphiques

    /// <summary>
    /// Binds the abstract layout members to the named elements of this page's XAML.
    /// </summary>
    protected override MainLayout MainLayout => MainLayoutVar;
    protected override Grid MainLeftLayout => MainLeftLayoutVar;
    protected override Grid BoardLayoutContainer => BoardLayoutContainerVar;
    protected override StackLayout BoardLayout => BoardLayoutVar;
    protected override Grid BoardContainerGrid => BoardMainGridVar;
    protected override BoxView BoardRightSeparatorView => BoardRightSeparatorViewVar;
    protected override BoxView BoardTopSeparatorView => BoardTopSeparatorViewVar;
    protected override BoxView ControlsTopSeparatorView => ControlsTopSeparatorViewVar;
    protected override Grid RightButtonsLayout => RightButtonsLayoutVar;
    protected override CustomImageGridButton MainButton => MainButtonVar;
    protected override CustomImageGridButton CheckWordOrOptionsButton => CheckWordButtonVar;
    protected override CustomImageGridButton ChatButton => ChatButtonVar;
    protected override CustomImageGridButton MoreButton => MoreButtonVar;
    protected override CustomImageGridButton HideWordsListLeftButton => HideWordsListLeftButtonVar;
    protected override CustomImageGridButton HideWordsListRightButton => HideWordsListRightButtonVar;

    protected override BestWordsListView BestWordsListView => BestWordsListViewVar;
    protected override Grid MainGrid => MainGridVar;
    protected override Grid ControlsLayout => ControlsLayoutVar;
    protected override Grid HandLettersControlButtons => HandLettersControlButtonsVar;
    protected override CustomImageGridButton SortLettersButton => SortLettersButtonVar;
    protected override CustomImageGridButton ShuffleLettersButton => ShuffleLettersButtonVar;
    protected override CustomImageGridButton TakeBackLastLetterButton => TakeBackLastLetterButtonVar;

    protected override Grid ScoreTimeLayout => ScoreTimeLayoutVar;
    protected override Grid UserScoreViewLayout => UserScoreViewLayoutVar;
    protected override CustomSpannableLabel UserScoreTextView => UserScoreTextViewVar;
    public override BoardLettersGrid BoardLettersGrid => BoardLettersGridVar;
    protected override Grid MoreMenuOverallGrid => MoreMenuOverallGridVar;
    protected override Grid MoreMenuGrid => MoreMenuGridVar;
    protected override Grid SettingsMenuOverallGrid => SettingsMenuOverallGridVar;
    protected override Grid SettingsMenuGrid => SettingsMenuGridVar;
    protected override Grid OptionsMenuOverallGrid => OptionsMenuOverallGridVar;
    protected override Grid OptionsMenuGrid => OptionsMenuGridVar;
    protected override BoxView MenuBackgroundOpacityView => MenuBackgroundOpacityViewVar;

    protected override CustomStackLayout BoardColumnsNumbersTopLayout => BoardColumnsNumbersTopLayoutVar;
    protected override CustomStackLayout BoardColumnsNumbersBottomLayout => BoardColumnsNumbersBottomLayoutVar;
    protected override CustomStackLayout BoardRowsNumbersLeftLayout => BoardRowsNumbersLeftLayoutVar;
    protected override CustomStackLayout BoardRowsNumbersRightLayout => BoardRowsNumbersRightLayoutVar;

    protected override Grid MainGridLayout => MainGridLayoutVar;

    protected override Label NotInvasiveToastLabel => NotInvasiveToastLabelVar;
    protected override Grid NotInvasiveToastContainer => NotInvasiveToastGridVar;
    protected override VerticalStackLayout ReplayLeftButtonsLayout => ReplayLeftButtonsLayoutVar;
    protected override CustomImageGridButton ReplayLeftButton => ReplayLeftButtonVar;
    protected override CustomImageGridButton LeaveReplayButton => LeaveReplayButtonVar;

    #endregion

    #region Champs éléments graphiques talrelia spec

    /// <summary>
    /// The members in this region are never used on this page; any call is treated as an error and
    /// returns null!.
    /// </summary>
    protected override CustomStackLayout SpecLayout
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return null!;
        }
    }

    protected override CustomStackLayout SpecSwitchButtons
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return null!;
        }
    }

    protected override CustomStackLayout SpecPlayersLayout
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return null!;
        }
    }

    protected override CustomStackLayout SpecHistoryLayout
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return null!;
        }
    }

    protected override SimpleGridButton SpecPlayersSwitchButton
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return null!;
        }
    }

    protected override SimpleGridButton SpecHistorySwitchButton
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return null!;
        }
    }

    protected override CustomStackLayout OnlineModeLayout
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return null!;
        }
    }

    protected override Label LatencyLabel
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return null!;
        }
    }

    protected override CustomStackLayout OnlineModeScoresLayout
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return null!;
        }
    }

    #endregion
}
