/*
 * Shows a short message inside a supplied Grid. Show adds the toast to that Grid and schedules
 * Dismiss on the UI thread after 2500 ms. Dismiss cancels the token given to that delayed call,
 * clears BasePage.CurrentToast when a current page exists, and removes itself from its parent.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.uiutils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Toast : Grid, IToast
{
    private Grid ParentLayout { get; }
    private CancellationTokenSource ToastCancellationToken { get; }

    public string Message { get; }

    public Toast(Grid parentLayout, string message)
    {
        InitializeComponent();
        ParentLayout = parentLayout;
        Message = message;
        InitLayout();
        ToastCancellationToken = new CancellationTokenSource();
    }

    public void Show()
    {
        ParentLayout.Add(this);
        // Sharing the token lets an earlier manual Dismiss cancel this scheduled one.
        DelayTool.DelayUiThreadAction(2500, Dismiss, ToastCancellationToken);
    }

    public void Dismiss()
    {
        ToastCancellationToken.Cancel();
        if (PlatformDependant.CurrentPage != null)
        {
            BasePage.CurrentToast = null;
        }

        ((Grid)Parent)?.Children.Remove(this);
    }

    private void InitLayout()
    {
        TextLabelVar.Text = Message;
        // Phones get size 18 text, other devices 20.
        TextLabelVar.FontSize = PlatformTool.IsPhone ? 18 : 20;
    }
}
