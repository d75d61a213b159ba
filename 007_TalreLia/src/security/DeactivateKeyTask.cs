/*
 * Deactivates the current key in three steps: the progress dialog is shown on the UI thread,
 * deactivation runs on a worker task, then the dialog is dismissed and the menu page hears of
 * success or failure on the UI thread. A null error message means success.
 */
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.security;

public class DeactivateKeyTask
{
    public DeactivateKeyTask()
    {
        ProgressDialog = DeactivateKeyProgressDialog.NewInstance();
    }

    private DeactivateKeyProgressDialog ProgressDialog { get;  }
    /// <summary>
    /// The cast assumes the current page is a MenuPage whenever the dialog is shown or the result
    /// is reported.
    /// </summary>
    private static MenuPage MenuPage => (MenuPage) PlatformDependant.CurrentPage;

    private void OnPreExecute()
    {
        MenuPage.ShowDialog(ProgressDialog);
    }

    private void OnPostExecute(string? errorMessage)
    {
        ProgressDialog.Dismiss(null);
        if (errorMessage == null)
            MenuPage.KeyDeactivationSuccess();
        else
            MenuPage.KeyDeactivationFailure(errorMessage);
    }

    public async void DoInBackgroundAsync()
    {
        PlatformDependant.RunOnUiThread(OnPreExecute);
        var errorMessage = await Task.Run<string?>(() => Run());
        PlatformDependant.RunOnUiThread(() => OnPostExecute(errorMessage));
    }

    private static string? Run()
    {
        string? errorMessage = BasePage.SecurityTool.DeactivateKey();
        // The stored license number preference is cleared only when deactivation succeeded, so a
        // failed attempt leaves it in place.
        if (errorMessage == null)
            PreferencesHelper.RemoveKeys("player_license_number_key");
        return errorMessage;
    }
}
