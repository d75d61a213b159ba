/*
 * Defines the smaller classic-game messages: settings and time-settings updates, the next-round
 * notice, the ready-to-start and ready-for-next-round replies, and the start-game announcement.
 * Each class has a sender constructor that takes live values and a string constructor that parses
 * the JSON text, reading its own keys after its base has read the shared ones. Hand letters are
 * sent in two ways. The next-round and start-game payloads carry them as strings and rebuild
 * HandLetters on demand with a pulled-letters limit, while the two ready payloads let Json.NET
 * serialise the HandLetters object itself. The settings payloads share an abstract Settings
 * member, so either settings type can be read through ClassicBaseSettings.
 */
using Classic.game;
using TalreLia.battle;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.game;
using TalreLia.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using static TalreLia.connection.clientserver.SettingsPayload;

namespace Classic.connection
{
    /// <summary>
    /// Common base for the two settings payloads. The subclasses store their settings under
    /// different keys and expose them through Settings.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ClassicBaseSettingsPayload : SettingsPayload
    {
        public ClassicBaseSettingsPayload(string gameRoomId, bool e) : base(gameRoomId, false)
        {
        }

        [JsonConstructor]
        public ClassicBaseSettingsPayload(string payloadJson) : base(payloadJson)
        {
            var jPayload = JObject.Parse(payloadJson);
        }

        public abstract ClassicBaseSettings Settings { get; }
    }

    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ClassicSettingsPayload : ClassicBaseSettingsPayload
    {
        /// <summary>
        /// Uses the same key text as the join payload's settings key, so the regular settings field
        /// has one name across messages.
        /// </summary>
        public const string SETTINGS_KEY = "classic_settings";

        public ClassicSettingsPayload(string gameRoomId, ClassicSettings settings) : base(gameRoomId, false)
        {
            ClassicSettings = settings;
        }

        [JsonConstructor]
        public ClassicSettingsPayload(string payloadJson) : base(payloadJson)
        {
            var jPayload = JObject.Parse(payloadJson);

            ClassicSettings = jPayload[SETTINGS_KEY].ToObject<ClassicSettings>();
        }

        [JsonProperty(SETTINGS_KEY)]
        public ClassicSettings ClassicSettings { get; set; }

        /// <summary>
        /// Lets callers read the settings without knowing whether the payload is regular or Dg.
        /// </summary>
        public override ClassicBaseSettings Settings => ClassicSettings;
    }

    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ClassicDgSettingsPayload : ClassicBaseSettingsPayload
    {
        /// <summary>
        /// Dg settings use their own key here, unlike the join payload, where both settings types
        /// share the classic_settings key.
        /// </summary>
        public const string SETTINGS_KEY = "classic_dg_settings";

        public ClassicDgSettingsPayload(string gameRoomId, ClassicDgSettings settings) : base(gameRoomId, false)
        {
            ClassicDgSettings = settings;
        }

        [JsonConstructor]
        public ClassicDgSettingsPayload(string payloadJson) : base(payloadJson)
        {
            var jPayload = JObject.Parse(payloadJson);

            ClassicDgSettings = jPayload[SETTINGS_KEY].ToObject<ClassicDgSettings>();
        }

        [JsonProperty(SETTINGS_KEY)]
        public ClassicDgSettings ClassicDgSettings { get; set; }

        public override ClassicBaseSettings Settings => ClassicDgSettings;
    }

    /// <summary>
    /// Time-settings update. The chrono options go to the base payload, and the classic time
    /// settings are stored here under time_settings, the same key the join payload uses.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ClassicTimeSettingsPayload : TimeSettingsPayload
    {
        public const string TIME_SETTINGS_KEY = "time_settings";

        public ClassicTimeSettingsPayload(string gameRoomId, ClassicTimeSettings timeSettings, ChronoOptions chronoOptions) : base(gameRoomId, chronoOptions)
        {
            TimeSettings = timeSettings;
        }

        [JsonConstructor]
        public ClassicTimeSettingsPayload(string payloadJson) : base(payloadJson)
        {
            var jPayload = JObject.Parse(payloadJson);

            TimeSettings = jPayload[TIME_SETTINGS_KEY].ToObject<ClassicTimeSettings>();
        }

        [JsonProperty(TIME_SETTINGS_KEY)]
        public ClassicTimeSettings TimeSettings { get; set; }
    }

