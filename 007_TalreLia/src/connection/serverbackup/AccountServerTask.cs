/*
 * Runs account operations against the server off the UI thread and reports each outcome to the
 * current page. A static Run method builds an instance, optionally with a progress dialog, and
 * starts a private async worker. The worker posts OnPreExecute to the UI thread, awaits the
 * matching Core wrapper on the thread pool, then posts OnPostExecute. A null error message from
 * the server call counts as success and routes to AccountServerTaskSucceeded; anything else goes
 * to AccountServerTaskFailed. Both calls are tagged with an AccountTaskType.
 */
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using System;
using System.Threading.Tasks;

namespace TalreLia.connection.serverbackup
{
    public class AccountServerTask
    {
        /// <summary>
        /// Tells the page's success and failure callbacks which operation produced the result; each
        /// value is passed by exactly one worker method.
        /// </summary>
        public enum AccountTaskType
        {
            CREATE_ACCOUNT,
            LOG_IN_AS_NOT_LICENCIE,
            LOG_IN_AS_LICENCIE,
            LOG_OUT,
            SEND_VERIFICATION_EMAIL,
            SEND_RESET_PASSWORD_EMAIL,
            NEW_FREE_GAME_STARTED,
            GET_FREE_GAMES_PLAYED_NUMBER,
        }

        /// <summary>
        /// Re-read from PlatformDependant on every access, so the callbacks in OnPostExecute go to
        /// whichever page is current when the task finishes, not necessarily the one that started
        /// it.
        /// </summary>
        private static BasePage BasePage { get => PlatformDependant.CurrentPage; }

        /// <summary>
        /// Null for the free-game tasks, which pass no texts; OnPreExecute and OnPostExecute then
        /// skip showing and dismissing it.
        /// </summary>
        private ProgressDialog ProgressDialog { get; }

        private AccountServerTask(string progressDialogTitle = null, string progressDialogText = null, string progressDialogId = null)
        {
            // A dialog is built only when all three strings are given; supplying just a title and
            // text, for instance, leaves the task without a dialog.
            if (progressDialogTitle != null && progressDialogText != null && progressDialogId != null)
            {
                ProgressDialog = ProgressDialog.NewInstance(BasePage, progressDialogTitle, progressDialogText, progressDialogId);
            }
        }

        private void OnPreExecute()
        {
            if (ProgressDialog != null)
            {
                BasePage.ShowDialog(ProgressDialog);
            }
        }

        /// <summary>
        /// Must run on the UI thread because it dismisses the dialog and calls into the page. The
        /// optional arguments carry only what each task type has: forceDisconnection reaches the
        /// failure callback alone, while names, storeInfo and the free-game count reach only the
        /// success callback.
        /// </summary>
        private void OnPostExecute(string errorMessage, AccountTaskType taskType, string email = null, string identifier = null, string password = null,
            string firstName = null, string lastName = null, bool storeInfo = false, int freeGamesPlayedNumber = 0, bool forceDisconnection = false)
        {
            ProgressDialog?.Dismiss(">OnPostExecute");
            if (errorMessage != null)
            {
                BasePage.AccountServerTaskFailed(errorMessage, identifier, taskType, forceDisconnection);
            }
            else
            {
                BasePage.AccountServerTaskSucceeded(taskType, email, identifier, password, firstName, lastName, storeInfo, freeGamesPlayedNumber);
            }
        }

        /// <summary>
        /// Each Run method returns as soon as the async worker reaches its first await, so callers
        /// learn the outcome only through the page callbacks.
        /// </summary>
        public static void RunCreateAccountTask(Civility civility, string lastName, string firstName, Country country, string email, string password)
        {
            AccountServerTask accountServerTask = new AccountServerTask(
                "Création du compte", "Veuillez patienter pendant que votre compte est créé...", "account_creation_progress_dialog");
            accountServerTask.CreateAccount(civility, lastName, firstName, country, email, password);
        }

        public static void RunLogInAsNotLicencieTask(string identifier, string password, bool storeInfo)
        {
            AccountServerTask accountServerTask = new AccountServerTask(
                "Connexion", "Veuillez patienter pendant la connexion à votre compte...", "account_login_as_not_licencie_progress_dialog");
            accountServerTask.LogInAsNotLicencie(identifier, password, storeInfo);
        }

