/*
 * Carries a room's BattleSettings under battle_settings, either from a settings object or parsed
 * from payload JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using TalreLia.battle;

namespace TalreLia.connection.clientserver
{
    [Serializable]
    public class BattleSettingsPayload : SettingsPayload
    {
        [JsonProperty(SETTINGS_KEY)] public BattleSettings BattleSettings { get; set; }

        public const string SETTINGS_KEY = "battle_settings";

        public BattleSettingsPayload(string gameRoomId, BattleSettings settings) : base(gameRoomId, false)
        {
            BattleSettings = settings;
        }

        [JsonConstructor]
        public BattleSettingsPayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObject = JObject.Parse(payloadJson);
            // A missing battle_settings key makes the indexer return null, so ToObject throws.
            BattleSettings = payloadObject[SETTINGS_KEY].ToObject<BattleSettings>();
        }
    }
}
