/*
 * Creates a Dg match on the backup service and, on the UI thread, either finishes creation in the
 * Dg room or reports the failure. Run builds three JSON payloads, reusing ServerBackupCreateGame's
 * game-settings and player-list builders, then awaits ServerBackupTool.CreateGame with the first
 * two ids in playersOrder. A failed request goes to the server's Dg handler, keyed by the first
 * player. An error the room returns after a successful creation is sent to that same player as an
 * ERROR_ANSWER message.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.connection.clientserver.serverbackup;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json;

namespace Classic.connection.serverbackup
{
    public static class ServerBackupCreateDgGame
    {
        public static async void Run(ClassicServer server, ClassicDgGameRoom gameRoom, ClassicDgSettings settings,
            bool isJokerGame, GameSettings gameSettings, int odsNum,
            ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> playersInfos, List<string> playersOrder,
            ConcurrentDictionary<string, HandLetters> playersHandLetters,
            IEnumerable<char> baseLettersPull, IEnumerable<char> lettersPull)
        {
            string matchSettingsStr = JsonConvert.SerializeObject(GetDgMatchSettings(settings));
            string gameSettingsStr = JsonConvert.SerializeObject(ServerBackupCreateGame.GetGameSettings(isJokerGame,
                gameSettings, odsNum, baseLettersPull, lettersPull));
            string playersInfoStr = JsonConvert.SerializeObject(ServerBackupCreateGame.GetPlayersInfoList(
                playersInfos, playersOrder, playersHandLetters));
            // Every occurrence of the text virtual_mm is removed from the serialized player list
            // before it is sent.
            playersInfoStr = playersInfoStr.Replace("virtual_mm", "");
            // playersOrder must hold at least one id, or indexing [0] throws. With a single
            // player, the second id is sent as null.
            CreateMatchResponse result = await ServerBackupTool.CreateGame("creer_match", matchSettingsStr, gameSettingsStr,
                playersInfoStr, settings.IsRanked, playersOrder[0], playersOrder.Count > 1 ? playersOrder[1] : null,
                server.EnableRennetoServerBackup);
            // The first player id is captured here because OnPostExecute sends both kinds of error
            // to that player.
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, gameRoom, settings.IsRanked, playersOrder[0], result));
        }

        /// <summary>
        /// Copies only the dictionary, ranked and matchmaking flags into the backup JSON shape.
        /// </summary>
        public static MatchDgSettingsBackupJson GetDgMatchSettings(ClassicDgSettings settings)
        {
            return new MatchDgSettingsBackupJson(settings.CanConsultDictionary, settings.IsRanked,
                settings.IsMatchmaking);
        }

        private static void OnPostExecute(ClassicServer server, ClassicDgGameRoom gameRoom, bool isRanked, string playerId,
            CreateMatchResponse createMatchResponse)
        {
            if (createMatchResponse.ErrorMessage == null)
            {
                // Elo ratings are passed only for ranked matches; unranked matches pass null.
                string errorMessage = gameRoom.MatchCreationSuccessful(server, createMatchResponse.MatchId,
                    isRanked ? createMatchResponse.PlayersElo : null);
                if (errorMessage != null)
                {
                    Message message = new Message(MessageType.ERROR_ANSWER,
                        server.Id, ErrorMessagePayload.Build(errorMessage));
                    server.TrySendMessage(playerId, message);
                }
            }
            else
            {
                Logger.Log("ServerBackupCreateDgGame error : " +createMatchResponse.ErrorMessage);
                server.HandleDgBackupProblem("creer_match", createMatchResponse.ErrorMessage, playerId);
            }

        }
    }
}
