/*
 * Defines the JSON form of match settings kept in backups, with Newtonsoft attributes mapping each
 * property to a French key. The abstract base holds the dictionary-consultation and ranked flags.
 * One subclass adds delayed-game flags and the other adds live-room options. Each subclass
 * rebuilds a fresh settings object from its stored values through a ClassicSettings getter that
 * JSON ignores. The generic Cs parameter binds each backup type to its settings type, which
 * RetrievedBaseClassicMatchInfo relies on in its constraints.
 */
using Newtonsoft.Json;
using System;

namespace Classic.connection.serverbackup
{
    //structure de la table de sauvegarde des settings du match

    [System.Serializable]
    public abstract class MatchBaseSettingsBackupJson<Cs> where Cs : ClassicBaseSettings
    {
        [JsonConstructor]
        public MatchBaseSettingsBackupJson(bool canConsultDictionary, bool isRanked)
        {
            CanConsultDictionary = canConsultDictionary;
            IsRanked = isRanked;
        }

        [JsonProperty("consultation_ods")]
        public bool CanConsultDictionary { get; set; }
        [JsonProperty("ELO")]
        public bool IsRanked { get; set; }

        /// <summary>
        /// Excluded from JSON, so the settings object is derived from the stored flags and is never
        /// serialized; each read builds a new instance.
        /// </summary>
        [JsonIgnore]
        public abstract Cs ClassicSettings { get; }
    }

    [System.Serializable]
    public class MatchDgSettingsBackupJson : MatchBaseSettingsBackupJson<ClassicDgSettings>
    {
        [JsonConstructor]
        public MatchDgSettingsBackupJson(bool canConsultDictionary, bool isRanked, bool isMatchmaking) : base(
            canConsultDictionary, isRanked)
        {
            // Every instance built through this constructor starts as a delayed game, because no
            // constructor parameter carries this flag.
            IsDelayedGame = true;
            IsMatchmaking = isMatchmaking;
        }

        [JsonProperty("matchmaking")]
        public bool IsMatchmaking { get; set; }
        [JsonProperty("differe")]
        public bool IsDelayedGame { get; set; }

        [JsonIgnore]
        public override ClassicDgSettings ClassicSettings => new ClassicDgSettings(CanConsultDictionary, IsRanked, IsMatchmaking, false, false);
    }

    [System.Serializable]
    public class MatchSettingsBackupJson : MatchBaseSettingsBackupJson<ClassicSettings>
    {

        [JsonConstructor]
        public MatchSettingsBackupJson(string roomName, int contestPenaltyPoints, int additionalMinutePenaltyPoints,
            bool canConsultDictionary, int? time, bool isContestManual, bool isAdditionalMinuteEnabled, bool playInTeam,
            bool isRoomPrivate, bool isRanked, bool instantPlay, bool isSpecMode) : base(canConsultDictionary, isRanked)
        {
            RoomName = roomName;
            ContestPenaltyPoints = contestPenaltyPoints;
            AdditionalMinutePenaltyPoints = additionalMinutePenaltyPoints;
            Time = time;
            IsContestManual = isContestManual;
            IsAdditionalMinuteEnabled = isAdditionalMinuteEnabled;
            PlayInTeam = playInTeam;
            IsRoomPrivate = isRoomPrivate;
            InstantPlay = instantPlay;
            IsSpecMode = isSpecMode;
        }

        
        [JsonProperty("nom")]
        public string RoomName { get; set; }
        [JsonProperty("penalite_conteste")]
        public int ContestPenaltyPoints { get; set; }
        [JsonProperty("penalite_minute")]
        public int AdditionalMinutePenaltyPoints { get; set; }
        /// <summary>
        /// Nullable; a null Time means the match has no time settings, as TimeSettings shows.
        /// </summary>
        [JsonProperty("temps")]
        public int? Time { get; set; }
        [JsonProperty("contestation_manuelle")]
        public bool IsContestManual { get; set; }
        [JsonProperty("minute_additionnelle")]
        public bool IsAdditionalMinuteEnabled { get; set; }
        [JsonProperty("par_equipes")]
        public bool PlayInTeam { get; set; }
        [JsonProperty("prive")]
        public bool IsRoomPrivate { get; set; }
        [JsonProperty("jeu_immediat")]
        public bool InstantPlay { get; set; }
        [JsonProperty("spectateur")]
        public bool IsSpecMode { get; set; }

        [JsonIgnore]
        public Classic.game.ClassicTimeSettings TimeSettings => Time != null ? new Classic.game.ClassicTimeSettings(Time.Value, true) : null;

        [JsonIgnore]
        public override ClassicSettings ClassicSettings => new ClassicSettings(!IsRoomPrivate,
            PlayInTeam, IsAdditionalMinuteEnabled, AdditionalMinutePenaltyPoints, IsContestManual,
            ContestPenaltyPoints, CanConsultDictionary, IsRanked, InstantPlay);
    }
}
