/*
 * Carries a battle room's DuplicateTimeSettings along with the chrono options held by the base
 * payload. BattleServer.TimeSettingsReceived reads both and forwards them to the room.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalreLia.game;
using TalreLia.battle;

namespace TalreLia.connection.clientserver
{
    [Serializable]
    public class BattleTimeSettingsPayload : TimeSettingsPayload
    {
        [JsonProperty(TIME_SETTINGS_KEY)] public DuplicateTimeSettings TimeSettings { get; set; }

        public const string TIME_SETTINGS_KEY = "time_settings";

        public BattleTimeSettingsPayload(string gameRoomId, DuplicateTimeSettings timeSettings,
            ChronoOptions chronoOptions) :
            base(gameRoomId, chronoOptions)
        {
            TimeSettings = timeSettings;
        }

        [JsonConstructor]
        public BattleTimeSettingsPayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObject = JObject.Parse(payloadJson);
            // A missing time_settings key gives a null token, and ToObject then throws.
            TimeSettings = payloadObject[TIME_SETTINGS_KEY].ToObject<DuplicateTimeSettings>();
        }
    }
}
