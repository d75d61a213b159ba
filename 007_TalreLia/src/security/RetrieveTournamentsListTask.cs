/*
 * Fetches the list of tournaments open to a player, sorts it, and routes the outcome on the UI
 * thread. DoInBackgroundAsync shows a progress dialog, and Run fills a shared list through
 * DownloadGameTool.GetTournamentsList and sorts it. OnPostExecute then takes one of three paths:
 * an error dialog that also clears the password field, a fair-play charter prompt whose retry
 * button goes back through MenuPage.PasswordRetrieved, or handing the list to
 * MenuPage.TournamentsListRetrieved. A non-null TournamentToOpenInfo changes only the dialogs'
 * wording and is passed through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using Microsoft.Maui.ApplicationModel;
using static TalreLia.dialogs.BaseAskDialog;

namespace TalreLia.security
{
    public class RetrieveTournamentsListTask
    {
        public RetrieveTournamentsListTask(PlayerPasswordDialog dialog, TournamentPlayer player, string password,
            TournamentsListDialog tournamentsListDialog, DownloadedTournamentInfo tournamentToOpenInfo)
        {
            PlayerPasswordDialog = dialog;
            Player = player;
            Password = password;
            TournamentsListDialog = tournamentsListDialog;
            TournamentToOpenInfo = tournamentToOpenInfo;

            // The titles depend on IsTryingToOpenTournament, which reads TournamentToOpenInfo, so
            // that property has to be assigned before this line.
            ProgressDialog = ProgressDialog.NewInstance(MenuPage,
                (IsTryingToOpenTournament ? "Actualisation" : "Chargement") + " de la liste",
                "Veuillez patienter pendant " + (IsTryingToOpenTournament ? "l'actualisation" : "la récupération") +
                " des tournois disponibles...", "retrieve_tournaments_list_progress_dialog");
        }

        private PlayerPasswordDialog PlayerPasswordDialog { get; }
        private TournamentPlayer Player { get; }
        private string Password { get; }
        private ProgressDialog ProgressDialog { get; }
        private DownloadedTournamentInfo TournamentToOpenInfo { get; }
        private TournamentsListDialog TournamentsListDialog { get; }

        private static TalreLiaMenuPage MenuPage => (TalreLiaMenuPage)PlatformDependant.CurrentPage;
        private bool IsTryingToOpenTournament => TournamentToOpenInfo != null;

        private void OnPreExecute()
        {
            MenuPage.ShowDialog(ProgressDialog);
        }

        private void OnPostExecute(string errorMessage, List<DownloadedTournamentInfo> tournamentsList)
        {
            ProgressDialog.Dismiss();
            if (errorMessage != null)
            {
                // PlayerPasswordDialog may be null, hence the conditional calls here and on the
                // success path.
                PlayerPasswordDialog?.ResetPasswordField();
                ServerLoginTask.DisplayConnexionErrorDialog("Problème lors de la récupération " +
                                                            (IsTryingToOpenTournament ? "du tournoi" : "des tournois") +
                                                            ".\n" + errorMessage, "retrieve_tournaments_list_error_dialog");
            }
            else if (!IsChartSigned(tournamentsList))
            {
                var dialog = SimpleAskDialog.NewInstanceCrossToQuit(MenuPage, "Charte de fairplay",
                    "Vous n'avez pas signé la //Charte de fairplay du Scrabble//.\nCliquez sur le bouton \"Signer\" ci-dessous pour accéder à la page de signature de la charte, puis cliquez sur \"Réessayer\" une fois la charte signée.",
                    "chart_not_signed_dialog", false);
                // The charter link is taken from the first tournament; this branch is reached only
                // with a non-empty list, since IsChartSigned returns true for an empty one.
                dialog.SetButton(ButtonType.NEGATIVE, "Signer",
                    () => BasePage.PlatformDependant.OpenWebPage(tournamentsList[0].ChartUrl), false);
                // Retrying dismisses the prompt and hands the same player, password, dialogs and
                // tournament info back to the menu page, so the request can be made again once the
                // charter is signed.
                dialog.SetButton(ButtonType.POSITIVE, "Réessayer", () =>
                {
                    dialog.Dismiss();
                    MenuPage.PasswordRetrieved(PlayerPasswordDialog, Player, Password, IdentificationType.TOURNAMENT,
                        TournamentsListDialog,
                        TournamentToOpenInfo);
                }, false);
                MenuPage.ShowDialog(dialog);
            }
            else
            {
                PlayerPasswordDialog?.Dismiss();
                MenuPage.TournamentsListRetrieved(tournamentsList, Player, Password, TournamentsListDialog,
                    TournamentToOpenInfo);
            }
        }

        /// <summary>
        /// Only the first entry's flag is checked, so the whole list counts as signed or unsigned
        /// together; an empty list counts as signed.
        /// </summary>
        private static bool IsChartSigned(IReadOnlyList<DownloadedTournamentInfo> tournamentsList)
        {
            return !tournamentsList.Any() || tournamentsList[0].IsChartSigned;
        }

        public async void DoInBackgroundAsync()
        {
            PlatformDependant.RunOnUiThread(OnPreExecute);
            var tournamentsList = new List<DownloadedTournamentInfo>();
            var errorMessage = await Task.Run(() => Run(tournamentsList));
            PlatformDependant.RunOnUiThread(() => OnPostExecute(errorMessage, tournamentsList));
        }

        private async Task<string> Run(List<DownloadedTournamentInfo> tournamentsList)
        {
            var errorMessage = await DownloadGameTool.GetTournamentsList(tournamentsList, Player.LicenseNumber, Password);
            // Sorting runs whatever the error message is, on whatever entries the download added.
            tournamentsList.Sort(new DownloadedTournamentComparer());
            return errorMessage;
        }

        /// <summary>
        /// Orders tournaments by end date ascending, with missing end dates last. Among tournaments
        /// with no end date, it orders by start date ascending with missing start dates last, then
        /// by name using ordinal comparison. For example, end dates on day 3 and day 5 put day 3
        /// first, and a tournament with no end date sorts after both. Two tournaments with neither
        /// date are ordered by name.
        /// </summary>
        private class DownloadedTournamentComparer : IComparer<DownloadedTournamentInfo>
        {
            public int Compare(DownloadedTournamentInfo tournament1, DownloadedTournamentInfo tournament2)
            {
                AssertTool.AssertNotNull(tournament1);
                AssertTool.AssertNotNull(tournament2);

                if (tournament1.EndDate == null && tournament2.EndDate == null)
                {
                    if (tournament1.StartDate == null && tournament2.StartDate == null)
                        return string.Compare(tournament1.Name, tournament2.Name, StringComparison.Ordinal);
                    if (tournament1.StartDate == null)
                        return 1;
                    if (tournament2.StartDate == null)
                        return -1;
                    // Both start dates are known here, and CompareTo with the nullable argument
                    // compares the two values.
                    return tournament1.StartDate.Value.CompareTo(tournament2.StartDate);
                }
                if (tournament1.EndDate == null)
                    return 1;
                if (tournament2.EndDate == null)
                    return -1;
                return tournament1.EndDate.Value.CompareTo(tournament2.EndDate);
            }
        }
    }
}
