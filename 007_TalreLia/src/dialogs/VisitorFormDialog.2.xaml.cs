/*
 * Collects a first name, a last name and an e-mail address for the key shown in KeyValueLabel and
 * sends them to KeyValidation, reporting errors in MessageLabel. While the dialog is shown it
 * forces the dark app theme and runs Activator; Dismiss stops Activator and sets the light theme.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using TalreLia.classes;
using TalreLia.db;
using TalreLia.pages;
using TalreLia.settings;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class VisitorFormDialog : BaseAskDialog, IKeyActivationDialog
{
    public void KeyActivationSuccess()
    {
        // Dismisses first, then shows the key-info dialog for the entered key.
        Dismiss(BasePage);
        KeyValidation.EnteredKeyInfoDialog(KeyValueLabel.Text);
    }

    public void KeyActivationFailure(string errorMessage)
    {
        MessageLabel.Text = errorMessage;
    }

    protected override void Init(BasePage? basePage = null)
    {
        // Each Init forgets every dialog recorded so far as displayed.
        SettingsManager.GetDialogsHistory().DisplayedDialogs.Clear();
        
        MessageLabel.Text = string.Empty;
        Activator.Start();
    }

    public override void Show(Grid mainLayout)
    {
        base.Show(mainLayout);
        MainLayout.Background = Tools.GetBackgroundColor();
        if (Application.Current != null)
        {
            Application.Current.UserAppTheme = AppTheme.Dark;
        }
    }
    
    private void TryValidate()
    {
        // The e-mail is checked locally before anything is sent, while names may be empty and are
        // trimmed.
        if (!EmailCustomEntry.IsValidEmail(EmailEntry.Text))
        {
            MessageLabel.Text = "E-mail invalide";
            return;
        }
        KeyValidation.ValidateKeyEmailVisitorCodes(this, KeyValueLabel.Text,
            (FirstNameEntry.Text ?? string.Empty).Trim(), (LastNameEntry.Text ?? string.Empty).Trim(), EmailEntry.Text.Trim());
    }

    public override void Dismiss(BasePage? page = null)
    {
        Activator.Stop();
        base.Dismiss(page);
        if (Application.Current != null)
        {
            Application.Current.UserAppTheme = AppTheme.Light;
        }
    }

    public VisitorFormDialog()
    {
        InitializeComponent();
    }
}
