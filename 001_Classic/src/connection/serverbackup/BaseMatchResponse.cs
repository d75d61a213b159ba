using System.Collections.Generic;

namespace Classic.connection.serverbackup
{
    /// <summary>
    /// The backend's answer about a match: an error message, or the players' Elo when it gives them.
    /// </summary>
    public class BaseMatchResponse
    {
        public BaseMatchResponse(string errorMessage, Dictionary<string, int> playersElo = null)
        {
            ErrorMessage = errorMessage;
            PlayersElo = playersElo;
        }

        public string ErrorMessage { get; }
        public Dictionary<string, int> PlayersElo { get; }
    }
}
