/*
 * Free-training board for tournament games. It loads like a normal game, then turns the bonus off.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.save;
using TalreLia.utils;

namespace TalreLia.pagesimpl;

public class TournamentFreeTraining : FreeTrainingImpl<FreeTrainingTournamentGameStorage>
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadGame(FreeTrainingTournamentGameStorage freeTrainingGameStorage)
    {
        base.LoadGame(freeTrainingGameStorage);
        // Set after the base load so that any value that load chose is overwritten for
        // tournaments.
        BonusEnabled = false;
    }
}
