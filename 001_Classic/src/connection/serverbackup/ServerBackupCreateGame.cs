/*
 * Creates a live match on the backup service and, on the UI thread, either finishes creation in
 * the game room or hands the error to it. It also exposes the builders that turn settings, letters
 * and players into backup JSON objects, which ServerBackupCreateDgGame reuses. Run serializes the
 * match settings, game settings and ordered player list, then awaits ServerBackupTool.CreateGame
 * with the first two player ids.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Classic.game;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.connection.clientserver.serverbackup;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupCreateGame
    {
        /// <summary>
        /// This is the action name for the creation request and for failure reports; the Dg variant
        /// passes the same literal.
        /// </summary>
        public const string ACTION = "creer_match";
        
        public static async void Run(ClassicServer server, ClassicGameRoom gameRoom, string roomName, ClassicSettings settings,
            ClassicTimeSettings timeSettings,  bool isJokerGame, GameSettings gameSettings, int odsNum,
            ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> playersInfos, List<string> playersOrder,
            ConcurrentDictionary<string, HandLetters> playersHandLetters,
            IEnumerable<char> baseLettersPull, IEnumerable<char> lettersPull)
        {
            string matchSettingsStr = JsonConvert.SerializeObject(ServerBackupCreateGame.GetMatchSettings(roomName, settings, timeSettings));
            string gameSettingsStr = JsonConvert.SerializeObject(ServerBackupCreateGame.GetGameSettings(isJokerGame,
                gameSettings, odsNum, baseLettersPull, lettersPull));
            string playersInfoStr = JsonConvert.SerializeObject(ServerBackupCreateGame.GetPlayersInfoList(
                playersInfos, playersOrder, playersHandLetters));
            // playersOrder needs at least one entry. The second id is null when only one player is
            // listed.
            CreateMatchResponse result = await ServerBackupTool.CreateGame(ACTION, matchSettingsStr, gameSettingsStr,
                playersInfoStr, settings.IsRanked, playersOrder[0], playersOrder.Count > 1 ? playersOrder[1] : null,
                server.EnableRennetoServerBackup);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, settings.IsRanked, result));
        }

        /// <summary>
        /// Maps room and rule settings into the backup shape. The additional-minute penalty is sent
        /// as 0 when that option is disabled. The private flag is the negation of IsRoomPublic, and
        /// player time is null when timeSettings is null. The last argument is always false.
        /// </summary>
        public static MatchSettingsBackupJson GetMatchSettings(string roomName, ClassicSettings settings, ClassicTimeSettings timeSettings)
        {
            return new MatchSettingsBackupJson(roomName, settings.ContestPenaltyPoints,
                settings.IsAdditionalMinuteEnabled ? settings.AdditionalMinutePenaltyPoints : 0,
                settings.CanConsultDictionary, timeSettings?.PlayerTime, settings.IsContestManual,
                settings.IsAdditionalMinuteEnabled, settings.PlayInTeam, !settings.IsRoomPublic, settings.IsRanked,
                settings.InstantPlay, false);
        }

        /// <summary>
        /// The base pull is joined with blanks turned into question marks, or is empty when null.
        /// The current pull goes through LocalMatchTable.GetLettersPullStr. Bonus values are
        /// simplified against MaxPlayedLettersNumber. The result is a GameSettingsOutBackupJson
        /// returned as GameSettingsInBackupJson.
        /// </summary>
        public static GameSettingsInBackupJson GetGameSettings(bool isJokerGame, GameSettings gameSettings, int odsNum,
            IEnumerable<char> baseLettersPull, IEnumerable<char> lettersPull)
        {
            string pulledLettersStr = baseLettersPull == null
                ? ""
                : string.Join("", baseLettersPull).Replace(" ", "?");
            string lettersPullStr = LocalMatchTable.GetLettersPullStr(lettersPull);
            return new GameSettingsOutBackupJson(isJokerGame, gameSettings.MaxPlayedLettersNumber,
                gameSettings.PulledLettersNumber, odsNum,
                gameSettings.ScrabbleBonusValues.GetSimplifiedValues(gameSettings.MaxPlayedLettersNumber),
                pulledLettersStr, lettersPullStr);
        }

        /// <summary>
        /// Builds one entry per id in playersOrder, in that order, with the id, colour and
        /// question-mark hand. Each id must exist in both dictionaries, or the indexer throws
        /// KeyNotFoundException. Players absent from playersOrder are left out.
        /// </summary>
        public static List<PlayerInfoBackupJson> GetPlayersInfoList(
            ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> playersInfos, IEnumerable<string> playersOrder,
            ConcurrentDictionary<string, HandLetters> playersHandLetters)
        {
            var playersInfoList = new List<PlayerInfoBackupJson>();
            foreach (var playerId in playersOrder)
            {
                var player = playersInfos[playerId];
                var playerInfo =PlayerInfoBackupJson.NewInstance(player.Id, player.HexaColor,
                    playersHandLetters[player.Id].HandLettersStringQuestionMark);
                playersInfoList.Add(playerInfo);
            }
            return playersInfoList;
        }

        /// <summary>
        /// A null ErrorMessage means success. The room then receives the new match id and, for
        /// ranked matches only, the players' Elo. Otherwise the error is logged and passed to the
        /// room under ACTION.
        /// </summary>
        private static void OnPostExecute(ClassicServer server, ClassicGameRoom gameRoom, bool isRanked, CreateMatchResponse createMatchResponse)
        {
            if (createMatchResponse.ErrorMessage == null)
            {
                gameRoom.MatchCreationSuccessful(server, createMatchResponse.MatchId,
                    isRanked ? createMatchResponse.PlayersElo : null);
            }
            else
            {
                Logger.Log("ServerBackupCreateGame error : " + createMatchResponse.ErrorMessage);
                gameRoom.HandleBackupProblem(server, ACTION, createMatchResponse.ErrorMessage);
            }
        }
    }
}
