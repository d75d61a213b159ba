/*
 * Turns a bot level, on either the local or the online side, into fixed per-level data, and parses
 * bot ids and room names back into levels. Local tables cover levels 1 to 4 and online tables
 * cover levels 1 to 6. Each public getter with an isLocal flag only forwards to the matching
 * private switch. In every switch, the default branch calls AssertTool and then returns a fallback
 * value (null, ADULT, 0, 1200 or the classic settings). A separate helper gives French labels for
 * matchmaking game types.
 */
using TalreLia.game;
using TalreLia.pages;
using TalreLia.utils;
using TalreLia.tools;
using System;
using System.Collections.Generic;

namespace TalreLia.connection.clientserver
{
    /// <summary>
    /// Gives the user-facing French label for each matchmaking game type.
    /// </summary>
    public static class MatchmakingGameTypeHelper
    {
        public static string GetDisplayName(MatchmakingGameType gameType)
        {
            switch (gameType)
            {
                case MatchmakingGameType.NORMAL:
                    return "Normale";
                case MatchmakingGameType.ORIGINAL:
                    return "Originale";
                case MatchmakingGameType.INDIFFERENT:
                    return "Indifférent";
                default:
                    // An enum value outside the three handled ones throws
                    // ArgumentOutOfRangeException instead of returning a label.
                    throw new ArgumentOutOfRangeException(nameof(gameType), gameType, null);
            }
        }

    }

    public static class OnlineBotHelper
    {
        /// <summary>
        /// "locbot" contains "bot", so an id that matches the local prefix also matches the online
        /// one. For that reason, every check that must tell them apart tests the local prefix
        /// first.
        /// </summary>
        private const string ONLINE_BOT_BASE_ID = "bot";
        private const string LOCAL_BOT_BASE_ID = "locbot";

        /// <summary>
        /// Appends the level to the prefix: (true, 3) gives "locbot3" and (false, 5) gives "bot5".
        /// A level below 1 is reported to AssertTool, but an id such as "bot0" is still built and
        /// returned.
        /// </summary>
        public static string GetBotId(bool isLocal, int botLevel)
        {
            if (botLevel < 1)
            {
                AssertTool.ShouldNotBeCalled();
            }
            return (isLocal ? LOCAL_BOT_BASE_ID : ONLINE_BOT_BASE_ID) + botLevel;
        }

        /// <summary>
        /// Reverses GetBotId by cutting the prefix length from the start and parsing the rest. The
        /// local prefix is tested first: "locbot3" tested as online would give Substring(3) =
        /// "bot3", which fails to parse. Because the cut is from index 0, the prefix must lead the
        /// id: "xbot2" gives "t2" and so 0.
        /// </summary>
        public static int GetBotLevel(string botId)
        {
            string countString = null;
            if (botId.Contains(LOCAL_BOT_BASE_ID))
            {
                countString = botId.Substring(LOCAL_BOT_BASE_ID.Length);
            }
            else if (botId.Contains(ONLINE_BOT_BASE_ID))
            {
                countString = botId.Substring(ONLINE_BOT_BASE_ID.Length);
            }
            // countString is null when neither prefix was found and empty for a bare "bot". Both
            // cases, and any non-numeric tail, give 0.
            if (!string.IsNullOrEmpty(countString) && int.TryParse(countString, out int number))
            {
                return number;
            }

            return 0;
        }

        public static string GetBotName(bool isLocal, int botLevel)
        {
            return isLocal ? GetLocalBotName(botLevel) : GetOnlineBotName(botLevel);
        }

        /// <summary>
        /// Online bot names for levels 1 to 6. Any other level goes to AssertTool.ShouldNotBeCalled
        /// and yields null.
        /// </summary>
        private static string GetOnlineBotName(int botLevel)
        {

            switch (botLevel)
            {
                case 1:
                    return "Robby";
                case 2:
                    return "Astro";
                case 3:
                    return "Ava";
                case 4:
                    return "Maria";
                case 5:
                    return "HAL";
                case 6:
                    return "Ash";
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }

        }

        /// <summary>
        /// Local bot names for levels 1 to 4. They are the same labels that GetLocalBotRoomName
        /// returns.
        /// </summary>
        private static string GetLocalBotName(int botLevel)
        {

            switch (botLevel)
            {
                case 1:
                    return "Débutant";
                case 2:
                    return "Intermédiaire";
                case 3:
                    return "Confirmé";
                case 4:
                    return "Champion";
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }

        }

        /// <summary>
        /// Derives both the side and the level from the id. A non-bot id gives level 0, which lands
        /// in the default branch of the name switch.
        /// </summary>
        public static string GetBotName(string botId)
        {
            return GetBotName(IsLocal(botId), GetBotLevel(botId));
        }

