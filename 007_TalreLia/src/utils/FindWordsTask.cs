/*
 * Runs the word search for a training page on a background thread and relays its life cycle to the
 * UI thread. It shows an optional progress dialog beforehand, records the elapsed time, and
 * afterwards hands the solutions to a FindWordsCommand. Cancellation is cooperative: Cancel sets a
 * flag that FindWordsHelper polls through IsCancelled. A cancelled run still completes its post
 * step, but EndAction is skipped.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.utils;

public sealed class FindWordsTask
{
    /// <summary>
    /// The setter is public for FindWordsHelper. Only TryUpdateDialog reads the value, where false
    /// selects the optimize-top message.
    /// </summary>
    public bool FindWordsStep { private get; set; } = true;

    private FindWordsProgressDialog ProgressDialog { get; set; }
    private int JokersNumber { get; }
    private CancellationTokenSource CancellationTokenSource { get; set; }
    private bool DisplayDialog { get; set; }
    /// <summary>
    /// Holds the start tick after OnPreExecute and the elapsed milliseconds after OnPostExecute.
    /// </summary>
    private long TotalTimeFindBestMove { get; set; }

    public FindWordsTask(int jokersNumber)
    {
        JokersNumber = jokersNumber;
    }

    /// <summary>
    /// False until DoInBackgroundAsync has created the token source, so calling Cancel before that
    /// has no effect.
    /// </summary>
    public bool IsCancelled => CancellationTokenSource != null && CancellationTokenSource.IsCancellationRequested;

    private void OnPreExecute(TrainingPage trainingPage)
    {
        if (DisplayDialog)
        {
            trainingPage?.ShowDialog(ProgressDialog);
        }

        TotalTimeFindBestMove = TimeUtils.CurrentTickTimeMillis();
    }

    private void OnPostExecute(TrainingPage trainingPage, FindWordsCommand findWordsCommand, SolutionsList solutionsList)
    {
        if (DisplayDialog)
        {
            ProgressDialog.Dismiss(null);
        }

        TotalTimeFindBestMove = TimeUtils.CurrentTickTimeMillis() - TotalTimeFindBestMove;

        if (trainingPage != null && !IsCancelled)
        {
            findWordsCommand.EndAction(trainingPage, solutionsList);
        }
    }

    public async void DoInBackgroundAsync(TrainingPage trainingPage, FindWordsCommand findWordsCommand)
    {
        if (trainingPage != null)
        {
            PlatformDependant.RunOnUiThread(() => { OnPreExecute(trainingPage); });

            CancellationTokenSource = new CancellationTokenSource();

            SolutionsList solutionsList = null;
            try
            {
                // The token is not passed to Task.Run, so cancellation stops the search only
                // through IsCancelled polling.
                solutionsList = await Task.Run(() => FindWordsHelper.FindWords(trainingPage, this));
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
            catch (Exception e)
            {
                Logger.Log(e.ToString());
                throw;
            }

            PlatformDependant.RunOnUiThread(() => { OnPostExecute(trainingPage, findWordsCommand, solutionsList); });
        }
    }

    public void Cancel()
    {
        CancellationTokenSource?.Cancel();
    }

    public void TryUpdateDialog()
    {
        // The message changes only when the dialog is enabled and the helper has marked the run as
        // past the plain find-words step.
        if (DisplayDialog && !FindWordsStep)
        {
            PlatformDependant.RunOnUiThread(() => { ProgressDialog.UpdateMessageOptimizeTop(); });
        }
    }

    public void ShowProgressDialog(TrainingPage trainingPage)
    {
        DisplayDialog = true;
        ProgressDialog = FindWordsProgressDialog.NewInstance(trainingPage, JokersNumber);
        trainingPage?.ShowDialog(ProgressDialog);

        TryUpdateDialog();
    }
}