        public static void RunLogInAsLicencieTask(string licenceNumber, string password, bool storeInfo)
        {
            AccountServerTask accountServerTask = new AccountServerTask(
                "Connexion", "Veuillez patienter pendant la connexion à votre compte...", "account_login_as_licencie_progress_dialog");
            accountServerTask.LogInAsLicencie(licenceNumber, password, storeInfo);
        }

        public static void RunLogOutTask(string identifier, bool isLicencie, bool forceDisconnection)
        {
            AccountServerTask accountServerTask = new AccountServerTask(
                "Déconnexion", "Veuillez patienter pendant la déconnexion de votre compte...", "account_logout_progress_dialog");
            accountServerTask.LogOut(identifier, isLicencie, forceDisconnection);
        }

        public static void RunSendVerificationEmailTask(string email)
        {
            AccountServerTask accountServerTask = new AccountServerTask(
                "Envoi de l'email", "Veuillez patienter pendant que l'email de vérification vous est renvoyé...", "verification_email_resent_progress_dialog");
            accountServerTask.SendVerificationEmail(email);
        }

        public static void RunReinitPasswordTask(string email)
        {
            AccountServerTask accountServerTask = new AccountServerTask(
                "Envoi de l'email", "Veuillez patienter pendant que l'email de réinitialisation vous est envoyé...", "reinitialisation_email_sent_progress_dialog");
            accountServerTask.SendReinitPasswordEmail(email);
        }

        /// <summary>
        /// Built without dialog texts, so this task and the next one run with no visible progress.
        /// </summary>
        public static void RunNewFreeGameStartedTask()
        {
            AccountServerTask accountServerTask = new AccountServerTask();
            accountServerTask.NewFreeGameStarted();
        }

        public static void RunGetFreeGamesPlayerNumberTask()
        {
            AccountServerTask accountServerTask = new AccountServerTask();
            accountServerTask.GetFreeGamesPlayedNumber();
        }

        /// <summary>
        /// Hands the dialog display to the UI thread, waits on the thread pool for the server call,
        /// and hands the result back to the UI thread; the other workers follow the same three
        /// steps.
        /// </summary>
        private async void CreateAccount(Civility civility, string lastName, string firstName, Country country, string email, string password)
        {
            PlatformDependant.RunOnUiThread(new Action(() => OnPreExecute()));
            string errorMessage = await Task.Run(() => CreateAccountCore(civility, lastName, firstName, country, email, password));
            PlatformDependant.RunOnUiThread(new Action(() => {
                OnPostExecute(errorMessage, AccountTaskType.CREATE_ACCOUNT, email);
            }));
        }

        private async void LogInAsNotLicencie(string identifier, string password, bool storeInfo)
        {
            PlatformDependant.RunOnUiThread(new Action(() => OnPreExecute()));
            Pair<string, Pair<string, string>> result = await Task.Run(() => LogInAsNotLicencieCore(identifier, password));

            // result.second is read only when there is no error, so a failed login passes null
            // names to the page.
            string errorMessage = result.first;
            string firstName = (errorMessage == null) ? result.second.first : null;
            string lastName = (errorMessage == null) ? result.second.second : null;
            PlatformDependant.RunOnUiThread(new Action(() => OnPostExecute(errorMessage, AccountTaskType.LOG_IN_AS_NOT_LICENCIE,
                null, identifier, password, firstName, lastName, storeInfo)));
        }

        private async void LogInAsLicencie(string licenceNumber, string password, bool storeInfo)
        {
            PlatformDependant.RunOnUiThread(new Action(() => OnPreExecute()));
            string errorMessage = await Task.Run(() => LogInAsLicencieCore(licenceNumber, password));

            PlatformDependant.RunOnUiThread(new Action(() => {
                // The licence number travels in the identifier slot, so the page receives it where
                // a not-licencie login would put its identifier.
                OnPostExecute(errorMessage, AccountTaskType.LOG_IN_AS_LICENCIE, null, licenceNumber, password, null, null, storeInfo);
            }));
        }

        private async void LogOut(string identifier, bool isLicencie, bool forceDisconnection)
        {
            PlatformDependant.RunOnUiThread(new Action(() => OnPreExecute()));
            string errorMessage = await Task.Run(() => LogOutCore(identifier, isLicencie));

            // forceDisconnection is passed by name so it skips the name, storeInfo and count
            // parameters.
            PlatformDependant.RunOnUiThread(new Action(() => OnPostExecute(errorMessage, AccountTaskType.LOG_OUT, null, identifier,
                forceDisconnection: forceDisconnection)));
        }

