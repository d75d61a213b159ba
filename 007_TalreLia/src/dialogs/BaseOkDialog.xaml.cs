/*
 * OK-only dialog built on SimpleAskDialog that lets callers set the positive button's action and
 * label, and after showing widens the table to 1.1 times TableWidth when isWide was set at
 * initialization.
 */
using System.Runtime.CompilerServices;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BaseOkDialog : SimpleAskDialog
{
    private bool IsWide
    {
        init => isWide = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetOkRunnable(Action action, string text = "OK")
    {
        positiveButton.Action = action;
        positiveButton.Text = text;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Show(Grid mainLayout)
    {
        base.Show(mainLayout);

        if (isWide)
        {
            dialogTable.WidthRequest = TableWidth * 1.1;
        }
    }
}
