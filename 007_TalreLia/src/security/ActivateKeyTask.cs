/*
 * Runs a key activation on a background task, with a progress dialog shown before it starts and
 * dismissed when it ends, then sends the outcome back to the dialog that asked for it.
 * DoInBackgroundAsync posts OnPreExecute, awaits Run on the thread pool, then posts OnPostExecute
 * with Run's error message and the visitor flag Run set. A null message means success. A visitor
 * key closes the dialog and passes the key to the menu page. Any other key is stored and reported
 * through KeyActivatedSuccessfully.
 */
using System;
using System.Threading.Tasks;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.security;

public class ActivateKeyTask<T> where T : IKeyActivationDialog
{
    public ActivateKeyTask(T dialog, string activationKey)
    {
        // The dialog is held weakly, so if it has been collected before activation finishes,
        // OnPostExecute skips reporting to it.
        DialogRef = new WeakReference<object>(dialog);
        ProgressDialog = ActivateKeyProgressDialog.NewInstance();
        ActivationKey = activationKey;
    }

    private WeakReference<object> DialogRef { get; }

    private ActivateKeyProgressDialog ProgressDialog { get; }

    protected string ActivationKey { get; }

    /// <summary>
    /// Casts whichever page is current at each access, so a MenuPage must be displayed when this is
    /// read.
    /// </summary>
    private static MenuPage MenuPage => (MenuPage)PlatformDependant.CurrentPage;

    private void OnPreExecute()
    {
        MenuPage.ShowDialog(ProgressDialog);
    }

    private void OnPostExecute(string errorMessage, bool isVisitorKey)
    {
        ProgressDialog.Dismiss(null);
        if (DialogRef.TryGetTarget(out var target))
        {
            var iKeyActivationDialog = (IKeyActivationDialog)target;
            if (errorMessage == null)
            {
                if (isVisitorKey)
                {
                    iKeyActivationDialog.Dismiss(null);
                    MenuPage.VisitorKeyEntered(ActivationKey);
                }
                else
                {
                    KeyActivatedSuccessfully((T)target);
                }
            }
            else
            {
                iKeyActivationDialog.KeyActivationFailure(errorMessage);
            }
        }
    }

    private void KeyActivatedSuccessfully(T dialog)
    {
        if (SecurityTool.IsUnsubscribedPlayer)
        {
            MenuPage.SetNotUnsubscribedPlayerAnymore();
        }

        // The key is saved uppercased under a fixed preference name.
        PreferencesHelper.StoreStringInPrefs("talrelia_stored_activation_key", ActivationKey.ToUpper());
        MenuPage.UpdateButtons();
        dialog.KeyActivationSuccess();
    }

    public async void DoInBackgroundAsync()
    {
        PlatformDependant.RunOnUiThread(OnPreExecute);
        var isVisitorKey = false;
        // The lambda captures the local isVisitorKey, so the value Run writes through ref is
        // visible here after the await.
        var result = await Task.Run(() => Run(ref isVisitorKey));
        var errorMessage = result;
        PlatformDependant.RunOnUiThread(() => { OnPostExecute(errorMessage, isVisitorKey); });
    }

    /// <summary>
    /// Overridable activation call; OnPostExecute treats a null return as success and any string as
    /// the failure message.
    /// </summary>
    protected virtual string? Run(ref bool isVisitorKey) => 
        BasePage.SecurityTool.ActivateKey(ActivationKey, ref isVisitorKey, null, null, null);
}
