/*
 * Saves topping tournament games with a new ToppingTournamentGameStorer, whose SaveGame writes
 * every field to a database backup row and ignores the store flags.
 */
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public class SaveToppingTournamentGameTask(
    ToppingPage toppingPage,
    ISet<WhatToStoreFlag> whatToStore,
    bool isRoundEnd
) : SaveToppingGameTask<ToppingTournamentGameStorage>(toppingPage, whatToStore, isRoundEnd)
{
    // Override
    protected override GameStorer<ToppingPage, ToppingMovesHistory, ToppingStoredMoveResult, ToppingTournamentGameStorage>
        CreateGameStorer() => new ToppingTournamentGameStorer();
}
