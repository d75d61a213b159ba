/*
 * Combines the session info, the stored game results and the current game state behind one set of
 * properties. It records each game's result at most once per game number. The constructor makes
 * sure the "sauvegarde_partie" table exists in the shared session database before the session is
 * used.
 */
using System;
using System.Collections.Generic;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.utils;
using SQLite;

namespace TalreLia.ToppingTournament
{
    public class TournamentSession
    {
        #region constructors

        /// <summary>
        /// Starts with an empty session info, no results and a blank current game.
        /// </summary>
        public TournamentSession()
            : this(new SessionInfo(), new TournamentGameResults(), new CurrentGameInfo())
        { }

        public TournamentSession(SessionInfo sessionInfo, TournamentGameResults tournamentGameResults, CurrentGameInfo currentGameInfo)
        {
            SessionInfo = sessionInfo;
            TournamentGameResults = tournamentGameResults;
            CurrentGameInfo = currentGameInfo;

            // The table is created only when it is missing, so building another session keeps the
            // saved data that already exists.
            if (!DatabaseTool.DoesTableExist(TournamentDataHandler.TournamentSessionDatabase, "sauvegarde_partie"))
            {
                TournamentDataHandler.TournamentSessionDatabase.CreateTable<CurrentGameBackupDb>();
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Private, so callers change the session only through the properties below.
        /// </summary>
        private SessionInfo SessionInfo { get; }

        public TournamentGameResults TournamentGameResults { get; }

        private CurrentGameInfo CurrentGameInfo { get; }

        #endregion
        #region getters and setters

        /// <summary>
        /// Read-only view of the same value that CurrentDivision can also set.
        /// </summary>
        public int CurrentPlayerDivision => SessionInfo.CurrentPlayerDivision;

        public int CurrentPlayedGameNum
        {
            get => SessionInfo.CurrentPlayedGameNum;
            set => SessionInfo.CurrentPlayedGameNum = value;
        }

        public int LastEndedGameNum
        {
            get => SessionInfo.LastEndedGameNum;
            set => SessionInfo.LastEndedGameNum = value;
        }

        /// <summary>
        /// True when the number of stored results equals the current game number; for example, game
        /// 3 with three stored results counts as ended.
        /// </summary>
        public bool IsStoredGameEnded => CurrentPlayedGameNum == TournamentGameResults.Count;

        public TournamentPlayer CurrentPlayer
        {
            get => SessionInfo.CurrentPlayer;
            set => SessionInfo.CurrentPlayer = value;
        }

        public int CurrentDivision
        {
            get => SessionInfo.CurrentPlayerDivision;
            set => SessionInfo.CurrentPlayerDivision = value;
        }

        public SynchronizedGameRole SynchronizedGameRole
        {
            get => SessionInfo.SynchronizedGameRole;
            set => SessionInfo.SynchronizedGameRole = value;
        }

        public int CurrentRemainingRoundTimeSec
        {
            get => CurrentGameInfo.CurrentRemainingRoundTimeSec;
            set => CurrentGameInfo.CurrentRemainingRoundTimeSec = value;
        }

        public DateTime? CurrentGameStartTime
        {
            get => CurrentGameInfo.CurrentGameStartTime;
            set => CurrentGameInfo.CurrentGameStartTime = value;
        }

        #endregion
        #region game results

        /// <summary>
        /// If the game number already has a result, this logs the caller's stackTrace and returns
        /// false without changing anything; otherwise it stores the topping result and returns
        /// true.
        /// </summary>
        public bool AddToppingGameResult(string stackTrace, int gameNum, ToppingGameResult toppingGameResult, GameSettings gameSettings, bool isJokerGame, DateTime? gameStartTime, DateTime gameEndTime, Dictionary<string, int> penaltiesTotalNumberDetail, Dictionary<string, int> penaltiesTotalTimeSecDetail, Dictionary<int, TournamentGameRoundResultJson> tournamentGameRoundResultJsons)
        {
            if (TournamentGameResults.IsStoredYet(gameNum))
            {
                Logger.Log($"Topping game result n°{gameNum} exists yet ({stackTrace})");
                return false;
            }

            TournamentGameResults.AddToppingResult(gameNum, toppingGameResult, gameSettings, isJokerGame, gameStartTime, gameEndTime, penaltiesTotalNumberDetail, penaltiesTotalTimeSecDetail, tournamentGameRoundResultJsons);
            Logger.Log($"Topping game result added ({TournamentGameResults.Count} results)");

            return true;
        }

        /// <summary>
        /// Follows the same once-per-game-number rule as AddToppingGameResult, but takes no penalty
        /// details.
        /// </summary>
        public bool AddFreeTrainingGameResult(string stackTrace, int gameNum, FreeTrainingGameResult freeTrainingGameResult, GameSettings gameSettings, bool isJokerGame, DateTime? gameStartTime, DateTime gameEndTime, Dictionary<int, TournamentGameRoundResultJson> tournamentGameRoundResultJsons)
        {
            if (TournamentGameResults.IsStoredYet(gameNum))
            {
                Logger.Log($"Free training game result n°{gameNum} exists yet ({stackTrace})");
                return false;
            }

            TournamentGameResults.AddFreeTrainingResult(gameNum, freeTrainingGameResult, gameSettings, isJokerGame, gameStartTime, gameEndTime, tournamentGameRoundResultJsons);
            Logger.Log($"Free training game result added ({TournamentGameResults.Count} results)");

            return true;
        }

        #endregion
        #region to string

        public override string ToString() => SessionInfo.ToString();

        /// <summary>
        /// The choice of text is made entirely by SessionInfo.
        /// </summary>
        public string GetPlayGameButtonText(bool isSomeGameStored, bool isStoredGameEnded, bool isOnlineGame, bool isSynchronized, GameSettings gameSettings, bool isJokerGame) => SessionInfo.GetPlayGameButtonText(isSomeGameStored, isStoredGameEnded, isOnlineGame, isSynchronized, gameSettings, isJokerGame);

        #endregion
    }
}
