/*
 * Saves ordinary free-training games: each save creates a new FreeTrainingGameStorer, which fills
 * a FreeTrainingGameStorage from the free-training page and the chosen flags.
 */
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public class SaveNormalFreeTrainingGameTask(
    FreeTrainingPage freeTrainingPage,
    ISet<WhatToStoreFlag> whatToStore,
    bool isRoundEnd
) : SaveFreeTrainingGameTask<FreeTrainingGameStorage>(freeTrainingPage, whatToStore, isRoundEnd)
{
    // Override
    protected override
        GameStorer<FreeTrainingPage, FreeTrainingMovesHistory, StoredMoveResult, FreeTrainingGameStorage>
        CreateGameStorer() => new FreeTrainingGameStorer();
}
