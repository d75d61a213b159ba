/*
 * Sends one round's results from the training page off the UI thread and reports success or
 * failure back to that page. The progress dialog is optional, so both the pre- and post-execution
 * steps skip it when it was not created.
 */
using System;
using System.Threading.Tasks;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.ToppingTournament;

public class SendTournamentRoundResultTask
{
    private SendRoundResultProgressDialog ProgressDialog { get; }
    private int RoundNum { get; }

    public SendTournamentRoundResultTask(int roundNum, bool displayProgressDialog)
    {
        RoundNum = roundNum;
        if (displayProgressDialog) ProgressDialog = SendRoundResultProgressDialog.NewInstance();
    }

    private static TrainingPage TrainingPage => (TrainingPage)PlatformDependant.CurrentPage;

    private void OnPreExecute()
    {
        if (ProgressDialog != null) TrainingPage.ShowDialog(ProgressDialog);
    }
    
    private void OnPostExecute(string errorMessage)
    {
        ProgressDialog?.Dismiss();

        // Run returns null on success; any non-null string is the error message passed to the
        // page.
        if (errorMessage != null)
        {
            TrainingPage.SendRoundResultFailed(errorMessage);
        }
        else
        {
            TrainingPage.SendRoundResultSuccessed();
        }
        
        
    }

    public async void DoInBackgroundAsync()
    {
        PlatformDependant.RunOnUiThread(OnPreExecute);
        var message = await Task.Run(Run);
        PlatformDependant.RunOnUiThread(() => {OnPostExecute(message);});
    }
    
    private string Run()
    {
        // The round's JSON comes from whichever training page is current when this runs on the
        // thread-pool thread.
        return BasePage.SendRoundResult(TrainingPage.GetTournamentGameRoundResultsJson(RoundNum));
    }
}
