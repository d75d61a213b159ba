/*
 * Builds one editable game row for tournament generation. The constructor loads the compiled XAML,
 * fills pickers and checkboxes from the passed settings, stores the game number, layout index and
 * mode flags, and then subscribes handlers. Tappable labels route to the same handlers as their
 * checkboxes, so both inputs share one code path. Choosing a game mode overwrites the
 * duplicate-mode and truncated flags, refreshes their checkboxes and then calls the owner's
 * callback. Owners attach remove and add-alternative actions through write-only properties that
 * subscribe to button clicks.
 */
using TalreLia.game;
using TalreLia.templates;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using System.Diagnostics.CodeAnalysis;

namespace TalreLia.uiutils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TournamentGenerationGameLayout : CustomStackLayout
{
    public Action? RemoveGameAction
    {
        // Each assignment subscribes one more handler instead of replacing the previous one, so
        // setting it twice runs both actions per click; the value must not be null.
        set => RemoveGameButtonVar.Clicked += (_, _) => value!();
    }

    public Action? AddAlternativeGameAction
    {
        set => AddAlternativeGameButtonVar.Clicked += (_, _) => value!();
    }

    /// <summary>
    /// 0 for a main game row and 1 for an alternative row, as set in the constructor.
    /// </summary>
    public int GameLayoutIndex { get; private set; }
    public int GameNum { get; private set; }
    public bool IsJokerGame { get; private set; }
    public bool IsDuplicateTournamentMode { get; private set; }
    public bool IsGameTruncated { get; private set; }

