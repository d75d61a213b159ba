/*
 * Fetches lists of online games and tournaments, downloads a single game or tournament file, and
 * tells the server about tournament progress, all through one server endpoint selected by an
 * "action" parameter. The list methods post the licence, password and global API parameters, then
 * check a JSON envelope: "ok" must parse as a bool, false brings back the server's "erreur" text,
 * and true requires a "liste" object whose integer-keyed entries become info records. The download
 * methods write the response into a temporary SQLite file, retrying once with TLS 1.2 forced when
 * the failure looks TLS related. They then check the file's master table and copy it into a
 * per-internal-id session file only if none exists yet. Each server call first needs a stored JWT,
 * and a null error string means success.
 */
using TalreLia.game;
using TalreLia.pages;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;

namespace TalreLia.tools
{
    /// <summary>
    /// Only static members are declared, and being abstract the class cannot be instantiated; it
    /// serves purely as a container for the server calls below.
    /// </summary>
    public abstract class DownloadGameTool
    {
        /// <summary>
        /// Relative endpoint path shared by every action in this class; the POST calls pass it
        /// as-is, while the GET notifications use the absolute UrlApiDownloadGames built from it.
        /// </summary>
        private const string SUB_URL_API_DOWNLOAD_GAMES = "api/ixronix/talrelia.parties.php";

        /// <summary>
        /// Plain string concatenation with no separator inserted, so the base URL must end with a
        /// path separator for the result to be a valid URL.
        /// </summary>
        public static string UrlApiDownloadGames =>
            ConnectionTool.RennetoServerBaseUrl + SUB_URL_API_DOWNLOAD_GAMES;

        /// <summary>
        /// Retrieves the list of online games from the server for the specified license number.
        /// </summary>
        public async static Task<string> GetGamesList(
            List<DownloadedGameInfo> gamesList,
            string licenseNumber, string password, DateTime? dateTime = null)
        {
            // Precondition checked before any I/O: the password must be non-empty. The return
            // value is an error message, or null when the list was parsed. Games are appended to
            // the caller's gamesList rather than returned, so entries already present are kept.
            AssertTool.AssertIsTrue(!String.IsNullOrEmpty(password));

            // Without a stored JWT no request is attempted and the invalid-token message is
            // returned straight away.
            string jwt = BasePage.FileTool.GetStoredJwt();
            if (jwt == null)
            {
                return "Le jeton est invalide";
            }

            Logger.Log($"Retrieving games...");

            JObject? htmlData = null;
            string? errorMessage = null;

            try
            {
                // The password travels in the "mdp" field of the POST body alongside the licence
                // number; "action" selects the online-games listing on the shared endpoint.
                Dictionary<string, string> urlParams = new Dictionary<string, string>
                {
                    {"action", "liste_parties_en_ligne"},
                    {"licence", licenseNumber},
                    {"mdp", password}                   // Pass the license password as parameter
                };
                // The date is sent only when given, formatted as four-digit year, two-digit month
                // and two-digit day; when absent no "date" key is added at all.
                if (dateTime.HasValue)
                {
                    urlParams.Add("date", DateTools.DateToString(dateTime.Value, "yyyy-MM-dd"));
                }
                // Global parameters are merged into a fresh dictionary. ToDictionary throws on a
                // duplicate key, and since this runs inside the try, a clash such as a global
                // "action" key comes back as the exception message returned to the caller.
                urlParams = urlParams.Concat(ConnectionTool.GetGlobalApiParamsDict).ToDictionary(
                    kvp => kvp.Key, kvp => kvp.Value);

                htmlData = await ConnectionTool.SendPostRequest(SUB_URL_API_DOWNLOAD_GAMES,
                    urlParams, jwt, false);
            }
            catch (Exception ex)
            {
                // The raw exception text is shown only when the device reports an internet
                // connection; otherwise the generic not-connected message replaces it, so an
                // offline user sees one consistent message.
                errorMessage = (ConnectionTool.IsConnectedToTheInternet() ?
                    ex.Message : ConnectionTool.NotConnectedMessage);
            }
            // errorMessage is only ever set in the catch block, so getting past this check means
            // the request itself completed.
            if (errorMessage != null)
            {
                return errorMessage;
            }

            if (htmlData == null)
            {
                return "Le serveur a retourné une réponse vide.";
            }

            // The "ok" token is turned into its string form before parsing. A JSON boolean true
            // becomes "True", which bool.TryParse accepts case-insensitively, while a value such
            // as 1 fails and is reported as an invalid response.
            if (!htmlData.TryGetValue("ok", out JToken? jtokenOkString))
            {
                return "Le serveur a retourné une réponse invalide.";
            }
            if (!bool.TryParse((string)jtokenOkString, out bool okBool))
            {
                return "Le serveur a retourné une réponse invalide.";
            }

            // On "ok" false the server's own "erreur" text is returned verbatim when non-empty; a
            // missing, null or empty "erreur" falls back to the generic invalid-response message.
            if (!okBool)
            {
                if (!htmlData.TryGetValue("erreur", out JToken? errorToken))
                {
                    return "Le serveur a retourné une réponse invalide.";
                }

                string? error = (string?)errorToken;
                if (!String.IsNullOrEmpty(error))
                {
                    return error;
                }
                return "Le serveur a retourné une réponse invalide.";
            }

            // At this point, we know that the response was "ok: true"

            if (!htmlData.ContainsKey("liste"))
            {
                return "Le serveur n'a pas retourné la liste des parties.";
            }

            JObject? list = null;
            try
            {
                list = (JObject?)htmlData["liste"];
                // An empty object counts as a failure, so a date with no games yields the
                // invalid-list message instead of a successful empty result.
                if (list == null || list.Count == 0)       // Empty list
                {
                    return "La liste de parties retournée par le serveur n'est pas valide.";
                }
            }
            catch (Exception)
            {
            }

            if (list != null)
            {
                try
                {
                    // Parsing stops at the first entry with a missing or mistyped required field.
                    // Entries added before that point stay in gamesList even though an error
                    // message is returned, and the message includes the full exception text.
                    HandleDownloadedGame(list, gamesList);
                }
                catch (Exception ex)
                {
                    return "La liste de parties retournée par le serveur n'est pas valide. Erreur : " +
                        ex;
                }
            }

            Logger.Log($"Games retrieved");
            // Null tells the caller the list was parsed.
            return null;
        }

