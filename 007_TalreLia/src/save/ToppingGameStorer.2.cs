/*
 * Saves topping games, using the topping history and ToppingStoredMoveResult entries.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

/// <summary>
/// Also serves as the base of BattleGameStorer.
/// </summary>
public class ToppingGameStorer : TrainingGameStorer<ToppingPage, ToppingMovesHistory, ToppingGameStorage,
    ToppingStoredMoveResult>, IToppingGameStorer
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void FillNewContainer(ToppingGameStorage newContainer,
        ToppingGameStorage storedContainer,
        ToppingPage toppingPage, ISet<WhatToStoreFlag> whatToStore, int userWordIndex)
    {
        // No topping-specific fields are added beyond the training-level fill.
        base.FillNewContainer(newContainer, storedContainer, toppingPage, whatToStore, userWordIndex);
    }
}
