/*
 * Wraps a tournament or online-game configuration together with the player's changing session
 * state, and gives the game and UI the values they need, each resolved against the game currently
 * being played. The SQLite session file is held in a static connection. InitDatabaseConnection
 * opens it, LoadFromDatabase reads the config, results and any unfinished game from it to build a
 * handler, and TryCloseDatabase releases it. During play, the Store methods record a finished game
 * and advance the ended-game counter. Static helpers build server result URLs, check that a stored
 * session has the required tables, and report whether a session was started or ended;
 * ExportGameResults packs the results into a password-protected zip.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.pages;
using TalreLia.game;
using TalreLia.drivengame;

namespace TalreLia.ToppingTournament;

/// <summary>
/// Most properties are computed on every access rather than cached, so they follow the session
/// whenever the current game number, division or player changes.
/// </summary>
public class TournamentDataHandler {
  
  /// <summary>
  /// Both result URLs are the shared server base URL plus a page name; GetSimultaneResultsUrl and
  /// GetTournamentResultsUrl append the id and the global API parameters.
  /// </summary>
  private static string OnlineGameResultsBaseUrl => ConnectionTool.RennetoServerBaseUrl + "parties.en.ligne.php";
  private static string TournamentResultsBaseUrl => ConnectionTool.RennetoServerBaseUrl + "tournois.php";
    
  
  /// <summary>
  /// Starts from an empty session, for a tournament that is being started rather than resumed.
  /// </summary>
  public TournamentDataHandler(BaseTournamentConfig tournamentConfig) {
    this.TournamentConfig = tournamentConfig;
    this.TournamentSession = new TournamentSession();
  }
  
  /// <summary>
  /// Used by LoadFromDatabase to resume with a session rebuilt from the stored file.
  /// </summary>
  private TournamentDataHandler(BaseTournamentConfig tournamentConfig, TournamentSession tournamentSession) {
    this.TournamentConfig = tournamentConfig;
    this.TournamentSession = tournamentSession;
  }
  
  // Game parameters
  public TournamentGameMode GameMode => CurrentTournamentGame.TournamentGameMode;

  // Tournament session database
  public static SQLite.SQLiteConnection? TournamentSessionDatabase { get; set; }

  // Tournament session
  private BaseTournamentConfig TournamentConfig { get; }
  /// <summary>
  /// Holds the mutable state: player, division, game counters, remaining time, start time and
  /// results. Many public properties below are plain pass-throughs to it.
  /// </summary>
  private TournamentSession TournamentSession { get; }
  
  // Game settings
  public int NotFoundTopPenaltySec => PlayerDivisionConfig.OvertimePenaltySec;
  
  // DrivenGame
  public DrivenGame CurrentDrivenGame => CurrentTournamentGame.DrivenGame;

  // Next tournament game
  private TournamentGame CurrentTournamentGame => TournamentConfig.GetCurrentTournamentGame(CurrentPlayedGameNum);
  /// <summary>
  /// Online sessions store a position, and the real game number is looked up through
  /// OnlineGamePlayedNum; tournament sessions use the session number directly as the game number.
  /// </summary>
  private int CurrentPlayedGameNum => IsOnlineGame ? OnlineGamePlayedNum : TournamentSession.CurrentPlayedGameNum;
  
  // Infos needed for ui updates
  public string TournamentName => TournamentConfig.TournamentInfo.Name;
  /// <summary>
  /// True once the session's game counter equals the number of configured games. For example, with
  /// 6 games this is true when the counter is 6.
  /// </summary>
  public bool ReachedLastGame => TournamentSession.CurrentPlayedGameNum == TournamentConfig.TournamentGames.Count;
  public int RoundTime { 
    get {
      // A game returns -1 when it has no per-division time table. In that case the round time
      // comes from the player's division config.
      int divisionRoundTime = CurrentTournamentGame.GetRoundTime(TournamentSession.CurrentPlayerDivision);
      return divisionRoundTime == -1 ? PlayerDivisionConfig.RoundTime : divisionRoundTime;
    }
  }
  
  /// <summary>
  /// Derived from the resolved round time, so the alarm follows the same per-game or per-division
  /// choice.
  /// </summary>
  public int AlarmTime => TimeModeHelper.GetDefaultAlarmTimeFromStart(RoundTime);
  
  public bool IsFirstAlarmEnabled => true;
  public bool IsSecondAlarmEnabled => true;
  
  /// <summary>
  /// A new settings object is built on each read from the current round time.
  /// </summary>
  public DuplicateTimeSettings CurrentDuplicateTimeSettings => new(RoundTime, true);
  public GameSettings CurrentGameSettings => CurrentTournamentGame.GameSettings;
  public bool CurrentGameIsJoker => CurrentTournamentGame.IsJokerGame;
  public int CurrentGameTruncatedGameRoundsNumber => CurrentTournamentGame.TruncatedGameRoundsNumber;
  public int CurrentOdsNum => TournamentConfig.TournamentInfo.OdsVersion;
  public VocLevel CurrentVocLevel => TournamentConfig.TournamentInfo.VocLevel;

  public TournamentGameMode CurrentTournamentGameMode => CurrentTournamentGame.TournamentGameMode;

  // Results
  public List<TournamentGameResult> TournamentGameResults => TournamentSession.TournamentGameResults;
  
  public bool IsStoredGameEnded => TournamentSession.IsStoredGameEnded;

  // Current player and division
  public TournamentPlayer CurrentPlayer {
    get => TournamentSession.CurrentPlayer;
    set => TournamentSession.CurrentPlayer = value;
  }

  public int CurrentDivision {
    get => TournamentSession.CurrentDivision;
    set => TournamentSession.CurrentDivision = value;
  }

  // Game number played in the current session
  public int CurrentPlayedSessionGameNum {
    get => TournamentSession.CurrentPlayedGameNum;
    set => TournamentSession.CurrentPlayedGameNum = value;
  }
  public int LastEndedGameNum {
    get => TournamentSession.LastEndedGameNum;
    set => TournamentSession.LastEndedGameNum = value;
  }

  // Current result
  public int CurrentRemainingRoundTime {
    get => TournamentSession.CurrentRemainingRoundTimeSec;
    set => TournamentSession.CurrentRemainingRoundTimeSec = value;
  }

  public DateTime? CurrentGameStartTime {
    get => TournamentSession.CurrentGameStartTime;
    set => TournamentSession.CurrentGameStartTime = value;
  }

  // Export
    public string ExportResultsDbFilename => ExportResultsFilename + ".db3";
    public string ExportResultsZipFilename => ExportResultsFilename + ".zip";
    
    private string ExportResultsFilename {
        get {
            // A zero public id means the tournament has none, so the internal id is used instead.
            var tournamentId = TournamentPublicId != 0 ? TournamentPublicId.ToString() : TournamentInternalId;
            // Replaces characters that Windows forbids in file names, so the tournament name can
            // be used as part of a file name.
            Regex rg = new Regex("[<>:\"/\\|?*]"); // < > : " / \ | ? *
            string tournamentName = rg.Replace(TournamentName, "_");
            // Builds "Resultats_<last> <first>_<name>_<id>" and then turns every space into "_".
            // For example, a tournament named "Open A/B" with public id 42 gives
            // "Resultats_<last>_<first>_Open_A_B_42".
            return ("Resultats_" + CurrentPlayer.LastName + " " + CurrentPlayer.FirstName + "_" + tournamentName + "_" + tournamentId)
                .Replace(" ", "_");
        }
    }

    // Online export
    public int TournamentPublicId => TournamentConfig.TournamentInfo.PublicId;
    public string TournamentInternalId => TournamentConfig.TournamentInfo.InternalId;
    private bool SendTournamentResultsToServer => CastedTournamentInfo.SendTournamentResultsToServer;
    private string CenterName => CastedTournamentInfo.CenterName;
    private string CenterCode => CastedTournamentInfo.CenterCode;
    public List<TournamentPlayer> Players => CastedTournamentConfig.Players;
    /// <summary>
    /// These casts work only when the config is a TournamentConfig. LoadFromDatabase creates that
    /// type only for non-online sessions. ShouldSendResultsToServer,
    /// ShouldAdviseServerNewGameStarted, ShouldSendResultsAtEachRound and ToString reach these
    /// members only in their non-online branches.
    /// </summary>
    private TournamentInfo CastedTournamentInfo => (TournamentInfo)TournamentConfig.TournamentInfo;
    private TournamentConfig CastedTournamentConfig => (TournamentConfig)TournamentConfig;

    // Player division config
    public DivisionConfig? PlayerDivisionConfig => TournamentConfig.GetDivisionConfig(TournamentSession.CurrentPlayerDivision);

    // Online games
    public bool IsOnlineGame => TournamentConfig.IsOnlineGame;
    /// <summary>
    /// Maps the 1-based session game number to the game number at that position in the config's key
    /// order. For example, with keys 4, 7, 9 and session number 2, the result is game 7.
    /// </summary>
    public int OnlineGamePlayedNum => Enumerable.ToList(TournamentConfig.TournamentGames.Keys)[CurrentPlayedSessionGameNum - 1];
    public string OnlineGameResultsUrl => GetSimultaneResultsUrl(TournamentPublicId, true);
    public string GetSendOrExportResultsAgainText => ShouldSendResultsToServer ? "Renvoyer les résultats"
                        : "Réexporter les résultats";

    /// <summary>
    /// Online games send results only when they are not synchronized, and tournaments follow their
    /// own setting. In both cases a zero public id disables sending.
    /// </summary>
    public bool ShouldSendResultsToServer => (IsOnlineGame ? ShouldSendOnlineGameResults : SendTournamentResultsToServer)
                                             && TournamentPublicId != 0;
    public bool IsPauseAuthorized => !CurrentGameIsSynchronized && TournamentConfig.TournamentInfo.IsPauseAuthorized;
    public bool IsRoundSkipAuthorized => !CurrentGameIsSynchronized && TournamentConfig.TournamentInfo.IsRoundSkipAuthorized;
    
    public bool IsInternetConnectionRequired => CurrentGameIsSynchronized ||
                                                TournamentConfig.TournamentInfo.IsInternetConnectionRequired;

    /// <summary>
    /// Synchronized games ignore the tournament setting: results are sent each round only when the
    /// role is PLAYER.
    /// </summary>
    public bool SendRoundResultsAtEachRound => !CurrentGameIsSynchronized ? 
                                                TournamentConfig.TournamentInfo.SendRoundResultsAtEachRound 
                                                    : SynchronizedOnlineGameRole == SynchronizedGameRole.PLAYER;
    public bool IsSynchronizedGame => CurrentGameIsSynchronized;
    public bool CurrentGameIsSynchronized => CurrentTournamentGame.IsSynchronizedGame;

    /// <summary>
    /// Defaults to PLAYER unless the game is both online and synchronized, in which case the role
    /// stored in the session is used.
    /// </summary>
    public SynchronizedGameRole SynchronizedOnlineGameRole => 
        IsOnlineGame && CurrentGameIsSynchronized ? TournamentSession.SynchronizedGameRole : SynchronizedGameRole.PLAYER;
    
    // What we need to send if online game
    private bool ShouldSendOnlineGameResults => !CurrentGameIsSynchronized;
    
    // Determines if it requires internet
    public bool ShouldAdviseServerNewGameStarted => !IsOnlineGame && SendTournamentResultsToServer 
                                                                  && TournamentPublicId != 0 && IsInternetConnectionRequired;
    
    /// <summary>
    /// Tournaments send each round only if they send to the server at all and require internet;
    /// online games defer to SendRoundResultsAtEachRound.
    /// </summary>
    public bool ShouldSendResultsAtEachRound => TournamentPublicId != 0 && (
        !IsOnlineGame ? (SendTournamentResultsToServer && IsInternetConnectionRequired) : SendRoundResultsAtEachRound);

    public static string GetSimultaneResultsUrl(int publicId, bool includeHttps = true) {
      return OnlineGameResultsBaseUrl.Replace("https://", includeHttps ? "https://" : "") + 
          "?id=" + publicId + "&" + ConnectionTool.GetGlobalApiParams ;
    }
    
    public static string GetTournamentResultsUrl(int publicId, bool includeHttps = true) {
      return TournamentResultsBaseUrl.Replace("https://", includeHttps ? "https://" : "") + 
          "?id=" + publicId + "&" + ConnectionTool.GetGlobalApiParams ;
    }

    /// <summary>
    /// A valid session needs the master table, and its Format column decides whether the session is
    /// an online game. Online sessions may lack the "joueurs" players table, but every session
    /// needs the divisions, games and tournament tables.
    /// </summary>
    public static bool IsDatabaseStoredSessionValid(SQLite.SQLiteConnection database) {
        if (!DatabaseTool.DoesTableExist(database, "master"))
            return false;
        bool isOnlineGame = DatabaseTool.IsOnlineGame(DatabaseTool.LoadTournamentDatabaseMaster(database).Format);
        return (DatabaseTool.DoesTableExist(database, "joueurs") || isOnlineGame) && DatabaseTool.DoesTableExist(database, "divisions")
               && DatabaseTool.DoesTableExist(database, "parties") && DatabaseTool.DoesTableExist(database, "tournoi");
    }

    public static Pair<SQLite.SQLiteConnection?, string?> GetDatabaseConnection(string tournamentOrGameInternalId, 
                                                                                bool checkIfFileUsed, bool isOnlineGame) {
        
        // The session file path comes from the tournament or online-game internal id.
        var file = BasePage.FileTool.GetTournamentSessionFilePath(tournamentOrGameInternalId);
        if (FileTool.DoesFileExist(file)) {
            // Opens a connection unless the in-use check is requested and finds the file locked.
            // Dates are stored as ticks, which matches the other connections in this file.
            if (!checkIfFileUsed || !IsDatabaseFileUsed(file))
                return new Pair<SQLite.SQLiteConnection?, string?>(new(file, storeDateTimeAsTicks:true), null);
            // Returns no connection and a French message naming the game or tournament. The "e"
            // added for the online case makes the adjective agree in gender.
            return new Pair<SQLite.SQLiteConnection?, string?>(null, 
                                                               (isOnlineGame ? "La partie" : "Le tournoi") 
                                                               + " est déjà ouvert" 
                                                               + (isOnlineGame ? "e" : "")
                                                               + " dans une autre instance de TalreLia.");
        }
        // The first item of the pair is always null exactly when the second item holds an error
        // message.
        return new Pair<SQLite.SQLiteConnection?, string?>(null, "Le fichier de session n'existe pas.");
    }

    // Helper function to check if the database file is currently being used by another connection
    private static bool IsDatabaseFileUsed(string filePath)
    {
        // Probes by trying to open the file with FileShare.None, so any other open handle makes
        // the open fail.
        var fileUsed = false;
        FileStream? stream = null;

        // Any exception counts as "in use", including errors that are not caused by another
        // process.
        try {
            // Attempt to open the file in exclusive mode
            stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
            // File is not being used by another connection
        } catch (Exception) {
            // File is being used by another connection
            fileUsed = true;
        } finally {
            // Closes the probe stream so the check itself does not keep the file locked for the
            // connection opened afterwards.
            stream?.Close();
        }

        return fileUsed;
    }
    
    public static string? InitDatabaseConnection(string tournamentInternalId, bool checkIfFileUsed, bool isOnlineGame) {
      var result = GetDatabaseConnection(tournamentInternalId, checkIfFileUsed, isOnlineGame);
      // On error the static connection is set to null, so later database calls see no open
      // session; the error message is returned for display.
      TournamentSessionDatabase = result.first;
      return result.second;
    }

    // Adding a game result
    public bool StoreToppingGameResult(
        string? stackTrace, ToppingGameResult toppingGameResult, Dictionary<string, int>? penaltiesTotalNumberDetail,
        Dictionary<string, int>? penaltiesTotalTimeSecDetail,
        Dictionary<int, TournamentGameRoundResultJson>? tournamentGameRoundResultJsons) {

        // Must run before GameResultStored, because AddToppingGameResult reads
        // CurrentGameStartTime, which GameResultStored then clears.
        bool stored = AddToppingGameResult(stackTrace, toppingGameResult, penaltiesTotalNumberDetail,
                                           penaltiesTotalTimeSecDetail, tournamentGameRoundResultJsons);
        
        // Runs even when storing fails, so the start time is cleared in either case.
        GameResultStored(stored);

        return stored;
    }
    
    public bool StoreFreeTrainingGameResult(
        string? stackTrace, FreeTrainingGameResult freeTrainingGameResult,
        Dictionary<int, TournamentGameRoundResultJson>? tournamentGameRoundResultJsons) {

        bool stored = AddFreeTrainingGameResult(stackTrace, freeTrainingGameResult, tournamentGameRoundResultJsons);
        
        GameResultStored(stored);

        return stored;
    }

    /// <summary>
    /// The start time is cleared either way, but LastEndedGameNum advances only for a stored
    /// result, so a failed save does not count the game as finished.
    /// </summary>
    private void GameResultStored(bool stored) {
        CurrentGameStartTime = null;
        if (stored)
            LastEndedGameNum++;
    }
    
    /// <summary>
    /// Records the result under the resolved game number, with the current game's settings and
    /// joker flag, and with the stored start time and the current time as end time.
    /// </summary>
    private bool AddToppingGameResult(
        string? stackTrace, ToppingGameResult toppingGameResult, Dictionary<string, int>? penaltiesTotalNumberDetail,
        Dictionary<string, int>? penaltiesTotalTimeSecDetail,
        Dictionary<int, TournamentGameRoundResultJson>? tournamentGameRoundResultJsons) => 
        TournamentSession.AddToppingGameResult(stackTrace, CurrentPlayedGameNum, toppingGameResult, CurrentGameSettings, CurrentGameIsJoker, 
                                               CurrentGameStartTime, DateTime.Now, penaltiesTotalNumberDetail, 
                                               penaltiesTotalTimeSecDetail, tournamentGameRoundResultJsons);
    
    private bool AddFreeTrainingGameResult(
        string? stackTrace, FreeTrainingGameResult freeTrainingGameResult,
        Dictionary<int, TournamentGameRoundResultJson>? tournamentGameRoundResultJsons) => 
        TournamentSession.AddFreeTrainingGameResult(stackTrace, CurrentPlayedGameNum, freeTrainingGameResult, CurrentGameSettings, CurrentGameIsJoker, 
                                                    CurrentGameStartTime, DateTime.Now, tournamentGameRoundResultJsons);

    // ToString
    public override string ToString() {
      // Starts with the session's own text. Lines in // ... // markers are section labels in the
      // produced text.
      string res = TournamentSession?.ToString() + "\n\n";

      // Online game rules
      if (IsOnlineGame) {
        // Assumes online games always have a start date; the date is printed day/month/year.
        DateTime tournamentDateTime = TournamentConfig.TournamentInfo.StartDate!.Value;
        res += "//Partie en ligne n°" + OnlineGamePlayedNum + "// du " + 
               DateTools.DateToString(tournamentDateTime, "dd/MM/yyyy") + "\n\n";
      // Tournament rules 
      } else {
        // Shows "non spécifié" when the name or code is missing, or when the name is empty;
        // otherwise it shows "name (code)".
        string center = CenterName == null || CenterCode == null || CenterName.Equals("") ? "non spécifié" : (CenterName + " (" + CenterCode + ")");
        res += "//Centre :// " + center + "\n\n";
        res += "//Résultats envoyés au serveur :// " + (SendTournamentResultsToServer ? "oui" : "non") + "\n\n";
        res += PlayerDivisionConfig?.ToString();
      }
 
      return res;
    }

    // Create from db file
    // Tournament (isOnlineGame = false): players and results & config need to be already loaded
    public static TournamentDataHandler? LoadFromDatabase(SessionInfoDb? sessionInfoDb, bool isOnlineGame) {
        // Requires TournamentSessionDatabase to be opened beforehand, normally through
        // InitDatabaseConnection.
        BaseTournamentConfig tournamentConfig;
        TournamentGameResults? resultInfos = null;
        CurrentGameInfo? currentGameInfo = null;
        // Without stored session info, an empty SessionInfo is used.
        SessionInfo sessionInfo = sessionInfoDb?.GetSessionInfo() ?? new SessionInfo();
        // Games are loaded with the flag set to true, the value TournamentGameDb.GetGameJson uses
        // for ciphered rows. If no games can be loaded, nothing is resumed and null is returned.
        var tournamentGames = DatabaseTool.LoadGames(TournamentSessionDatabase, true);
        if (tournamentGames == null)
            return null;
        List<DivisionConfig> divisionConfigs = DatabaseTool.LoadDivisionConfigs(TournamentSessionDatabase!);
        // Online games build a plain BaseTournamentConfig without players. Tournaments build a
        // TournamentConfig with players, which the casted properties rely on.
        if (isOnlineGame) {
            BaseTournamentInfo tournamentInfo = DatabaseTool.LoadBaseTournamentInfo(TournamentSessionDatabase!, true);
            tournamentConfig = new BaseTournamentConfig(divisionConfigs, tournamentGames, tournamentInfo);
        } else {
            List<TournamentPlayer> players = DatabaseTool.LoadPlayers(TournamentSessionDatabase!);
            TournamentInfo tournamentInfo = DatabaseTool.LoadTournamentInfo(TournamentSessionDatabase!);
            tournamentConfig = new TournamentConfig(divisionConfigs, players, tournamentGames, tournamentInfo);
        }

        // Loading to keep in memory while playing
        if (DatabaseTool.DoesTableExist(TournamentSessionDatabase, "resultats")) {
            // The results table is optional, but if it exists and cannot be read, loading fails
            // and returns null.
            resultInfos = new TournamentGameResults(TournamentSessionDatabase!.Table<TournamentGameResultDb>(), true, out var success);
            if (!success) return null;
        }

        if (DatabaseTool.DoesTableExist(TournamentSessionDatabase, "partie_en_cours")) {
            // Only the first row of the unfinished-game table is read; a table with no rows would
            // make First throw.
            currentGameInfo = TournamentSessionDatabase!.Table<CurrentGameInfoDb>().First().CurrentGameInfo;
        }

        // Missing results or unfinished-game data are replaced with empty objects, so the session
        // never holds null for them.
        TournamentSession tournamentSession = new TournamentSession(sessionInfo, resultInfos ?? new TournamentGameResults(), currentGameInfo ?? new CurrentGameInfo());

        return new TournamentDataHandler(tournamentConfig, tournamentSession);
    }

    public string GetPlayGameButtonText(bool isSomeGameStored, bool isStoredGameEnded) {
        return TournamentSession.GetPlayGameButtonText(isSomeGameStored, isStoredGameEnded, IsOnlineGame, IsSynchronizedGame,
                                                       CurrentGameSettings, CurrentGameIsJoker);
    }
    
    /// <summary>
    /// Clears the static reference after closing, so a second call does nothing.
    /// </summary>
    public static void TryCloseDatabase() {
        if (TournamentSessionDatabase != null) {
            DatabaseTool.CloseReadOnlyDatabase(TournamentSessionDatabase);
            TournamentSessionDatabase = null;
        }
    }

    /// <summary>
    /// Returns null on success or the exception message on failure; both paths are logged.
    /// </summary>
    public string? ExportGameResults(string dbFilePath, string zipFilePath) {
        string? error = null;
        try {
            // Start by deleting the file if already exists
            FileTool.TryDeleteFile(dbFilePath);
            // Old files are removed first so that neither the database nor the zip reuses an
            // earlier export.
            FileTool.TryDeleteFile(zipFilePath);
            
            // Create the file
            SQLite.SQLiteConnection gameResultsExport = new(dbFilePath, storeDateTimeAsTicks:true);
            // Each stage is logged, so the log shows how far a failed export got.
            Logger.Log("ExportGameResults: gameResultsExport created");
            
            // Create tables we will use
            gameResultsExport.CreateTable<TournamentExportDatabaseMasterDb>();
            gameResultsExport.CreateTable<TournamentPlayerExportDb>();
            gameResultsExport.CreateTable<TournamentGameResultDb>();
            if (IsOnlineGame) 
                gameResultsExport.CreateTable<BaseTournamentInfoDb>();
            else 
                gameResultsExport.CreateTable<TournamentInfoDb>();
            Logger.Log("ExportGameResults: tables created");

            // Insert data
            gameResultsExport.Insert(new TournamentExportDatabaseMasterDb(
                "Export résultats topping simultané",
                "Résultats Topping simultané",
                DateTime.Now,
                IsOnlineGame ? 13 : 12,
                IsOnlineGame ? 3 : 7));
            // Online exports and tournament exports use different format and version values in the
            // master row. The export holds the tournament info, the current player with their
            // division, and one row per game result.
            gameResultsExport.Insert(TournamentConfig.TournamentInfo.CreateDb());
            gameResultsExport.Insert(new TournamentPlayerExportDb(CurrentPlayer, CurrentDivision));
            Logger.Log("ExportGameResults: data 1 inserted");
            foreach (var result in TournamentGameResults) {
                gameResultsExport.Insert(new TournamentGameResultDb(result, false));
            }
            Logger.Log("ExportGameResults: data 2 inserted");

            // Close
            DatabaseTool.CloseReadOnlyDatabase(gameResultsExport);
            // The database is closed before compressing so the zip reads a complete file.
            Logger.Log("ExportGameResults: database closed");
            
            // Compress
            FileTool.CompressWithPassword(dbFilePath, zipFilePath, "ZIP_PASSWORD_PLACEHOLDER");
            Logger.Log("ExportGameResults: compressed");
        } catch (Exception e) {
            // The full exception goes to the log; only its message is returned to the caller.
            Logger.Log("ExportGameResults ERROR: " + e);
            error = e.Message;
        } finally {
            // Delete db file
            FileTool.TryDeleteFile(dbFilePath);
        }

        // The uncompressed database has already been deleted in the finally block, whether or not
        // the export worked, so only the zip remains.
        return error;
    }

    /// <summary>
    /// Returns started and ended flags, or null when the stored session belongs to a different
    /// license number. A missing file gives two false flags.
    /// </summary>
    public static Pair<bool, bool>? GetOnlineGameOrTournamentStartedEndedInfo(
        string internalId, string? playerLicenseNumber, bool isOnlineGame) {
        
        // Opens without the in-use check, so this works while another instance has the file open.
        bool started = false, ended = false;
        // Open database connection
        var nullableDb = GetDatabaseConnection(internalId, false, isOnlineGame);
        // The connection is null when the session file does not exist.
        var db = nullableDb.first;
        if (db != null) {
            try {
                // LastEndedGameNum saved in table session
                if (DatabaseTool.DoesTableExist(db, "session")) {
                    // Read session
                    SessionInfoDb sessionInfoDb = db.Table<SessionInfoDb>().ElementAt(0);
                    
                    // Check session player
                    if (playerLicenseNumber != null) {
                        // If the stored player JSON fails to parse, the player check is skipped
                        // instead of rejecting the session.
                        TournamentPlayer? playerFromSessionInfoDb;
                        try {
                            playerFromSessionInfoDb =
                                JsonConvert.DeserializeObject<TournamentPlayer>(sessionInfoDb.PlayerJson);
                        } catch (Exception) {
                            playerFromSessionInfoDb = null;
                        }

                        // The finally block still closes the database on this early return.
                        if (playerFromSessionInfoDb != null &&
                            !playerFromSessionInfoDb.LicenseNumber.Equals(playerLicenseNumber))
                            return null;
                    }
                    
                    // Last ended game num more than 0 -> started
                    // If = nbGames -> ended
                    int gamesNumber = db.Table<TournamentGameDb>().Count();
                    // Compares the counter with the number of game rows. For example, with 5
                    // games, a value of 5 means started and ended, 2 means started only, and 0
                    // defers to the unfinished-game check.
                    if (sessionInfoDb.LastEndedGameNum == gamesNumber) {
                        ended = true;
                        started = true;
                    } else if (sessionInfoDb.LastEndedGameNum >= 1) {
                        started = true;
                    }
                }

                // Found game stored (LastEndedGameNum = 0) -> started
                if (!started && DatabaseTool.DoesTableExist(db, "partie_en_cours")) {
                    // A session with no finished game counts as started only if an unfinished game
                    // has a start time.
                    CurrentGameInfo currentGameInfo = db.Table<CurrentGameInfoDb>().First().CurrentGameInfo;
                    if (currentGameInfo.CurrentGameStartTime != null)
                        started = true;
                }
            }
            catch (Exception e) {
                // Errors are only logged, so the flags set before the failure are still returned.
                Logger.Log(e.ToString());
            }
            finally {
                
                // Closed in every case, including the early return for a player mismatch.
                DatabaseTool.CloseReadOnlyDatabase(db);
            }
        }
        
        // When the session table is missing, only the unfinished-game check can set started.
        return new Pair<bool,bool>(started, ended);
    }
}
