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
using TalreLia.dawg;
using TalreLia.dawg.builder;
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
    /// a licensed state's token is stored, as after a key activation.
    /// </summary>
    [Collection("WordsList")]
    public class ServersTests : IDisposable
    {
        private const string LICENCE = "100001", PASSWORD = "tuiles-alice";
        private static readonly TournamentPlayer Player = new() { FirstName = "Alice", LastName = "MARTIN", LicenseNumber = LICENCE };

        private static readonly string Plist = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library", "Preferences", "com.renneto.plist");
        private static string BaseUrlFile => Path.Combine(tools.FileTool.BaseAppDataSystemFolder, "base_url.txt");

        private readonly string data = Directory.CreateTempSubdirectory().FullName;
        private readonly FederationServer server;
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
        /// Generates with the program's generator a game or tournament file the server holds.
        /// </summary>
        private void Hold(string folder, int id, bool isOnlineGame, string listEntry)
        {
            var builder = new DawgBuilder();
            for (var a = 'A'; a <= 'Z'; a++)
                for (var b = 'A'; b <= 'Z'; b++)
                    builder.Add("" + a + b);
            string Store(bool reverse)
            {
                var path = Path.Combine(data, reverse ? "reverse" : "front");
                builder.Build(reverse).Store(path);
                return path;
            }
            string front = Store(false), reverse = Store(true);
            WordsList.Build(File.OpenRead(front), File.OpenRead(front), File.OpenRead(reverse), File.OpenRead(reverse));
            Directory.CreateDirectory(Path.Combine(data, folder));
            var settings = new OnlineGameGenerationSettings(new GameSettings(7, 7, ScrabbleBonusValues.DefaultAllBonusValue), false,
                VocLevel.ADULT, new DuplicateTimeSettings(90, true), TournamentGameMode.TOPPING, false, 1, 15);
            var generator = new TournamentConfigFileGenerator("Tournoi de test", DateTime.Today, DateTime.Today.AddDays(1), id, isOnlineGame,
                true, true, false, true, true, false, "", 9, new List<OnlineGameGenerationSettings> { settings }, Path.Combine(data, folder, id + (isOnlineGame ? ".db" : ".zip")));
            var generated = 0;
            Assert.True(generator.GenerateGames(new Progress<double>(), CancellationToken.None, ref generated, 1));
            File.WriteAllText(Path.Combine(data, folder, id + ".json"), listEntry);
        }

        /// <summary>
        /// Opens the downloaded session as the menu does before the game is played.
        /// </summary>
        private static void OpenSession(string internalId, bool isOnlineGame)
        {
            Assert.Null(TournamentDataHandler.InitDatabaseConnection(internalId, false, isOnlineGame));
            BasePage.TournamentDataHandler = TournamentDataHandler.LoadFromDatabase(
                TournamentDataHandler.TournamentSessionDatabase!.Table<SessionInfoDb>().FirstOrDefault(), isOnlineGame);
            Assert.NotNull(BasePage.TournamentDataHandler);
        }

        private static Dictionary<int, TournamentGameRoundResultJson> FirstRoundResult() => new() { { 1, new TournamentGameRoundResultJson() } };

        [Fact]
        public void OnlineGameIsListedPlayedAndItsResultSent()
        {
            var today = DateTime.Today.ToString("yyyy-MM-dd");
            Hold("games", 42, true, "{\"id_interne\":\"jeu42-" + Guid.NewGuid() + "\",\"numero\":1,\"date\":\"" + today +
                "\",\"joker\":false,\"niveau_voc\":0,\"nb_tirees\":7,\"nb_jouees\":7,\"rythme1\":90}");
            var games = new List<DownloadedGameInfo>();
            Assert.Null(DownloadGameTool.GetGamesList(games, LICENCE, PASSWORD, DateTime.Today).GetAwaiter().GetResult());
            var game = Assert.Single(games);
            Assert.False(game.OnlineResultsStored);

            var downloaded = DownloadGameTool.GetGame(game.PublicId, Player, PASSWORD, SynchronizedGameRole.PLAYER).GetAwaiter().GetResult();
            Assert.Null(downloaded.first);
            OpenSession(downloaded.second, true);
            Assert.Null(BasePage.SendRoundResult(FirstRoundResult()));

            games.Clear();
            Assert.Null(DownloadGameTool.GetGamesList(games, LICENCE, PASSWORD, DateTime.Today).GetAwaiter().GetResult());
            Assert.True(Assert.Single(games).OnlineResultsStored);
        }

        [Fact]
        public void TournamentIsListedPlayedAndItsRoundResultsSentAndExported()
        {
            Hold("tournaments", 7, false, "{\"nom_detaille\":\"Tournoi de test\",\"id_interne\":\"tournoi7-" + Guid.NewGuid() +
                "\",\"heure_ouverture_TL\":\"" + DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss") +
                "\",\"heure_fermeture_TL\":\"" + DateTime.Now.AddHours(2).ToString("yyyy-MM-dd HH:mm:ss") + "\",\"nb_parties\":1}");
            var tournaments = new List<DownloadedTournamentInfo>();
            Assert.Null(DownloadGameTool.GetTournamentsList(tournaments, LICENCE, PASSWORD).GetAwaiter().GetResult());
            var tournament = Assert.Single(tournaments);
            Assert.Equal(DownloadGameTool.CanPlayTournament.YES, tournament.CanPlayTournament);

            var downloaded = DownloadGameTool.GetTournament(tournament.PublicId, Player, PASSWORD).GetAwaiter().GetResult();
            Assert.Null(downloaded.first);
            Assert.Null(DownloadGameTool.AdviseTournamentDownloaded(tournament.PublicId, LICENCE));
            OpenSession(downloaded.second, false);
            Assert.Null(DownloadGameTool.AdviseTournamentGameStarted(tournament.PublicId, 1, LICENCE));
            Assert.Null(BasePage.SendRoundResult(FirstRoundResult()));
            var page = OnLoop(() => new CheckPage());
            page.InitAppDirectories(false);
            var exported = page.ExportTournamentGameResult();
            Assert.True(exported.StartsWith("Les résultats ont été exportés"), exported);

            tournaments.Clear();
            Assert.Null(DownloadGameTool.GetTournamentsList(tournaments, LICENCE, PASSWORD).GetAwaiter().GetResult());
            Assert.True(Assert.Single(tournaments).DownloadedYet);
            Assert.True(tournaments[0].OnlineResultsStored);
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
