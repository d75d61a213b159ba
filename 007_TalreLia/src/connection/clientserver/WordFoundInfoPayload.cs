/*
 * Extends a found-word message with the ids of the best players. One JSON object then carries the
 * room id, found time, round number, word and the best_players_id list, and each class level reads
 * its own keys.
 */
using System;
using System.Collections.Generic;
using TalreLia.battle;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class WordFoundInfoPayload : WordFoundPayload
{
    private const string BEST_PLAYERS_ID_KEY = "best_players_id";

    [JsonProperty(BEST_PLAYERS_ID_KEY)] public List<string> BestPlayers { get; set; }

    public WordFoundInfoPayload(string gameRoomId, int roundNum, List<string> bestPlayers, OnlineWord word, int foundTimeMs) : base(
        gameRoomId, roundNum, word, foundTimeMs)
    {
        this.BestPlayers = bestPlayers;
    }

    [JsonConstructor]
    public WordFoundInfoPayload(string payloadJson) : base(payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        // A missing best_players_id key fails because ToObject runs on a null token.
        this.BestPlayers = jObject[BEST_PLAYERS_ID_KEY].ToObject<List<string>>();
    }
}