    /// <summary>
    /// The gameModePickerUpdatedAction callback is held by the picker handler and runs after every
    /// game-mode selection change.
    /// </summary>
    public TournamentGenerationGameLayout([NotNull] int gameNum, DuplicateTimeSettings timeSettings,
                                          GameSettings gameSettings, bool isJokerGame, VocLevel vocLevel,
                                          ToppingTournament.TournamentGameMode tournamentGameMode, bool isGameTruncated,
                                          Action gameModePickerUpdatedAction, bool? isAlternativeGame = false,
                                          bool canChooseVocLevel = true, bool canChooseTimeSettings = true)
    {
        InitializeComponent();

        InitScrabbleBonusValueLayout(gameSettings.ScrabbleBonusValues);
        InitGameSettingsPicker(gameSettings);
        GameNum = gameNum;
        // Only an explicit true gives index 1; false and null both give 0.
        GameLayoutIndex = isAlternativeGame == true ? 1 : 0;
        InitTimeSettingsPicker(timeSettings, canChooseTimeSettings);
        InitCustomGameSettingsPicker(gameSettings);
        // Runs after GameNum and GameLayoutIndex are assigned, so it receives the final values,
        // e.g. gameNum 3 with isAlternativeGame true calls SetGameNumAndIndex(3, 1).
        SetGameNumAndIndex(GameNum, GameLayoutIndex);
        IsJokerGame = isJokerGame;
        // The flag is stored first so the checkbox refresh reads the new value.
        UpdateJokerCheckBox();
        InitVocLevelPicker(vocLevel, canChooseVocLevel);
        IsDuplicateTournamentMode = tournamentGameMode.DuplicateTournamentGameMode;
        UpdateTournamentGameModeCheckBox();
        // At construction the truncated flag comes from the isGameTruncated argument; later
        // selections take it from the chosen mode's GameTruncated instead.
        IsGameTruncated = isGameTruncated;
        UpdateTruncatedGameRoundsNumberCheckBox();
        // The selected item must be a GameModeListViewItem and a selection must exist, or the cast
        // fails. Flags are updated and checkboxes refreshed before the owner's callback, so the
        // callback sees the new state.
        GameModePickerVar.SelectedIndexChanged += (_, _) =>
        {
            var sourceGameMode = ((TournamentGenerationPage.GameModeListViewItem)GameModePickerVar.SelectedItem)
                .GameMode;
            IsDuplicateTournamentMode = sourceGameMode.DuplicateTournamentGameMode;
            IsGameTruncated = sourceGameMode.GameTruncated;
            UpdateTournamentGameModeCheckBox();
            UpdateTruncatedGameRoundsNumberCheckBox();
            gameModePickerUpdatedAction();
        };
        JokerGameCheckBoxVar.Clicked += JokerGameCheckBox_OnClicked;
        // A tap calls the checkbox handler with a placeholder sender and empty args, so that
        // handler must not rely on either.
        JokerGameLabelVar.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => JokerGameCheckBox_OnClicked(new object(), new EventArgs()))
        });
        // Each tap adds one to the picker's Value, the same picker whose ValueChanged handler is
        // subscribed below.
        PulledLettersNumberLabelVar.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => ++PulledLettersNumberPickerVar.Value)
        });
        TournamentGameModeCheckBoxVar.Clicked += TournamentGameModeCheckBox_OnClicked;
        TournamentGameModeLabelVar.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => TournamentGameModeCheckBox_OnClicked(new object(), new EventArgs()))
        });
        MaxPlayedLettersNumberPickerVar.ValueChanged += MaxPlayedLettersNumberPicker_OnValueChanged;
        PulledLettersNumberPickerVar.ValueChanged += PulledLettersNumberPicker_OnValueChanged;
        TruncatedGameRoundsNumberCheckBoxVar.Clicked += TruncatedGameRoundsNumberCheckBox_OnClicked;
        TruncatedGameRoundsNumberLabelVar.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => TruncatedGameRoundsNumberCheckBox_OnClicked(new object(), new EventArgs()))
        });
        // This fires on every layout pass and always asks for a full update, with
        // changeOnlyOpacity false.
        LayoutChanged += (_, _) => UpdateCustomGameSettingsLayout(false);
    }

    private void UpdateAlternativeButtonVisibility()
    {
    }

    private void InitScrabbleBonusValueLayout(ScrabbleBonusValues scrabbleBonusValues)
    {
    }

    private void UpdateBonusEntriesVisibility()
    {
    }

    private static void BonusEntry_OnTextChanged(object sender, TextChangedEventArgs e)
    {
    }

    private void InitGameSettingsPicker(GameSettings gameSettings)
    {
    }

    private void InitTimeSettingsPicker(DuplicateTimeSettings timeSettings, bool canChooseTimeSettings)
    {
    }

    private void InitCustomGameSettingsPicker(GameSettings gameSettings)
    {
    }

    private void InitVocLevelPicker(VocLevel vocLevel, bool canChooseVocLevel)
    {
    }

    private void MaxPlayedLettersNumberPicker_OnValueChanged(object sender, EventArgs e)
    {
    }

    private void PulledLettersNumberPicker_OnValueChanged(object sender, EventArgs e)
    {
    }

    private void GameModePicker_OnSelectedIndexChanged(object sender, EventArgs e)
    {
    }

    public void UpdateCustomGameSettingsLayout(bool changeOnlyOpacity)
    {
    }

    public void SetGameNumAndIndex(int gameNum, int gameIndex, bool forceDisplayRemoveButton = false)
    {
    }

    private void RemoveGameButton_OnClicked(object sender, EventArgs e)
    {
    }

    private void AddAlternativeGameButton_OnClicked(object sender, EventArgs e)
    {
    }

    private void JokerGameCheckBox_OnClicked(object sender, EventArgs e)
    {
    }

    private void UpdateJokerCheckBox()
    {
    }

    private void TournamentGameModeCheckBox_OnClicked(object sender, EventArgs e)
    {
    }

    private void UpdateTournamentGameModeCheckBox()
    {
    }

    private void TruncatedGameRoundsNumberCheckBox_OnClicked(object sender, EventArgs e)
    {
    }

    private void UpdateTruncatedGameRoundsNumberCheckBox()
    {
    }
}