    /// <summary>
    /// Announces the next round with whose turn it is, whose turn it was, and one hand of letters
    /// in string form.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class GoToNextClassicRoundPayload : GoToNextRoundPayload
    {
        public const string PLAYER_TURN_KEY = "player_turn";
        const string PREVIOUS_PLAYER_TURN_KEY = "previous_player_turn";
        const string PLAYERS_LETTERS_KEY = "players_letters";

        /// <summary>
        /// ToString is called on handLetters without a null check, so it must be non-null here,
        /// unlike the round-result hand in the Dg subclass.
        /// </summary>
        public GoToNextClassicRoundPayload(string gameRoomId, int roundNum, string playerTurn, string previousPlayerTurn, HandLetters handLetters) : base(gameRoomId, roundNum)
        {
            PlayerTurn = playerTurn;
            PreviousPlayerTurn = previousPlayerTurn;
            HandLettersStr = handLetters.ToString();
        }

        [JsonConstructor]
        public GoToNextClassicRoundPayload(string payloadJson) : base(payloadJson)
        {
            var jPayload = JObject.Parse(payloadJson);

            PlayerTurn = (string)jPayload[PLAYER_TURN_KEY];
            PreviousPlayerTurn = (string)jPayload[PREVIOUS_PLAYER_TURN_KEY];
            // The hand string is read back as it is; HandLetters is rebuilt only when
            // GetHandLetters is called.
            HandLettersStr = (string)jPayload[PLAYERS_LETTERS_KEY];
        }

        [JsonProperty(PLAYER_TURN_KEY)]
        public string PlayerTurn { get; set; }
        [JsonProperty(PREVIOUS_PLAYER_TURN_KEY)]
        public string PreviousPlayerTurn { get; set; }
        [JsonProperty(PLAYERS_LETTERS_KEY)]
        public string HandLettersStr { get; set; }

        /// <summary>
        /// Builds a new HandLetters from the stored string on each call, using a limit that the
        /// caller supplies rather than one sent in the message.
        /// </summary>
        public HandLetters GetHandLetters(int maxPulledLettersNumber) => new (HandLettersStr, maxPulledLettersNumber);
    }

    /// <summary>
    /// Dg next-round notice that also carries the previous round's result: who played, the word,
    /// their hand, the board indices, the letters to switch and the forfeiting players.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class GoToNextDgClassicRoundPayload : GoToNextClassicRoundPayload
    {
        const string RR_PLAYER_ID_KEY = "rr_player_id";
        const string RR_WORD_KEY = "rr_word";
        const string RR_HAND_LETTERS_KEY = "rr_hand_letters";
        const string RR_LETTERS_ON_BOARD_YET_INDICES_KEY = "rr_letters_on_board_yet_indices";
        const string RR_LETTERS_TO_SWITCH_KEY = "rr_letters_to_switch";
        const string RR_FORFEIT_PLAYER_IDS_KEY = "rr_forfeit_players";

        public GoToNextDgClassicRoundPayload(string gameRoomId, int newRoundNum, string playerTurn, string previousPlayerTurn,
            HandLetters newHandLetters, string roundResultPlayerId, OnlineWord roundResultWord, HandLetters roundResultHandLetters,
            List<int> roundResultLettersOnBoardYetIndices, IEnumerable<char> roundResultLettersToSwitch, IEnumerable<string> roundResultForfeitPlayerIds) :
            base(gameRoomId, newRoundNum, playerTurn, previousPlayerTurn, newHandLetters)
        {
            RoundResultPlayerId = roundResultPlayerId;
            RoundResultWord = roundResultWord;
            // Optional round-result parts stay null when absent. The letters to switch are joined
            // into one string; for example, the chars A and E become "AE".
            RoundResultHandLettersStr = roundResultHandLetters?.ToString();
            RoundResultLettersOnBoardYetIndices = roundResultLettersOnBoardYetIndices;
            RoundResultLettersToSwitchStr = roundResultLettersToSwitch is not null ? string.Join("", roundResultLettersToSwitch) : null;
            RoundResultForfeitPlayerIds = roundResultForfeitPlayerIds;
        }

        [JsonConstructor]
        public GoToNextDgClassicRoundPayload(string payloadJson) : base(payloadJson)
        {
            var jPayload = JObject.Parse(payloadJson);

            RoundResultPlayerId = (string)jPayload[RR_PLAYER_ID_KEY];
            // ToObject needs the word, indices and forfeit keys to be present, while the string
            // reads give null when their key is missing.
            RoundResultWord = jPayload[RR_WORD_KEY].ToObject<OnlineWord>();
            RoundResultHandLettersStr = (string)jPayload[RR_HAND_LETTERS_KEY];
            RoundResultLettersOnBoardYetIndices = jPayload[RR_LETTERS_ON_BOARD_YET_INDICES_KEY].ToObject<List<int>>();
            RoundResultLettersToSwitchStr = (string)jPayload[RR_LETTERS_TO_SWITCH_KEY];
            RoundResultForfeitPlayerIds = jPayload[RR_FORFEIT_PLAYER_IDS_KEY].ToObject<IEnumerable<string>>(); 
        }

        [JsonProperty(RR_PLAYER_ID_KEY)]
        public string RoundResultPlayerId { get; set; }
        [JsonProperty(RR_WORD_KEY)]
        public OnlineWord RoundResultWord { get; set; }
        [JsonProperty(RR_LETTERS_ON_BOARD_YET_INDICES_KEY)]
        public List<int> RoundResultLettersOnBoardYetIndices { get; set; }
        [JsonProperty(RR_LETTERS_TO_SWITCH_KEY)]
        public string RoundResultLettersToSwitchStr { get; set; }
        [JsonProperty(RR_FORFEIT_PLAYER_IDS_KEY)]
        public IEnumerable<string> RoundResultForfeitPlayerIds { get; set; }
        [JsonProperty(RR_HAND_LETTERS_KEY)]
        public string RoundResultHandLettersStr { get; set; }

        public HandLetters GetRoundResultHandLetters(int maxPulledLettersNumber) => new(RoundResultHandLettersStr, maxPulledLettersNumber);

        /// <summary>
        /// A string is itself a sequence of chars, so the joined string serves as the letters to
        /// switch without any splitting. A null string gives null.
        /// </summary>
        [JsonIgnore] public IEnumerable<char> LettersToSwitch => RoundResultLettersToSwitchStr;
    }

