/*
 * Saves ordinary topping games with a new ToppingGameStorer per save, which writes the
 * ToppingGameStorage to the topping file under the save folder.
 */
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public class SaveNormalToppingGameTask(
    ToppingPage toppingPage,
    ISet<WhatToStoreFlag> whatToStore,
    bool isRoundEnd
) : SaveToppingGameTask<ToppingGameStorage>(toppingPage, whatToStore, isRoundEnd)
{
    // Override
    protected override GameStorer<ToppingPage, ToppingMovesHistory, ToppingStoredMoveResult, ToppingGameStorage>
        CreateGameStorer() => new ToppingGameStorer();
}
