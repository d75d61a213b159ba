using TalreLia.notlicencie;

namespace TalreLia.connection.clientserver;

/// <summary>
/// Holds the current client and server and the mode's settings; concrete subclasses give each mode
/// its values.
/// </summary>
public abstract class Connector
{
    public IServer? Server { get; set; }
    public IClient? Client { get; set; }
    /// <summary>
    /// The client is disconnected first and then dropped. After this call IsInOnlineMode is false
    /// even if the disconnect did nothing.
    /// </summary>
    public void DisconnectFromServer()
    {
        Client?.DisconnectFromServer();
        ResetClient();
    }

    public void DestroyServer()
    {
        Server?.Destroy();
        ResetServer();
    }

    // Classic's generation: Server/Client are the online pair; a second, local pair plays training
    // games against bots on this device, messages handed over in memory.
    public IServer? OnlineServer { get => Server; set => Server = value; }
    public IClient? OnlineClient { get => Client; set => Client = value; }
    public IServer? LocalServer { get; set; }
    public IClient? LocalClient { get; set; }
    public bool IsOnlineClientConnected => IsClientConnected;
    public bool IsOnlineServerConnected => IsServerConnected;
    public bool IsLocalServerNull => LocalServer == null;
    public virtual bool IsLocal => false;
    public virtual bool IsServerChecker => false;
    public virtual int TestServerPort => DefaultServerPort;

    public virtual void InitServer(int port, bool isMatchEnabled, bool isRankedMatchEnabled, bool isRennetoServerInMaintenance) => InitServer(port);

    protected virtual void InitLocalServer() { }

    /// <summary>
    /// The local client logs in to the local server, as the server's bots do (in memory).
    /// </summary>
    protected virtual bool InitLocalClient(string playerId)
    {
        LocalClient?.SendTryConnectAsPlayer(false);
        return LocalClient != null;
    }

    /// <summary>
    /// Starts the local server, then the local client for the stored account (or the local player).
    /// Returns null when both started, otherwise the message to show.
    /// </summary>
    public string? InitLocalClientServer()
    {
        DisconnectFromLocalServer();
        InitLocalServer();
        if (LocalServer == null)
            return "Le serveur local n'a pas pu être créé.";
        return InitLocalClient(AccountInfo?.Identifier ?? "local_player") ? null : "Le client local n'a pas pu être créé.";
    }

    public void DisconnectFromLocalServer()
    {
        LocalClient?.DisconnectFromServer();
        LocalClient = null;
        LocalServer?.Destroy();
        LocalServer = null;
    }

    public void ResetServer()
    {
        Server = null;
    }

    public void ResetClient()
    {
        Client = null;
    }

    /// <summary>
    /// The null check comes first, so the null-forgiving access to Client only runs when a client
    /// exists.
    /// </summary>
    public bool IsClientConnected => !IsClientNull && Client!.IsConnectedAsPlayer;
    public bool IsServerConnected => !IsServerNull && Server!.IsOnline;
    public bool IsInOnlineMode => !IsClientNull;
    public bool IsServerNullOrOnline => IsServerNull || Server!.IsOnline;
    public bool IsClientNullOrConnected => IsClientNull || Client!.IsConnectedAsPlayer;
    public bool IsClientNull => Client == null;
    public bool IsServerNull => Server == null;
    public bool IsConnectedAsClient => !IsClientNull && Client!.IsConnectedAsClient;
    /// <summary>
    /// Debug builds wait 10 seconds before reconnecting, others 60.
    /// </summary>
    public int TimeToReconnectSeconds => IsDebug ? 10 : 60;
    /// <summary>
    /// Room capacity counts spectators too. For example, 4 players and 2 spectators give 6.
    /// </summary>
    public int MaxRoomPlayersAndSpecsNumber => MaxPlayersNumber + MaxSpecsNumber;
    /// <summary>
    /// The account the user is logged in with (licensed or not); null when logged out.
    /// </summary>
    public AccountInfo? AccountInfo { get; set; }
    public bool IsNotLicencieIdentified => AccountInfo != null && AccountInfo.StoredIsNotLicencie;
    // Classic's entitlements: a licencié logged in with an account, a subscribed not-licencié, or a
    // licencié whose activation key stored the licence number; anyone else plays the free games.
    public bool IsMobileLicencieIdentified => AccountInfo != null && !AccountInfo.StoredIsNotLicencie;
    public bool IsNotLicencieSubscribed => AccountInfo?.SubscriptionState == pages.MenuPage.SubscriptionState.Subscribed;
    public bool IsActivationKeyLicencieIdentified => AccountInfo == null && tools.SecurityTool.CurrentPlayerLicenseNumber != null;
    public bool IsPlayingFreeGames => !IsMobileLicencieIdentified && !(IsNotLicencieIdentified && IsNotLicencieSubscribed) && !IsActivationKeyLicencieIdentified;
    public bool IsAutoConnectToServerEnabled { get; set; } = true;
    public bool IsTryingToConnectToServer { get; set; }
    public bool IsTryingToUnlockApp { get; set; }

    public abstract string IpAddress { get; }
    public abstract int Port { get; }
    public abstract bool IsDebug { get; }
    public abstract bool UseDebugLicenseNumber { get; }
    public abstract int MinPlayersNumber { get; }
    public abstract int MaxPlayersNumber { get; }
    public abstract int MaxSpecsNumber { get; }
    public abstract int MaxTeamsNumber { get; }
    public abstract bool SendKeepAliveMessages { get; }
    public abstract string ModeName { get; }
    public abstract string DefaultServerIpAddr { get; }
    public abstract int DefaultServerPort { get; }
    public abstract bool ShouldCheckProtection { get; }
    public abstract bool IsServer { get; }
    public abstract bool IsClient { get; }
    public abstract int GameStartAfterSec { get; }
    public abstract bool IsRoomNameArena { get; }
    public abstract string TheRoomString { get; }
    public abstract string ARoomString { get; }
    public abstract bool UseWhitelist { get; }
    public abstract bool CanLog { get; }
    public abstract bool IsClassic { get; }
    public abstract string AppOnlineVersionKey { get; }
    public abstract string AppStoredVersionKey { get; }
    /// <summary>
    /// Highest bot level offered locally / online; modes without bots keep 0.
    /// </summary>
    public virtual int MaxLocalBotLevel => 0;
    public virtual int MaxOnlineBotLevel => 0;

    public abstract void InitServer(int port);

    /// <summary>
    /// The base version connects nothing: overrides create and connect the client first. A connected
    /// client then logs in as the player (as the local client does); a connection that failed
    /// leaves no client.
    /// </summary>
    public virtual bool InitClient(string ipAddress, int port, string playerId)
    {
        // Read once, before the server answers: the socket check can miss an answer being read.
        bool isConnectedAsClient = IsConnectedAsClient;
        if (isConnectedAsClient)
            Client!.SendTryConnectAsPlayer(false);
        else
            ResetClient();
        return isConnectedAsClient;
    }
}
