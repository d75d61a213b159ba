/*
 * Defines the room-creation payloads for the classic mode. An abstract base sits over the generic
 * room-creation payload, one subclass describes a classic live room with time and classic
 * settings, and another describes a DG match with DG settings. Value constructors hand the common
 * room fields to the generic base. String constructors let the base read those fields from the
 * JSON, then read their own settings key.
 */
using System;
using System.Collections.Generic;
using TalreLia.connection.clientserver;
using TalreLia.game;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Classic.game;

namespace Classic.connection
{
    [Serializable]
    public abstract class CreateClassicBaseRoomPayload : CreateRoomPayload<ClassicOnlinePlayer>
    {
        /// <summary>
        /// botLevel defaults to 0 when omitted, and the DG subclass passes 0 explicitly.
        /// </summary>
        public CreateClassicBaseRoomPayload(
            string roomName,
            GameSettings gameSettings,
            ChronoOptions chronoOptions,
            bool isJokerGame,
            int odsNum,
            IEnumerable<ClassicOnlinePlayer> playersToInvite,
            int botLevel = 0
        ) : base(roomName, gameSettings, chronoOptions, isJokerGame, odsNum, playersToInvite, botLevel) { }

        [JsonConstructor]
        public CreateClassicBaseRoomPayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
        }
    }


    [Serializable]
    public class CreateClassicRoomPayload : CreateClassicBaseRoomPayload
    {
        public const string SETTINGS_KEY = "classic_settings";
        public const string TIME_SETTINGS_KEY = "time_settings";

        public CreateClassicRoomPayload(
            string roomName,
            GameSettings gameSettings,
            bool isJokerGame,
            ClassicTimeSettings timeSettings,
            ChronoOptions chronoOptions,
            int odsNum,
            ClassicSettings classicSettings,
            IEnumerable<ClassicOnlinePlayer> playersToInvite,
            int botLevel
        ) : base(roomName, gameSettings, chronoOptions, isJokerGame, odsNum, playersToInvite, botLevel)
        {
            TimeSettings = timeSettings;
            ClassicSettings = classicSettings;
        }

        [JsonConstructor]
        public CreateClassicRoomPayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            // Both time_settings and classic_settings are required, because ToObject on an absent
            // key's null token throws.
            TimeSettings = payloadObj[TIME_SETTINGS_KEY].ToObject<ClassicTimeSettings>();
            ClassicSettings = payloadObj[SETTINGS_KEY].ToObject<ClassicSettings>();
        }

        [JsonProperty(TIME_SETTINGS_KEY)]
        public ClassicTimeSettings TimeSettings { get; set; }

        [JsonProperty(SETTINGS_KEY)]
        public ClassicSettings ClassicSettings { get; set; }
    }

    [Serializable]
    public class CreateClassicDgMatchPayload : CreateClassicBaseRoomPayload
    {
        /// <summary>
        /// This is the same JSON key as CreateClassicRoomPayload.SETTINGS_KEY, but here its value
        /// is read as ClassicDgSettings. The payload class chosen for the message type therefore
        /// decides the shape expected under classic_settings.
        /// </summary>
        public const string SETTINGS_KEY = "classic_settings";

        public CreateClassicDgMatchPayload(
            GameSettings gameSettings,
            bool isJokerGame,
            int odsNum,
            ClassicDgSettings classicDgSettings,
            IEnumerable<ClassicOnlinePlayer> playersToInvite
        ) : base(null, gameSettings, null, isJokerGame, odsNum, playersToInvite, 0)
        {
            ClassicDgSettings = classicDgSettings;
        }

        [JsonConstructor]
        public CreateClassicDgMatchPayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            ClassicDgSettings = payloadObj[SETTINGS_KEY].ToObject<ClassicDgSettings>();
        }

        [JsonProperty(SETTINGS_KEY)]
        public ClassicDgSettings ClassicDgSettings { get; set; }
    }
}
