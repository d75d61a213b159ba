/*
 * Carries a player abandoning a game. The room id and round number come from RoundNumPayload, and
 * this class adds a player id and a millisecond time, all in one flat JSON object.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class AbandonGamePayload : RoundNumPayload
{
    private const string PLAYER_ID_KEY = "player_id";
    private const string TIME_MS_KEY = "time_ms";

    [JsonProperty(PLAYER_ID_KEY)] public string PlayerId { get; set; }
    [JsonProperty(TIME_MS_KEY)] public int TimeMs { get; set; }

    public AbandonGamePayload(string gameRoomId, int roundNum, string playerId, int timeMs) : base(gameRoomId, roundNum)
    {
        this.PlayerId = playerId;
        this.TimeMs = timeMs;
    }

    [JsonConstructor]
    public AbandonGamePayload(string payloadJson) : base(payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        this.PlayerId = (string)jObject[PLAYER_ID_KEY];
        // A missing time_ms key makes the int cast throw, while a missing player_id only leaves
        // PlayerId null.
        this.TimeMs = (int)jObject[TIME_MS_KEY];
    }
}