        /// <summary>
        /// Matches "locbot" anywhere in the id, not only as a prefix.
        /// </summary>
        private static bool IsLocal(string botId)
        {
            return botId.Contains(LOCAL_BOT_BASE_ID);
        }

        /// <summary>
        /// True only when the id parses to a level of 1 or more, so "bot0", "botX" and ordinary
        /// player ids are all false.
        /// </summary>
        public static bool IsBot(string playerId)
        {
            return GetBotLevel(playerId) > 0;
        }

        public static string GetBotRoomName(bool isLocal, int botLevel)
        {
            return isLocal ? GetLocalBotRoomName(botLevel) : GetOnlineBotRoomName(botLevel);
        }

        /// <summary>
        /// Online room names for levels 1 to 6. Other levels go to AssertTool.NotImplemented and
        /// yield null.
        /// </summary>
        private static string GetOnlineBotRoomName(int botLevel)
        {
            switch (botLevel)
            {
                case 1:
                    return "Planète interdite";
                case 2:
                    return "Planète bleue";
                case 3:
                    return "Ex Machina";
                case 4:
                    return "Metropolis";
                case 5:
                    return "Discovery One";
                case 6:
                    return "Nostromo";
                default:
                    AssertTool.NotImplemented();
                    return null;
            }
        }

        private static string GetLocalBotRoomName(int botLevel)
        {

            switch (botLevel)
            {
                case 1:
                    return "Débutant";
                case 2:
                    return "Intermédiaire";
                case 3:
                    return "Confirmé";
                case 4:
                    return "Champion";
                default:
                    AssertTool.NotImplemented();
                    return null;
            }

        }

        /// <summary>
        /// Linear search from level 1 up to the maximum held by BasePage.Connector, using
        /// case-sensitive string equality. It returns the first matching level, or 0 when none
        /// matches. For example, (true, "Confirmé") returns 3. The bound comes from the connector,
        /// not from GetMaxBotLevel, so it has to stay within the levels these switches handle.
        /// </summary>
        public static int GetBotLevelFromRoomName(bool isLocal, string roomName)
        {
            int maxLevel = isLocal ? BasePage.Connector.MaxLocalBotLevel : BasePage.Connector.MaxOnlineBotLevel;
            for (int i = 1; i <= maxLevel; i++)
            {
                if (GetBotRoomName(isLocal, i).Equals(roomName))
                {
                    return i;
                }
            }

            return 0;
        }

        public static VocLevel GetBotVocLevel(bool isLocal, int botLevel)
        {
            return isLocal ? GetLocalBotVocLevel(botLevel) : GetOnlineBotVocLevel(botLevel);
        }

        /// <summary>
        /// Online levels 1 and 3 use TEENAGER, level 2 uses CHILD, and levels 4 to 6 use ADULT.
        /// Unknown levels fall back to ADULT after AssertTool.
        /// </summary>
        private static VocLevel GetOnlineBotVocLevel(int botLevel)
        {

            switch (botLevel)
            {
                case 1:
                    return VocLevel.TEENAGER;
                case 2:
                    return VocLevel.CHILD;
                case 3:
                    return VocLevel.TEENAGER;
                case 4:
                case 5:
                case 6:
                    return VocLevel.ADULT;
                default:
                    AssertTool.NotImplemented();
                    return VocLevel.ADULT;
            }

        }

        /// <summary>
        /// Local vocabulary rises with level: CHILD, then TEENAGER, then ADULT for levels 3 and 4.
        /// </summary>
        private static VocLevel GetLocalBotVocLevel(int botLevel)
        {

            switch (botLevel)
            {
                case 1:
                    return VocLevel.CHILD;
                case 2:
                    return VocLevel.TEENAGER;
                case 3:
                case 4:
                    return VocLevel.ADULT;
                default:
                    AssertTool.NotImplemented();
                    return VocLevel.ADULT;
            }

        }

        public static int GetBotWordLevel(bool isLocal, int botLevel)
        {
            return isLocal ? GetLocalBotWordLevel(botLevel) : GetOnlineBotWordLevel(botLevel);
        }

        /// <summary>
        /// Local word level is 1 for level 3 and 0 for levels 1, 2 and 4.
        /// </summary>
        private static int GetLocalBotWordLevel(int botLevel)
        {

            switch (botLevel)
            {
                case 1:
                case 2:
                    return 0;
                case 3:
                    return 1;
                case 4:
                    return 0;
                default:
                    AssertTool.NotImplemented();
                    return 0;
            }

        }

        /// <summary>
        /// Online word level is 3 for level 1, 1 for level 4, and 0 for every other listed level.
        /// </summary>
        private static int GetOnlineBotWordLevel(int botLevel)
        {

            switch (botLevel)
            {
                case 1:
                    return 3;
                case 2:
                case 3:
                    return 0;
                case 4:
                    return 1;
                case 5:
                case 6:
                    return 0;
                default:
                    AssertTool.NotImplemented();
                    return 0;
            }

        }

