/*
 * Carries a battle room creation request: the base room fields plus time settings, battle settings
 * and vocabulary level. It is built either from values on the sending side or parsed from JSON on
 * the receiving side.
 */
using TalreLia.battle;
using TalreLia.game;
using TalreLia.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[Serializable]
public class CreateBattleRoomPayload : CreateRoomPayload
{
    public CreateBattleRoomPayload(string roomName, GameSettings gameSettings, bool isJokerGame, DuplicateTimeSettings timeSettings, ChronoOptions chronoOptions, int odsNum, VocLevel vocLevel, BattleSettings battleSettings, IEnumerable<OnlinePlayer> playersToInvite) : base(roomName, gameSettings, chronoOptions, isJokerGame, odsNum, playersToInvite)
    {
        TimeSettings = timeSettings;
        BattleSettings = battleSettings;
        VocLevel = vocLevel;
    }

    /// <summary>
    /// Each of the three keys is expected in the JSON. The vocabulary level travels as an integer
    /// and is cast back to the enum.
    /// </summary>
    [JsonConstructor]
    public CreateBattleRoomPayload(string payloadJson) : base(payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        TimeSettings = jObject[TIME_SETTINGS_KEY].ToObject<DuplicateTimeSettings>();
        BattleSettings = jObject[BATTLE_SETTINGS_KEY].ToObject<BattleSettings>();
        VocLevel = (VocLevel)((int)jObject[VOC_LEVEL_KEY]);
    }

    /// <summary>
    /// The same key constants name the JSON properties and drive the parsing constructor, so
    /// written and read JSON use the same names.
    /// </summary>
    public const string TIME_SETTINGS_KEY = "time_settings";
    public const string BATTLE_SETTINGS_KEY = "battle_settings";
    public const string VOC_LEVEL_KEY = "voc_level";

    [JsonProperty(TIME_SETTINGS_KEY)]
    public DuplicateTimeSettings TimeSettings { get; set; }

    [JsonProperty(BATTLE_SETTINGS_KEY)]
    public BattleSettings BattleSettings { get; set; }

    [JsonProperty(VOC_LEVEL_KEY)]
    public VocLevel VocLevel { get; set; }
}
