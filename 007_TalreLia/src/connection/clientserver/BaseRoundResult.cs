/*
 * Abstract serializable round result holding an OnlineWord and an integer time, both set by
 * subclass constructors and written to JSON under the short keys "word" and "time".
 */
using System;
using TalreLia.battle;
using Newtonsoft.Json;

namespace TalreLia.connection.clientserver
{
    [Serializable]
    public abstract class BaseRoundResult
    {
        protected BaseRoundResult(OnlineWord word, int timeMs)
        {
            Word = word;
            TimeMs = timeMs;
        }

        [JsonProperty("word")]
        public OnlineWord Word { get; set; }

        [JsonProperty("time")]
        public int TimeMs { get; set; }
    }
}
