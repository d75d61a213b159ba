/*
 * Player model for classic play that adds an optional Elo, serialized as "elo", to the base online
 * player. Factory methods build bots, an unnamed local player and the virtual matchmaking
 * placeholder. The placeholder's id is what marks a player as virtual, and virtual players show a
 * fixed waiting label instead of a name. Equality and hashing extend the base versions with Elo,
 * and BuildList turns tournament or room records into players with no Elo.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLia.ToppingTournament;
using TalreLia.connection.clientserver;
using Newtonsoft.Json;

namespace Classic.connection
{
    [System.Serializable]
    public class ClassicOnlinePlayer : OnlinePlayer
    {
        [JsonProperty("elo")]
        public int? Elo { get; set; }
        
        /// <summary>
        /// ClassicDgSimpleInfo also uses this id to fill open seats.
        /// </summary>
        public const string VIRTUAL_MATCHMAKING_PLAYER_ID = "virtual_mm";

        public ClassicOnlinePlayer()
        {
        }

        public ClassicOnlinePlayer(string firstName, string lastName, string playerId, string duplicateRanking = null, string category = null,
            string club = null, int? elo = null) : base(firstName, lastName, playerId, duplicateRanking, category, club)
        {
            Elo = elo;
        }

        /// <summary>
        /// The base player's Ranking is passed as the duplicateRanking argument.
        /// </summary>
        public ClassicOnlinePlayer(OnlinePlayer player, int? elo) : this(player.FirstName, player.LastName, player.PlayerId, player.Ranking, player.Category, player.Club, elo)
        {
        }

        public static ClassicOnlinePlayer InstantiateBotPlayer(string name, string botId, int? elo)
        {
            return new ClassicOnlinePlayer(name, null, botId, null, null, null, elo);
        }
        
        public static ClassicOnlinePlayer InstantiateUnidentifiedLocalPlayer()
        {
            return new ClassicOnlinePlayer("Vous", null, "local_player", null, null, null, null);
        }

        public static ClassicOnlinePlayer InstantiateMatchmakingPlayer()
        {
            return new ClassicOnlinePlayer(null, null, VIRTUAL_MATCHMAKING_PLAYER_ID, null, null, null, null);
        }
        
        /// <summary>
        /// A null Elo hashes like 0.
        /// </summary>
        public override int GetHashCode()
        {
            return 31 * base.GetHashCode() + (Elo ?? 0).GetHashCode();
        }

        /// <summary>
        /// Once base.Equals accepts o, the cast expects a ClassicOnlinePlayer. Nullable comparison
        /// treats two null Elos as equal and null against a value as unequal.
        /// </summary>
        public override bool Equals(object o)
        {
            if (!base.Equals(o))
            {
                return false;
            }
            var x = (ClassicOnlinePlayer) o;
            return Elo == x.Elo;
        }

        [JsonIgnore]
        public override string RankStr => GetRankStr(Elo);
        
        [JsonIgnore]
        public override string CompleteName => IsVirtualPlayer ? "En attente d'adversaire" : base.CompleteName;

        /// <summary>
        /// A virtual player's inverted name reuses the same waiting label.
        /// </summary>
        [JsonIgnore]
        public override string CompleteInvertedName => IsVirtualPlayer ? CompleteName : base.CompleteInvertedName;

        [JsonIgnore]
        public override string TruncatedName => IsVirtualPlayer ? "En attente d'adversaire" : base.TruncatedName;

        /// <summary>
        /// Being virtual depends only on the id, never on the name fields.
        /// </summary>
        [JsonIgnore]
        public override bool IsVirtualPlayer => PlayerId.Equals(VIRTUAL_MATCHMAKING_PLAYER_ID);

        /// <summary>
        /// The license number becomes the player id, and Elo is left null.
        /// </summary>
        public static IEnumerable<ClassicOnlinePlayer> BuildList(IEnumerable<TournamentPlayer> tournamentPlayers)
        {
            return tournamentPlayers.Select(player => new ClassicOnlinePlayer(player.FirstName, player.LastName, player.LicenseNumber,
                player.Ranking, player.Category, player.Club, null));
        }

        /// <summary>
        /// The room player's rank string is passed as the ranking; category and Elo stay null.
        /// </summary>
        public static IEnumerable<ClassicOnlinePlayer> BuildList(IEnumerable<IRoomPlayerInfo> roomPlayerInfos)
        {
            return roomPlayerInfos.Select(player => new ClassicOnlinePlayer(player.GetPlayer.FirstName, player.GetPlayer.LastName, player.GetPlayer.Id, player.GetPlayer.RankStr, null, player.GetPlayer.Club, null));
        }
    }
}
