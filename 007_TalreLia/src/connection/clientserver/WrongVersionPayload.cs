/*
 * Reports a version mismatch with two version strings, one for the client and one for the server.
 * PayloadHelper builds it for WRONG_ONLINE_MODE_VERSION.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class WrongVersionPayload : Payload
{
    private const string CLIENT_VERSION_KEY = "client_version";
    private const string SERVER_VERSION_KEY = "server_version";

    [JsonProperty(CLIENT_VERSION_KEY)] public string ClientVersion { get; set; }
    [JsonProperty(SERVER_VERSION_KEY)] public string ServerVersion { get; set; }

    public WrongVersionPayload(string clientVersion, string serverVersion)
    {
        this.ClientVersion = clientVersion;
        this.ServerVersion = serverVersion;
    }

    [JsonConstructor]
    public WrongVersionPayload(string payloadJson)
    {
        // Missing keys do not throw; the string casts give null, so either version may come back
        // null.
        JObject jObject = JObject.Parse(payloadJson);
        this.ClientVersion = (string)jObject[CLIENT_VERSION_KEY];
        this.ServerVersion = (string)jObject[SERVER_VERSION_KEY];
    }
}
