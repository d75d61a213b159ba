/*
 * Topping board for normal games, whose loading is entirely the shared topping logic.
 */
using System.Runtime.CompilerServices;
using TalreLia.save;

namespace TalreLia.pagesimpl;

public class NormalTopping : ToppingImpl<ToppingGameStorage>
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadGame(ToppingGameStorage toppingGameStorage)
    {
        base.LoadGame(toppingGameStorage);
    }
}
