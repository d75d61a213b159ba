using System;

namespace TalreLia.connection.clientserver.serverbackup;

[Serializable]
public class PlayerInfoBackupJson
{
    [Newtonsoft.Json.JsonConstructor]
    public PlayerInfoBackupJson(string playerId, string hexaColor, string handLetters)
    {
        PlayerId = playerId;
        HexaColor = hexaColor;
        HandLetters = handLetters;
    }
    
    #region Serialized fields
    
    /// <summary>
    /// The player id is stored under "licence" in the backup.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("licence")] 
    public string PlayerId  { get; set; }

    [Newtonsoft.Json.JsonProperty("couleur")] 
    public string HexaColor { get; set; }
    
    [Newtonsoft.Json.JsonProperty("chevalet")]
    public string HandLetters { get; set; }
    
    #endregion
}

public class PlayerInfoInBackupJson : PlayerInfoBackupJson
{
    public PlayerInfoInBackupJson(string playerId, string hexaColor, string handLetters, string firstName, string lastName, int playerStateInt, int teamId, int forfeitRoundNum) : base(playerId, hexaColor, handLetters)
    {
        FirstName = firstName;
        LastName = lastName;
        PlayerStateInt = playerStateInt;
        TeamId = teamId;
        ForfeitRoundNum = forfeitRoundNum;
    }

    #region Serialized fields

    [Newtonsoft.Json.JsonProperty("prenom")] 
    public string FirstName { get; set; }

    [Newtonsoft.Json.JsonProperty("nom")] 
    public string LastName { get; set; }

    [Newtonsoft.Json.JsonIgnore]
    public string TruncatedName => FirstName[0] + ". " + LastName;
    
    [Newtonsoft.Json.JsonProperty("abandon_coup")] 
    public int ForfeitRoundNum  { get; set; }

    [Newtonsoft.Json.JsonProperty("id_equipe")] 
    public int TeamId { get; set; }

    [Newtonsoft.Json.JsonProperty("etat")] 
    public int PlayerStateInt { get; set; }

    /// <summary>
    /// Reads an int as written in the backup; a value outside the four known states throws.
    /// </summary>
    public PlayerGameState PlayerState => (PlayerGameStateIn) PlayerStateInt switch
    {
        PlayerGameStateIn.PLAYING => PlayerGameState.STARTED_GAME,
        PlayerGameStateIn.DISCONNECTED => PlayerGameState.LEFT_ROOM,
        PlayerGameStateIn.ENDED_GAME => PlayerGameState.ENDED_GAME,
        PlayerGameStateIn.FORFEIT => PlayerGameState.FORFEIT,
        _ => throw new ArgumentOutOfRangeException()
    };
    
    #endregion
}
