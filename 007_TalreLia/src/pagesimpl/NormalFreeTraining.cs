/*
 * Free-training board for normal games; loading simply defers to the shared free-training logic.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.save;
using TalreLia.utils;

namespace TalreLia.pagesimpl;

public class NormalFreeTraining : FreeTrainingImpl<FreeTrainingGameStorage>
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadGame(FreeTrainingGameStorage freeTrainingGameStorage)
    {
        // Nothing is added on top of the base load.
        base.LoadGame(freeTrainingGameStorage);
    }
}
