/*
 * Adds a found time in milliseconds to the room id, and WordFoundPayload derives from it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class TimePayload : GameRoomIdPayload
{
    private const string FOUND_TIME_MS_KEY = "found_time_ms";

    [JsonProperty(FOUND_TIME_MS_KEY)] public int FoundTimeMs { get; set; }

    public TimePayload(string gameRoomId, int foundTimeMs) : base(gameRoomId, false)
    {
        this.FoundTimeMs = foundTimeMs;
    }

    [JsonConstructor]
    public TimePayload(string payloadJson) : base(payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        // Stored as int, so the value must stay within 2147483647 ms, about 24.8 days; a missing
        // key makes the cast throw.
        this.FoundTimeMs = (int)jObject[FOUND_TIME_MS_KEY];
    }
}
