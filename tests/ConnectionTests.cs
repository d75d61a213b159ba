using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using SQLite;
using TalreLia.Code;
using TalreLia.connection.clientserver;
using TalreLia.dawg;
using TalreLia.dawg.builder;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.ToppingTournament;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// The loopback tests share the application, its connector and the current page: they run one
    /// at a time, after the other tests.
    /// </summary>
    [CollectionDefinition("Loopback", DisableParallelization = true)]
    public class LoopbackCollection { }

    /// <summary>
    /// A server started by a connector on a free loopback port, its clients reaching it through the
    /// address setting (TALRELIA_SERVER_IP) instead of the fixed one: shared by the Battle and the
    /// Classic connection tests, which run one at a time (one application, one licence register).
    /// </summary>
    public abstract class LoopbackTests : IDisposable
    {
        private class LoopbackApp : Application, IApp
        {
            public Connector Connector { get; set; } = new BattleConnector();
        }

        /// <summary>
        /// The Mac file tool with the licence register moved to a throw-away file, and the outside
        /// servers' address given by the test instead of base_url.txt.
        /// </summary>
        protected class LoopbackFileTool : MacOsFileTool
        {
            public static readonly string Db = Path.Combine(Path.GetTempPath(), "talrelia-conn-" + Guid.NewGuid() + ".db");
            public static string BaseUrl;
            public override string LicensedPlayersEditableFilePath => Db;
            public override string GetStoredBaseUrl() => BaseUrl ?? base.GetStoredBaseUrl();
        }

        /// <summary>
        /// The page the clients report to: a plain page, no match page open, that keeps the last
        /// room error it is told.
        /// </summary>
        protected class HostPage : BasePage
        {
            protected override MainLayout MainLayout => null;
            protected override Grid MainGrid { get; } = new Grid();
            public string RoomError, InvitationError;
            public override void RoomErrorMessageReceived(string errorMessage) => RoomError = errorMessage;
            public override void InvitationCantBeAcceptedMessageReceived(string inviterPlayerName, string errorMessage) => InvitationError = errorMessage;
        }

        protected readonly HostPage hostPage = MainThread.InvokeOnMainThreadAsync(() => new HostPage()).GetAwaiter().GetResult();

        private static readonly FileTool fileTool = new LoopbackFileTool();
        protected readonly Connector connector;
        protected readonly int port;
        private readonly List<IClient> clients = new();

        static LoopbackTests()
        {
            // Every server room, client and sending queue keeps a pool thread waiting on its socket
            // or queue: enough threads at once, or a room's backup callbacks start seconds late.
            ThreadPool.SetMinThreads(64, 64);
            UIKit.MacHost.StartInBackground();
            DependencyService.Register<MacOsDependant>();
            DependencyService.Register<MacOsScreenTool>();
            using var db = new SQLiteConnection(LoopbackFileTool.Db);
            db.CreateTable<LicensedPlayer>();
            foreach (var id in new[] { "1001", "1002", "2001", "2002" })
                db.Insert(new LicensedPlayer { LicenseNumber = id, FirstName = "P" + id, LastName = "Test", Federation = "BE", Season = 1 });
            Environment.SetEnvironmentVariable("TALRELIA_SERVER_IP", "127.0.0.1");
        }

        /// <summary>
        /// The connector given is also the application's, as the program has one.
        /// </summary>
        protected LoopbackTests(Connector connector)
        {
            this.connector = connector;
            // Another collection's tests may have started a program of their own since.
            DependencyService.RegisterSingleton(fileTool);
            if (Application.Current is not LoopbackApp)
                Application.Current = new LoopbackApp();
            ((LoopbackApp)Application.Current!).Connector = connector;
            PlatformDependant.UpdateCurrentPage(hostPage);
            port = FreePort();
            connector.InitServer(port);
            // The server listens from a background task: wait until it accepts a connection.
            WaitFor(() =>
            {
                try { using var probe = new TcpClient(); probe.Connect(IPAddress.Loopback, port); return true; }
                catch (SocketException) { return false; }
            });
        }

        /// <summary>
        /// The server closes; its listener, then its clients' listeners, reset the application's
        /// connector (this test's) before the next test's connector becomes the application's.
        /// </summary>
        public void Dispose()
        {
            connector.Server!.IsBeingManuallyDestructed = true;
            connector.Server.Destroy();
            WaitFor(() => connector.IsServerNull && clients.All(client => !client.IsConnectedAsClient));
            LoopbackFileTool.BaseUrl = null;
        }

        /// <summary>
        /// A word list of every two-letter word (of the letters given): any hand has a move, no
        /// longer word is valid.
        /// </summary>
        internal static void LoadTwoLetterWords(string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ")
        {
            var builder = new DawgBuilder();
            foreach (var a in letters)
                foreach (var b in letters)
                    builder.Add("" + a + b);
            var dir = Directory.CreateTempSubdirectory().FullName;
            string Store(bool reverse)
            {
                var path = Path.Combine(dir, reverse ? "reverse" : "front");
                builder.Build(reverse).Store(path);
                return path;
            }
            string front = Store(false), reverse = Store(true);
            WordsList.Build(File.OpenRead(front), File.OpenRead(front), File.OpenRead(reverse), File.OpenRead(reverse));
        }

        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var freePort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return freePort;
        }

        protected static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 30000));

        /// <summary>
        /// One process runs every player's program: the player who acts has the application's
        /// connector and the shown page until another acts, so the server's answers to him reach
        /// his page.
        /// </summary>
        protected static void Hand(Connector instance, BasePage page)
        {
            ((LoopbackApp)Application.Current!).Connector = instance;
            PlatformDependant.UpdateCurrentPage(page);
        }

        /// <summary>
        /// A player's page in a window of its own, opened as the host opens one: at the Mac's
        /// default size, then the page appears.
        /// </summary>
        protected static T Open<T>(Connector instance, T page) where T : BasePage => MainThread.InvokeOnMainThreadAsync(() =>
        {
            Hand(instance, page);
            var window = new Window(new NavigationPage(page)) { Width = 1200, Height = 800, Parent = Application.Current };
            window.Page!.SendAppearing();
            return page;
        }).GetAwaiter().GetResult();

        protected T LogIn<T>(Connector clientConnector, string playerId) where T : IClient
        {
            // A connection refused at once on a loaded machine is tried again, as the player would.
            WaitFor(() => clientConnector.InitClient(clientConnector.IpAddress, port, playerId));
            var client = (T)clientConnector.Client!;
            clients.Add(client);
            WaitFor(() => client.IsConnectedAsPlayer);
            return client;
        }
    }

    /// <summary>
    /// The Battle server and clients talking over loopback, as the program joins them.
    /// </summary>
    [Collection("Loopback")]
    public class ConnectionTests : LoopbackTests
    {
        /// <summary>
        /// The shipped word list, loaded as the program starts: the server draws whole games from it;
        /// and the app's folders, made as the program's menu makes them on start: the server writes
        /// the games it draws in its Battle folder.
        /// </summary>
        public ConnectionTests() : base(new BattleConnector())
        {
            ((Task)typeof(MenuPage).GetMethod("LoadDawg", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null)!).GetAwaiter().GetResult();
            hostPage.InitAppDirectories(true);
        }

        private BattleClient LogIn(Connector clientConnector, string playerId) => LogIn<BattleClient>(clientConnector, playerId);

        [Fact]
        public void TwoPlayersPlayARoundInAnArena()
        {
            var first = LogIn(connector, "1001");
            var second = LogIn(new BattleConnector(), "1002");

            first.AskCreateRoom(null, first.GameSettings, first.IsJokerGame, first.TimeSettings, first.ChronoOptions,
                first.OdsNum, first.VocLevel, first.Settings, new List<OnlinePlayer>());
            WaitFor(() => first.GameRoomId != null);
            second.TryJoinRoom(first.GameRoomId!, false);
            WaitFor(() => second.IsInRoom && first.GameRoomPlayers.Count == 2);

            first.SendReadyToStartGame();
            second.SendReadyToStartGame();
            WaitFor(() => first.IsGameInProgress && second.IsGameInProgress);
            first.TrySendPlayerDidntFindTop(null, 4000);
            second.TrySendPlayerDidntFindTop(null, 5000);

            WaitFor(() => first.RoundsResults.ContainsKey(1) && second.RoundsResults.ContainsKey(1));
            Assert.False(second.RoundsResults[1].HasTopBeenFound);
            Assert.Equal(first.GameRoomId, second.GameRoomId);
        }

        /// <summary>
        /// A long tchat message of accented letters and euro signs: its bytes cross the 1024-byte
        /// reads of the server and of the clients in the middle of a letter.
        /// </summary>
        [Fact]
        public void ALongAccentedTchatMessageReachesTheOtherPlayerUnchanged()
        {
            var first = LogIn(connector, "1001");
            var second = LogIn(new BattleConnector(), "1002");
            first.AskCreateRoom(null, first.GameSettings, first.IsJokerGame, first.TimeSettings, first.ChronoOptions,
                first.OdsNum, first.VocLevel, first.Settings, new List<OnlinePlayer>());
            WaitFor(() => first.GameRoomId != null);
            second.TryJoinRoom(first.GameRoomId!, false);
            WaitFor(() => second.IsInRoom && first.GameRoomPlayers.Count == 2);

            var text = string.Concat(Enumerable.Repeat("é€a", 500));
            first.TryBroadcastTchatMessage(text);

            WaitFor(() => !second.TchatMessages.IsEmpty);
            Assert.Equal(text, second.TchatMessages.Single().Message);
        }

        /// <summary>
        /// Invited when the arena is made, the player makes an arena of his own, then accepts: he is
        /// told to leave his arena first and stays in it alone, as when he joins one.
        /// </summary>
        [Fact]
        public void APlayerInAnArenaWhoAcceptsAnInvitationIsToldToLeaveItFirst()
        {
            var first = LogIn(connector, "1001");
            var second = LogIn(new BattleConnector(), "1002");
            WaitFor(() => first.IsConnected(second.PlayerId) && second.IsConnected(first.PlayerId));
            first.AskCreateRoom(null, first.GameSettings, first.IsJokerGame, first.TimeSettings, first.ChronoOptions,
                first.OdsNum, first.VocLevel, first.Settings, new List<OnlinePlayer> { first.ConnectedPlayers[second.PlayerId] });
            WaitFor(() => first.GameRoomId != null);
            second.AskCreateRoom(null, second.GameSettings, second.IsJokerGame, second.TimeSettings, second.ChronoOptions,
                second.OdsNum, second.VocLevel, second.Settings, new List<OnlinePlayer>());
            WaitFor(() => second.GameRoomId != null && second.GameRoomId != first.GameRoomId);
            var ownArena = second.GameRoomId;

            second.AcceptInvitation(second.ConnectedPlayers[first.PlayerId]);

            WaitFor(() => hostPage.InvitationError != null);
            Assert.StartsWith("Veuillez quitter votre arène actuelle", hostPage.InvitationError);
            Assert.Equal(ownArena, second.GameRoomId);
            Assert.Single(first.GameRoomPlayers);
        }

        private static void OnLoop(Action action) => MainThread.InvokeOnMainThreadAsync(action).GetAwaiter().GetResult();

        private static void Press(BasePage page, string text) => OnLoop(() => page.GetVisualTreeDescendants().OfType<MainMenuButton>()
            .First(button => button.GetVisualTreeDescendants().OfType<Label>().Any(label => label.Text == text)).SendClicked());

        private static void Click(BaseDialog dialog, string text) =>
            dialog.GetVisualTreeDescendants().OfType<SimpleLabelButton>().First(button => button.Text == text).SendClicked();

        /// <summary>
        /// 'Inviter des joueurs' in the arena, the player tapped once listed, 'Inviter': the invited
        /// player's program acts next.
        /// </summary>
        private static void Invite(BasePage arena, string playerId, Connector invited, BasePage invitedPage)
        {
            Press(arena, "Inviter des joueurs");
            var list = StartTests.OnLoop(() => arena.DisplayedDialogs.OfType<ConnectedPlayersDialog>().Single().FindByName<CollectionView>("PlayersListViewVar"));
            OnlinePlayerInfosListViewItemViewModel row = null;
            WaitFor(() => (row = StartTests.OnLoop(() => list.ItemsSource.Cast<OnlinePlayerInfosListViewItemViewModel>().FirstOrDefault(item => item.RoomPlayerInfo.GetPlayer.Id == playerId))) != null);
            OnLoop(() => list.SelectedItem = row);
            OnLoop(() =>
            {
                Click(arena.DisplayedDialogs.Peek(), "Inviter");
                Hand(invited, invitedPage);
            });
            WaitFor(() => StartTests.OnLoop(() => invitedPage.FindDialogById("invitation_received_dialog")) != null);
        }

        [Fact]
        public void FromAnArenaAPlayerInvitesOneWhoAcceptsAndJoinsThenOneWhoDeclinesAndIsTold()
        {
            BattleConnector inviter = new(), invited = new(), declining = new();
            var first = LogIn(inviter, "1001");
            var second = LogIn(invited, "1002");
            LogIn(declining, "2001");
            var decliningMenu = Open(declining, new BattleMenuPage(new BattleConnectedMenu()));
            var invitedMenu = Open(invited, new BattleMenuPage(new BattleConnectedMenu()));
            var menu = Open(inviter, new BattleMenuPage(new BattleConnectedMenu()));
            Press(menu, "Créer une arène");
            OnLoop(() => Click(menu.DisplayedDialogs.Peek(), "Créer l'arène"));
            // The arena opens on its settings, under the game's generation until the server's game comes.
            WaitFor(() => StartTests.OnLoop(() => PlatformDependant.CurrentPage is ToppingPage page && page.DisplayedDialogs.FirstOrDefault() is ToppingGameStartDialog));
            var arena = StartTests.OnLoop(() => PlatformDependant.CurrentPage);
            OnLoop(() => Click(arena.DisplayedDialogs.Peek(), "Fermer"));

            Invite(arena, "1002", invited, invitedMenu);
            OnLoop(() => Click(invitedMenu.FindDialogById("invitation_received_dialog")!, "Accepter"));
            WaitFor(() => second.GameRoomId == first.GameRoomId && StartTests.OnLoop(() => PlatformDependant.CurrentPage) is ToppingPage page && page != arena);

            OnLoop(() => Hand(inviter, arena));
            Invite(arena, "2001", declining, decliningMenu);
            OnLoop(() =>
            {
                Click(decliningMenu.FindDialogById("invitation_received_dialog")!, "Décliner");
                Hand(inviter, arena);
            });
            WaitFor(() => StartTests.OnLoop(() => arena.FindDialogById("invitation_declined_dialog")) != null);
            OnLoop(() => Hand(connector, hostPage));
        }

        [Fact]
        public void AFailedConnectionLeavesNoClient()
        {
            var failing = new BattleConnector();
            Assert.False(failing.InitClient(failing.IpAddress, FreePort(), "1001"));
            Assert.True(failing.IsClientNull);
        }

        [Fact]
        public void WithTheMenusWhitelistBoxCheckedAPlayerNotListedIsRefused()
        {
            var whitelistBox = MainThread.InvokeOnMainThreadAsync(() => new TalreLiaMenuPage().FindByName<CheckBox>("WhitelistCheckBox")).GetAwaiter().GetResult();
            var whitelist = Path.Combine(utils.BasePaths.AppDirectoryPath, "whitelist.txt");
            var previous = File.Exists(whitelist) ? File.ReadAllText(whitelist) : null;
            Directory.CreateDirectory(utils.BasePaths.AppDirectoryPath);
            File.WriteAllText(whitelist, "1001 # testeur\n");
            MainThread.InvokeOnMainThreadAsync(() => whitelistBox.IsChecked = true).GetAwaiter().GetResult();
            try
            {
                LogIn(connector, "1001");
                var refused = new BattleConnector();
                Assert.True(refused.InitClient(refused.IpAddress, port, "1002"));
                var client = refused.Client!;
                WaitFor(() => !client.IsConnectedAsClient);
                Assert.False(client.IsConnectedAsPlayer);
            }
            finally
            {
                MainThread.InvokeOnMainThreadAsync(() => whitelistBox.IsChecked = false).GetAwaiter().GetResult();
                if (previous == null) File.Delete(whitelist);
                else File.WriteAllText(whitelist, previous);
            }
        }

        /// <summary>
        /// A licence the server's list lacks, the federation's list unchanged: the server answers
        /// that it cannot retrieve the player, and the client disconnects. The list's check date it
        /// stores is put back: a program started later installs its list on its own first check.
        /// </summary>
        [Fact]
        public void ALicenceNotInTheNewestListIsRefused()
        {
            using var federation = new Stubs.Servers.FederationServer(Directory.CreateTempSubdirectory().FullName);
            federation.Start();
            LoopbackFileTool.BaseUrl = federation.BaseUrl;
            var lastCheck = MenuPage.LastLicenciesDbUpdateStr;
            try
            {
                var unknown = new BattleConnector();
                Assert.True(unknown.InitClient(unknown.IpAddress, port, "9999"));
                var client = unknown.Client!;
                WaitFor(() => !client.IsConnectedAsClient);
                Assert.False(client.IsConnectedAsPlayer);
            }
            finally
            {
                if (lastCheck == null) BasePage.PreferencesHelper.RemoveKeys("last_licencies_db_check_date_key");
                else BasePage.PreferencesHelper.StoreStringInPrefs("last_licencies_db_check_date_key", lastCheck);
            }
        }

        [Fact]
        public void AClientOfAnotherVersionIsRefused()
        {
            using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(IPAddress.Loopback, port);
            var tag = PlatformDependant.AppName;
            var login = new Message(MessageType.TRY_CONNECT_AS_PLAYER, "1001", OnlineModeVersionPayload.Build("0.0"));
            socket.Send(Encoding.UTF8.GetBytes("<" + tag + ">" + MessageJson.GetJson(login) + "</" + tag + ">"));

            var received = "";
            var buffer = new byte[1024];
            socket.ReceiveTimeout = 10000;
            while (!received.Contains("</" + tag + ">"))
                received += Encoding.UTF8.GetString(buffer, 0, socket.Receive(buffer));
            var start = received.IndexOf('>') + 1;
            var reply = MessageJson.From(received.Substring(start, received.IndexOf("</" + tag + ">") - start), new BattlePayloadHelper());

            Assert.Equal(MessageType.WRONG_ONLINE_MODE_VERSION, reply.MessageType);
            Assert.Equal("0.0", ((WrongVersionPayload)reply.Payload).ClientVersion);
        }
    }
}
