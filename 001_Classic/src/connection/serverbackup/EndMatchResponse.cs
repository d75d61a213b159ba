using System.Collections.Generic;

namespace Classic.connection.serverbackup
{
    /// <summary>
    /// The backend's answer to a match end: the players' new Elo and how much it moved.
    /// </summary>
    public class EndMatchResponse : BaseMatchResponse
    {
        public EndMatchResponse(string errorMessage, Dictionary<string, int> playersElo, Dictionary<string, int> playersEloEvol)
            : base(errorMessage, playersElo)
        {
            PlayersEloEvol = playersEloEvol;
        }

        public Dictionary<string, int> PlayersEloEvol { get; }
    }
}
