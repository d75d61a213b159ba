/*
 * Pins the training save task to topping pages, ToppingMovesHistory and ToppingStoredMoveResult,
 * leaving storage type and storer choice to subclasses.
 */
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public abstract class SaveToppingGameTask<GStge>(
    ToppingPage toppingPage,
    ISet<WhatToStoreFlag> whatToStore,
    bool isRoundEnd
) : SaveTrainingGameTask<ToppingPage, GStge, ToppingMovesHistory, ToppingStoredMoveResult>
    (toppingPage, whatToStore, isRoundEnd)
    where GStge : TrainingGameStorage<ToppingStoredMoveResult>
{
}
