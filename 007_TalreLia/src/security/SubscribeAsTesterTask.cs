/*
 * Sends the user's answer to a tester invitation in the background behind a progress dialog, then
 * shows the outcome in an OK dialog. DoInBackgroundAsync shows the dialog on the UI thread, awaits
 * TesterTool.SubscribeAsTester on the thread pool, and posts OnPostExecute, which dismisses the
 * dialog and picks the message from the returned string: null means success, anything else is an
 * error text.
 */
using TalreLia.pages;
using TalreLia.dialogs;
using System.Threading.Tasks;
using TalreLia.tools;

namespace TalreLia.security
{

    public class SubscribeAsTesterTask
    {

        private string LicenseNumber { get; set; }
        private bool SetAsTester { get; set; }

        public SubscribeAsTesterTask(BasePage page, string licenseNumber, bool setAsTester)
        {
            this.LicenseNumber = licenseNumber;
            this.SetAsTester = setAsTester;
            // One dialog per task instance; the same object is shown in OnPreExecute and dismissed
            // in OnPostExecute.
            ProgressDialog = TalreLia.dialogs.ProgressDialog.NewInstance(page,
                "Envoi de la réponse",
                "Veuillez patienter pendant que votre réponse est envoyée...",
                "subscribe_as_tester_progress_dialog");
        }

        private ProgressDialog ProgressDialog { get; }

        private void OnPreExecute(BasePage page)
        {
            page.ShowDialog(ProgressDialog);
        }

        private void OnPostExecute(BasePage page, string errorMessage)
        {
            ProgressDialog.Dismiss();
            string text;
            // A non-null result is appended after the generic failure text; on null, SetAsTester
            // picks the acceptance or the refusal text.
            if (errorMessage != null)
            {
                text = "Problème lors de l'envoi de votre réponse, merci de //nous contacter à l'adresse contact@mail.example//.\n\n" +
                    errorMessage;
            }
            else
            {
                text = SetAsTester
                    ? "Votre inscription en tant que testeur\uFEFF(se) //est bien validée//, nous vous en remercions.\n\nNous reviendrons vers vous par email en temps voulu."
                    : "Votre refus //est bien validé//, contactez-nous à l'adresse //contact@mail.example// si vous changez d'avis.";
            }
            page.DisplayOkDialog(text, "subscribe_as_tester_result_dialog");
        }

        /// <summary>
        /// The page given here may differ from the one given to the constructor; showing and result
        /// display use this page, while the dialog itself was built for the constructor's page.
        /// </summary>
        public async void DoInBackgroundAsync(MenuPage page)
        {
            PlatformDependant.RunOnUiThread(() => {
                OnPreExecute(page);
            });
            string errorMessage = await Task.Run<string>(() => Run());
            PlatformDependant.RunOnUiThread(() => {
                OnPostExecute(page, errorMessage);
            });
        }

        private async Task<string> Run()
        {
            return await TesterTool.SubscribeAsTester(LicenseNumber, SetAsTester);
        }

        /// <summary>
        /// Sets the status directly through TesterTool with no dialog, returning the same kind of
        /// string result as Run.
        /// </summary>
        public static async Task<string> Admin_ManuallySetTesterStatus(string licenseNumber, bool isTester, string pt)
        {
            return await TesterTool.SetTesterStatus(licenseNumber, isTester, pt);
        }

    }

}
