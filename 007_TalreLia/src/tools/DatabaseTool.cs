/*
 * Gathers static helpers for the app's SQLite files: format and version numbers written to master
 * tables, table names and date patterns, loaders that read whole tables into sorted lists or
 * dictionaries, and maintenance steps that rebuild a table inside a transaction. Several methods
 * open the licence database read-only from BasePage.FileTool.LicensedPlayersEditableFilePath. Once
 * they have read it, they close it through CloseReadOnlyDatabase, which also removes its -wal and
 * -shm side files. ShowLicenciesPlayersList instead hands the open connection to a background
 * task. Whether a licence is current is worked out by comparing the current date with each
 * player's Season and Federation.
 */
using TalreLia.connection.clientserver;
using TalreLia.game;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.security;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace TalreLia.tools
{
    /// <summary>
    /// Utilitaire de manipulation de la base de données.
    /// </summary>
    public static class DatabaseTool
    {
        // ========== tournamentinfo_exportdb_format != 0 ==========
        public const int TOURNAMENT_IMPORT_DATABASE_FORMAT = 100;
        public const int TOURNAMENT_IMPORT_DATABASE_CURRENT_VERSION = 7;

        public const int ONLINE_GAME_IMPORT_DATABASE_FORMAT = 101;
        public const int ONLINE_GAME_IMPORT_DATABASE_CURRENT_VERSION = 3;
        // ========== ========================= ==========

        // ========== tournamentresults_exportdb_format != 0 ==========
        public const int TOURNAMENT_EXPORT_RESULTS_DATABASE_FORMAT = 12;
        public const int TOURNAMENT_EXPORT_RESULTS_DATABASE_CURRENT_VERSION = 7;

        public const int ONLINE_GAME_EXPORT_RESULTS_DATABASE_FORMAT = 13;
        public const int ONLINE_GAME_EXPORT_RESULTS_DATABASE_CURRENT_VERSION = 3;
        // ========== ========================= ==========

        // ========== sessiondb_format != 0 ==========
        private const int TOURNAMENT_SESSION_DATABASE_FORMAT = 200;
        /// <summary>
        /// Tournament sessions are written with format 200 and this version by
        /// UpdateSessionFileMasterTable. The format constant above is private, so other classes can
        /// only reach that value through that method.
        /// </summary>
        public const int TOURNAMENT_SESSION_DATABASE_CURRENT_VERSION = 5;

        /// <summary>
        /// IsOnlineGame still accepts this value, so session files tagged 101 are read as online
        /// games. The number is the same as ONLINE_GAME_IMPORT_DATABASE_FORMAT.
        /// </summary>
        [Obsolete("OLD_ONLINE_GAME_SESSION_DATABASE_FORMAT is deprecated, use ONLINE_GAME_SESSION_DATABASE_FORMAT instead.")]
        public const int OLD_ONLINE_GAME_SESSION_DATABASE_FORMAT = 101;
        public const int ONLINE_GAME_SESSION_DATABASE_FORMAT = 201;
        public const int ONLINE_GAME_SESSION_DATABASE_CURRENT_VERSION = 3;
        // ========== ==================== ==========

        // ========== licensedsportsmen format ==========
        public const int LICENSED_PLAYERS_DATABASE_FORMAT = 50;
        // ========== =============== ==========

        public const string DIVISION_CONFIG_TABLE_NAME = "divisions";
        /// <summary>
        /// These are the names of tables inside the database files. DoesTableExist takes such a
        /// name and reports whether the file holds that table.
        /// </summary>
        public const string PLAYERS_TABLE_NAME = "joueurs";
        public const string MASTER_TABLE_NAME = "master";
        public const string GAMES_TABLE_NAME = "parties";
        public const string TOURNAMENT_INFO_TABLE_NAME = "tournoi";
        public const string SESSION_INFO_TABLE_NAME = "session";
        public const string GAME_RESULTS_TABLE_NAME = "resultats";
        public const string CURRENT_GAME_INFO_TABLE_NAME = "partie_en_cours";
        public const string CURRENT_GAME_BACKUP_TABLE_NAME = "sauvegarde_partie";
        public const string PLAYER_EXPORT_TABLE_NAME = "joueur";
        public const string LICENSED_PLAYERS_TABLE_NAME = "licencies";
        public const string YOUNG_VOC_TABLE_NAME = "words_level";

        /// <summary>
        /// DATE_TIME_FORMATTING ends with K, so the offset or Z is written. The server pattern has
        /// no offset and a space instead of T, and DownloadedTournamentInfo parses server dates
        /// with it.
        /// </summary>
        public const string DATE_TIME_FORMATTING = "yyyy-MM-ddTHH:mm:ssK";
        public const string SERVER_DATE_TIME_FORMATTING = "yyyy-MM-dd HH:mm:ss";
        public const string SIMPLE_DATE_FORMATTING = "yyyy-MM-dd";

        /// <summary>
        /// Each read builds a new identifier of 8 characters, each picked on its own through
        /// ThreadSafeRandom.GetInt from upper- and lower-case letters and digits. Repeats are
        /// possible and nothing checks uniqueness. GenerateUuid does the same with 16 characters,
        /// and GenerateSimpleUuid with 4 taken from upper-case letters and digits only.
        /// </summary>
        public static string GenerateShortUuid => new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", 8).Select(s => s[ThreadSafeRandom.GetInt(s.Length - 1)]).ToArray());
        public static string GenerateUuid => new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", 16).Select(s => s[ThreadSafeRandom.GetInt(s.Length - 1)]).ToArray());
        public static string GenerateSimpleUuid => new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", 4).Select(s => s[ThreadSafeRandom.GetInt(s.Length - 1)]).ToArray());

        /// <summary>
        /// Reads every row of the table into a new list and orders it with DivisionConfigComparer.
        /// An empty table gives an empty list.
        /// </summary>
        public static List<DivisionConfig> LoadDivisionConfigs(SQLiteConnection sqLiteConnection)
        {
            var divisionConfigs = new List<DivisionConfig>(sqLiteConnection.Table<DivisionConfig>());
            divisionConfigs.Sort(new DivisionConfig.DivisionConfigComparer());
            return divisionConfigs;
        }

        /// <summary>
        /// Same pattern as LoadDivisionConfigs, ordered by TournamentPlayerComparer.
        /// </summary>
        public static List<TournamentPlayer> LoadPlayers(SQLiteConnection sqLiteConnection)
        {
            var players = new List<TournamentPlayer>(sqLiteConnection.Table<TournamentPlayer>());
            players.Sort(new TournamentPlayer.TournamentPlayerComparer());
            return players;
        }

        /// <summary>
        /// Maps each stored game number to its game, passing areGamesCiphered to GetGameJson for
        /// each row. A single row that gives null makes the whole result null rather than a partial
        /// map. Two rows with the same GameNum make Dictionary.Add throw.
        /// </summary>
        public static Dictionary<int, TournamentGame> LoadGames(SQLiteConnection sqLiteConnection, bool areGamesCiphered)
        {
            var tournamentGameJsons = sqLiteConnection.Table<TournamentGameDb>();

            var gameNumberGame = new Dictionary<int, TournamentGame>();

            foreach (var tournamentGameJson in tournamentGameJsons)
            {
                var gameJson = tournamentGameJson.GetGameJson(areGamesCiphered);
                if (gameJson == null)
                    return null;

                gameNumberGame.Add(tournamentGameJson.GameNum, gameJson.TournamentGame);
            }

            return gameNumberGame;
        }

        /// <summary>
        /// Reads the one expected row of the tournament info table, and First throws when the table
        /// is empty. failIfNoDate is passed on to the row's conversion.
        /// </summary>
        public static BaseTournamentInfo LoadBaseTournamentInfo(SQLiteConnection sqLiteConnection, bool failIfNoDate = true)
        {
            return sqLiteConnection.Table<BaseTournamentInfoDb>().First().TournamentInfo(failIfNoDate);
        }

        public static TournamentInfo LoadTournamentInfo(SQLiteConnection sqLiteConnection)
        {
            // Always asks for a date. The as cast gives null when the converted info is not a
            // TournamentInfo.
            return sqLiteConnection.Table<TournamentInfoDb>().First().TournamentInfo(true) as TournamentInfo;
        }

        public static TournamentExportDatabaseMasterDb LoadTournamentDatabaseMaster(SQLiteConnection sqLiteConnection)
        {
            return sqLiteConnection.Table<TournamentExportDatabaseMasterDb>().First();
        }

        public static bool DoesTableExist(SQLiteConnection database, string tableName)
        {
            // GetTableInfo lists a table's columns, so a missing table gives zero columns and
            // false.
            return database.GetTableInfo(tableName).Count > 0;
        }

        public static int GetTotalValuesAmount(Dictionary<string, int> dictionary)
        {
            // An empty dictionary gives 0. A total beyond int range makes the LINQ Sum throw
            // OverflowException.
            return dictionary.Sum(keyValuePair => keyValuePair.Value);
        }

        /// <summary>
        /// Chiffre les parties de la base de données.
        /// </summary>
        /// <param name="sqLiteConnection">La base de données.</param>
        public static void CipherGames(SQLiteConnection sqLiteConnection)
        {
            // All rows are read and ciphered into memory before the transaction starts, because
            // the table is dropped next and its old rows are lost at that point. Each row keeps
            // its GameNum.
            var tournamentGameJsons = sqLiteConnection.Table<TournamentGameDb>();
            var cipheredGameJsons = new List<TournamentGameDb>();

            foreach (var tournamentGameJson in tournamentGameJsons)
                cipheredGameJsons.Add(new TournamentGameDb(tournamentGameJson.GameNum, CipheringTool.CipherFromUniqueId(tournamentGameJson.Json)));

            // The drop, the recreate and every insert sit in one transaction that is committed
            // only after all ciphered rows are written.
            sqLiteConnection.BeginTransaction();

            sqLiteConnection.DropTable<TournamentGameDb>();
            sqLiteConnection.CreateTable<TournamentGameDb>();

            foreach (var cipheredGameJson in cipheredGameJsons)
                sqLiteConnection.Insert(cipheredGameJson);

            sqLiteConnection.Commit();
        }

        /// <summary>
        /// Charge les joueurs licenciés valides à la date du jour.
        /// </summary>
        /// <param name="sqLiteConnection">La base de données des licenciés.</param>
        /// <returns>La liste des joueurs licenciés valides à la date du jour.</returns>
        public static List<TournamentPlayer> LoadCurrentlyLicensedPlayers(SQLiteConnection sqLiteConnection, bool excludePlayersWithExpiredLicense = true)
        {
            var licensedPlayers = sqLiteConnection.Table<LicensedPlayer>();

            var players = new List<TournamentPlayer>();
            var now = DateTime.Now;
            // From September the expected season is one higher. Example: with Year - 2020 = 4 in
            // October, firstSeason is true and correctSeason = 49 + 4 + 1 = 54. In February of the
            // next year it is 49 + 5 + 0 = 54 as well.
            var firstSeason = now.Month >= 9;
            var correctSeason = 49 + (now.Year - 2020) + (firstSeason ? 1 : 0);

            foreach (var licensedPlayer in licensedPlayers)
            {
                // Only FR players are dropped, and only when the filter is on. A Season below
                // correctSeason is skipped, except that from September the previous season
                // (correctSeason - 1) is still kept. With 54 in October, seasons 53 and 54 stay
                // and 52 is skipped. With 54 in February, 53 is skipped.
                if (excludePlayersWithExpiredLicense && licensedPlayer.Federation.Equals("FR") && licensedPlayer.Season < correctSeason
                    && !(firstSeason && licensedPlayer.Season == correctSeason - 1))
                    continue;

                players.Add(new TournamentPlayer(licensedPlayer));
            }

            players.Sort(new TournamentPlayer.TournamentPlayerComparer());
            return players;
        }

        /// <summary>
        /// Vérifie si un joueur doit passer en licencié étranger à la date du jour.
        /// </summary>
        /// <param name="licenseNumber">Le numéro de licencié du joueur à vérifier.</param>
        /// <returns>S'il doit passer en étranger à la date du jour.</returns>
        [SuppressMessage("ReSharper", "ConstantNullCoalescingCondition")]
        public static bool? NeedsToRenewLicense(string licenseNumber)
        {
            // Returns null when the file is absent, or when opening or reading it throws, in which
            // case the error is logged. Otherwise it returns the overload's answer, which is
            // itself null for an unknown licence number.
            var originalFilePath = BasePage.FileTool.LicensedPlayersEditableFilePath;
            try
            {
                if (FileTool.DoesFileExist(originalFilePath))
                {
                    var sqLiteConnection = new SQLiteConnection(originalFilePath, SQLiteOpenFlags.ReadOnly, true);
                    var needsToRenewLicense = NeedsToRenewLicense(sqLiteConnection, licenseNumber);
                    CloseReadOnlyDatabase(sqLiteConnection);
                    return needsToRenewLicense;
                }
            }
            catch (Exception e)
            {
                Logger.Log("db_licencies_problem (" + originalFilePath + "): " + e);
            }

            return null;
        }

        /// <summary>
        /// Vérifie si un joueur doit passer en licencié étranger à la date du jour.
        /// </summary>
        /// <param name="sqLiteConnection">La base de données des licenciés.</param>
        /// <param name="licenseNumber">Le numéro de licencié du joueur à vérifier.</param>
        /// <returns>S'il doit passer en étranger à la date du jour.</returns>
        private static bool? NeedsToRenewLicense(SQLiteConnection sqLiteConnection, string licenseNumber)
        {
            var licensedPlayers = sqLiteConnection.Table<LicensedPlayer>();

            var now = DateTime.Now;
            // Here the season moves on from November, not September. With Year - 2020 = 4: in
            // October correctSeason is 53, so an FR player with Season 53 gets false. In November
            // it becomes 54 and the same player gets true.
            var firstSeason = now.Month >= 11;
            var correctSeason = 49 + (now.Year - 2020) + (firstSeason ? 1 : 0);

            foreach (var licensedPlayer in licensedPlayers)
            {
                // The first row whose licence number is exactly equal decides the answer. Non-FR
                // players always get false.
                if (licensedPlayer.LicenseNumber.Equals(licenseNumber))
                    return licensedPlayer.Federation.Equals("FR") && licensedPlayer.Season < correctSeason;
            }

            return null;
        }

        /// <summary>
        /// Ferme une base de données en lecture seule.
        /// </summary>
        /// <param name="database">La base de données à fermer.</param>
        public static void CloseReadOnlyDatabase(SQLiteConnection database)
        {
            // The path is read before Close so the side files next to the database can be deleted
            // once the connection is closed.
            var path = database.DatabasePath;
            database.Close();

            // On supprime les fichiers -shm et -wal pour éviter une sauvegarde de mauvais fichiers.
            FileTool.TryDeleteFile(path + "-wal");
            FileTool.TryDeleteFile(path + "-shm");
        }

        /// <summary>
        /// Met à jour la table master d'une base de données de session.
        /// </summary>
        /// <param name="sqLiteConnection">La base de données de session.</param>
        /// <param name="isOnlineGame">Vrai si c'est une compétition connectée.</param>
        public static void UpdateSessionFileMasterTable(SQLiteConnection sqLiteConnection, bool isOnlineGame)
        {
            // Online sessions get format 201 with version 3, and tournament sessions format 200
            // with version 5. Both are stamped with the current time.
            var tournamentDatabaseMaster = new TournamentDatabaseMasterDb("Session tournoi topping", DateTime.Now,
                isOnlineGame ? ONLINE_GAME_SESSION_DATABASE_FORMAT : TOURNAMENT_SESSION_DATABASE_FORMAT,
                isOnlineGame ? ONLINE_GAME_SESSION_DATABASE_CURRENT_VERSION : TOURNAMENT_SESSION_DATABASE_CURRENT_VERSION);

            // Drop, create and insert are committed together, so the master table ends up holding
            // exactly this one row.
            sqLiteConnection.BeginTransaction();

            // On efface la structure de la table de version.
            sqLiteConnection.DropTable<TournamentDatabaseMasterDb>();
            // On recrée une nouvelle table de version.
            sqLiteConnection.CreateTable<TournamentDatabaseMasterDb>();
            // On insère la nouvelle version.
            sqLiteConnection.Insert(tournamentDatabaseMaster);

            sqLiteConnection.Commit();
        }

        public static bool IsOnlineGame(int masterDbFormat)
        {
            // True for the current online session format 201 and for the obsolete 101, so older
            // online session files are still recognised. 200 and every other value give false.
            return masterDbFormat == ONLINE_GAME_SESSION_DATABASE_FORMAT
                   || masterDbFormat == OLD_ONLINE_GAME_SESSION_DATABASE_FORMAT;
        }

        /// <summary>
        /// Récupère un joueur dans la base de données de licenciés.
        /// </summary>
        /// <param name="licenseNumber">Le numéro de licencié du joueur.</param>
        /// <returns>Le joueur correspondant au numéro de licencié renseigné</returns>
        public static TournamentPlayer FindPlayerFromLicenciesDatabase(string licenseNumber = null)
        {
            var originalFilePath = BasePage.FileTool.LicensedPlayersEditableFilePath;

            try
            {
                var sqLiteConnection = new SQLiteConnection(originalFilePath, SQLiteOpenFlags.ReadOnly, true);
                // Expired FR licences are filtered out here, so a player whose licence is not
                // current is not found and null comes back. Any failure to open or read the file
                // is logged and also gives null.
                var licensedPlayers = LoadCurrentlyLicensedPlayers(sqLiteConnection);
                CloseReadOnlyDatabase(sqLiteConnection);

                // With no argument, the number comes from SecurityTool. When both are null, or no
                // player's number matches exactly, the result is null.
                var license = licenseNumber ?? SecurityTool.CurrentPlayerLicenseNumber;
                return license != null ? licensedPlayers.Find(player => player.LicenseNumber.Equals(license)) : null;
            }
            catch (Exception e)
            {
                Logger.Log("db_licencies_problem (" + originalFilePath + "): " + e);
            }

            return null;
        }

        /// <summary>
        /// Every player of the licence database, whatever the season, by licence number; empty when
        /// the database cannot be read.
        /// </summary>
        public static IReadOnlyDictionary<string, OnlinePlayer> GetPlayersFromLicenciesDatabase()
        {
            var players = new Dictionary<string, OnlinePlayer>();
            var originalFilePath = BasePage.FileTool.LicensedPlayersEditableFilePath;

            try
            {
                var sqLiteConnection = new SQLiteConnection(originalFilePath, SQLiteOpenFlags.ReadOnly, true);
                // No season filter is applied here. Assigning by Id means a later row with the
                // same Id replaces the earlier one. An exception part way through leaves the
                // players already added in the returned dictionary.
                foreach (var licensedPlayer in sqLiteConnection.Table<LicensedPlayer>())
                {
                    var player = new OnlinePlayer(new TournamentPlayer(licensedPlayer));
                    players[player.Id] = player;
                }
                CloseReadOnlyDatabase(sqLiteConnection);
            }
            catch (Exception e)
            {
                Logger.Log("db_licencies_problem (" + originalFilePath + "): " + e);
            }

            return players;
        }

        /// <summary>
        /// Affiche une boîte de dialogue permettant de choisir un joueur licencié.
        /// </summary>
        public static void ShowLicenciesPlayersList(BasePage page, IChoosePlayerHandler choosePlayerHandler,
            bool tryPickPlayerFromJwt, IdentificationType identificationType, bool trySkipPasswordStep = false)
        {
            SQLiteConnection sqLiteConnection = null;
            var originalFilePath = BasePage.FileTool.LicensedPlayersEditableFilePath;

            // A missing path or file shows a dialog whose OK button asks the page to check for a
            // newer licence file and then dismisses the dialog. Nothing else happens in that case.
            if (originalFilePath == null || !FileTool.DoesFileExist(originalFilePath))
            {
                var resultText = "La base de données des licencié(e)s semble invalide, " + PlatformDependant.AppName
                                                                                         + " va essayer de mettre à jour le fichier.";
                var dialog = BaseOkDialog.NewInstance(page, resultText, "problem_while_retrieving_subscribed_list_files_dialog", false);
                dialog.SetOkRunnable(() =>
                {
                    page.CheckForNewLicenciesFileVersion(true, false);
                    dialog.Dismiss();
                }, "OK");
                page.ShowDialog(dialog);
                return;
            }

            try
            {
                // Only the opening is guarded here. A failure leaves sqLiteConnection null, which
                // leads to the error dialog below.
                sqLiteConnection = new SQLiteConnection(originalFilePath, SQLiteOpenFlags.ReadOnly, true);
            }
            catch (Exception e)
            {
                Logger.Log("Licencied DB problem (" + originalFilePath + "): " + e);
            }

            if (sqLiteConnection != null)
            {
                // The open connection is passed to the task, which runs in the background. This
                // method does not close it.
                new RetrievePlayerInDatabaseTask(page, sqLiteConnection, choosePlayerHandler, tryPickPlayerFromJwt,
                    identificationType, trySkipPasswordStep).DoInBackgroundAsync();
            }
            else
            {
                var dialog = BaseOkDialog.NewInstance(page,
                    "Impossible de récupérer la liste des licencié(e)s.\nVeuillez contacter la RenneTo si le problème persiste.",
                    "problem_while_retrieving_licencies_database_dialog", false);

                dialog.SetOkRunnable(() => { dialog.Dismiss(); }, "OK");
                page.ShowDialog(dialog);
            }
        }
    }
}
