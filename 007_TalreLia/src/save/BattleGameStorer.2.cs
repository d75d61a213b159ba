/*
 * Storer for battle games; it reuses topping storage unchanged.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public class BattleGameStorer : ToppingGameStorer
{
    /// <summary>
    /// Only forwards to the topping storer's constructor.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BattleGameStorer() : base()
    {
    }
}
