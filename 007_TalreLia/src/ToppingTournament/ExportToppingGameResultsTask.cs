/*
 * Exports the tournament game results off the UI thread while a progress dialog is shown, then
 * reports the returned message in a dialog. DoInBackgroundAsync shows the progress dialog on the
 * UI thread, runs the export on the thread pool, and then dismisses the progress dialog on the UI
 * thread.
 */
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.ToppingTournament;

public class ExportToppingGameResultsTask
{
	private readonly ExportGameResultsProgressDialog progressDialog;

	public ExportToppingGameResultsTask() { progressDialog = ExportGameResultsProgressDialog.NewInstance(); }

	private static BasePage BasePage => PlatformDependant.CurrentPage;
	private void OnPreExecute() { BasePage.ShowDialog(progressDialog); }

	private void OnPostExecute(string? message)
	{
		progressDialog.Dismiss(null);
		var dlg = SimpleAskDialog.NewInstance(message!, "export_topping_tournament_game_results_dialog");
		// For online games, OK takes the neutral slot so that the positive slot can open the
		// results page.
		dlg.SetButton(BasePage.TournamentDataHandler.IsOnlineGame ? BaseAskDialog.ButtonType.NEUTRAL : BaseAskDialog.ButtonType.POSITIVE, "OK", null);
		if (BasePage.TournamentDataHandler.IsOnlineGame)
			dlg.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Voir les résultats", () => BasePage.PlatformDependant.OpenWebPage(BasePage.TournamentDataHandler.SimultaneResultsUrl!));

		BasePage.ShowDialog(dlg);
	}

	public async void DoInBackgroundAsync()
	{
		PlatformDependant.RunOnUiThread(OnPreExecute);
		// The awaited result comes back as a string, and OnPostExecute shows it as the dialog
		// text.
		var message = await Task.Run(Run);
		PlatformDependant.RunOnUiThread(() => OnPostExecute(message));
	}

	private static string Run() { return BasePage.ExportTournamentGameResult(); }
}
