/*
 * Sets up the start dialog for free training games. ApplyFontSize fills the pickers, putting the
 * user's saved game mode first so that index 0 selects it. UpdateLayoutDrivenGame shows or hides
 * the Ods, vocabulary and letter-choice controls for the selected mode.
 * UpdateTournamentChronoOptions relabels the tournament entries for the speed-run time modes. For
 * SpeedRun300 and SpeedRun150, starting first opens the tournament results page and continues to
 * base.TryStartGame only when that page's callback reports no exception; if it reports one, the
 * tournament picker goes back to its previous index.
 */
using System;
using TalreLia.data;
using TalreLia.drawables;
using TalreLia.game_object;
using TalreLia.game_object.game_state;
using TalreLia.language;
using TalreLia.local_save;
using TalreLia.pages;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Primitives;
using Sentry;
using TimeZoneConverter;
using Image = Microsoft.Maui.Controls.Image;

namespace TalreLia.dialogs;

public partial class FreeTrainingGameStartDialog
{
    protected override void ApplyFontSize(double titleFontSize, double subtitleFontSize)
    {
        base.ApplyFontSize(titleFontSize, subtitleFontSize);
        // The saved UI game mode decides which item comes first, and index 0 is preselected, so
        // the dialog opens on the mode used last.
        GameMode initialGameMode = GameData.AppDatas.User.UiState.GameMode;
        if (initialGameMode == GameMode.Classique)
        {
            // For Classique the order is french then objet insolite; each branch below lists its
            // own mode first, followed by the other modes.
            GameModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.frenchVar));
            GameModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.objetInsoliteVar));
            GameModePickerVar.SelectedIndex = 0;
        }
        else if (initialGameMode == GameMode.ObjetInsolite)
        {
            GameModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.objetInsoliteVar));
            GameModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.frenchVar));
            GameModePickerVar.SelectedIndex = 0;
        }
        else if (initialGameMode == GameMode.TirageImpose)
        {
            GameModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.fixedTileDrawVar));
            GameModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.objetInsoliteVar));
            GameModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.frenchVar));
            GameModePickerVar.SelectedIndex = 0;
        }
        else if (initialGameMode == GameMode.Semantique)
        {
            GameModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.semanticMode));
            GameModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.frenchVar));
            GameModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.objetInsoliteVar));
            GameModePickerVar.SelectedIndex = 0;
        }
        else
        {
            // No items are added here, so the mode picker stays empty; the exception is only sent
            // to Sentry and is never thrown.
            SentrySdk.CaptureException(new Exception("Unknown gameplay setting enum value : " + initialGameMode));
        }

        VocLevelPickerVar.Items.Add(LanguageUtils.GetString(AppStr.dictionaryVar));
        VocLevelPickerVar.Items.Add(LanguageUtils.GetString(AppStr.regularVocabularyVar));
        VocLevelPickerVar.Items.Add(LanguageUtils.GetString(AppStr.easyVocabularyVar));
        // Index 1 preselects the regular vocabulary level, which sits between dictionary (0) and
        // easy (2).
        VocLevelPickerVar.SelectedIndex = 1;

        TimeModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.speedRun300sVar));
        TimeModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.speedRun150sVar));
        TimeModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.chronoVar));
        TimeModePickerVar.Items.Add(LanguageUtils.GetString(AppStr.tournamentVar));
        // Index 2 preselects chrono; 0 and 1 are the 300 s and 150 s speed runs, and 3 is
        // tournament.
        TimeModePickerVar.SelectedIndex = 2;

        // The joker and letter-swap pickers get only localized titles here; their items are not
        // filled in this method.
        JokerGamePickerVar.Title = LanguageUtils.GetString(AppStr.jokerGame);
        ChooseLettersPickerVar.Title = LanguageUtils.GetString(AppStr.lettersToSwap);
        // The close image and its button shrink to 75% of their requested size; a request of 40
        // becomes 30.
        CloseImageButtonImageVar.WidthRequest *= 0.75;
        CloseImageButtonImageVar.HeightRequest *= 0.75;
        CloseDialogImageButton.WidthRequest *= 0.75;
        CloseDialogImageButton.HeightRequest *= 0.75;
        // UpdateTournamentChronoOptions overwrites this picker's items by index (item 0 for
        // SpeedRun300, items 0 to 4 for SpeedRun150), so the picker must already hold that many
        // items.
        TournamentModePickerVar.SelectedIndex = 0;
    }

    protected override void InitAdditionalLayout(IGameStartDialogPage page)
    {
        // The cast requires the caller to pass a TrainingPage; any other IGameStartDialogPage
        // throws InvalidCastException before the tournament labels are refreshed.
        UpdateBestScoreText((TrainingPage)page);
        UpdateTournamentChronoOptions();
    }

    protected override void UpdateLayoutDrivenGame()
    {
        base.UpdateLayoutDrivenGame();
        GameMode gameMode = GetSelectedGameMode();
        // Letter choice goes back to index 0 on every update, and only TirageImpose then enables
        // the picker.
        ChooseLettersPickerVar.SelectedIndex = 0;
        if (gameMode == GameMode.Classique)
        {
            // Item 0 of the vocabulary picker is relabelled for each mode: TirageImpose shows the
            // pick-more-words text, and the other modes show the dictionary text.
            VocLevelPickerVar.Items[0] = LanguageUtils.GetString(AppStr.dictionaryVar);
            ChooseLettersPickerVar.IsEnabled = false;
            VocLevelLayoutVar.IsVisible = true;
            OdsLayoutVar.IsVisible = true;
            OdsAndJokerLayoutVar.IsVisible = true;
            VocLevelPickerLayoutVar.IsVisible = false;
            VocLevelLayoutVar.IsVisible = false;
            // Classique and ObjetInsolite show the label for the selected Ods version;
            // TirageImpose and Semantique hide the Ods layout and leave the label as it was.
            SelectedOdsLabelVar.Text = GameData.OdsToDisplayString(SelectedOdsVersion);
        }
        else if (gameMode == GameMode.ObjetInsolite)
        {
            VocLevelPickerVar.Items[0] = LanguageUtils.GetString(AppStr.dictionaryVar);
            ChooseLettersPickerVar.IsEnabled = false;
            VocLevelLayoutVar.IsVisible = false;
            OdsLayoutVar.IsVisible = true;
            OdsAndJokerLayoutVar.IsVisible = true;
            VocLevelPickerLayoutVar.IsVisible = false;
            VocLevelLayoutVar.IsVisible = false;
            SelectedOdsLabelVar.Text = GameData.OdsToDisplayString(SelectedOdsVersion);
        }
        else if (gameMode == GameMode.TirageImpose)
        {
            VocLevelPickerVar.Items[0] = LanguageUtils.GetString(AppStr.pickMoreScrabbleWords);
            ChooseLettersPickerVar.IsEnabled = true;
            VocLevelLayoutVar.IsVisible = true;
            OdsLayoutVar.IsVisible = false;
            OdsAndJokerLayoutVar.IsVisible = true;
            VocLevelPickerLayoutVar.IsVisible = true;
            VocLevelLayoutVar.IsVisible = true;
        }
        else if (gameMode == GameMode.Semantique)
        {
            // Semantique keeps only the combined Ods-and-joker layout visible; the vocabulary and
            // Ods layouts are hidden and letter choice is disabled.
            VocLevelPickerVar.Items[0] = LanguageUtils.GetString(AppStr.dictionaryVar);
            ChooseLettersPickerVar.IsEnabled = false;
            VocLevelLayoutVar.IsVisible = false;
            OdsLayoutVar.IsVisible = false;
            OdsAndJokerLayoutVar.IsVisible = true;
            VocLevelPickerLayoutVar.IsVisible = false;
            VocLevelLayoutVar.IsVisible = false;
        }
        else
        {
            // For an unsupported mode every layout keeps its previous visibility, and the case is
            // only reported as a message.
            SentrySdk.CaptureMessage("gameMode not supported: " + gameMode);
        }
    }

    public override void StartGame<Gc, Ts>()
    {
        // Every choice is read from the pickers at start time, so the game uses whatever the
        // dialog shows at the moment of the click.
        TrainingGameEnum tgEnum = SelectedTrainingGameEnum;
        InputJoker inputJoker = GetSelectedJoker();
        TimeMode timeMode = GetTimeMode();
        GameMode gameMode = GetSelectedGameMode();
        LastOdsVersion lastOdsVersion = GetOdsVersion();
        VocabularyLevel vocabularyLevel = GetVocLevel();
        ChooseLetters chooseLetters = GetChooseLettersMode();
        // The joker choice is passed twice, once as localized text and once as the raw enum,
        // together with the fixed-draw count and InitBoundGame.
        PageCarrier.CreateTrainingPageAndNavigateTo(Settings.JokerSetting.GetLocalizedEnum(inputJoker, pc: false), tgEnum, inputJoker, timeMode, gameMode,
            lastOdsVersion, NumberTiragesOfFixedTileDraw, InitBoundGame, vocabularyLevel, chooseLetters);
    }

    /// <summary>
    /// Only SpeedRun300 loads tournament results first, always as Classique with the selected Ods
    /// version; for any other time mode the labels are rebuilt at once.
    /// </summary>
    private void ClickOnTournamentModeButton(object? sender, EventArgs e)
    {
        TimeMode timeMode = GetTimeMode();
        if (timeMode == TimeMode.SpeedRun300)
        {
            // This index is saved before navigation so that a failed load can restore the user's
            // earlier tournament choice.
            int lastPicked = TournamentModePickerVar.SelectedIndex;

            PageCarrier.NavigateToTournamentResultsPage(withNull: true, GameMode.Classique, this, SelectedOdsVersion,
                orVocLevel: GetVocLevel(),
                onResultsFilteredCb: (page, ex) =>
                {
                    // The callback dismisses the loading dialog itself. On an error it shows the
                    // error and reverts the picker; otherwise it rebuilds the tournament labels.
                    page.DismissFigmaLoadingDialog();
                    if (ex != null)
                    {
                        page.PopUpManager.ShowError(ex);
                        TournamentModePickerVar.SelectedIndex = lastPicked;
                    }
                    else
                    {
                        UpdateTournamentChronoOptions();
                    }
                });
        }
        else
        {
            UpdateTournamentChronoOptions();
        }
    }

    /// <summary>
    /// Relabels the tournament picker items for the current time mode; for chrono and tournament
    /// the items are left unchanged.
    /// </summary>
    private void UpdateTournamentChronoOptions()
    {
        TimeMode timeMode = GetTimeMode();
        if (timeMode == TimeMode.SpeedRun300)
        {
            // SpeedRun300 has a single entry, item 0, which holds the localized speed-run name
            // plus a fixed suffix.
            string speedRun300TournamentName = LanguageUtils.GetString(AppStr.speedRun300sVar) + " Nîmes";
            TournamentModePickerVar.Items[0] = speedRun300TournamentName;
        }
        else if (timeMode == TimeMode.SpeedRun150)
        {
            int timesSpeedRun150TournamentCount = 0;
            int vocLevelSpeedRun150TournamentCount = 0;
            int timesObjetInsoliteSpeedRun150TournamentCount = 0;
            int vocLevelObjetInsoliteSpeedRun150TournamentCount = 0;
            int semanticSpeedRun150TournamentCount = 0;
            // All five counters start at 0 and are filled by reference for the selected Ods
            // version; each one feeds one of the five labels below.
            GameData.CountSavedSpeedRun150Tournaments(SelectedOdsVersion, ref timesSpeedRun150TournamentCount,
                ref vocLevelSpeedRun150TournamentCount, ref timesObjetInsoliteSpeedRun150TournamentCount,
                ref vocLevelObjetInsoliteSpeedRun150TournamentCount,
                ref semanticSpeedRun150TournamentCount);
            string speedRun150TournamentName = LanguageUtils.GetString(AppStr.speedRun150sVar) + " Nîmes";
            // Each label joins the tournament name, a kind and its count. With 3 saved draw
            // tournaments, item 0 reads the speed-run name, then the localized draws word, then ":
            // 3".
            TournamentModePickerVar.Items[0] = speedRun150TournamentName + " " +
                                               (LanguageUtils.GetString(AppStr.tiragesVar) + ": " +
                                                timesSpeedRun150TournamentCount);
            TournamentModePickerVar.Items[1] = speedRun150TournamentName + " " +
                                               (LanguageUtils.GetString(AppStr.vocabularyVar) + ": " +
                                                vocLevelSpeedRun150TournamentCount);
            // Items 2 to 4 put a mode name (objet insolite or semantic) before the draws or
            // vocabulary word, which keeps them apart from items 0 and 1.
            TournamentModePickerVar.Items[2] = speedRun150TournamentName + " " +
                                               (LanguageUtils.GetString(AppStr.objetInsoliteVar) + " " +
                                                LanguageUtils.GetString(AppStr.tiragesVar) + ": " +
                                                timesObjetInsoliteSpeedRun150TournamentCount);
            TournamentModePickerVar.Items[3] = speedRun150TournamentName + " " +
                                               (LanguageUtils.GetString(AppStr.objetInsoliteVar) + " " +
                                                LanguageUtils.GetString(AppStr.vocabularyVar) + ": " +
                                                vocLevelObjetInsoliteSpeedRun150TournamentCount);
            TournamentModePickerVar.Items[4] = speedRun150TournamentName + " " +
                                               (LanguageUtils.GetString(AppStr.semanticMode) + " " +
                                                LanguageUtils.GetString(AppStr.tiragesVar) + ": " +
                                                semanticSpeedRun150TournamentCount);
        }
    }

    private void ClickOnChooseLettersButton(object? sender, EventArgs e)
    {
        // Opens the letter-choice popup and passes this dialog to its Init.
        PageCarrier.CurrentPage.Dialog.ShowPopUp<ChooseLettersDialog>(dialog => { dialog.Init(this); }, true);
    }

    /// <summary>
    /// Shows the best result for chrono, or the best time for SpeedRun150, and hides the block for
    /// every other time mode. A stored value of 0 counts as no record and hides the block too.
    /// </summary>
    protected override void UpdateBestScoreText(TrainingPage page)
    {
        // best score
        TimeMode timeMode = GetTimeMode();
        if (timeMode == TimeMode.Chrono)
        {
            int bestResult = page.TrainingGameState.FinalResultsUponTimeOut.BestResult;
            if (bestResult != 0)
            {
                BestScoreLabelVar.Text = bestResult.ToString();
                BestScoreAndHelpLayoutVar.IsVisible = true;
            }
            else
            {
                BestScoreAndHelpLayoutVar.IsVisible = false;
            }
        }
        else if (timeMode == TimeMode.SpeedRun150)
        {
            // For SpeedRun150 the record is a time, and it is shown as its raw integer value.
            int bestTime = page.TrainingGameState.FinalResultsWhenAllWordsFound.BestTime;
            if (bestTime != 0)
            {
                BestScoreLabelVar.Text = bestTime.ToString();
                BestScoreAndHelpLayoutVar.IsVisible = true;
            }
            else
            {
                BestScoreAndHelpLayoutVar.IsVisible = false;
            }
        }
        else
        {
            BestScoreAndHelpLayoutVar.IsVisible = false;
        }
    }

    private void HelpButton_OnClicked(object? sender, EventArgs e)
    {
        PageCarrier.CurrentPage.Dialog.ShowHelpDialogUponTraining(this);
    }

    private void RightImageButton_OnClicked(object? sender, EventArgs e)
    {
        // The right image button opens the explanation dialog for grande tolérance.
        PageCarrier.CurrentPage.Dialog.ShowGrandeToleranceExplanationDialog();
    }

    /// <summary>
    /// Both speed-run modes must load tournament results before a game can start. The base start
    /// runs only from the callback after a load that reports no exception, so a failed load never
    /// starts a game.
    /// </summary>
    protected override void TryStartGame()
    {
        TimeMode timeMode = GetTimeMode();
        if (timeMode == TimeMode.SpeedRun300 || timeMode == TimeMode.SpeedRun150)
        {
            int lastPicked = TournamentModePickerVar.SelectedIndex;
            // Unlike the tournament button, this call uses the selected game mode and Ods version.
            // SpeedRun150 filters by the chosen vocabulary level, while SpeedRun300 always uses
            // DictionaryLevel.
            PageCarrier.NavigateToTournamentResultsPage(withNull: true, GetSelectedGameMode(), this,
                GetOdsVersion(),
                orVocLevel: timeMode == TimeMode.SpeedRun150 ? GetVocLevel() : VocabularyLevel.DictionaryLevel,
                onResultsFilteredCb: (page, ex) =>
                {
                    page.DismissFigmaLoadingDialog();
                    if (ex != null)
                    {
                        page.PopUpManager.ShowError(ex);
                        // A failed load restores the previously picked tournament entry, and the
                        // dialog stays open without starting.
                        TournamentModePickerVar.SelectedIndex = lastPicked;
                    }
                    else
                    {
                        base.TryStartGame();
                    }
                });
        }
        else
        {
            base.TryStartGame();
        }
    }
}
