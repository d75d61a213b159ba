/*
 * Holds the saved state of a game in progress, under French JSON keys: the player index, the
 * additional-minute flag, the round number, the letter bags, the time spent in the round and who
 * is asking to cancel. Json.NET rebuilds it through the five-argument constructor, and the longer
 * constructor adds the two Classic-only fields.
 */
using System;

namespace TalreLia.connection.clientserver.serverbackup;

[Serializable]
public class GameContextBackupJson
{
    /// <summary>
    /// Used by Json.NET. It does not set BaseLettersPull or PlayerAskingForCancelIndex, so through
    /// this path they stay null and -1 unless filled in some other way.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public GameContextBackupJson(int playerIndex, bool hasAdditionalMinuteBeenTriggered, int roundNum, string lettersPull, int roundTimeSpentMs)
    {
        PlayerIndex = playerIndex;
        HasAdditionalMinuteBeenTriggered = hasAdditionalMinuteBeenTriggered;
        RoundNum = roundNum;
        LettersPull = lettersPull;
        RoundTimeSpentMs = roundTimeSpentMs;
    }
    
    /// <summary>
    /// Classic's form: the initial pull and the index of the player asking to cancel (-1: nobody).
    /// </summary>
    public GameContextBackupJson(int playerIndex, bool hasAdditionalMinuteBeenTriggered, int roundNum, string lettersPull, string baseLettersPull, int roundTimeSpentMs, int playerAskingForCancelIndex)
        : this(playerIndex, hasAdditionalMinuteBeenTriggered, roundNum, lettersPull, roundTimeSpentMs)
    {
        BaseLettersPull = baseLettersPull;
        PlayerAskingForCancelIndex = playerAskingForCancelIndex;
    }

    #region Serialized fields

    [Newtonsoft.Json.JsonProperty("index_joueur")]
    public int PlayerIndex { get; set; }

    [Newtonsoft.Json.JsonProperty("minute_additionnelle")]
    public bool HasAdditionalMinuteBeenTriggered { get; set; }

    [Newtonsoft.Json.JsonProperty("numero_coup")]
    public int RoundNum { get; set; }

    [Newtonsoft.Json.JsonProperty("sac")]
    public string LettersPull { get; set; }
    
    [Newtonsoft.Json.JsonProperty("sac_initial")]
    public string BaseLettersPull { get; set; }

    [Newtonsoft.Json.JsonProperty("temps")]
    public int RoundTimeSpentMs { get; set; }

    /// <summary>
    /// -1 stands for nobody asking; the seven-argument constructor overwrites it.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("index_joueur_annulation")]
    public int PlayerAskingForCancelIndex { get; set; } = -1;
    
    #endregion
}
