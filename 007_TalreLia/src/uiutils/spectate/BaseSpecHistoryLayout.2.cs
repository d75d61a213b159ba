/*
 * Generic grid for a spectator's round history. The public Update takes any BaseRoundResult, casts
 * it to the subclass's result type Rr and passes it to a protected virtual overload that
 * subclasses override.
 */
using TalreLia.connection.clientserver;
using TalreLia.templates;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using System.Diagnostics.CodeAnalysis;

namespace TalreLia.uiutils.spectate;

public abstract class BaseSpecHistoryLayout<Rr> : Grid, IBaseSpecHistoryLayout where Rr : BaseRoundResult
{
    protected BaseSpecHistoryLayout(bool noRoundPlayed = false)
    {
    }

    public void Update(int roundNum, [NotNull] BaseRoundResult roundResult,
                       Dictionary<string, float> roundPoints)
    {
        // The cast throws InvalidCastException if the result is a different subtype than Rr; a
        // null result passes through as null.
        Update(roundNum, (Rr)roundResult, roundPoints);
    }

    protected virtual void Update(int roundNum, [NotNull] Rr roundResult,
                                  Dictionary<string, float> roundPoints)
    {
    }
}
