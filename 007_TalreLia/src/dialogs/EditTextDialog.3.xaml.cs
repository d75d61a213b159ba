/*
 * Sets up a text-editing dialog: it builds the XAML, runs the shared dialog setup, lets a subclass
 * prepare its entry in InitEntry, then adjusts the layout for the page. Show subscribes to
 * MainLayout property changes and Dismiss removes that handler.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls.Shapes;
using TalreLia.pages;

namespace TalreLia.dialogs;

public abstract partial class EditTextDialog : BaseDialogWithTitle
{
    protected override void Init(BasePage basePage)
    {
        InitializeComponent();

        base.Init(basePage);

        InitEntry();

        AdjustLayout(basePage);
    }

    protected virtual void InitEntry() { }

    public override void Dismiss(BasePage? page = null)
    {
        base.Dismiss(page);
        // The handler is removed only if BasePage is still set after base.Dismiss returns.
        if (BasePage == null) return;
        MainLayout.PropertyChanged -= MainLayoutOnPropertyChanged;
    }

    public override void Show(Grid mainLayout)
    {
        base.Show(mainLayout);
        MainLayout.PropertyChanged += MainLayoutOnPropertyChanged;
    }
}
