using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using SQLite;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.utils;

namespace TalreLia.tools;

/// <summary>
/// Files and folders of the app. The static part works the same everywhere; the platform
/// subclass (registered with DependencyService, read through BasePage.FileTool) knows where the
/// install is, where the licence token is kept and where temporary files go.
/// </summary>
public abstract class FileTool
{
    public enum AppEnum
    {
        TALRELIA, Classic
    }

    protected abstract AppEnum App { get; }

    public const string LicensedPlayersFileName = "licencies.db";

    private const string LOG_FILE_NAME = "log.txt";
    private const string KEYBOARD_LOG_FILE_NAME = "keyboard_log.txt";
    private const string NOT_LICENCIE_JWT_FILE_SUFFIX = "_not_licencie.jwt";
    private const string BASE_URL_FILE_NAME = "base_url.txt";
    private const string ACCENTUATED_WORDS_PACKAGE_FILE = "files/accentuated_words.db";

    private static readonly object LogLock = new();

    // ---- Folders ----

    /// <summary>
    /// The per-user data folder of the app (settings, saves, downloads, logs), not shown to the
    /// user.
    /// </summary>
    public static string BaseAppDataSystemFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), PlatformDependant.AppName);

    protected static string MacOsLibraryFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library");

    public virtual string BaseTmpFileStorageFolder => Path.Combine(BaseAppDataSystemFolder, "tmp");

    public static string SaveFolder => Path.Combine(BaseAppDataSystemFolder, "save");

    /// <summary>
    /// The shipped trial games (free_P1.txt ...), beside the program's files.
    /// </summary>
    public static string FreeGamesFolder => Path.Combine(AppContext.BaseDirectory, "files");

    public static string TournamentConfigImportFilePath => Path.Combine(BaseAppDataSystemFolder, "tournament_config_import.db");

    private static string TournamentSessionsFolder => Path.Combine(BaseAppDataSystemFolder, "tournaments");

    private static string BattleGamesFolder => Path.Combine(BaseAppDataSystemFolder, "battle");

    /// <summary>
    /// Ended games are stored by month: "mars 2024", the name the game file picker and the start
    /// dialog read back.
    /// </summary>
    public static string CurrentMonthGameFolderName => DateTools.CurrentMonthName + " " + DateTools.CurrentYear;

    public static string CurrentMonthGameFolderPath => Path.Combine(BasePaths.TalreLiaGamesDirectoryPath, CurrentMonthGameFolderName);

    public static string LogDirectoryPath => Path.Combine(BasePaths.AppDirectoryPath, "log");

    /// <summary>
    /// Used when the log cannot be written in the user's app folder.
    /// </summary>
    public static string FallbackLogDirectoryPath => Path.Combine(BaseAppDataSystemFolder, "log");

    public abstract string LicensedPlayersEditableFilePath { get; }

    // ---- Install and stored tokens (platform) ----

    public virtual string GetAppRepInstall(bool oldVersion = false)
    {
        return null;
    }

    public virtual void TryUpdateAppRepInstall()
    {
    }

    public abstract string GetIxroNix8RepInstall();

    public abstract string GetStoredJwt();

    public abstract void UpdateJwt(string jwt);

    /// <summary>
    /// One token per not-licensed account, each in its own file of the data folder; null when
    /// none is stored.
    /// </summary>
    public virtual string GetNotLicencieStoredJwt(string identifier)
    {
        var filePath = Path.Combine(BaseAppDataSystemFolder, identifier + NOT_LICENCIE_JWT_FILE_SUFFIX);
        return DoesFileExist(filePath) ? ReadFile(filePath) : null;
    }

    /// <summary>
    /// A null token removes the stored one.
    /// </summary>
    public virtual void UpdateNotLicencieJwt(string identifier, string jwt)
    {
        var filePath = Path.Combine(BaseAppDataSystemFolder, identifier + NOT_LICENCIE_JWT_FILE_SUFFIX);
        if (jwt == null)
            TryDeleteFile(filePath);
        else if (DoesFolderExist(BaseAppDataSystemFolder) || CreateDirectory(BaseAppDataSystemFolder))
            WriteIntoFile(filePath, jwt, false);
    }

    /// <summary>
    /// The address of the web server when the user set another one: the first line of
    /// base_url.txt in the data folder; null when there is none.
    /// </summary>
    public virtual string GetStoredBaseUrl()
    {
        var filePath = Path.Combine(BaseAppDataSystemFolder, BASE_URL_FILE_NAME);
        if (!DoesFileExist(filePath))
            return null;
        var baseUrl = ReadFile(filePath)?.Split('\n')[0].Trim();
        return string.IsNullOrEmpty(baseUrl) ? null : baseUrl;
    }

    public virtual string GetImagePathFromFilename(string imageName)
    {
        return imageName;
    }

    public ImageSource GetImageSourceFromFilename(string imageName)
    {
        return ImageSource.FromFile(GetImagePathFromFilename(imageName));
    }

    // ---- Files ----

    public static bool DoesFileExist(string filePath)
    {
        return !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
    }

    public static bool DoesFolderExist(string folderPath)
    {
        return !string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath);
    }

    /// <summary>
    /// Creates the folder and its missing parents; false (logged) when it cannot.
    /// </summary>
    public static bool CreateDirectory(string folderPath)
    {
        try
        {
            Directory.CreateDirectory(folderPath);
            return true;
        }
        catch (Exception e)
        {
            Logger.Log("CreateDirectory error: " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// True when the file is gone afterwards (a missing file counts as deleted).
    /// </summary>
    public static bool TryDeleteFile(string filePath)
    {
        try
        {
            if (DoesFileExist(filePath))
                File.Delete(filePath);
            return true;
        }
        catch (Exception e)
        {
            Logger.Log("TryDeleteFile error: " + e.Message);
            return false;
        }
    }

    public static bool TryDeleteFolder(string folderPath, bool recursive)
    {
        try
        {
            if (DoesFolderExist(folderPath))
                Directory.Delete(folderPath, recursive);
            return true;
        }
        catch (Exception e)
        {
            Logger.Log("TryDeleteFolder error: " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Appending adds the text as a new line (line ending included); otherwise the file is
    /// replaced by the text as it is.
    /// </summary>
    public static void WriteIntoFile(string filePath, string text, bool append = true)
    {
        if (append)
            File.AppendAllText(filePath, text + "\n");
        else
            File.WriteAllText(filePath, text);
    }

    /// <summary>
    /// The whole text of the file, null (logged) when it cannot be read.
    /// </summary>
    public static string ReadFile(string filePath)
    {
        try
        {
            return File.ReadAllText(filePath);
        }
        catch (Exception e)
        {
            Logger.Log("ReadFile error: " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// The open stream and a reader on it; the caller closes them.
    /// </summary>
    public static Tuple<Stream, StreamReader> OpenFile(string filePath)
    {
        Stream stream = File.OpenRead(filePath);
        return new Tuple<Stream, StreamReader>(stream, new StreamReader(stream));
    }

    public static string GetFileNameFromPath(string filePath)
    {
        return Path.GetFileName(filePath);
    }

    /// <summary>
    /// Adds to files every file of the folder and its sub-folders with this extension.
    /// </summary>
    public static void ListAllFiles(string folderPath, List<string> files, string extension)
    {
        if (DoesFolderExist(folderPath))
            files.AddRange(Directory.GetFiles(folderPath, "*." + extension, SearchOption.AllDirectories));
    }

    /// <summary>
    /// Lower-case hexadecimal MD5 of the file's bytes.
    /// </summary>
    public static string ComputeMd5(string filePath)
    {
        using var md5 = MD5.Create();
        using var stream = File.OpenRead(filePath);
        return Convert.ToHexString(md5.ComputeHash(stream)).ToLowerInvariant();
    }

    /// <summary>
    /// A new file name in the temporary folder (the folder is created); with createFile the empty
    /// file is created too. Null (logged) when the folder cannot be made.
    /// </summary>
    public string GetTempFileName(bool createFile)
    {
        try
        {
            Directory.CreateDirectory(BaseTmpFileStorageFolder);
            var filePath = Path.Combine(BaseTmpFileStorageFolder, Guid.NewGuid().ToString("N"));
            if (createFile)
                File.Create(filePath).Dispose();
            return filePath;
        }
        catch (Exception e)
        {
            Logger.Log("GetTempFileName error: " + e.Message);
            return null;
        }
    }

    public string GetResultsSaveFilePath(TrainingMode trainingMode)
    {
        return Path.Combine(SaveFolder, "results_" + trainingMode.ToString().ToLowerInvariant());
    }

    public string GetTournamentSessionFilePath(string internalId)
    {
        Directory.CreateDirectory(TournamentSessionsFolder);
        return Path.Combine(TournamentSessionsFolder, internalId + ".db");
    }

    public bool TournamentSessionFileExistsYet(string internalId)
    {
        return DoesFileExist(GetTournamentSessionFilePath(internalId));
    }

    /// <summary>
    /// A Battle game received from the server is kept ciphered with the device key; its path is
    /// returned (LoadDrivenGame with isCiphered reads it back).
    /// </summary>
    public string CipherAndStoreClientBattleGame(string gameId, string gameTxtContent)
    {
        Directory.CreateDirectory(BattleGamesFolder);
        var filePath = Path.Combine(BattleGamesFolder, gameId + ".txt");
        WriteIntoFile(filePath, CipheringTool.CipherFromUniqueId(gameTxtContent), false);
        return filePath;
    }

    // ---- Zip ----

    public static void ZipFile(string inputFilePath, string outputZipFilePath, string password)
    {
        ZipTool.ZipFile(inputFilePath, outputZipFilePath, password);
    }

    public static void CompressWithPassword(string inputFilePath, string outputZipFilePath, string password)
    {
        ZipTool.ZipFile(inputFilePath, outputZipFilePath, password);
    }

    /// <summary>
    /// One zip (no password) holding every file, each under its own name.
    /// </summary>
    public static void Compress_Windows(string outputZipFilePath, string[] filePaths)
    {
        using var zipStream = new ZipOutputStream(File.Create(outputZipFilePath));
        foreach (var filePath in filePaths)
        {
            zipStream.PutNextEntry(new ZipEntry(Path.GetFileName(filePath)));
            using (var fileStream = File.OpenRead(filePath))
                fileStream.CopyTo(zipStream);
            zipStream.CloseEntry();
        }
    }

    public class UnzipResult
    {
        public enum UnzipResultType
        {
            SUCCESS, WRONG_PASSWORD, ERROR
        }

        public UnzipResultType Type { get; }

        /// <summary>
        /// The extracted file on success.
        /// </summary>
        public string FilePath { get; }

        public string ErrorMessage { get; }

        public UnzipResult(UnzipResultType type, string filePath, string errorMessage)
        {
            Type = type;
            FilePath = filePath;
            ErrorMessage = errorMessage;
        }
    }

    /// <summary>
    /// Extracts the single file of a password-protected zip into the import file the tournament
    /// generation page reads.
    /// </summary>
    public UnzipResult TryUnzipFile(string zipFilePath, string password)
    {
        try
        {
            using var zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(zipFilePath);
            zipFile.Password = password;
            foreach (ZipEntry zipEntry in zipFile)
            {
                if (!zipEntry.IsFile)
                    continue;
                var outputFilePath = TournamentConfigImportFilePath;
                try
                {
                    using var inputStream = zipFile.GetInputStream(zipEntry);
                    using var outputStream = File.Create(outputFilePath);
                    inputStream.CopyTo(outputStream);
                }
                catch (ZipException e)
                {
                    TryDeleteFile(outputFilePath);
                    return new UnzipResult(UnzipResult.UnzipResultType.WRONG_PASSWORD, null, e.Message);
                }

                return new UnzipResult(UnzipResult.UnzipResultType.SUCCESS, outputFilePath, null);
            }

            return new UnzipResult(UnzipResult.UnzipResultType.ERROR, null, "Le fichier zip est vide.");
        }
        catch (Exception e)
        {
            Logger.Log("TryUnzipFile error: " + e);
            return new UnzipResult(UnzipResult.UnzipResultType.ERROR, null, e.Message);
        }
    }

    // ---- Shipped databases ----

    /// <summary>
    /// Copies the shipped accented-words database to dbFilePath and opens it; null (logged) when
    /// that fails.
    /// </summary>
    public static async Task<SQLiteConnection> TryLoadAccentuatedWordsFile(string dbFilePath)
    {
        return await TryCopyAndOpenPackageDatabase(ACCENTUATED_WORDS_PACKAGE_FILE, dbFilePath);
    }

    internal static async Task<SQLiteConnection> TryCopyAndOpenPackageDatabase(string packageFilePath, string dbFilePath)
    {
        try
        {
            await using (var inputStream = await FileSystem.OpenAppPackageFileAsync(packageFilePath))
            await using (var outputStream = File.Create(dbFilePath))
            {
                await inputStream.CopyToAsync(outputStream);
            }

            return new SQLiteConnection(dbFilePath, SQLiteOpenFlags.ReadOnly);
        }
        catch (Exception e)
        {
            Logger.Log("Loading " + packageFilePath + " failed: " + e.Message);
            return null;
        }
    }

    // ---- Games ----

    /// <summary>
    /// Reads a game file (absolute, or relative to the games folder; isCiphered for a stored
    /// Battle game). A missing or unreadable file gives a game whose IsValid is false.
    /// </summary>
    public static DrivenGame LoadDrivenGame(string gameFilePath, bool isPathRelative, bool isCiphered = false)
    {
        var absolutePath = isPathRelative ? Path.Combine(BasePaths.TalreLiaGamesDirectoryPath, gameFilePath) : gameFilePath;
        if (!DoesFileExist(absolutePath))
            return new DrivenGame(gameFilePath, isPathRelative, DrivenGame.ErrorType.FILE_MISSING);

        try
        {
            var content = ReadFile(absolutePath);
            if (isCiphered)
                content = CipheringTool.Decrypt(content);
            return ReadDrivenGame(gameFilePath, isPathRelative, content);
        }
        catch (Exception e)
        {
            Logger.Log("LoadDrivenGame error: " + e);
            return new DrivenGame(gameFilePath, isPathRelative, DrivenGame.ErrorType.PARSING_ERROR);
        }
    }

    /// <summary>
    /// Reads the text that GameFileExport writes: a two-line header (ODS version / vocabulary
    /// level, then game mode / Normal or Joker / bonuses), the rounds (" 2.\tRACK\tWORD \tH 8   32":
    /// each line gives its round's rack and the word of the round before), the total score, then
    /// one line per game played on it ("dd/MM/yyyy HH:mm Entraînement Normal 812").
    /// </summary>
    private static DrivenGame ReadDrivenGame(string gameFilePath, bool isPathRelative, string content)
    {
        var lines = content.Replace("\r", "").Split('\n');
        if (lines.Length < 2 || !GameFileHeader.IsFirstLineValid(lines[0]))
            return new DrivenGame(gameFilePath, isPathRelative, DrivenGame.ErrorType.PARSING_ERROR);

        var header = new GameFileHeader();
        var firstLine = lines[0].Split(GameFileHeader.GAME_MODE_SEPARATOR);
        header.SetOdsVersion(firstLine[0]);
        if (firstLine.Length > 1)
            header.SetVocLevel(VocLevelHelper.Parse(firstLine[1]) ?? VocLevel.ADULT);
        var secondLine = lines[1].Split(GameFileHeader.GAME_MODE_SEPARATOR);
        var gameSettings = GameSettings.Parse(secondLine[0], ScrabbleBonusValues.ParseAndFill(secondLine.Length > 2 ? secondLine[2] : ""));
        if (gameSettings == null)
            return new DrivenGame(gameFilePath, isPathRelative, DrivenGame.ErrorType.PARSING_ERROR);
        header.SetGameSettings(gameSettings, secondLine.Length > 1 && secondLine[1] == GameFileHeader.GetIsJokerGameDisplayName(true));

        var tirages = new List<string>();
        var solutions = new List<Pair<string, string>>();
        var scoresHistory = new List<GameFileHistoryItem>();
        int? totalScore = null;
        foreach (var line in lines.Skip(2))
        {
            var parts = line.Split('\t', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (parts.Length == 0)
                continue;
            if (totalScore != null)
            {
                var historyItem = ReadGameFileHistoryItem(line, gameSettings);
                if (historyItem != null)
                    scoresHistory.Add(historyItem);
            }
            else if (parts[0].EndsWith('.') && int.TryParse(parts[0].TrimEnd('.'), out _))
            {
                tirages.Add(parts[1]);
                if (parts.Length >= 4)
                    solutions.Add(ReadSolution(parts[2], parts[3]));
            }
            else if (parts.Length == 2)
            {
                solutions.Add(ReadSolution(parts[0], parts[1]));
            }
            else if (parts.Length == 1 && int.TryParse(parts[0], out int score))
            {
                totalScore = score;
            }
        }

        if (totalScore == null || tirages.Count == 0 || tirages.Count != solutions.Count)
            return new DrivenGame(gameFilePath, isPathRelative, DrivenGame.ErrorType.PARSING_ERROR);

        return new DrivenGame(gameFilePath, isPathRelative, header, totalScore.Value, tirages, solutions, scoresHistory);
    }

    /// <summary>
    /// "MAIS(O)N" and "H 8   32" give the word and its position "H8" (the points are not kept).
    /// </summary>
    private static Pair<string, string> ReadSolution(string word, string positionAndPoints)
    {
        var tokens = positionAndPoints.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return new Pair<string, string>(word, string.Concat(tokens.Take(tokens.Length - 1)));
    }

    /// <summary>
    /// A free-training line ("dd/MM/yyyy HH:mm Entraînement &lt;time settings&gt; &lt;score&gt;"); other
    /// lines give null.
    /// </summary>
    private static GameFileHistoryItem ReadGameFileHistoryItem(string line, GameSettings gameSettings)
    {
        var tokens = line.Trim().Split(' ');
        if (tokens.Length < 5 || tokens[2] != "Entraînement" || !int.TryParse(tokens[^1], out int playerScore))
            return null;
        var timeSettings = DuplicateTimeSettings.Parse(string.Join(" ", tokens[3..^1]));
        return timeSettings == null ? null : new GameFileHistoryItemFreeTraining(tokens[0], tokens[1], gameSettings, timeSettings, playerScore);
    }

    // ---- Log ----

    public static string GetExistingLogFilePath()
    {
        foreach (var folder in new[] { LogDirectoryPath, FallbackLogDirectoryPath })
        {
            var logFilePath = Path.Combine(folder, LOG_FILE_NAME);
            if (DoesFileExist(logFilePath))
                return logFilePath;
        }

        return null;
    }

    public static string GetLogFolderPathToOpen()
    {
        var logFilePath = GetExistingLogFilePath();
        return logFilePath != null ? Path.GetDirectoryName(logFilePath) : LogDirectoryPath;
    }

    /// <summary>
    /// Adds a dated line to the log (the keyboard log apart), in the user's app folder or, when
    /// that fails, in the data folder. Throws when neither can be written.
    /// </summary>
    public static void LogIntoDebugFile(string text, bool isKeyboardLog)
    {
        var line = DateTools.DateToString(DateTime.Now, "yyyy-MM-dd HH:mm:ss") + " " + text;
        var fileName = isKeyboardLog ? KEYBOARD_LOG_FILE_NAME : LOG_FILE_NAME;
        lock (LogLock)
        {
            try
            {
                Directory.CreateDirectory(LogDirectoryPath);
                WriteIntoFile(Path.Combine(LogDirectoryPath, fileName), line);
            }
            catch (Exception)
            {
                Directory.CreateDirectory(FallbackLogDirectoryPath);
                WriteIntoFile(Path.Combine(FallbackLogDirectoryPath, fileName), line);
            }
        }
    }

    public static void TryLogIntoDebugFile(string text, bool isKeyboardLog)
    {
        try
        {
            LogIntoDebugFile(text, isKeyboardLog);
        }
        catch (Exception e)
        {
            Console.WriteLine("TryLogIntoDebugFile error: " + e.Message);
        }
    }
}