        /// <summary>
        /// Issues seven sequential requests, one per day from dateTime (day index 0) to dateTime
        /// plus six days (index 6); for index 3 the "date" sent is dateTime.AddDays(3). Results are
        /// keyed by day index: games go to gamesListByDay, and each failing day gets exactly one
        /// entry in errorsListByDay. The method returns null even when days fail, so callers must
        /// inspect errorsListByDay. Because Add throws on an existing key, errorsListByDay must not
        /// already hold any of the keys 0 to 6.
        /// </summary>
        public async static Task<string> GetWeekGamesList(
            Dictionary<int, List<DownloadedGameInfo>> gamesListByDay,
            Dictionary<int, string> errorsListByDay,
            string licenseNumber, string password, DateTime dateTime)
        {
            AssertTool.AssertIsTrue(!String.IsNullOrEmpty(password));

            string jwt = BasePage.FileTool.GetStoredJwt();
            if (jwt == null)
            {
                return "Le jeton est invalide";
            }

            Logger.Log($"Retrieving week games...");

            // Declared outside the loop and reused for each day. A stale value from a previous day
            // is never read, because a failed request sets errorMessage, which is checked first in
            // the chain below.
            JObject? htmlData = null;

            // Get the week games list day by day
            for (int dayIndex = 0; dayIndex < 7; dayIndex++)
            {
                string? errorMessage = null;
                try
                {
                    // Unlike GetGamesList, the date is always sent here, computed on each pass
                    // from the week's start date.
                    Dictionary<string, string> urlParams = new Dictionary<string, string>
                    {
                        {"action", "liste_parties_en_ligne"},
                        {"licence", licenseNumber},
                        {"mdp", password},                                                                  // Pass the license password as parameter
                        {"date", DateTools.DateToString(dateTime.AddDays(dayIndex), "yyyy-MM-dd")}
                    };
                    urlParams = urlParams.Concat(ConnectionTool.GetGlobalApiParamsDict).ToDictionary(
                        kvp => kvp.Key, kvp => kvp.Value);

                    htmlData = await ConnectionTool.SendPostRequest(SUB_URL_API_DOWNLOAD_GAMES,
                        urlParams, jwt, false);
                }
                catch (Exception ex)
                {
                    errorMessage = (ConnectionTool.IsConnectedToTheInternet() ?
                        ex.Message : ConnectionTool.NotConnectedMessage);
                }

                // Treat result
                if (errorMessage != null)
                {
                    // The else-if chain records at most one error per day within this call, in the
                    // same order as GetGamesList: transport error, empty response, missing or
                    // unparsable "ok", server error, then missing "liste".
                    errorsListByDay.Add(dayIndex, errorMessage);
                }
                else if (htmlData == null)
                {
                    errorsListByDay.Add(dayIndex, "Le serveur a retourné une réponse vide.");
                }
                else if (!htmlData.ContainsKey("ok"))
                {
                    errorsListByDay.Add(dayIndex, "Le serveur a retourné une réponse invalide.");
                }
                else if (!Boolean.TryParse((string)htmlData["ok"], out bool okBool))
                {
                    errorsListByDay.Add(dayIndex, "Le serveur a retourné une réponse invalide.");
                }
                else if (!okBool)
                {
                    if (!htmlData.ContainsKey("erreur"))
                    {
                        errorsListByDay.Add(dayIndex, "Le serveur a retourné une réponse invalide.");
                    }
                    else
                    {
                        // A JSON null or empty "erreur" value casts to null or empty and falls
                        // back to the generic invalid-response message.
                        string errorTemp = (string)htmlData["erreur"];
                        errorsListByDay.Add(dayIndex,
                            String.IsNullOrEmpty(errorTemp) ?
                            "Le serveur a retourné une réponse invalide." :
                            errorTemp);
                    }
                }
                // At this point, we know that the response was "ok: true"

                else if (!htmlData.ContainsKey("liste"))
                {
                    errorsListByDay.Add(dayIndex, "Le serveur n'a pas retourné la liste des parties.");
                }
                else
                {
                    JObject? list = null;
                    try
                    {
                        list = (JObject?)htmlData["liste"];
                        // An empty day object records the invalid-list error and moves on to the
                        // next day without creating an entry in gamesListByDay.
                        if (list == null || list.Count == 0)       // Empty list
                        {
                            errorsListByDay.Add(dayIndex, "La liste de parties retournée par le serveur n'est pas valide.");

                            continue;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    if (list != null)
                    {
                        try
                        {
                            // The day's list is created before parsing, and an existing list is
                            // appended to. A day whose parsing fails part-way can therefore end
                            // with both partial games in gamesListByDay and an error in
                            // errorsListByDay.
                            if (!gamesListByDay.ContainsKey(dayIndex))
                            {
                                gamesListByDay.Add(dayIndex, new());
                            }
                            HandleDownloadedGame(list, gamesListByDay[dayIndex]);
                        }
                        catch (Exception ex)
                        {
                            errorsListByDay.Add(dayIndex, "La liste de parties retournée par le serveur n'est pas valide. Erreur : " +
                                ex);

                            continue;
                        }
                    }
                }
            }

            // Errors are only logged, one line per day. Each line shows the day index and the
            // week's start date, not that day's own date, so day 3 appears as "Day 3 of week"
            // followed by the start date. Whitespace-only messages are skipped.
            if (errorsListByDay.Any())
            {
                string error = "ERROR while retrieving week games: ";
                foreach ((int day, string? errorTemp) in errorsListByDay)
                {
                    if (!String.IsNullOrWhiteSpace(errorTemp))
                    {
                        error += $"\nDay {day} of week {DateTools.DateToString(dateTime, "yyyy-MM-dd")}: " + errorTemp;
                    }
                }
                Logger.Log(error);
            }
            else
            {
                Logger.Log($"Games retrieved");
            }
            return null;
        }

        /// <summary>
        /// Turns the server's "liste" object into DownloadedGameInfo records appended to gamesList.
        /// Keys must be integers in text form, since ToObject converts them to int and throws
        /// otherwise; each key becomes the record's rank. The fields numero, deja_jouee, joker,
        /// niveau_voc, nb_tirees and nb_jouees are read with explicit casts, and a missing one
        /// throws, which the callers turn into an invalid-list error. Optional fields fall back to
        /// defaults as noted below.
        /// </summary>
        private static void HandleDownloadedGame(JObject list, List<DownloadedGameInfo> gamesList)
        {
            foreach ((int rank, JObject? jtoken) in list.ToObject<Dictionary<int, JObject>>())
            {
                string internalId = (string)jtoken["id_interne"];
                int gameNum = (int)jtoken["numero"];
                // An absent "nb_coups_tronque" means 0.
                int truncatedNumOfMoves = jtoken.TryGetValue("nb_coups_tronque", out JToken? jNumOfMoves) ?
                    (int)jNumOfMoves : 0;
                bool hasGameBeenPlayedYet = (bool)jtoken["deja_jouee"];
                // Local progress lookup for this internal id, with no licence passed for online
                // games. Its first and second values become the record's last two arguments, the
                // same positions the tournament list fills with its started and ended flags.
                Pair<bool, bool> gameOrTournamentInfo = TournamentDataHandler.GetOnlineGameOrTournamentStartedEndedInfo(
                    internalId, null, isOnlineGame: true);
                bool isJokerToBePlayed = (bool)jtoken["joker"];
                // The integer is cast to the enum directly, so any value the server sends is
                // accepted as a VocLevel.
                VocLevel vocLevel = (VocLevel)(int)jtoken["niveau_voc"];
                // "synchronise" counts only when present and true, so its absence means a
                // non-synchronized game. Likewise a missing "role" hands null to
                // SynchronizedGameRoleHelper.Parse.
                bool isSynchronizedGame = jtoken.TryGetValue("synchronise", out JToken? jSync) && (bool)jSync;
                SynchronizedGameRole synchronizedGameRole = SynchronizedGameRoleHelper.Parse(
                    jtoken.TryGetValue("role", out JToken? jRole) ? (string?)jRole : null);
                // A missing "mode_jeu" gives the TournamentGameMode member with value 0.
                TournamentGameMode gameMode = (TournamentGameMode)(jtoken.TryGetValue("mode_jeu", out JToken? jGameMode) ?
                    (int)jGameMode : 0);
                // nb_tirees and nb_jouees are required; together with the default bonus values
                // they make up the GameSettings below.
                int nbTirees = (int)jtoken["nb_tirees"];
                int nbJouees = (int)jtoken["nb_jouees"];
                GameSettings gameSettings = new(nbTirees, nbJouees, ScrabbleBonusValues.DefaultAllBonusValue);
                // Without "rythme1" the time setting falls back to the seconds returned for
                // BaseTimeMode.Normal.
                DuplicateTimeSettings timeSettings = new(jtoken.TryGetValue("rythme1", out JToken? jTime) ?
                    (int)jTime : TimeModeHelper.GetTimeSeconds(BaseTimeMode.Normal), true);

                DownloadedGameInfo info = new(rank, internalId, gameNum,
                    gameSettings, timeSettings, isJokerToBePlayed, vocLevel,
                    truncatedNumOfMoves, gameMode, isSynchronizedGame,
                    synchronizedGameRole, hasGameBeenPlayedYet,
                    gameOrTournamentInfo.first, gameOrTournamentInfo.second);
                gamesList.Add(info);
            }
        }

        /// <summary>
        /// Retrieves the list of online tournaments from the server for the specified license number.
        /// </summary>
        public async static Task<string> GetTournamentsList(
            List<DownloadedTournamentInfo> tournamentsList,
            string licenseNumber, string password)
        {
            // Same request and envelope checks as GetGamesList, with action "liste_tournois", no
            // date and the same password precondition. Two differences matter. An empty "liste"
            // object is accepted and returns success with nothing added. Each tournament is parsed
            // in its own try, so a malformed entry is logged and skipped while the others are
            // still appended to tournamentsList.
            AssertTool.AssertIsTrue(!String.IsNullOrEmpty(password));

            string jwt = BasePage.FileTool.GetStoredJwt();
            if (jwt == null)
            {
                return "Le jeton est invalide";
            }

            Logger.Log($"Retrieving tournaments... [license = {licenseNumber}]");

            JObject? htmlData = null;
            string? errorMessage = null;

            try
            {
                // The merged dictionary is built in one chain; a duplicate key with the global
                // parameters throws inside the try and is returned as the message.
                Dictionary<string, string> urlParams = new Dictionary<string, string>
                {
                    {"action", "liste_tournois"},
                    {"licence", licenseNumber},
                    {"mdp", password}                   // Pass the license password as parameter
                }

                .Concat(ConnectionTool.GetGlobalApiParamsDict)
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                htmlData = await ConnectionTool.SendPostRequest(SUB_URL_API_DOWNLOAD_GAMES, urlParams, jwt, false);
            }
            catch (Exception ex)
            {
                errorMessage = (ConnectionTool.IsConnectedToTheInternet() ?
                    ex.Message : ConnectionTool.NotConnectedMessage);
            }
            if (errorMessage != null)
            {
                return errorMessage;
            }

            if (htmlData == null)
            {
                return "Le serveur a retourné une réponse vide.";
            }

            if (!htmlData.TryGetValue("ok", out JToken? jtokenOkString))
            {
                return "Le serveur a retourné une réponse invalide.";
            }
            if (!bool.TryParse((string)jtokenOkString, out bool okBool))
            {
                return "Le serveur a retourné une réponse invalide.";
            }

            if (!okBool)
            {
                if (!htmlData.TryGetValue("erreur", out JToken? errorToken))
                {
                    return "Le serveur a retourné une réponse invalide.";
                }

                string? error = (string?)errorToken;
                if (!String.IsNullOrEmpty(error))
                {
                    return error;
                }
                return "Le serveur a retourné une réponse invalide.";
            }

            // At this point, we know that the response was "ok: true"

            if (!htmlData.ContainsKey("liste"))
            {
                return "Le serveur n'a pas retourné la liste des tournois.";
            }

            JObject? list = null;
            try
            {
                list = (JObject?)htmlData["liste"];
                // Only a null value is rejected here; an empty object passes and yields an empty
                // list with success.
                if (list == null)       // Empty list
                {
                    return "La liste de tournois retournée par le serveur n'est pas valide.";
                }
            }
            catch (Exception)
            {
            }

            if (list != null)
            {
                try
                {
                    // The outer try catches failures converting the keys to int, which abort the
                    // whole list; the inner try isolates each entry.
                    foreach ((int rank, JObject? jtoken) in list.ToObject<Dictionary<int, JObject>>())
                    {
                        try
                        {
                            string detailledName = (string)jtoken["nom_detaille"];
                            string internalId = (string)jtoken["id_interne"];
                            // Opening and closing times are kept as the raw strings the server
                            // sends.
                            string timeOpen = (string)jtoken["heure_ouverture_TL"];
                            string timeClose = (string)jtoken["heure_fermeture_TL"];
                            int gameCount = (int)jtoken["nb_parties"];
                            bool mustRegister = (bool)jtoken["doit_inscrire"];
                            bool mustPay = (bool)jtoken["doit_payer"];
                            bool alreadyRegistered = (bool)jtoken["deja_inscrit"];
                            bool alreadyPayed = (bool)jtoken["deja_paye"];
                            bool alreadyDownloaded = (bool)jtoken["deja_telecharge"];
                            bool alreadyPlayed = (bool)jtoken["deja_joue"];
                            bool canDownload = (bool)jtoken["peut_telecharger"];
                            bool charterIsSigned = (bool)jtoken["charte_signee"];
                            string charterLink = (string)jtoken["lien_charte"];
                            string? statusLine = (string?)jtoken["warning"];
                            // The "peut_jouer" text is mapped through
                            // HandleCanPlayTournamentValue; an unrecognised value trips the
                            // assertion there.
                            CanPlayTournament canPlay = HandleCanPlayTournamentValue((string)jtoken["peut_jouer"]);
                            Pair<bool, bool> tournamentInfo = TournamentDataHandler.GetOnlineGameOrTournamentStartedEndedInfo(
                                internalId, licenseNumber, false);
                            // A null lookup result means no local session is known for this
                            // tournament and licence, so the record is flagged as not played yet,
                            // with started and ended both false. Otherwise first gives started and
                            // second gives ended.
                            bool isNotPlayedYet = tournamentInfo == null;
                            bool hasTournamentBeenStartedYet = !isNotPlayedYet && tournamentInfo.first;
                            bool hasTournamentBeenEndedYet = !isNotPlayedYet && tournamentInfo.second;

                            DownloadedTournamentInfo tournamentInfo2 = new DownloadedTournamentInfo(rank,
                                detailledName, internalId, timeOpen, timeClose, gameCount,
                                mustRegister, alreadyRegistered, mustPay, alreadyPayed,
                                alreadyDownloaded, alreadyPlayed, canDownload, charterIsSigned,
                                charterLink, statusLine, canPlay, isNotPlayedYet, hasTournamentBeenStartedYet,
                                hasTournamentBeenEndedYet);
                            tournamentsList.Add(tournamentInfo2);
                        }
                        catch (Exception ex)
                        {
                            // A failing entry is logged and skipped, and the loop goes on with the
                            // next tournament, so the caller may receive a partial list with a
                            // null result.
                            Logger.Log("Erreur lors de la récupération d'un tournoi : " + ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    return "La liste de tournois retournée par le serveur n'est pas valide. Erreur : " +
                        ex;
                }
            }

            Logger.Log($"Tournaments retrieved");
            return null;
        }

        /// <summary>
        /// Maps "bientot" to SOON, "encours" to YES and "termine" to TOO_LATE. Matching is exact
        /// and case-sensitive. Any other value, null included, reaches the default branch, which
        /// asserts and then returns SOON if execution continues.
        /// </summary>
        private static CanPlayTournament HandleCanPlayTournamentValue(string canPlay)
        {
            switch (canPlay)
            {
                case "bientot":
                    return CanPlayTournament.SOON;
                case "encours":
                    return CanPlayTournament.YES;
                case "termine":
                    return CanPlayTournament.TOO_LATE;
                default:
                    AssertTool.ShouldNotBeCalled();
                    return CanPlayTournament.SOON;
            }
        }

        /// <summary>
        /// Retrieves the game with the specified ID from the server for the specified license number and password.
        /// </summary>
        /// <param name="gameId"></param>
        /// <param name="player"></param>
        /// <returns></returns>
        public async static Task<Pair<string?, string?>> GetGame(int gameId,
            TournamentPlayer player, string password,
            SynchronizedGameRole synchronizedGameRole)
        {
            // Returns a pair whose first item is the error message and whose second is the
            // downloaded game's internal id; on success first is null. The game file goes to a
            // temporary path and is checked as an online-game file of version 3 or lower. It is
            // then handed to HandleRetrievedGameOrTournament with the given role before the
            // temporary file is deleted.
            string? jwt = BasePage.FileTool.GetStoredJwt();
            if (jwt == null)
            {
                return new Pair<string?, string?>("Le jeton est invalide", null);
            }

            Logger.Log($"Retrieving game... [id = {gameId}]");

            // Fixed file name in the app data folder; it is removed by the finally block below,
            // which only covers the analysis stage.
            string tmpFilePath = Path.Combine(FileTool.BaseAppDataSystemFolder, "tmp_downloaded_game.db");

            string? errorMessage = null;
            Dictionary<string, string> urlParams = new Dictionary<string, string>
            {
                {"action", "partie"},
                {"id", gameId.ToString()},
                {"licence", player.LicenseNumber},
                {"mdp", password}
            };
            urlParams = urlParams.Concat(ConnectionTool.GetGlobalApiParamsDict)
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            // The first attempt uses default TLS settings. Only an HttpRequestException that
            // LooksLikeATlsIssue recognises triggers a second attempt with TLS 1.2 forced; any
            // other failure becomes the error message at once. TryWriteFileFromPostRequest itself
            // returns null on success or an error text.
            bool shouldRetryWithTls12 = false;
            try
            {
                errorMessage = await ConnectionTool.TryWriteFileFromPostRequest(SUB_URL_API_DOWNLOAD_GAMES,
                    urlParams, tmpFilePath, jwt, forceTls12: false);
            }
            catch (HttpRequestException httpEx)
            {
                shouldRetryWithTls12 = ConnectionTool.LooksLikeATlsIssue(httpEx);
                if (!shouldRetryWithTls12)
                {
                    errorMessage = (ConnectionTool.IsConnectedToTheInternet() ?
                        httpEx.Message : ConnectionTool.NotConnectedMessage);
                }
            }
            catch (Exception ex)
            {
                errorMessage = (ConnectionTool.IsConnectedToTheInternet() ?
                    ex.Message : ConnectionTool.NotConnectedMessage);
            }
            // When the retry is flagged, errorMessage is still null, so the retry's result alone
            // decides whether the download succeeded.
            if (shouldRetryWithTls12)
            {
                try
                {
                    errorMessage = await ConnectionTool.TryWriteFileFromPostRequest(SUB_URL_API_DOWNLOAD_GAMES,
                        urlParams, tmpFilePath, jwt, forceTls12: true);
                }
                catch (Exception ex)
                {
                    errorMessage = (ConnectionTool.IsConnectedToTheInternet() ?
                        ex.Message : ConnectionTool.NotConnectedMessage);
                }
            }
            if (errorMessage != null)
            {
                return new Pair<string?, string?>(errorMessage, null);
            }

            Logger.Log($"Game retrieved");

            // Analyze game downloaded

            Logger.Log($"Analyzing downloaded game...");

            // Other platforms open the file read-only. On iOS the flags are not used, as the
            // existing comment notes, so the file is opened through the constructor without them.
            SQLiteConnection? database = null;
            try
            {
                // On iOS, LimitedParameterConstructor is being used, so flags is discarded
                database = (PlatformTool.IsIos
                    ? new SQLiteConnection(tmpFilePath, storeDateTimeAsTicks: true)
                    : new SQLiteConnection(tmpFilePath,
                        SQLiteOpenFlags.ReadOnly, storeDateTimeAsTicks: true));

                // Master table checks: format 101 marks an online-game file (100, a tournament
                // file, is rejected here), and any version above 3 is refused with a message
                // asking the user to update the app.
                TournamentExportDatabaseMasterDb masterTable = DatabaseTool.LoadTournamentDatabaseMaster(database);
                int format = masterTable.Format;
                if (format != 101)  // begins at 100 for tournaments and 101 for games
                {
                    return new Pair<string?, string?>("Le fichier téléchargé n'est pas un fichier de partie en ligne.", null);
                }
                int intVersion = masterTable.Version;
                if (intVersion > 3)
                {
                    return new Pair<string?, string?>("Cette version de TalreLia ne peut pas importer ce fichier car sa version" +
                        $" est plus récente (version {intVersion}).\nMettez TalreLia à jour pour continuer.", null);
                }

                // failIfNoDate makes loading fail when the file carries no date; the exception is
                // caught below and its message returned.
                BaseTournamentInfo tournamentInfo = DatabaseTool.LoadBaseTournamentInfo(database, failIfNoDate: true);
                // The internal id names the session file. The copy into it happens in the next
                // call, while the temporary file still exists and before the finally block deletes
                // it.
                string internalIdTemp = tournamentInfo.InternalId;
                // Handle retrieved game or tournament
                HandleRetrievedGameOrTournament(
                    isOnlineGame: true, internalId: internalIdTemp,
                    player, tmpFilePath, synchronizedGameRole);

                return new Pair<string?, string?>(null, internalIdTemp);
            }
            catch (Exception ex)
            {
                // Any exception during checking or session setup, such as a file that is not a
                // valid database or a failed copy, is returned as the error message with no
                // internal id.
                return new Pair<string?, string?>(ex.Message, null);
            }
            finally
            {
                // The connection is closed before TryDeleteFile so the temporary file is not held
                // open when deletion is tried.
                if (database != null)
                {
                    DatabaseTool.CloseReadOnlyDatabase(database);
                }

                FileTool.TryDeleteFile(tmpFilePath);
            }
        }

        /// <summary>
        /// Retrieves the tournament with the specified ID from the server for the specified license number and password.
        /// </summary>
        /// <param name="tournamentId"></param>
        /// <param name="player"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public async static Task<Pair<string?, string?>> GetTournament(int tournamentId,
            TournamentPlayer player,
            string password)
        {
            // Mirrors GetGame with action "fichier_tournoi", its own temporary file name, format
            // 100 and versions up to 7. The session is created as a tournament, so the PLAYER role
            // passed along has no effect: HandleRetrievedGameOrTournament stores NONE for
            // non-online sessions and never updates their role.
            string? jwt = BasePage.FileTool.GetStoredJwt();
            if (jwt == null)
            {
                return new Pair<string?, string?>("Le jeton est invalide", null);
            }

            Logger.Log($"Retrieving tournament... [id = {tournamentId}, license = {player.LicenseNumber}]");

            string tmpFilePath = Path.Combine(FileTool.BaseAppDataSystemFolder, "tmp_downloaded_tournament.db");

            string? errorMessage = null;
            Dictionary<string, string> urlParams = new Dictionary<string, string>
            {
                {"action", "fichier_tournoi"},
                {"id", tournamentId.ToString()},
                {"licence", player.LicenseNumber},
                {"mdp", password}
            };
            urlParams = urlParams.Concat(ConnectionTool.GetGlobalApiParamsDict)
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            // Same two-stage TLS handling as GetGame.
            bool shouldRetryWithTls12 = false;
            try
            {
                errorMessage = await ConnectionTool.TryWriteFileFromPostRequest(SUB_URL_API_DOWNLOAD_GAMES,
                    urlParams, tmpFilePath, jwt, forceTls12: false);
            }
            catch (HttpRequestException httpEx)
            {
                shouldRetryWithTls12 = ConnectionTool.LooksLikeATlsIssue(httpEx);
                if (!shouldRetryWithTls12)
                {
                    errorMessage = (ConnectionTool.IsConnectedToTheInternet() ?
                        httpEx.Message : ConnectionTool.NotConnectedMessage);
                }
            }
            catch (Exception ex)
            {
                errorMessage = (ConnectionTool.IsConnectedToTheInternet() ?
                    ex.Message : ConnectionTool.NotConnectedMessage);
            }
            if (shouldRetryWithTls12)
            {
                try
                {
                    errorMessage = await ConnectionTool.TryWriteFileFromPostRequest(SUB_URL_API_DOWNLOAD_GAMES,
                        urlParams, tmpFilePath, jwt, forceTls12: true);
                }
                catch (Exception ex)
                {
                    errorMessage = (ConnectionTool.IsConnectedToTheInternet() ?
                        ex.Message : ConnectionTool.NotConnectedMessage);
                }
            }
            if (errorMessage != null)
            {
                return new Pair<string?, string?>(errorMessage, null);
            }

            Logger.Log($"Tournament retrieved");

            // Analyze tournament downloaded

            Logger.Log($"Analyzing downloaded tournament...");

            SQLiteConnection? database = null;
            try
            {
                // On iOS, LimitedParameterConstructor is being used, so flags is discarded
                database = (PlatformTool.IsIos
                    ? new SQLiteConnection(tmpFilePath, storeDateTimeAsTicks: true)
                    : new SQLiteConnection(tmpFilePath,
                        SQLiteOpenFlags.ReadOnly, storeDateTimeAsTicks: true));

                TournamentExportDatabaseMasterDb masterTable = DatabaseTool.LoadTournamentDatabaseMaster(database);
                int format = masterTable.Format;
                if (format != 100)  // begins at 100 for tournaments and 101 for games
                {
                    return new Pair<string?, string?>("Le fichier téléchargé n'est pas un fichier de e‑tournoi.", null);
                }
                int intVersion = masterTable.Version;
                if (intVersion > 7)
                {
                    return new Pair<string?, string?>("Cette version de TalreLia ne peut pas importer ce fichier car sa version" +
                        $" est plus récente (version {intVersion}).\nMettez TalreLia à jour pour continuer.", null);
                }

                BaseTournamentInfo tournamentInfo = DatabaseTool.LoadBaseTournamentInfo(database, failIfNoDate: true);
                string internalIdTemp = tournamentInfo.InternalId;
                // Handle retrieved game or tournament
                HandleRetrievedGameOrTournament(
                    isOnlineGame: false, internalId: internalIdTemp,
                    player, tmpFilePath, SynchronizedGameRole.PLAYER);

                return new Pair<string?, string?>(null, internalIdTemp);
            }
            catch (Exception ex)
            {
                return new Pair<string?, string?>(ex.Message, null);
            }
            finally
            {
                if (database != null)
                {
                    DatabaseTool.CloseReadOnlyDatabase(database);
                }

                FileTool.TryDeleteFile(tmpFilePath);
            }
        }

        /// <summary>
        /// Sets up the local session file for a downloaded game or tournament, named after its
        /// internal id. If none exists, the temporary file is copied in, its games go through
        /// CipherGames, the master table is marked as online game or tournament, and a fresh
        /// session row is written. If one already exists, the downloaded copy is not used, so saved
        /// progress is kept; for online games only the synchronized role is rewritten.
        /// </summary>
        private static void HandleRetrievedGameOrTournament(
            bool isOnlineGame, string internalId,
            TournamentPlayer player, string tmpFilePath,
            SynchronizedGameRole synchronizedGameRole)
        {
            string sessionFilePath = BasePage.FileTool.GetTournamentSessionFilePath(internalId);

            bool sessionFileExistsYet = BasePage.FileTool.TournamentSessionFileExistsYet(internalId);
            if (!sessionFileExistsYet)
            {
                // Copy file
                File.Copy(tmpFilePath, sessionFilePath);
            }

            // Opened without read-only flags because the session file is written to in both
            // branches below.
            using (SQLiteConnection sessionDatabase = new SQLiteConnection(sessionFilePath, storeDateTimeAsTicks: true))
            {
                // Update the session table
                if (!sessionFileExistsYet)
                {
                    // The new session row starts at the current time with player division 1,
                    // current game 1 and last ended game 0, the argument order matching
                    // UpdateOnlineGameRoleInSessionDb. Tournaments always get role NONE.
                    DatabaseTool.CipherGames(sessionDatabase);
                    DatabaseTool.UpdateSessionFileMasterTable(sessionDatabase, isOnlineGame);
                    // Note: Only overwrite the session file if it does not exist yet, otherwise false information (by resetting progress) may displayed (and writing in it)
                    SessionInfo.UpdateSessionInfoTable(sessionDatabase,
                        DateTime.Now, player,1, 1, 0,
                        isOnlineGame ? synchronizedGameRole : SynchronizedGameRole.NONE);   // game-num is initially set to 1
                }
                else if (isOnlineGame)
                {
                    // Optionally update the role (for forward compatibility)
                    UpdateOnlineGameRoleInSessionDb(sessionDatabase, synchronizedGameRole);
                }

                // Closed explicitly before the using block disposes the connection.
                DatabaseTool.CloseReadOnlyDatabase(sessionDatabase);

                Logger.Log($"Downloaded {(isOnlineGame ? "game" : "tournament")} analyzed [internal_id = {internalId}, exists_yet = {sessionFileExistsYet}]");
            }
        }

        /// <summary>
        /// Rewrites the existing session row with the new role, carrying over the start time,
        /// player, division number, current game number and last ended game number. Nothing happens
        /// if the "session" table or its first row is missing. Exceptions from date parsing or
        /// player JSON deserialization propagate to GetGame, which returns their message.
        /// </summary>
        private static void UpdateOnlineGameRoleInSessionDb(SQLiteConnection sessionDatabase, SynchronizedGameRole synchronizedGameRole)
        {
            if (!DatabaseTool.DoesTableExist(sessionDatabase, "session"))
            {
                return;
            }
            SessionInfoDb? currentSessionInfoDb = sessionDatabase.Table<SessionInfoDb>().FirstOrDefault();
            if (currentSessionInfoDb == null)
            {
                return;
            }
            // The stored start time is parsed with a fixed pattern, and an empty PlayerJson is
            // carried over as a null player.
            DateTime startTime = DateTools.ConvertToDateTime(
                currentSessionInfoDb.StartTime, "yyyy-MM-ddTHH:mm:ssK"); // fixed format
            TournamentPlayer? preservedPlayer = String.IsNullOrEmpty(currentSessionInfoDb.PlayerJson)
                ? null
                : Newtonsoft.Json.JsonConvert.DeserializeObject<TournamentPlayer>(currentSessionInfoDb.PlayerJson);
            // Only the role is updated; the rest is stored as-is
            SessionInfo.UpdateSessionInfoTable(sessionDatabase,
                startTime, preservedPlayer, currentSessionInfoDb.CurrentPlayerDivisionNum,
                currentSessionInfoDb.CurrentPlayedGameNum, currentSessionInfoDb.LastEndedGameNum,
                synchronizedGameRole);
        }

        /// <summary>
        /// Advises the server that the specified tournament has been downloaded.
        /// </summary>
        public static string? AdviseTournamentDownloaded(int tournamentId, string licenseNumber)
        {
            // Synchronous GET to the absolute endpoint URL, with the tournament id, licence and
            // global parameters in the query string. Unlike the list and download calls, no
            // password is sent, only the JWT. SendGetRequest returns an error text or fills
            // htmlData by reference. No payload beyond "ok" is required, and null means the server
            // answered ok true.
            string? jwt = BasePage.FileTool.GetStoredJwt();
            if (jwt == null)
            {
                return "Le jeton est invalide";
            }

            Logger.Log($"Advising correct tournament file download... [id = {tournamentId}, license = {licenseNumber}]");

            JObject? htmlData = null;
            string? errorMessage = ConnectionTool.SendGetRequest(
                $"{UrlApiDownloadGames}?action=fichier_tournoi_recu&id={tournamentId}&licence={licenseNumber}&{ConnectionTool.GetGlobalApiParams}",
                ref htmlData, jwt);
            if (errorMessage != null)
            {
                return errorMessage;
            }

            if (htmlData == null)
            {
                return "Le serveur a retourné une réponse vide.";
            }

            // Same checking order as the list methods: "ok" must exist and parse as a bool, and on
            // false the non-empty "erreur" text is returned.
            if (!htmlData.TryGetValue("ok", out JToken? jOk))
            {
                return "Le serveur a retourné une réponse invalide.";
            }
            if (!bool.TryParse((string)jOk, out bool okBool))
            {
                return "Le serveur a retourné une réponse invalide.";
            }

            if (!okBool)
            {
                if (!htmlData.TryGetValue("erreur", out JToken? jError))
                {
                    return "Le serveur a retourné une réponse invalide.";
                }

                string? error = (string?)jError;
                if (!String.IsNullOrEmpty(error))
                {
                    return error;
                }
                return "Le serveur a retourné une réponse invalide.";
            }

            Logger.Log("Server advised");
            return null;
        }

        /// <summary>
        /// Advises the server that the given tournament has just been started to play (starting with the given game).
        /// </summary>
        public static string? AdviseTournamentGameStarted(int tournamentId, int gameNum, string licenseNumber)
        {
            // Same flow as AdviseTournamentDownloaded, with action "partie_tournoi_commencee" and
            // the game number added as "num_partie"; the success log records that number.
            string? jwt = BasePage.FileTool.GetStoredJwt();
            if (jwt == null)
            {
                return "Le jeton est invalide";
            }

            Logger.Log($"Advising new tournament game started... [id = {tournamentId}, license = {licenseNumber}]");

            JObject? htmlData = null;
            string? errorMessage = ConnectionTool.SendGetRequest(
                $"{UrlApiDownloadGames}?action=partie_tournoi_commencee&id={tournamentId}&num_partie={gameNum}" +
                $"&licence={licenseNumber}&{ConnectionTool.GetGlobalApiParams}",
                ref htmlData, jwt);
            if (errorMessage != null)
            {
                return errorMessage;
            }

            if (htmlData == null)
            {
                return "Le serveur a retourné une réponse vide.";
            }

            if (!htmlData.TryGetValue("ok", out JToken? jOk))
            {
                return "Le serveur a retourné une réponse invalide.";
            }
            if (!bool.TryParse((string)jOk, out bool okBool))
            {
                return "Le serveur a retourné une réponse invalide.";
            }

            if (!okBool)
            {
                if (!htmlData.TryGetValue("erreur", out JToken? jError))
                {
                    return "Le serveur a retourné une réponse invalide.";
                }

                string? error = (string?)jError;
                if (!String.IsNullOrEmpty(error))
                {
                    return error;
                }
                return "Le serveur a retourné une réponse invalide.";
            }

            Logger.Log($"Server advised (started game n°{gameNum})");
            return null;
        }

        /// <summary>
        /// Produced only by HandleCanPlayTournamentValue from the server's "peut_jouer" field.
        /// </summary>
        public enum CanPlayTournament
        {
            SOON, YES, TOO_LATE
        }
    }
}
