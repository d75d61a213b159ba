using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public abstract class SaveTrainingGameTask<Tp, GStge, Mh, Smr>(
    Tp trainingPage,
    ISet<WhatToStoreFlag> whatToStore,
    bool isRoundEnd
) : SaveGameTask<Tp, GStge, Mh, Smr>(trainingPage, whatToStore, isRoundEnd)
    where Tp : TrainingPage
    where GStge : GameStorage<Smr>
    where Mh : MovesHistory<Smr>
    where Smr : StoredMoveResult
{
    // Override
    protected override void SavingDone(bool isRoundEnd)
    {
        // Tells the page saving is done only if it is still alive, not closing: a page closed
        // meanwhile starts no next round (its timer would run on, into the next tournament opened).
        base.SavingDone(isRoundEnd);
        if (PageRef.TryGetTarget(out var trainingPage) && !trainingPage.IsFinishing)
            trainingPage.SavingDone(isRoundEnd);
    }
}
