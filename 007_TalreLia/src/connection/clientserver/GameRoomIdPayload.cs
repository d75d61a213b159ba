/*
 * Common base for messages tied to one game room, holding only the room id under game_room_id.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class GameRoomIdPayload : Payload
{
    private const string GAME_ROOM_ID_KEY = "game_room_id";

    [JsonProperty(GAME_ROOM_ID_KEY)] public string GameRoomId { get; set; }

    /// <summary>
    /// The bool is never read. Without it this constructor and the JSON constructor would both take
    /// a single string, and Build hides the extra argument.
    /// </summary>
    protected GameRoomIdPayload(string gameRoomId, bool ignored)
    {
        this.GameRoomId = gameRoomId;
    }

    [JsonConstructor]
    public GameRoomIdPayload(string payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        this.GameRoomId = (string)jObject[GAME_ROOM_ID_KEY];
    }

    public static GameRoomIdPayload Build(string gameRoomId)
    {
        return new GameRoomIdPayload(gameRoomId, false);
    }
}
