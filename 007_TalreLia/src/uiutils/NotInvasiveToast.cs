/*
 * Shows a message in a label inside a parent grid, coloured by importance, and hides it after 2.5
 * s, or 5 s when it is very long. Show schedules Dismiss on the UI thread with this toast's token.
 * Dismiss cancels that token, clears BasePage.CurrentToast and hides the grid, so a manual
 * dismissal stops the timed one.
 */
using System.Collections.Concurrent;
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.uiutils;

public class NotInvasiveToast : IToast
{
    public NotInvasiveToast(Grid parent, Label label, string message, bool isImportant, bool isVeryLong)
    {
        Parent = parent;
        Label = label;
        Message = message;
        IsImportant = isImportant;
        IsVeryLong = isVeryLong;

        ToastCancellationToken = new CancellationTokenSource();
    }

    private Grid Parent { get; }
    private Label Label { get; }
    public string Message { get; }

    private bool IsImportant { get; }
    private bool IsVeryLong { get; }

    private CancellationTokenSource ToastCancellationToken { get; }

    public void Show()
    {
        Parent.IsVisible = true;

        Label.Text = Message;
        Label.TextColor = IsImportant ? utils.Colors.wordIsNotValidTextColor : utils.Colors.brownColor;

        DelayTool.DelayUiThreadAction(IsVeryLong ? 5000 : 2500, Dismiss, ToastCancellationToken);
    }

    public void Dismiss()
    {
        ToastCancellationToken.Cancel();
        BasePage.CurrentToast = null;

        Parent.IsVisible = false;
    }
}
