/*
 * Wraps a list of OnlinePlayer objects under players, and PayloadHelper builds it for
 * PLAYER_CONNECTION_OK.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class OnlinePlayersPayload : Payload
{
    private const string PLAYERS_KEY = "players";

    [JsonProperty(PLAYERS_KEY)] public List<OnlinePlayer> Players { get; set; }

    public OnlinePlayersPayload(List<OnlinePlayer> players)
    {
        this.Players = players;
    }

    [JsonConstructor]
    public OnlinePlayersPayload(string payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        // An empty JSON array gives an empty list, while a missing players key fails because
        // ToObject runs on a null token.
        this.Players = jObject[PLAYERS_KEY].ToObject<List<OnlinePlayer>>();
    }
}
