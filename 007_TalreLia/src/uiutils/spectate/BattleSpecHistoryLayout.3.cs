using TalreLia.connection.clientserver;
using TalreLia.global;

namespace TalreLia.uiutils.spectate;

public class BattleSpecHistoryLayout : BaseSpecHistoryLayout<BattleRoundResult>
{
    protected override void Update(int roundNum, BattleRoundResult roundResult, Dictionary<string, float> roundPoints)
    {
        DoInMainThreadWait(() =>
        {
            // With a pulled-letter count, the round's own scores are passed on instead of the given points.
            if (TournamentGameModeHelper.GameModeHasPulledLettersNumber(roundResult.TournamentGameMode))
                roundPoints = new Dictionary<string, float>(roundResult.RoundScores);
            base.Update(roundNum, roundResult, roundPoints);
        });
    }
}
