/*
 * Pins the training save task to free-training pages, FreeTrainingMovesHistory and plain
 * StoredMoveResult, leaving the storage type and the storer to subclasses.
 */
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public abstract class SaveFreeTrainingGameTask<GStge>(
    FreeTrainingPage freeTrainingPage,
    ISet<WhatToStoreFlag> whatToStore,
    bool isRoundEnd
) : SaveTrainingGameTask<FreeTrainingPage, GStge, FreeTrainingMovesHistory, StoredMoveResult>
    (freeTrainingPage, whatToStore, isRoundEnd)
    where GStge : TrainingGameStorage<StoredMoveResult>
{
}
