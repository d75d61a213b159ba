/*
 * Summarizes a game room for transfer as JSON: id, name, player ids, fullness flags, settings, the
 * game's options and the players who dropped out. The two constructors differ in what they take
 * in. Json.NET uses the first. The second is called from code: it turns a missing time into 0 and
 * also takes the players' ratings. The name search and the truncated-name list resolve each id
 * through BasePage.Client, so they only see players it knows.
 */
using Newtonsoft.Json;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.connection.clientserver;

[Serializable]
public class GameRoomTransfer
{
    /// <summary>
    /// players_elo is not a parameter here; Json.NET sets it afterwards through the private setter,
    /// which the JsonProperty attribute lets it use.
    /// </summary>
    [JsonConstructor]
    public GameRoomTransfer(string id, string name, List<string> playerIds, bool isPublic, bool isFullOfPlayers, bool isFullOfSpecs,
        bool isGameInProgress, GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel, int timeSec,
        bool playInTeam, IEnumerable<string> disconnectedPlayerIds)
    {
        Id = id;
        Name = name;
        PlayerIds = playerIds;
        IsPublic = isPublic;
        IsFullOfPlayers = isFullOfPlayers;
        IsFullOfSpecs = isFullOfSpecs;
        IsGameInProgress = isGameInProgress;
        GameSettings = gameSettings;
        IsJokerGame = isJokerGame;
        OdsNum = odsNum;
        VocLevel = vocLevel;
        TimeSec = timeSec;
        PlayInTeam = playInTeam;
        DisconnectedPlayerIds = disconnectedPlayerIds;
    }

    /// <summary>
    /// A null timeSec becomes 0 before chaining, because TimeSec is a plain int.
    /// </summary>
    public GameRoomTransfer(string id, string name, List<string> playerIds, bool isPublic, bool isFullOfPlayers, bool isFullOfSpecs,
        bool isGameInProgress, GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel, int? timeSec,
        bool playInTeam, IEnumerable<string> disconnectedPlayerIds, Dictionary<string, int?> playersElo)
        : this(id, name, playerIds, isPublic, isFullOfPlayers, isFullOfSpecs, isGameInProgress, gameSettings, isJokerGame,
            odsNum, vocLevel, timeSec ?? 0, playInTeam, disconnectedPlayerIds)
    {
        PlayersElo = playersElo;
    }

    [JsonProperty("players_elo")]
    public Dictionary<string, int?> PlayersElo { get; private set; }

    [JsonProperty("room_id")]
    public string Id { get; }

    [JsonProperty("room_name")]
    public string Name { get; }

    [JsonProperty("player_ids")]
    public List<string> PlayerIds { get; }

    [JsonProperty("is_public")]
    public bool IsPublic { get; }

    [JsonProperty("is_full_of_players")]
    public bool IsFullOfPlayers { get; }

    [JsonProperty("is_full_of_specs")]
    public bool IsFullOfSpecs { get; }

    /// <summary>
    /// True only when both players and spectators are full; a room full of players can still take
    /// spectators.
    /// </summary>
    [JsonIgnore]
    public bool IsFull => IsFullOfPlayers && IsFullOfSpecs;

    [JsonProperty("is_game_in_progress")]
    public bool IsGameInProgress { set; get; }

    [JsonProperty("game_settings")]
    public GameSettings GameSettings { get; }

    [JsonProperty("is_joker_game")]
    public bool IsJokerGame { get; }

    [JsonProperty("ods_num")]
    public int OdsNum { get; }

    [JsonProperty("voc_level")]
    public VocLevel VocLevel { get; }

    [JsonProperty("time_sec")]
    public int TimeSec { get; }

    [JsonProperty("play_in_team")]
    public bool PlayInTeam { get; }

    /// <summary>
    /// Ids that BasePage.Client cannot resolve are skipped, so the list can be shorter than
    /// PlayerIds.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<string> PlayersTruncatedName => PlayerIds.Select(playerId => BasePage.Client.GetOnlinePlayerFromId(playerId))
        .Where(player => player != null).Select(player => player.TruncatedName);

    /// <summary>
    /// Matches a substring of the first or last name after lowering case and passing both sides
    /// through RemoveDiacritics; for example "mar" matches first name "Martin" because "martin"
    /// contains "mar". Unresolved ids are skipped, and true is returned on the first match.
    /// </summary>
    public bool ContainsPlayer(string searchString)
    {
        foreach (var player in PlayerIds)
        {
            var onlinePlayer = BasePage.Client.GetOnlinePlayerFromId(player);
            if (onlinePlayer != null)
            {
                // A robot has no last name.
                if (TextTool.RemoveDiacritics(onlinePlayer.FirstName.ToLower())
                        .Contains(TextTool.RemoveDiacritics(searchString.ToLower())) ||
                    TextTool.RemoveDiacritics((onlinePlayer.LastName ?? "").ToLower()).Contains(
                        TextTool.RemoveDiacritics(searchString.ToLower())))
                {
                    return true;
                }
            }
        }

        return false;
    }

    [JsonProperty("disconnected_players")]
    public IEnumerable<string> DisconnectedPlayerIds { get; }

    /// <summary>
    /// A room sent without a disconnected list gives false for every player rather than throwing.
    /// </summary>
    public bool CanReconnect(string playerId)
    {
        var disconnectedPlayerIds = DisconnectedPlayerIds;
        return disconnectedPlayerIds != null && disconnectedPlayerIds.Contains(playerId);
    }
}
