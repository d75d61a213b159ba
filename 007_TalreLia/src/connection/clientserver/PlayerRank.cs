/*
 * Immutable record of a player's id, elo and rank, serialized under the snake_case keys shown.
 */
using Newtonsoft.Json;
using System;

namespace TalreLia.connection.clientserver
{

    [Serializable]
    public class PlayerRank
    {

        [JsonConstructor]
        public PlayerRank(string playerId, int elo, int rank)
        {
            PlayerId = playerId;
            Elo = elo;
            Rank = rank;
        }

        /// <summary>
        /// Copy constructor: passes the three values of the given rank to the main constructor, so
        /// the new instance is separate from the original.
        /// </summary>
        public PlayerRank(PlayerRank playerRank) : this(playerRank.PlayerId, playerRank.Elo, playerRank.Rank)
        {
            
        }

        [JsonProperty(PropertyName = "player_id")]
        public string PlayerId { get; }

        [JsonProperty(PropertyName = "elo")]
        public int Elo { get; }

        [JsonProperty(PropertyName = "rank")]
        public int Rank { get; }

    }
}
