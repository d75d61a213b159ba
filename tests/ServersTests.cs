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
using TalreLia.connection.clientserver;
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
            PreferencesHelper.RemoveKeys("player_license_number_key");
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
        /// the server holds, of the generation page's 12 rounds ("12 coups").
        /// </summary>
        internal void Hold(string folder, int id, bool isOnlineGame, string listEntry, TournamentGameMode mode = TournamentGameMode.TOPPING, int roundTime = 90)
        {
            Directory.CreateDirectory(Path.Combine(data, folder));
            var settings = new OnlineGameGenerationSettings(new GameSettings(7, 7, ScrabbleBonusValues.DefaultAllBonusValue), false,
                VocLevel.ADULT, new DuplicateTimeSettings(roundTime, true), mode, false, 12, 15);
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
        /// or tournament chosen in the list the server gives, its menu's play button, then each of
        /// its games played to its end from its start dialog (its rounds drawn with Enter and left to
        /// their time), the next one asked for with the page's main button (Ctrl+Enter): the
        /// program's result of each round is the one the server records. Back at the game's menu.
        /// </summary>
        private BasePage PlayToTheEndFromTheMenu(TalreLiaMenuPage menu, string menuButton, Action choose, int id, int games = 1)
        {
            IdentifyFromTheMenu(menu, menuButton);
            choose();

            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shell.Current.CurrentPage) is ToppingTournamentMenuPage, 30000));
            var gameMenu = (BasePage)OnLoop(() => Shell.Current.CurrentPage);
            OnLoop(() => { ((IVisualTreeElement)gameMenu).GetVisualTreeDescendants().OfType<MainMenuButton>().First().SendClicked(); return true; });
            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shell.Current.CurrentPage) is TrainingPage, 30000));
            var page = (TrainingPage)OnLoop(() => Shell.Current.CurrentPage);
            for (var game = 1; game <= games; game++)
            {
                if (game > 1)
                {
                    StartTests.Press(UIKit.UIKeyboardHidUsage.KeyboardReturnOrEnter, "", UIKit.UIKeyModifierFlags.Control);
                    Press(Shown<SimpleAskDialog>(page, d => Says(d, "Jouer")), "Jouer");
                }
                Press(Shown<ToppingTournamentGameStartDialog>(page), "Valider");
                Assert.True(SpinWait.SpinUntil(() =>
                {
                    // The top dialog first: the tutorial's, a round's "pass without a word", the game's end.
                    var shown = OnLoop(() => page.DisplayedDialogs.FirstOrDefault());
                    var text = shown == null ? null : OnLoop(() => new[] { "Passer le tutoriel", "Valider", "OK" }.FirstOrDefault(t => Says(shown, t)));
                    if (text != null) Press(shown, text);
                    if (OnLoop(() => page.TrainingManager.IsGameEnded && !page.IsDialogDisplayed)) return true;
                    if (shown == null) StartTests.Press(UIKit.UIKeyboardHidUsage.KeyboardReturnOrEnter);
                    Thread.Sleep(500);
                    return false;
                }, 120000));

                var tops = OnLoop(() => page.StoredMovesHistory.Cast<StoredMoveResult>().Select(move => ((string)move.BestWord.Word, move.BestWord.Points)).ToList());
                List<(string, int)> recorded = null;
                Assert.True(SpinWait.SpinUntil(() => (recorded = server.Recorded("resultats_coups", ("id", id.ToString()), ("num_partie", game.ToString()))
                    .SelectMany(entry => Newtonsoft.Json.Linq.JObject.Parse((string)entry["resultats"]).Properties())
                    .OrderBy(round => int.Parse(round.Name)).Select(round => ((string)round.Value["mot"], (int)round.Value["top"])).ToList()).Count == tops.Count, 15000));
                Assert.Equal(12, tops.Count);
                Assert.Equal(tops, recorded);
            }
            OnLoop(() => { page.ClosePage(); return true; });
            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shell.Current.CurrentPage) == gameMenu, 10000));
            return gameMenu;
        }

        [Fact]
        public void OnlineGamePlayedToItsEndFromTheMenuHasAllItsRoundsRecordedAndItsCalendarOpens()
        {
            var menu = StartedProgram();
            // The online games' day: Paris time, each day's games from 6:00.
            var today = OnlineGamesListDialog.GetOnlineGameShiftedDateTime(DateTime.Now);
            Hold("games", 42, true, "{\"numero\":1,\"date\":\"" + today.ToString("yyyy-MM-dd") +
                "\",\"joker\":false,\"niveau_voc\":3,\"nb_tirees\":7,\"nb_jouees\":7,\"rythme1\":1,\"mode_jeu\":0}", TournamentGameMode.TOPPING, 1);
            PlayToTheEndFromTheMenu(menu, "OnlineGameButton", () =>
            {
                // The list, its calendar, today's games in it, one played.
                Press(Shown<OnlineGamesListDialog>(menu), "Afficher le calendrier");
                var day = today.DayOfWeek.ToString() + "ButtonVar";
                var calendar = Shown<GamesCalendarDialog>(menu);
                OnLoop(() => { calendar.FindByName<GridButton>(day).SendClicked(); return true; });
                Press(Shown<OnlineGamesListDialog>(menu), "Jouer");
            }, 42);
        }

        [Fact]
        public void TournamentMadeOnTheGenerationPageIsServedAndItsTwoGamesPlayedFromTheMenuAreRecordedCountedAndExported()
        {
            var started = DateTime.Now;
            // A licence allowed to generate files, as the licence check stores it for a key of it; a
            // player on the trial games ("Jouer gratuitement"), whose licence plays the tournament.
            SecurityTool.CurrentPlayerLicenseNumber = Options.TournamentFileGenerationAllowedLicenses.First();
            var menu = StartedProgram();
            SecurityTool.IsUnsubscribedPlayer = true;
            OnLoop(() => { menu.FindByName<GridButton>("GenerateGameButton").SendClicked(); return true; });
            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shell.Current.CurrentPage) is TournamentGamesGenerationPage, 30000));
            var generation = (BasePage)OnLoop(() => Shell.Current.CurrentPage);
            OnLoop(() =>
            {
                foreach (var (entry, text) in new[] { ("TournamentNameEntryVar", "Tournoi du club"), ("StartDateEntryVar", DateTime.Today.ToString("dd/MM/yyyy")),
                    ("EndDateEntryVar", DateTime.Today.AddDays(1).ToString("dd/MM/yyyy")), ("PublicIDEntryVar", "7"), ("TournamentPasswordWord1EntryVar", TOURNAMENT_PASSWORD),
                    ("RoundTimeEntryVar", "1"), ("OvertimePenaltyEntryVar", "0") })
                    generation.FindByName<Entry>(entry).Text = text;
                // Results sent at each round, its first game of 12 rounds, then a second one like it.
                foreach (var box in new[] { "SendResultCheckBoxVar", "IsInternetConnectionRequiredCheckBoxVar" })
                    generation.FindByName<GridButton>(box).SendClicked();
                generation.FindByName<Layout>("GamesLayoutVar").Children.OfType<Element>().First().FindByName<GridButton>("TruncatedGameRoundsNumberCheckBoxVar").SendClicked();
                return true;
            });
            Press(generation, "Ajouter une partie");
            Press(generation, "Générer le fichier");
            Press(Shown<SimpleAskDialog>(generation, d => Says(d, "Générer")), "Générer");
            Shown<BaseOkDialog>(generation, d => ((IVisualTreeElement)d).GetVisualTreeDescendants().OfType<Label>().Any(l => l.FormattedText?.ToString().StartsWith("Le fichier a correctement été généré") == true));
            var made = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Tournoi du club.zip");
            // Put on the server as the README says: the page's zip, and its list entry written by hand.
            Directory.CreateDirectory(Path.Combine(data, "tournaments"));
            File.Copy(made, Path.Combine(data, "tournaments", "7.zip"));
            File.WriteAllText(Path.Combine(data, "tournaments", "7.json"), "{\"nom_detaille\":\"Tournoi du club\",\"heure_ouverture_TL\":\"" + DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss") +
                "\",\"heure_fermeture_TL\":\"" + DateTime.Now.AddHours(2).ToString("yyyy-MM-dd HH:mm:ss") + "\",\"nb_parties\":2,\"mot_de_passe\":\"" + TOURNAMENT_PASSWORD + "\"}");
            BackToTheMenu();
            // No tournament of an earlier run left unfinished to be offered first.
            PreferencesHelper.RemoveKeys("current_tournament_session_internal_id_key");

            var gameMenu = PlayToTheEndFromTheMenu(menu, "ToppingTournamentButton", () =>
            {
                Press(Shown<TournamentsListDialog>(menu), "Jouer");
                Press(Shown<SimpleAskDialog>(menu, d => Says(d, "Consulter la charte")), "Jouer");
            }, 7, 2);
            // Its two games, played to their end, are counted: exported, and shown in the results.
            var export = Path.Combine(utils.BasePaths.AppDirectoryPath, "Resultats_MARTIN_Alice_Tournoi_du_club_7.zip");
            Assert.True(SpinWait.SpinUntil(() => File.Exists(export) && File.GetLastWriteTime(export) >= started, 10000));
            OnLoop(() => { ((IVisualTreeElement)gameMenu).GetVisualTreeDescendants().OfType<MainMenuButton>()
                .First(b => b.GetVisualTreeDescendants().OfType<Label>().Any(l => l.Text == "Voir les résultats")).SendClicked(); return true; });
            Assert.False(OnLoop(() => Shown<TournamentGameResultsDialog>(gameMenu).FindByName<Label>("NoGamePlayedLabelVar").IsVisible));
        }

        /// <summary>
        /// The menu's button, then the player identified: name, licence chosen, password.
        /// </summary>
        private static void IdentifyFromTheMenu(TalreLiaMenuPage menu, string menuButton)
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
        }

        /// <summary>
        /// The menu's Battle server made ("Créer le serveur"), the licence logged in to it from another
        /// instance (its own page told): the menu's Battle log-in with the same licence ends its wait
        /// on the refusal; once the other instance has left, it opens Battle's menu.
        /// </summary>
        [Fact]
        public void ALicenceAlreadyConnectedToBattleIsRefusedAtTheMenusLogInUntilItsOtherInstanceLeaves()
        {
            Environment.SetEnvironmentVariable("TALRELIA_SERVER_IP", "127.0.0.1");
            var menu = StartedProgram();
            OnLoop(() => { tools.PlatformDependant.UpdateCurrentPage(menu); menu.FindByName<MainMenuButton>("HandleBattleServerButton").SendClicked(); return true; });
            Press(Shown<HandleServerDialog>(menu), "Créer le serveur");
            try
            {
                var other = new BattleConnector();
                OnLoop(() => { tools.PlatformDependant.UpdateCurrentPage(new CheckPage()); return true; });
                Assert.True(other.InitClient(other.IpAddress, other.Port, LICENCE));
                Assert.True(SpinWait.SpinUntil(() => other.Client!.IsConnectedAsPlayer, 30000));
                OnLoop(() => { tools.PlatformDependant.UpdateCurrentPage(menu); return true; });

                IdentifyFromTheMenu(menu, "HandleBattleButton");
                var refusal = Shown<BaseOkDialog>(menu, d => d.DialogId == "connect_to_server_error_dialog");
                Assert.Contains(LICENCE + " est déjà connecté", OnLoop(() => ClassicStartTests.Texts(refusal)));
                Assert.Null(OnLoop(() => menu.FindDialogById(ConnectToServerProgressDialog.DIALOG_ID)));
                Press(refusal, "OK");

                // The other instance leaves Battle as its menu's "Oui" does.
                other.Client!.IsBeingManuallyDestructed = true;
                other.Client.DisconnectFromServer();
                IdentifyFromTheMenu(menu, "HandleBattleButton");
                Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shell.Current.CurrentPage) is BattleMenuPage battleMenu && !battleMenu.IsDialogDisplayed, 30000));
                // Battle left as the player leaves it: Escape, "Oui".
                StartTests.Press(UIKit.UIKeyboardHidUsage.KeyboardEscape);
                Press(Shown<BaseDialog>((BasePage)OnLoop(() => Shell.Current.CurrentPage), d => d.DialogId == "sure_to_quit_dialog"), "Oui");
                Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shell.Current.CurrentPage) == menu, 10000));
            }
            finally
            {
                BasePage.DestroyServer();
            }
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
