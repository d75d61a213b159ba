/*
 * Holds one matchmaking search outcome, chosen by constructor: an error message, a list of
 * available game settings, or a match to join. The two properties not set by the chosen
 * constructor stay null.
 */
using System.Collections.Generic;

using TalreLia.connection.clientserver;
using TalreLia.connection.clientserver.serverbackup;

namespace Classic.connection.serverbackup
{
    public class FindMatchmakingGameResult
    {
        public FindMatchmakingGameResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public FindMatchmakingGameResult(IEnumerable<GlobalGameSettings> matchmakingGameSettings)
        {
            AvailableGameSettings = matchmakingGameSettings;
        }

        public FindMatchmakingGameResult(RetrievedDgClassicMatchInfo<GameWithRoundSettingsBackupJson> match)
        {
            MatchToJoin = match;
        }

        public string ErrorMessage { get; }
        public IEnumerable<GlobalGameSettings> AvailableGameSettings { get; }
        public RetrievedDgClassicMatchInfo<GameWithRoundSettingsBackupJson> MatchToJoin { get; }
        
        /// <summary>
        /// True only for the match constructor given a non-null match.
        /// </summary>
        public bool HasMatchBeenFound => MatchToJoin != null;

        /// <summary>
        /// True when there is neither an error nor a match, so the list constructor gives true even
        /// when passed a null list.
        /// </summary>
        public bool HasMatchsListBeenRetrieved => ErrorMessage == null && ! HasMatchBeenFound;
    }
}
