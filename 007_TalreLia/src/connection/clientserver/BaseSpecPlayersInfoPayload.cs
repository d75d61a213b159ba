/*
 * Adds no fields of its own: the JSON holds only the game room id from GameRoomIdPayload, and the
 * bool argument is never read.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class BaseSpecPlayersInfoPayload : GameRoomIdPayload
{
    public BaseSpecPlayersInfoPayload(string gameRoomId, bool ignored) : base(gameRoomId, false)
    {
    }

    [JsonConstructor]
    public BaseSpecPlayersInfoPayload(string payloadJson) : base(payloadJson)
    {
    }
}
