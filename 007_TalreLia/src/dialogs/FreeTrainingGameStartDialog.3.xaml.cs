/*
 * Start dialog for a free training game. InitAdditionalLayout fills each picker from the current
 * page's saved choices and falls back to a default when a saved value is not in a picker's list.
 * UpdateLayoutDrivenGame shows or hides option groups according to the selected game, time and
 * tournament modes. StartGame copies every picker back onto the page before the base start runs,
 * and TryStartGame picks the grid types from the game mode. The tournament handlers keep the
 * chrono list and its visibility in step with the series or elimination choice.
 */
namespace TalreLia.dialogs;

using static GameModeExtendedData;

public partial class FreeTrainingGameStartDialog : TrainingGameStartDialog
{
    protected override void ApplyFontSize(double titleFontSize, double subtitleFontSize)
    {
        base.ApplyFontSize(titleFontSize, subtitleFontSize);
    }

    protected override void InitAdditionalLayout(IGameStartDialogPage page)
    {
        // This runs before any of the pickers below receive their items and selections.
        UpdateLayoutDrivenGame();

        GameModeComboBox.ItemsSource = new List<GameModeExtendedData> { ChoiceGameMode, PuzzleGameMode };
        GameModeComboBox.SelectedItem = page.GameMode;

        ChooseNumberComboBox.ItemsSource = GameConstants.ChooseNumberPool;
        // A saved number that is not in ChooseNumberPool falls back to ChooseCountWhenDiscovery.
        ChooseNumberComboBox.SelectedItem = GameConstants.ChooseNumberPool.Contains(page.ChooseNumber) ? page.ChooseNumber : GameConstants.ChooseCountWhenDiscovery;

        TimeModeComboBox.ItemsSource = new List<GameModeExtendedData>
            { NoTimeMode, ChronoTimeMode, RapidTimeMode, TournamentTimeMode };
        TimeModeComboBox.SelectedItem = page.TimeMode;

        TournamentModeComboBox.ItemsSource = new List<GameModeExtendedData>
            { SeriesTournamentMode, ElimTournamentMode };
        TournamentModeComboBox.SelectedItem = page.TournamentMode;

        TournamentChronoComboBox.ItemsSource = new[] { 4, 6, 8, 10, 15, 20, 30 };
        TournamentChronoComboBox.SelectedItem = page.TournamentTimeChrono;
        // If the saved chrono leaves no selection, the first entry, 4, is selected instead.
        if (TournamentChronoComboBox.SelectedItem == null) TournamentChronoComboBox.SelectedIndex = 0;

        ChooseLettersComboBox.ItemsSource = GameConstants.ChooseLettersPool;
        // Saved letters that are not in ChooseLettersPool fall back to ChooseLettersSpecialAll.
        ChooseLettersComboBox.SelectedItem = GameConstants.ChooseLettersPool.Contains(page.ChooseLetters) ? page.ChooseLetters : GameConstants.ChooseLettersSpecialAll;

        var onlyOfficialLists = GameLogic.Instance.DataService.GetOnlyOfficialWordLists();
        OdsComboBox.ItemsSource = onlyOfficialLists;
        // The saved vocabulary is kept only if it is one of the official lists; otherwise the
        // first official list is selected.
        if(onlyOfficialLists.Contains(page.Voc)) OdsComboBox.SelectedItem = page.Voc;
        else OdsComboBox.SelectedIndex = 0;

        ModeComboBox.ItemsSource = new List<GameModeExtendedData> { StandardMode, AdvancedMode, ExtremeMode };
        ModeComboBox.SelectedItem = page.LevelMode;

        CbAllowJokerSquares.IsChecked = page.IsAllowJokerSquaresUsed;
    }

    protected override void UpdateLayoutDrivenGame()
    {
        base.UpdateLayoutDrivenGame();

        var IsNotChoiceGame = GameModeComboBox.SelectedItem.IsNotChoiceGame();
        VocLevelLayoutVar.IsVisible = IsNotChoiceGame;
        TimeModeLayoutVar.IsVisible = IsNotChoiceGame;
        // Tournament options show only for non-choice games in tournament time mode, and the
        // chrono only for series, whose level sets the chrono list (UpdateTournamentChronoOptions).
        TournamentModePickerLayoutVar.IsVisible = IsNotChoiceGame && TimeModeComboBox.SelectedItem.IsTournamentTimeMode();
        TournamentChronoLayout.IsVisible = IsNotChoiceGame && TimeModeComboBox.SelectedItem.IsTournamentTimeMode() && TournamentModeComboBox.SelectedItem.IsSeriesTournamentMode();
        // The separator is hidden only when a choice game is selected and the chosen number fails
        // IsNotNumber42.
        IsNumberTileSepVisible = IsNotChoiceGame || ChooseNumberComboBox.SelectedItem.IsNotNumber42();

        ChooseNumberComboBox.Focus();
    }

