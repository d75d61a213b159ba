/*
 * A player payload that adds an error message under the "error" key. The JSON constructor first
 * lets the base class read the player fields from the string, then parses the same string again to
 * get the message.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver
{
    [System.Serializable]
    public class PlayerErrorMessagePayload<Op> : OnlinePlayerPayload<Op> where Op : OnlinePlayer
    {
        private const string ERROR_KEY = "error";

        public PlayerErrorMessagePayload(Op player, string errorMessage) : base(player)
        {
            ErrorMessage = errorMessage;
        }

        [JsonConstructor]
        public PlayerErrorMessagePayload(string payloadJson) : base(payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);
            ErrorMessage = (string)jsonObject[ERROR_KEY];
        }

        [JsonProperty(PropertyName = ERROR_KEY)]
        public string ErrorMessage { get; set; }

    }
}
