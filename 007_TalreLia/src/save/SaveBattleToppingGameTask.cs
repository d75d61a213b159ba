using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

/// <summary>
/// Battle topping saves go through the battle storer, whose file LoadBattleToppingGameTask reads
/// back, apart from normal topping games.
/// </summary>
public class SaveBattleToppingGameTask(
    ToppingPage toppingPage,
    ISet<WhatToStoreFlag> whatToStore,
    bool isRoundEnd
) : SaveToppingGameTask<ToppingGameStorage>(toppingPage, whatToStore, isRoundEnd)
{
    // Override
    protected override GameStorer<ToppingPage, ToppingMovesHistory, ToppingStoredMoveResult, ToppingGameStorage>
        CreateGameStorer() => new BattleGameStorer();
}