    public override void StartGame<Gc, Ts>()
    {
        var page = GameService.Instance.CurrentPage as IGameStartDialogPage;
        // Without a current IGameStartDialogPage nothing is saved and base.StartGame is not
        // reached.
        if (page == null) return;

        // Each picker's selection is written to the page before base.StartGame runs.
        page.ChooseNumber = (int)ChooseNumberComboBox.SelectedItem;

        page.IsAllowJokerSquaresUsed = CbAllowJokerSquares.IsChecked == true;

        page.GameMode = (GameModeExtendedData)GameModeComboBox.SelectedItem;
        page.TimeMode = (GameModeExtendedData)TimeModeComboBox.SelectedItem;

        page.ChooseLetters = (string)ChooseLettersComboBox.SelectedItem;

        page.LevelMode = (GameModeExtendedData)ModeComboBox.SelectedItem;
        // The page stores the list's FilePathNoCheck, not the WordListData object itself.
        page.Voc = ((WordListData)OdsComboBox.SelectedItem).FilePathNoCheck;

        page.TournamentMode = (GameModeExtendedData)TournamentModeComboBox.SelectedItem;
        page.TournamentTimeChrono = (int)TournamentChronoComboBox.SelectedItem;

        base.StartGame<Gc, Ts>();
    }

    private void ClickOnTournamentModeButton(object? sender, EventArgs e)
    {
        var page = GameService.Instance.CurrentPage as IGameStartDialogPage;
        if (page == null) return;
        var tournamentMode = (GameModeExtendedData)TournamentModeComboBox.SelectedItem;

        // Series mode rebuilds the chrono choices and shows them, and elimination hides them. Any
        // other mode leaves page.TournamentMode unchanged.
        if (tournamentMode.IsSeriesTournamentMode())
        {
            UpdateTournamentChronoOptions();

            page.TournamentMode = tournamentMode;

            TournamentChronoLayout.IsVisible = true;
        }
        else if (tournamentMode.IsElimTournamentMode())
        {
            TournamentChronoLayout.IsVisible = false;

            page.TournamentMode = tournamentMode;
        }
    }

    private void UpdateTournamentChronoOptions()
    {
        var page = GameService.Instance.CurrentPage as IGameStartDialogPage;
        if (page == null) return;

        // The series level widens the chrono list. Level 0 starts at 4, level 1 adds 2 and 3, and
        // any higher level also adds 1.
        var selectedRapidLevel = GameLogic.Instance.GetTournamentLevel(GameModeExtendedData.SeriesTournamentMode);
        switch (selectedRapidLevel)
        {
            case 0:
                TournamentChronoComboBox.ItemsSource = new[] { 4, 6, 8, 10, 15, 20, 30 };
                // Each branch reselects the page's saved chrono in the new list.
                TournamentChronoComboBox.SelectedItem = page.TournamentTimeChrono;
                break;
            case 1:
                TournamentChronoComboBox.ItemsSource = new[] { 2, 3, 4, 6, 8, 10, 15, 20, 30 };
                TournamentChronoComboBox.SelectedItem = page.TournamentTimeChrono;
                break;
            default:
                TournamentChronoComboBox.ItemsSource = new[] { 1, 2, 3, 4, 6, 8, 10, 15, 20, 30 };
                TournamentChronoComboBox.SelectedItem = page.TournamentTimeChrono;
                break;
        }
    }

    private void ClickOnChooseLettersButton(object? sender, EventArgs e)
    {
        var page = GameService.Instance.CurrentPage as IGameStartDialogPage;
        if (page == null) return;

        // Resets the picker to the letters currently saved on the page.
        ChooseLettersComboBox.SelectedItem = page.ChooseLetters;
    }

    protected override void UpdateBestScoreText(TrainingPage page)
    {
        // EverythingIsVisible is cleared while the label text is replaced and set again
        // afterwards.
        EverythingIsVisible = false;
        // With the tournament vocabulary, the series tournament best score is shown instead of the
        // one for the current settings.
        var existingBestScore = page.CurrentPlayingSettings.UseTournamentVoc ?
                        GameBestScoresService.Instance.GetBestScore(GameModeExtendedData.SeriesTournamentMode) :
                        GameBestScoresService.Instance.GetBestScore(page.CurrentPlayingSettings);
        // With no stored best score the label is blank; otherwise it reads best-score text, type
        // text and value, separated by " : ".
        if (existingBestScore == null) BestScoreLabelVar.Text = string.Empty;
        else
        {
            var typeText = existingBestScore.BestScoreType.GetGameBestScoreTypeText();
            var valueText = existingBestScore.BestScoreOfType.ToString();
            BestScoreLabelVar.Text = $"{UiC.BestScore} : {typeText} : {valueText}";
        }
        EverythingIsVisible = true;

        // The score found, even when null, becomes the general best score, and the new-best flag
        // is cleared.
        GameLogic.Instance.AppSettings.SetGeneralBestScore(existingBestScore);
        GameLogic.Instance.AppSettings.IsNewGeneralBestScore = false;
    }

    private void HelpButton_OnClicked(object? sender, EventArgs e)
    {
        HidePopups();
        BasePage?.TrainingPage?.ShowGameHelpFreeTraining();
    }

    private void RightImageButton_OnClicked(object? sender, EventArgs e)
    {
        // Popups are hidden only when the right button is showing the training start help.
        if (RightImageButtonVar.HelpContent is HelpC.HelpTrainingStartDialog) HidePopups();
    }

    protected override void TryStartGame()
    {
        if (BasePage == null) return;
        // Choice and puzzle modes map to their own grid types; any other mode starts nothing.
        if (GameModeComboBox.SelectedItem.IsChoiceGame()) { StartGame<GiChoiceCubesGrid, ChoiceCubesGrid>(); return; }
        if (GameModeComboBox.SelectedItem.IsPuzzleGame()) { StartGame<GiCubesGridPuzzle, CubesGridPuzzle>(); return; }
    }
}
