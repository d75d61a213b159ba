using TalreLia.connection.clientserver;
using TalreLia.global;

namespace TalreLia.uiutils.spectate;

public class BattleSpecHistoryLayout : BaseSpecHistoryLayout<BattleRoundResult>
{
    protected override void Update(int roundNum, BattleRoundResult roundResult, Dictionary<string, float> roundPoints)
    {
        DoInMainThreadWait(() =>
        {
            // The copy only replaces the local parameter; the caller's dictionary is not changed.
            if (TournamentGameModeHelper.GameModeHasPulledLettersNumber(roundResult.TournamentGameMode))
                roundPoints = new Dictionary<string, float>(roundResult.RoundScores);
        });
    }
}
