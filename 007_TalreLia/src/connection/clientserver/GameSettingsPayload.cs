/*
 * Sends a room's game settings with the joker flag, the ods number and an outdated flag. The room
 * id is read and written by GameRoomIdPayload from the same JSON.
 */
using System;
using TalreLia.battle;
using TalreLia.game;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class GameSettingsPayload : GameRoomIdPayload
{
    public const string GAME_SETTINGS_KEY = "game_settings";
    public const string IS_JOKER_GAME_KEY = "is_joker_game";
    public const string ODS_NUM_KEY = "ods_num";
    public const string IS_GAME_OUTDATED_KEY = "is_game_outdated";

    [JsonProperty(GAME_SETTINGS_KEY)] public GameSettings GameSettings { get; set; }
    [JsonProperty(IS_JOKER_GAME_KEY)] public bool IsJokerGame { get; set; }
    [JsonProperty(ODS_NUM_KEY)] public int OdsNum { get; set; }
    [JsonProperty(IS_GAME_OUTDATED_KEY)] public bool IsGameOutdated { get; set; }

    /// <summary>
    /// isGameOutdated defaults to false when the caller leaves it out.
    /// </summary>
    public GameSettingsPayload(string gameRoomId, GameSettings gameSettings, bool isJokerGame, int odsNum, bool isGameOutdated = false) : base(
        gameRoomId, false)
    {
        this.GameSettings = gameSettings;
        this.IsJokerGame = isJokerGame;
        this.OdsNum = odsNum;
        this.IsGameOutdated = isGameOutdated;
    }

    [JsonConstructor]
    public GameSettingsPayload(string payloadJson) : base(payloadJson)
    {
        // Every key is required when parsing, even the outdated flag that the value constructor
        // treats as optional. A missing game_settings key makes ToObject fail on a null token, and
        // a missing bool or int key makes its cast throw.
        JObject jObject = JObject.Parse(payloadJson);
        this.GameSettings = jObject[GAME_SETTINGS_KEY].ToObject<GameSettings>();
        this.IsJokerGame = (bool)jObject[IS_JOKER_GAME_KEY];
        this.OdsNum = (int)jObject[ODS_NUM_KEY];
        this.IsGameOutdated = (bool)jObject[IS_GAME_OUTDATED_KEY];
    }
}
