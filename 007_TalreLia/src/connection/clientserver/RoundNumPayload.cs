/*
 * Adds a round number to the room id. GoToNextRoundPayload and AbandonGamePayload derive from it,
 * and PayloadHelper uses it directly for READY_FOR_NEXT_ROUND and TRIGGER_PENALTY.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class RoundNumPayload : GameRoomIdPayload
{
    private const string ROUND_NUM_KEY = "round_num";

    [JsonProperty(ROUND_NUM_KEY)] public int RoundNum { get; set; }

    public RoundNumPayload(string gameRoomId, int roundNum) : base(gameRoomId, false)
    {
        this.RoundNum = roundNum;
    }

    [JsonConstructor]
    public RoundNumPayload(string payloadJson) : base(payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        // round_num is required, since a missing key makes the int cast throw.
        this.RoundNum = (int)jObject[ROUND_NUM_KEY];
    }
}
