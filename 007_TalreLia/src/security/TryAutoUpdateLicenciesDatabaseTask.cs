/*
 * Checks with the server whether the licensed players list on disk is current and, when a newer
 * one is offered, downloads it without a dialog. DoInBackgroundAsync runs Run on the thread pool
 * and branches on its result: null means nothing newer, a pair with a message means failure, and a
 * pair with version info starts DownloadQuietly. Errors and finished downloads are reported to
 * whichever page is current at that moment, and the time of the last good check is kept in
 * preferences under one key.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.utils.download;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalreLia.security
{

    public static class TryAutoUpdateLicenciesDatabaseTask
    {

        /// <summary>
        /// Read anew on each access, so reports go to the page current when they happen, not the
        /// one current when the check began.
        /// </summary>
        private static BasePage CurrentPage
        {
            get
            {
                return PlatformDependant.CurrentPage;
            }
        }

        private static void OnPreExecute() { }

        /// <summary>
        /// Only errors are reported here; success is reported by the download path itself.
        /// </summary>
        private static void OnPostExecute(string? errorMessage)
        {
            if (errorMessage != null)
            {
                CurrentPage.LicenciesDatabaseQuietlyUpdated(errorMessage);
            }
        }

        public static async void DoInBackgroundAsync(Action? successCallback = null, Action? failureCallback = null,
            Action? finallyCallback = null)
        {
            PlatformDependant.RunOnUiThread(OnPreExecute);
            Pair<OnlineVersionInfo?, string?>? response =
                await Task.Run(() => Run());
            if (response != null)
            {
                // Error path: finallyCallback is invoked before failureCallback, both directly
                // here, and only the page report is posted to the UI thread.
                if (response.second != null)
                {
                    finallyCallback?.Invoke();
                    failureCallback?.Invoke();
                    PlatformDependant.RunOnUiThread(() => {
                        OnPostExecute(response.second);
                    });
                }
                else
                {
                    // first is non-null here, because Run pairs a null message only with version
                    // info.
                    DownloadQuietly(response.first!, successCallback, failureCallback, finallyCallback);
                }
            }
            else
            {
                // updated date = date now to avoid redundant checks for a while
                PreferencesHelper.StoreStringInPrefs("last_licencies_db_check_date_key",
                    DateTools.DateToString(DateTime.Now, "yyyy-MM-dd HH:mm:ss"));
                // The list is already the newest: a caller waiting for it goes on with it.
                successCallback?.Invoke();
                finallyCallback?.Invoke();
            }
        }

        /// <summary>
        /// Returns null when the list is current or no base_licencies update is named, a pair
        /// holding only a message on any failure, and a pair holding only version info when a
        /// download is offered. isDebug switches the local file to the development folder copy.
        /// </summary>
        public static async Task<Pair<OnlineVersionInfo?, string?>?> Run(bool isDebug = false)
        {
            string url = ConnectionTool.RennetoServerBaseUrl + "api/ixronix/duplimaj.php";

            // install licensed players file if it does not exist
            string filePath = isDebug
                ? DownloadFileWithProgressTask.DevFolderLicenciesFilePath
                : BasePage.FileTool.LicensedPlayersEditableFilePath;

            // The file must exist before its MD5 can be sent, so a missing one is first created by
            // InitLicenciesDatabaseFile.
            if (!FileTool.DoesFileExist(filePath))
            {
                await BasePage.InitLicenciesDatabaseFile();
            }

            // Sent as form values: the action, the lowercased app name, the version string, the OS
            // type as pt, and the MD5 of the local file.
            var postValues = new Dictionary<string, string?>()
            {
                { "action", "verifier" },
                { "client", PlatformDependant.AppName.ToLower() },
                { "version", BasePage.PlatformDependant.AppVersionString },
                { "pt", BasePage.PlatformDependant.OsType },
                { "md5_licencies", FileTool.ComputeMd5(filePath) }
            };

            JObject? serverResponse = await ConnectionTool.SendPostRequest(url, postValues);
            if (serverResponse == null)
            {
                return new Pair<OnlineVersionInfo?, string?>(null, "Le serveur a retourné une réponse vide.");
            }

            if (!serverResponse.TryGetValue("ok", out JToken? ok))
            {
                return new Pair<OnlineVersionInfo?, string?>(null, "Le serveur a retourné une réponse invalide.");
            }
            // ok is read as a string and must parse as a bool, so "true" or "False" pass, while
            // "1", null or any other text count as invalid.
            if (!bool.TryParse((string?)ok, out bool isSuccess))
            {
                return new Pair<OnlineVersionInfo?, string?>(null, "Le serveur a retourné une réponse invalide.");
            }
            if (!isSuccess)
            {
                // A failure without erreur, or with an empty one, gets the generic
                // invalid-response text.
                if (!serverResponse.TryGetValue("erreur", out JToken? error))
                {
                    return new Pair<OnlineVersionInfo?, string?>(null, "Le serveur a retourné une réponse invalide.");
                }
                string? serverErrorMessage = (string?)error;
                return new Pair<OnlineVersionInfo?, string?>(null,
                    string.IsNullOrEmpty(serverErrorMessage)
                        ? "Le serveur a retourné une réponse invalide."
                        : serverErrorMessage);
            }

            if (serverResponse.TryGetValue("maj_dispo", out JToken? updates))
            {
                JObject? parentUpdatesJsonObject = null;
                try
                {
                    // A maj_dispo that is not an object throws on this cast; the empty catch
                    // leaves parentUpdatesJsonObject null, so the method falls through to return
                    // null as if nothing were offered. An empty object is reported as an error
                    // instead.
                    parentUpdatesJsonObject = (JObject)updates;
                    if (parentUpdatesJsonObject == null || parentUpdatesJsonObject.Count == 0)
                    {
                        return new Pair<OnlineVersionInfo?, string?>(null,
                            "La liste de parties retournée par le serveur n'est pas valide.");
                    }
                }
                catch (Exception) { }

                if (parentUpdatesJsonObject != null)
                {
                    try
                    {
                        // Every entry must itself be an object or ToObject throws into the catch
                        // below; only base_licencies is used, and without it the method returns
                        // null.
                        var jsonValues = parentUpdatesJsonObject.ToObject<Dictionary<string, JObject>>();
                        if (jsonValues!.TryGetValue("base_licencies", out JObject? game))
                        {
                            // A missing or mistyped date, poids or url throws here and is reported
                            // with the exception text; the first OnlineVersionInfo argument is
                            // left empty.
                            string date = (string)game["date"]!;
                            long weight = (long)game["poids"]!;
                            string urlToDownload = (string)game["url"]!;
                            return new Pair<OnlineVersionInfo?, string?>(
                                new OnlineVersionInfo("", date, urlToDownload, weight), null);
                        }
                    }
                    catch (Exception e)
                    {
                        return new Pair<OnlineVersionInfo?, string?>(null,
                            "La liste de parties retournée par le serveur n'est pas valide. Erreur : " + e);
                    }
                }
            }
            return null;
        }

        private static void DownloadQuietly(OnlineVersionInfo version, Action? successCallback = null,
            Action? failureCallback = null, Action? finallyCallback = null)
        {
            // These local handlers are only defaults: a caller's successCallback or
            // failureCallback replaces them entirely, so the page report and the check-date update
            // happen only when the caller gives none.
            void SuccessCallback()
            {
                CurrentPage.LicenciesDatabaseQuietlyUpdated(null);
                PreferencesHelper.StoreStringInPrefs("last_licencies_db_check_date_key",
                    DateTools.DateToString(DateTime.Now, "yyyy-MM-dd HH:mm:ss"));
            }

            void FailureCallback()
            {
                CurrentPage.LicenciesDatabaseQuietlyUpdated("La base des licencié(e)s n'a pas pu être mise à jour.");
            }

            // finallyCallback is passed as given, with no default of its own.
            new DownloadFileWithProgressTask(
                version,
                DownloadFileWithProgressTask.DownloadFileType.LICENCIES_FILE,
                false,
                successCallback ?? SuccessCallback,
                failureCallback ?? FailureCallback,
                finallyCallback,
                true
            ).DoInBackgroundAsync();
        }

    }

}
