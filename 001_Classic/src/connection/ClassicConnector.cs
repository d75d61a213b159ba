/*
 * Configures the Classic mode's client-side connection and creates its server and client objects
 * for the shared Connector base. Most members return fixed values, describing a non-debug,
 * client-only mode with two players, two teams and up to eight spectators. The server address
 * comes from an environment variable with a default fallback, and the port is the default server
 * port. The init methods build ClassicServer or ClassicClient instances before the base or Init
 * step runs. IsLocal and the game start delay depend on the objects those calls have set.
 */
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.tools;
using System.Threading;
using Classic.utils;
using Classic.pages;
using Classic.dialogs;

namespace Classic.connection
{
	public class ClassicConnector : Connector
	{
		// TALRELIA_SERVER_IP points the client at another server (e.g. 127.0.0.1 on a test machine).
		public override string IpAddress => Environment.GetEnvironmentVariable("TALRELIA_SERVER_IP") ?? ClassicConstants.DEFAULT_SERVER_IP_ADDR;

		/// <summary>
		/// Always the default port; TestServerPort is not used for the connection port here.
		/// </summary>
		public override int Port => DefaultServerPort;

		public override bool UseDebugLicenseNumber => false;

		/// <summary>
		/// Returns IpAddress, so the environment override applies here as well.
		/// </summary>
		public override string DefaultServerIpAddr
        {
			get { return IpAddress; }
        }
        
        public override int DefaultServerPort { get { return ClassicConstants.DefaultServerPort; } }

        public override int TestServerPort { get { return ClassicConstants.TestServerPort; } }

        public override bool IsDebug { get { return false; } }

        public override int MinPlayersNumber { get { return 2; } }

        public override int MaxPlayersNumber { get { return 2; } }

        public override int MaxSpecsNumber { get { return 8; } }

        public override int MaxTeamsNumber { get { return 2; } }

        /// <summary>
        /// Keep-alive messages are sent on every non-mobile platform and not on mobile ones.
        /// </summary>
        public override bool SendKeepAliveMessages { 
			get 
			{
				return !PlatformTool.IsMobile;
			}
		}
        
        /// <summary>
        /// True as soon as either the local server or the local client exists.
        /// </summary>
        public override bool IsLocal { get { return LocalServer != null || LocalClient != null; } }
        
        public override string ModeName { get { return "Classique"; } }
        
        public static string OnlineMode { get { return "CLASSIC"; } }

        public override bool ShouldCheckProtection { get { return true; } }

        public override bool IsServer { get { return false; } }

        public override bool IsClient { get { return true; } }

        public override bool IsServerChecker { get { return false; } }

        /// <summary>
        /// Since IsDebug is false, a live game starts after 3 seconds and a delayed game after 0
        /// seconds.
        /// </summary>
        public override int GameStartAfterSec { get { return !IsDelayedGame ? (IsDebug ? 1 : 3) : 0; } }

        /// <summary>
        /// False when there is no online client; the cast throws if the online client is not a
        /// ClassicClient.
        /// </summary>
        private bool IsDelayedGame { get { return OnlineClient != null && ((ClassicClient)OnlineClient).IsDelayedGame; } }

        public override bool IsRoomNameArena { get { return false; } }

        public override string TheRoomString { get { return "le match"; } }

        public override string ARoomString { get { return "un match"; } }

        /// <summary>
        /// Follows the menu page flag and is read again on each access.
        /// </summary>
        public override bool UseWhitelist { get { return ClassicMenuPage.IsWhitelistEnabled; } }

        public override bool CanLog { get { return true; } }

        public override bool IsClassic { get { return true; } }

        public override string AppOnlineVersionKey { get { return "classijeu_online_version_key"; } }

        public override string AppStoredVersionKey { get { return "classijeu_stored_version_key"; } }

        /// <summary>
        /// The true argument asks for the local bot maximum, and the false argument below asks for
        /// the online one.
        /// </summary>
        public override int MaxLocalBotLevel { get { return OnlineBotHelper.GetMaxBotLevel(true); } }

        public override int MaxOnlineBotLevel { get { return OnlineBotHelper.GetMaxBotLevel(false); } }

        /// <summary>
        /// A new source is created on each InitServer call and handed to that server's Init.
        /// </summary>
        private CancellationTokenSource ScheduleTasksCancellationToken { get; set; }

        /// <summary>
        /// The server's feature flags are taken from the current ClassicMenuPage settings.
        /// </summary>
        public override void InitServer(int port) => InitServer(port, ClassicMenuPage.IsMatchEnabled, ClassicMenuPage.IsRankedMatchEnabled, ClassicMenuPage.IsRennetoServerInMaintenance);

        public override void InitServer(int port, bool isMatchEnabled, bool isRankedMatchEnabled, bool isRennetoServerInMaintenance)
        {
	        // The last constructor argument is false here and true for the local server built in
	        // InitLocalServer.
	        OnlineServer = new ClassicServer(port, isMatchEnabled, isRankedMatchEnabled, isRennetoServerInMaintenance, false);
	        // The token source must exist before Init, because Init receives it for the server's
	        // scheduled tasks.
	        ScheduleTasksCancellationToken = new CancellationTokenSource();
			OnlineServer.Init(ScheduleTasksCancellationToken);
        }
        
        protected override void InitLocalServer()
        {
        	// Port 0, match and ranked match enabled, no maintenance, and the last flag set to
        	// true.
        	LocalServer = new ClassicServer(0, true, true, false, true);
        }

        public override bool InitClient(string ipAddress, int port, string playerId)
        {
	        // The client is created and initialised with the address and port before
	        // base.InitClient runs, so the base sees the new OnlineClient.
	        OnlineClient = new ClassicClient(playerId, false);
	        OnlineClient.Init(ipAddress, port);
            
			return base.InitClient(ipAddress, port, playerId);
        }

        protected override bool InitLocalClient(string playerId)
        {
			// The local client is flagged true and is assigned before the base method runs.
			LocalClient = new ClassicClient(playerId, true);
			
			return base.InitLocalClient(playerId);
        }
	}
}
