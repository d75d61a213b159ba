/*
 * Lets callers pass any round result. The public Update casts it to Rr and runs the typed overload
 * through DoInMainThreadWait, so a result of another type, or null, reaches the overload as null;
 * the base overload does nothing.
 */
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.global;

namespace TalreLia.uiutils.spectate;

public abstract class BaseSpecHistoryLayout<Rr> : Grid, IBaseSpecHistoryLayout where Rr : BaseRoundResult
{
    protected BaseSpecHistoryLayout(bool noRoundPlayed = false)
    {
    }

    public void Update(int roundNum, BaseRoundResult? roundResult, Dictionary<string, float> roundPoints)
    {
        DoInMainThreadWait(() => { Update(roundNum, (roundResult as Rr)!, roundPoints); });
    }

    protected virtual void Update(int roundNum, Rr roundResult, Dictionary<string, float> roundPoints)
    {
    }
}
