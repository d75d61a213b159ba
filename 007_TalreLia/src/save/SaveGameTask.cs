/*
 * Runs one save of a board page off the UI thread: OnPreExecute records a start tick on the UI
 * thread, Run asks a storer built by CreateGameStorer to save the page with the chosen flags, and
 * OnPostExecute turns the tick into elapsed time and calls SavingDone, which subclasses override
 * to notify the page. The page is held only weakly, so a collected page makes the save a silent
 * no-op. Run catches and logs its own errors, so a failed save still reaches OnPostExecute.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.save;

public abstract class SaveGameTask<Bp, GStge, Mh, Smr>(
    Bp trainingPage,
    ISet<WhatToStoreFlag> whatToStore,
    bool isRoundEnd
) : ISaveGameTask
    where Bp : BoardPage
    where GStge : GameStorage<Smr>
    where Mh : BaseMovesHistory<Smr>
    where Smr : BaseStoredMoveResult
{
    // Properties
    private long TotalTimeSaveGame { get; set; }
    private ISet<WhatToStoreFlag> WhatToStore { get; } = whatToStore;
    /// <summary>
    /// A weak reference, so a pending save does not keep a closed page alive; SaveTrainingGameTask
    /// checks it again before notifying.
    /// </summary>
    internal WeakReference<Bp> PageRef { get; } = new(trainingPage);
    private bool IsRoundEnd { get; } = isRoundEnd;

    // Public methods
    public async void DoInBackgroundAsync(int userWordIndex)
    {
        try
        {
            PlatformDependant.RunOnUiThread(OnPreExecute);

            await Task.Run(() => Run(userWordIndex));
        }
        catch (OperationCanceledException)
        {
            // Do nothing for specific exception
        }
        catch (Exception e)
        {
            Logger.LogCrash("SaveGameTask.DoInBackgroundAsync", e);
            throw;
        }

        // Also reached after an OperationCanceledException, since that catch falls through.
        PlatformDependant.RunOnUiThread(OnPostExecute);
    }

    public void Run(int userWordIndex)
    {
        try
        {
            if (PageRef.TryGetTarget(out var trainingPage))
                CreateGameStorer().SaveGame(trainingPage, WhatToStore, userWordIndex);
        }
        catch (Exception e)
        {
            Logger.Log("SaveGameTask::Run error: " + e);
        }
    }

    // Private helper methods
    private void OnPreExecute()
    {
        TotalTimeSaveGame = TimeUtils.CurrentTickTimeMillis();
    }

    private void OnPostExecute()
    {
        try
        {
            // Start tick replaced by elapsed time, e.g. started at 1000 and now 1250 gives 250.
            TotalTimeSaveGame = TimeUtils.CurrentTickTimeMillis() - TotalTimeSaveGame;
            if (PlatformTool.IsIos)
                Logger.Log("SaveGameTask::TotalTimeSaveGame: " + TotalTimeSaveGame);
            SavingDone(IsRoundEnd);
        }
        catch (Exception e)
        {
            Logger.Log("SaveGameTask::OnPostExecute error: " + e);
        }
    }

    protected virtual void SavingDone(bool isRoundEnd)
    {
    }

    protected abstract GameStorer<Bp, Mh, Smr, GStge> CreateGameStorer();
}