        /// <summary>
        /// Levels 1 and 2 on either side take the first and second entries of playerColors, so the
        /// list must hold at least that many entries for those levels. Higher levels parse fixed
        /// ARGB strings with Color.FromArgb. Unknown levels return null, hence the nullable type.
        /// </summary>
        public static Color? GetBotColor(bool isLocal, int botLevel, IReadOnlyList<Color> playerColors)
        {
            return isLocal ? GetLocalBotColor(botLevel, playerColors) : GetOnlineBotColor(botLevel, playerColors);
        }

        private static Color? GetLocalBotColor(int botLevel, IReadOnlyList<Color> playerColors)
        {

            switch (botLevel)
            {
                case 1:
                    return playerColors[0];
                case 2:
                    return playerColors[1];
                case 3:
                    return Color.FromArgb("#B53D19");
                case 4:
                    return Color.FromArgb("#000000");
                default:
                    AssertTool.NotImplemented();
                    return null;
            }

        }

        /// <summary>
        /// Case 5 is listed before case 4. The order of case labels does not change which branch
        /// matches.
        /// </summary>
        private static Color? GetOnlineBotColor(int botLevel, IReadOnlyList<Color> playerColors)
        {

            switch (botLevel)
            {
                case 1:
                    return playerColors[0];
                case 2:
                    return playerColors[1];
                case 3:
                    return Color.FromArgb("#FF6A00");
                case 5:
                    return Color.FromArgb("#B53D19");
                case 4:
                    return Color.FromArgb("#8E6941");
                case 6:
                    return Color.FromArgb("#000000");
                default:
                    AssertTool.NotImplemented();
                    return null;
            }

        }

        /// <summary>
        /// Series letter for local levels 1 to 4; there is no online counterpart. Unknown levels
        /// yield null after AssertTool.
        /// </summary>
        public static string GetLocalBotSeries(int botLevel)
        {

            switch (botLevel)
            {
                case 1:
                    return "C";
                case 2:
                    return "B";
                case 3:
                    return "A";
                case 4:
                    return "J";
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }

        }

        /// <summary>
        /// Hard-coded to match the size of the local and online switch tables in this class.
        /// </summary>
        public static int GetMaxBotLevel(bool isLocal)
        {

            return isLocal ? 4 : 6;
        }

        /// <summary>
        /// Each value is written as minutes times 60, and it shrinks as the level rises. For
        /// example, local level 4 gives 420 and online level 6 gives 180.
        /// </summary>
        public static int GetBotTime(bool isLocal, int botLevel)
        {
            return isLocal ? GetLocalBotTime(botLevel) : GetOnlineBotTime(botLevel);
        }

        private static int GetLocalBotTime(int botLevel)
        {

            switch (botLevel)
            {
                case 1:
                    return 20 * 60;
                case 2:
                    return 15 * 60;
                case 3:
                    return 12 * 60;
                case 4:
                    return 7 * 60;
                default:
                    AssertTool.ShouldNotBeCalled();
                    // Unknown levels fall back to 1200, the same value as local level 1.
                    return 20 * 60;
            }

        }

        private static int GetOnlineBotTime(int botLevel)
        {

            switch (botLevel)
            {
                case 1:
                    return 30 * 60;
                case 2:
                    return 20 * 60;
                case 3:
                    return 15 * 60;
                case 4:
                    return 12 * 60;
                case 5:
                    return 7 * 60;
                case 6:
                    return 3 * 60;
                default:
                    AssertTool.ShouldNotBeCalled();
                    // The online fallback is also 1200, which here matches online level 2 rather
                    // than level 1.
                    return 20 * 60;
            }

        }

        /// <summary>
        /// Every local and online level uses GameSettings.DefaultClassicValue, except online level
        /// 6. Unknown levels get the classic value too, after AssertTool.
        /// </summary>
        public static GameSettings GetBotGameSettings(bool isLocal, int botLevel)
        {
            return isLocal ? GetLocalBotGameSettings(botLevel) : GetOnlineBotGameSettings(botLevel);
        }

        private static GameSettings GetLocalBotGameSettings(int botLevel)
        {

            switch (botLevel)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    return GameSettings.DefaultClassicValue;
                default:
                    AssertTool.ShouldNotBeCalled();
                    return GameSettings.DefaultClassicValue;
            }

        }

        private static GameSettings GetOnlineBotGameSettings(int botLevel)
        {

            switch (botLevel)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    return GameSettings.DefaultClassicValue;
                case 6:
                    // Online level 6 alone builds its own settings from 8, 7 and
                    // ScrabbleBonusValues.DefaultAllBonusValue.
                    return new GameSettings(8, 7, ScrabbleBonusValues.DefaultAllBonusValue);
                default:
                    AssertTool.ShouldNotBeCalled();
                    return GameSettings.DefaultClassicValue;
            }

        }
    }
}
