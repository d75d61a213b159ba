/*
 * Tournament topping storer whose save and remove overrides have empty bodies.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public class ToppingTournamentGameStorer :
    TrainingGameStorer<ToppingPage, ToppingMovesHistory, ToppingTournamentGameStorage, ToppingStoredMoveResult>,
    IToppingGameStorer
{
    /// <summary>
    /// Removal does nothing here.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void RemoveStoredGame() { }

    /// <summary>
    /// Saving does nothing here for tournament topping pages.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void SaveGame(ToppingPage toppingPage, ISet<WhatToStoreFlag> whatToStore, int userWordIndex) { }
}
