/*
 * Generic root of the game storers. SaveGame is the public entry point, FillNewContainer builds a
 * new container from the previous stored one plus the page, and RemoveStoredGame deletes a save.
 * Each override shown calls base first.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public abstract class GameStorer<Bp, Mh, Smr, Gs>
    where Bp : BoardPage
    where Mh : BaseMovesHistory<Smr>
    where Smr : BaseStoredMoveResult
    where Gs : GameStorage<Smr>
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void SaveGame(Bp boardPage, ISet<WhatToStoreFlag> whatToStore, int userWordIndex) { }

    /// <summary>
    /// whatToStore selects which parts to copy; userWordIndex is passed through every layer
    /// unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void FillNewContainer(Gs newContainer, Gs storedContainer, Bp boardPage,
        ISet<WhatToStoreFlag> whatToStore, int userWordIndex) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void RemoveStoredGame() { }
}
