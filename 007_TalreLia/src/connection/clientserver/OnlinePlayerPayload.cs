/*
 * Wraps one OnlinePlayer under player. PayloadHelper maps NEW_CLIENT_CONNECTED and three
 * invitation messages to it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class OnlinePlayerPayload : Payload
{
    private const string PLAYER_KEY = "player";

    [JsonProperty(PLAYER_KEY)] public OnlinePlayer Player { get; set; }

    public OnlinePlayerPayload(OnlinePlayer player)
    {
        this.Player = player;
    }

    [JsonConstructor]
    public OnlinePlayerPayload(string payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        // A missing player key fails, because ToObject is called on a null token.
        this.Player = jObject[PLAYER_KEY].ToObject<OnlinePlayer>();
    }
}
