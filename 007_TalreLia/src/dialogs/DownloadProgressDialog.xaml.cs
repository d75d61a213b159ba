/*
 * Shows a download's progress in a modal dialog and lets the user cancel it. The class implements
 * IProgress<double>, so the download code can push a fraction into the progress bar and the
 * percent label. NewInstance builds the dialog, runs Init and AdjustSize, and then wires the
 * negative button. Pressing that button opens a confirmation dialog, and confirming it cancels the
 * caller's CancellationTokenSource.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.utils.download;
using Microsoft.Maui.Controls.Shapes;
using static TalreLia.dialogs.BaseDialog;

namespace TalreLia.dialogs;

public partial class DownloadProgressDialog : BaseAskDialog, IProgress<double>
{
    private DownloadFileWithProgressTask.DownloadFileType FileType {get;}
    /// <summary>
    /// Supplied by the caller. CancelDownload only calls Cancel on it, so the download stops only
    /// if its code observes this token.
    /// </summary>
    private CancellationTokenSource CancellationTokenSource {get;}
    
    /// <summary>
    /// GetTitle and GetMessage are static because they run inside the base constructor call, before
    /// this instance exists.
    /// </summary>
    public DownloadProgressDialog(DownloadFileWithProgressTask.DownloadFileType fileType, CancellationTokenSource cancellationTokenSource) : base(GetTitle(fileType), GetMessage(fileType), "download_new_version_dialog", false, true, false)
    {
        InitializeComponent();
        FileType = fileType;
        CancellationTokenSource = cancellationTokenSource;
    }
    
    /// <summary>
    /// Expects a fraction from 0 to 1, which the progress bar takes as it is. For example, 0.256
    /// becomes 25.6 before it is formatted for the label.
    /// </summary>
    public void Report(double value)
    {
        DownloadProgressBarVar.Progress = value;
        ProgressLabelVar.Text = TrainingPage.FormatFloatToPercent((float)value*100, 1);
    }
    
    private static string GetTitle(DownloadFileWithProgressTask.DownloadFileType fileType) => "Téléchargement" + (fileType == DownloadFileWithProgressTask.DownloadFileType.TALRELIA ? " de la nouvelle version" : "");
    private static string GetMessage(DownloadFileWithProgressTask.DownloadFileType fileType) => "Veuillez patienter pendant le téléchargement " + (fileType == DownloadFileWithProgressTask.DownloadFileType.TALRELIA ? "de la nouvelle version de " + PlatformDependant.AppName + "..." : "de la base de données des licencié(e)s...");

    public static DownloadProgressDialog NewInstance (BasePage basePage, DownloadFileWithProgressTask.DownloadFileType fileType, CancellationTokenSource cancellationTokenSource)
    {
        var dialog = new DownloadProgressDialog(fileType, cancellationTokenSource);
        dialog.Init();
        dialog.AdjustSize();
        // The lambda captures both the dialog and basePage, so pressing "Annuler" opens the
        // confirmation dialog instead of closing this one.
        dialog.SetButton(ButtonType.NEGATIVE, "Annuler", () => dialog.TryCancelDownload(basePage));
        return dialog;
    }

    private void TryCancelDownload(BasePage basePage)
    {
        BaseAskDialog dialog = SimpleAskDialog.NewInstance(basePage, "Voulez-vous annuler le téléchargement" + (FileType == DownloadFileWithProgressTask.DownloadFileType.TALRELIA ? " de la mise à jour" : "") + " ?", "ask_cancel_download_dialog", true);
        dialog.SetButton(ButtonType.NEGATIVE, "Retour");
        // Only the positive button here is given an action, which is to signal cancellation.
        dialog.SetButton(ButtonType.POSITIVE, "Annuler", CancelDownload);
        BaseDialog.BasePage.ShowDialog(dialog);
    }

    private void CancelDownload()
    {
        CancellationTokenSource.Cancel();
    }

    protected override void Init(BasePage? basePage = null)
    {
        // base.Init runs first so that GetMessageFontSize and the shared layout are ready before
        // the label and spinner are set up.
        base.Init(basePage);
        ProgressLabelVar.FontSize = GetMessageFontSize();
        SpinIconVar.Init();
    }
    
    public override void Dismiss(BasePage? page = null)
    {
        base.Dismiss(page);
        // Stops the spinner animation that Init started, once the dialog is gone.
        SpinIconVar.Stop();
    }

    /// <summary>
    /// These overrides give the base dialog this page's XAML elements, so its shared layout and
    /// button code works on this dialog.
    /// </summary>
    protected override Grid MainDialogLayout => DownloadProgressDialogMainLayoutVar;
    protected override ScrollView DialogMainScrollView => DownloadProgressDialogMainScrollViewVar;
    protected override Label DialogTitleLabel => DownloadProgressDialogTitleLabelVar;
    protected override Grid ButtonsGrid => DownloadProgressDialogButtonsGridVar;
    protected override CustomSpannableLabel MessageLabel => DownloadProgressDialogMessageLabelVar;
}
