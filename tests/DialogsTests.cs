/*
 * Tests the app's dialogs on a bare BasePage subclass after starting the Mac host and registering
 * its platform services, which each test does first through StartHost. Dialogs are pushed with
 * page.ShowDialog, and the tests then read the page's DisplayedDialogs stack, a named control
 * inside the dialog, or the text of the last toast. The settings tests type a value into a named
 * Entry and press "Valider" through ClassicStartTests.Click. The check-word test first loads a
 * small word list through LoadWordsList, which writes and reads back the word list files.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Maui.Controls;
using TalreLia.dawg;
using TalreLia.dawg.builder;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using Xunit;

namespace TalreLia.Tests
{
    [Collection("WordsList")]
    public class DialogsTests
    {
        /// <summary>
        /// The page the dialog is shown on; the check-word dialog only asks it whether definitions
        /// may be looked up.
        /// </summary>
        private class HostPage : BasePage
        {
            protected override MainLayout MainLayout => null;
            /// <summary>
            /// ToastText looks for toasts among this grid's children, so it is created once per
            /// page and kept.
            /// </summary>
            protected override Grid MainGrid { get; } = new Grid();

            /// <summary>
            /// Returns null when no toast has been added; otherwise it takes the newest toast and
            /// reads its first Label.
            /// </summary>
            public string ToastText => MainGrid.Children.OfType<Toast>().LastOrDefault()?.GetVisualTreeDescendants().OfType<Label>().First().Text;
        }

        [Fact]
        public void CheckWordDialogShowsAWordOfTheListValidAndAnotherInvalid()
        {
            StartHost();
            LoadWordsList("CHAT", "CHIEN", "MAISON");
            // Made the current page before the dialogs are created, because they are given null
            // for their page.
            PlatformDependant.UpdateCurrentPage(new HostPage());

            // CHIEN is in the loaded list and CHIOT is not, so the first shows the valid icon and
            // the second the invalid one.
            Assert.Equal("valid_word_icon", ValidityIcon(CheckWordDialog.NewInstance(null, null, "CHIEN")));
            Assert.Equal("invalid_word_icon", ValidityIcon(CheckWordDialog.NewInstance(null, null, "CHIOT")));
        }

        [Fact]
        public void ClosingADialogKeepsTheLastShownOnTop()
        {
            StartHost();
            var page = new HostPage();
            var dialogs = new[] { "first", "second", "third" }.Select(id => BaseOkDialog.NewInstance(page, id, id)).ToList();
            dialogs.ForEach(page.ShowDialog);

            // The middle dialog is closed. DisplayedDialogs lists them from the top, so third then
            // first must remain.
            dialogs[1].Dismiss(page);

            // Enter and Escape go to the dialog on top.
            Assert.Equal(new[] { dialogs[2], dialogs[0] }, page.DisplayedDialogs);
        }

        [Fact]
        public void ARoundTimeTooLongForAnIntIsRefusedWithAToast()
        {
            StartHost();
            var page = new HostPage();
            PlatformDependant.UpdateCurrentPage(page);
            var dialog = CustomDuplicateTimeSettingsDialog.NewInstance(page, null, new DuplicateTimeSettings(60, true), new ChronoOptions(20, false, true), false);
            page.ShowDialog(dialog);
            // 99999999999 is larger than int.MaxValue (2147483647), so it cannot be read as an
            // int.
            dialog.FindByName<Entry>("RoundTimeEntryVar").Text = "99999999999";

            ClassicStartTests.Click(dialog, "Valider");

            Assert.Equal("Le temps par tour n'est pas valide", page.ToastText);
        }

        [Fact]
        public void ATimeBetweenRoundsTooLongForAnIntIsRefusedWithAToast()
        {
            StartHost();
            var page = new HostPage();
            PlatformDependant.UpdateCurrentPage(page);
            var dialog = TimeBetweenRoundsSettingsDialog.NewInstance();
            page.ShowDialog(dialog);
            // Same overlong value; the toast gives the 0 to 60 seconds range rather than a parse
            // error.
            dialog.FindByName<Entry>("TimeBetweenRoundsTimeEntryVar").Text = "99999999999";

            ClassicStartTests.Click(dialog, "Valider");

            Assert.Equal("Le temps entre deux tours doit être compris entre 0 et 60 secondes", page.ToastText);
        }

        [Fact]
        public void OpeningATournamentAfterTheListIsRefreshedUsesTheRefreshedSubscription()
        {
            StartHost();
            DependencyService.Register<TalreLia.Code.MacOsFileTool>();
            var page = new HostPage();
            PlatformDependant.UpdateCurrentPage(page);
            // Two copies of the same tournament that differ only in the subscription flag, both in
            // the not-yet-open state.
            DownloadedTournamentInfo Tournament(bool isSubscribed) => new(1, "Tournoi", "tournament_1", "", "", 5, true, isSubscribed, false, false,
                false, false, false, true, "", "Le tournoi n'est pas encore ouvert.", DownloadGameTool.CanPlayTournament.SOON, false, false, false);
            var shown = Tournament(false);
            var dialog = TournamentsListDialog.NewInstance(page, new() { shown }, null, "");
            page.ShowDialog(dialog);

            // The player subscribed meanwhile; the refreshed list says so.
            dialog.UpdateListAndTryOpen(new() { Tournament(true) }, shown);

            // The decision uses the refreshed, subscribed copy rather than the stale one passed as
            // shown, and pushes the warning dialog on top.
            Assert.Equal("tournament_warning_dialog", page.DisplayedDialogs.Peek().DialogId);
        }

        private static string ValidityIcon(CheckWordDialog dialog) =>
            dialog.FindByName<CustomImageGridButton>("ValidityOrInsertTirageImageButtonVar").ImageSourceName;

        /// <summary>
        /// The word list files as the converter writes them (front and reverse DAWG), the same list
        /// for both ODS editions.
        /// </summary>
        private static void LoadWordsList(params string[] words)
        {
            var builder = new DawgBuilder();
            foreach (var word in words)
            {
                builder.Add(word);
            }
            var dir = Directory.CreateTempSubdirectory().FullName;
            var front = Path.Combine(dir, "words_dawg_ods.txt");
            var reverse = Path.Combine(dir, "words_dawg_reverse_ods.txt");
            builder.Build(false).Store(front);
            builder.Build(true).Store(reverse);
            // The front file is passed twice, once for each ODS edition, and the reverse file
            // likewise.
            WordsList.Build(File.OpenRead(front), File.OpenRead(front), File.OpenRead(reverse), File.OpenRead(reverse));
        }

        /// <summary>
        /// The host's platform services and the Mac tools the app delegate registers.
        /// </summary>
        private static void StartHost()
        {
            UIKit.MacHost.StartInBackground();
            DependencyService.Register<TalreLia.Code.MacOsDependant>();
            DependencyService.Register<TalreLia.Code.MacOsScreenTool>();
        }
    }
}
