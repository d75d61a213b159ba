/*
 * Records one player's round outcome: the word submitted, whether it was the top word and when it
 * was found, or just that the player is ready for the next round. The constructor is private, so
 * instances come only from the three static builders.
 */
using TalreLia.connection.clientserver;

namespace TalreLia.battle
{
    public class BattleRoundPlayerInfo : BaseRoundPlayerInfo
    {
        public OnlineWord Word { get; }
        public bool HasTopBeenFound { get; }
        public int WordFoundTimeMs { get; }

        BattleRoundPlayerInfo(bool hasTopBeenFound, OnlineWord word, int wordFoundTimeMs, bool isReadyForNextRound = false) : base(isReadyForNextRound)
        {
            Word = word;
            HasTopBeenFound = hasTopBeenFound;
			WordFoundTimeMs = wordFoundTimeMs;
        }

        public static BattleRoundPlayerInfo BuildTopFound(OnlineWord word, int wordFoundTimeMs)
        {
            return new BattleRoundPlayerInfo(true, word, wordFoundTimeMs);
        }

        public static BattleRoundPlayerInfo BuildTopNotFound(OnlineWord word, int wordFoundTimeMs)
        {
            return new BattleRoundPlayerInfo(false, word, wordFoundTimeMs);
        }

        /// <summary>
        /// Sets only the ready flag, with no word and a found time of -1.
        /// </summary>
        public static BattleRoundPlayerInfo BuildIsReadyForNextRound()
        {
            return new BattleRoundPlayerInfo(
                false,
                null,
                -1,
                true
            );
        }
    }
}
