/*
 * Builds one row of a custom game settings screen: the bonus for playing a given number of
 * letters, with a label, a points entry and an enable toggle. The constructor reads the enabled
 * flag and the starting points from ScrabbleBonusValues and sizes the views for phone or larger
 * screens. It then calls UpdateUI so the colours and entry state match the flag. Each toggle flips
 * IsBonusEnabled and repaints. Callers read the result back through IsBonusEnabled and BonusValue.
 */
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Linq;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CustomGameSettingsBonusLayout : CustomStackLayout
{
    public CustomGameSettingsBonusLayout(int playedLettersNumber, ScrabbleBonusValues scrabbleBonusValues)
    {
        // Must run before the Init steps, which all write to views built from the XAML.
        InitializeComponent();
        IsBonusEnabled = scrabbleBonusValues.IsBonusEnabled(playedLettersNumber);
        InitLabels(playedLettersNumber);
        InitEntries(playedLettersNumber, scrabbleBonusValues);
        InitCheckBoxes();
        UpdateUI();
    }

    public bool IsBonusEnabled { get; set; }

    /// <summary>
    /// An empty entry reads as 0, so a cleared field gives a bonus of 0 instead of parsing empty
    /// text.
    /// </summary>
    public int BonusValue => int.Parse(BonusLettersPointsEntryVar.Text.Any() ? BonusLettersPointsEntryVar.Text : "0");

    private void InitLabels(int lettersNumber)
    {
        BonusLettersMainLabelVar.WidthRequest = PlatformTool.IsPhone ? 110 : 200;
        // Phones get the short form, e.g. 7 gives "7 let. jouées :" where larger screens show "7
        // lettres jouées :".
        BonusLettersMainLabelVar.Text = lettersNumber + " let" + (PlatformTool.IsPhone ? "." : "tres") + " jouées :";
        BonusLettersMainLabelVar.FontSize = PlatformTool.IsPhone ? 16 : 18;
        BonusLettersPointsLabelVar.FontSize = PlatformTool.IsPhone ? 16 : 18;
        BonusLettersEnablingLabelVar.FontSize = PlatformTool.IsPhone ? 16 : 18;
    }

    private void InitEntries(int lettersNumber, ScrabbleBonusValues scrabbleBonusValues)
    {
        BonusLettersPointsEntryVar.Text = scrabbleBonusValues.GetBonus(lettersNumber).ToString();
        BonusLettersPointsEntryVar.FontSize = PlatformTool.IsPhone ? 16 : 18;
        BonusLettersPointsEntryVar.WidthRequest = PlatformTool.IsPhone ? 45 : 60;
        // Each edit goes through the integer-entry handler of the time settings dialog.
        BonusLettersPointsEntryVar.TextChanged += PointsEntryOnTextChanged;
    }

    private void InitCheckBoxes()
    {
        BonusLettersEnablingCheckBoxVar.Margin = new Microsoft.Maui.Thickness(PlatformTool.IsPhone ? 10 : 20, 0, 0, 0);
    }

    private static void PointsEntryOnTextChanged(object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
    {
        CustomTimeSettingsDialog.IntegerEntry_OnTextChanged((Microsoft.Maui.Controls.Entry)sender, e.NewTextValue);
    }

    private void BonusLettersEnablingCheckBox_OnClicked(object sender, EventArgs e)
    {
        IsBonusEnabled = !IsBonusEnabled;
        UpdateUI();
    }

    private void UpdateUI()
    {
        BonusLettersEnablingImageVar.ImageSourceName = IsBonusEnabled ? "checkbox_checked_background" : "checkbox_unchecked_background";
        BonusLettersMainLabelVar.TextColor = IsBonusEnabled ? Colors.defaultTextColor : Colors.darkerDisabledTextColor;
        BonusLettersPointsLabelVar.TextColor = IsBonusEnabled ? Colors.defaultTextColor : Colors.darkerDisabledTextColor;
        BonusLettersPointsEntryVar.TextColor = IsBonusEnabled ? Colors.defaultTextColor : Colors.darkerDisabledTextColor;
        // Disabling keeps the text, so BonusValue still returns the last typed points while the
        // bonus is off.
        BonusLettersPointsEntryVar.IsEnabled = IsBonusEnabled;
    }
}
