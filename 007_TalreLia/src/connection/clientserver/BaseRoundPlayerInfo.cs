/*
 * Per-player readiness flag for the next round, false unless a subclass passes otherwise.
 */
namespace TalreLia.connection.clientserver
{
    public class BaseRoundPlayerInfo
    {
        protected BaseRoundPlayerInfo(bool isReadyForNextRound = false)
        {
            IsReadyForNextRound = isReadyForNextRound;
        }

        public bool IsReadyForNextRound { get; set; }
    }
}
