/*
 * Checks online whether the list of licensees has a newer version and reports the outcome to the
 * current page on the UI thread. The check itself is delegated to
 * TryAutoUpdateLicenciesDatabaseTask.Run on a worker thread, with the debug flag passed through.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.security;

namespace TalreLia.connection;

public class RetrieveLicencieFilesOnlineVersionTask(bool isDebug, Action successCallback) {
    private bool IsDebug { get; } = isDebug;
    private Action SuccessCallback { get; } = successCallback;

    private static TalreLia.pages.BasePage CurrentPage => tools.PlatformDependant.CurrentPage;

    private void OnPreExecute() {
    }

    private void OnPostExecute(Pair<OnlineVersionInfo, string> response) {
        // A null pair, rather than a pair holding nulls, means no update is available, so it is
        // tested before reading second.
        if (response == null) {
            CurrentPage.NoLicenciesFileUpdateAvailable();
        }
        else if (response.second != null) {
            CurrentPage.ProblemWhileUpdateCheck("Impossible de vérifier si une nouvelle mise à jour de la liste des licencié(e)s est disponible.\n" + response.second);
        }
        else {
            // The success callback is not invoked here; it is handed to the page together with the
            // version info and the debug flag.
            CurrentPage.LicenciesFileNewVersionAvailable(response.first!, IsDebug, SuccessCallback);
        }
    }

    public async void DoInBackgroundAsync() {
        tools.PlatformDependant.RunOnUiThread(OnPreExecute);

        var response = await Task.Run(() => TryAutoUpdateLicenciesDatabaseTask.Run(IsDebug));

        tools.PlatformDependant.RunOnUiThread(() => { OnPostExecute(response); });
    }
}
