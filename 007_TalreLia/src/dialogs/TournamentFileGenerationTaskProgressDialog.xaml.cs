/*
 * Shows a progress dialog for generating one or more files, and lets the user cancel. The
 * generating code calls Report with a fraction, which updates the bar and percent label. The
 * Cancel button opens a confirmation dialog, and confirming cancels the caller's
 * CancellationTokenSource. NewInstance runs Init and AdjustSize before adding that button.
 */
using TalreLia.pages;
using TalreLia.uiutils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

/// <summary>
/// Dialog used to show the progress of the tournament file generation.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TournamentFileGenerationTaskProgressDialog : BaseAskDialog, IProgress<double>
{
    private CancellationTokenSource CancellationTokenSource { get; }

    /// <summary>
    /// Title and message use plural wording only when filesNumber exceeds 1, so 0 or 1 gives the
    /// singular text.
    /// </summary>
    public TournamentFileGenerationTaskProgressDialog(int filesNumber, CancellationTokenSource cancellationTokenSource) : base("Génération " + (filesNumber > 1 ? "des fichiers" : "du fichier"), "Veuillez patienter pendant que " + (filesNumber > 1 ? "les fichiers sont générés" : "le fichier est généré") + "...", "tournament_game_file_generation_progress_dialog", false, true, false)
    {
        InitializeComponent();
        CancellationTokenSource = cancellationTokenSource;
    }

    public void Report(double value)
    {
        DownloadProgressBarVar.Progress = value;
        // The value is a fraction, so 0.5 fills half the bar and is passed as 50 to the percent
        // formatter with one decimal place.
        ProgressLabelVar.Text = TrainingPage.FormatFloatToPercent((float)value * 100, 1);
    }

    public static TournamentFileGenerationTaskProgressDialog NewInstance(BasePage basePage, int filesNumber, CancellationTokenSource cancellationTokenSource)
    {
        var dialog = new TournamentFileGenerationTaskProgressDialog(filesNumber, cancellationTokenSource);
        dialog.Init();
        dialog.AdjustSize();

        dialog.SetButton(ButtonType.NEGATIVE, "Annuler", () =>
        {
            dialog.TryCancelDownload();
        });

        return dialog;
    }

    private void TryCancelDownload()
    {
        // The confirmation opens as a second dialog over this one, and its "Retour" button has no
        // action attached.
        var askDialog = SimpleAskDialog.NewInstance(BasePage, "Voulez-vous annuler la génération ?", "ask_cancel_generate_files_dialog");
        askDialog.SetButton(ButtonType.NEGATIVE, "Retour");
        askDialog.SetButton(ButtonType.POSITIVE, "Annuler", CancelGeneration);
        BasePage.ShowDialog(askDialog);
    }

    private void CancelGeneration()
    {
        // This only signals the token, which the generation code must observe, and it does not
        // dismiss this dialog.
        CancellationTokenSource.Cancel();
    }

    protected override void Init(BasePage basePage = null)
    {
        base.Init(basePage);
        ProgressLabelVar.FontSize = BaseDialogWithTitle.GetMessageFontSize();
        SpinIconVar.Init();
    }

    public override void Dismiss(BasePage page = null)
    {
        base.Dismiss(page);
        SpinIconVar.Stop();
    }

    /// <summary>
    /// These overrides point the base dialog at this dialog's own XAML elements.
    /// </summary>
    protected override Grid MainDialogLayout => DownloadProgressDialogMainLayoutVar;
    protected override ScrollView DialogMainScrollView => DownloadProgressDialogMainScrollViewVar;
    protected override Label DialogTitleLabel => DownloadProgressDialogTitleLabelVar;
    protected override Grid ButtonsGrid => DownloadProgressDialogButtonsGridVar;
    protected override CustomSpannableLabel MessageLabel => DownloadProgressDialogMessageLabelVar;
}
