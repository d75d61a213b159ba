/*
 * Asks the server for the latest published version of this app and reports the outcome to the
 * current page. DoInBackgroundAsync runs an empty pre-step on the UI thread, then runs Run on a
 * worker thread, then passes the result to OnPostExecute on the UI thread. On every return path,
 * Run sets exactly one side of the pair: either the version info, or a French error message for
 * the user. OnPostExecute sends an error to ProblemWhileUpdateCheck and otherwise sends the
 * version info to AppOnlineVersionRetrieved.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.connection;

public class RetrieveAppOnlineVersionTask(bool canDisplayNoNewVersionDialog) {
    /// <summary>
    /// Only forwarded to AppOnlineVersionRetrieved, which decides whether a "no new version"
    /// message may be shown.
    /// </summary>
    private bool CanDisplayNoNewVersionDialog { get; } = canDisplayNoNewVersionDialog;

    private static TalreLia.pages.BasePage CurrentPage => tools.PlatformDependant.CurrentPage;

    private void OnPreExecute() {
    }

    private void OnPostExecute(Pair<OnlineVersionInfo, string> response) {
        // A non-null error means first is null, so the else branch can rely on first being set
        // whenever second is null.
        if (response.second != null) {
            CurrentPage.ProblemWhileUpdateCheck(
                "Impossible de vérifier si une nouvelle mise à jour de " + tools.PlatformDependant.AppName
                                                                           + " est disponible.\n" + response.second);
        }
        else {
            CurrentPage.AppOnlineVersionRetrieved(response.first!, CanDisplayNoNewVersionDialog);
        }
    }

    /// <summary>
    /// Returns to the caller at the first await, and results reach the page only through
    /// OnPostExecute.
    /// </summary>
    public async void DoInBackgroundAsync() {
        tools.PlatformDependant.RunOnUiThread(OnPreExecute);

        // Keeps the network request off the UI thread, and the post step is explicitly sent back
        // to the UI thread below.
        var response = await Task.Run(Run);

        tools.PlatformDependant.RunOnUiThread(() => { OnPostExecute(response); });
    }

    private static Pair<OnlineVersionInfo, string?> Run() {
        // The global API parameters are appended as the query string after the endpoint path.
        var jsonUrl = tools.ConnectionTool.RennetoServerBaseUrl + "api/ixronix/versions.php?" + tools.ConnectionTool.GetGlobalApiParams;
        JObject? jsObject = null;
        // The returned string is an error message or null, and jsObject is filled through the ref
        // argument; a transport error is passed to the user unchanged.
        var sendGetRequestError = tools.ConnectionTool.SendGetRequest(jsonUrl, ref jsObject);

        if (sendGetRequestError != null) {
            return new Pair<OnlineVersionInfo, string?>(null, sendGetRequestError);
        }

        if (jsObject == null) {
            return new Pair<OnlineVersionInfo, string?>(null, "Le serveur a retourné une réponse vide.");
        }

        if (!jsObject.ContainsKey("ok")) {
            return new Pair<OnlineVersionInfo, string?>(null, "Le serveur a retourné une réponse invalide.");
        }

        // bool.TryParse accepts only "true" or "false" (case-insensitive), so any other value of
        // "ok" counts as an invalid response.
        var ok = bool.TryParse((string?)jsObject["ok"], out var isOk);

        if (!ok) {
            return new Pair<OnlineVersionInfo, string?>(null, "Le serveur a retourné une réponse invalide.");
        }

        // When the server reports failure, its "erreur" text is shown as is; a missing or empty
        // value falls back to the generic invalid-response message.
        if (!isOk) {
            if (!jsObject.ContainsKey("erreur")) {
                return new Pair<OnlineVersionInfo, string?>(null, "Le serveur a retourné une réponse invalide.");
            }
            
            var error = (string?)jsObject["erreur"];

            if (string.IsNullOrEmpty(error)) {
                return new Pair<OnlineVersionInfo, string?>(null, "Le serveur a retourné une réponse invalide.");
            }
            
            return new Pair<OnlineVersionInfo, string?>(null, error);
        }

        // The version entry is nested two levels deep, first under the OS type key and then under
        // the lowercased app name.
        var platformKey = pages.BasePage.PlatformDependant.OsType;

        if (!jsObject.TryGetValue(platformKey, out var activityObject)) {
            return new Pair<OnlineVersionInfo, string?>(null, "Le serveur a retourné une réponse invalide.");
        }

        var activityInfo = (JObject?) activityObject;

        if (activityInfo == null) {
            return new Pair<OnlineVersionInfo, string?>(null, "Le serveur a retourné une réponse invalide.");
        }

        var appNameKey = tools.PlatformDependant.AppName.ToLower();

        if (!activityInfo.TryGetValue(appNameKey, out var appNameUrlObject)) {
            return new Pair<OnlineVersionInfo, string?>(null, "Le serveur a retourné une réponse invalide.");
        }

        var appNameUrlInfo = (JObject?)appNameUrlObject;

        if (appNameUrlInfo == null) {
            return new Pair<OnlineVersionInfo, string?>(null, "Le serveur a retourné une réponse invalide.");
        }

        // Only "version" is required and must be non-empty; "date", "url" and "poids" are
        // optional.
        if (!appNameUrlInfo.TryGetValue("version", out var vObject)) {
            return new Pair<OnlineVersionInfo, string?>(null, "Le serveur a retourné une réponse invalide.");
        }

        var v = (string?)vObject;

        if (string.IsNullOrEmpty(v)) {
            return new Pair<OnlineVersionInfo, string?>(null, "Le serveur a retourné une réponse invalide.");
        }

        var d = appNameUrlInfo.TryGetValue("date", out var dObject) ? (string?)dObject : null;

        var uUrl = appNameUrlInfo.TryGetValue("url", out var uUrlObject) ? (string?)uUrlObject : null;

        // A missing "poids" becomes 0, just as a missing date or URL becomes null.
        var p = appNameUrlInfo.TryGetValue("poids", out var pObject) ? (Int64)pObject : 0L;

        return new Pair<OnlineVersionInfo, string?>(new OnlineVersionInfo(v, d, uUrl, p), null);
    }
}
