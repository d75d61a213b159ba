/*
 * Loading task for free-training games: sets the mode to FREE_TRAINING and gives the base loading
 * task a FreeTrainingGameStorer.
 */
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public class LoadFreeTrainingGameTask(ILoadingGamePage loadingGamePage) : LoadTrainingGameTask<FreeTrainingGameStorer, FreeTrainingGameStorage, FreeTrainingPage, TrainingMovesHistory, StoredMoveResult>(loadingGamePage)
{
	protected override TrainingMode Mode => TrainingMode.FREE_TRAINING;

	protected override FreeTrainingGameStorer CreateGameStorer() { return new FreeTrainingGameStorer(); }
}
