/*
 * Carries one millisecond time as a long, so values above the int limit of 2147483647 still fit.
 * PayloadHelper builds it for KEEP_ALIVE.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class LatencyPayload : Payload
{
    private const string TIME_MS_KEY = "time_ms";

    [JsonProperty(TIME_MS_KEY)] public long TimeMs { get; set; }

    public LatencyPayload(long timeMs)
    {
        this.TimeMs = timeMs;
    }

    [JsonConstructor]
    public LatencyPayload(string payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        this.TimeMs = (long)jObject[TIME_MS_KEY];
    }
}
