/*
 * Holds the header of a game file: the dictionary version text, game settings, joker flag and
 * vocabulary level. It is filled either by the full constructor or by the empty one followed by
 * the setters. IsFirstLineValid checks a first line made of a version and an optional part after
 * '/', and ToString writes the header as two lines whose fields are joined by GAME_MODE_SEPARATOR.
 */
using TalreLia.game;
using System;
using TalreLia.utils;

namespace TalreLia.drivengame
{
    public sealed class GameFileHeader
    {
        public const char GAME_MODE_SEPARATOR = '/';
        /// <summary>
        /// Keeps ADULT when the empty constructor is used and SetVocLevel is never called.
        /// </summary>
        public VocLevel VocLevel { get; private set; } = VocLevel.ADULT;

        public GameFileHeader(string odsVersion, GameSettings gameSettings, bool isJokerGame, VocLevel vocLevel)
        {
            OdsVersion = odsVersion;
            GameSettings = gameSettings;
            IsJokerGame = isJokerGame;
            VocLevel = vocLevel;
        }

        public GameFileHeader()
        {
        }

        public GameSettings GameSettings { get; private set; }
        public bool IsJokerGame { get; private set; }
        public string OdsVersion { get; private set; }

        public void SetGameSettings(GameSettings gameSettings, bool isJokerGame)
        {
            GameSettings = gameSettings;
            IsJokerGame = isJokerGame;
        }

        public void SetVocLevel(VocLevel vocLevel)
        {
            VocLevel = vocLevel;
        }

        public void SetOdsVersion(string odsVersion)
        {
            OdsVersion = odsVersion;
        }

        /// <summary>
        /// Valid when the text before the first '/' is two integers joined by '.' and there is at
        /// most one '/'. "8.2" and "8.2/X" pass, while "8/X", "8.x/X" and "8.2/X/Y" fail. A parse
        /// failure is swallowed and leaves the parts null, so it returns false rather than
        /// throwing.
        /// </summary>
        public static bool IsFirstLineValid(string line)
        {
            string[] split = line.Split(GAME_MODE_SEPARATOR);

            string[] odsVersionSplit = split[0].Split('.');
            int? odsVersionHead = null, odsVersionTail = null;
            if (odsVersionSplit.Length == 2)
            {
                try
                {
                    odsVersionHead = int.Parse(odsVersionSplit[0]);
                    odsVersionTail = int.Parse(odsVersionSplit[1]);
                }
                catch (Exception)
                {
                }
            }

            return odsVersionHead != null && odsVersionTail != null && split.Length <= 2;
        }

        public static string GetIsJokerGameDisplayName(bool isJokerGame)
        {
            return isJokerGame ? "Joker" : "Normal";
        }

        public override string ToString()
        {
            // GameSettings must be set first: after the empty constructor without SetGameSettings,
            // this line dereferences null.
            string line2 = GameSettings.GetDisplayName(false, false) + GAME_MODE_SEPARATOR + GetIsJokerGameDisplayName(IsJokerGame);
            return OdsVersion + GAME_MODE_SEPARATOR + VocLevelHelper.GetDisplayName(VocLevel, false) +
                   "\n" + line2 + GAME_MODE_SEPARATOR + GameSettings.ScrabbleBonusValues.ToFileString(
                       GameSettings.MaxPlayedLettersNumber);
        }
    }
}
