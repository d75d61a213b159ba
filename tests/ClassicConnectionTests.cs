using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Classic.connection;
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
    /// Classic's server and clients over loopback, as the program joins them: a Classic connector
    /// starts the server on a free port and the clients reach it through TALRELIA_SERVER_IP.
    /// </summary>
    public class ClassicConnectionTests : IDisposable
    {
        private class LoopbackApp : Application, IApp
        {
            public Connector Connector { get; } = new ClassicConnector();
        }

        private class LoopbackFileTool : MacOsFileTool
        {
            public static readonly string Db = Path.Combine(Path.GetTempPath(), "classijeu-conn-" + Guid.NewGuid() + ".db");
            public override string LicensedPlayersEditableFilePath => Db;
        }

        private readonly ClassicConnector connector = new();
        private readonly int port;

        static ClassicConnectionTests()
        {
            UIKit.MacHost.StartInBackground();
            if (Application.Current is not IApp)
                Application.Current = new LoopbackApp();
            DependencyService.Register<MacOsDependant>();
            DependencyService.RegisterSingleton<FileTool>(new LoopbackFileTool());
            using var db = new SQLiteConnection(LoopbackFileTool.Db);
            db.CreateTable<LicensedPlayer>();
            foreach (var id in new[] { "2001", "2002" })
                db.Insert(new LicensedPlayer { LicenseNumber = id, FirstName = "P" + id, LastName = "Test", Federation = "BE", Season = 1 });
            Environment.SetEnvironmentVariable("TALRELIA_SERVER_IP", "127.0.0.1");
        }

        public ClassicConnectionTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            connector.InitServer(port);
            WaitFor(() =>
            {
                try { using var probe = new TcpClient(); probe.Connect(IPAddress.Loopback, port); return true; }
                catch (SocketException) { return false; }
            });
        }

        public void Dispose()
        {
            connector.OnlineServer!.IsBeingManuallyDestructed = true;
            connector.DestroyServer();
        }

        private static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 10000));

        private ClassicClient LogIn(ClassicConnector clientConnector, string playerId)
        {
            clientConnector.InitClient(clientConnector.IpAddress, port, playerId);
            var client = (ClassicClient)clientConnector.OnlineClient!;
            client.SendTryConnectAsPlayer(false);
            WaitFor(() => client.IsConnectedAsPlayer);
            return client;
        }

        [Fact]
        public void TwoPlayersLogInAndMeetInALiveRoom()
        {
            var first = LogIn(connector, "2001");
            var second = LogIn(new ClassicConnector(), "2002");

            first.AskCreateRoom(null, first.GameSettings, first.IsJokerGame, first.TimeSettings, first.ChronoOptions,
                first.OdsNum, first.VocLevel, first.Settings, new List<IOnlinePlayer>());
            WaitFor(() => first.GameRoomId != null);
            second.TryJoinRoom(first.GameRoomId!, false);

            WaitFor(() => first.GameRoomId == second.GameRoomId && first.GameRoomPlayers.Count == 2);
        }
    }
}
