/*
 * Only narrows LoadGameTask to training pages, MovesHistory histories, StoredMoveResult results
 * and a storer and storage of the matching training types; it adds no members.
 */
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public abstract class LoadTrainingGameTask<Gster, Gsge, Tp, Mh, Smr>(
    ILoadingGamePage loadingGamePage
) : LoadGameTask<Gster, Gsge, Tp, Mh, Smr>(loadingGamePage)
    where Gster : TrainingGameStorer<Tp, Mh, Gsge, Smr>
    where Gsge : TrainingGameStorage<Smr>
    where Tp : TrainingPage
    where Mh : MovesHistory<Smr>
    where Smr : StoredMoveResult
{
}
