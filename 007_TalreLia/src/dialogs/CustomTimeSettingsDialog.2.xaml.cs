using CommunityToolkit.Maui.Views;
using TalreLia.connection.clientserver;
using TalreLia.connection.listening;
using TalreLia.connection.sending;
using TalreLia.game;
using TalreLia.pages;
using Sentry;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TalreLia.dialogs;

public abstract partial class CustomTimeSettingsDialog : BaseAskDialog
{
    #region Accesseurs

    // Activation du chronomètre
    public bool IsChronoEnabled { set { ChronoEnablingCheckBoxVar.IsChecked = value; } }
    // Activation de la première alarme
    public bool IsFirstAlarmEnabled { set { FirstAlarmCheckBoxVar.IsChecked = value; } }
    // Activation de la seconde alarme
    public bool IsSecondAlarmEnabled { set { SecondAlarmCheckBoxVar.IsChecked = value; } }
    #endregion

    #region Boutons
    private void ClickOnValidateButton()
    {
    }

    private void ClickOnCancelButton()
    {
        base.Dismiss();
    }
    #endregion

    // BasePage
    #region BasePage

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
    }
    #endregion

    private void InitCheckBoxes()
    {
    }

    private void InitLabelsAndEntries()
    {
    }

    private static void FirstAlarmEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
    }

    private void SecondAlarmEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
    }

    private void ChronoEnablingCheckBox_OnClicked(object? sender, EventArgs e)
    {
        // All three checkboxes refresh the UI the same way.
        UpdateUi();
    }

    private void FirstAlarmEnablingCheckBox_OnClicked(object? sender, EventArgs e)
    {
        UpdateUi();
    }

    private void SecondAlarmEnablingCheckBox_OnClicked(object? sender, EventArgs e)
    {
        UpdateUi();
    }

    private void UpdateUi()
    {
    }

    public override void Dismiss(BasePage? page = null)
    {
        // Every dismiss except Cancel pushes the three checkbox states to the page.
        Page()?.SetTimeSettings(ChronoEnablingCheckBoxVar.IsChecked, FirstAlarmCheckBoxVar.IsChecked, SecondAlarmCheckBoxVar.IsChecked);
        // Without a page argument only the settings are applied and base.Dismiss is skipped.
        // Cancel closes through base.Dismiss directly and does not take this path.
        if (page != null) { base.Dismiss(page); }
    }
}
