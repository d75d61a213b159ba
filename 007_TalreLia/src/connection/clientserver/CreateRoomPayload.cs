/*
 * Carries the settings used to create a room: name, game and chrono settings, joker flag, ods
 * number, players to invite and bot level. Each value is tied to a fixed JSON key. The payload is
 * built either from values or from a JSON string by the JsonConstructor, which reads back the same
 * keys the properties are written under. Subclasses fix the player type Op.
 */
using TalreLia.game;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace TalreLia.connection.clientserver
{

    [System.Serializable]
    public abstract class CreateRoomPayload<Op> : Payload
        where Op : OnlinePlayer
    {

        public const string ROOM_NAME_KEY = "room_name";
        public const string GAME_SETTINGS_KEY = "game_settings";
        public const string CHRONO_OPTIONS_KEY = "chrono_options";
        public const string IS_JOKER_GAME_KEY = "is_joker_game";
        public const string ODS_NUM_KEY = "ods_num";
        /// <summary>
        /// Unlike the other keys this one is private, so code outside the class cannot refer to it.
        /// </summary>
        private const string PLAYERS_KEY = "player_ids";
        public const string BOT_LEVEL_KEY = "bot_level";

        /// <summary>
        /// botLevel defaults to 0 when the caller omits it.
        /// </summary>
        protected CreateRoomPayload(string roomName, GameSettings gameSettings, ChronoOptions chronoOptions, bool isJokerGame, int odsNum, IEnumerable<Op> playersToInvite, int botLevel=0)
        {
            RoomName = roomName;
            GameSettings = gameSettings;
            ChronoOptions = chronoOptions;
            IsJokerGame = isJokerGame;
            OdsNum = odsNum;
            PlayersToInvite = playersToInvite;
            BotLevel = botLevel;
        }

        [JsonConstructor]
        protected CreateRoomPayload(string payloadJson)
        {
            // The whole payload string is parsed once, and each key is then read from it. A
            // missing key gives a null token, and the casts and ToObject calls below then throw,
            // so every key must be present.
            JObject jsonObject = JObject.Parse(payloadJson);
            RoomName = (string)jsonObject[ROOM_NAME_KEY];
            GameSettings = jsonObject[GAME_SETTINGS_KEY].ToObject<GameSettings>();
            ChronoOptions = jsonObject[CHRONO_OPTIONS_KEY].ToObject<ChronoOptions>();
            IsJokerGame = (bool)jsonObject[IS_JOKER_GAME_KEY];
            OdsNum = (int)jsonObject[ODS_NUM_KEY];
            // ToObject materializes the IEnumerable as a concrete list, with each entry read
            // through Op's own JSON mapping.
            PlayersToInvite = jsonObject[PLAYERS_KEY].ToObject<IEnumerable<Op>>();
            BotLevel = (int)jsonObject[BOT_LEVEL_KEY];
        }

        [JsonProperty(PropertyName = ROOM_NAME_KEY)]
        public string RoomName { get; set; }

        [JsonProperty(PropertyName = GAME_SETTINGS_KEY)]
        public GameSettings GameSettings { get; set; }

        [JsonProperty(PropertyName = CHRONO_OPTIONS_KEY)]
        public ChronoOptions ChronoOptions { get; set; }

        [JsonProperty(PropertyName = IS_JOKER_GAME_KEY)]
        public bool IsJokerGame { get; set; }

        [JsonProperty(PropertyName = ODS_NUM_KEY)]
        public int OdsNum { get; set; }

        [JsonProperty(PropertyName = PLAYERS_KEY)]
        public IEnumerable<Op> PlayersToInvite { get; set; }

        [JsonProperty(PropertyName = BOT_LEVEL_KEY)]
        public int BotLevel { get; set; }

    }
}
