/*
 * Modal dialog that edits the delay in seconds kept in BoardPage.StoredTimeBetweenRounds.
 * NewInstance builds it, wires the Cancel and Validate buttons, then calls Init, which fills the
 * entry from the stored value and attaches a digit filter, and AdjustSize. Validate writes the
 * value back and dismisses only when it lies between 0 and 60; otherwise a toast is shown and the
 * dialog stays open. Cancel dismisses without touching the stored value.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Button = Microsoft.Maui.Controls.Button;
using Grid = Microsoft.Maui.Controls.Grid;
using StackOrientation = Microsoft.Maui.Controls.StackOrientation;
using ScrollView = Microsoft.Maui.Controls.ScrollView;
using Microsoft.Maui.Controls;
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.tools;
using TalreLia.utils;
using Label = Microsoft.Maui.Controls.Label;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TimeBetweenRoundsSettingsDialog : BaseAskDialog
{
    /// <summary>
    /// The constructor is protected, so callers get instances through NewInstance, which adds the
    /// buttons and runs initialization.
    /// </summary>
    protected TimeBetweenRoundsSettingsDialog() : base("Temps entre deux coups",
                                               "Choisissez le temps (en secondes) entre la fin de l'annonce du top et le début du tirage suivant.",
                                               "time_between_rounds_settings_dialog")
    {
        InitializeComponent();
    }

    public static TimeBetweenRoundsSettingsDialog NewInstance()
    {
        var dialog = new TimeBetweenRoundsSettingsDialog();

        dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", () => dialog.ClickOnCancelButton(), false);
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Valider", () => dialog.ClickOnValidateButton(), false);

        // Init fills the label and entry text before AdjustSize runs.
        dialog.Init();
        dialog.AdjustSize();

        return dialog;
    }

    private void ClickOnValidateButton()
    {
        // Text too long for an int maps to -1, which is rejected below; the entry relies on
        // IntegerEntry_OnTextChanged to keep only digits. Empty text maps to 0 here but is
        // rejected below.
        var roundTime = TimeBetweenRoundsTimeEntryVar.Text.Any() ? (int.TryParse(TimeBetweenRoundsTimeEntryVar.Text, out var parsedRoundTime) ? parsedRoundTime : -1) : 0;
        // Stays false on both toast paths, so the stored value changes only when the text is
        // non-empty and in range.
        var isValueValid = false;

        if (!TimeBetweenRoundsTimeEntryVar.Text.Any())
        {
            BaseDialog.ShowToast("Veuillez entrer un temps entre deux tours");
        }
        else if (!IsTimeValueValid(roundTime))
        {
            BaseDialog.ShowToast("Le temps entre deux tours doit être compris entre 0 et 60 secondes");
        }
        else
        {
            isValueValid = true;
        }

        if (isValueValid)
        {
            // Example: "75" fails IsTimeValueValid, a toast appears and the stored value and the
            // open dialog are left as they were; "30" is stored and the dialog closes.
            BoardPage.StoredTimeBetweenRounds = roundTime;
            Dismiss();
        }
    }

    private void ClickOnCancelButton()
    {
        Dismiss();
    }

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
        InitLabelsAndEntries();
    }

    private void InitLabelsAndEntries()
    {
        var textSize = PlatformTool.IsPhone ? 16d : 18d;

        TimeBetweenRoundsMainLabelVar.Text = "Temps :";

        TimeBetweenRoundsMainLabelVar.WidthRequest = 80;
        TimeBetweenRoundsTimeEntryVar.WidthRequest = 50;

        TimeBetweenRoundsMainLabelVar.FontSize = textSize;
        TimeBetweenRoundsTimeEntryVar.FontSize = textSize;

        // The handler is attached after the initial text is set, so filling in the stored value
        // does not pass through the filter.
        TimeBetweenRoundsTimeEntryVar.Text = BoardPage.StoredTimeBetweenRounds.ToString();
        TimeBetweenRoundsTimeEntryVar.TextChanged += TimeBetweenRoundsEntry_OnTextChanged;
    }

    private static void TimeBetweenRoundsEntry_OnTextChanged(object? sender, TextChangedEventArgs? e)
    {
        // Reuses the integer filter from CustomTimeSettingsDialog; e! assumes the event args are
        // never null.
        CustomTimeSettingsDialog.IntegerEntry_OnTextChanged(sender as Entry, e!.NewTextValue);
    }

    private static bool IsTimeValueValid(int roundTime)
    {
        // Both bounds are inclusive: 0 and 60 pass, 61 fails.
        return roundTime is >= 0 and <= 60;
    }

    public override void Dismiss(BasePage? page = null)
    {
        // Focus is removed from the entry before the base dismissal runs.
        TimeBetweenRoundsTimeEntryVar.Unfocus();
        base.Dismiss(page);
    }

    /// <summary>
    /// These overrides hand the XAML elements to the base dialog for its layout, title, message and
    /// buttons.
    /// </summary>
    protected override Grid MainDialogLayout => TimeBetweenRoundsDialogMainLayoutVar;

    protected override ScrollView DialogMainScrollView => TimeBetweenRoundsDialogMainScrollViewVar;

    protected override Label DialogTitleLabel => TimeBetweenRoundsDialogTitleLabelVar;

    protected override CustomSpannableLabel MessageLabel => TimeBetweenRoundsDialogMessageLabelVar;

    protected override Grid ButtonsGrid => TimeBetweenRoundsDialogButtonsGridVar;
}
