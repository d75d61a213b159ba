/*
 * Topping board for tournament games; its load adds nothing to the shared topping load.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.save;

namespace TalreLia.pagesimpl;

public class TournamentTopping : ToppingImpl<ToppingTournamentGameStorage>
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadGame(ToppingTournamentGameStorage toppingGameStorage)
    {
        base.LoadGame(toppingGameStorage);
    }
}
