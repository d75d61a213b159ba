/*
 * Defines the matchmaking payloads. These are a body carrying only the matchmaking game type, a
 * search request that adds game settings, the joker flag, OdsNum and DG settings, a match id
 * paired with global settings, and the list of offered global settings together with one DG
 * settings object. The list payload combines that list and the DG settings into
 * MatchmakingGameSettings entries on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.connection.clientserver;
using TalreLia.game;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Classic.connection
{
    [Serializable]
    public class MatchmakingGameTypePayload : Payload
    {
        public const string MATCHMAKING_GAME_TYPE_KEY = "mm_game_type";

        public MatchmakingGameTypePayload(MatchmakingGameType gameType)
        {
            GameType = gameType;
        }

        [JsonConstructor]
        public MatchmakingGameTypePayload(string payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            // mm_game_type is required, because ToObject on an absent key's null token throws.
            GameType = payloadObj[MATCHMAKING_GAME_TYPE_KEY].ToObject<MatchmakingGameType>();
        }

        [JsonProperty(MATCHMAKING_GAME_TYPE_KEY)]
        public MatchmakingGameType GameType { get; set; }
    }


    [Serializable]
    public class FindMatchmakingGamePayload : MatchmakingGameTypePayload
    {
        public const string GAME_SETTINGS_KEY = "game_settings";
        public const string IS_JOKER_GAME_KEY = "is_joker_game";
        public const string ODS_NUM_KEY = "ods_num";
        public const string SETTINGS_KEY = "settings";

        public FindMatchmakingGamePayload(MatchmakingGameType gameType, GameSettings gameSettings, bool isJokerGame, int odsNum, ClassicDgSettings settings) : base(gameType)
        {
            GameSettings = gameSettings;
            IsJokerGame = isJokerGame;
            OdsNum = odsNum;
            Settings = settings;
        }

        [JsonConstructor]
        public FindMatchmakingGamePayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            GameSettings = payloadObj[GAME_SETTINGS_KEY].ToObject<GameSettings>();
            // is_joker_game and ods_num are required, because the bool and int casts throw on an
            // absent key.
            IsJokerGame = (bool)payloadObj[IS_JOKER_GAME_KEY];
            OdsNum = (int)payloadObj[ODS_NUM_KEY];
            Settings = payloadObj[SETTINGS_KEY].ToObject<ClassicDgSettings>();
        }

        [JsonProperty(GAME_SETTINGS_KEY)]
        public GameSettings GameSettings { get; set; }
        [JsonProperty(IS_JOKER_GAME_KEY)]
        public bool IsJokerGame { get; set; }
        [JsonProperty(ODS_NUM_KEY)]
        public int OdsNum { get; set; }

        /// <summary>
        /// Settings has no setter, so it is assigned only in the constructors.
        /// </summary>
        [JsonProperty(SETTINGS_KEY)]
        public ClassicDgSettings Settings { get; }
    }

    [Serializable]
    public class GlobalGameSettingsAndMatchIdPayload : MatchIdPayload
    {
        public const string GLOBAL_GAME_SETTINGS_KEY = "global_game_settings";

        public GlobalGameSettingsAndMatchIdPayload(int matchId, GlobalGameSettings gameSettings) : base(matchId)
        {
            GameSettings = gameSettings;
        }

        [JsonConstructor]
        public GlobalGameSettingsAndMatchIdPayload(String payloadJson) : base(payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            // global_game_settings is required, as ToObject is called on its token.
            GameSettings = payloadObj[GLOBAL_GAME_SETTINGS_KEY].ToObject<GlobalGameSettings>();
        }

        [JsonProperty(GLOBAL_GAME_SETTINGS_KEY)]
        public GlobalGameSettings GameSettings { get; set; }
    }

    [Serializable]
    public class MatchmakingGameSettingsListPayload : Payload
    {
        public const string GAME_SETTINGS_LIST_KEY = "settings_list";
        public const string DG_SETTINGS_KEY = "dg_settings";


        public MatchmakingGameSettingsListPayload(IEnumerable<GlobalGameSettings> gameSettingsList, ClassicDgSettings dgSettings)
        {
            GameSettingsList = gameSettingsList;
            DgSettings = dgSettings;
        }

        [JsonConstructor]
        public MatchmakingGameSettingsListPayload(String payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            // Both settings_list and dg_settings are required. settings_list is read as a sequence
            // of GlobalGameSettings.
            GameSettingsList = payloadObj[GAME_SETTINGS_LIST_KEY].ToObject<IEnumerable<GlobalGameSettings>>();
            DgSettings = payloadObj[DG_SETTINGS_KEY].ToObject<ClassicDgSettings>();
        }

        [JsonProperty(GAME_SETTINGS_LIST_KEY)]
        public IEnumerable<GlobalGameSettings> GameSettingsList { get; set; }
        [JsonProperty(DG_SETTINGS_KEY)]
        public ClassicDgSettings DgSettings { get; set; }

        /// <summary>
        /// This property is excluded from JSON, so only settings_list and dg_settings are written
        /// when the payload is serialised.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<MatchmakingGameSettings> MatchmakingGameSettingsList
        {
            // The entries are built lazily with Select, so each enumeration creates new
            // MatchmakingGameSettings objects, each pairing the single DgSettings with one global
            // settings entry. DgSettings is read at enumeration time, so a later change to it
            // shows up in the next enumeration. For example, a list of 3 global settings yields 3
            // entries that share the same DgSettings. A null GameSettingsList makes Select throw.
            get => GameSettingsList.Select(globalGameSettings => new MatchmakingGameSettings(DgSettings, globalGameSettings));
        }
    }
}
