using System.Collections.Generic;

namespace Classic.connection.serverbackup
{
    /// <summary>
    /// A delayed match of a cleaning: its players, the one whose turn it is and the other one.
    /// </summary>
    public class CleanedMatch
    {
        public CleanedMatch(int matchId, List<string> playersId, string playerIdToPlay, string opponentPlayerId)
        {
            MatchId = matchId;
            PlayersId = playersId;
            PlayerIdToPlay = playerIdToPlay;
            OpponentPlayerId = opponentPlayerId;
        }

        public int MatchId { get; }
        public List<string> PlayersId { get; }
        public string PlayerIdToPlay { get; }
        public string OpponentPlayerId { get; }
    }
}
