/*
 * Bundles a GameSettings value, the joker flag and the ods number into one immutable JSON value.
 * It can be built from JSON or from a backup record, and Corresponds compares two instances.
 */
using TalreLia.tools;
using TalreLia.utils;
using System;

namespace TalreLia.connection.clientserver
{
    [System.Serializable]
    public class GlobalGameSettings
    {
        [Newtonsoft.Json.JsonConstructor]
        public GlobalGameSettings(game.GameSettings gameSettings, bool isJokerGame, int odsNum)
        {
            GameSettings = gameSettings;
            IsJokerGame = isJokerGame;
            OdsNum = odsNum;

        }

        /// <summary>
        /// Copies the three values out of a backup record, so that settings read from a backup
        /// compare the same way as settings read from JSON.
        /// </summary>
        public GlobalGameSettings(serverbackup.GameSettingsInBackupJson gameSettingsJson)
            : this(gameSettingsJson.GameSettings, gameSettingsJson.IsJokerGame, gameSettingsJson.OdsNum)
        {
        }

        [Newtonsoft.Json.JsonProperty("settings")]
        public game.GameSettings GameSettings { get; }

        [Newtonsoft.Json.JsonProperty("joker")]
        public bool IsJokerGame { get; }

        [Newtonsoft.Json.JsonProperty("ods")]
        public int OdsNum { get; }

        /// <summary>
        /// Checks the three values in turn and returns false at the first mismatch. GameSettings is
        /// compared through its two-argument Equals with true, so it follows whatever that overload
        /// does rather than plain equality. A null argument throws when its GameSettings is read.
        /// </summary>
        public virtual bool Corresponds(GlobalGameSettings otherGameSettings)
        {
            if (!GameSettings.Equals(otherGameSettings.GameSettings, true))
            {
                return false;
            }
            if (IsJokerGame != otherGameSettings.IsJokerGame)
            {
                return false;
            }
            if (OdsNum != otherGameSettings.OdsNum)
            {
                return false;
            }

            return true;
        }
    }
}
