/*
 * Saving task for free-training games. The base task writes the items in whatToStore through the
 * FreeTrainingGameStorer returned here.
 */
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public class SaveFreeTrainingGameTask(FreeTrainingPage freeTrainingPage, ISet<WhatToStoreFlag> whatToStore) : SaveTrainingGameTask<FreeTrainingPage, FreeTrainingGameStorage, TrainingMovesHistory, StoredMoveResult>(freeTrainingPage, whatToStore)
{
	protected override GameStorer<FreeTrainingPage, TrainingMovesHistory, StoredMoveResult, FreeTrainingGameStorage> CreateGameStorer() { return new FreeTrainingGameStorer(); }
}
