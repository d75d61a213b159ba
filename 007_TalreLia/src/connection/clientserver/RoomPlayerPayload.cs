/*
 * Carries one GameRoomPlayer under player plus the room id; PayloadHelper builds it for
 * SOME_PLAYER_JOINED_ROOM.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class RoomPlayerPayload : GameRoomIdPayload
{
    private const string PLAYER_KEY = "player";
    
    [JsonProperty(PLAYER_KEY)] public GameRoomPlayer Player { get; set; }

    public RoomPlayerPayload(string gameRoomId, GameRoomPlayer roomPlayer) : base(gameRoomId, false)
    {
        this.Player = roomPlayer;
    }
    
    [JsonConstructor]
    public RoomPlayerPayload(string payloadJson) : base (payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        // PlayerLeftRoomPayload uses the same player key but reads an OnlinePlayer; here it is a
        // GameRoomPlayer.
        this.Player = jObject[PLAYER_KEY].ToObject<GameRoomPlayer>();
    }
}
