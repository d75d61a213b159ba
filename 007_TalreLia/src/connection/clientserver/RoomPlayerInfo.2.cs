/*
 * A JSON-serializable view of one player and the room they are in, with the room's flags and the
 * ids of players disconnected from it. The properties marked JsonIgnore are worked out from the
 * stored values each time they are read. A null RoomId means the player is in no room. A null
 * RoomName means the room can be neither joined nor invited to. The room counts as full only when
 * both its player and spectator places are full.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalreLia.connection.clientserver
{


    [Serializable]
    public class RoomPlayerInfo<Op> : IRoomPlayerInfo where Op : OnlinePlayer
    {

        public RoomPlayerInfo(Op player, string roomId, string roomName, bool isPlayingGame, bool isRoomPublic, bool isRoomFullOfPlayers, bool isRoomFullOfSpecs, IEnumerable<string> disconnectedPlayerIds)
        {
            Player = player;
            RoomId = roomId;
            RoomName = roomName;
            IsPlayingGame = isPlayingGame;
            IsRoomPublic = isRoomPublic;
            IsRoomFullOfPlayers = isRoomFullOfPlayers;
            IsRoomFullOfSpecs = isRoomFullOfSpecs;
            DisconnectedPlayerIds = disconnectedPlayerIds;
        }
        

        [JsonProperty(PropertyName = "player")]
        public Op Player { get; }

        /// <summary>
        /// Casts Player to IOnlinePlayer at run time, which throws if Op does not implement that
        /// interface.
        /// </summary>
        [JsonIgnore]
        public IOnlinePlayer GetPlayer => (IOnlinePlayer)Player;

        [JsonProperty(PropertyName = "room_id")]
        public string RoomId { get; }

        [JsonProperty(PropertyName = "room_name")]
        public string RoomName { get; }

        [JsonProperty(PropertyName = "is_playing_game")]
        public bool IsPlayingGame { get; }

        [JsonIgnore]
        public bool IsInRoom => RoomId != null;

        [JsonProperty(PropertyName = "is_room_public")]
        public bool IsRoomPublic { get; }

        [JsonProperty(PropertyName = "is_full_of_players")]
        public bool IsRoomFullOfPlayers { get; }

        [JsonProperty(PropertyName = "is_full_of_specs")]
        public bool IsRoomFullOfSpecs { get; }

        [JsonIgnore]
        public bool IsRoomFull => IsRoomFullOfPlayers && IsRoomFullOfSpecs;

        [JsonIgnore]
        public bool IsJoinableOrInvitable => RoomName != null;

        [JsonProperty(PropertyName = "disconnected_players")]
        public IEnumerable<string> DisconnectedPlayerIds { get; }



        /// <summary>
        /// False when the list is null. Otherwise it scans the ids with LINQ Contains.
        /// </summary>
        public bool CanReconnect(string playerId) => DisconnectedPlayerIds != null && DisconnectedPlayerIds.Contains(playerId);

    }
}
