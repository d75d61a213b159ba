/*
 * Displays the progress of a download and receives it as an IProgress<double>. Each Report is
 * pushed onto the UI thread, where it updates the bar, the percentage label, the accessibility
 * texts and a spinning icon. Init routes the dialog's button click to TryCancelDownload. Dismiss
 * clears the content and removes the cancel-action resource before the base dismissal runs.
 */
using TalreLia.pages;
using Microsoft.Maui.Controls;
using static TalreLia.Code.Constants;
using static TalreLia.Code.Util;

namespace TalreLia.dialogs;

/// <summary>
/// Boîte de dialogue modale, qui affiche la progression d'un téléchargement en cours.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DownloadProgressDialog : BaseAskDialog, IProgress<double>
{
    public void Report(double value)
    {
        // C'est toujours le thread de l'interface graphique qui doit être mis à jour...
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Reports that arrive before the dialog is initialised are dropped, so the controls
            // are never touched early.
            if (!IsInit)
            {
                return;
            }

            // The value is a fraction, and the bar takes it unchanged. For example, 0.42 becomes
            // 42 for the label and the accessibility texts.
            var progressInPercent = value * 100;
            DownloadProgressBarVar.Progress = value;
            DownloadProgressBarVar.AccessibleHint = $"{progressInPercent.ToString(STR_MEDIUM_PERCENTAGE_FORMAT)}%";
            ProgressLabelVar.Text = progressInPercent.ToString(STR_INTEGER_FORMAT);
            DownloadProgressBarVar.AccessibleLabel = ProgressLabelVar.AccessibleLabel = string.Format(Translate("DownloadProgressDialog_AccessibleLabelFormat"), progressInPercent.ToString(STR_INTEGER_FORMAT));

            // Each report turns the icon by another 10 degrees, so 36 reports make one full turn.
            SpinIconVar.Rotation += 10;
        });
    }

    private void TryCancelDownload(BasePage basePage)
    {
        // When the button cannot cancel, the click only writes a trace message.
        if (isCancellableButton)
        {
            buttonCancelAction();
        }
        else
        {
            TRACE(TalreLiaResources_TalreLiaDivers_PlayOfflineUniquementQuandSurStoreOuLocal);
        }
    }

    private void CancelDownload() => buttonCancelAction();

    protected override void Init(BasePage basePage)
    {
        base.Init(basePage);
        ButtonClicked = TryCancelDownload;
    }

    public override void Dismiss(BasePage? page = null)
    {
        ClearContent();
        // The shared cancel-action entry is removed from the application resources before the base
        // dismissal.
        Application.Current!.Resources.Remove(LOCAL_KEY_PROGRESS_BAR_CANCEL_ACTION);

        base.Dismiss(page);
    }
}
