/*
 * Builds a tournament configuration export by generating one game per entry in GameTypeInfos and
 * writing them to an SQLite file. GenerateGames drives the work: each game is produced by
 * GameGenerator, or parsed from a text transcript when the debug path constant is set and its
 * conditions match. AddGameInTmpDatabase turns each game into JSON and buffers it in
 * TournamentGameDbs. FinalizeTournamentConfigFileExport then writes the divisions, players
 * (offline only), master, games and tournament-info tables, zips the result for offline exports,
 * and clears the buffer. Round time, penalty time and vocabulary level are always read from the
 * first settings entry, whichever game is being built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json;
using SQLite;

namespace TalreLia.ToppingTournament.GameGeneration;

public class TournamentConfigFileGenerator
{
    /// <summary>
    /// Because this is null, ShouldUseDebugForcedTxtGame returns false and every game comes from
    /// GameGenerator.GenerateGame; setting it to a file path enables the transcript branch.
    /// </summary>
    private const string DEBUG_FORCED_TXT_GAME_PATH = null;

    private string TournamentName { get; }
    private int TournamentPublicId { get; }
    private DateTime? StartDate { get; }
    private DateTime? EndDate { get; }
    private bool SendResultsToServer { get; }
    private bool IsOnlineGame { get; }
    private string TournamentPassword { get; }
    private int OdsNum { get; }
    private bool IsPauseAuthorized { get; }
    private bool IsRoundSkipAuthorized { get; }
    private bool IsInternetConnectionRequired { get; }
    private bool SendRoundResultsAtEachRound { get; }
    private bool IsSynchronizedGame { get; }

    private List<OnlineGameGenerationSettings> GameTypeInfos { get; }
    /// <summary>
    /// These three shortcuts need GameTypeInfos to have at least one entry, since First() throws
    /// InvalidOperationException on an empty list; with no entries the loop in GenerateGames does
    /// nothing and the export then fails in HandleDivisionsTable.
    /// </summary>
    private DuplicateTimeSettings DuplicateTimeSettings => GameTypeInfos.First().TimeSettings;
    private int PenaltyTimeSec => GameTypeInfos.First().PenaltyTimeSec;
    private VocLevel VocLevel => GameTypeInfos.First().VocLevel;
    public string OutputFilePath { get; }
    /// <summary>
    /// AddGameInTmpDatabase fills it, HandleGamesTable writes it, and
    /// FinalizeTournamentConfigFileExport empties it after writing every export file.
    /// </summary>
    private List<TournamentGameDb> TournamentGameDbs { get; } //<! Contains pairs (generatedGame ID, Game saved as JSON string in database) to create DB

    /// <summary>
    /// Each settings entry yields one game, so this count is the number of loop iterations in
    /// GenerateGames.
    /// </summary>
    public int GamesNumberToGenerate => GameTypeInfos.Count;

    public TournamentConfigFileGenerator(string tournamentName, DateTime? startDate, DateTime? endDate,
        int tournamentPublicId, bool isOnlineGame, bool sendResultsToServer,
        bool isPauseAuthorized, bool isRoundSkipAuthorized, bool isInternetConnectionRequired,
        bool sendRoundResultsAtEachRound, bool isSynchronizedGame, string tournamentPassword, int odsNum,
        List<OnlineGameGenerationSettings> gameTypeInfos, string outputFilePath)
    {
        TournamentName = tournamentName;
        StartDate = startDate;
        EndDate = endDate;
        TournamentPublicId = tournamentPublicId;
        IsOnlineGame = isOnlineGame;
        SendResultsToServer = sendResultsToServer;
        IsPauseAuthorized = isPauseAuthorized;
        IsRoundSkipAuthorized = isRoundSkipAuthorized;
        IsInternetConnectionRequired = isInternetConnectionRequired;
        SendRoundResultsAtEachRound = sendRoundResultsAtEachRound;
        IsSynchronizedGame = isSynchronizedGame;
        TournamentPassword = tournamentPassword;
        OdsNum = odsNum;
        GameTypeInfos = gameTypeInfos;
        OutputFilePath = outputFilePath;
        TournamentGameDbs = new List<TournamentGameDb>();
    }

    /// <summary>
    /// The ID is the buffer size plus one, so games get IDs 1, 2, 3… in generation order, and the
    /// numbering restarts at 1 after the buffer is cleared. Boolean flags are stored as 0/1 and the
    /// game mode as its integer value. The overall score is the sum of each round's best-word
    /// points.
    /// </summary>
    private void AddGameInTmpDatabase(GameGenerator.Game tournamentGame, bool isSynchronizedGame)
    {
        var tournamentGameId = TournamentGameDbs.Count + 1;

        var gameParameters =
            new TournamentGameParametersJson(tournamentGameId, DateTools.DateToString(DateTime.Now, "yyyy-MM-ddTHH:mm:ssK"),
                tournamentGame.IsJokerGame ? 1 : 0,
                tournamentGame.GameSettings.MaxPlayedLettersNumber,
                tournamentGame.GameSettings.PulledLettersNumber, tournamentGame.Rounds.Count,
                tournamentGame.TruncatedGameRoundsNumber, GetOverallScore(tournamentGame.Rounds),
                tournamentGame.GameSettings.ScrabbleBonusValues.GetSimplifiedValues(tournamentGame.GameSettings.MaxPlayedLettersNumber),
                (int)tournamentGame.TournamentGameMode,
                isSynchronizedGame ? 1 : 0, "J");

        var rounds = new Dictionary<int, TournamentGameRoundJson>();
        // Rounds are keyed from 1 in the order of tournamentGame.Rounds, so round 1 is the first
        // drawn round.
        int cpt = 1;
        foreach (var round in tournamentGame.Rounds)
        {
            var newRound = new TournamentGameRoundJson(round.HandLettersText, round.BestWord.WordWithLowerCaseJoker, round.BestWord.PositionString,
                round.BestWord.Points);

            rounds.Add(cpt, newRound);
            cpt++;
        }
        var toSerialize = new TournamentGameJson(gameParameters, rounds);
        TournamentGameDbs.Add(new TournamentGameDb(tournamentGameId, JsonConvert.SerializeObject(toSerialize)));
    }

    /// <summary>
    /// Adds the best word's points of each round; for example, rounds worth 30, 45 and 12 give 87,
    /// and an empty sequence gives 0.
    /// </summary>
    private static int GetOverallScore(IEnumerable<GameGenerator.GameRound> tournamentRounds)
    {
        return tournamentRounds.Sum(tournamentRound => tournamentRound.BestWord.Points);
    }


    /// <summary>
    /// Writes the main file. An offline export that sends results also gets a second copy built
    /// with sendResultsToServer false: the last four characters of the path are replaced, so
    /// "t.zip" becomes "t_sans-envoi.zip". The buffer is cleared only after both files exist,
    /// because each export reads TournamentGameDbs.
    /// </summary>
    private void FinalizeTournamentConfigFileExport()
    {
        ExportTournamentFile(IsOnlineGame, SendResultsToServer, OutputFilePath);


        if (!IsOnlineGame && SendResultsToServer)
        {
            // We need to generate a config file which must be exported manually rather than be sent to server
            var noSendFilePath = OutputFilePath.Remove(OutputFilePath.Length - 4) + "_sans-envoi.zip";
            ExportTournamentFile(IsOnlineGame, false, noSendFilePath);
        }

        TournamentGameDbs.Clear();
    }

    private void ExportTournamentFile(bool isOnlineGame, bool sendResultsToServer, string outputFilePath)
    {
        // Online exports write the database straight to the output path. Offline exports write a
        // sibling file whose last three characters become "db", for example "t.zip" → "t.db", and
        // zip it afterwards.
        var databasePath = isOnlineGame ? outputFilePath : outputFilePath.Remove(outputFilePath.Length - 3) + "db";

        // Stale files are deleted first so the tables below start empty; online, databasePath
        // equals outputFilePath, so one delete covers both.
        FileTool.TryDeleteFile(outputFilePath);

        if (!isOnlineGame)
        {
            FileTool.TryDeleteFile(databasePath);
        }

        // The second argument is sqlite-net's storeDateTimeAsTicks, so DateTime columns such as
        // the master row's timestamp are stored as ticks.
        var databaseExport = new SQLiteConnection(databasePath, true);

        HandleDivisionsTable(databaseExport);

        if (!IsOnlineGame)
        {
            HandlePlayersTable(databaseExport); // in export because required by old versions of Evtj who refuse to work without this table even if empty
        }

        HandleMasterTable(databaseExport, isOnlineGame);
        HandleGamesTable(databaseExport);
        HandleTournamentTable(databaseExport, isOnlineGame, sendResultsToServer);

        // The connection is closed before zipping so the database file is complete on disk.
        DatabaseTool.CloseReadOnlyDatabase(databaseExport);

        if (!isOnlineGame)
        {
            // When a tournament password is set, the zip password is that password plus a fixed
            // suffix; otherwise null is passed and the zip gets no password.
            var zipPassword = string.IsNullOrEmpty(TournamentPassword) ? null : $"{TournamentPassword}<TOURNAMENT_PASSWORD_SUFFIX>";

            FileTool.ZipFile(databasePath, outputFilePath, zipPassword);
            // Only the zip remains; the intermediate .db file is removed.
            FileTool.TryDeleteFile(databasePath);
        }
    }

    /// <summary>
    /// Writes four identical divisions numbered 1 to 4. All of them share the first settings
    /// entry's round time and penalty time and pass -1 as missedTopsAuthorizedNumber.
    /// </summary>
    private void HandleDivisionsTable(SQLiteConnection databaseExport)
    {
        var timePerRound = DuplicateTimeSettings.RoundTime;
        var penaltyTime = PenaltyTimeSec;
        var div1 = new DivisionConfig(1, 0, 0,
            penaltyTime, 0,
            true, missedTopsAuthorizedNumber: -1,
            roundTime: timePerRound);
        var div2 = new DivisionConfig(2, 0, 0,
            penaltyTime, 0,
            true,
            missedTopsAuthorizedNumber: -1,
            roundTime: timePerRound);
        var div3 = new DivisionConfig(3, 0, 0,
            penaltyTime, 0,
            true,
            missedTopsAuthorizedNumber: -1,
            roundTime: timePerRound);
        var div4 = new DivisionConfig(4, 0, 0,
            penaltyTime, 0,
            true,
            missedTopsAuthorizedNumber: -1,
            roundTime: timePerRound);

        databaseExport.CreateTable<DivisionConfig>();
        databaseExport.Insert(div1);
        databaseExport.Insert(div2);
        databaseExport.Insert(div3);
        databaseExport.Insert(div4);
    }

    private static void HandlePlayersTable(SQLiteConnection databaseExport)
    {
        databaseExport.CreateTable<TournamentPlayer>();
    }

    /// <summary>
    /// isSimultane receives isOnlineGame and selects both the database type code (101 or 100) and
    /// the player mode (3 or 7) written to the single master row.
    /// </summary>
    private static void HandleMasterTable(SQLiteConnection databaseExport, bool isSimultane)
    {
        var tournamentDatabaseType = isSimultane ? 101 : 100;
        var playerMode = isSimultane ? 3 : 7;

        var tournamentExportDatabaseMaster = new TournamentExportDatabaseMasterDb("Export paramètres tournoi topping",
            "Tournoi Topping",
            DateTime.Now,
            tournamentDatabaseType, playerMode);
        databaseExport.BeginTransaction();
        databaseExport.CreateTable<TournamentExportDatabaseMasterDb>();
        databaseExport.Insert(tournamentExportDatabaseMaster);
        databaseExport.Commit();
    }

    /// <summary>
    /// Inserts every buffered game inside one transaction, in generation order, so IDs match
    /// insertion order.
    /// </summary>
    private void HandleGamesTable(SQLiteConnection databaseExport)
    {
        databaseExport.BeginTransaction();
        databaseExport.CreateTable<TournamentGameDb>();
        foreach (var tournamentGame in TournamentGameDbs)
        {
            databaseExport.Insert(tournamentGame);
        }

        databaseExport.Commit();
    }

    /// <summary>
    /// From Evtj documentation: "
    /// Table TOURNOI_INFO
    /// Cette table contient une seule ligne qui indique des paramètres de tournoi.
    /// La table est vide si le fichier ne contient pas de paramètres de tournoi
    /// TOURNOI_ADMIN le nom de l'administrateur du tournoi (non utilisé par Evtj, utilisé si export    de fichier pour le serveur de tournoi)
    /// TOUNRNOI_ID id du tournoi (non utilisé par Evtj, utilisé si export de fichier pour le serveur de tournoi)
    /// TOURNOI_NAME le nom du tournoi
    /// TOURNOI_PASSWORD un code destiné à la validation pour la délivrance du certificat de participation (non utilisé par Evtj)
    /// TOURNOI_DATE_START la date de début du tournoi
    /// TOURNOI_DATE_END la date de fin du tournoi
    /// All dates are unused.
    /// "
    /// </summary>
    private void HandleTournamentTable(SQLiteConnection databaseExport, bool isOnlineGame, bool sendResultsToServer)
    {
        // We create unique ID for the tournament.
        // All tournaments should have a unique ID.
        var tournamentUuid = DatabaseTool.GenerateUuid;
        // Online exports build a BaseTournamentInfo with an empty name and null dates. Offline
        // exports build a full TournamentInfo with the name, dates and two empty strings. The
        // offline branch calls StartDate!.Value and EndDate!.Value, which throw
        // InvalidOperationException if either date is null.
        var tournamentInfo = isOnlineGame ? 
            BaseTournamentInfo.Build(TournamentPublicId, tournamentUuid, "", null, null,
                OdsNum, VocLevel,
                IsPauseAuthorized, IsRoundSkipAuthorized, IsInternetConnectionRequired, SendRoundResultsAtEachRound, IsSynchronizedGame)
            :
            TournamentInfo.Build(TournamentPublicId, tournamentUuid, sendResultsToServer, TournamentName, StartDate!.Value, EndDate!.Value,
                OdsNum, VocLevel,
                "", "",
                IsPauseAuthorized, IsRoundSkipAuthorized, IsInternetConnectionRequired, SendRoundResultsAtEachRound, IsSynchronizedGame)
            ;

        databaseExport.BeginTransaction();

        // The table created must match the info type chosen above, because CreateDb on that object
        // produces the row inserted next.
        if (isOnlineGame)
        {
            databaseExport.CreateTable<BaseTournamentInfoDb>();
        }
        else
        {
            databaseExport.CreateTable<TournamentInfoDb>();
        }
        
        databaseExport.Insert(tournamentInfo.CreateDb());
        databaseExport.Commit();
    }

    /// <summary>
    /// Cancellation is checked before each game and returns false without writing any file. A
    /// failed game ends the loop, but the export still runs with the games generated so far, and
    /// false is returned. generatedGamesNumber is passed by reference so progress can span several
    /// generators: for example 3 done out of 12 total reports 0.25. Progress is reported on the UI
    /// thread.
    /// </summary>
    public bool GenerateGames(IProgress<double> progress, CancellationToken cancellationToken, ref int generatedGamesNumber, int totalGamesNumberToGenerate)
    {
        var success = true;
        for (var i = 0; i < GamesNumberToGenerate && success; i++)
        {
            if (!cancellationToken.IsCancellationRequested)
            {
                var beforeGeneration = TimeUtils.CurrentTickTimeMillis();

                var onlineGameGenerationSettings = GameTypeInfos[i];
                // OdsNum and VocLevel come from the generator (VocLevel from the first entry).
                // Settings, joker flag, mode, synchronization and truncation come from the current
                // entry.
                success = GenerateAndAddGame(
                    onlineGameGenerationSettings.GameSettings,
                    onlineGameGenerationSettings.IsJokerGame,
                    OdsNum,
                    VocLevel,
                    onlineGameGenerationSettings.TournamentGameMode,
                    onlineGameGenerationSettings.IsSynchronizedGame,
                    onlineGameGenerationSettings.TruncatedGameRoundsNumber);

                Logger.Log($"Game n°{i + 1} generation: {(success ? "SUCCESS" : "FAILURE")} " +
                           $"in {TimeUtils.CurrentTickTimeMillis() - beforeGeneration} ms");

                // The counter advances even when the game failed, so progress still reaches the
                // slot this game would have filled.
                generatedGamesNumber += 1;
                var percent = (generatedGamesNumber) / (double)totalGamesNumberToGenerate;
                PlatformDependant.RunOnUiThread(() => { progress.Report(percent); });
            }
            else
            {
                return false;
            }
        }

        FinalizeTournamentConfigFileExport();
        return success;
    }

    /// <summary>
    /// A null game counts as a failure and adds nothing to the buffer; otherwise the game is
    /// serialized with the entry's synchronization flag.
    /// </summary>
    private bool GenerateAndAddGame(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel,
        TournamentGameMode tournamentGameMode, bool isSynchronizedGame, int truncatedGameRoundsNumber)
    {
        var game = ShouldUseDebugForcedTxtGame(isSynchronizedGame, tournamentGameMode, truncatedGameRoundsNumber)
            ? BuildDebugForcedTxtGame(gameSettings, isJokerGame, odsNum, vocLevel, tournamentGameMode,
                truncatedGameRoundsNumber)
            : GameGenerator.GenerateGame(gameSettings, isJokerGame, odsNum, vocLevel, tournamentGameMode, truncatedGameRoundsNumber);

        if (game != null)
        {
            AddGameInTmpDatabase(game, isSynchronizedGame);
        }

        return game != null;
    }

    /// <summary>
    /// The transcript is used only when all five conditions hold: a path is set, the export is
    /// online, the game is synchronized, the mode is DUPLICATE and exactly 12 rounds are requested.
    /// </summary>
    private bool ShouldUseDebugForcedTxtGame(bool isSynchronizedGame, TournamentGameMode tournamentGameMode,
        int truncatedGameRoundsNumber)
    {
        return !string.IsNullOrEmpty(DEBUG_FORCED_TXT_GAME_PATH)
               && IsOnlineGame
               && isSynchronizedGame
               && tournamentGameMode == TournamentGameMode.DUPLICATE
               && truncatedGameRoundsNumber == 12;
    }

    /// <summary>
    /// Each non-blank line adds to either the draw list or the solution list, and rounds pair the
    /// two lists by position. The round count is the shorter list, capped by
    /// truncatedGameRoundsNumber when that is positive: 15 draws, 14 solutions and a cap of 12 give
    /// 12 rounds. No usable rounds returns null, which GenerateAndAddGame reports as a failure.
    /// </summary>
    private static GameGenerator.Game BuildDebugForcedTxtGame(GameSettings gameSettings, bool isJokerGame, int odsNum,
        VocLevel vocLevel, TournamentGameMode tournamentGameMode, int truncatedGameRoundsNumber)
    {
        var draws = new List<string>();
        var solutions = new List<DebugTxtSolution>();
        foreach (var line in File.ReadLines(DEBUG_FORCED_TXT_GAME_PATH!))
        {
            if (string.IsNullOrWhiteSpace(line))
            {
                continue;
            }

            TryParseDebugTxtGameLine(line, draws, solutions);
        }

        var roundsCount = Math.Min(draws.Count, solutions.Count);
        if (truncatedGameRoundsNumber > 0)
        {
            roundsCount = Math.Min(roundsCount, truncatedGameRoundsNumber);
        }

        if (roundsCount == 0)
        {
            return null;
        }

        var rounds = new List<GameGenerator.GameRound>();
        for (var i = 0; i < roundsCount; i++)
        {
            var bestWord = BuildDebugTxtNewWord(solutions[i]);
            // isoTopsNumber is set to -1 for every transcript round.
            rounds.Add(new GameGenerator.GameRound(draws[i], bestWord, isoTopsNumber: -1));
        }

        return new GameGenerator.Game(rounds, gameSettings, isJokerGame, odsNum, vocLevel, tournamentGameMode,
            truncatedGameRoundsNumber);
    }

    /// <summary>
    /// A line starting with a digit must look like "N. DRAW …". Its first token after the dot is
    /// added as a draw, and for N other than 1 with at least four tokens the rest is read as a
    /// solution, so "2. ABCDEFG WORD H 8 24" gives draw "ABCDEFG" and solution WORD/H8/24. Other
    /// lines with at least three tokens are read entirely as a solution.
    /// </summary>
    private static void TryParseDebugTxtGameLine(string line, ICollection<string> draws,
        ICollection<DebugTxtSolution> solutions)
    {
        var trimmedLine = line.Trim();
        // trimmedLine is non-empty here because the caller skips blank and whitespace-only lines,
        // so index 0 exists.
        if (char.IsDigit(trimmedLine[0]))
        {
            var candidateStart = trimmedLine.IndexOf('.');
            // Lines without a dot followed by whitespace, such as "12.5", are ignored entirely.
            if (candidateStart < 0 || candidateStart + 1 >= trimmedLine.Length ||
                !char.IsWhiteSpace(trimmedLine[candidateStart + 1]))
            {
                return;
            }

            if (!int.TryParse(trimmedLine[..candidateStart].Trim(), out var candidateNumber))
            {
                return;
            }

            var splitCandidate = trimmedLine[(candidateStart + 1)..]
                .Split(null as char[], StringSplitOptions.RemoveEmptyEntries);
            if (splitCandidate.Length >= 1)
            {
                draws.Add(splitCandidate[0]);
            }

            // The tokens after the draw on the line numbered 1 are never read as a solution.
            if (candidateNumber != 1 && splitCandidate.Length >= 4)
            {
                TryAddDebugTxtSolution(splitCandidate, wordIndex: 1, solutions);
            }
        }
        else
        {
            var newWordSplit = trimmedLine.Split(null as char[], StringSplitOptions.RemoveEmptyEntries);
            if (newWordSplit.Length >= 3)
            {
                TryAddDebugTxtSolution(newWordSplit, wordIndex: 0, solutions);
            }
        }
    }

    /// <summary>
    /// The last token must parse as an integer score, or the line is skipped. The word token loses
    /// any '*' characters, and the tokens between word and score are joined without spaces:
    /// ["WORD","H","8","24"] gives position "H8". An empty word or position adds nothing.
    /// </summary>
    private static void TryAddDebugTxtSolution(IReadOnlyList<string> parts, int wordIndex,
        ICollection<DebugTxtSolution> solutions)
    {
        var scoreIndex = parts.Count - 1;
        if (!int.TryParse(parts[scoreIndex], out var score))
        {
            return;
        }

        var word = parts[wordIndex].Replace("*", "");
        var position = "";
        for (var i = wordIndex + 1; i < scoreIndex; i++)
        {
            position += parts[i];
        }

        if (!string.IsNullOrEmpty(word) && !string.IsNullOrEmpty(position))
        {
            solutions.Add(new DebugTxtSolution(word, position, score));
        }
    }

    /// <summary>
    /// Letters inside parentheses are jokers: they are upper-cased and their index in the flat word
    /// is recorded, so "AB(c)D" becomes "ABCD" with joker index 2. An unclosed '(' turns the rest
    /// of the word into jokers.
    /// </summary>
    private static TalreLia.board.NewWord BuildDebugTxtNewWord(DebugTxtSolution solution)
    {
        var flatWord = "";
        var jokerIndexes = new List<int>();
        for (var i = 0; i < solution.Word.Length; i++)
        {
            var c = solution.Word[i];
            if (c == '(')
            {
                i++;
                while (i < solution.Word.Length && solution.Word[i] != ')')
                {
                    jokerIndexes.Add(flatWord.Length);
                    flatWord += char.ToUpper(solution.Word[i]);
                    i++;
                }
            }
            else
            {
                flatWord += c;
            }
        }

        return new TalreLia.board.NewWord(flatWord, TalreLia.board.SquareMove.ParseFromStringPosition(solution.Position),
            solution.Points, jokerIndexes, 0, new List<int>());
    }

    /// <summary>
    /// Immutable record of one parsed solution line: word with parentheses still in place, joined
    /// position text, and points.
    /// </summary>
    private sealed class DebugTxtSolution
    {
        public DebugTxtSolution(string word, string position, int points)
        {
            Word = word;
            Position = position;
            Points = points;
        }

        public string Word { get; }
        public string Position { get; }
        public int Points { get; }
    }
}
