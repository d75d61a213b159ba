/*
 * Asks the security tool, on a worker task, to extend access validation for a license or club code
 * and a jti. It then hands the error message and tester flag to the menu page on the UI thread.
 * The page is held by a weak reference, so the result is dropped if the page has already been
 * collected.
 */
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.security;

public class ExtendActivationKeyTask
{
    public ExtendActivationKeyTask(MenuPage menuPage, string licenseOrClubCode, string jti)
    {
        MenuPageRef = new WeakReference<MenuPage>(menuPage);
        LicenseOrClubCode = licenseOrClubCode;
        Jti = jti;
    }

    private WeakReference<MenuPage> MenuPageRef { get; }
    private string LicenseOrClubCode { get; }
    private string Jti { get; }

    private void onPreExecute()
    {
    }

    private void OnPostExecute(string? errorMessage, bool? isTester)
    {
        if (MenuPageRef.TryGetTarget(out var menuPage))
            menuPage.ExtendKeyTaskDone(errorMessage, isTester);
    }

    public async void DoInBackgroundAsync()
    {
        PlatformDependant.RunOnUiThread(onPreExecute);
        string? errorMessage = null;
        bool? isTester = null;
        // errorMessage and isTester are captured locals that the out parameters assign inside the
        // worker lambda. They are read only after the await, so the UI callback sees the values
        // that Run set.
        await Task.Run(() => Run(out errorMessage, out isTester));
        PlatformDependant.RunOnUiThread(() => OnPostExecute(errorMessage, isTester));
    }

    private void Run(out string? errorMessage, out bool? isTester)
    {
        BasePage.SecurityTool.TryExtendAccessValidation(LicenseOrClubCode, Jti, out errorMessage, out isTester);
    }

}
