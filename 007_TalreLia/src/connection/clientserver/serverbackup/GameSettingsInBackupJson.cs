/*
 * Reads saved game settings under French JSON keys and turns them into a GameSettings object. Two
 * subclasses share these fields: one adds the initial and current letter bags, the other adds the
 * saved rounds keyed by number.
 */
using System;
using System.Collections.Generic;
using TalreLia.game;
using TalreLia.utils;

namespace TalreLia.connection.clientserver.serverbackup;

[Serializable]
public class GameSettingsInBackupJson
{
    [Newtonsoft.Json.JsonConstructor]
    public GameSettingsInBackupJson(bool isJokerGame, int maxPlayedLettersNumber, int pulledLetterNumber, int odsNum, Dictionary<int,int> bonusValues)
    {
        IsJokerGame = isJokerGame;
        MaxPlayedLettersNumber = maxPlayedLettersNumber;
        PulledLetterNumber = pulledLetterNumber;
        OdsNum = odsNum;
        ScrabbleBonusValues = bonusValues;
    }

    #region Serialized fields

    [Newtonsoft.Json.JsonProperty("joker")]
    public bool IsJokerGame { get; set; }
    
    [Newtonsoft.Json.JsonProperty("nb_jouees")]
    public int MaxPlayedLettersNumber { get; set; }

    [Newtonsoft.Json.JsonProperty("nb_tirees")]
    public int PulledLetterNumber { get; set; }

    [Newtonsoft.Json.JsonProperty("ods")]
    public int OdsNum { get; set; }

    [Newtonsoft.Json.JsonProperty("primes")]
    public Dictionary<int, int> ScrabbleBonusValues { get; set; }

    /// <summary>
    /// Builds a new GameSettings on each read from the pulled count, the maximum played count and
    /// the converted bonus values; the joker flag and the ODS number are not passed in. The utils
    /// prefix is needed because inside this class the bare name ScrabbleBonusValues means the
    /// property.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public GameSettings GameSettings => new GameSettings(PulledLetterNumber, MaxPlayedLettersNumber, utils.ScrabbleBonusValues.BuildFromSimplifiedValues(ScrabbleBonusValues));

    #endregion
}

[Serializable]
public class GameSettingsOutBackupJson : GameSettingsInBackupJson
{
    [Newtonsoft.Json.JsonConstructor]
    public GameSettingsOutBackupJson(bool isJokerGame, int maxPlayedLettersNumber, int pulledLetterNumber, int odsNum, Dictionary<int,int> bonusValues, string baseLettersPull, string lettersPull) : base(isJokerGame, maxPlayedLettersNumber, pulledLetterNumber, odsNum, bonusValues)
    {
        BaseLettersPull = baseLettersPull;
        LettersPull = lettersPull;
    }

    #region Serialized fields

    [Newtonsoft.Json.JsonProperty("sac_initial")]
    public string BaseLettersPull { get; set; }

    [Newtonsoft.Json.JsonProperty("sac")]
    public string LettersPull { get; set; }

    #endregion
}

[Serializable]
public class GameWithRoundSettingsBackupJson : GameSettingsInBackupJson
{
    [Newtonsoft.Json.JsonConstructor]
    public GameWithRoundSettingsBackupJson(bool isJokerGame, int maxPlayedLettersNumber, int pulledLetterNumber, int odsNum, Dictionary<int,int> bonusValues, Dictionary<int, GameRoundInBackupJson> rounds) : base(isJokerGame, maxPlayedLettersNumber, pulledLetterNumber, odsNum, bonusValues)
    {
        Rounds = rounds;
    }

    #region Serialized fields

    /// <summary>
    /// Has only a getter, so the constructor is the only place it is set.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("coups")] 
    public Dictionary<int, GameRoundInBackupJson> Rounds { get; }

    #endregion
}
