using System.Collections.Generic;

namespace Classic.connection.serverbackup
{
    /// <summary>
    /// The backend's answer to a match creation: the id it gave the match and the players' Elo.
    /// </summary>
    public class CreateMatchResponse : BaseMatchResponse
    {
        public CreateMatchResponse(string errorMessage) : base(errorMessage)
        {
        }

        public CreateMatchResponse(int matchId, Dictionary<string, int> playersElo) : base(null, playersElo)
        {
            MatchId = matchId;
        }

        public int MatchId { get; }
    }
}