        private async void SendVerificationEmail(string email)
        {
            PlatformDependant.RunOnUiThread(new Action(() => OnPreExecute()));
            string errorMessage = await Task.Run(() => SendVerificationEmailCore(email));

            PlatformDependant.RunOnUiThread(new Action(() => {
                OnPostExecute(errorMessage, AccountTaskType.SEND_VERIFICATION_EMAIL, email);
            }));
        }

        private async void SendReinitPasswordEmail(string email)
        {
            PlatformDependant.RunOnUiThread(new Action(() => OnPreExecute()));
            string errorMessage = await Task.Run(() => SendReinitPasswordCore(email));

            PlatformDependant.RunOnUiThread(new Action(() => {
                OnPostExecute(errorMessage, AccountTaskType.SEND_RESET_PASSWORD_EMAIL, email);
            }));
        }

        private async void NewFreeGameStarted()
        {
            PlatformDependant.RunOnUiThread(new Action(() => OnPreExecute()));
            // The shared counter is bumped before the server call and the pre-increment value is
            // sent: at 3 it becomes 4 and 3 goes to the server. The increment happens on the
            // calling thread, not inside the posted UI action.
            SecurityTool.FreeGameToPlayNum++;

            int freeGamesPlayedNumber = SecurityTool.FreeGameToPlayNum - 1;
            Pair<string, int> result = await Task.Run(() => NewFreeGameStartedCore(freeGamesPlayedNumber));

            PlatformDependant.RunOnUiThread(new Action(() => {
                // The count returned by the server, not the local counter, is what the success
                // callback receives.
                OnPostExecute(result.first, AccountTaskType.NEW_FREE_GAME_STARTED, null, null, null, null, null, false, result.second);
            }));
        }

        private async void GetFreeGamesPlayedNumber()
        {
            PlatformDependant.RunOnUiThread(new Action(() => OnPreExecute()));
            Pair<string, int> result = await Task.Run(() => GetFreeGamesPlayedNumberCore());

            PlatformDependant.RunOnUiThread(new Action(() =>
            {
                // As in NewFreeGameStarted, result.first is the error message and result.second
                // the count handed to the page.
                OnPostExecute(result.first, AccountTaskType.GET_FREE_GAMES_PLAYED_NUMBER, null, null, null, null, null, false, result.second);
            }));
        }

        /// <summary>
        /// The Core methods only await the matching AccountServerTool call and return its result;
        /// Task.Run unwraps their tasks so the workers get the final value.
        /// </summary>
        private static async Task<string> CreateAccountCore(Civility civility, string lastName, string firstName, Country country, string email, string password)
        {
            string result =  await AccountServerTool.TryCreateAccount(civility, lastName, firstName, country, email, password);
            return result;
        }

        /// <summary>
        /// The result pairs an error message with the first and last name, in that order, as
        /// LogInAsNotLicencie reads them.
        /// </summary>
        private static async Task<Pair<string, Pair<string, string>>> LogInAsNotLicencieCore(string identifier, string password)
        {
            Pair<string, Pair<string, string>> result =  await AccountServerTool.TryLoginAsNotLicencie(identifier, password, null, null);
            return result;
        }

        private static async Task<string> LogInAsLicencieCore(string licenceNumber, string password)
        {
            string result =  await AccountServerTool.TryLoginAsLicencie(licenceNumber, password);
            return result;
        }

        private static async Task<string> LogOutCore(string identifier, bool isLicencie)
        {
            string result =  await AccountServerTool.TryLogout(identifier, isLicencie);
            return result;
        }

        private static async Task<string> SendVerificationEmailCore(string email)
        {
            string result =  await AccountServerTool.SendVerificationEmail(email);
            return result;
        }

        private static async Task<string> SendReinitPasswordCore(string email)
        {
            string result =  await AccountServerTool.SendReinitPasswordEmail(email);
            return result;
        }

        /// <summary>
        /// Receives the count from before this game's increment and returns the server's error
        /// message and count.
        /// </summary>
        private static async Task<Pair<string, int>> NewFreeGameStartedCore(int freeGamesPlayedNumber)
        {
            Pair<string, int> result =  await AccountServerTool.NewFreeGameStarted(freeGamesPlayedNumber);
            return result;
        }

        private static async Task<Pair<string, int>> GetFreeGamesPlayedNumberCore()
        {
            Pair<string, int> result = await AccountServerTool.GetFreeGamesPlayedNumber();
            return result;
        }
    }
}
