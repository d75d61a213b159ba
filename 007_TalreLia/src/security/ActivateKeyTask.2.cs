/*
 * Activates a key off the UI thread while a progress dialog is shown, then handles the result on
 * the UI thread. DoInBackgroundAsync shows the progress dialog and calls Run on a thread-pool
 * task. It then passes Run's error message and visitor flag to OnPostExecute, which dismisses the
 * progress dialog and branches to visitor, success or failure handling. The calling dialog is held
 * only through a weak reference; if it has been collected, nothing beyond dismissing the progress
 * dialog happens.
 */
using System;
using System.Threading.Tasks;

using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.security
{
    public class ActivateKeyTask
    {
        public ActivateKeyTask(BaseDialog dialog, string activationKey)
        {
            DialogRef = new WeakReference<BaseDialog>(dialog);
            ProgressDialog = ActivateKeyProgressDialog.NewInstance();
            ActivationKey = activationKey;
        }

        private WeakReference<BaseDialog> DialogRef
        {
            get;
        }

        private ActivateKeyProgressDialog ProgressDialog
        {
            get;
        }

        protected string ActivationKey
        {
            get;
        }

        /// <summary>
        /// The cast runs on every access, so it throws InvalidCastException if the current page at
        /// that moment is not a MenuPage.
        /// </summary>
        private static MenuPage MenuPage
        {
            get
            {
                return (MenuPage) BasePage.PlatformDependant.CurrentPage;
            }
        }

        private void OnPreExecute()
        {
            MenuPage.ShowDialog(ProgressDialog);
        }

        /// <summary>
        /// A null errorMessage means success. A visitor key only dismisses the dialog and hands the
        /// key to MenuPage, skipping the stored-key and free-player updates in
        /// KeyActivatedSuccessfully.
        /// </summary>
        private void OnPostExecute(string errorMessage, bool isVisitorKey)
        {
            ProgressDialog.Dismiss(">onPostExecute");

            if (DialogRef.TryGetTarget(out BaseDialog dialog))
            {
                if (errorMessage == null)
                {
                    if (isVisitorKey)
                    {
                        dialog.Dismiss(string.Empty);
                        MenuPage.VisitorKeyEntered(ActivationKey);
                        return;
                    }

                    KeyActivatedSuccessfully(dialog);
                }
                else
                {
                    KeyActivationFailure(errorMessage);
                }
            }
        }

        private static void KeyActivationFailure(string errorMessage)
        {
            Logger.Log("Key activation failure [error = " + errorMessage + "]");

            BaseOkDialog dialog = BaseOkDialog.NewInstance(errorMessage, "key_activation_error_dialog", true);

            MenuPage.ShowDialog(dialog);
        }

        /// <summary>
        /// The free-player state is updated and any not-licencie connection is dropped before the
        /// key is saved upper-cased and MenuPage is notified. The caller's dialog is dismissed
        /// last.
        /// </summary>
        private void KeyActivatedSuccessfully(BaseDialog dialog)
        {
            if (SecurityTool.IsFreePlayer)
            {
                MenuPage.SetNotFreePlayerAnymore();
            }

            if (BasePage.Connector.IsNotLicencieIdentified)
            {
                MenuPage.DisconnectFromAccount();
            }

            BasePage.PreferencesHelper.StoreStringInPrefs("talrelia_stored_activation_key", ActivationKey.ToUpper());

            MenuPage.KeyActivatedSuccessfully(false);

            dialog.Dismiss(string.Empty);
        }

        /// <summary>
        /// Being async void, this returns to its caller at the first await, and the caller cannot
        /// await completion.
        /// </summary>
        public async void DoInBackgroundAsync()
        {
            // Perform on UI thread.
            PlatformDependant.RunOnUiThread(OnPreExecute);

            // This local is captured by the lambda and passed by ref to Run, so Run's assignment
            // is visible here after the await.
            var isVisitorKey = false;

            string errorMessage = null;
            await Task.Run(() =>
            {
                errorMessage = Run(ref isVisitorKey);
            });

            // Store variable.
            var toPassError = errorMessage;

            // Perform on UI thread.
            PlatformDependant.RunOnUiThread(() =>
            {
                OnPostExecute(toPassError, isVisitorKey);
            });
        }

        /// <summary>
        /// Virtual so a subclass can replace the activation call. OnPostExecute treats a null
        /// return as success, and Run reports a visitor key through the ref parameter.
        /// </summary>
        protected virtual string Run(ref bool isVisitorKey)
        {
            return BasePage.SecurityTool.ActivateKey(ActivationKey, ref isVisitorKey);
        }
    }
}
