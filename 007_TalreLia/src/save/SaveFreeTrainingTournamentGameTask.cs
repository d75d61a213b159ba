/*
 * Saves free-training tournament games through FreeTrainingTournamentGameStorer into
 * FreeTrainingTournamentGameStorage; CreateGameStorer returns a new storer, and SaveGameTask.Run
 * calls it once per save.
 */
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public class SaveFreeTrainingTournamentGameTask(
    FreeTrainingPage freeTrainingPage,
    ISet<WhatToStoreFlag> whatToStore,
    bool isRoundEnd
) : SaveFreeTrainingGameTask<FreeTrainingTournamentGameStorage>(freeTrainingPage, whatToStore, isRoundEnd)
{
    // Override
    protected override
        GameStorer<FreeTrainingPage, FreeTrainingMovesHistory, StoredMoveResult, FreeTrainingTournamentGameStorage>
        CreateGameStorer() => new FreeTrainingTournamentGameStorer();
}
