/*
 * Asks to join a room either as a player or as a spectator, and PayloadHelper builds it for
 * TRY_JOIN_ROOM.
 */
using System;
using TalreLia.battle;
using TalreLia.game;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class TryJoinRoomPayload : GameRoomIdPayload
{
    private const string IS_SPECTATOR_KEY = "is_spectator";

    /// <summary>
    /// The JSON key is is_spectator while the property is named AsSpectator.
    /// </summary>
    [JsonProperty(IS_SPECTATOR_KEY)] public bool AsSpectator { get; set; }

    public TryJoinRoomPayload(string gameRoomId, bool asSpectator) : base(gameRoomId, false)
    {
        this.AsSpectator = asSpectator;
    }

    [JsonConstructor]
    public TryJoinRoomPayload(string payloadJson) : base(payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        // A missing is_spectator key makes the bool cast throw instead of defaulting to false.
        this.AsSpectator = (bool)jObject[IS_SPECTATOR_KEY];
    }
}
