/*
 * Holds the editable settings of one tournament game. The constructor loads pickers and checkboxes
 * from the given settings, and the checkbox handlers copy their state into properties and then
 * re-evaluate the add-alternative-game button. A game-mode change re-runs
 * UpdateCustomGameSettingsLayout and then calls the owner back through
 * GameModePickerUpdatedAction. The remove and add-alternative buttons only forward to actions the
 * owner assigns, and SetGameNumAndIndex renumbers the title when the game's position changes.
 * Picker indices stand for enum values, so the item order in each picker must match its enum.
 */
using TalreLia.game;
using TalreLia.global;
using TalreLia.global.translate;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.uiutils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TournamentGenerationGameLayout : CustomStackLayout
{
    public TournamentGenerationGameLayout(int gameNum, DuplicateTimeSettings timeSettings, GameSettings gameSettings,
        bool isJokerGame, VocLevel vocLevel, TournamentGameMode tournamentGameMode, bool isGameTruncated, Action gameModePickerUpdatedAction, bool? isAlternativeGame = false, bool canChooseVocLevel = true, bool canChooseTimeSettings = true)
    {
        // Assigned before InitializeComponent, so the value is already set while the XAML controls
        // are built; a null argument counts as false.
        IsAlternativeGame = isAlternativeGame ?? false;
        InitializeComponent();

        GameNum = gameNum;

        // The bonus entries are first laid out from the stored settings; when the mode has a
        // scrabble bonus, UpdateCustomGameSettingsLayout later re-derives their visibility from
        // the bonus picker.
        InitScrabbleBonusValueLayout(gameSettings.ScrabbleBonusValues);
        InitGameSettingsPicker(gameSettings);
        InitTimeSettingsPicker(timeSettings, canChooseTimeSettings);
        InitVocLevelPicker(vocLevel, canChooseVocLevel);

        // The picker index is the TournamentGameMode value itself. GameModePickerUpdatedAction is
        // only assigned further down, so if this assignment raises
        // GameModePicker_OnSelectedIndexChanged, its null check keeps the owner from being called
        // during construction.
        GameModePickerVar.SelectedIndex = (int)tournamentGameMode;

        // Each flag is stored in its property before its checkbox is set, so the property holds
        // the start value even if no click handler runs.
        IsJokerGame = isJokerGame;
        JokerGameCheckBoxVar.IsChecked = IsJokerGame;

        IsGameTruncated = isGameTruncated;
        TruncatedGameRoundsNumberCheckBoxVar.IsChecked = IsGameTruncated;

        GameModePickerUpdatedAction = gameModePickerUpdatedAction;
        
        // A final refresh once every control has its start value: the joker icon and label, the
        // alternative button, and the mode-dependent sections.
        UpdateJokerCheckBox();
        UpdateCustomGameSettingsLayout(false);
    }

    /// <summary>
    /// The add-alternative button needs all three conditions: a joker game, duplicate tournament
    /// mode and an untruncated game. IsDuplicateTournamentMode starts false and the constructor
    /// never sets it, so the button stays hidden until the tournament-mode checkbox is ticked.
    /// </summary>
    private void UpdateAlternativeButtonVisibility()
    {
        AddAlternativeGameButtonVar.IsVisible = IsJokerGame && IsDuplicateTournamentMode && !IsGameTruncated;
    }

    /// <summary>
    /// Set by the owner and run by the remove button; while it is null, a click does nothing.
    /// </summary>
    public Action? RemoveGameAction { get; set; }

    public Action? AddAlternativeGameAction { get; set; }
    
    /// <summary>
    /// -1 means no index has been assigned yet, so the first SetGameNumAndIndex call, even with
    /// index 0, updates the title.
    /// </summary>
    public int GameLayoutIndex { get; private set; } = -1;
    
    public int GameNum { get; private set; }
    
    public bool IsJokerGame { get; private set; }

    public bool IsDuplicateTournamentMode { get; private set; }
    
    public bool IsGameTruncated { get; private set; }

    /// <summary>
    /// Only the label and entry of each enabled bonus are shown. When bonus 1 is off, Bonus2Label
    /// spans two columns to take its room, and Bonus3Label does the same when bonus 2 is off. All
    /// three entry texts are filled, even for hidden entries.
    /// </summary>
    private void InitScrabbleBonusValueLayout(ScrabbleBonusValues scrabbleBonusValues)
    {
        // Hide the corresponding Entry for false scrabble bonus values
        // Hide all Label if none is enabled
        var isBonus1 = scrabbleBonusValues.HasBonusValueLetter1;
        Bonus1Label.IsVisible = isBonus1;
        Bonus1Entry.IsVisible = isBonus1;
        Grid.SetColumnSpan(Bonus2Label, isBonus1 ? 1 : 2);

        var isBonus2 = scrabbleBonusValues.HasBonusValueLetter2;
        Bonus2Label.IsVisible = isBonus2;
        Bonus2Entry.IsVisible = isBonus2;
        Grid.SetColumnSpan(Bonus3Label, isBonus2 ? 1 : 2);

        var isBonus3 = scrabbleBonusValues.HasBonusValueLetter3;
        Bonus3Label.IsVisible = isBonus3;
        Bonus3Entry.IsVisible = isBonus3;

        var hasBonus = isBonus1 || isBonus2 || isBonus3;
        ScrabbleBonusValuesLabel.IsVisible = hasBonus;

        Bonus1Entry.Text = scrabbleBonusValues.LetterValue1.ToString();
        Bonus2Entry.Text = scrabbleBonusValues.LetterValue2.ToString();
        Bonus3Entry.Text = scrabbleBonusValues.LetterValue3.ToString();
    }

    /// <summary>
    /// Uses the same layout as InitScrabbleBonusValueLayout, but driven by the bonus picker. Each
    /// flag is true when SelectedIndex equals that BonusValueMode's numeric value, and an index
    /// matching none of them hides every entry and the section label.
    /// </summary>
    private void UpdateBonusEntriesVisibility()
    {
        var isBonus1 = HeadToHeadGameModeWithScrabbleBonusPicker.SelectedIndex == (int)BonusValueMode.FIRST_SCRABBLE;
        Bonus1Label.IsVisible = isBonus1;
        Bonus1Entry.IsVisible = isBonus1;
        Grid.SetColumnSpan(Bonus2Label, isBonus1 ? 1 : 2);

        var isBonus2 = HeadToHeadGameModeWithScrabbleBonusPicker.SelectedIndex == (int)BonusValueMode.SECOND_SCRABBLE;
        Bonus2Label.IsVisible = isBonus2;
        Bonus2Entry.IsVisible = isBonus2;
        Grid.SetColumnSpan(Bonus3Label, isBonus2 ? 1 : 2);

        var isBonus3 = HeadToHeadGameModeWithScrabbleBonusPicker.SelectedIndex == (int)BonusValueMode.THIRD_SCRABBLE;
        Bonus3Label.IsVisible = isBonus3;
        Bonus3Entry.IsVisible = isBonus3;

        var hasBonus = isBonus1 || isBonus2 || isBonus3;
        ScrabbleBonusValuesLabel.IsVisible = hasBonus;
    }

    /// <summary>
    /// Rewrites the entry text to an optional leading minus and at most two digits, with the
    /// magnitude clamped to 50. For example, "-7a3" keeps "73", clamps to 50 and becomes "-50";
    /// "123" becomes "12"; "05" becomes "5". The rewritten text comes out the same on the next
    /// TextChanged, so the rewrite settles after one round.
    /// </summary>
    private static void BonusEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (e.NewTextValue == null)
            return;

        var entry = (Entry)sender!;
        var start = 0;
        var isNegative = e.NewTextValue.StartsWith('-');
        if (isNegative)
            start++;

        // Remove non digit characters
        var digitsOnly = new string(e.NewTextValue.Substring(start)
            .Where(c => c >= '0' && c <= '9')
            .ToArray());
        if (digitsOnly.Length > 2)
            digitsOnly = digitsOnly.Substring(0, 2);

        // When no digit is left (empty text, a lone "-", or letters only), the text is left as
        // typed, which lets a minus sign be entered before its digits.
        if (digitsOnly.Length == 0)
            return;

        // At most two digits remain here, so parsing cannot overflow.
        var value = int.Parse(digitsOnly);
        if (value > 50)
            value = 50;

        if (isNegative)
            value *= -1;

        entry.Text = value.ToString();
    }

    /// <summary>
    /// Bonus modes map to indices 0 to 2, and any other mode keeps the picker's current index.
    /// Maximum played letters map to the count minus 2 (2 gives 0, 5 gives 3), while the full hand
    /// size uses index 7.
    /// </summary>
    private void InitGameSettingsPicker(GameSettings gameSettings)
    {
        HeadToHeadGameModeWithScrabbleBonusPicker.SelectedIndex = gameSettings.BonusValueMode switch
        {
            BonusValueMode.FIRST_SCRABBLE => 0,
            BonusValueMode.SECOND_SCRABBLE => 1,
            BonusValueMode.THIRD_SCRABBLE => 2,
            _ => HeadToHeadGameModeWithScrabbleBonusPicker.SelectedIndex
        };

        MaxPlayedLettersNumberPickerVar.SelectedIndex = gameSettings.MaxPlayedLettersNumber == HandLetters.FULL_HAND_SIZE
            ? 7
            : gameSettings.MaxPlayedLettersNumber - 2;
    }

    private void InitTimeSettingsPicker(DuplicateTimeSettings timeSettings, bool canChooseTimeSettings)
    {
        // Predefined settings select index 2 when the participant time equals the expert time, and
        // 0 otherwise. Any other settings select index 2 and are handed to the custom time
        // layout's parameters so their values are kept.
        if (timeSettings.IsAmongPredefined())
        {
            TimeSettingsPickerVar.SelectedIndex = timeSettings.IsParticipantTimeMsEqualsExpertTime() ? 2 : 0;
            CustomGameTimeSettingsLayout.SubordinateParams =
                new CustomGameTimeSettingsLayout.ChooseCustomTimeSettingsSubordinateParams(this);
        }
        else
        {
            TimeSettingsPickerVar.SelectedIndex = 2;
            CustomGameTimeSettingsLayout.SubordinateParams =
                new CustomGameTimeSettingsLayout.ChooseCustomTimeSettingsSubordinateParams(timeSettings, this);
        }
        
        // When the time cannot be chosen, the picker is disabled and dimmed to 0.3.
        TimeSettingsPickerVar.IsEnabled = canChooseTimeSettings;
        TimeSettingsPickerVar.Opacity = canChooseTimeSettings ? 1.0 : 0.3;
    }

    /// <summary>
    /// Counts outside 2 to 7 are replaced by 7 on gameSettings itself before mapping; 7 then gives
    /// index 7, and 2 to 6 give indices 0 to 4.
    /// </summary>
    private void InitCustomGameSettingsPicker(GameSettings gameSettings)
    {
        if (gameSettings.MaxPlayedLettersNumber < 2 || gameSettings.MaxPlayedLettersNumber > 7)
            gameSettings.MaxPlayedLettersNumber = 7;

        MaxPlayedLettersNumberPickerVar.SelectedIndex = gameSettings.MaxPlayedLettersNumber == 7
            ? 7
            : gameSettings.MaxPlayedLettersNumber - 2;
    }

    private void InitVocLevelPicker(VocLevel vocLevel, bool canChooseVocLevel)
    {
        // The picker treats VocLevel values as one-based, so a level with value 1 selects index 0.
        VocLevelPickerVar.SelectedIndex = (int)vocLevel - 1;
        VocLevelPickerVar.IsEnabled = canChooseVocLevel;
        VocLevelPickerVar.Opacity = canChooseVocLevel ? 1.0 : 0.3;
    }

    private void MaxPlayedLettersNumberPicker_OnValueChanged(object sender, EventArgs e)
    {
    }
    
    private void PulledLettersNumberPicker_OnValueChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// The layout is refreshed before the owner is notified, so the callback sees the updated
    /// sections.
    /// </summary>
    private void GameModePicker_OnSelectedIndexChanged(object? sender, EventArgs e)
    {
        UpdateCustomGameSettingsLayout(false);
        GameModePickerUpdatedAction?.Invoke();
    }

    public void UpdateCustomGameSettingsLayout(bool changeOnlyOpacity)
    {
        // Opacity 1.0 marks a mode that may change the maximum number of played letters, and 0.3
        // one that may not. With changeOnlyOpacity, the method stops after setting this value.
        var tournamentMode = (TournamentGameMode)GameModePickerVar.SelectedIndex;
        var layoutOpacity = TournamentGameModeHelper.GameModeCanChangeMaxPlayedLetters(tournamentMode, false) ? 1.0 : 0.3;
        CustomGameSettingsLayoutVar.Opacity = layoutOpacity;
        
        if (changeOnlyOpacity)
            return;
        
        bool hasScrabbleBonus = tournamentMode.IsHeadToHeadWithScrabbleMode();
        bool hasMaxPlayedLetters = TournamentGameModeHelper.GameModeHasMaxPlayedLetters(tournamentMode);
        bool hasPulledLettersNumber = TournamentGameModeHelper.GameModeHasPulledLettersNumber(tournamentMode);

        if (hasScrabbleBonus)
        {
            // Show the good scrabble bonus picker according to the game mode
            var pickerIndex = HeadToHeadGameModeWithScrabbleBonusPicker.SelectedIndex;
            // When the picker's selection differs from the mode's bonus mode, every item other
            // than the one at that mode's index is removed, leaving that single choice.
            if (pickerIndex >= 0 &&
                (int)tournamentMode.ToScrabbleBonusValueMode() != pickerIndex)
            {
                var keptItem = HeadToHeadGameModeWithScrabbleBonusPicker.Items.ElementAtOrDefault((int)tournamentMode.ToScrabbleBonusValueMode());
                for (var i = 0; i < HeadToHeadGameModeWithScrabbleBonusPicker.Items.Count; i++)
                {
                    var item = HeadToHeadGameModeWithScrabbleBonusPicker.Items[i];
                    if (item == keptItem)
                        continue;

                    var removed = HeadToHeadGameModeWithScrabbleBonusPicker.Items.Remove(item);
                    // The item was just read from Items, so the removal is expected to succeed.
                    Assert(removed);
                    // Items after the removed one shift down by one, so the index steps back to
                    // examine the item that moved into this slot.
                    i--;
                }
            }

            UpdateBonusEntriesVisibility();
            ScrabbleBonusValuesLabel.Opacity = CustomGameSettingsLayoutVar.Opacity;
            ScrabbleBonusValuesLayoutVar.Opacity = CustomGameSettingsLayoutVar.Opacity;
        }

        if (hasMaxPlayedLetters)
        {
            MaxPlayedLettersNumberPickerVar.Opacity = CustomGameSettingsLayoutVar.Opacity;
            // Opacity is only ever 1.0 or 0.3 here, so the picker is enabled exactly when the mode
            // may change the maximum.
            MaxPlayedLettersNumberPickerVar.IsEnabled = CustomGameSettingsLayoutVar.Opacity >= 0.5;
        }

        // The maximum-letters label, picker and surrounding layout are shown only for modes that
        // have this setting; the pulled-letters controls below follow the same rule and take the
        // same opacity.
        MaxPlayedLettersNumberLabelVar.Opacity = CustomGameSettingsLayoutVar.Opacity;
        MaxPlayedLettersNumberLabelVar.IsVisible = hasMaxPlayedLetters;
        MaxPlayedLettersNumberPickerVar.IsVisible = hasMaxPlayedLetters;
        GameModeCustomGameSettingsLayoutVar.IsVisible = hasMaxPlayedLetters;
        
        
        PulledLettersNumberLabelVar.Opacity = CustomGameSettingsLayoutVar.Opacity;
        PulledLettersNumberLabelVar.IsVisible = hasPulledLettersNumber;
        PulledLettersNumberPickerVar.Opacity = CustomGameSettingsLayoutVar.Opacity;
        PulledLettersNumberPickerVar.IsVisible = hasPulledLettersNumber;
        PulledLettersNumberPickerVar.IsEnabled = CustomGameSettingsLayoutVar.Opacity >= 0.5;
        PulledLettersNumberLayoutVar.IsVisible = hasPulledLettersNumber;
    }

    /// <summary>
    /// GameNum is always updated, but the title and remove button are only touched when the index
    /// changes or forceDisplayRemoveButton is true.
    /// </summary>
    public void SetGameNumAndIndex(int gameNum, int gameIndex, bool forceDisplayRemoveButton = false)
    {
        GameNum = gameNum;

        if (GameLayoutIndex == gameIndex && !forceDisplayRemoveButton)
            return;

        GameLayoutIndex = gameIndex;

        // The {0} placeholder gets the one-based index, so index 0 reads as 1.
        GameNumLabelVar.Text = T("RoundsRecap.GameNum").Replace("{0}", (GameLayoutIndex + 1).ToString());

        // Not for the first Tournament Custom Game
        if (GameLayoutIndex == 0 && GameNum == 2)
        {
            RemoveGameButtonVar.IsVisible = false;
        }
    }

    private void RemoveGameButton_OnClicked(object sender, EventArgs e)
    {
        RemoveGameAction?.Invoke();
    }

    private void AddAlternativeGameButton_OnClicked(object sender, EventArgs e)
    {
        AddAlternativeGameAction?.Invoke();
    }

    /// <summary>
    /// The checkbox state is copied into the property first, then UpdateJokerCheckBox redraws from
    /// it; the tournament-mode and truncated-game handlers below follow the same order.
    /// </summary>
    private void JokerGameCheckBox_OnClicked(object sender, EventArgs e)
    {
        IsJokerGame = JokerGameCheckBoxVar.IsChecked;
        UpdateJokerCheckBox();
    }

    private void UpdateJokerCheckBox()
    {
        // A filled star marks a joker game and a bordered star a normal one. While the game is a
        // joker game, the label is disabled and dimmed to 0.3.
        JokerGameImageVar.Source = IsJokerGame ? "star.png" : "star_borders.png";

        JokerGameLabelVar.IsEnabled = !IsJokerGame;
        JokerGameLabelVar.Opacity = IsJokerGame ? 0.3 : 1;

        UpdateAlternativeButtonVisibility();
    }

    private void TournamentGameModeCheckBox_OnClicked(object sender, EventArgs e)
    {
        IsDuplicateTournamentMode = TournamentGameModeCheckBoxVar.IsChecked;
        UpdateTournamentGameModeCheckBox();
    }

    private void UpdateTournamentGameModeCheckBox()
    {
        if (IsDuplicateTournamentMode)
            TournamentGameModeImageVar.Source = "scrabble_blue.png";
        else
            TournamentGameModeImageVar.Source = "scrabble_grayish.png";

        TournamentGameModeLabelVar.Opacity = IsDuplicateTournamentMode ? 1 : 0.3;

        UpdateAlternativeButtonVisibility();
    }

    private void TruncatedGameRoundsNumberCheckBox_OnClicked(object sender, EventArgs e)
    {
        IsGameTruncated = TruncatedGameRoundsNumberCheckBoxVar.IsChecked;
        UpdateTruncatedGameRoundsNumberCheckBox();
    }

    private void UpdateTruncatedGameRoundsNumberCheckBox()
    {
        UpdateAlternativeButtonVisibility();
    }

    /// <summary>
    /// Assigned once in the constructor and invoked after each game-mode change.
    /// </summary>
    public Action GameModePickerUpdatedAction { get; }
}
