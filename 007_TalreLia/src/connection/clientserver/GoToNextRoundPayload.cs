/*
 * Moves a room to another round and carries only the room id and round number that RoundNumPayload
 * reads.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class GoToNextRoundPayload : RoundNumPayload
{
    public GoToNextRoundPayload(string gameRoomId, int roundNum) : base(gameRoomId, roundNum)
    {
    }
    
    [JsonConstructor]
    public GoToNextRoundPayload(string payloadJson) : base(payloadJson)
    {
        JObject.Parse(payloadJson);
    }
}
