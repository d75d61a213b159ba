/*
 * Keeps a backup of one match against a bot in a SQLite file, where the bot's level alone selects
 * the file, so bots of the same level share a file. The file holds a single local_match row. Each
 * public action (start, record round, next round, additional minute, end) loads that row through
 * LoadMatchTable, changes it with a LocalMatchTable method, and writes it back through SaveGame.
 * Failures come back as strings, not exceptions. The public wrappers then post OnPostExecute to
 * the UI thread, which hands any error, together with an action label, to the game room.
 * TryLoadMatch reads the row back as a RetrievedClassicMatchInfo and deletes the file when reading
 * fails.
 */
using Classic.game;
using TalreLia.battle;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.connection.clientserver.serverbackup;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Classic.connection.serverbackup
{

    public static class LocalServerBackup
    {

        /// <summary>
        /// The folder is not created here; GetBotBackupDbFilePath creates it on demand each time a
        /// path is requested.
        /// </summary>
        private static string GetBackupDbFolder => System.IO.Path.Combine(TalreLia.tools.FileTool.BaseAppDataSystemFolder, "server", "bot_backup");

        #region StartGame

        public static void StartGame(ClassicServer server, ClassicGameRoom gameRoom, ClassicSettings settings,
            ClassicTimeSettings timeSettings, bool isJokerGame, GameSettings gameSettings, int odsNum, ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> playersInfos,
            List<string> playersOrder, ConcurrentDictionary<string, HandLetters> playersHandLetters, IEnumerable<char> baseLettersPull, IEnumerable<char> lettersPull)
        {
            // Only the first bot id in the room chooses the backup file; First throws if the room
            // has no bot id.
            string botId = gameRoom.BotPlayerIds.First();
            string filePath = GetBotBackupDbFilePath(botId);
            // A null path means the backup folder could neither be found nor created, so the error
            // goes to the room and no file is touched.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                CreateMatchResponse response = new CreateMatchResponse("Le dossier de sauvegarde n'a pas pu être créé.");
                PlatformDependant.RunOnUiThread(() => OnPostExecute(server, "start_game", gameRoom, response.ErrorMessage));
                return;
            }

            // Deleting any earlier backup for this bot level is required first, because CreateGame
            // returns an error when the local_match table already exists.
            ResetGame(botId);
            // The room name is stored as an empty string for bot matches.
            MatchSettingsBackupJson matchSettingsToStore = ServerBackupCreateGame.GetMatchSettings("", settings, timeSettings);
            GameSettingsInBackupJson gameSettingsToStore = ServerBackupCreateGame.GetGameSettings(isJokerGame, gameSettings, odsNum, baseLettersPull, lettersPull);
            // The list is built in playersOrder sequence, so the list position becomes the player
            // index that later calls pass to SetHandLetters and AddNewRound.
            var playerInfoInToStore = GetPlayersInfoInList(playersInfos, playersOrder, playersHandLetters);

            // Runs on the calling thread; only the error callback is posted to the UI thread.
            string errorMessage = CreateGame(filePath, matchSettingsToStore, gameSettingsToStore, playerInfoInToStore);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, "start_game", gameRoom, errorMessage));
            
        }

        /// <summary>
        /// Every id in playersOrder must be a key in both playersInfos and playersHandLetters; a
        /// missing key makes the dictionary indexer throw KeyNotFoundException. For example, order
        /// ["b","a"] stores b at index 0 and a at index 1, whatever order the dictionaries hold
        /// them in.
        /// </summary>
        private static List<PlayerInfoInBackupJson> GetPlayersInfoInList(ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> playersInfos,
            IEnumerable<string> playersOrder, ConcurrentDictionary<string, HandLetters> playersHandLetters)
        {
            var playerInfoInToStore = new List<PlayerInfoInBackupJson>();
            foreach (string playerId in playersOrder)
            {
                PersistentPlayerInfo<ClassicOnlinePlayer> playerInfo = playersInfos[playerId];
                // Hand letters are stored in their HandLettersStringQuestionMark form, and zeros
                // fill the last three values of each new player entry.
                PlayerInfoInBackupJson playerInfoIn =
                    PlayerInfoBackupJson.NewInstance(playerInfo.Id, playerInfo.HexaColor, playersHandLetters[playerInfo.Id].HandLettersStringQuestionMark)
                        .BuildPlayerInfoIn(playerInfo.Player.FirstName, playerInfo.Player.LastName, 0, 0, 0);
                playerInfoInToStore.Add(playerInfoIn);
            }

            return playerInfoInToStore;
        }

        /// <summary>
        /// Converts the bot id to its level, so the id-based and level-based calls reach the same
        /// file.
        /// </summary>
        private static void ResetGame(string botId)
        {
            ResetGame(OnlineBotHelper.GetBotLevel(botId));
        }

        public static void ResetGame(int botLevel)
        {
            // The reset is the deletion of the whole file. Asking for the path may also create the
            // backup folder.
            FileTool.TryDeleteFile(GetBotBackupDbFilePath(botLevel));
        }


        /// <summary>
        /// Opens the file, creating it if needed. Inside one transaction it creates local_match and
        /// inserts the first row. It returns null on success, or an error string when the table
        /// already exists. SQLite exceptions are not caught here and reach StartGame's caller.
        /// </summary>
        private static string CreateGame(string filePath, MatchSettingsBackupJson matchSettingsBackupJson,
            GameSettingsInBackupJson gameSettingsBackupJson, List<PlayerInfoInBackupJson> playersInfoInBackupJson)
        {
            var db = new SQLite.SQLiteConnection(filePath, true);
            db.BeginTransaction();
            if (!DatabaseTool.DoesTableExist(db, "local_match"))
                db.CreateTable<LocalMatchTable>();
            else
                return "La table local_match ne devrait pas exister.";

            db.Insert(new LocalMatchTable(matchSettingsBackupJson, gameSettingsBackupJson, playersInfoInBackupJson));
            db.Commit();
            DatabaseTool.CloseReadOnlyDatabase(db);
            return null; //no error
        }

        #endregion

        #region StorageTool

        /// <summary>
        /// Overwrites the stored match inside one transaction. The table is created if it is
        /// missing; otherwise all its rows are deleted before the new row is inserted, so the file
        /// keeps a single local_match row. Any exception becomes an error string that contains the
        /// exception text; null means success.
        /// </summary>
        private static string SaveGame(string filePath, LocalMatchTable localMatchTable)
        {
            try
            {
                var db = new SQLite.SQLiteConnection(filePath, true);
                db.BeginTransaction();
                if (!DatabaseTool.DoesTableExist(db, "local_match"))
                    db.CreateTable<LocalMatchTable>();
                else
                    db.DeleteAll<LocalMatchTable>();
                db.Insert(localMatchTable);
                db.Commit();
                DatabaseTool.CloseReadOnlyDatabase(db);
            }
            catch (Exception e)
            {
                return "Le match n'a pas pu être sauvegardé.\nErreur : " + e;
            }

            return null;
        }

        /// <summary>
        /// Returns an error string, localMatchTable left null, when the file has no local_match table.
        /// </summary>
        private static string LoadMatchTable(int botLevel, out LocalMatchTable localMatchTable)
        {
            
            string filePath = GetBotBackupDbFilePath(botLevel);
            // Set before the first return, so the out value is null on every error path.
            localMatchTable = null;
            if (string.IsNullOrWhiteSpace(filePath))
                return $"Le fichier de sauvegarde '{filePath}' n'existe pas.";
            // LoadMatch checks that the file exists before it calls this method.
            var db = new SQLite.SQLiteConnection(filePath, true);
            if (DatabaseTool.DoesTableExist(db, "local_match"))
            {
                List<LocalMatchTable> allLocalMatches = db.Table<LocalMatchTable>().ToList();
                if (!allLocalMatches.Any())
                    return $"Le fichier de sauvegarde '{filePath}' ne devrait pas être vide.";
                // Only the first row is read, which matches the single row that CreateGame and
                // SaveGame leave behind.
                localMatchTable = allLocalMatches.First();
            }
            DatabaseTool.CloseReadOnlyDatabase(db);
            // If the table was missing, the out value is still null here, which produces the
            // error. A loaded row gives null, meaning no error.
            return localMatchTable == null ? "La table local_match n'existe pas." : null;
        }

        #endregion

        #region File tools

        private static string GetBotBackupDbFilePath(string botId)
        {
            return GetBotBackupDbFilePath(OnlineBotHelper.GetBotLevel(botId));
        }

        /// <summary>
        /// Returns null if the folder is absent and cannot be created. Otherwise it returns the
        /// folder joined with "{botLevel}_backup.db"; for example, level 3 gives
        /// ".../server/bot_backup/3_backup.db".
        /// </summary>
        public static string GetBotBackupDbFilePath(int botLevel)
        {
            string folderPath = GetBackupDbFolder;
            if (!FileTool.DoesFolderExist(folderPath) && !FileTool.CreateDirectory(folderPath))
                return null;

            string fileName = $"{botLevel}_backup.db";
            return System.IO.Path.Combine(folderPath, fileName);
        }

        #endregion FileTools

        
        #region Fonctions de callback

        /**
         * post exécution des tâches de sauvegarde
         */

        private static void OnPostExecute(ClassicServer server, string action, ClassicGameRoom gameRoom, string errorMessage)
        {
            // A null message means success and causes no action. Otherwise the action label
            // ("start_game", "record_round", "pioche", "minute_additionnelle" or "finir_match")
            // tells the room which backup step failed.
            if (errorMessage != null)
            {
                Logger.Log("LocalServerBackup error : " + errorMessage);
                //on courte-circuite l'action asynchrone qui devrait être exécutée par le serveur. 
                gameRoom.HandleBackupProblem(server, action, errorMessage);
            }   
        }
        
        #endregion

        #region RecordRound

        /// <summary>
        /// The backup work runs synchronously on the caller's thread; only the result callback is
        /// posted to the UI thread.
        /// </summary>
        public static void RecordRound(ClassicServer server, ClassicGameRoom gameRoom, DateTime? startDate, int playerIndex,
            int roundNum, HandLetters baseHandLetters, OnlineWord word, IEnumerable<int> lettersIndicesOnBoardYet,
            IEnumerable<char> switchedHandLetters, bool roundSkipped, int timeMs, HandLetters reliquateHandLetters,
            bool hasTimeExpired, bool additionalMinuteTriggered)
        {
            string errorMessage = RecordRound(gameRoom, startDate, playerIndex, roundNum, baseHandLetters, word,
                lettersIndicesOnBoardYet, switchedHandLetters, roundSkipped, timeMs, reliquateHandLetters, hasTimeExpired, additionalMinuteTriggered);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, "record_round", gameRoom, errorMessage));
        }

        private static string RecordRound(ClassicGameRoom gameRoom, DateTime? startDate, int playerIndex, int roundNum, HandLetters baseHandLetters, OnlineWord word, IEnumerable<int> lettersIndicesOnBoardYet, IEnumerable<char> switchedLetters, bool roundSkipped, int timeMs, HandLetters reliquateHandLetters, bool hasTimeExpired, bool additionalMinuteTriggered)
        {
            // Load, modify and save: if loading fails, nothing is written and the load error is
            // returned.
            int botLevel = OnlineBotHelper.GetBotLevel(gameRoom.BotPlayerIds.First());
            var error = LoadMatchTable(botLevel, out LocalMatchTable localMatchTable);
            if (error != null)
                return error;
            // The player's hand is set to the letters left after the round, then the round itself
            // is appended, and the whole row is rewritten.
            localMatchTable.SetHandLetters(playerIndex, reliquateHandLetters);
            localMatchTable.AddNewRound(roundNum, playerIndex, baseHandLetters, startDate, timeMs, roundSkipped, switchedLetters, word, lettersIndicesOnBoardYet, hasTimeExpired, additionalMinuteTriggered);
            return SaveGame(GetBotBackupDbFilePath(botLevel), localMatchTable);
        }

        #endregion

        #region NextRound

        public static void NextRound(ClassicServer server, ClassicGameRoom gameRoom, int newRoundPlayerIndex, int playerIndex, 
            HandLetters pickedLetters, List<char> lettersPull)
        {
            // The "pioche" label reports failures of this draw-and-advance step to the room.
            string errorMessage = NextRound(gameRoom, newRoundPlayerIndex, playerIndex, pickedLetters, lettersPull);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, "pioche", gameRoom, errorMessage));
        }

        private static string NextRound(ClassicGameRoom gameRoom, int newRoundPlayerIndex, int playerIndex, HandLetters pickedLetters, List<char> lettersPull)
        {
            int botLevel = OnlineBotHelper.GetBotLevel(gameRoom.BotPlayerIds.First());
            var error = LoadMatchTable(botLevel, out LocalMatchTable localMatchTable);
            if (error != null)
                return error;
            // Passes the index of the player who starts the new round, the index of the drawing
            // player, the drawn letters and the remaining pull for the row to update.
            localMatchTable.NextRound(newRoundPlayerIndex, playerIndex, pickedLetters, lettersPull);
            return SaveGame(GetBotBackupDbFilePath(botLevel), localMatchTable);
        }

        #endregion

        #region AdditionalMinute

        public static void AdditionalMinute(ClassicServer server, ClassicGameRoom gameRoom)
        {
            string errorMessage = AdditionalMinute(gameRoom);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, "minute_additionnelle", gameRoom, errorMessage));
        }

        private static string AdditionalMinute(ClassicGameRoom gameRoom)
        {
            int botLevel = OnlineBotHelper.GetBotLevel(gameRoom.BotPlayerIds.First());
            var error = LoadMatchTable(botLevel, out LocalMatchTable localMatchTable);
            if (error != null)
                return error;
            // Records the use of the additional minute on the stored row before it is rewritten.
            localMatchTable.AdditionalMinute();
            return SaveGame(GetBotBackupDbFilePath(botLevel), localMatchTable);
        }

        #endregion

        #region EndGame

        public static void EndGame(ClassicServer server, ClassicGameRoom gameRoom, bool isCanceled)
        {
            string errorMessage = EndGame(gameRoom, isCanceled);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, "finir_match", gameRoom, errorMessage));
        }

        /// <summary>
        /// A canceled match is not recorded: its file is deleted, so it can no longer be loaded. A
        /// finished match is loaded, marked by EndGame and saved, so it stays readable.
        /// </summary>
        private static string EndGame(ClassicGameRoom gameRoom, bool isCanceled)
        {
            int botLevel = OnlineBotHelper.GetBotLevel(gameRoom.BotPlayerIds.First());
            string error = null;
            if (isCanceled)
                ResetGame(botLevel);
            else
            {
                error = LoadMatchTable(botLevel, out LocalMatchTable localMatchTable);
                if (error != null)
                    return error;
                localMatchTable.EndGame();
                error = SaveGame(GetBotBackupDbFilePath(botLevel), localMatchTable);
            }

            return error;
        }

        #endregion

        #region Actions sur le joueur humain

        public static void PlayerReconnected(IServer server, ClassicGameRoom gameRoom, int playerIndex)
        {

        }

        #endregion

        public static void ContinueMatch(IServer server, ClassicGameRoom gameRoom)
        {

        }



        #region Player Actions

        public static void Forfeit(ClassicServer server, ClassicGameRoom gameRoom, int playerIndex, List<char> gameLettersPull)
        {
            
        }

        #endregion
        #region Match retrieval

        /// <summary>
        /// Any load error, whether a missing file, a missing table or invalid content, deletes the
        /// backup, so the same file is not read again. In the returned pair, first holds the error
        /// and second the match info; exactly one of them is non-null.
        /// </summary>
        public static Pair<string, IRetrievedBaseClassicMatchInfo> TryLoadMatch(int botLevel)
        {
            Pair<string, IRetrievedBaseClassicMatchInfo> loadMatchResult = LoadMatch(botLevel);
            if (loadMatchResult.first != null) //il y a eu une erreur
                DeleteMatchBackup(botLevel);
            return loadMatchResult;
        }

        public static void DeleteMatchBackup(string botId)
        {
            DeleteMatchBackup(OnlineBotHelper.GetBotLevel(botId));
        }

        public static void DeleteMatchBackup(int botLevel)
        {
            ResetGame(botLevel);
        }

        private static Pair<string, IRetrievedBaseClassicMatchInfo> LoadMatch(int botLevel)
        {
            // Checked before LoadMatchTable opens a connection to the path.
            if (!FileTool.DoesFileExist(GetBotBackupDbFilePath(botLevel)))
                return new Pair<string, IRetrievedBaseClassicMatchInfo>("Le fichier de sauvegarde du match contre ce robot n'existe pas.", null);
            string error = LoadMatchTable(botLevel, out LocalMatchTable localMatchTable);
            if (error != null)
                return new Pair<string, IRetrievedBaseClassicMatchInfo>(error, null);
            try
            {
                // Dates are stored as text in "yyyy-MM-dd HH:mm:ss" form. A value that does not
                // parse lands in the catch block below.
                var startDate = DateTools.ConvertToDateTime(localMatchTable.StartDate, "yyyy-MM-dd HH:mm:ss");
                DateTime? endDate = localMatchTable.EndDate != null ? DateTools.ConvertToDateTime(localMatchTable.EndDate, "yyyy-MM-dd HH:mm:ss") : (DateTime?)null;
                MatchState state = (MatchState)localMatchTable.State;
                // A match saved as IN_PROGRESS is reported as ADJOURNED when read back from disk.
                if (state == MatchState.IN_PROGRESS) state = MatchState.ADJOURNED;
                // The game context is dropped for ENDED or CANCELED matches; every other state
                // keeps it, so play can resume from it.
                GameContextBackupJson gameContext = state == MatchState.ENDED || state == MatchState.CANCELED ? null : localMatchTable.GameContext;
                var playersInfoInBackupJson = localMatchTable.PlayersInfosIn;
                var matchSettingsBackupJson = localMatchTable.MatchSettings;
                var gameSettingsWithRoundSettingsBackupJson = localMatchTable.GameSettingsWithRounds;
                // A local match has no server id, tournament id or adjournment date, so zeros and
                // null are passed. CumulsList is passed as the scores.
                RetrievedClassicMatchInfo<GameWithRoundSettingsBackupJson> result = new RetrievedClassicMatchInfo<GameWithRoundSettingsBackupJson>(
                    startDate, endDate, state, 0, 0, null,
                    gameContext, playersInfoInBackupJson, matchSettingsBackupJson, gameSettingsWithRoundSettingsBackupJson, localMatchTable.CumulsList);
                return new Pair<string, IRetrievedBaseClassicMatchInfo>(null, result);
            }
            catch (Exception e)
            {
                // Any exception raised while converting or reading the row becomes an error
                // string, and TryLoadMatch then deletes the file.
                return new Pair<string, IRetrievedBaseClassicMatchInfo>("Le match sauvegardé n'est pas valide.\n\nErreur : " + e, null);
            }
        }

        #endregion

        #region Live time

        public static int GetSpentRoundTime(string botId)
        {
            // Returns -1 when the backup cannot be loaded; otherwise it returns the stored
            // SpentTime.
            return LoadMatchTable(OnlineBotHelper.GetBotLevel(botId), out LocalMatchTable localMatchTable) == null && localMatchTable != null ? 
                localMatchTable.SpentTime : -1;
        }

        public static string UpdateLiveTime(string botId, int? roundSpentTimeMs)
        {
            int botLevel = OnlineBotHelper.GetBotLevel(botId);
            string error = LoadMatchTable(botLevel, out LocalMatchTable localMatchTable);
            if (error != null)
                return error;
            // A null value is stored as -1, so GetSpentRoundTime then returns -1, the same value
            // it gives when no backup loads.
            int newRoundSpentTimeMs = roundSpentTimeMs ?? -1;
            localMatchTable.UpdateRemainingRoundTime(newRoundSpentTimeMs);
            error = SaveGame(GetBotBackupDbFilePath(botLevel), localMatchTable);
            return error;
        }

        #endregion
    }
}
