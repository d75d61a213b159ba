/*
 * Edits a custom game mode: how many letters are drawn, the most letters one move may play, and a
 * bonus for each played-letter count from 7 to 10. NewInstance sets up the cancel and validate
 * buttons. Init then fills both pickers from the GameStartDialog's temporary settings and adds one
 * bonus row per count up to the chosen maximum. Picker handlers keep drawn letters at least equal
 * to played letters, and add or remove rows so that row i stands for 7 + i letters. Validate sends
 * the picker values and a bonus map back to GameStartDialog; cancel tells it to discard the
 * changes.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Layouts;
using TalreLia.pages;
using System.Diagnostics.CodeAnalysis;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;

namespace TalreLia.dialogs;

public partial class CustomGameSettingsDialog : BaseAskDialog
{	
	protected CustomGameSettingsDialog(GameStartDialog gameStartDialog) : base("Configuration du mode de jeu", null, "custom_game_settings_dialog", false)
    {
		InitializeComponent();
		GameStartDialog = gameStartDialog;
		InitPickers();
	}
	
	private void InitPickers()
	{
		MaxPlayedLettersNumberPickerVar.WidthRequest = PlatformTool.IsWindows ? 70 : 40;
		PulledLettersNumberPickerVar.WidthRequest = PlatformTool.IsWindows ? 70 : 40;
	}
	
	private GameStartDialog GameStartDialog { get; }
	
	/// <summary>
	/// Builds a map with all keys from 7 to 10. Counts up to the selected maximum come from the
	/// bonus rows, and a bonus counts as enabled only when its value is above zero. The remaining
	/// counts keep the temporary settings. Example: with a maximum of 8, rows 0 and 1 give keys 7
	/// and 8, and keys 9 and 10 are copied. This assumes the row count matches the picker.
	/// </summary>
	private ScrabbleBonusValues GetScrabbleBonusValues
	{
		get
		{
			Dictionary<int, Pair<int, bool>> bonuses = [];
			int maxPlayedLetters = GetPickerIntValue(MaxPlayedLettersNumberPickerVar);
			int minPlayedLetters = 7;
			for (; minPlayedLetters <= maxPlayedLetters; minPlayedLetters++)
			{
				CustomGameSettingsBonusLayout bonusLayout = (CustomGameSettingsBonusLayout)BonusLayoutsLayoutVar.Children[minPlayedLetters - 7];
				int bonusValue = bonusLayout.BonusValue;
				bonuses.Add(minPlayedLetters, new (bonusLayout.BonusValue, bonusValue > 0 && bonusLayout.IsBonusEnabled));
			}
			ScrabbleBonusValues defaultBonuses = GameStartDialog.TemporaryCustomGameSettings.ScrabbleBonusValues;
			for (; minPlayedLetters <= 10; minPlayedLetters++)
			{
				bonuses.Add(minPlayedLetters, new(defaultBonuses.GetBonus(minPlayedLetters), defaultBonuses.IsBonusEnabled(minPlayedLetters)));
			}
			return new(bonuses);
		}
	}
	
	/// <summary>
	/// Each access builds a new list, [7, 8, 9, 10].
	/// </summary>
	public static List<int> MaxPlayedLettersItems => GetIntsListBetween(7, 10);
	
	public static List<int> PulledLettersItems => GetIntsListBetween(7, 10);
	
	public static CustomGameSettingsDialog NewInstance(BasePage basePage, GameStartDialog gameStartDialog)
	{
		CustomGameSettingsDialog customGameSettingsDialog = new(gameStartDialog);
		customGameSettingsDialog.SetButton(ButtonType.NEGATIVE, "Annuler", customGameSettingsDialog.ClickOnCancelButton);
		customGameSettingsDialog.SetButton(ButtonType.POSITIVE, "Valider", customGameSettingsDialog.ClickOnValidateButton);
		// Init must run after the buttons are set and before AdjustSize, so that the size is
		// measured with the pickers and bonus rows in place.
		customGameSettingsDialog.Init();
		customGameSettingsDialog.AdjustSize();
		return customGameSettingsDialog;
	}
	
	private void ClickOnCancelButton()
	{
		GameStartDialog.CancelCustomGameSettings();
		Dismiss();
	}
	
	private void ClickOnValidateButton()
	{
		int maxPlayedLetters = GetPickerIntValue(MaxPlayedLettersNumberPickerVar);
		int pulledLetters = GetPickerIntValue(PulledLettersNumberPickerVar);
		// On an invalid value the dialog stays open, and GameStartDialog gets neither a validate
		// nor a cancel call.
		if (maxPlayedLetters < 7 || maxPlayedLetters > 10 || pulledLetters < 7 || pulledLetters > 10)
		{
			ShowToast("Les valeurs sélectionnées ne sont pas valides");
			return;
		}
		GameStartDialog.ValidateCustomGameSettings(pulledLetters, maxPlayedLetters, GetScrabbleBonusValues);
		Dismiss();
	}
	
	public static int GetPickerIntValue(Picker picker)
	{
		// Falls back to 7, the lowest allowed value, when nothing is selected or the item does not
		// parse as an integer.
		return picker.SelectedItem != null && int.TryParse(picker.SelectedItem.ToString(), out var result) ? result : 7;
	}

	protected override void Init(BasePage? basePage = null)
	{
		base.Init(basePage);
		InitLabels();
		InitGameSettingsPicker();
		// Must follow InitGameSettingsPicker, because the number of rows comes from the
		// maximum-letters picker's selection.
		InitBonusEnabledList();
	}
	
	private void InitBonusEnabledList()
	{
		BonusLayoutsLayoutVar.Margin = new Thickness(PlatformTool.IsPhone ? 10 : 20, 0, 0, 0);
		FillBonusLayout(7, GetPickerIntValue(MaxPlayedLettersNumberPickerVar));
	}
	
	private void InitLabels()
	{
		double fontSize = PlatformTool.IsPhone ? 16 : 18;
		MaxLettersLabelVar.FontSize = fontSize;
		PulledLettersLabelVar.FontSize = fontSize;
		BonusesTitleLabelVar.FontSize = fontSize;
		// Phones show the shortened "let." instead of "lettres".
		MaxLettersLabelVar.Text = "let" + (PlatformTool.IsPhone ? "." : "tres") + " jouées sur";
		PulledLettersLabelVar.Text = "let" + (PlatformTool.IsPhone ? "." : "tres") + " tirées";
	}

	/// <summary>
	/// Both bounds are inclusive.
	/// </summary>
	private static List<int> GetIntsListBetween(int minValue,int maxValue)
	{
		List<int> items = [];
		for (int i = minValue; i <= maxValue; i++)
		{
			items.Add(i);
		}
		return items;
	}
	
	private void InitGameSettingsPicker()
	{
		foreach (int item in MaxPlayedLettersItems)
		{
			MaxPlayedLettersNumberPickerVar.Items.Add(item.ToString());
		}
		foreach (int item in PulledLettersItems)
		{
			PulledLettersNumberPickerVar.Items.Add(item.ToString());
		}
		// A stored value outside 7 to 10 gives IndexOf -1, which leaves the picker unselected;
		// GetPickerIntValue then reads it as 7.
		MaxPlayedLettersNumberPickerVar.SelectedIndex = MaxPlayedLettersItems.IndexOf(GameStartDialog.TemporaryCustomGameSettings.MaxPlayedLettersNumber);
		PulledLettersNumberPickerVar.SelectedIndex = PulledLettersItems.IndexOf(GameStartDialog.TemporaryCustomGameSettings.PulledLettersNumber);
		// Handlers are attached only after the initial selection, so setting the stored values
		// does not trigger resyncing or row rebuilding.
		MaxPlayedLettersNumberPickerVar.SelectedIndexChanged += MaxPlayedLettersNumberPickerValueChanged;
		PulledLettersNumberPickerVar.SelectedIndexChanged += PulledLettersNumberPickerValueChanged;	
	}
	
	/// <summary>
	/// Appends one row per count in the inclusive range, in order, so each count n sits at child
	/// index n - 7. New rows start from the temporary settings, not from edits in rows removed
	/// earlier.
	/// </summary>
	private void FillBonusLayout(int minPlayedLettersNumber, int maxPlayedLettersNumber)
	{
		for (int i = minPlayedLettersNumber;i <= maxPlayedLettersNumber; i++)
		{
			CustomGameSettingsBonusLayout customGameSettingsBonusLayout = new(i, GameStartDialog.TemporaryCustomGameSettings.ScrabbleBonusValues);
			BonusLayoutsLayoutVar.Children.Add(customGameSettingsBonusLayout);
		}
	}
	
	private void MaxPlayedLettersNumberPickerValueChanged(object? sender, EventArgs e)
	{
		MaxPlayedLettersNumberPickerValueChanged(MaxPlayedLettersNumberPickerVar, PulledLettersNumberPickerVar);
		int maxPlayedLettersNumber = GetPickerIntValue(MaxPlayedLettersNumberPickerVar);
		// Highest count that currently has a row. Example: 2 rows means the rows cover counts 7 to
		// 8.
		int maxLayoutsNumber = 7 + BonusLayoutsLayoutVar.Children.Count - 1;
		if (maxPlayedLettersNumber > maxLayoutsNumber)
		{
			FillBonusLayout(maxLayoutsNumber + 1, maxPlayedLettersNumber);
		} 
		else if (maxPlayedLettersNumber < maxLayoutsNumber) 
		{
			// Removes one trailing row per count above the new maximum. Example: going from 10 to
			// 8 removes 2 rows.
			for(int i = maxPlayedLettersNumber + 1; i <= maxLayoutsNumber; i++) {
				BonusLayoutsLayoutVar.Children.RemoveAt(BonusLayoutsLayoutVar.Children.Count - 1);
			}
		}
	}
	
	public static void MaxPlayedLettersNumberPickerValueChanged(Picker maxPlayedLettersNumberPicker, Picker pulledLettersNumberPicker)
	{
		int maxPlayedLettersNumber = GetPickerIntValue(maxPlayedLettersNumberPicker);
		int pulledLettersNumber = GetPickerIntValue(pulledLettersNumberPicker);
		// Raises drawn letters to match played letters. The resulting selection change fires the
		// drawn-letters handler, which finds the two equal and does nothing more.
		if(maxPlayedLettersNumber > pulledLettersNumber)
		{
			pulledLettersNumberPicker.SelectedIndex = PulledLettersItems.IndexOf(maxPlayedLettersNumber);
		}
	}
	
	private void PulledLettersNumberPickerValueChanged(object? sender, EventArgs e)
	{
		PulledLettersNumberPickerValueChanged(MaxPlayedLettersNumberPickerVar, PulledLettersNumberPickerVar);	
	}
	
	public static void PulledLettersNumberPickerValueChanged(Picker maxPlayedLettersNumberPicker, Picker pulledLettersNumberPicker)
	{
		int maxPlayedLettersNumber = GetPickerIntValue(maxPlayedLettersNumberPicker);
		int pulledLettersNumber = GetPickerIntValue(pulledLettersNumberPicker);
		// Lowers played letters to match drawn letters. Through the instance handler, this change
		// also trims the bonus rows.
		if(pulledLettersNumber < maxPlayedLettersNumber)
		{
			maxPlayedLettersNumberPicker.SelectedIndex = MaxPlayedLettersItems.IndexOf(pulledLettersNumber);
		}
	}

    protected override Grid MainDialogLayout => CustomGameSettingsDialogMainLayoutVar;

    protected override ScrollView DialogMainScrollView => CustomGameSettingsDialogMainScrollViewVar;

    protected override Label DialogTitleLabel => CustomGameSettingsDialogTitleLabelVar;

    /// <summary>
    /// This dialog shows no message label.
    /// </summary>
    protected override CustomSpannableLabel? MessageLabel => null;

    protected override Grid ButtonsGrid => CustomGameSettingsDialogButtonsGridVar;

}
