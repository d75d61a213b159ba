/*
 * A password prompt that shrinks its layout to 70% of its maximum size, focuses the entry shortly
 * after it is shown, and raises OnValidateClicked when the entry's text first becomes non-empty,
 * for example when a whole password is pasted in one step.
 */
using System;
using System.Threading.Tasks;
using TalreLia.google_drive_save;
using TalreLia.pages;
using TalreLia.tools_for_game;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace TalreLia.dialogs;

public partial class EnterPasswordDialog
{
    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
        InitializeComponent();

        MainLayout.MaximumHeightRequest *= 0.7;
        MainLayout.MaximumWidthRequest *= 0.7;
        PasswordEntryVar.TextChanged += PasswordEntryOnTextChanged;
    }

    private void PasswordEntryOnTextChanged(object? sender, TextChangedEventArgs e)
    {
        // Fires only when the text goes from empty to non-empty, so further typing does not raise
        // validation again; clearing the field and typing again raises it once more.
        if (string.IsNullOrEmpty(e.OldTextValue) && !string.IsNullOrEmpty(e.NewTextValue) &&
            !string.IsNullOrEmpty(PasswordEntryVar.Text))
        {
            TryValidate();
        }
    }

    public override void Show(Grid mainLayout)
    {
        base.Show(mainLayout);
        FocusOnEntry();
        MainLayout.IsVisible = true;
    }

    private void TryValidate()
    {
        if (OnValidateClicked != null)
        {
            OnValidateClicked(this, new EventArgs());
        }
    }

    private void FocusOnEntry()
    {
        Device.BeginInvokeOnMainThread(async () =>
        {
            // The 300 ms wait runs on the main thread, so the entry is focused after Show has
            // already made the layout visible.
            await Task.Delay(TimeSpan.FromMilliseconds(300));
            PasswordEntryVar.Focus();
        });
    }

    public override void Dismiss(BasePage? page = null)
    {
        PasswordEntryVar.CloseKeyboard();
        RootFocusLayoutVar.Unfocus();
        base.Dismiss();
    }
}
