/*
 * Asks the user for a password. Init builds the XAML, assigns its named controls to the base
 * dialog's layout, title, message, button and entry slots, sizes the dialog and sets the OK state.
 * The text-changed handler re-runs that check on each change, and Show moves focus into the entry.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.pages;

namespace TalreLia.dialogs;

public partial class EnterPasswordDialog : BaseAskDialog
{
    protected override void Init(BasePage basePage)
    {
        InitializeComponent();

        base.Init(basePage);

        MainLayout = EnterPasswordDialogMainLayoutVar;
        TitleLabel = EnterPasswordDialogTitleLabelVar;
        CustomTitleLayout = TitleLayoutVar;

        MessageLabel = MessageLabelVar;
        ButtonsGrid = EnterPasswordDialogButtonsGridVar;

        PasswordEntry = PasswordEntryVar;

        // BasePage is set by base.Init above, which is why the null-forgiving operator is used
        // here.
        AdjustSizeDigitalWhiteBoard(BasePage!);

        TryValidate();
    }

    private void PasswordEntryOnTextChanged(object? sender, TextChangedEventArgs e)
    {
        TryValidate();
    }

    public override void Show(Grid mainLayout)
    {
        base.Show(mainLayout);

        FocusOnEntry();
    }

    private void TryValidate()
    {
        // With no entry OK stays disabled; otherwise OK is enabled only while the text is
        // non-empty.
        if (PasswordEntry == null) EnableOk(false);
        else EnableOk(PasswordEntry.Text.IsNotNullOrEmpty());
    }

    private void FocusOnEntry()
    {
        if (PasswordEntry == null) return;
        PasswordEntry.Focus();
    }

    public override void Dismiss(BasePage? page = null)
    {
        base.Dismiss(page);
        if (BasePage == null) return;

        MainLayout.PropertyChanged -= MainLayoutOnPropertyChanged;
    }
}
