/*
 * Builds and reads back one game row of a tournament setup form: a preset time picker, a game
 * picker offering presets or a custom "Autre" choice with letter-count pickers and bonus entries,
 * a vocabulary level picker, and four image checkboxes. The constructor fills each control from
 * the given settings. After that the pickers' selected indices and the bonus entry texts are the
 * only state, and TimeSettings, GameSettings and VocLevel rebuild values from them each time they
 * are read. The owner supplies the callbacks for game picker changes, removal and adding an
 * alternative game, and calls SetGameNumAndIndex and UpdateCustomGameSettingsLayout to number and
 * lay out the row.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils;

public partial class TournamentGenerationGameLayout : CustomStackLayout
{
    /// <summary>
    /// Time picker items are built from this list in order, so a picker index is also an index into
    /// this list; TimeSettings depends on that one-to-one match.
    /// </summary>
    private static readonly IReadOnlyList<DuplicateTimeSettings> BaseTimeSettings = new List<DuplicateTimeSettings>()
    {
        DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.Blitz),
        DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.Fast),
        DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.HalfFast),
        DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.Normal)
    };

    /// <summary>
    /// Preset letter configurations, passed in the same argument order as CustomGameSettings uses
    /// (pulled letters, max played letters, bonuses). With three presets, the "Autre" item appended
    /// after them sits at index 3.
    /// </summary>
    private static readonly IReadOnlyList<GameSettings> BaseGameSettings = new List<GameSettings>()
    {
        new(7, 7, ScrabbleBonusValues.DefaultAllBonusValue),
        new(8, 7, ScrabbleBonusValues.DefaultAllBonusValue),
        new(8, 8, ScrabbleBonusValues.DefaultAllBonusValue)
    };

    public TournamentGenerationGameLayout(int gameNum, DuplicateTimeSettings timeSettings, GameSettings gameSettings,
        bool isJokerGame, VocLevel vocLevel, TournamentGameMode tournamentGameMode, bool isSynchronizedGame,
        bool isGameTruncated, Action gameModePickerUpdatedAction, bool? isAlternativeGame = false,
        bool canChooseVocLevel = true, bool canChooseTimeSettings = true)
    {
        // Must run first so the XAML-named controls used by every Init and Update call below
        // exist.
        this.InitializeComponent();

        this.GameNum = gameNum;
        this.IsJokerGame = isJokerGame;
        // Only DUPLICATE is stored as true; any other mode is stored as false and read back as
        // TOPPING.
        this.IsDuplicateTournamentMode = tournamentGameMode == TournamentGameMode.DUPLICATE;
        this.IsSynchronizedGame = isSynchronizedGame;
        this.IsGameTruncated = isGameTruncated;

        this.GameModePickerUpdatedAction = gameModePickerUpdatedAction;
        this.IsAlternativeGame = isAlternativeGame;

        // Order matters: InitScrabbleBonusValueLayout calls UpdateBonusEntriesVisibility, which
        // reads the max-played picker, so InitCustomGameSettingsPicker must fill that picker
        // first. InitGameSettingsPicker also invokes GameModePickerUpdatedAction while the later
        // controls are still empty.
        this.InitTimeSettingsPicker(timeSettings, canChooseTimeSettings);
        this.InitGameSettingsPicker(gameSettings);
        this.InitCustomGameSettingsPicker(gameSettings);
        this.InitScrabbleBonusValueLayout(gameSettings.ScrabbleBonusValues);
        this.InitVocLevelPicker(vocLevel, canChooseVocLevel);
        this.UpdateJokerCheckBox();
        this.UpdateTournamentGameModeCheckBox();
        this.UpdateSynchronizedGameCheckBox();
        this.UpdateTruncatedGameRoundsNumberCheckBox();
        this.UpdateAlternativeButtonVisibility();

        // Alternative games are indented 20 units to the left so they read as attached to the game
        // above.
        Margin = new Thickness(IsAlternativeGame == true ? 20 : 0, 0, 0, 0 );
    }

    private void UpdateAlternativeButtonVisibility()
    {
        // Only an explicit false shows the button; a null or true IsAlternativeGame hides it.
        AddAlternativeGameButtonVar.IsVisible = this.IsAlternativeGame.HasValue && !this.IsAlternativeGame.Value;
    }
    
    /// <summary>
    /// Keyed by letter count, 7 through 10, as filled by InitScrabbleBonusValueLayout.
    /// </summary>
    private Dictionary<int, Entry> BonusEntries { get; } = new Dictionary<int, Entry>();

    public Action? RemoveGameAction { get; set; }
    public Action? AddAlternativeGameAction { get; set; }
    private Action GameModePickerUpdatedAction { get; }

    public int GameLayoutIndex { get; private set; }
    public int GameNum { get; private set; }
    public bool IsJokerGame { get; private set; }
    public bool IsDuplicateTournamentMode { get; private set; }
    public TournamentGameMode TournamentGameMode => this.IsDuplicateTournamentMode ? TournamentGameMode.DUPLICATE : TournamentGameMode.TOPPING;
    public bool IsSynchronizedGame { get; private set; }
    public bool IsGameTruncated { get; private set; }
    /// <summary>
    /// A truncated game is played over 12 rounds; 0 means no truncation.
    /// </summary>
    public int TruncatedGameRoundsNumber => this.IsGameTruncated ? 12 : 0;
    public bool? IsAlternativeGame { get; }
    /// <summary>
    /// Reads the list directly by picker index; InitTimeSettingsPicker asserts that a preset was
    /// selected.
    /// </summary>
    public DuplicateTimeSettings TimeSettings => BaseTimeSettings[TimeSettingsPickerVar.SelectedIndex];

    public GameSettings GameSettings
    {
        get
        {
            // Any index past the presets is the "Autre" item, so the values come from the custom
            // pickers and bonus entries.
            if (GameModePickerVar.SelectedIndex >= BaseGameSettings.Count)
            {
                return this.CustomGameSettings;
            }
            
            return BaseGameSettings[GameModePickerVar.SelectedIndex];
        }
    }

    private GameSettings CustomGameSettings
    {
        get
        {
            int maxPlayedLettersNumber = CustomGameSettingsDialog.GetPickerIntValue(this.MaxPlayedLettersNumberPickerVar);

            return new GameSettings(CustomGameSettingsDialog.GetPickerIntValue(this.PulledLettersNumberPickerVar),
                maxPlayedLettersNumber, GetScrabbleBonusValues);
        }
    }

    private ScrabbleBonusValues GetScrabbleBonusValues
    {
        get
        {
            // Entries are read in ascending key order. An empty text gives 0, and a value of 0
            // marks the bonus disabled. Example: texts 7:"50", 8:"", 9:"0", 10:"20" give
            // (50,true), (0,false), (0,false), (20,true).
            Dictionary<int, Pair<int, bool>> bonusValuesDict = new Dictionary<int, Pair<int, bool>>();
            List<int> bonusValuesKeys = new List<int>(this.BonusEntries.Keys);
            bonusValuesKeys.Sort();
            foreach (int bonusValuesKey in bonusValuesKeys)
            {
                string entryText = this.BonusEntries[bonusValuesKey].Text;
                int bonusValue = entryText.Any() ? int.Parse(entryText) : 0;
                bonusValuesDict.Add(bonusValuesKey, new Pair<int, bool>(bonusValue, bonusValue > 0));
            }

            // Fills letter counts above the highest entry key, up to 10, with enabled default
            // bonuses. Last() needs at least one entry.
            for (int i = bonusValuesKeys.Last() + 1; i <= 10; i++)
            {
                bonusValuesDict.Add(i, new Pair<int, bool>(ScrabbleBonusValues.DefaultAllBonusValue.GetBonus(i), true));
            }

            return new ScrabbleBonusValues(bonusValuesDict);
        }
    }

    /// <summary>
    /// Inverse of the (int)vocLevel - 1 mapping in InitVocLevelPicker: picker index 0 yields enum
    /// value 1.
    /// </summary>
    public VocLevel VocLevel => (VocLevel) (this.VocLevelPickerVar.SelectedIndex + 1);

    public bool IsCustomGameSettingsEnabled =>
        this.GameModePickerVar.SelectedIndex >= TournamentGenerationGameLayout.BaseGameSettings.Count;

    private void InitScrabbleBonusValueLayout(ScrabbleBonusValues scrabbleBonusValues)
    {
        // A missing or disabled bonus is shown as 0, which GetScrabbleBonusValues reads back as
        // disabled, so the value survives a round trip.
        for (int i = 7; i <= 10; i++)
        {
            int bonusValue = scrabbleBonusValues.DoesBonusExist(i) && scrabbleBonusValues.IsBonusEnabled(i)
                ? scrabbleBonusValues.GetBonus(i)
                : 0;
            var entry = new CustomRegularEntry
            {
                WidthRequest = 50,
                Margin = new Thickness(3, 0),
                VerticalOptions = LayoutOptions.Center,
                TextColor = Colors.defaultTextColor,
                Text = bonusValue.ToString(),
                FontSize = 18,
            };
            entry.TextChanged += BonusEntry_OnTextChanged;
            // Entries are appended after the XAML children of the custom layout, so they appear
            // after its pickers.
            this.CustomGameSettingsLayoutVar.Children.Add(entry);
            this.BonusEntries.Add(i, entry);
        }

        this.UpdateBonusEntriesVisibility();
    }

    private void UpdateBonusEntriesVisibility()
    {
        int maxPlayedLettersNumber =
            CustomGameSettingsDialog.GetPickerIntValue(this.MaxPlayedLettersNumberPickerVar);
        foreach (KeyValuePair<int, Entry> bonusEntry in this.BonusEntries)
        {
            // Opacity rather than IsVisible keeps the row width stable. Example: with max played
            // letters 8, entries 7 and 8 show and 9 and 10 are transparent. Hidden entries are
            // still read by GetScrabbleBonusValues.
            bonusEntry.Value.Opacity = bonusEntry.Key <= maxPlayedLettersNumber ? 1 : 0;
        }
    }

    private static void BonusEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        // Text validation is delegated to the handler shared with the custom time settings dialog.
        CustomTimeSettingsDialog.IntegerEntry_OnTextChanged((Entry) sender, e.NewTextValue);
    }

    private void InitGameSettingsPicker(GameSettings gameSettings)
    {
        int selectedIndex = -1;
        for (int i = 0; i < BaseGameSettings.Count; i++)
        {
            GameSettings currentGameSettings = BaseGameSettings[i];
            // If several presets match, the last match wins. If none matches, the "Autre" item is
            // selected below.
            if (gameSettings.Equals(currentGameSettings, true))
            {
                selectedIndex = i;
            }

            this.GameModePickerVar.Items.Add(currentGameSettings.GetDisplayName(false, false));
        }

        this.GameModePickerVar.Items.Add("Autre");
        if (selectedIndex == -1)
        {
            selectedIndex = BaseGameSettings.Count;
        }

        // The handler is attached before SelectedIndex is set, so the owner's callback fires once
        // during construction.
        this.GameModePickerVar.SelectedIndexChanged += GameModePicker_OnSelectedIndexChanged;
        this.GameModePickerVar.SelectedIndex = selectedIndex;
    }

    private void InitTimeSettingsPicker(DuplicateTimeSettings timeSettings, bool canChooseTimeSettings)
    {
        int selectedIndex = -1;
        for (int i = 0; i < BaseTimeSettings.Count; i++)
        {
            DuplicateTimeSettings currentTimeSettings = BaseTimeSettings[i];
            if (timeSettings.Equals(currentTimeSettings, true))
            {
                selectedIndex = i;
            }

            this.TimeSettingsPickerVar.Items.Add(currentTimeSettings.PickerDisplayText);
        }

        // Unlike game settings, there is no custom fallback for time, so the given settings must
        // equal one of the presets.
        AssertTool.AssertIsTrue(selectedIndex != -1);

        this.TimeSettingsPickerVar.SelectedIndex = selectedIndex;
        this.TimeSettingsPickerVar.IsVisible = canChooseTimeSettings;
    }

    private void InitCustomGameSettingsPicker(GameSettings gameSettings)
    {
        foreach (int item in CustomGameSettingsDialog.MaxPlayedLettersItems)
        {
            this.MaxPlayedLettersNumberPickerVar.Items.Add(item.ToString());
        }

        foreach (int item in CustomGameSettingsDialog.PulledLettersItems)
        {
            this.PulledLettersNumberPickerVar.Items.Add(item.ToString());
        }

        // IndexOf returns -1 for a value absent from the items, which leaves the picker
        // unselected. Handlers are attached only after this, so the initial selection does not run
        // the dialog's cross-picker adjustments.
        this.MaxPlayedLettersNumberPickerVar.SelectedIndex =
            CustomGameSettingsDialog.MaxPlayedLettersItems.IndexOf(gameSettings.MaxPlayedLettersNumber);
        this.PulledLettersNumberPickerVar.SelectedIndex =
            CustomGameSettingsDialog.PulledLettersItems.IndexOf(gameSettings.PulledLettersNumber);

        this.MaxPlayedLettersNumberPickerVar.SelectedIndexChanged += MaxPlayedLettersNumberPicker_OnValueChanged;
        this.PulledLettersNumberPickerVar.SelectedIndexChanged += PulledLettersNumberPicker_OnValueChanged;
    }

    private void InitVocLevelPicker(VocLevel vocLevel, bool canChooseVocLevel)
    {
        // T4YEARS is never offered in the picker, so it cannot be the starting value either.
        AssertTool.AssertIsTrue(vocLevel != VocLevel.T4YEARS);

        foreach (VocLevel level in Enum.GetValues(typeof(VocLevel)))
        {
            if (level != VocLevel.T4YEARS)
            {
                this.VocLevelPickerVar.Items.Add(VocLevelHelper.GetDisplayName(level, false));
            }
        }

        this.VocLevelPickerVar.SelectedIndex = (int) vocLevel - 1;
        this.VocLevelPickerVar.IsVisible = canChooseVocLevel;
    }

    private void MaxPlayedLettersNumberPicker_OnValueChanged(object? sender, EventArgs e)
    {
        // The dialog helper may adjust both pickers together. Bonus visibility is then refreshed
        // because the max played count decides which entries show.
        CustomGameSettingsDialog.MaxPlayedLettersNumberPickerValueChanged(this.MaxPlayedLettersNumberPickerVar,
            this.PulledLettersNumberPickerVar);
        this.UpdateBonusEntriesVisibility();
    }

    private void PulledLettersNumberPicker_OnValueChanged(object? sender, EventArgs e)
    {
        // Pulled letters do not affect which bonus entries show, so no visibility refresh is
        // needed here.
        CustomGameSettingsDialog.PulledLettersNumberPickerValueChanged(this.MaxPlayedLettersNumberPickerVar,
            this.PulledLettersNumberPickerVar);
    }

    private void GameModePicker_OnSelectedIndexChanged(object? sender, EventArgs e) {
        this.GameModePickerUpdatedAction();
    }

    /// <summary>
    /// With changeOnlyOpacity, the custom block stays in the layout but turns transparent, so it
    /// keeps its space. Otherwise it is collapsed when hidden and fully opaque when shown.
    /// </summary>
    public void UpdateCustomGameSettingsLayout(bool changeOnlyOpacity)
    {
        bool isCustomPickerSelected = this.GameModePickerVar.SelectedIndex == BaseGameSettings.Count;
        if (changeOnlyOpacity)
        {
            this.CustomGameSettingsLayoutVar.Opacity = isCustomPickerSelected ? 1 : 0;
            this.CustomGameSettingsLayoutVar.IsVisible = true;
        }
        else
        {
            this.CustomGameSettingsLayoutVar.IsVisible = isCustomPickerSelected;
            this.CustomGameSettingsLayoutVar.Opacity = 1;
        }
    }

    /// <summary>
    /// The row at index 0 gets a hidden, disabled remove button unless forceDisplayRemoveButton is
    /// set. The label shows "alternative" in place of the number for alternative games.
    /// </summary>
    public void SetGameNumAndIndex(int gameNum, int gameIndex, bool forceDisplayRemoveButton = false)
    {
        this.GameNum = gameNum;
        this.GameLayoutIndex = gameIndex;
        this.GameNumLabelVar.Text = "Partie " + (IsAlternativeGame == true ? "alternative" : this.GameNum.ToString());
        this.RemoveGameButtonVar.Opacity = gameIndex == 0 && !forceDisplayRemoveButton ? 0 : 1;
        this.RemoveGameButtonVar.IsButtonEnabled = gameIndex > 0 | forceDisplayRemoveButton;
    }

    private void RemoveGameButton_OnClicked(object? sender, EventArgs e)
    {
        // The owner must assign RemoveGameAction before the button can be clicked.
        this.RemoveGameAction!.Invoke();
    }
    
    private void AddAlternativeGameButton_OnClicked(object? sender, EventArgs e)
    {
        this.AddAlternativeGameAction?.Invoke();
    }

    /// <summary>
    /// Each checkbox handler flips its flag and then swaps the image to match; the flag is the only
    /// state, and the image is redrawn from it.
    /// </summary>
    private void JokerGameCheckBox_OnClicked(object? sender, EventArgs e)
    {
        this.IsJokerGame = !this.IsJokerGame;
        this.UpdateJokerCheckBox();
    }

    private void UpdateJokerCheckBox()
    {
        this.JokerGameImageVar.ImageSourceName = this.IsJokerGame
            ? "checkbox_checked_background"
            : "checkbox_unchecked_background";
    }
    
    private void TournamentGameModeCheckBox_OnClicked(object? sender, EventArgs e)
    {
        // Toggles between DUPLICATE (checked) and TOPPING (unchecked), as read by
        // TournamentGameMode.
        this.IsDuplicateTournamentMode = !this.IsDuplicateTournamentMode;
        this.UpdateTournamentGameModeCheckBox();
    }

    private void UpdateTournamentGameModeCheckBox()
    {
        this.TournamentGameModeImageVar.ImageSourceName = this.IsDuplicateTournamentMode
            ? "checkbox_checked_background"
            : "checkbox_unchecked_background";
    }
    
    private void SynchronizedGameCheckBox_OnClicked(object? sender, EventArgs e)
    {
        this.IsSynchronizedGame = !this.IsSynchronizedGame;
        this.UpdateSynchronizedGameCheckBox();
    }

    private void UpdateSynchronizedGameCheckBox()
    {
        this.SynchronizedGameImageVar.ImageSourceName = this.IsSynchronizedGame
            ? "checkbox_checked_background"
            : "checkbox_unchecked_background";
    }

    private void TruncatedGameRoundsNumberCheckBox_OnClicked(object? sender, EventArgs e)
    {
        // Checked means TruncatedGameRoundsNumber reports 12 rounds.
        this.IsGameTruncated = !this.IsGameTruncated;
        this.UpdateTruncatedGameRoundsNumberCheckBox();
    }

    private void UpdateTruncatedGameRoundsNumberCheckBox()
    {
        this.TruncatedGameRoundsNumberImageVar.ImageSourceName = this.IsGameTruncated
            ? "checkbox_checked_background"
            : "checkbox_unchecked_background";
    }
}
