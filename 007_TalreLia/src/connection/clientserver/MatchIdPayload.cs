/*
 * Wraps one integer match id under match_id. Parsing a message without that key makes the int cast
 * throw, so the key is required.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class MatchIdPayload : Payload
{
    private const string MATCH_ID_KEY = "match_id";

    [JsonProperty(MATCH_ID_KEY)] public int MatchId { get; set; }

    public MatchIdPayload(int matchId)
    {
        this.MatchId = matchId;
    }

    [JsonConstructor]
    public MatchIdPayload(string payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        this.MatchId = (int)jObject[MATCH_ID_KEY];
    }
}
