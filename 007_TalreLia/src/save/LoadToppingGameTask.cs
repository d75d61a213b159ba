/*
 * Fixes the training load task to topping pages, topping move histories and topping move results,
 * and reports TOPPING as its mode; subclasses choose storer and storage.
 */
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public abstract class LoadToppingGameTask<Gster, GStge>(
    ILoadingGamePage loadingGamePage
) : LoadTrainingGameTask<Gster, GStge, ToppingPage, ToppingMovesHistory, ToppingStoredMoveResult>(loadingGamePage)
    where Gster : TrainingGameStorer<ToppingPage, ToppingMovesHistory, GStge, ToppingStoredMoveResult>
    where GStge : TrainingGameStorage<ToppingStoredMoveResult>
{
    // Override
    protected override TrainingMode Mode => TrainingMode.TOPPING;
}
