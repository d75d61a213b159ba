/*
 * Text-editing dialogs keep their main layout hidden after Init and reveal it only in Show, once
 * the root focus layout has focus; Dismiss closes the keyboard and drops focus before the base
 * dismissal.
 */
using TalreLia.pages;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TalreLia.dialogs;

public abstract partial class EditTextDialog
{
    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
        InitEntry();
        MainLayout.IsVisible = false;
    }

    /// <summary>
    /// Subclasses set up their entry here; Init calls it after the base setup and before the layout
    /// is hidden.
    /// </summary>
    protected virtual void InitEntry()
    {
    }

    public override void Dismiss(BasePage? page = null)
    {
        RootFocusLayoutVar.CloseKeyboard();
        RootFocusLayoutVar.Unfocus();
        base.Dismiss();
    }

    public override void Show(Grid mainLayout)
    {
        base.Show(mainLayout);
        RootFocusLayoutVar.Focus();
        MainLayout.IsVisible = true;
    }
}
