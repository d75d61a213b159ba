/*
 * Saves free-training games with StoredMoveResult entries, through the generic training storer.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

/// <summary>
/// The type arguments fix the page, history, storage and move-result types that the base storer
/// works with.
/// </summary>
public class FreeTrainingGameStorer : TrainingGameStorer<FreeTrainingPage, FreeTrainingMovesHistory,
    FreeTrainingGameStorage, StoredMoveResult>, IFreeTrainingGameStorer
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void FillNewContainer(FreeTrainingGameStorage newContainer,
        FreeTrainingGameStorage storedContainer,
        FreeTrainingPage boardPage, ISet<WhatToStoreFlag> whatToStore, int userWordIndex)
    {
        // Fills the new container entirely through the training-level logic.
        base.FillNewContainer(newContainer, storedContainer, boardPage, whatToStore, userWordIndex);
    }
}
