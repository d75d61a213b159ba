/*
 * Settings dialog for a custom game, built on BaseAskDialog. Init runs the base setup, keeps the
 * page as BasePage only when it is a GamePage, then prepares the game settings picker. The
 * letter-count pickers are linked both ways: changing one rebuilds the other's ItemsSource from
 * the current selected indexes. The picker logic sits in public static methods, so any pair of
 * pickers can reuse it. Cancel and Validate both close the dialog through the current page.
 */
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using TalreLia.utils;
using Sentry;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Grid = Microsoft.Maui.Controls.Grid;
using Color = Microsoft.Maui.Graphics.Color;
using TalreLia.game;
using TalreLia.pages;

namespace TalreLia.dialogs;

public partial class CustomGameSettingsDialog : BaseAskDialog
{
    #region Initialisation

    private void InitPickers()
    {

    }

    #endregion
    #region Boutons

    private void ClickOnCancelButton()
    {
        // Dismiss runs only when Page() returns a page; otherwise the click does nothing.
        if (Page() != null) { Dismiss(Page()); }
    }

    private void ClickOnValidateButton()
    {
        if (Page() != null) { Dismiss(Page()); }
    }

    #endregion

    #region BasePage

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);

        // Only a GamePage replaces BasePage after base.Init; other page types leave what the base
        // set.
        if (basePage is GamePage gamePage)
        {
            BasePage = gamePage;
        }

        InitGameSettingsPicker();
    }
    #endregion
    private void InitBonusEnabledList()
    {
    }

    private void InitLabels()
    {
        MaxLettersLabelVar.Text = Config.Language.MaximumNumberOfLettersLabel;
        PulledLettersLabelVar.Text = Config.Language.NumberOfLettersPulledLabel;
        BonusesTitleLabelVar.Text = Config.Language.BonusesLabel;
    }
    private void InitGameSettingsPicker()
    {

    }

    private void FillBonusLayout(int minPlayedLettersNumber, int maxPlayedLettersNumber)
    {
        
    }
    private void MaxPlayedLettersNumberPickerValueChanged(object sender, EventArgs e)
    {
        MaxPlayedLettersNumberPickerValueChanged(MaxPlayedLettersNumberPickerVar, PulledLettersNumberPickerVar);
    }

    public static void MaxPlayedLettersNumberPickerValueChanged(Picker maxPlayedLettersNumberPicker, Picker pulledLettersNumberPicker)
    {
        // Pulled options are the max picker's index plus 2, 3 and 4; for example, max index 3
        // gives {5, 6, 7}.
        pulledLettersNumberPicker.ItemsSource = new List<int> { maxPlayedLettersNumberPicker.SelectedIndex + 2, maxPlayedLettersNumberPicker.SelectedIndex + 3, maxPlayedLettersNumberPicker.SelectedIndex + 4 };
        // Index 1 or 2 is kept; 0, -1 or anything above 2 is reset to the first option.
        if (1 > pulledLettersNumberPicker.SelectedIndex || pulledLettersNumberPicker.SelectedIndex > 2) { pulledLettersNumberPicker.SelectedIndex = 0; }
    }

    private void PulledLettersNumberPickerValueChanged(object sender, EventArgs e)
    {
        PulledLettersNumberPickerValueChanged(MaxPlayedLettersNumberPickerVar, PulledLettersNumberPickerVar);
    }

    public static void PulledLettersNumberPickerValueChanged(Picker maxPlayedLettersNumberPicker, Picker pulledLettersNumberPicker)
    {
        int selectedMaxLetters = maxPlayedLettersNumberPicker.SelectedIndex + 2;
        int pulledLettersAdd = pulledLettersNumberPicker.SelectedIndex;
        // Example: max index 2 gives 4 letters; pulled index 1 gives {3, 4, 5} with index 1
        // selected. The ends are clamped to 1 and 9.
        maxPlayedLettersNumberPicker.ItemsSource = new List<int> { Math.Max(1, selectedMaxLetters - pulledLettersAdd), selectedMaxLetters, Math.Min(9, selectedMaxLetters + pulledLettersAdd) };
        // The pulled index becomes the max picker's new index, so pulled index 2 selects the third
        // entry.
        maxPlayedLettersNumberPicker.SelectedIndex = pulledLettersAdd;
    }
}
