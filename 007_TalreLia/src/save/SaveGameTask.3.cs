/*
 * Saves a game in two phases. Run first seeds the board's stored moves history synchronously on
 * the caller's thread, then queues FillGameStorage on the thread pool. Run returns before that
 * fill finishes.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public abstract partial class
    SaveGameTask<Bp, GStge, Mh, Smr>(Bp trainingPage, ISet<WhatToStoreFlag> whatToStore) : ISaveGameTask
    where Bp : BoardPage
    where GStge : GameStorage<Smr>
    where Mh : BaseMovesHistory<Smr>
    where Smr : BaseStoredMoveResult
{
    /// <summary>
    /// Write-only; each assignment is forwarded to GameStatsStore.StoreFirstSaveGameStats.
    /// </summary>
    private long TotalTimeSaveGame { set => GameStatsStore.StoreFirstSaveGameStats(value); }

    /// <summary>
    /// Returns void, so the caller resumes at the await while FillGameStorage is still running on a
    /// pool thread.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public async void DoInBackgroundAsync(int userWordIndex) =>
        await Task.Run(new Action(() => FillGameStorage(userWordIndex)));

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Run(int userWordIndex)
    {
        // Must come first so the history is seeded before the background fill reads it.
        OnPreExecute();
        DoInBackgroundAsync(userWordIndex);
    }

    /// <summary>
    /// Casts the page's board to IBoard to reach InitStoredMovesHistory.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnPreExecute() => ((IBoard)trainingPage.BoardImpl).InitStoredMovesHistory();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnPostExecute() => SavingDone();

    /// <summary>
    /// Default result for non-training saves is false; training tasks override this.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void SavingDone() => SaveSucceeded = false;
}
