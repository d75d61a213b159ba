/*
 * Fixed client-side settings for battle mode: the server endpoint, player, spectator and team
 * limits, the start delay, logging and the version keys. The Init methods create the battle server
 * or the battle client and start it.
 */
using TalreLia.battle;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.connection.clientserver;

public class BattleConnector : Connector {
    // TALRELIA_SERVER_IP points the client at another server (e.g. 127.0.0.1 on a test machine).
    public override string IpAddress => Environment.GetEnvironmentVariable("TALRELIA_SERVER_IP") ?? "203.0.113.10";

    /// <summary>
    /// The default server port reuses this value.
    /// </summary>
    public override int Port => 1235;

    public override bool IsDebug => false;
    
    public override bool UseDebugLicenseNumber => false;

    public override int MinPlayersNumber => 2;

    public override int MaxPlayersNumber => 8;

    public override int MaxSpecsNumber => 8;

    public override int MaxTeamsNumber => 2;

    public override bool SendKeepAliveMessages => true;
    public override string ModeName => "Battle";

    public static string OnlineMode => "BATTLE";

    public override string DefaultServerIpAddr => IpAddress;

    public override int DefaultServerPort => Port;

    public override bool ShouldCheckProtection => true;

    public override bool IsServer => false;

    public override bool IsClient => true;

    /// <summary>
    /// IsDebug is false, so games start after 5 seconds.
    /// </summary>
    public override int GameStartAfterSec => this.IsDebug ? 1 : 5;

    public override bool IsRoomNameArena => true;
    public override string TheRoomString => "l'arène";
    public override string ARoomString => "une arène";

    public override bool UseWhitelist => TalreLiaMenuPage.IsWhitelistEnabled;
    /// <summary>
    /// Evaluated as (not server and not debug) or server logging enabled. With both flags false
    /// here, the result is always true.
    /// </summary>
    public override bool CanLog => ! this.IsServer && ! this.IsDebug || TalreLiaMenuPage.IsServerLogEnabled;
    public override bool IsClassic => false;

    public override string AppOnlineVersionKey => "talrelia_online_version_key";
    public override string AppStoredVersionKey => "talrelia_stored_version_key";

    public override void InitServer(int port) {
        this.Server = new BattleServer(port);
    }

    /// <summary>
    /// The client is created and initialised with the endpoint before the base handling runs.
    /// </summary>
    public override bool InitClient(string ipAddress, int port, string playerId) {
        this.Client = new BattleClient(playerId);
        ((BattleClient?) this.Client).Init(ipAddress, port);
        return base.InitClient(ipAddress, port, playerId);
    }
}
