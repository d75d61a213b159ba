/*
 * A progress dialog for finding words that can switch its message to the optimize-top notice,
 * setting the label on the UI thread.
 */
using System.Collections.Concurrent;
using Microsoft.Maui.Controls.Shapes;
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.dialogs;

public partial class FindWordsProgressDialog : ProgressDialog
{
    public void UpdateMessageOptimizeTop()
    {
        UIHelper.RunOnUIThread(() => MessageLabel!.Text = UiC.FindWordsMessageWillOptimizeTop);
    }
}
