/*
 * Reports a word found in a round: the round number and OnlineWord here, the found time from
 * TimePayload and the room id from GameRoomIdPayload.
 */
using System;
using TalreLia.battle;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class WordFoundPayload : TimePayload
{
    /// <summary>
    /// Same round_num key as RoundNumPayload, but this class derives from TimePayload, so it
    /// declares the field itself.
    /// </summary>
    private const string ROUND_NUM_KEY = "round_num";
    private const string WORD_KEY = "word";

    [JsonProperty(ROUND_NUM_KEY)] public int RoundNum { get; set; }
    [JsonProperty(WORD_KEY)] public OnlineWord Word { get; set; }

    /// <summary>
    /// The argument order differs from the base: roundNum and word come before foundTimeMs.
    /// </summary>
    public WordFoundPayload(string gameRoomId, int roundNum, OnlineWord word, int foundTimeMs) : base(gameRoomId,
        foundTimeMs)
    {
        this.RoundNum = roundNum;
        this.Word = word;
    }

    [JsonConstructor]
    public WordFoundPayload(string payloadJson) : base(payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        this.RoundNum = (int)jObject[ROUND_NUM_KEY];
        this.Word = jObject[WORD_KEY].ToObject<OnlineWord>();
    }
}
