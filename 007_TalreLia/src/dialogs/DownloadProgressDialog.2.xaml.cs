/*
 * Shows download progress in a dialog that also serves as an IProgress<double> receiver, so each
 * reported fraction updates the bar and percentage label on the main thread. Init builds the view,
 * makes a double tap dismiss it, and routes the cancel button through a confirmation prompt. Both
 * dismissal and a confirmed cancel clear the dialog content.
 */
using TalreLia.pages;
using TalreLia.terms;

namespace TalreLia.dialogs;

public partial class DownloadProgressDialog : BaseAskDialog, IProgress<double>
{
    public void Report(double value)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            DownloadProgressBarVar.Progress = value;
            // The fraction is truncated to a whole percent, so a value of 0.456 becomes 45.6, then
            // 45, shown as "45%".
            ProgressLabelVar.Text = ((int)(value * 100)) + "%";
        });
    }

    private void TryCancelDownload(BasePage basePage)
    {
        AskDialog(basePage, Language.CancelDownload, () =>
        {
            CancelDownload();
        });
    }
    private void CancelDownload()
	{
        ClearContent();
	}

    protected override void Init(BasePage basePage = null)
    {
        InitializeComponent();
        var mainTapGesture = new TapGestureRecognizer()
        {
            NumberOfTapsRequired = 2
        };
        mainTapGesture.Tapped += (_, _) =>
        {
            Dismiss();
        };
        DownloadProgressDialogMainLayoutVar.GestureRecognizers.Add(mainTapGesture);
        CancelButton.Tapped += (_, _) => TryCancelDownload(basePage!);
        CancelButton.Clicked += (_, _) => TryCancelDownload(basePage!);

        Grid.SetColumnSpan(CancelButton, Sizing.Columns);
    }

    public override void Dismiss(BasePage page = null)
	{
        ClearContent();
	}
}
