using System.Collections.Generic;

namespace Classic.connection.serverbackup
{
    /// <summary>
    /// The backend's ranking: every ranked player's Elo, or an error message.
    /// </summary>
    public class RetrieveRankResponse
    {
        public RetrieveRankResponse(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public RetrieveRankResponse(Dictionary<string, int> playersRank)
        {
            PlayersRank = playersRank;
        }

        public string ErrorMessage { get; }
        public Dictionary<string, int> PlayersRank { get; }
    }
}
