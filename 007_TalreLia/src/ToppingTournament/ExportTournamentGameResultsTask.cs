/*
 * Runs the tournament results export off the UI thread while a progress dialog is shown, then
 * reports the outcome on the UI thread. DoInBackgroundAsync is the entry point: it shows the
 * dialog, awaits Run on the thread pool, and hands the returned message to OnPostExecute.
 */
using System.Threading.Tasks;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.ToppingTournament;

public class ExportTournamentGameResultsTask
{
    private readonly ExportGameResultsProgressDialog progressDialog;

    public ExportTournamentGameResultsTask()
    {
        progressDialog = ExportGameResultsProgressDialog.NewInstance();
    }

    /// <summary>
    /// Read on every access, so each step uses whatever page is current at that moment.
    /// </summary>
    private static BasePage BasePage => PlatformDependant.CurrentPage;


    private void OnPreExecute()
    {
        BasePage.ShowDialog(progressDialog);
    }

    private void OnPostExecute(string message)
    {
        progressDialog.Dismiss();
        // A null or empty message just closes the progress dialog. Otherwise the message is shown;
        // for online games OK moves to the neutral slot so the positive button can open the
        // results page.
        if (!string.IsNullOrEmpty(message))
        {
            var dialog = SimpleAskDialog.NewInstance(BasePage,
                message,
                "export_tournament_game_results_dialog", true);
            dialog.SetButton(BasePage.TournamentDataHandler.IsOnlineGame ? BaseAskDialog.ButtonType.NEUTRAL : BaseAskDialog.ButtonType.POSITIVE, "OK", null, false);
            if (BasePage.TournamentDataHandler.IsOnlineGame)
                dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Voir les résultats",
                    () => { BasePage.PlatformDependant.OpenWebPage(BasePage.TournamentDataHandler.OnlineGameResultsUrl); }, false);
            
            BasePage.ShowDialog(dialog);
        }
    }

    public async void DoInBackgroundAsync()
    {
        PlatformDependant.RunOnUiThread(OnPreExecute);
        var message = await Task.Run(() => Run());

        PlatformDependant.RunOnUiThread(() => {OnPostExecute(message);});
    }

    private static string Run()
    {
        return BasePage.ExportTournamentGameResult();
    }
}
