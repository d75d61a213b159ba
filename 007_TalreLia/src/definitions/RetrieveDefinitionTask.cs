/*
 * Fetches a word's decorated definition on a thread-pool task and passes it to a CheckWordDialog
 * on the UI thread. Cancel only sets a flag that is checked after the fetch, so it stops the
 * dialog update rather than the fetch itself.
 */
using System.Runtime.CompilerServices;
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.definitions;

public class RetrieveDefinitionTask
{
    /// <summary>
    /// Held weakly so a pending fetch does not keep a closed dialog alive; if the dialog has been
    /// collected, the result is dropped.
    /// </summary>
    private readonly WeakReference<CheckWordDialog> dialogRef;
    private CancellationTokenSource? CancellationTokenSource { get; set; }

    public RetrieveDefinitionTask(CheckWordDialog checkWordDialog)
    {
        dialogRef = new WeakReference<CheckWordDialog>(checkWordDialog);
    }

    private bool IsCancelled => CancellationTokenSource is { IsCancellationRequested: true };

    private void OnPreExecute()
    {
    }

    private void OnPostExecute(string decoratedDefinition)
    {
        if (dialogRef.TryGetTarget(out var dialog) && decoratedDefinition != null)
        {
            dialog.UpdateDefinitionLayout(decoratedDefinition);
        }
    }

    public async Task DoInBackgroundAsync(string baseWord)
    {
        PlatformDependant.RunOnUiThread(OnPreExecute);
        // A new source is made on each call, so Cancel before this point has no effect on the run.
        CancellationTokenSource = new CancellationTokenSource();

        try
        {
            await Task.Run(() => RetrieveDefinitionAndPostExecute(baseWord));
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            // Failures other than cancellation are logged and then rethrown to the caller awaiting
            // DoInBackgroundAsync.
            Logger.Log(ex.ToString());
            throw;
        }
    }

    private async Task RetrieveDefinitionAndPostExecute(string baseWord)
    {
        var decoratedDefinition = await CheckWordDialog.GetDecoratedDefinition(true, baseWord, true);

        if (!IsCancelled)
        {
            PlatformDependant.RunOnUiThread(() => OnPostExecute(decoratedDefinition));
        }
    }

    public void Cancel()
    {
        CancellationTokenSource?.Cancel();
    }
}
