/*
 * Save task for training pages; its only change is an empty SavingDone.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public abstract class
    SaveTrainingGameTask<Tp, GStge, Mh, Smr>(Tp trainingPage, ISet<WhatToStoreFlag> whatToStore) : SaveGameTask
        <Tp, GStge, Mh, Smr>(trainingPage, whatToStore) where Tp : TrainingPage
    where GStge : GameStorage<Smr>
    where Mh : MovesHistory<Smr>
    where Smr : StoredMoveResult
{
    /// <summary>
    /// Empty override, so training saves leave SaveSucceeded unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void SavingDone() { }
}
