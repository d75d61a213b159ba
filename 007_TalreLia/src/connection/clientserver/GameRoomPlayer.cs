/*
 * Holds one player's seat in a game room as carried in JSON: id, room-master flag, team, color and
 * play state. The color is stored as a hex string so it serializes, and the Color property
 * rebuilds a MAUI Color from it on each read. State changes only through the setter or the Set
 * methods, and the Is properties read it back.
 */
using Newtonsoft.Json;
using TalreLia.utils;
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.connection.clientserver;

[Serializable]
public class GameRoomPlayer
{
    /// <summary>
    /// Used when a seat is created locally; TeamId is left null here and set later through its
    /// setter.
    /// </summary>
    public GameRoomPlayer(string playerId, bool isRoomMaster, Color color, PlayerState state)
    {
        PlayerId = playerId;
        IsRoomMaster = isRoomMaster;
        // A null color stays null, so Color also returns null instead of failing to parse.
        HexaColor = color != null ? TalreLia.utils.Colors.GetHexString(color) : null;
        State = state;
    }

    /// <summary>
    /// Json.NET rebuilds the seat through this constructor, taking the stored hex string as is.
    /// </summary>
    [JsonConstructor]
    public GameRoomPlayer(string playerId, bool isRoomMaster, string teamId, string hexaColor, PlayerState state)
    {
        PlayerId = playerId;
        IsRoomMaster = isRoomMaster;
        TeamId = teamId;
        HexaColor = hexaColor;
        State = state;
    }

    [JsonProperty("player_id")]
    public string PlayerId { get; }

    [JsonProperty("is_room_master")]
    public bool IsRoomMaster { get; set; }

    [JsonProperty("team_id")]
    public string TeamId { get; set; }

    /// <summary>
    /// Private but marked with JsonProperty, so it still goes out in JSON and is read back.
    /// </summary>
    [JsonProperty("hexa_color")]
    private string HexaColor { get; set; }

    [JsonProperty("state")]
    public PlayerState State { get; set; }

    [JsonIgnore]
    public Color Color
    {
        get
        {
            if (HexaColor == null)
            {
                return null;
            }

            // Parsed again on every read, so a change made through SetColor shows at once.
            return Color.FromArgb(HexaColor);
        }
    }

    [JsonIgnore]
    public bool IsPlaying => IsPlayerPlaying(State);

    public void SetReadyToPlay()
    {
        State = PlayerState.READY_TO_PLAY;
    }

    public void SetNotReadyToPlay()
    {
        State = PlayerState.NOT_READY;
    }

    public void SetWaitingForNextGame()
    {
        State = PlayerState.WAITING_FOR_NEW_GAME;
    }

    public void SetEndedGame()
    {
        State = PlayerState.ENDED_GAME;
    }

    public void SetSpectating()
    {
        State = PlayerState.SPECTATING;
    }

    /// <summary>
    /// A player who has ended the game still counts as playing: READY_TO_PLAY and ENDED_GAME give
    /// true, while NOT_READY, WAITING_FOR_NEW_GAME and SPECTATING give false.
    /// </summary>
    public static bool IsPlayerPlaying(PlayerState state)
    {
        return state is PlayerState.READY_TO_PLAY or PlayerState.ENDED_GAME;
    }

    [JsonIgnore]
    public bool IsNotReady => State == PlayerState.NOT_READY;

    [JsonIgnore]
    public bool IsReadyToPlay => State == PlayerState.READY_TO_PLAY;

    [JsonIgnore]
    public bool IsWaitingForNewGame => State == PlayerState.WAITING_FOR_NEW_GAME;

    [JsonIgnore]
    public bool IsSpectating => State == PlayerState.SPECTATING;

    [JsonIgnore]
    public bool IsSpectatingOrWaitingForNewGame => IsSpectating || IsWaitingForNewGame;

    [JsonIgnore]
    public bool HasEndedGame => State == PlayerState.ENDED_GAME;

    /// <summary>
    /// Same conversion as the first constructor, so a null color clears the stored value.
    /// </summary>
    public void SetColor(Color color)
    {
        HexaColor = color != null ? TalreLia.utils.Colors.GetHexString(color) : null;
    }
}
