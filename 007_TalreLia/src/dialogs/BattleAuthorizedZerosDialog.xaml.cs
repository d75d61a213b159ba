/*
 * Lets the user choose how many invalid words (zeros) a battle allows: a whole number from 0 to
 * 15, or no limit, which is stored as -1. NewInstance builds the dialog, attaches the Cancel and
 * Validate actions, then runs Init to size the label and entry and apply the checkbox state.
 * Tapping the checkbox flips IsNoLimit and refreshes the UI. Validating checks the entry, hands
 * the result to the ToppingGameStartDialog passed in, and closes.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls.Xaml;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BattleAuthorizedZerosDialog : BaseAskDialog
{
    private bool IsNoLimit { get; set; }
    private int AuthorizedZeros { get; }
    private ToppingGameStartDialog GameStartDialog { get; }

    protected BattleAuthorizedZerosDialog(ToppingGameStartDialog gameStartDialog, int authorizedZeros)
        : base("Nombre de mots invalides autorisés", dialogId: "battle_authorized_zeros_dialog")
    {
        InitializeComponent();
        GameStartDialog = gameStartDialog;
        AuthorizedZeros = authorizedZeros;
        // A value of -1 means no limit, so the checkbox starts checked and the entry starts empty.
        IsNoLimit = authorizedZeros == -1;
    }

    public static BattleAuthorizedZerosDialog NewInstance(BasePage basePage, ToppingGameStartDialog gameStartDialog,
        int authorizedZeros)
    {
        var dialog = new BattleAuthorizedZerosDialog(gameStartDialog, authorizedZeros);
        dialog.SetButton(ButtonType.NEGATIVE, "Annuler", () => dialog.Dismiss());
        dialog.SetButton(ButtonType.POSITIVE, "Valider", dialog.ClickOnValidateButton);
        dialog.Init();
        dialog.AdjustSize();
        return dialog;
    }

    private void ClickOnValidateButton()
    {
        // With no limit checked, -1 is sent and the entry text is ignored. Otherwise, "20" shows
        // the range toast and "abc" the parse toast, and either way the dialog stays open; "7"
        // sends 7.
        int valueToValidate = -1;
        var valueValid = IsNoLimit;
        if (!IsNoLimit)
        {
            if (string.IsNullOrEmpty(AuthorizedZerosEntryVar.Text))
                BaseDialog.ShowToast("Veuillez entrer un nombre");
            else if (!int.TryParse(AuthorizedZerosEntryVar.Text, out int parsedInt))
                BaseDialog.ShowToast("Le nombre entré n'est pas valide");
            else if (parsedInt < 0 || parsedInt > 15) BaseDialog.ShowToast("Le nombre de 0 autorisés doit être entre 0 et 15");
            else
            {
                valueToValidate = parsedInt;
                valueValid = true;
            }
        }

        if (valueValid)
        {
            // The game start dialog receives the value before this dialog closes.
            GameStartDialog.ValidateAuthorizedZeroSetting(valueToValidate);
            Dismiss();
        }
    }

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
        InitLabelsAndEntries();
        UpdateUi();
    }

    private void InitLabelsAndEntries()
    {
        double fontSize = PlatformTool.IsPhone ? 16 : 18;
        NoLimitLabelVar.FontSize = fontSize;

        AuthorizedZerosLabelVar.Text = "Nombre :";
        AuthorizedZerosLabelVar.WidthRequest = PlatformTool.IsPhone ? 60 : 100;
        AuthorizedZerosLabelVar.FontSize = fontSize;

        AuthorizedZerosEntryVar.WidthRequest = PlatformTool.IsPhone ? 45 : 60;
        AuthorizedZerosEntryVar.FontSize = fontSize;
        AuthorizedZerosEntryVar.Text = IsNoLimit ? "" : AuthorizedZeros.ToString();
        // The handler is attached after the initial Text is set, so that first assignment does not
        // go through the integer filter.
        AuthorizedZerosEntryVar.TextChanged += AuthorizedZeros_OnTextChanged;
    }

    private static void AuthorizedZeros_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        // Filtering is handed to CustomTimeSettingsDialog's shared helper. The cast assumes this
        // handler is only attached to an Entry.
        CustomTimeSettingsDialog.IntegerEntry_OnTextChanged((Entry)sender!, e.NewTextValue);
    }

    private void NoLimitCheckBox_OnClicked(object? sender, EventArgs e)
    {
        // The entry text is kept when toggling. Checking the box only greys out and disables the
        // entry, so unchecking brings the earlier number back for editing.
        IsNoLimit = !IsNoLimit;
        UpdateUi();
    }

    private void UpdateUi()
    {
        NoLimitImageVar.ImageSourceName = IsNoLimit ? "checkbox_checked_background" : "checkbox_unchecked_background";
        var color = !IsNoLimit ? Colors.defaultTextColor : Colors.darkerDisabledTextColor;
        AuthorizedZerosLabelVar.TextColor = color;
        AuthorizedZerosEntryVar.TextColor = color;
        AuthorizedZerosEntryVar.IsEnabled = !IsNoLimit;
    }

    public override void Dismiss(BasePage? page = null)
    {
        // Focus is taken off the entry before the base class dismisses the dialog.
        AuthorizedZerosEntryVar.Unfocus();
        base.Dismiss(page);
    }

    /// <summary>
    /// These overrides give the base dialog its named XAML elements. A null MessageLabel means
    /// there is no message label.
    /// </summary>
    protected override Grid MainDialogLayout => BattleAuthorizedZerosDialogMainLayoutVar;
    
    protected override ScrollView DialogMainScrollView => BattleAuthorizedZerosDialogMainScrollViewVar;
    
    protected override Label DialogTitleLabel => BattleAuthorizedZerosDialogTitleLabelVar;
    
    protected override CustomSpannableLabel? MessageLabel => null;
    
    protected override Grid ButtonsGrid => BattleAuthorizedZerosDialogButtonsGridVar;
}
