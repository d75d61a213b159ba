/*
 * Extends a chat message payload with a DateTime under the "timestamp" key. The JSON constructor
 * lets the base class parse the message fields, then reads the timestamp from the same string.
 */
using TalreLia.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TalreLia.connection.clientserver
{

    [System.Serializable]
    public class TchatTimestampMessagePayload : TchatMessagePayload
    {

        private const string TIMESTAMP_KEY = "timestamp";

        public TchatTimestampMessagePayload(string gameRoomId, OnlinePlayer player, string text, DateTime timestamp) : base(gameRoomId, player, text)
        {
            Timestamp = timestamp;
        }

        [JsonConstructor]
        public TchatTimestampMessagePayload(string payloadJson) : base(payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);
            // Throws if the "timestamp" key is absent, because the token is then null.
            Timestamp = jsonObject[TIMESTAMP_KEY].ToObject<DateTime>();
        }

        [JsonProperty(PropertyName = TIMESTAMP_KEY)]
        public DateTime Timestamp { get; set; }

    }
}
