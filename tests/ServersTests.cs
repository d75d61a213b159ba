using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Stubs.Servers;
using TalreLia.Code;
using TalreLia.connection;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.ToppingTournament.GameGeneration;
using TalreLia.uiutils;
using TalreLia.utils;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// The program's federation API tasks against the replacement server on a free loopback port,
    /// pointed at through base_url.txt in the data folder. The tests begin past the licence check:
    /// a licensed state's token is stored, as after a key activation. Two tests start the program,
    /// whose application is shared.
    /// </summary>
    [Collection("MacHost")]
    public class ServersTests : IDisposable
    {
        internal const string LICENCE = "100001", PASSWORD = "tuiles-alice";
        // Three words of the password list, as the generation page asks them.
        private const string TOURNAMENT_PASSWORD = "MAISON-JARDIN-SOLEIL";

        private static string Plist => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library", "Preferences", "com.renneto.plist");
        private static string BaseUrlFile => Path.Combine(tools.FileTool.BaseAppDataSystemFolder, "base_url.txt");

        private readonly string data = Directory.CreateTempSubdirectory().FullName;
        internal readonly FederationServer server;
        private readonly byte[] keptPlist, keptBaseUrl;

        static ServersTests()
        {
            UIKit.MacHost.StartInBackground();
            DependencyService.Register<MacOsDependant>();
            DependencyService.Register<MacOsFileTool>();
            DependencyService.Register<MacOsSecurityTool>();
        }

        /// <summary>
        /// A page that keeps what the version check tells it.
        /// </summary>
        private class CheckPage : BasePage
        {
            protected override MainLayout MainLayout => null;
            protected override Grid MainGrid => null;
            public OnlineVersionInfo Version;
            public string Problem;
            public override void AppOnlineVersionRetrieved(OnlineVersionInfo versionInfo, bool canDisplayNoNewVersionDialog) => Version = versionInfo;
            public override void ProblemWhileUpdateCheck(string errorMessage) => Problem = errorMessage;
        }

        public ServersTests()
        {
            File.WriteAllText(Path.Combine(data, "players.txt"), LICENCE + ";" + PASSWORD + "\n200001;cercle-david\n");
            server = new FederationServer(data);
            server.Start();
            Directory.CreateDirectory(tools.FileTool.BaseAppDataSystemFolder);
            keptBaseUrl = File.Exists(BaseUrlFile) ? File.ReadAllBytes(BaseUrlFile) : null;
            File.WriteAllText(BaseUrlFile, server.BaseUrl);
            keptPlist = File.Exists(Plist) ? File.ReadAllBytes(Plist) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(Plist)!);
            BasePage.FileTool.UpdateJwt("licensed-state-token");
        }

        public void Dispose()
        {
            BackToTheMenu();
            server.Stop();
            if (keptBaseUrl != null) File.WriteAllBytes(BaseUrlFile, keptBaseUrl);
            else File.Delete(BaseUrlFile);
            if (keptPlist != null) File.WriteAllBytes(Plist, keptPlist);
            else File.Delete(Plist);
            BasePage.TournamentDataHandler = null;
            TournamentDataHandler.TryCloseDatabase();
        }

        private static T OnLoop<T>(Func<T> func) => MainThread.InvokeOnMainThreadAsync(func).GetAwaiter().GetResult();

        /// <summary>
        /// The started program back at its menu, each page left open closed as the program closes it.
        /// </summary>
        private static void BackToTheMenu()
        {
            for (var page = OnLoop(() => Shell.Current?.CurrentPage as BasePage); page is not null and not TalreLiaMenuPage; page = OnLoop(() => Shell.Current.CurrentPage as BasePage))
            {
                OnLoop(() => { page.ClosePage(); return true; });
                Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shell.Current.CurrentPage) != page, 10000));
            }
        }

        /// <summary>
        /// The started program on its menu, its start-up loading done.
        /// </summary>
        private static TalreLiaMenuPage StartedProgram()
        {
            var menu = StartTests.Start();
            // The start-up loading ends with the password words; the licensed players file is installed after it.
            Assert.True(SpinWait.SpinUntil(() => OdsPasswordTool.AuthorizedWordsList != null, 30000));
            Assert.True(SpinWait.SpinUntil(() => File.Exists(BasePage.FileTool.LicensedPlayersEditableFilePath), 30000));
            return menu;
        }

        /// <summary>
        /// Generates with the program's generator, from its word lists, a game or tournament file
        /// the server holds.
        /// </summary>
        internal void Hold(string folder, int id, bool isOnlineGame, string listEntry, TournamentGameMode mode = TournamentGameMode.TOPPING, int roundTime = 90)
        {
            Directory.CreateDirectory(Path.Combine(data, folder));
            var settings = new OnlineGameGenerationSettings(new GameSettings(7, 7, ScrabbleBonusValues.DefaultAllBonusValue), false,
                VocLevel.ADULT, new DuplicateTimeSettings(roundTime, true), mode, false, 1, 15);
            var generator = new TournamentConfigFileGenerator("Tournoi de test", DateTime.Today, DateTime.Today.AddDays(1), id, isOnlineGame,
                true, true, false, true, true, false, TOURNAMENT_PASSWORD, 9, new List<OnlineGameGenerationSettings> { settings }, Path.Combine(data, folder, id + (isOnlineGame ? ".db" : ".zip")));
            var generated = 0;
            Assert.True(generator.GenerateGames(new Progress<double>(), CancellationToken.None, ref generated, 1));
            File.WriteAllText(Path.Combine(data, folder, id + ".json"), listEntry);
        }

        private static void Press(Element root, string text) => OnLoop(() =>
        {
            ((IVisualTreeElement)root).GetVisualTreeDescendants().OfType<SimpleLabelButton>().First(b => b.Text.Split('\n')[0] == text).SendClicked();
            return true;
        });

        private static T Shown<T>(BasePage page, Func<T, bool> match = null) where T : BaseDialog
        {
            T dialog = null;
            Assert.True(SpinWait.SpinUntil(() => (dialog = OnLoop(() => page.DisplayedDialogs.OfType<T>().FirstOrDefault(d => match == null || match(d)))) != null, 30000), typeof(T).Name);
            return dialog;
        }

        private static bool Says(BaseDialog dialog, string text) =>
            ((IVisualTreeElement)dialog).GetVisualTreeDescendants().OfType<SimpleLabelButton>().Any(b => b.Text == text);

        /// <summary>
        /// From the menu's button, the player identified (name, licence chosen, password), the game
        /// or tournament chosen in the list the server gives, its menu's play button, the start
        /// dialog, then the first round drawn (Enter) and passed without a word: the program's
        /// result of that round is the one the server records.
        /// </summary>
        private void PlayFirstRoundFromTheMenu(TalreLiaMenuPage menu, string menuButton, Action choose, int id, Action<BasePage> atGameMenuAfter = null)
        {
            OnLoop(() => { menu.FindByName<MainMenuButton>(menuButton).SendClicked(); return true; });
            var players = Shown<TournamentChooseLicenciesPlayerDialog>(menu);
            OnLoop(() => players.FindByName<Entry>("LastNameEntryVar").Text = "MARTIN");
            var list = OnLoop(() => players.FindByName<CollectionView>("PlayersListViewVar"));
            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => ((System.Collections.IEnumerable)list.ItemsSource).Cast<object>().Any()), 10000));
            OnLoop(() => list.SelectedItem = ((System.Collections.IEnumerable)list.ItemsSource).Cast<object>().First());
            Press(Shown<SimpleAskDialog>(menu, d => Says(d, "Confirmer")), "Confirmer");
            var password = Shown<PlayerPasswordDialog>(menu);
            OnLoop(() => password.FindByName<Entry>("PasswordEntryVar").Text = PASSWORD);
            Press(password, "Valider");
            choose();

            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shell.Current.CurrentPage) is ToppingTournamentMenuPage, 30000));
            var gameMenu = (BasePage)OnLoop(() => Shell.Current.CurrentPage);
            OnLoop(() => { ((IVisualTreeElement)gameMenu).GetVisualTreeDescendants().OfType<MainMenuButton>().First().SendClicked(); return true; });
            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shell.Current.CurrentPage) is TrainingPage, 30000));
            var page = (TrainingPage)OnLoop(() => Shell.Current.CurrentPage);
            Press(Shown<ToppingTournamentGameStartDialog>(page), "Valider");
            Assert.True(SpinWait.SpinUntil(() =>
            {
                // The top dialog first: the tutorial's, then the round's "pass without a word".
                var shown = OnLoop(() => page.DisplayedDialogs.FirstOrDefault());
                var text = shown == null ? null : OnLoop(() => new[] { "Passer le tutoriel", "Valider" }.FirstOrDefault(t => Says(shown, t)));
                if (text != null) Press(shown, text);
                if (OnLoop(() => page.StoredMovesHistory.Count) > 0) return true;
                if (shown == null) StartTests.Press(UIKit.UIKeyboardHidUsage.KeyboardReturnOrEnter);
                Thread.Sleep(1000);
                return false;
            }, 120000));

            var top = OnLoop(() => page.StoredMovesHistory.Cast<StoredMoveResult>().First().BestWord);
            Assert.True(SpinWait.SpinUntil(() => server.Recorded("resultats_coups", ("id", id.ToString())).Count > 0, 15000));
            var round = Newtonsoft.Json.Linq.JObject.Parse((string)server.Recorded("resultats_coups", ("id", id.ToString()))[0]["resultats"])["1"]!;
            Assert.Equal((top.Word, top.Points), ((string)round["mot"], (int)round["top"]));
            OnLoop(() => { page.ClosePage(); return true; });
            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shell.Current.CurrentPage) == gameMenu, 10000));
            atGameMenuAfter?.Invoke(gameMenu);
        }

        [Fact]
        public void OnlineGamePlayedFromTheMenuHasItsRoundResultRecorded()
        {
            var menu = StartedProgram();
            Hold("games", 42, true, "{\"numero\":1,\"date\":\"" + DateTime.Today.ToString("yyyy-MM-dd") +
                "\",\"joker\":false,\"niveau_voc\":3,\"nb_tirees\":7,\"nb_jouees\":7,\"rythme1\":3,\"mode_jeu\":1}", TournamentGameMode.DUPLICATE, 3);
            PlayFirstRoundFromTheMenu(menu, "OnlineGameButton", () => Press(Shown<OnlineGamesListDialog>(menu), "Jouer"), 42);
        }

        [Fact]
        public void TournamentPlayedFromTheMenuHasItsRoundResultRecordedAndItsGameCounted()
        {
            var started = DateTime.Now;
            var menu = StartedProgram();
            Hold("tournaments", 7, false, "{\"nom_detaille\":\"Tournoi de test\",\"heure_ouverture_TL\":\"" + DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss") +
                "\",\"heure_fermeture_TL\":\"" + DateTime.Now.AddHours(2).ToString("yyyy-MM-dd HH:mm:ss") + "\",\"nb_parties\":1,\"mot_de_passe\":\"" + TOURNAMENT_PASSWORD + "\"}", roundTime: 3);
            // No tournament of an earlier run left unfinished to be offered first.
            PreferencesHelper.RemoveKeys("current_tournament_session_internal_id_key");
            PlayFirstRoundFromTheMenu(menu, "ToppingTournamentButton", () =>
            {
                Press(Shown<TournamentsListDialog>(menu), "Jouer");
                Press(Shown<SimpleAskDialog>(menu, d => Says(d, "Consulter la charte")), "Jouer");
            }, 7, gameMenu =>
            {
                // Its one game, played to its end, is counted: exported, and shown in the results.
                var export = Path.Combine(utils.BasePaths.AppDirectoryPath, "Resultats_MARTIN_Alice_Tournoi_de_test_7.zip");
                Assert.True(File.Exists(export) && File.GetLastWriteTime(export) >= started);
                OnLoop(() => { ((IVisualTreeElement)gameMenu).GetVisualTreeDescendants().OfType<MainMenuButton>()
                    .First(b => b.GetVisualTreeDescendants().OfType<Label>().Any(l => l.Text == "Voir les résultats")).SendClicked(); return true; });
                Assert.False(OnLoop(() => Shown<TournamentGameResultsDialog>(gameMenu).FindByName<Label>("NoGamePlayedLabelVar").IsVisible));
            });
        }

        [Fact]
        public void LicensedPlayerLogsInWithTheRightPasswordOnly()
        {
            Assert.Null(LoginTool.Login(LICENCE, PASSWORD).GetAwaiter().GetResult());
            Assert.NotNull(LoginTool.Login(LICENCE, "autre").GetAwaiter().GetResult());
        }

        [Fact]
        public void AppVersionCheckReadsThePublishedVersion()
        {
            // A version of as many numbers as the app's own, newer than it.
            var published = string.Join(".", BasePage.PlatformDependant.AppVersionString.Split('-')[0].Split('.').Select((_, i) => i == 0 ? "999" : "0"));
            File.WriteAllText(Path.Combine(data, "versions.json"), "{\"" + BasePage.PlatformDependant.OsType + "\":{\"" +
                tools.PlatformDependant.AppName.ToLower() + "\":{\"version\":\"" + published + "\",\"date\":\"2026-12-01\",\"url\":\"" + server.BaseUrl + "app\",\"poids\":10}}}");
            var page = OnLoop(() => new CheckPage());
            tools.PlatformDependant.UpdateCurrentPage(page);

            new RetrieveAppOnlineVersionTask(false).DoInBackgroundAsync();

            Assert.True(SpinWait.SpinUntil(() => page.Version != null || page.Problem != null, 10000));
            Assert.Equal(published, page.Version.Version);
            Assert.True(page.Version.IsNewVersion(BasePage.PlatformDependant.AppVersionString));
        }

        [Fact]
        public void KeyActivationAndExtensionAreRefused()
        {
            // This host has no device serial number (Mac layer without IOKit): the activation
            // stops before the request; either way no token is stored.
            var isVisitorKey = false;
            Assert.NotNull(BasePage.SecurityTool.ActivateKey("ABCD-EFGH-IJKL", ref isVisitorKey));
            BasePage.SecurityTool.TryExtendAccessValidation(LICENCE, "jti", out var error, out _);

            Assert.StartsWith("Échec du prolongement de la date d'expiration.\nLes clés", error);
            Assert.Equal("licensed-state-token", BasePage.FileTool.GetStoredJwt());
        }
    }
}
