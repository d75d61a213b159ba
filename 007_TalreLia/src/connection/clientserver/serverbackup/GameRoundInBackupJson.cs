/*
 * Describes one saved round of a game, under French JSON keys, as read back from a backup. The
 * contest state is stored as a raw int, and ContestState maps it onto the game's ContestState enum
 * through a private enum that fixes what each stored number means.
 */
using System;
using TalreLia.utils;
using Newtonsoft.Json;

namespace TalreLia.connection.clientserver.serverbackup;

[Serializable]
public class GameRoundInBackupJson
{
    [JsonConstructor]
    public GameRoundInBackupJson(int playerIndex, string startDate, string handLetters, string switchedLetters, int contestStateInt, string word, string position, int score, bool isScrabble, int timeMs, int[] lettersOnBoardYetIndices, string[] invalidWords, bool hasTimeExpired, bool additionalMinuteTriggered)
    {
        PlayerIndex = playerIndex;
        StartDate = startDate;
        HandLetters = handLetters;
        SwitchedLetters = switchedLetters;
        ContestStateInt = contestStateInt;
        Word = word;
        Position = position;
        Score = score;
        IsScrabble = isScrabble;
        TimeMs = timeMs;
        LettersOnBoardYetIndices = lettersOnBoardYetIndices;
        InvalidWords = invalidWords;
        HasTimeExpired = hasTimeExpired;
        AdditionalMinuteTriggered = additionalMinuteTriggered;
    }
    
    #region Serialized fields

    [JsonProperty("index_joueur")]
    public int PlayerIndex { get; set; }

    [JsonProperty("debut")]
    public string StartDate { get; set; }

    [JsonProperty("chevalet")]
    public string HandLetters { get; set; }

    [JsonProperty("echange")]
    public string SwitchedLetters { get; set; }
    
    [JsonProperty("conteste")]
    public int ContestStateInt { get; set; }

    /// <summary>
    /// Maps the stored number on each read. 0 and 1 keep their meaning, 2 and 3 both become
    /// CONTESTED so the right-or-wrong outcome is lost, and 4 becomes NOT_CONTESTED. For example,
    /// "conteste": 3 gives CONTESTED. Any other number throws ArgumentOutOfRangeException only when
    /// this property is read, not when the JSON is loaded.
    /// </summary>
    [JsonIgnore]
    public ContestState ContestState {
        get
        {
            return (ContestStateIn) ContestStateInt switch
            {
                ContestStateIn.CANT_BE_CONTESTED => ContestState.CANT_BE_CONTESTED,
                ContestStateIn.CAN_BE_CONTESTED => ContestState.CAN_BE_CONTESTED,
                ContestStateIn.RIGHTLY_CONTESTED => ContestState.CONTESTED,
                ContestStateIn.WRONGLY_CONTESTED => ContestState.CONTESTED,
                ContestStateIn.NOT_CONTESTED => ContestState.NOT_CONTESTED,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }

    [JsonProperty("mot")]
    public string Word { get; set; }

    [JsonProperty("ref")]
    public string Position { get; set; }

    [JsonProperty("score")]
    public int Score { get; set; }

    [JsonProperty("scrabble")]
    public bool IsScrabble { get; set; }

    [JsonProperty("temps")]
    public int TimeMs { get; set; }

    [JsonProperty("appuis")]
    public int[] LettersOnBoardYetIndices { get; set; }

    [JsonProperty("invalide")]
    public string[] InvalidWords { get; set; }
    
    [JsonProperty("minute_additionnelle")]
    public bool AdditionalMinuteTriggered { get; set; }

    [JsonProperty("temps_expire")]
    public bool HasTimeExpired { get; set; }

    #endregion

    /// <summary>
    /// These numbers are the stored format; changing them changes how every saved round is read.
    /// </summary>
    private enum ContestStateIn
    {
        CANT_BE_CONTESTED = 0,
        CAN_BE_CONTESTED = 1,
        RIGHTLY_CONTESTED = 2,
        WRONGLY_CONTESTED = 3,
        NOT_CONTESTED = 4
    }
}