    /// <summary>
    /// Client reply that carries a hand of letters as an object rather than a string; Json.NET
    /// writes and reads it under hand_letters.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ReadyToStartGamePayload : GameRoomIdPayload
    {
        const string HAND_LETTERS_KEY = "hand_letters";

        public ReadyToStartGamePayload(string gameRoomId, HandLetters handLetters) : base(gameRoomId, false)
        {
            HandLetters = handLetters;
        }

        [JsonConstructor]
        public ReadyToStartGamePayload(string payloadJson) : base(payloadJson)
        {
            var jPayload = JObject.Parse(payloadJson);

            HandLetters = jPayload[HAND_LETTERS_KEY].ToObject<HandLetters>();
        }

        [JsonProperty(HAND_LETTERS_KEY)]
        public HandLetters HandLetters { get; set; }
    }

    /// <summary>
    /// Start announcement with every player's hand, keyed by player id and stored as strings under
    /// players_letters.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ClassicStartGamePayload : StartGamePayload<ClassicOnlinePlayer>
    {
        const string PLAYERS_LETTERS_KEY = "players_letters";

        /// <summary>
        /// Every hand must be non-null, because ToString is called on each value without the null
        /// guard that the join payload uses.
        /// </summary>
        public ClassicStartGamePayload(IEnumerable<PersistentPlayerInfo<ClassicOnlinePlayer>> persistentGamePlayersInfos, Dictionary<string, HandLetters> playersHandLetters) : base(persistentGamePlayersInfos)
        {
            PlayersHandLettersStr = new();
            foreach (var kvp in playersHandLetters)
            {
                PlayersHandLettersStr.Add(kvp.Key, kvp.Value.ToString());
            }
        }

        [JsonConstructor]
        public ClassicStartGamePayload(string payloadJson) : base(payloadJson)
        {
            var jPayload = JObject.Parse(payloadJson);

            PlayersHandLettersStr = jPayload[PLAYERS_LETTERS_KEY].ToObject<Dictionary<string, string>>();
        }

        [JsonProperty(PLAYERS_LETTERS_KEY)]
        public Dictionary<string, string> PlayersHandLettersStr { get; set; }

        /// <summary>
        /// Rebuilds all hands with the caller's limit into a new dictionary, passing each value
        /// straight to the HandLetters constructor with no null branch.
        /// </summary>
        public Dictionary<string, HandLetters> GetPlayersHandLetters(int maxPulledLettersNumber) => 
            PlayersHandLettersStr.ToDictionary(kvp => kvp.Key, kvp => new HandLetters(kvp.Value, maxPulledLettersNumber));
    }

    /// <summary>
    /// Round-numbered reply with the sender's hand, carried as a HandLetters object as in
    /// ReadyToStartGamePayload.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ClassicReadyForNextRoundPayload : RoundNumPayload
    {
        const string HAND_LETTERS_KEY = "hand_letters";

        public ClassicReadyForNextRoundPayload(string gameRoomId, int roundNum, HandLetters handLetters) : base(gameRoomId, roundNum)
        {
            HandLetters = handLetters;
        }

        [JsonConstructor]
        public ClassicReadyForNextRoundPayload(string payloadJson) : base(payloadJson)
        {
            var jPayload = JObject.Parse(payloadJson);

            HandLetters = jPayload[HAND_LETTERS_KEY].ToObject<HandLetters>();
        }

        [JsonProperty(HAND_LETTERS_KEY)]
        public HandLetters HandLetters { get; set; }
    }
}
