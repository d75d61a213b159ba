/*
 * Sends a generated game as its exported text, UTF-8 encoded and then Base64 encoded, together
 * with the game id; GameTxtContent undoes both steps on the receiving side.
 */
using System;
using System.Text;
using TalreLia.utils;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class GameDataPayload : Payload
{
    public const string GAME_ID_KEY = "game_id";
    public const string GAME_DATA_KEY = "base_64_game";

    [JsonProperty(GAME_ID_KEY)] public string GameId { get; set; }
    [JsonProperty(GAME_DATA_KEY)] public string GameData { get; set; }

    /// <summary>
    /// Throws if GameData is null or is not valid Base64. For the text "abc" the stored value is
    /// "YWJj", and decoding "YWJj" gives back "abc".
    /// </summary>
    [JsonIgnore] public string GameTxtContent => Encoding.UTF8.GetString(Convert.FromBase64String(GameData));

    public GameDataPayload(GameGenerator.Game game)
    {
        this.GameId = game.Id;
        string gameTxtFormattedContent = GameFileExport.GetGameTxtContent(game);
        this.GameData = Convert.ToBase64String(Encoding.UTF8.GetBytes(gameTxtFormattedContent));
    }

    [JsonConstructor]
    public GameDataPayload(string payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        this.GameId = (string)jObject[GAME_ID_KEY];
        this.GameData = (string)jObject[GAME_DATA_KEY];
    }
}
