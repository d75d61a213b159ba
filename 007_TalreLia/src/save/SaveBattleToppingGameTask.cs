using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

/// <summary>
/// Battle topping saves go through the plain topping storer, so they share its file with normal
/// topping games.
/// </summary>
public class SaveBattleToppingGameTask(
    ToppingPage toppingPage,
    ISet<WhatToStoreFlag> whatToStore,
    bool isRoundEnd
) : SaveToppingGameTask<ToppingGameStorage>(toppingPage, whatToStore, isRoundEnd)
{
    // Override
    protected override GameStorer<ToppingPage, ToppingMovesHistory, ToppingStoredMoveResult, ToppingGameStorage>
        CreateGameStorer() => new ToppingGameStorer();
}
