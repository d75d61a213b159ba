/*
 * Storer for tournament free-training games that overrides both saving and removal with empty
 * bodies.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public class FreeTrainingTournamentGameStorer :
    TrainingGameStorer<FreeTrainingPage, FreeTrainingMovesHistory, FreeTrainingTournamentGameStorage,
        StoredMoveResult>, IFreeTrainingGameStorer
{
    /// <summary>
    /// Removal does nothing here.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void RemoveStoredGame() { }

    /// <summary>
    /// Saving does nothing here, so no storage is filled for these games.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void SaveGame(FreeTrainingPage freeTrainingPage, ISet<WhatToStoreFlag> whatToStore,
        int userWordIndex) { }
}
