/*
 * Carries a room's full GameRoomPlayer list under players plus the room id. PayloadHelper uses it
 * for PLAYERS_STATE and TEAMS_UPDATED, and JoinRoomPayload builds on it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class RoomPlayersPayload : GameRoomIdPayload
{
    private const string PLAYERS_KEY = "players";

    [JsonProperty(PLAYERS_KEY)] public List<GameRoomPlayer> RoomPlayers { get; set; }

    public RoomPlayersPayload(string gameRoomId, List<GameRoomPlayer> roomPlayers) : base(gameRoomId, false)
    {
        this.RoomPlayers = roomPlayers;
    }

    [JsonConstructor]
    public RoomPlayersPayload(string payloadJson) : base(payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        // A missing players key fails because ToObject runs on a null token.
        this.RoomPlayers = jObject[PLAYERS_KEY].ToObject<List<GameRoomPlayer>>();
    }
}
