/*
 * Carries an app version string, and PayloadHelper builds it for both connect-as-player messages.
 * Build is the public way to create one from a version.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class OnlineModeVersionPayload : Payload
{
    const string VERSION_KEY = "version";

    [JsonProperty(VERSION_KEY)] public string Version { get; set; }

    /// <summary>
    /// The bool is never read; it keeps this constructor apart from the JSON constructor, which
    /// also takes one string.
    /// </summary>
    protected OnlineModeVersionPayload(string version, bool ignored)
    {
        this.Version = version;
    }

    [JsonConstructor]
    public OnlineModeVersionPayload(string payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        this.Version = (string)jObject[VERSION_KEY];
    }

    public static OnlineModeVersionPayload Build(string appVersion) {
        return new OnlineModeVersionPayload(appVersion, false);
    }
}
