/*
 * Carries one delay in milliseconds under the "delay" key, given as a value or parsed from a
 * payload string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver
{
    [System.Serializable]
    public class ServerUpdatePayload : Payload
    {

        private const string DELAY_TIME_MS_KEY = "delay";

        public ServerUpdatePayload(int delayTimeMs)
        {
            DelayTimeMs = delayTimeMs;
        }

        [JsonConstructor]
        public ServerUpdatePayload(string payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);
            // The int cast throws if the "delay" key is missing.
            DelayTimeMs = (int)jsonObject[DELAY_TIME_MS_KEY];
        }

        [JsonProperty(PropertyName = DELAY_TIME_MS_KEY)]
        public int DelayTimeMs { get; set; }

    }
}
