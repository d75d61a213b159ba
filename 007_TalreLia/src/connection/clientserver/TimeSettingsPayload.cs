/*
 * Sends a room's ChronoOptions under chrono_options, the same key JoinRoomPayload uses for its
 * chrono settings, along with the room id.
 */
using System;
using TalreLia.battle;
using TalreLia.game;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class TimeSettingsPayload : GameRoomIdPayload
{
    public const string CHRONO_OPTIONS_KEY = "chrono_options";

    [JsonProperty(CHRONO_OPTIONS_KEY)] public ChronoOptions ChronoOptions { get; set; }

    public TimeSettingsPayload(string gameRoomId, ChronoOptions chronoOptions) : base(gameRoomId, false)
    {
        this.ChronoOptions = chronoOptions;
    }

    [JsonConstructor]
    public TimeSettingsPayload(string payloadJson) : base(payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        // The key is required, since ToObject fails on a missing token.
        this.ChronoOptions = jObject[CHRONO_OPTIONS_KEY].ToObject<ChronoOptions>();
    }
}
