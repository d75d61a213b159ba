/*
 * Scrolls the dialog's scroll view, without animation, so that the progress message bar sits at
 * the top.
 */
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public partial class FindWordsProgressDialog
{
    public void UpdateMessageOptimizeTop()
    {
        MainScrollViewVar.ScrollToAsync(MessageProgressBarVar, ScrollToPosition.Start, false);
    }
}
