/*
 * Reports a player leaving a room: the room id from GameRoomIdPayload, the leaving OnlinePlayer
 * and the id of the new room master.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class PlayerLeftRoomPayload : GameRoomIdPayload
{
    private const string PLAYER_KEY = "player";
    private const string NEW_ROOM_MASTER_ID_KEY = "new_room_master_id";

    [JsonProperty(PLAYER_KEY)] public OnlinePlayer Player { get; set; }
    [JsonProperty(NEW_ROOM_MASTER_ID_KEY)] public string NewRoomMasterId { get; set; }

    public PlayerLeftRoomPayload(string gameRoomId, OnlinePlayer player, string newRoomMasterId) : base(gameRoomId, false)
    {
        this.Player = player;
        this.NewRoomMasterId = newRoomMasterId;
    }

    [JsonConstructor]
    public PlayerLeftRoomPayload(string payloadJson) : base(payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        // The player key is required because ToObject fails on a missing token, while a missing
        // new_room_master_id just leaves NewRoomMasterId null.
        this.Player = jObject[PLAYER_KEY].ToObject<OnlinePlayer>();
        this.NewRoomMasterId = (string)jObject[NEW_ROOM_MASTER_ID_KEY];
    }
}
