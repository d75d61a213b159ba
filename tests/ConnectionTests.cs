using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Maui.Controls;
using SQLite;
using TalreLia.Code;
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// The Battle server and clients talking over loopback, as the program joins them: a Battle
    /// connector starts the server on a free port and the clients reach it through the address
    /// setting (TALRELIA_SERVER_IP) instead of the fixed one.
    /// </summary>
    public class ConnectionTests : IDisposable
    {
        private class LoopbackApp : Application, IApp
        {
            public Connector Connector { get; } = new BattleConnector();
        }

        /// <summary>
        /// The Mac file tool with the licence register moved to a throw-away file.
        /// </summary>
        private class LoopbackFileTool : MacOsFileTool
        {
            public static readonly string Db = Path.Combine(Path.GetTempPath(), "talrelia-conn-" + Guid.NewGuid() + ".db");
            public override string LicensedPlayersEditableFilePath => Db;
        }

        private readonly Connector connector;
        private readonly int port;

        static ConnectionTests()
        {
            UIKit.MacHost.StartInBackground();
            if (Application.Current is not IApp)
                Application.Current = new LoopbackApp();
            DependencyService.Register<MacOsDependant>();
            DependencyService.RegisterSingleton<FileTool>(new LoopbackFileTool());
            using var db = new SQLiteConnection(LoopbackFileTool.Db);
            db.CreateTable<LicensedPlayer>();
            foreach (var id in new[] { "1001", "1002" })
                db.Insert(new LicensedPlayer { LicenseNumber = id, FirstName = "P" + id, LastName = "Test", Federation = "BE", Season = 1 });
            Environment.SetEnvironmentVariable("TALRELIA_SERVER_IP", "127.0.0.1");
        }

        public ConnectionTests()
        {
            connector = new BattleConnector();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            connector.InitServer(port);
            // The server listens from a background task: wait until it accepts a connection.
            WaitFor(() =>
            {
                try { using var probe = new TcpClient(); probe.Connect(IPAddress.Loopback, port); return true; }
                catch (SocketException) { return false; }
            });
        }

        public void Dispose()
        {
            connector.Server!.IsBeingManuallyDestructed = true;
            connector.DestroyServer();
        }

        private static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 10000));

        private BattleClient LogIn(Connector clientConnector, string playerId)
        {
            clientConnector.InitClient(clientConnector.IpAddress, port, playerId);
            var client = (BattleClient)clientConnector.Client!;
            client.SendTryConnectAsPlayer(false);
            WaitFor(() => client.IsConnectedAsPlayer);
            return client;
        }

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
