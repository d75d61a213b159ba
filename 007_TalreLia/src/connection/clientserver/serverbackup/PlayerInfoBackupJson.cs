/*
 * Represents saved player records under French JSON keys, split by account kind. The abstract base
 * holds the colour and the hand letters. NewInstance picks the subclass from the id, testing for a
 * bot before testing for a licencié, and BuildPlayerInfoIn lets that same kind build the fuller
 * record with names, state, team and forfeit round. Id, IsBot and IsLicencie come from the
 * subclass, not from JSON.
 */
using System;

namespace TalreLia.connection.clientserver.serverbackup;

[Serializable]
public abstract class PlayerInfoBackupJson
{
    /// <summary>
    /// The id is kept by each subclass under its own key: "licence", "login" or "bot".
    /// </summary>
    protected PlayerInfoBackupJson(string hexaColor, string handLetters)
    {
        HexaColor = hexaColor;
        HandLetters = handLetters;
    }
    
    #region Serialized fields

    [Newtonsoft.Json.JsonProperty("couleur")] 
    public string HexaColor { get; set; }
    
    [Newtonsoft.Json.JsonProperty("chevalet")]
    public string HandLetters { get; set; }
    
    #endregion

    /// <summary>
    /// The record kind follows the id: a bot, a licencié or a not-licencié account.
    /// </summary>
    public static PlayerInfoBackupJson NewInstance(string playerId, string hexaColor, string handLetters) =>
        OnlineBotHelper.IsBot(playerId) ? new BotPlayerInfoBackupJson(playerId, hexaColor, handLetters)
        : OnlinePlayer.IsPlayerLicencie(playerId) ? new LicenciePlayerInfoBackupJson(playerId, hexaColor, handLetters)
        : new NotLicenciePlayerInfoBackupJson(playerId, hexaColor, handLetters);

    /// <summary>
    /// The full record (names, state, team, forfeit round) for the same player.
    /// </summary>
    public abstract PlayerInfoInBackupJson BuildPlayerInfoIn(string firstName, string lastName, int playerStateInt, int teamId, int forfeitRoundNum);
}

/// <summary>
/// Adds the names, state, team and forfeit round. Id is abstract, and IsBot and IsLicencie default
/// to false so that subclasses can override them.
/// </summary>
public abstract class PlayerInfoInBackupJson : PlayerInfoBackupJson
{
    protected PlayerInfoInBackupJson(string hexaColor, string handLetters, string firstName, string lastName, int playerStateInt, int teamId, int forfeitRoundNum) : base(hexaColor, handLetters)
    {
        FirstName = firstName;
        LastName = lastName;
        PlayerStateInt = playerStateInt;
        TeamId = teamId;
        ForfeitRoundNum = forfeitRoundNum;
    }

    [Newtonsoft.Json.JsonIgnore]
    public abstract string Id { get; }

    [Newtonsoft.Json.JsonIgnore]
    public virtual bool IsBot => false;

    [Newtonsoft.Json.JsonIgnore]
    public virtual bool IsLicencie => false;

    #region Serialized fields

    [Newtonsoft.Json.JsonProperty("prenom")] 
    public string FirstName { get; set; }

    [Newtonsoft.Json.JsonProperty("nom")] 
    public string LastName { get; set; }

    /// <summary>
    /// Shortens the first name to its initial: first name "Abc" and last name "Def" give "A. Def".
    /// A null or empty first name gives the last name alone.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public string TruncatedName => string.IsNullOrEmpty(FirstName) ? LastName : FirstName[0] + ". " + LastName;
    
    [Newtonsoft.Json.JsonProperty("abandon_coup")] 
    public int ForfeitRoundNum  { get; set; }

    [Newtonsoft.Json.JsonProperty("id_equipe")] 
    public int TeamId { get; set; }

    [Newtonsoft.Json.JsonProperty("etat")] 
    public int PlayerStateInt { get; set; }

    /// <summary>
    /// Maps the stored int through PlayerGameStateIn on each read: PLAYING becomes STARTED_GAME and
    /// DISCONNECTED becomes LEFT_ROOM. Any value outside the four cases throws
    /// ArgumentOutOfRangeException when the property is read.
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
