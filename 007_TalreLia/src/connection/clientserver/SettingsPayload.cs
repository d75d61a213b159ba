/*
 * Carries only the inherited room id; the bool argument is never read and only keeps the value
 * constructor apart from the JSON one.
 */
using System;
using TalreLia.battle;
using TalreLia.game;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class SettingsPayload : GameRoomIdPayload
{
    public SettingsPayload(string gameRoomId, bool ignored) : base(gameRoomId, false)
    {
    }

    [JsonConstructor]
    public SettingsPayload(string payloadJson) : base(payloadJson)
    {
    }
}
