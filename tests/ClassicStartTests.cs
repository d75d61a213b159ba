using System;
using System.IO;
using System.Linq;
using System.Threading;
using Classic.Code;
using Classic.dialogs;
using Classic.pages;
using Classic.uiutils;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Stubs.Servers;
using TalreLia.dialogs;
using TalreLia.tools;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// Classic started as its start command does (Classic.Program.Main -> ClassicAppDelegate):
    /// the host's loop runs FinishedLaunching (CreateMauiApp -> MauiProgram -> Classic.App ->
    /// ClassicMenuPage). The account sign-in stand-in (stubs/Servers) is pointed at through
    /// base_url.txt in the data folder.
    /// </summary>
    [Collection("MacHost")]
    public class ClassicStartTests : IDisposable
    {
        private static readonly object StartLock = new();
        private static ClassicMenuPage menuPage;

        internal static ClassicMenuPage Start()
        {
            lock (StartLock)
            {
                if (menuPage != null) return menuPage;
                UIKit.MacHost.StartInBackground();

                // No key, no account, no subscription, and the free games not chosen yet.
                SecurityTool.IsUnsubscribedPlayer = false;
                OnLoop(() => new ClassicAppDelegate().FinishedLaunching(null, null));
                Assert.True(SpinWait.SpinUntil(() => OnLoop(() => (Application.Current?.MainPage as NavigationPage)?.CurrentPage) is ClassicMenuPage, 20000));
                menuPage = (ClassicMenuPage)OnLoop(() => ((NavigationPage)Application.Current.MainPage).CurrentPage);
                return menuPage;
            }
        }

        private static T OnLoop<T>(Func<T> func) => MainThread.InvokeOnMainThreadAsync(func).GetAwaiter().GetResult();

        private readonly FederationServer server;
        private readonly string baseUrlFile;
        private readonly byte[] keptBaseUrl;

        public ClassicStartTests()
        {
            var data = Directory.CreateTempSubdirectory().FullName;
            // A made-up account of the sign-in service (login;password;first name;last name;civility;email)
            File.WriteAllText(Path.Combine(data, "accounts.txt"), "ines.test;ines-lettres;Inès;MOREL;Mme;ines.morel@example.org\n");
            server = new FederationServer(data);
            server.Start();
            Start();
            Directory.CreateDirectory(FileTool.BaseAppDataSystemFolder);
            baseUrlFile = Path.Combine(FileTool.BaseAppDataSystemFolder, "base_url.txt");
            keptBaseUrl = File.Exists(baseUrlFile) ? File.ReadAllBytes(baseUrlFile) : null;
            File.WriteAllText(baseUrlFile, server.BaseUrl);
        }

        public void Dispose()
        {
            server.Stop();
            if (keptBaseUrl != null) File.WriteAllBytes(baseUrlFile, keptBaseUrl);
            else File.Delete(baseUrlFile);
        }

        private static void Click(View view, string text) =>
            view.GetVisualTreeDescendants().OfType<TalreLia.uiutils.SimpleLabelButton>().First(button => button.Text == text).SendClicked();

        /// <summary>
        /// "Je ne suis pas licencié(e)", then the login dialog filled and validated.
        /// </summary>
        private static MobileAccountLoginDialog LogIn(ClassicMenuPage page, string identifier, string password)
        {
            var button = MenuButton(page, "Je ne suis pas licencié(e)");
            return OnLoop(() =>
            {
                PlatformDependant.UpdateCurrentPage(page);
                button.SendClicked();
                var dialog = page.DisplayedDialogs.OfType<MobileAccountLoginDialog>().First();
                var entries = dialog.GetVisualTreeDescendants().OfType<Entry>().ToList();
                entries[0].Text = identifier;
                entries[1].Text = password;
                Click(dialog, "Se connecter");
                return dialog;
            });
        }

        /// <summary>
        /// The menu's button whose title is the given text.
        /// </summary>
        private static MainMenuNewButton MenuButton(ClassicMenuPage page, string title) =>
            OnLoop(() => page.GetVisualTreeDescendants().OfType<MainMenuNewButton>()
                .First(button => button.GetVisualTreeDescendants().OfType<Label>().Any(label => label.Text == title)));

        [Fact]
        public void TheStartShowsTheClassicMenuWithItsFreeGamesButton()
        {
            var page = Start();

            Assert.NotNull(MenuButton(page, "Je teste gratuitement"));
        }

        [Fact]
        public void TrainingWithoutALicenceOrSubscriptionOffersTheBotsOfTheFreeGames()
        {
            var page = Start();
            // No free game played yet (the counter is shared with the other tests).
            PreferencesHelper.RemoveKeys("free_game_to_play_num_key");

            OnLoop(() =>
            {
                MenuButton(page, "Je teste gratuitement").SendClicked();
                MenuButton(page, "Entraînement").SendClicked();
                return true;
            });

            Assert.IsType<ChooseBotDialog>(OnLoop(() => page.DisplayedDialogs.Peek()));
            Assert.True(SecurityTool.IsUnsubscribedPlayer);
        }

        [Fact]
        public void ANonLicensedAccountLogsInFromTheMenu()
        {
            var page = Start();

            var dialog = LogIn(page, "ines.test", "ines-lettres");

            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => TalreLia.pages.BasePage.Connector.AccountInfo?.Identifier == "ines.test"), 10000));
            Assert.DoesNotContain(dialog, OnLoop(() => page.DisplayedDialogs.ToList()));
            Assert.True(OnLoop(() => TalreLia.pages.BasePage.Connector.IsNotLicencieIdentified));
            Assert.Equal("Inès", TalreLia.notlicencie.AccountInfo.StoredNotLicencieFirstName);
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            var page = Start();
            var account = OnLoop(() => TalreLia.pages.BasePage.Connector.AccountInfo);

            var dialog = LogIn(page, "ines.test", "mauvais");

            // The server's refusal is shown over the login dialog, which stays open.
            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => page.FindDialogById("account_server_task_error_dialog") != null), 10000));
            Assert.True(OnLoop(() => page.FindDialogById("account_server_task_error_dialog").GetVisualTreeDescendants().OfType<Label>().Any(label => label.FormattedText?.ToString().Length > 0)));
            Assert.Contains(dialog, OnLoop(() => page.DisplayedDialogs.ToList()));
            Assert.Equal("", OnLoop(() => dialog.GetVisualTreeDescendants().OfType<Entry>().ElementAt(1).Text));
            Assert.Same(account, OnLoop(() => TalreLia.pages.BasePage.Connector.AccountInfo));
            OnLoop(() => { page.FindDialogById("account_server_task_error_dialog").Dismiss(); dialog.Dismiss(); return true; });
        }

        [Fact]
        public void AKeyEnteredInTheProtectionDialogIsRefused()
        {
            var page = Start();
            bool wasUnsubscribed = SecurityTool.IsUnsubscribedPlayer;
            SecurityTool.IsUnsubscribedPlayer = false;

            OnLoop(() =>
            {
                // The menu's protection check, as at the start: no key, so the key dialog shows.
                PlatformDependant.UpdateCurrentPage(page);
                page.TryHandleProtectionStuff();
                var dialog = page.DisplayedDialogs.OfType<UserValidationKeyDialog>().First();
                var areas = dialog.GetVisualTreeDescendants().OfType<Entry>().ToList();
                for (int i = 0; i < 4; i++) areas[i].Text = "ABCDEFGHIJKLMNOP".Substring(4 * i, 4);
                Click(dialog, "Valider la clé");
                return true;
            });

            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => page.FindDialogById("key_activation_error_dialog") != null), 10000));
            Assert.Null(PreferencesHelper.GetStringFromPrefs("talrelia_stored_activation_key", null));
            SecurityTool.IsUnsubscribedPlayer = wasUnsubscribed;
        }
    }
}
