/*
 * Narrows the generic storer to training pages, histories and storage. It also reorders the type
 * parameters to match GameStorer's order.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public abstract class TrainingGameStorer<Tp, Mh, Gs, Smr>
    : GameStorer<Tp, Mh, Smr, Gs>
    where Tp : TrainingPage
    where Mh : MovesHistory<Smr>
    where Gs : TrainingGameStorage<Smr>
    where Smr : StoredMoveResult
{
    /// <summary>
    /// Forwards all arguments unchanged to GameStorer.FillNewContainer.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void FillNewContainer(Gs newContainer, Gs storedContainer, Tp boardPage,
        ISet<WhatToStoreFlag> whatToStore, int userWordIndex) => base.FillNewContainer(newContainer, storedContainer,
        boardPage, whatToStore, userWordIndex);
}
