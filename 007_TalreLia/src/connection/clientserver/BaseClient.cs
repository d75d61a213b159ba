/*
 * Runs the client side of a room-based online game over a single TCP socket. Init connects the
 * socket and starts the listening and sending loops; the public Send, Try and Broadcast methods
 * then queue request messages addressed to the server id. MessageReceived dispatches each incoming
 * message by type. It updates the shared state (connected players, room players, persistent player
 * infos, round results, spectator infos and chat), then posts a matching callback to the UI
 * thread. The state sits in concurrent collections, with separate locks per area, and
 * GameStateChangeLock guards the round number. Subclasses bind the generic payload and settings
 * types and supply defaults, payload builders and per-mode hooks.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Microsoft.Maui.Graphics;
using Colors = Microsoft.Maui.Graphics.Colors;
using TalreLia.battle;
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.connection.clientserver;

/// <summary>
/// Each type parameter is constrained to a payload, settings or result base type, so a subclass
/// fixes the concrete wire types once and every handler below can pattern-match payloads against
/// them.
/// </summary>
public abstract class BaseClient<Ogs, Bsp, Jrp, Ts, Spi, Bwup, Rr, Tsp, Nrp, Sgp, Spip, Gsp> : MessagesHandler, IClient
	where Ogs : OnlineGameSettings where Bsp : SettingsPayload where Jrp : JoinRoomPayload<Rr> where Ts : TimeSettings
	where Spi : BaseSpecPlayerInfo where Bwup : BestWordPayload where Rr : BaseRoundResult
	where Tsp : TimeSettingsPayload where Nrp : GoToNextRoundPayload where Sgp : StartGamePayload
	where Spip : BaseSpecPlayersInfoPayload where Gsp : GameSettingsPayload
{
	/// <summary>
	/// Key under which the one server connection is registered for sending; Init, the keep-alive
	/// loop and AddMessageToQueue all address messages to it.
	/// </summary>
	private const string DEFAULT_SERVER_ID = "server";

	/// <summary>
	/// Starts from the project default; UpdateGameSettings overwrites it, together with VocLevel,
	/// on JOIN_ROOM_SUCCESS.
	/// </summary>
	public int OdsNum { get; set; } = Constants.DefaultUsedOdsVersion;
    public VocLevel VocLevel { get; set; } = VocLevel.ADULT;

    /// <summary>
    /// Held around every ResetGameState call in this class, around the JOIN_ROOM_SUCCESS round
    /// assignment and around the round-number checks of GO_TO_NEXT_ROUND and GAME_ENDED.
    /// </summary>
    public object GameStateChangeLock { get; } = new();
	/// <summary>
	/// Guards replacement of Settings in OnlineSettingsRetrieved and RoomLeft.
	/// </summary>
	private object OnlineSettingsLock { get; } = new();
	private object GameSettingsLock { get; } = new();
	private object TimeSettingsLock { get; } = new();
	/// <summary>
	/// Held while a spectator word update is applied and its UI callback is posted, so one player's
	/// entry is not changed by two updates at once.
	/// </summary>
	protected object SpecLock { get; } = new();

	protected BaseClient(string clientId, PayloadHelper payloadHelper, bool isLocal = false) : base(payloadHelper, isLocal)
	{
		// When the connector's debug licence flag is set, a suffix from
		// ThreadSafeRandom.GetInt(100, 999) is appended, so a client id "abc" becomes something
		// like "abc-412". This lets several clients started with the same id still get distinct
		// player ids.
		PlayerId = clientId + (BasePage.Connector.UseDebugLicenseNumber ? "-" + ThreadSafeRandom.GetInt(100, 999) : "");
		ConnectedPlayers = new ConcurrentDictionary<string, OnlinePlayer>();
		GameRoomPlayers = new ConcurrentDictionary<string, GameRoomPlayer>();
		PersistentGamePlayersInfos = new ConcurrentDictionary<string, PersistentPlayerInfo>();
		RoundsResults = new ConcurrentDictionary<int, Rr>();
		SpecPlayersInfo = new ConcurrentDictionary<string, Spi>();
		TchatMessages = new ConcurrentQueue<TchatMessage>();
		// These defaults come from abstract or virtual members called from the base constructor. A
		// subclass override therefore runs before that subclass's own constructor body has set its
		// fields.
		Settings = StoredSettings;
		GameSettings = DefaultGameSettings;
		TimeSettings = DefaultTimeSettings;
		ChronoOptions = ChronoOptions.BuildDefaultFromTimeSettings(DefaultTimeSettings);
		// IPv4 TCP socket created unconnected; Init connects it, and a failed connection attempt
		// that throws leaves Socket null.
		Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
	}

	protected abstract GameSettings DefaultGameSettings { get; }
	protected abstract Ts DefaultTimeSettings { get; }

	protected abstract void HandleTimeSettingsPayload(Tsp timeSettingsPayload);
	protected abstract bool IsPlayerTimeRunning(string playerId);

	protected abstract Spi CreateSpecPlayerInfo(string playerId);

	protected abstract Ogs GetSettingsFromSettingsPayload(Bsp settingsPayload);
	protected abstract void UpdateGameSettings(Gsp gameSettingsPayload);
	public abstract void RequestStartNewGame();

	/// <summary>
	/// The address is parsed before the try block, so a malformed IP string throws to the caller
	/// instead of being logged.
	/// </summary>
	public void Init(string serverIpAddress, int port)
	{
		IPEndPoint ep = new(IPAddress.Parse(serverIpAddress), port);
		try
		{
			IAsyncResult result = Socket.BeginConnect(ep, null, null);

			// The wait returns after at most 8000 ms whether or not the connect finished; the
			// outcome is read from Socket.Connected, not from WaitOne's result.
			result.AsyncWaitHandle.WaitOne(8000, true);

			if (Socket.Connected)
			{
				// EndConnect completes the asynchronous operation and rethrows any connect error
				// into the catch block below.
				Socket.EndConnect(result);

				Logger.Log("Client socket connected to -> " + Socket.RemoteEndPoint);
				// Listening starts before sending, so a server reply to the first queued message
				// already has a reader.
				StartListening(Socket);
				StartSending(DEFAULT_SERVER_ID);
			}
			else
			{
				// On timeout the socket is closed but kept; IsConnectedAsClient then reports false
				// through IsSocketConnected.
				Socket.Close();
				Logger.Log("Problem while connecting to server: timeout expired");
			}
		}
		catch (Exception ex)
		{
			Socket?.Close();
			// Nulling the socket makes IsConnectedAsClient return false without touching a closed
			// object.
			Socket = null;
			Logger.Log("Problem while connecting to server: " + ex);
		}
	}

	public bool IsGameEnded { get; set; }

	/// <summary>
	/// After GAME_ENDED the round number stays above zero, so IsGameInProgress remains true; this
	/// property separates a running game from an ended one.
	/// </summary>
	public bool IsGameInProgressAndNotEnded => IsGameInProgress && !IsGameEnded;

	/// <summary>
	/// When set, ClientErrorWhileListeningMessagesUiUpdate skips the error callback after a
	/// listening failure.
	/// </summary>
	public bool IsBeingManuallyDestructed { get; set; }
	public string PlayerId { get; }
	public string? GameRoomId { get; protected set; }
	public string? GameRoomName { get; protected set; }
	public ConcurrentDictionary<string, GameRoomPlayer> GameRoomPlayers { get; }
	private Socket Socket { get; set; }

    public ConcurrentDictionary<string, OnlinePlayer> ConnectedPlayers { get; }
    public ConcurrentDictionary<string, PersistentPlayerInfo> PersistentGamePlayersInfos { get; }
    public ConcurrentDictionary<int, Rr> RoundsResults { get; }

    public ConcurrentQueue<TchatMessage> TchatMessages { get; }

    protected ConcurrentDictionary<string, Spi> SpecPlayersInfo { get; }
    private CancellationTokenSource? PlayerTimeCountdownCancelToken { get; set; }
	protected long? WaitReconnectionStartTimeMs { get; set; }

	/// <summary>
	/// Non-generic view required by IClient; the setter casts to Ogs and throws
	/// InvalidCastException for any other settings type.
	/// </summary>
	public OnlineGameSettings OnlineGameSettings
	{
		get => Settings;
		set => Settings = (Ogs)value;
	}

	public Ogs Settings { get; set; }
	public TimeSettings BaseTimeSettings => TimeSettings;
	public Ts TimeSettings { get; set; }
	public GameSettings GameSettings { get; set; }
	public ChronoOptions ChronoOptions { get; set; }
	public bool IsJokerGame { get; set; }
	public AskingOnlineGameFutureState AskingGameFutureState { get; set; }

	public override string Id => PlayerId;

	public int CurrentPlayedRoundNum { get; protected set; }
	public long? StartRoundTimeMs { get; protected set; }
	/// <summary>
	/// Needs both a live socket and this client's id in ConnectedPlayers, which
	/// PLAYER_CONNECTION_OK fills.
	/// </summary>
	public bool IsConnectedAsPlayer => IsConnectedAsClient && ConnectedPlayers.ContainsKey(PlayerId);
	public bool IsConnectedAsClient => Socket != null && IsSocketConnected(Socket);

	/// <summary>
	/// UiReadyForNextRound and EndRoundInfoReceived are the two halves of the next-round handshake.
	/// ResetGameState clears both, and READY_FOR_NEXT_ROUND goes out only once both are true.
	/// </summary>
	protected bool UiReadyForNextRound { get; set; }
	private bool EndRoundInfoReceived { get; set; }

	/// <summary>
	/// Indexes GameRoomPlayers by this client's id, so it requires the client to be in the room;
	/// otherwise the indexer throws KeyNotFoundException.
	/// </summary>
	public bool IsWaitingForNewGame => GameRoomPlayers[PlayerId].IsWaitingForNewGame;
	/// <summary>
	/// True as soon as any room entry exists; RoomLeft clears the dictionary to make it false.
	/// </summary>
	public bool IsInRoom => !GameRoomPlayers.IsEmpty;
	/// <summary>
	/// The IsInRoom check short-circuits before the indexer, so this returns false outside a room
	/// instead of throwing.
	/// </summary>
	public bool IsRoomMaster => IsInRoom && GameRoomPlayers[PlayerId].IsRoomMaster;
	public bool IsInTeam => IsInRoom && CurrentTeamId != null;
	public bool IsSpectatingOrWaitingForNewGame => GameRoomPlayers[PlayerId].IsSpectatingOrWaitingForNewGame;
	public bool IsSpectating => GameRoomPlayers.ContainsKey(PlayerId) && GameRoomPlayers[PlayerId].IsSpectating;
	/// <summary>
	/// Round 0 means no game: ResetGameState(0) ends a game, StartGame sets round 1.
	/// </summary>
	public bool IsGameInProgress => CurrentPlayedRoundNum > 0;
	/// <summary>
	/// Counts non-spectators against the connector's player limit; TrySwitchSpectate uses it to
	/// refuse a switch back to player.
	/// </summary>
	public bool IsGameRoomFullOfPlayers => GameRoomPlayers.Values.Count(player => !player.IsSpectating) >= BasePage.Connector.MaxPlayersNumber;
	public bool IsGameRoomFullOfSpecs => GameRoomPlayers.Values.Count(player => player.IsSpectating) >= BasePage.Connector.MaxSpecsNumber;
	public bool IsGameRoomFull => GameRoomPlayers.Count >= BasePage.Connector.MaxRoomPlayersAndSpecsNumber;
	public bool IsAgainstBot => GameRoomPlayers.Keys.Any(OnlineBotHelper.IsBot);
	public bool IsConnected(string playerId) => ConnectedPlayers.ContainsKey(playerId);
	private bool IsInGameRoom => GameRoomId != null;
	/// <summary>
	/// Requires this client's room entry; true only with no game running and this client marked
	/// READY_TO_PLAY.
	/// </summary>
	private bool IsReadyToStartNewGame => !IsGameInProgress && GameRoomPlayers[PlayerId].State == PlayerState.READY_TO_PLAY;

	/// <summary>
	/// Counts non-spectating players into the two team ids built from TeamPosition LEFT and BOTTOM.
	/// Example: A on LEFT, B on BOTTOM, C spectating gives one and one, so the result is true; with
	/// A and B both on LEFT the BOTTOM count stays 0 and it is false.
	/// </summary>
	public bool AreTeamsValid
	{
		get
		{
			Dictionary<string, int> teams = new Dictionary<string, int> { [((int)TeamPosition.LEFT).ToString()] = 0, [((int)TeamPosition.BOTTOM).ToString()] = 0 };
			
			foreach (var player in GameRoomPlayers.Values)
			{
				if(player.IsSpectating) continue;
				
				// Any active player without a team makes the teams invalid at once; a team id
				// other than the two keys makes the increment below throw KeyNotFoundException.
				if (player.TeamId == null) return false;
				teams[player.TeamId]++;
			}

			return teams[((int)TeamPosition.LEFT).ToString()] > 0 && teams[((int)TeamPosition.BOTTOM).ToString()] > 0;
		}
	}

	public bool PlayInTeam => Settings.PlayInTeam;

	/// <summary>
	/// Blocks its thread for the life of the connection, queuing a KEEP_ALIVE stamped with the
	/// current tick time every 3000 ms. KeepAliveMessageReceived turns the stamp it gets back into
	/// a latency; the loop ends when the socket stops reporting connected.
	/// </summary>
	protected void StartSendingKeepAliveMessages()
	{
		while (IsSocketConnected(Socket))
		{
			Message message = new(MessageType.KEEP_ALIVE, PlayerId, new LatencyPayload(TimeUtils.CurrentTickTimeMillis()));
			AddMessageToQueue(Socket, message, DEFAULT_SERVER_ID);

			Thread.Sleep(3000);
		}
	}

	/// <summary>
	/// Closes the socket before cancelling the sending loop; subclasses extend this with their own
	/// teardown.
	/// </summary>
	public virtual void DisconnectFromServer()
	{
		DisconnectSocket(Socket);
		CancelMessageSending();
	}

	/// <summary>
	/// Each case checks the payload type and throws an Exception naming the expected payload on
	/// mismatch. Cases that change room or game state end with goto case GAME_DATA, which reaches
	/// the shared final label and only breaks. Types not listed are ignored.
	/// </summary>
	protected override void MessageReceived(Socket srcSocket, Message message)
	{
		switch (message.MessageType)
		{
			case MessageType.KEEP_ALIVE:
				KeepAliveMessageReceived(message);
				break;
			case MessageType.NOT_WHITELISTED_PLAYER:
			{
				// Refusals such as this one disconnect before the UI callback, so the page sees a
				// client that is already offline.
				if (message.Payload is NotWhitelistedPlayerPayload payload)
				{
					DisconnectFromServer();
					NotWhitelistedPlayerMessageReceivedUiUpdate(payload.ErrorMessage);
				}
				else
				{
					throw new Exception("Bad NotWhitelistedPlayerPayload");
				}

				break;
			}
			case MessageType.ALREADY_CONNECTED_PLAYER:
			{
				if (message.Payload is PlayerIdPayload payload)
				{
					DisconnectFromServer();
					AlreadyConnectedPlayerMessageReceivedUiUpdate(payload.PlayerId);
				}
				else
				{
					throw new Exception("Bad PlayerPayload");
				}

				break;
			}
			case MessageType.PLAYER_CONNECTION_KO:
			{
				if (message.Payload is PlayerIdPayload payload)
				{
					DisconnectFromServer();
					PlayerConnectionKoMessageReceivedUiUpdate(payload.PlayerId);
				}
				else
				{
					throw new Exception("Bad PlayerPayload");
				}

				break;
			}
			case MessageType.WRONG_ONLINE_MODE_VERSION:
			{
				if (message.Payload is WrongVersionPayload payload)
				{
					DisconnectFromServer();
					WrongBattleVersionMessageReceivedUiUpdate(payload.ClientVersion, payload.ServerVersion);
				}
				else
				{
					throw new Exception("Bad WrongVersionPayload");
				}

				break;
			}
			case MessageType.PLAYER_CONNECTION_OK:
			{
				// The full list replaces ConnectedPlayers under its lock. The keep-alive loop is
				// started on a pool thread only when the connector enables keep-alive messages.
				if (message.Payload is OnlinePlayersPayload payload)
					lock (ConnectedPlayers)
					{
						UpdateConnectedPlayers(payload.Players);
						if (BasePage.Connector.SendKeepAliveMessages) Task.Run(StartSendingKeepAliveMessages);

						ConnectionToServerOkMessageReceivedUiUpdate();
					}
				else
				{
					throw new Exception("Bad OnlinePlayersPayload");
				}

				goto case MessageType.GAME_DATA;
			}
			case MessageType.NEW_CLIENT_CONNECTED:
			{
				// TryAddConnectedPlayer throws if the id is already listed, so a duplicate
				// announcement surfaces as an exception.
				if (message.Payload is OnlinePlayerPayload payload)
					lock (ConnectedPlayers)
					{
						TryAddConnectedPlayer(payload.Player);
					}
				else
				{
					throw new Exception("Bad OnlinePlayerPayload");
				}

				goto case MessageType.GAME_DATA;
			}
			case MessageType.CLIENT_DISCONNECTED:
			{
				// An unknown id is only logged by TryRemoveConnectedPlayer, unlike the add path,
				// which throws.
				if (message.Payload is PlayerIdPayload payload)
					lock (ConnectedPlayers)
					{
						TryRemoveConnectedPlayer(payload.PlayerId);
					}
				else
				{
					throw new Exception("Bad PlayerIdPayload");
				}

				goto case MessageType.GAME_DATA;
			}
			case MessageType.ROOM_CREATION_FAILED:
			{
				if (message.Payload is ErrorMessagePayload payload)
				{
					RoomCreationFailedMessageReceivedUiUpdate(payload.ErrorMessage);
				}
				else
				{
					throw new Exception("Bad ErrorMessagePayload");
				}

				break;
			}
			case MessageType.INVITE_TO_PLAY:
			{
				// The inviter shown to the UI is the stored ConnectedPlayers entry, not the
				// payload's player object; an inviter missing from that dictionary throws.
				if (message.Payload is OnlinePlayerPayload payload)
				{
					if (ConnectedPlayers.ContainsKey(payload.Player.Id))
					{
						OnlinePlayer inviterPlayer = ConnectedPlayers[payload.Player.Id];
						InvitationReceivedMessageReceivedUiUpdate(inviterPlayer);
					}
					else
					{
						throw new Exception("ConnectedPlayers should contain " + payload.Player.Id);
					}
				}
				else
				{
					throw new Exception("Bad OnlinePlayerPayload");
				}

				break;
			}
			case MessageType.INVITATION_SENT:
			{
				if (message.Payload is PlayerIdPayload payload)
				{
					if (ConnectedPlayers.ContainsKey(payload.PlayerId))
					{
						string invitedPlayerName = ConnectedPlayers[payload.PlayerId].CompleteName;
						InvitationSentConfirmationMessageReceivedUiUpdate(invitedPlayerName);
					}
					else
					{
						throw new Exception("ConnectedPlayers should contain " + payload.PlayerId);
					}
				}
				else
				{
					throw new Exception("Bad PlayerPayload");
				}

				break;
			}
			case MessageType.INVITATION_FAILED:
			{
				// The name comes from the payload's player, so no ConnectedPlayers lookup is made
				// here.
				if (message.Payload is PlayerErrorMessagePayload payload)
				{
					string invitedPlayerName = payload.Player.CompleteName;
					InvitationFailedMessageReceivedUiUpdate(invitedPlayerName, payload.ErrorMessage);
				}
				else
				{
					throw new Exception("Bad PlayerErrorMessagePayload");
				}

				break;
			}
			case MessageType.INVITATION_CANT_BE_ACCEPTED:
			{
				if (message.Payload is PlayerErrorMessagePayload payload)
				{
					string inviterPlayerName = payload.Player.CompleteName;
					InvitationCantBeAcceptedMessageReceivedUiUpdate(inviterPlayerName, payload.ErrorMessage);
				}
				else
				{
					throw new Exception("Bad PlayerErrorMessagePayload");
				}

				break;
			}
			case MessageType.INVITATION_DECLINED:
			{
				if (message.Payload is OnlinePlayerPayload payload)
				{
					string invitedPlayerName = payload.Player.CompleteName;
					InvitationDeclinedMessageReceivedUiUpdate(invitedPlayerName);
				}
				else
				{
					throw new Exception("Bad PlayerErrorMessagePayload");
				}

				break;
			}
			case MessageType.ROOMS_LIST:
			{
				if (message.Payload is RoomsListPayload payload)
				{
					RoomsListMessageReceivedUiUpdate(payload.Rooms);
				}
				else
				{
					throw new Exception("Bad RoomsListPayload");
				}

				break;
			}
			case MessageType.ROOM_PLAYER_INFOS_LIST:
			{
				if (message.Payload is RoomPlayerInfosPayload payload)
				{
					RoomPlayerInfosMessageReceivedUiUpdate(payload.RoomPlayerInfos);
				}
				else
				{
					throw new Exception("Bad RoomPlayerInfosPayload");
				}

				break;
			}
			case MessageType.ROOM_CANT_BE_JOINED:
			{
				if (message.Payload is ErrorMessagePayload payload)
				{
					RoomCantBeJoinedMessageReceivedUiUpdate(payload.ErrorMessage);
				}
				else
				{
					throw new Exception("Bad ErrorMessagePayload");
				}

				break;
			}
			case MessageType.JOIN_ROOM_SUCCESS:
			{
				// Order matters: room players and persistent infos first, then game settings, chat
				// reset, round number under GameStateChangeLock, join-payload state and spectator
				// info. GameRoomId and GameRoomName are assigned last, and RoomJoined runs after
				// them, so the hook sees a fully populated room.
				if (message.Payload is Jrp payload)
					lock (GameRoomPlayers)
					{
						lock (GameRoomPlayers)
						{
							UpdateGameRoomPlayers(payload.RoomPlayers);
							RefreshPersistentGamePlayersInfos(payload.PersistentGamePlayersInfos);
						}

						UpdateGameSettings(payload.GameSettings, payload.IsJokerGame, payload.OdsNum, payload.VocLevel);
						ResetTchatMessages();

						lock (GameStateChangeLock)
						{
							CurrentPlayedRoundNum = payload.CurrentGameRoundNum;
						}

						HandleJoinRoomPayload(payload);
						JoinRoomHandleSpecInfo(payload);
						GameRoomId = payload.GameRoomId;
						GameRoomName = payload.GameRoomName;
						
						RoomJoined(payload);
					}
				else
				{
					// The error text keeps only the part of the generic type's full name after the
					// last dot.
					Type type = typeof(Jrp);
					throw new Exception("Bad " + type.ToString().Split('.').Last());
				}

				goto case MessageType.GAME_DATA;
			}
			case MessageType.SOME_PLAYER_JOINED_ROOM:
			{
				if (message.Payload is RoomPlayerPayload payload)
				{
					// The room-scoped handlers compare against GameRoomId with a null-forgiving
					// operator, so they rely on JOIN_ROOM_SUCCESS having set it first.
					if (GameRoomId!.Equals(payload.GameRoomId))
					{
						lock (GameRoomPlayers)
						{
							// TryAddRoomPlayer throws if the id is already in the room; the joined
							// player is then resolved through GetOnlinePlayerFromId and must be
							// known.
							TryAddRoomPlayer(payload.Player);

							OnlinePlayer? player = GetOnlinePlayerFromId(payload.Player.PlayerId);
                            
                            if (player == null) throw new Exception("SOME_PLAYER_JOINED_ROOM > OnlinePlayer should not be null");

                            NewRoomPlayerAddedMessageReceivedUiUpdate(player);
						}
					}
					else
					{
						throw new Exception("GameRoomId should be equal to somePlayerJoinedRoomPayload.GameRoomId");
					}
				}
				else
				{
					throw new Exception("Bad RoomPlayerPayload");
				}

				goto case MessageType.GAME_DATA;
			}
			case MessageType.SOME_PLAYER_LEFT_ROOM:
			{
				if (message.Payload is PlayerLeftRoomPayload payload)
				{
					if (GameRoomId!.Equals(payload.GameRoomId))
					{
						lock (GameRoomPlayers)
						{
							var leftPlayerId = payload.Player.Id;

							TryRemoveRoomPlayer(leftPlayerId);
							TryResetAndRemoveSpecPlayerInfo(leftPlayerId);
							// wasRoomMaster is read after the leaver is removed but before the new
							// master is flagged. Example: A is master and leaves with
							// NewRoomMasterId B, and this client is B; then wasRoomMaster is
							// false, IsRoomMaster becomes true, and amINewRoomMaster is true.
							var wasRoomMaster = IsRoomMaster;
							var newRoomMasterId = payload.NewRoomMasterId;
							// The indexer requires the new master id to still be in
							// GameRoomPlayers, otherwise KeyNotFoundException is thrown.
							GameRoomPlayers[newRoomMasterId].IsRoomMaster = true;
							var amINewRoomMaster = !wasRoomMaster && IsRoomMaster;

							PlayerLeftRoomMessageReceivedUiUpdate(payload.Player, amINewRoomMaster);
						}
					}
					else
					{
						throw new Exception("GameRoomId should be equal to somePlayerJoinedRoomPayload.GameRoomId");
					}
				}
				else
				{
					throw new Exception("Bad PlayerLeftRoomPayload");
				}

				goto case MessageType.GAME_DATA;
			}
			case MessageType.NEW_GAME_STARTING:
			{
				NewGameStarting();
				break;
			}
			case MessageType.SETTINGS:
			{
				OnlineSettingsRetrieved(message);
				break;
			}
			case MessageType.TIME_SETTINGS:
			{
				TimeSettingsRetrieved(message);
				break;
			}
			case MessageType.GAME_SETTINGS:
			{
				GameSettingsRetrieved(message);
				break;
			}
			case MessageType.ONLINE_SETTINGS_CANT_BE_UPDATED:
			{
				OnlineSettingsCantBeUpdatedMessageReceivedUiUpdate();
				break;
			}
			case MessageType.TIME_SETTINGS_CANT_BE_UPDATED:
			{
				TimeSettingsCantBeUpdatedMessageReceivedUiUpdate();
				break;
			}
			case MessageType.GAME_SETTINGS_CANT_BE_UPDATED:
			{
				GameSettingsCantBeUpdatedMessageReceivedUiUpdate();
				break;
			}
			case MessageType.TEAMS_UPDATED:
			{
				if (message.Payload is RoomPlayersPayload payload)
				{
					lock (GameRoomPlayers)
					{
						if (GameRoomId!.Equals(payload.GameRoomId))
						{
							// The incoming list replaces the room roster; entries missing from it
							// are removed by UpdateGameRoomPlayers.
							UpdateGameRoomPlayers(payload.RoomPlayers);
							TeamsUpdatedMessageReceivedUiUpdate();
						}
						else
						{
							throw new Exception("GameRoomId should be equal to roomPlayersPayload.GameRoomId");
						}
					}
				}
				else
				{
					throw new Exception("Bad RoomPlayersPayload");
				}

				goto case MessageType.GAME_DATA;
			}
			case MessageType.TEAMS_CANT_BE_UPDATED:
			{
				TeamCantBeJoinedMessageReceivedUiUpdate();
				break;
			}
			case MessageType.PLAYERS_STATE:
			{
				if (message.Payload is RoomPlayersPayload payload)
				{
					lock (GameRoomPlayers)
					{
						if (GameRoomId!.Equals(payload.GameRoomId))
						{
							// Old local entries are compared with the incoming ones before
							// UpdateGameRoomPlayers overwrites them; calling it earlier would hide
							// every transition. ToDictionary throws on a duplicate player id in
							// the payload.
							var spectateUpdateType = SpectateUpdateType.NONE;
							var someSwitchedToNotReady = false;

							var roomPlayersMap = payload.RoomPlayers.ToDictionary(player => player.PlayerId, player => player);

							if (GameRoomPlayers.ContainsKey(PlayerId) && roomPlayersMap.ContainsKey(PlayerId))
							{
								// Only one change of this client is recorded, checked in order:
								// becoming a spectator, becoming a player, then starting to wait
								// for a new game.
								if (!GameRoomPlayers[PlayerId].IsSpectating && roomPlayersMap[PlayerId].IsSpectating)
								{
									spectateUpdateType = SpectateUpdateType.SWITCH_TO_SPECTATOR;
								}
								else if (GameRoomPlayers[PlayerId].IsSpectating && !roomPlayersMap[PlayerId].IsSpectating)
								{
									spectateUpdateType = SpectateUpdateType.SWITCH_TO_PLAYER;
								}
								else if (!GameRoomPlayers[PlayerId].IsWaitingForNewGame && roomPlayersMap[PlayerId].IsWaitingForNewGame)
								{
									spectateUpdateType = SpectateUpdateType.SWITCH_TO_WAITING_FOR_NEW_GAME;
								}

								// Computed for this client's own entry only: true when it was
								// ready to play and the server now marks it not ready.
								someSwitchedToNotReady = GameRoomPlayers[PlayerId].IsReadyToPlay && roomPlayersMap[PlayerId].IsNotReady;
							}

							var someStoppedPlay = false;
							var someEndedGame = false;
							var someSwitchedToOrFromSpec = false;
							
							foreach ((var playerId, GameRoomPlayer? gameRoomPlayer) in GameRoomPlayers)
							{
								// A player who was ready counts as having stopped play when now
								// spectating or waiting, and otherwise as having ended the game;
								// in both cases its spectator info is discarded. Players absent
								// from the payload count for neither.
								if (gameRoomPlayer.IsReadyToPlay && roomPlayersMap.ContainsKey(playerId))
								{
									if (roomPlayersMap[playerId].IsSpectatingOrWaitingForNewGame)
									{
										someStoppedPlay = true;
										TryResetAndRemoveSpecPlayerInfo(playerId);
									}
									else if (roomPlayersMap[playerId].HasEndedGame)
									{
										someEndedGame = true;
										TryResetAndRemoveSpecPlayerInfo(playerId);
									}
								}

								// Set when any listed player's spectating flag flips in either
								// direction, including this client's.
								if (roomPlayersMap.ContainsKey(playerId) && gameRoomPlayer.IsSpectating != roomPlayersMap[playerId].IsSpectating)
								{
									someSwitchedToOrFromSpec = true;
								}
							}

							UpdateGameRoomPlayers(payload.RoomPlayers);
							PlayersStateUpdated(spectateUpdateType);

							PlayersStateMessageReceivedUiUpdate(spectateUpdateType, someSwitchedToNotReady, someStoppedPlay, someEndedGame, someSwitchedToOrFromSpec);
						}
						else
						{
							throw new Exception("GameRoomId should be equal to roomPlayersPayload.GameRoomId");
						}
					}
				}
				else
				{
					throw new Exception("Bad RoomPlayersPayload");
				}

				goto case MessageType.GAME_DATA;
			}
			case MessageType.START_GAME:
			{
				if (message.Payload is Sgp payload)
					lock (GameRoomPlayers)
					{
						// Starting a game while this client's entry is ENDED_GAME fails the
						// assertion.
						AssertTool.AssertIsTrue(GameRoomPlayers[PlayerId].State != PlayerState.ENDED_GAME);
						StartGame(payload);
					}
				else
				{
					Type type = typeof(Sgp);
					throw new Exception("Bad " + type.ToString().Split('.').Last());
				}

				goto case MessageType.GAME_DATA;
			}
			case MessageType.GO_TO_NEXT_ROUND:
			{
				if (message.Payload is Nrp payload)
					lock (GameRoomPlayers)
					{
						lock (GameStateChangeLock)
						{
							// Rounds must arrive in sequence: with round 3 being played only
							// RoundNum 4 is accepted, and anything else throws.
							if (payload.RoundNum == CurrentPlayedRoundNum + 1)
							{
								GoToNextRoundReceived(payload);
							}
							else
							{
								throw new Exception("Bad RoundNum");
							}
						}
					}
				else
				{
					Type type = typeof(Nrp);
					throw new Exception("Bad " + type.ToString().Split('.').Last());
				}

				goto case MessageType.GAME_DATA;
			}
			case MessageType.GAME_ENDED:
			{
				lock (GameRoomPlayers)
				{
					// The end-of-game message carries the next-round payload type, whose RoundNum
					// must be one past the round being played.
					if (message.Payload is Nrp payload)
					{
						lock (GameStateChangeLock)
						{
							// Subclasses can override ShouldAnalyzeEndedGameMessage to make this
							// client ignore GAME_ENDED entirely.
							if (ShouldAnalyzeEndedGameMessage)
							{
								if (payload.RoundNum == CurrentPlayedRoundNum + 1)
								{
									GameEndedReceived(payload);
								}
								else
								{
									throw new Exception("Bad RoundNum");
								}
							}
						}
					}
					else
					{
						Type type = typeof(Nrp);
						throw new Exception("Bad " + type.ToString().Split('.').Last());
					}

					goto case MessageType.GAME_DATA;
				}
			}
			case MessageType.ROOM_LEFT:
			{
				RoomLeft();
				break;
			}
			case MessageType.ACCEPT_SPECTATE:
			{
				if (message.Payload is Spip payload)
				{
					AcceptSpectate(payload);
					AcceptSpectateMessageReceivedUiUpdate();
				}
				else
				{
					Type type = typeof(Spip);
					throw new Exception("Bad " + type.ToString().Split('.').Last());
				}

				break;
			}
			case MessageType.SPEC_CURRENT_WORD_UPDATE:
			{
				// Word previews that arrive while no game is in progress are dropped silently
				// rather than rejected.
				if (CurrentPlayedRoundNum <= 0) goto case MessageType.GAME_DATA;
				
				if (message.Payload is CurrentWordUpdatePayload payload)
				{
					// Only previews for the round being played are applied; one for any other
					// round throws.
					if (payload.RoundNum == CurrentPlayedRoundNum)
					{
						lock (SpecLock)
						{
							UpdateSpecCurrentWord(payload.PlayerId, payload.Word, payload.CurrentSquare);
							SpecCurrentWordMessageReceivedUiUpdate(payload.PlayerId);
						}
					}
					else
					{
						throw new Exception("Bad RoundNum");
					}
				}
				else
				{
					throw new Exception("Bad CurrentWordStatePayload");
				}

				goto case MessageType.GAME_DATA;
			}
			case MessageType.SPEC_BEST_WORD_UPDATE:
			{
				if (message.Payload is Bwup payload)
				{
					// Unlike the current-word case there is no in-progress guard, but the round
					// must still match the current one.
					if (payload.RoundNum == CurrentPlayedRoundNum)
					{
						lock (SpecLock)
						{
							var playerId = payload.PlayerId;
							UpdateSpecBestWord(playerId, payload);
							// A best word supersedes the in-progress preview, so the player's
							// current word and square are cleared after storing it.
							ResetSpecCurrentWord(playerId);
							SpecBestWordMessageReceivedUiUpdate(playerId);
						}
					}
					else
					{
						throw new Exception("Bad RoundNum");
					}
				}
				else
				{
					Type type = typeof(Bwup);
					throw new Exception("Bad " + type.ToString().Split('.').Last());
				}

				goto case MessageType.GAME_DATA;
			}
			case MessageType.TCHAT_MESSAGE:
			{
				if (message.Payload is TchatMessagePayload payload)
				{
					var senderId = payload.Player.Id;
					// Whether the message may be shown is decided once, at receipt, by
					// CanDisplayNewTchatMessage and stored in the message; the queue keeps every
					// message either way.
					var tchatMessage = TchatMessage.BuildFromPayload(payload, CanDisplayNewTchatMessage(senderId));
					TchatMessages.Enqueue(tchatMessage);
					TchatMessageReceivedUiUpdate(tchatMessage);
				}
				else
				{
					throw new Exception("Bad TchatMessagePayload");
				}

				break;
			}
			case MessageType.UPDATE_PERSISTENT_PLAYERS_INFOS:
			{
				if (message.Payload is PersistentGamePlayersInfosPayload payload)
				{
					UpdatePersistentGamePlayersInfos(payload.PersistentGamePlayersInfos);
				}
				else
				{
					throw new Exception("Bad PersistentGamePlayersInfosPayload");
				}

				break;
			}
			case MessageType.JOIN_BACKUP_GAME_SUCCESS:
			{
				JoinBackupGameSuccessedMessageReceivedUiUpdate();
				break;
			}
			case MessageType.JOIN_BACKUP_GAME_FAILED:
			{
				if (message.Payload is ErrorMessagePayload payload)
				{
					JoinBackupGameFailedMessageReceivedUiUpdate(payload.ErrorMessage);
				}
				else
				{
					throw new Exception("Bad ErrorMessagePayload");
				}

				break;
			}
			case MessageType.BACKUP_GAME_PROBLEM:
			{
				if (message.Payload is ErrorMessagePayload payload)
				{
					BackupGameProblemMessageReceivedUiUpdate(payload.ErrorMessage);
				}
				else
				{
					throw new Exception("Bad ErrorMessagePayload");
				}

				break;
			}
			// These types have no handling in the base dispatch and fall through to a plain break.
			case MessageType.GAME_DATA:
			case MessageType.TOP_FOUND_INFO:
			case MessageType.TOP_NOT_FOUND_INFO:
			case MessageType.SPEC_PENALTY_TRIGGERED:
			case MessageType.ROUND_ENDED_INFO:
			case MessageType.CONTEST_TIME_ENDED_INFO:
			case MessageType.ADDITIONAL_MINUTE_INFO:
			case MessageType.ADJOURN_GAME:
			case MessageType.STARTING_PLAYER_CANT_BE_UPDATED:
				break;
		}
	}

	/// <summary>
	/// Hook called last in JOIN_ROOM_SUCCESS, after GameRoomId and GameRoomName are set.
	/// </summary>
	protected virtual void RoomJoined(Jrp joinRoomPayload)
	{
	}

	protected virtual bool ShouldAnalyzeEndedGameMessage => true;
	protected abstract Ogs StoredSettings { get; }

	/// <summary>
	/// Starts at round 1 with the current tick as round start. Spectator infos are fully cleared,
	/// not just reset for a new round.
	/// </summary>
	protected virtual void StartGame(Sgp startGamePayload)
	{
		IsGameEnded = false;
		RefreshPersistentGamePlayersInfos(startGamePayload.PersistentGamePlayersInfos);
		ResetSpecPlayersInfo();
		lock (GameStateChangeLock)
		{
			ResetGameState(1, TimeUtils.CurrentTickTimeMillis());
			StartGameMessageReceivedUiUpdate();
		}
	}

	/// <summary>
	/// Game state, chat and settings are reset before the roster is cleared under
	/// GameStateChangeLock, so IsInRoom turns false only after the rest is gone.
	/// </summary>
	protected virtual void RoomLeft()
	{
		ResetGame();
		ResetTchatMessages();

		lock (OnlineSettingsLock)
		{
			Settings = StoredSettings;
		}

		lock (GameStateChangeLock)
		{
			GameRoomPlayers.Clear();
			GameRoomId = null;
			GameRoomName = null;
		}

		PlayerLeftGameRoomUiUpdate();
	}

	protected void ResetTchatMessages()
	{
		// Draining the queue empties it in place, so references held by the UI see the same queue
		// emptied.
		while (TchatMessages.TryDequeue(out _))
		{
		}
	}

	/// <summary>
	/// The round number advances past the last played round with no start time. Example: after
	/// round 5, GAME_ENDED with RoundNum 6 sets CurrentPlayedRoundNum to 6, so
	/// MaxHistoryRoundNumToDisplay is 5 and IsGameInProgress stays true while IsGameEnded marks the
	/// end.
	/// </summary>
	protected virtual void GameEndedReceived(Nrp gameEndedPayload)
	{
		IsGameEnded = true;
		ResetSpecPlayersInfo();
		ResetGameState(CurrentPlayedRoundNum + 1);
		GameEndedMessageReceivedUiUpdate();
	}

	protected virtual void GoToNextRoundReceived(Nrp goToNextRoundPayload)
	{
		// forNewRound keeps the spectator entries and the followed player, clearing only word
		// values.
		ResetSpecPlayersInfo(forNewRound: true);
		ResetGameState(CurrentPlayedRoundNum + 1, TimeUtils.CurrentTickTimeMillis());
		GoToNextRoundMessageReceivedUiUpdate();
	}

	private void TimeSettingsRetrieved(Message message)
	{
		if (message.Payload is Tsp payload)
		{
			lock (TimeSettingsLock)
			{
				HandleTimeSettingsPayload(payload);
				// ChronoOptions is replaced together with the time settings under the same lock,
				// before the UI is told.
				ChronoOptions = payload.ChronoOptions;
				TimeSettingsAndChronoMessageReceivedUiUpdate();
			}
		}
		else
		{
			Type type = typeof(Tsp);
			throw new Exception("Bad " + type.ToString().Split('.').Last());
		}
	}

	protected virtual void HandleJoinRoomPayload(Jrp joinRoomPayload)
	{
		// Restores the room's state for a player joining mid-game or after a game ended.
		IsGameEnded = joinRoomPayload.IsGameEnded;
		ChronoOptions = joinRoomPayload.ChronoOptions;
		AskingGameFutureState = joinRoomPayload.AskingGameFutureState;
		lock (RoundsResults)
		{
			RoundsResults.Clear();

			if (joinRoomPayload.RoundsResults != null)
			{
				// The payload list is zero-based and rounds are one-based: a list of three results
				// is stored under keys 1, 2 and 3. A null list leaves RoundsResults empty, and a
				// duplicate key throws.
				for (int i = 1; i <= joinRoomPayload.RoundsResults.Count; i++)
					if (!RoundsResults.TryAdd(i, joinRoomPayload.RoundsResults[i - 1]))
						throw new Exception("RoundResults was not added to RoundsResults");
			}
		}
	}

	protected virtual void StartPlayerCountdown(string playerId)
	{
		// Each countdown gets a fresh token, which ResetPlayerTime cancels to stop the polling
		// below.
		PlayerTimeCountdownCancelToken = new CancellationTokenSource();
		UpdatePlayerTimeCountdown(playerId);
	}

	/// <summary>
	/// Reschedules itself on the UI thread every 20 ms while the token is live and
	/// IsPlayerTimeRunning reports true. On the first check that fails it cancels the token, and
	/// the UI is notified on every pass, including the last. It relies on StartPlayerCountdown
	/// having created the token.
	/// </summary>
	private void UpdatePlayerTimeCountdown(string playerId)
	{
		if (!PlayerTimeCountdownCancelToken!.IsCancellationRequested && IsPlayerTimeRunning(playerId))
		{
			DelayTool.DelayUiThreadAction(20, () => UpdatePlayerTimeCountdown(playerId), PlayerTimeCountdownCancelToken);
		}
		else
		{
			ResetPlayerTime();
		}

		PlatformDependant.RunOnUiThread(() => BasePage.PlayerCountdownUpdated(playerId));
	}

	protected virtual void ResetPlayerTime()
	{
		PlayerTimeCountdownCancelToken?.Cancel();
	}

	protected virtual void AcceptSpectate(Spip acceptSpectatePayload)
	{
	}

	protected virtual void PlayersStateUpdated(SpectateUpdateType spectateUpdateType)
	{
	}

	protected virtual void JoinRoomHandleSpecInfo(Jrp joinRoomPayload)
	{
	}

	private void TryResetAndRemoveSpecPlayerInfo(string playerId)
	{
		if (SpecPlayersInfo.ContainsKey(playerId))
		{
			ResetAndRemoveSpecPlayerInfo(playerId);
		}
	}

	/// <summary>
	/// Virtual so subclasses can reset the removed info; the base only drops the entry.
	/// </summary>
	protected virtual void ResetAndRemoveSpecPlayerInfo(string playerId)
	{
		SpecPlayersInfo.TryRemove(playerId, out _);
	}

	private void RefreshPersistentGamePlayersInfos(IEnumerable<PersistentPlayerInfo> playerInfos) => RefreshPersistentGamePlayersInfos(PersistentGamePlayersInfos, playerInfos);

	/// <summary>
	/// The infos' dictionary is given, as a mode whose infos carry its own player type keeps its own.
	/// </summary>
	protected void RefreshPersistentGamePlayersInfos<P>(ConcurrentDictionary<string, P> persistentGamePlayersInfos, IEnumerable<P> playerInfos) where P : class, IPersistentPlayerInfo
	{
		// Clears through ResetPersistentGamePlayersInfos, the base dictionary unless a subclass
		// overrides it, then refills the given dictionary. A duplicate id in playerInfos throws.
		ResetPersistentGamePlayersInfos();

		lock (persistentGamePlayersInfos)
			foreach (var playerInfo in playerInfos)
			{
				if (!persistentGamePlayersInfos.TryAdd(playerInfo.Id, playerInfo))
					throw new Exception("Player was not added to PersistentGamePlayersInfos");
			}
	}

	private void UpdatePersistentGamePlayersInfos(IEnumerable<PersistentPlayerInfo> infos)
	{
		string? forfeitedPlayerId = null;
		var isSomePlayerJustReconnected = false;
		// If several players forfeit in one update, only the last forfeited id reaches the UI
		// callback.
		UpdatePersistentGamePlayersInfos(PersistentGamePlayersInfos, infos, ref forfeitedPlayerId, ref isSomePlayerJustReconnected);
		PersistentGamePlayersInfosMessageReceivedUiUpdate(forfeitedPlayerId);
	}

	/// <summary>
	/// Only ids already known are updated; unknown ids in infos are ignored. A forfeit counts only
	/// for a player who was playing and is now FORFEIT, and the hook for it runs inside the lock.
	/// </summary>
	protected void UpdatePersistentGamePlayersInfos<P>(ConcurrentDictionary<string, P> persistentGamePlayersInfos, IEnumerable<P> infos, ref string? forfeitedPlayerId, ref bool isSomePlayerJustReconnected) where P : class, IPersistentPlayerInfo
	{
		lock (persistentGamePlayersInfos)
		{
			foreach (var info in infos)
			{
				if (persistentGamePlayersInfos.ContainsKey(info.Id))
				{
					if (persistentGamePlayersInfos[info.Id].IsPlaying && info.PlayerGameState == PlayerGameState.FORFEIT)
					{
						forfeitedPlayerId = info.Id;
						PlayerJustForfeited(forfeitedPlayerId);
					}
					
					// A switch from LEFT_ROOM to STARTED_GAME counts as a reconnection.
					if (persistentGamePlayersInfos[info.Id].PlayerGameState == PlayerGameState.LEFT_ROOM && info.PlayerGameState == PlayerGameState.STARTED_GAME)
					{
						isSomePlayerJustReconnected = true;
					}

					// Only the game state is copied; every other field of the stored info is kept.
					persistentGamePlayersInfos[info.Id].PlayerGameState = info.PlayerGameState;
				}
			}
		}

		// The reconnection hook runs once, after the lock is released, however many players
		// reconnected.
		if (isSomePlayerJustReconnected)
		{
			SomePlayerJustReconnected();
		}
	}

	protected virtual void PlayerJustForfeited(string forfeitedPlayerId)
	{
	}

	protected virtual void SomePlayerJustReconnected()
	{
	}

	/// <summary>
	/// Every entry is reset through the virtual ResetSpecPlayerInfo first. For a full reset the
	/// dictionary and the followed player id are then cleared; for a new round both are kept.
	/// </summary>
	protected void ResetSpecPlayersInfo(bool forNewRound = false)
	{
		foreach (Spi specPlayerInfo in SpecPlayersInfo.Values)
		{
			ResetSpecPlayerInfo(specPlayerInfo, forNewRound);
		}

		if (!forNewRound)
		{
			SpecPlayersInfo.Clear();
			SpecFollowedPlayerId = null;
		}
	}

	protected virtual void ResetSpecPlayerInfo(Spi specPlayerInfo, bool forNewRound = false)
	{
		// The base reset only matters for a new round; a full reset relies on the entries being
		// cleared afterwards.
		if (forNewRound) specPlayerInfo.ResetWordValues();
	}

	protected void ResetSpecCurrentWord(string playerId)
	{
		UpdateSpecCurrentWord(playerId, null, null);
	}

	private void UpdateSpecCurrentWord(string playerId, OnlineWord? word, SquareMove? currentSquare)
	{
		// Creates the spectator entry on demand, so the first preview from a player registers it.
		Spi specPlayerInfo = TryGetAddSpecPlayerInfo(playerId);
		specPlayerInfo.CurrentWord = word;
		specPlayerInfo.CurrentSquare = currentSquare;
	}

	private void UpdateSpecBestWord(string playerId, Bwup payload)
	{
		Spi specPlayerInfo = TryGetAddSpecPlayerInfo(playerId);
		UpdateSpecPlayerInfo(specPlayerInfo, payload);
	}

	protected virtual void UpdateSpecPlayerInfo(Spi specPlayerInfo, Bwup payload)
	{
		specPlayerInfo.BestWord = payload.Word;
	}

	protected Spi TryGetAddSpecPlayerInfo(string playerId)
	{
		// The entry is created through the abstract CreateSpecPlayerInfo so each mode gets its own
		// Spi type; the TryAdd result is not checked.
		Spi specPlayerInfo = SpecPlayersInfo.ContainsKey(playerId) ? SpecPlayersInfo[playerId] : null;
		if (specPlayerInfo == null)
		{
			specPlayerInfo = CreateSpecPlayerInfo(playerId);
			SpecPlayersInfo.TryAdd(playerId, specPlayerInfo);
		}

		return specPlayerInfo;
	}

	/// <summary>
	/// Makes GameRoomPlayers mirror the given list in two passes. Example: local A, B, C and
	/// incoming B, D remove A and C, replace B with the incoming object and add D. The first pass
	/// enumerates while removing, which ConcurrentDictionary enumeration allows.
	/// </summary>
	protected void UpdateGameRoomPlayers(IReadOnlyCollection<GameRoomPlayer> players)
	{
		foreach (GameRoomPlayer roomPlayer in GameRoomPlayers.Values)
		{
			var playerStillInRoom = false;
			foreach (GameRoomPlayer player in players)
			{
				if (player.PlayerId == roomPlayer.PlayerId)
				{
					playerStillInRoom = true;
					break;
				}
			}

			if (!playerStillInRoom)
				if (!GameRoomPlayers.TryRemove(roomPlayer.PlayerId, out _))
					throw new Exception("GameRoomPlayer was not removed from GameRoomPlayers");
		}

		foreach (GameRoomPlayer player in players)
		{
			GameRoomPlayers.AddOrUpdate(player.PlayerId, player, (k, v) => player);
		}
	}

	protected void UpdateConnectedPlayers(IEnumerable<OnlinePlayer> players)
	{
		// The server's list is authoritative: everything is cleared, and a duplicate id in the
		// list then throws in TryAddConnectedPlayer.
		ConnectedPlayers.Clear();
		
		foreach (OnlinePlayer player in players)
		{
			TryAddConnectedPlayer(player);
		}
	}

	private void TryAddConnectedPlayer(OnlinePlayer player)
	{
		if (!ConnectedPlayers.TryAdd(player.Id, player))
			throw new Exception("Player was not added to ConnectedPlayers");
	}

	private void TryRemoveConnectedPlayer(string playerId)
	{
		// A missing id is logged rather than thrown, so a late disconnect notice does not break
		// the listener.
		if (!ConnectedPlayers.ContainsKey(playerId))
		{
			Logger.Log(OnlineMode + " ERROR | " + playerId + " should be contained in ConnectedPlayers");
			return;
		}

		if (!ConnectedPlayers.TryRemove(playerId, out _))
			throw new Exception("Player was not removed from ConnectedPlayers");
	}

	private void TryAddRoomPlayer(GameRoomPlayer player)
	{
		if (!GameRoomPlayers.TryAdd(player.PlayerId, player))
			throw new Exception("Player was not added to GameRoomPlayers");
	}

	private void TryRemoveRoomPlayer(string playerId)
	{
		if (!GameRoomPlayers.ContainsKey(playerId))
		{
			Logger.Log(OnlineMode + " ERROR | " + playerId + " should be contained in GameRoomPlayers");
			return;
		}

		if (!GameRoomPlayers.TryRemove(playerId, out _))
			throw new Exception("Player was not removed from GameRoomPlayers");
	}

	/// <summary>
	/// Clears both next-round handshake flags along with the round; round 0 means no game, and
	/// callers in this class hold GameStateChangeLock.
	/// </summary>
	protected virtual void ResetGameState(int roundNum, long? startRoundTimeMs = null)
	{
		UiReadyForNextRound = false;
		EndRoundInfoReceived = false;
		CurrentPlayedRoundNum = roundNum;
		StartRoundTimeMs = startRoundTimeMs;
	}

	#region BasePage UI update methods

	/// <summary>
	/// Each method in this region posts its page callback through PlatformDependant.RunOnUiThread,
	/// since messages arrive on the listening thread; they are virtual so modes can redirect or
	/// extend the UI reaction.
	/// </summary>
	protected virtual void RoomCreationFailedMessageReceivedUiUpdate(string errorMessage)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.RoomCreationFailedMessageReceived(errorMessage));
	}

	protected virtual void OnlineSettingsMessageReceivedUiUpdate(bool nowPlayInTeam)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.OnlineSettingsRetrieved(nowPlayInTeam));
	}

	protected virtual void TimeSettingsAndChronoMessageReceivedUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.TimeSettingsRetrieved());
	}

	protected virtual void GameSettingsMessageReceivedUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.GameSettingsRetrieved());
	}

	protected virtual void InvitationReceivedMessageReceivedUiUpdate(OnlinePlayer inviterPlayer)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.InvitationReceived(inviterPlayer));
	}

	protected virtual void InvitationSentConfirmationMessageReceivedUiUpdate(string invitedPlayerName)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.InvitationSentConfirmation(invitedPlayerName));
	}


	protected virtual void InvitationFailedMessageReceivedUiUpdate(string invitedPlayerName, string errorMessage)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.InvitationFailedMessageReceived(invitedPlayerName, errorMessage));
	}

	protected virtual void InvitationCantBeAcceptedMessageReceivedUiUpdate(string inviterPlayerName, string errorMessage)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.InvitationCantBeAcceptedMessageReceived(inviterPlayerName, errorMessage));
	}

	protected virtual void InvitationDeclinedMessageReceivedUiUpdate(string invitedPlayerName)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.InvitationDeclinedMessageReceived(invitedPlayerName));
	}
	
	protected virtual void RoomsListMessageReceivedUiUpdate(List<GameRoomTransfer> roomsList)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.RoomsListMessageReceived(roomsList));
	}
	
	protected virtual void RoomPlayerInfosMessageReceivedUiUpdate(List<RoomPlayerInfo> roomPlayerInfos)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.RoomPlayersInfosMessageReceived(roomPlayerInfos));
	}
	

	protected virtual void RoomCantBeJoinedMessageReceivedUiUpdate(string errorMessage)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.RoomCantBeJoinedMessageReceived(errorMessage));
	}

	protected virtual void GoToNextRoundMessageReceivedUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.StartNextRoundReceived(-1));
	}
	
	protected virtual void GameEndedMessageReceivedUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.GameEndedReceived());
	}
	
	protected virtual void StartGameMessageReceivedUiUpdate()
	{
		PlatformDependant.RunOnUiThread(BasePage.StartGameReceived);
	}

	protected virtual void OnlineSettingsCantBeUpdatedMessageReceivedUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.OnlineSettingsCantBeUpdated());
	}

	protected virtual void TimeSettingsCantBeUpdatedMessageReceivedUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.TimeSettingsCantBeUpdated());
	}

	protected virtual void GameSettingsCantBeUpdatedMessageReceivedUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.GameSettingsCantBeUpdated());
	}
	
	protected virtual void TeamCantBeJoinedMessageReceivedUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.TeamCantBeJoined());
	}

	protected virtual void PlayersStateMessageReceivedUiUpdate(SpectateUpdateType spectateUpdateType, bool switchedToNotReady, bool somePlayerStoppedPlay, bool somePlayerEndedGame, bool somePlayerSwitchedFromOrToSpec)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.PlayersStateUpdated(spectateUpdateType, switchedToNotReady, somePlayerStoppedPlay, somePlayerEndedGame, somePlayerSwitchedFromOrToSpec));
	}
	
	protected virtual void TeamsUpdatedMessageReceivedUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.TeamsUpdated());
	}

	protected virtual void NotWhitelistedPlayerMessageReceivedUiUpdate(string errorMessage)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.NotWhitelistedPlayerUiUpdate(errorMessage));
	}

	protected virtual void AlreadyConnectedPlayerMessageReceivedUiUpdate(string playerId)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.AlreadyConnectedPlayerUiUpdate(playerId));
	}

	protected virtual void PlayerConnectionKoMessageReceivedUiUpdate(string playerId)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.PlayerConnectionKoUiUpdate(playerId));
	}

	protected virtual void WrongBattleVersionMessageReceivedUiUpdate(string clientVersion, string serverVersion)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.WrongBattleVersionUiUpdate(clientVersion, serverVersion));
	}

	protected virtual void ConnectionToServerOkMessageReceivedUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.ConnectionToServerOkUiUpdate());
	}

	protected virtual void NewRoomPlayerAddedMessageReceivedUiUpdate(OnlinePlayer player)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.NewRoomPlayerAddedUiUpdate(player));
	}

	protected virtual void PlayerLeftRoomMessageReceivedUiUpdate(OnlinePlayer player, bool amINewRoomMaster)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.PlayerLeftRoomUiUpdate(player, amINewRoomMaster));
	}

	protected virtual void PlayerEnteredInGameRoomUiUpdate(string gameRoomName)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.PlayerEnteredInGameRoom(gameRoomName));
	}
	
	protected virtual void PlayerLeftGameRoomUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.PlayerLeftGameRoom());
	}
	
	protected virtual void AcceptSpectateMessageReceivedUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.AcceptSpectateUiUpdate());
	}

	protected virtual void SpecCurrentWordMessageReceivedUiUpdate(string playerId)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.SpecCurrentWordMessageReceived(playerId));
	}
	
	protected virtual void SpecBestWordMessageReceivedUiUpdate(string playerId)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.SpecBestWordMessageReceived(playerId));
	}
	
	protected virtual void SpecPenaltyTriggeredMessageReceivedUiUpdate(string playerId)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.SpecPenaltyTriggeredMessageReceived(playerId));
	}
	
	protected virtual void TchatMessageReceivedUiUpdate(TchatMessage message)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.TchatMessageReceived(message));
	}

	protected virtual void PersistentGamePlayersInfosMessageReceivedUiUpdate(string? forfeitedPlayerId)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.PersistentGamePlayersInfosMessageReceived(forfeitedPlayerId));
	}

	protected virtual void JoinBackupGameFailedMessageReceivedUiUpdate(string errorMessage)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.JoinBackupGameFailedMessageReceived(errorMessage));
	}

	protected virtual void JoinBackupGameSuccessedMessageReceivedUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.JoinBackupGameSuccessedMessageReceived());
	}

	protected virtual void BackupGameProblemMessageReceivedUiUpdate(string errorMessage)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.BackupGameProblemMessageReceived(errorMessage));
	}

	protected virtual void KeepAliveMessageReceived(Message message)
	{
		// Latency is the current tick time minus the TimeMs carried in the payload; for a stamp of
		// 10000 received back at 10085 it is 85 ms, cast to int.
		if (message.Payload is LatencyPayload payload)
		{
			var latencyMs = (int)(TimeUtils.CurrentTickTimeMillis() - payload.TimeMs);
			PlatformDependant.RunOnUiThread(() => BasePage.LatencyUpdated(latencyMs));
		}
		else
		{
			throw new Exception("Bad LatencyPayload");
		}
	}

	#endregion

	/// <summary>
	/// Clears game state but keeps the room roster, then notifies the page.
	/// </summary>
	protected virtual void NewGameStarting()
	{
		ResetGame();
		NewGameStartingUiUpdate();
	}

	protected virtual void NewGameStartingUiUpdate()
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.NewGameStartingReceived());
	}

	/// <summary>
	/// Ends any game locally: round 0, spectator and persistent infos and round results cleared,
	/// and any running player countdown cancelled.
	/// </summary>
	protected virtual void ResetGame()
	{
		IsGameEnded = false;
		ResetSpecPlayersInfo();
		ResetPersistentGamePlayersInfos();

		lock (GameStateChangeLock)
		{
			ResetGameState(0);
		}

		lock (RoundsResults)
		{
			RoundsResults.Clear();
		}

		ResetPlayerTime();
	}

	protected virtual void ResetPersistentGamePlayersInfos()
	{
		lock (PersistentGamePlayersInfos)
		{
			PersistentGamePlayersInfos.Clear();
		}
	}

	protected void OnlineSettingsRetrieved(Message message)
	{
		if (message.Payload is Bsp payload)
		{
			lock (OnlineSettingsLock)
			{
				var onlineSettings = GetSettingsFromSettingsPayload(payload);
				
				// True only on a change into team play. Example: PlayInTeam false before and true
				// in the new settings gives true; true before and true after gives false. With no
				// previous settings, the new value alone decides.
				var nowPlayInTeam = (Settings == null! || !PlayInTeam) && onlineSettings.PlayInTeam;
				Settings = onlineSettings;
				OnlineSettingsMessageReceivedUiUpdate(nowPlayInTeam);
			}
		}
		else
		{
			Type type = typeof(Bsp);
			throw new Exception("Bad " + type.ToString().Split('.').Last());
		}
	}

	private void GameSettingsRetrieved(Message message)
	{
		if (message.Payload is Gsp payload)
		{
			lock (GameSettingsLock)
			{
				UpdateGameSettings(payload);
				GameSettingsMessageReceivedUiUpdate();
			}
		}
		else
		{
			Type type = typeof(Gsp);
			throw new Exception("Bad " + type.ToString().Split('.').Last());
		}
	}

	/// <summary>
	/// Applied as one assignment group; callers coming from messages hold GameSettingsLock or the
	/// JOIN_ROOM_SUCCESS roster lock.
	/// </summary>
	protected void UpdateGameSettings(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
	{
		this.GameSettings = gameSettings;
		this.IsJokerGame = isJokerGame;
		this.OdsNum = odsNum;
		this.VocLevel = vocLevel;
	}

	protected override void ErrorWhileListeningMessages(Socket socket)
	{
		// After the base handling the client disconnects and asks the page to reset it. The error
		// is shown only if this client had been accepted as a player, that is its id is in
		// ConnectedPlayers.
		base.ErrorWhileListeningMessages(socket);
		DisconnectFromServer();

		BasePage.ResetClient();

		if (ConnectedPlayers.ContainsKey(PlayerId))
		{
			ClientErrorWhileListeningMessagesUiUpdate();
		}
	}

	protected virtual void ClientErrorWhileListeningMessagesUiUpdate()
	{
		if (!IsBeingManuallyDestructed)
		{
			PlatformDependant.RunOnUiThread(BasePage.ClientErrorWhileListeningMessages);
		}
	}

	protected virtual void RoundEndedMessageReceived()
	{
		// The round number is captured before posting, so the UI receives the round that ended
		// even if a next-round message changes it before the UI thread runs.
		var currentRoundNum = CurrentPlayedRoundNum;

		// Only the first end-round notice of a round arms the handshake; repeats just refresh the
		// UI.
		if (!EndRoundInfoReceived)
		{
			EndRoundInfoReceived = true;
			TrySendReadyForNextRoundMessage();
		}

		PlatformDependant.RunOnUiThread(() =>
			RoundEndedMessageReceivedUiUpdate(currentRoundNum));
	}

	protected virtual void RoundEndedMessageReceivedUiUpdate(int currentRoundNum)
	{
		BasePage.RoundEndedMessageReceived(currentRoundNum);
	}

	/// <summary>
	/// Sends only when both the UI and the end-round notice are ready; SetUiReadyForNextRound and
	/// RoundEndedMessageReceived each call this, so whichever comes second triggers the send.
	/// </summary>
	protected virtual void TrySendReadyForNextRoundMessage()
	{
		if (UiReadyForNextRound && EndRoundInfoReceived)
		{
			PlayerReadyForNextRound();
		}
	}

	public void SendTryConnectAsPlayer(bool forceConnection = false)
	{
		SendTryConnectAsPlayer(PlayerId, forceConnection);
	}

	private void SendTryConnectAsPlayer(string playerId, bool forceConnection)
	{
		// forceConnection picks FORCE_CONNECT_AS_PLAYER instead of TRY_CONNECT_AS_PLAYER; the
		// payload comes from the overridable CreateConnectPayload.
		var message = new Message(
			forceConnection ? MessageType.FORCE_CONNECT_AS_PLAYER : MessageType.TRY_CONNECT_AS_PLAYER, playerId,
			CreateConnectPayload(playerId, forceConnection));
		AddMessageToQueue(message);
	}

	/// <summary>
	/// By default the connect payload carries the platform's online mode version, which the server
	/// can answer with WRONG_ONLINE_MODE_VERSION.
	/// </summary>
	protected virtual Payload CreateConnectPayload(string playerId, bool forceConnection) => OnlineModeVersionPayload.Build(BasePage.PlatformDependant.OnlineModeVersion);

	public virtual void SendReadyToStartGame()
	{
		var message = new Message(MessageType.PLAYER_READY_TO_START_GAME, PlayerId, GameRoomIdPayload.Build(GameRoomId));
		AddMessageToQueue(message);
	}

	public void TrySendNotReadyToStartGame()
	{
		// Sent only when no game is running and this client is marked ready, so it cannot undo
		// readiness mid-game.
		if (IsReadyToStartNewGame)
		{
			var message = new Message(MessageType.PLAYER_NOT_READY_TO_START_GAME, PlayerId,
				GameRoomIdPayload.Build(GameRoomId));
			AddMessageToQueue(message);
		}
	}

	protected void AddMessageToQueue(Message message)
	{
		AddMessageToQueue(Socket, message, DEFAULT_SERVER_ID);
	}

	public virtual void PlayerReadyForNextRound()
	{
		// Spectators and players waiting for a new game never report readiness; the message
		// carries the current round number.
		if (!IsSpectatingOrWaitingForNewGame)
		{
			var message = new Message(MessageType.READY_FOR_NEXT_ROUND, PlayerId,
				new RoundNumPayload(GameRoomId, CurrentPlayedRoundNum));
			AddMessageToQueue(message);
		}
	}

	public void InvitePlayerToPlay(params OnlinePlayer[] playersToInvite)
	{
		// Outside a room the page creates one with every invitee. Inside a room only the first
		// element is invited, so the array must then hold at least one player.
		if (!IsInRoom) // Create room
		{
			BasePage.CreateRoom(playersToInvite);
		}
		else
		{
			var playerToInvite = playersToInvite[0];

			var message = new Message(MessageType.INVITE_TO_PLAY, PlayerId,
				new OnlinePlayerPayload(playerToInvite));
			AddMessageToQueue(message);
		}
	}

	public void DeclineInvitation(string inviterPlayerId)
	{
		var message = new Message(MessageType.DECLINE_INVITATION, PlayerId,
			PlayerIdPayload.Build(inviterPlayerId));
		AddMessageToQueue(message);
	}

	public void AcceptInvitation(OnlinePlayer inviterPlayer)
	{
		var message = new Message(MessageType.ACCEPT_INVITATION, PlayerId, CreateOnlinePlayerPayload(inviterPlayer));
		AddMessageToQueue(message);
	}

	protected virtual Payload CreateOnlinePlayerPayload(OnlinePlayer player) => new OnlinePlayerPayload(player);

	public void SubscribeToRoomsListUpdate()
	{
		// Subscription messages carry no payload; the message type alone says what is requested.
		var message = new Message(MessageType.SUBSCRIBE_TO_ROOMS_LIST_UPDATE, PlayerId, null!);
		AddMessageToQueue(message);
	}

	public void UnsubscribeFromRoomsListUpdate()
	{
		var message = new Message(MessageType.UNSUBSCRIBE_FROM_ROOMS_LIST_UPDATE, PlayerId, null!);
		AddMessageToQueue(message);
	}

	public void SubscribeToRoomPlayerInfosListUpdate()
	{
		var message = new Message(MessageType.SUBSCRIBE_TO_ROOM_PLAYER_INFOS_LIST_UPDATE, PlayerId, null!);
		AddMessageToQueue(message);
	}

	public void UnsubscribeFromRoomPlayerInfosListUpdate()
	{
		var message = new Message(MessageType.UNSUBSCRIBE_FROM_ROOM_PLAYER_INFOS_LIST_UPDATE, PlayerId, null!);
		AddMessageToQueue(message);
	}

	public void TryJoinRoom(string roomId, bool asSpectator)
	{
		var message = new Message(MessageType.TRY_JOIN_ROOM, PlayerId, new TryJoinRoomPayload(roomId, asSpectator));
		AddMessageToQueue(message);
	}

	/// <summary>
	/// The persistent game info wins over the room entry, and gray is returned when neither has a
	/// color.
	/// </summary>
	public virtual Color GetPlayerColor(string playerId)
	{
		Color? c = null;

		if (PersistentGamePlayersInfos.ContainsKey(playerId))
		{
			c = PersistentGamePlayersInfos[playerId].Color;
		}
		else if (GameRoomPlayers.ContainsKey(playerId))
		{
			c = GameRoomPlayers[playerId].Color;
		}

		return c ?? Colors.Gray;
	}

	public abstract Color GetSquareTileColor(int lineIndex, int colIndex);
	
	/// <summary>
	/// Indexes by this client's id, so it throws outside a room; IsInTeam checks IsInRoom first.
	/// </summary>
	public string? CurrentTeamId => GameRoomPlayers[PlayerId].TeamId;

	public int MaxHistoryRoundNumToDisplay => CurrentPlayedRoundNum - 1;

	public bool AreThereDisconnectedPlayers => DisconnectedPlayersId.Any();

	/// <summary>
	/// A player counts as disconnected while its persistent game state is LEFT_ROOM;
	/// AreThereDisconnectedPlayers is true if any exists.
	/// </summary>
	public virtual List<string> DisconnectedPlayersId => PersistentGamePlayersInfos.Values
		.Where(playerInfo => playerInfo.PlayerGameState == PlayerGameState.LEFT_ROOM)
		.Select(playerInfo => playerInfo.Id).ToList();

	/// <summary>
	/// UI half of the next-round handshake; see TrySendReadyForNextRoundMessage.
	/// </summary>
	public void SetUiReadyForNextRound()
	{
		UiReadyForNextRound = true;
		TrySendReadyForNextRoundMessage();
	}

	/// <summary>
	/// Spectators and waiting players are ignored, and includingMe false skips this client's own
	/// entry. An empty room, or one with only spectators, yields true.
	/// </summary>
	public bool IsEveryoneReadyToStart(bool includingMe)
	{
		var everyoneReadyToStart = true;

		foreach (var playerEntry in GameRoomPlayers.Values)
		{
			if ((includingMe || !playerEntry.PlayerId.Equals(PlayerId)) && playerEntry.State != PlayerState.READY_TO_PLAY && !playerEntry.IsSpectatingOrWaitingForNewGame)
			{
				everyoneReadyToStart = false;
				break;
			}
		}

		return everyoneReadyToStart;
	}

	public abstract IComparer<OnlinePlayer> BuildSpectateLayoutPlayersComparer();

	public string GetRoomPlayersListText()
	{
		// The master comes first with a master tag; its name gets the // markers only when this
		// client is the master. Other entries follow, with this client's own name wrapped in the
		// same markers. Every id must resolve through GetOnlinePlayerFromId.
		var roomMasterPlayerId = GameRoomHelper.GetRoomMasterPlayerId(GameRoomPlayers, OnlineMode);
		string listText = "Joueurs :\n    " + (IsRoomMaster ? "//" : "") + GetOnlinePlayerFromId(roomMasterPlayerId)!.CompleteName + (IsRoomMaster ? "//" : "") + " (maître)" + (GameRoomPlayers[roomMasterPlayerId].IsSpectating ? " (spec.)" : "");

		foreach (var player in GameRoomPlayers.Values)
		{
			if (!player.IsRoomMaster)
			{
				var isMe = PlayerId.Equals(player.PlayerId);
				listText += "\n    " + (isMe ? "//" : "") + GetOnlinePlayerFromId(player.PlayerId)!.CompleteName + (isMe ? "//" : "") + (player.IsSpectating ? " (spec.)" : "");
			}
		}

		return listText;
	}

	public IOnlinePlayer GetGenericOnlinePlayerFromId(string playerId) => GetOnlinePlayerFromId(playerId)!;

	/// <summary>
	/// Persistent game infos are searched before connected players, so a player who left the server
	/// is still named during a game.
	/// </summary>
	public virtual OnlinePlayer? GetOnlinePlayerFromId(string playerId)
	{
		if (PersistentGamePlayersInfos.ContainsKey(playerId))
		{
			return PersistentGamePlayersInfos[playerId].Player;
		}
		if (ConnectedPlayers.ContainsKey(playerId))
		{
			return ConnectedPlayers[playerId];
		}
		return null;
	}

	/// <summary>
	/// Room players are split by the LEFT and BOTTOM team ids; entries without a team, or with
	/// another id, are left out. An empty team gets a placeholder line wrapped in &amp;&amp;
	/// markers.
	/// </summary>
	public string GetTeamsInfoText()
	{
		List<string> team1Ids = new();
		List<string> team2Ids = new();

		foreach (var roomPlayer in GameRoomPlayers.Values)
		{
			if (roomPlayer.TeamId != null)
			{
				if (roomPlayer.TeamId.Equals(((int)TeamPosition.LEFT).ToString()))
					team1Ids.Add(roomPlayer.PlayerId);
				else if (roomPlayer.TeamId.Equals(((int)TeamPosition.BOTTOM).ToString()))
					team2Ids.Add(roomPlayer.PlayerId);
			}
		}

		var teamsInfoText = "Équipe bleue :";
		if (team1Ids.Any())
			foreach (var id in team1Ids)
			{
				var isMe = PlayerId.Equals(id);
				teamsInfoText += "\n    " + (isMe ? "//" : "") + GetOnlinePlayerFromId(id)!.CompleteName + (isMe ? "//" : "");
			}
		else
			teamsInfoText += "\n    &&Aucun joueur&&";

		teamsInfoText += "\nÉquipe rouge :";
		if (team2Ids.Any())
			foreach (var id in team2Ids)
			{
				var isMe = PlayerId.Equals(id);
				teamsInfoText += "\n    " + (isMe ? "//" : "") + GetOnlinePlayerFromId(id)!.CompleteName + (isMe ? "//" : "");
			}
		else
			teamsInfoText += "\n    &&Aucun joueur&&";

		return teamsInfoText;
	}

	public void TrySendGameEnded()
	{
		// Spectators and waiting players never report the end of their game.
		if (!IsSpectatingOrWaitingForNewGame)
		{
			var message = new Message(MessageType.PLAYER_ENDED_GAME, PlayerId, GameRoomIdPayload.Build(GameRoomId));
			AddMessageToQueue(message);
		}
	}

	/// <summary>
	/// Local game state is reset at once and the leave request is queued after; the roster,
	/// GameRoomId and GameRoomName stay set until ROOM_LEFT reaches RoomLeft, which is why the
	/// message can still carry GameRoomId.
	/// </summary>
	public virtual void LeaveGameRoom()
	{
		ResetSpecPlayersInfo();
		ResetPersistentGamePlayersInfos();
		ResetTchatMessages();
		lock (GameStateChangeLock)
		{
			ResetGameState(0);
		}

		var message = new Message(MessageType.LEAVE_GAME_ROOM, PlayerId, GameRoomIdPayload.Build(GameRoomId));
		AddMessageToQueue(message);
	}

	/// <summary>
	/// Overridable so a mode can broadcast its settings under another message type.
	/// </summary>
	protected virtual MessageType GetSettingsMessageType() => MessageType.SETTINGS;

	public void BroadcastSettings(OnlineGameSettings settings)
	{
		BroadcastSettings((Ogs)settings);
	}

	private void BroadcastSettings(Ogs settings)
	{
		var message = new Message(GetSettingsMessageType(), PlayerId, CreateSettingsPayload(settings));
		AddMessageToQueue(message);
	}

	public void BroadcastGameSettings(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
	{
		var message = new Message(MessageType.GAME_SETTINGS, PlayerId,
			CreateGameSettingsPayload(gameSettings, isJokerGame, odsNum, vocLevel));
		AddMessageToQueue(message);
	}

	public void TryJoinTeam(string teamId)
	{
		// No request is sent when the client is already in that team; CurrentTeamId requires this
		// client to be in the room.
		if (CurrentTeamId == null || !CurrentTeamId.Equals(teamId))
		{
			var message = new Message(MessageType.JOIN_TEAM, PlayerId, new TeamPayload(GameRoomId!, teamId));
			AddMessageToQueue(message);
		}
	}

	public string GetOnlinePlayerStateText(PlayerState? state, bool isGameInProgress)
	{
		// A null state stands for a player who left the room; any state not listed fails
		// NotImplemented and returns null.
		if (state == null)
		{
			return " (a quitté " + BasePage.Connector.TheRoomString + ")";
		}
		else
		{
			switch (state)
			{
				case PlayerState.NOT_READY: return " (en attente...)";
				case PlayerState.READY_TO_PLAY: return isGameInProgress ? "" : " (prêt à jouer)";
				case PlayerState.WAITING_FOR_NEW_GAME: return " (attend la prochaine partie...)";
				case PlayerState.ENDED_GAME: return "";
				case PlayerState.SPECTATING: return " (spectateur)";
				default:
					AssertTool.NotImplemented();
					return null!;
			}
		}
	}

	public void TryBroadcastTchatMessage(string message)
	{
		// Chat is sent only from inside a room; the sender object comes from GetOnlinePlayerFromId
		// and must exist.
		if (IsInRoom)
		{
			var payloadMessage = new Message(MessageType.TCHAT_MESSAGE, PlayerId,
				new TchatMessagePayload(GameRoomId!, GetOnlinePlayerFromId(PlayerId)!, message));
			AddMessageToQueue(payloadMessage);
		}
	}

	public abstract string CanEnterWord { get; }

	public virtual void TrySendSpecCurrentWord(OnlineWord word, SquareMove? currentSquare)
	{
		// Word previews are sent only by active players, and only when someone in the room
		// spectates or waits; best words below skip the spectator check.
		if (!IsSpectatingOrWaitingForNewGame && AreThereSpectators)
		{
			var message = new Message(MessageType.SPEC_CURRENT_WORD_UPDATE, PlayerId,
				new CurrentWordUpdatePayload(GameRoomId, CurrentPlayedRoundNum, word, currentSquare, PlayerId));
			AddMessageToQueue(message);
		}
	}

	public virtual void TrySendSpecBestWord(OnlineWord word, int wordFoundTimeMs)
	{
		if (!IsSpectatingOrWaitingForNewGame)
		{
			var message = new Message(MessageType.SPEC_BEST_WORD_UPDATE, PlayerId, CreateBestWordUpdatePayload(word, wordFoundTimeMs));
			AddMessageToQueue(message);
		}
	}

	private bool AreThereSpectators => GameRoomPlayers.Values.Any(player => player.IsSpectatingOrWaitingForNewGame);

	/// <summary>
	/// Only entries that are ready to play or not ready can be followed; spectators, waiting
	/// players and players who ended the game are excluded.
	/// </summary>
	public IEnumerable<OnlinePlayer> SpectatablePlayers
	{
		get
		{
			List<OnlinePlayer> spectatablePlayers = new();
			
			foreach (var roomPlayer in GameRoomPlayers.Values)
			{
				if (roomPlayer.IsReadyToPlay || roomPlayer.IsNotReady)
				{
					spectatablePlayers.Add(GetOnlinePlayerFromId(roomPlayer.PlayerId)!);
				}
			}

			return spectatablePlayers;
		}
	}

	public bool IsPlayerInRoom(string playerId) => GameRoomPlayers.ContainsKey(playerId);

	public void TrySwitchSpectate(bool askConfirmation)
	{
		// The message type is chosen from IsSpectating when the action runs, which for the dialog
		// path is when Continuer is pressed.
		void Action()
		{
			var message = new Message(IsSpectating ? MessageType.STOP_SPECTATE : MessageType.START_SPECTATE,
				PlayerId, GameRoomIdPayload.Build(GameRoomId));
			AddMessageToQueue(message);
		}

		// A spectator cannot become a player when the player slots are full, and a player cannot
		// become a spectator when the spectator slots are full; both cases show a dialog and send
		// nothing.
		if (IsSpectating && IsGameRoomFullOfPlayers)
		{
			var okDialog = BaseOkDialog.NewInstance(BasePage, "Vous ne pouvez pas passer joueur car il y a déjà le nombre maximum de joueurs dans la partie.", "too_many_players_in_game_dialog");
			BasePage.ShowDialog(okDialog);
			return;
		}

		if (!IsSpectating && IsGameRoomFullOfSpecs)
		{
			var okDialog = BaseOkDialog.NewInstance(BasePage, "Vous ne pouvez pas passer spectateur car il y a déjà le nombre maximum de spectateurs dans la partie.", "too_many_specs_in_game_dialog");
			BasePage.ShowDialog(okDialog);
			return;
		}

		// Confirmation is asked only of an active player during a game, and the text changes when
		// this client is the last active player.
		if (askConfirmation && IsGameInProgress && !IsSpectating && !IsWaitingForNewGame)
		{
			var isLastPlayer = IsLastActivePlayer;
			var textMessage = isLastPlayer
				? "Vous êtes le dernier joueur actif de la partie.\nSi vous passez spectateur, une nouvelle partie sera lancée.\nVoulez-vous continuer ?"
				: "Voulez-vous passer spectateur ?";
			var dialog = SimpleAskDialog.NewInstance(BasePage, textMessage, "ask_sure_to_switch_spectator_dialog");
			dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", null, false);
			dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Continuer",
				Action);
			BasePage.ShowDialog(dialog);
		}
		else
		{
			Action();
		}
	}

	/// <summary>
	/// True when every other room entry spectates or waits, including when this client is alone in
	/// the room.
	/// </summary>
	public bool IsLastActivePlayer => GameRoomPlayers.All(player =>
		player.Key.Equals(PlayerId) || player.Value.IsSpectatingOrWaitingForNewGame);

	/// <summary>
	/// All over an empty roster returns true, so this is also true outside a room.
	/// </summary>
	public bool AreOnlySpectators => GameRoomPlayers.All(player => player.Value.IsSpectating);
	public string? SpecFollowedPlayerId { get; set; }

	/// <summary>
	/// Returns null for a null id or a player with no spectator entry yet.
	/// </summary>
	public BaseSpecPlayerInfo? GetSpecPlayerInfo(string? playerId)
	{
		return playerId != null && SpecPlayersInfo.ContainsKey(playerId) ? SpecPlayersInfo[playerId] : null;
	}

	public BaseSpecPlayerInfo? SpecFollowedPlayerInfo => GetSpecPlayerInfo(SpecFollowedPlayerId);
	public bool IsSpecFollowedPlayer(string playerId) => SpecFollowedPlayerId != null && SpecFollowedPlayerId.Equals(playerId);
	public abstract bool CanDisplayNewTchatMessage(string senderId);

	protected abstract Payload CreateSettingsPayload(Ogs settings);

	protected abstract Gsp CreateGameSettingsPayload(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel);
	protected abstract BestWordPayload CreateBestWordUpdatePayload(OnlineWord word, int wordFoundTimeMs);

	public virtual void AskCreateRoom(string roomName, GameSettings gameSettings, bool isJokerGame, TimeSettings timeSettings, ChronoOptions chronoOptions, int odsNum, VocLevel vocLevel, OnlineGameSettings settings, IEnumerable<OnlinePlayer> playerToInviteIds)
	{
		var message = new Message(MessageType.CREATE_ROOM, PlayerId, CreateCreateRoomPayload(roomName, gameSettings, isJokerGame, (Ts)timeSettings, chronoOptions, odsNum, vocLevel, (Ogs)settings, playerToInviteIds));
		AddMessageToQueue(message);
	}

	protected abstract Payload CreateCreateRoomPayload(string roomName, GameSettings gameSettings, bool isJokerGame, Ts timeSettings, ChronoOptions chronoOptions, int odsNum, VocLevel vocLevel, Ogs settings, IEnumerable<OnlinePlayer> playerToInviteIds);
	public abstract Dictionary<string, float> GetRoundPoints(int roundNum);
	public abstract float GetScore(string playerId, int untilRoundNum = -1);
	public abstract float GetTeamScore(string teamId);

	public void JoinBackupGame(int matchId, bool isDg = false)
	{
		// isDg only selects the message type through the overridable GetJoinBackupGameMessageType.
		var message = new Message(GetJoinBackupGameMessageType(isDg), PlayerId, new MatchIdPayload(matchId));
		AddMessageToQueue(message);
	}

	protected virtual MessageType GetJoinBackupGameMessageType(bool isDg) => MessageType.JOIN_BACKUP_GAME;

	public void SendTimeModified(int seconds)
	{
		// The clock buttons give only the seconds: the clock moved is this player's.
		var message = new Message(MessageType.MODIFY_PLAYER_TIME, PlayerId, new ModifyPlayerTimePayload(GameRoomId, PlayerId, seconds));
		AddMessageToQueue(message);
	}

	public bool IsRennetoServerInMaintenance { get; protected set; }

	public virtual void RetrieveRanking(bool topRanking)
	{
	}

	public virtual string WindowTitleMatchText => GameRoomName;

	public string GetTeamName(string teamId)
	{
		// Only the ids "1" and "2" have names; any other id fails NotImplemented and returns null.
		switch (teamId)
		{
			case "1": return "Bleu";
			case "2": return "Rouge";
			default:
				AssertTool.NotImplemented();
				return null!;
		}
	}

	public IEnumerable<string> GetTeamPlayerIds(string teamId)
	{
		// Collects every room entry whose TeamId equals teamId, spectating or not.
		IList<string> teamMembers = new List<string>();
		
		foreach ((var playerId, GameRoomPlayer? gameRoomPlayer) in GameRoomPlayers)
		{
			if (teamId.Equals(gameRoomPlayer.TeamId))
			{
				teamMembers.Add(playerId);
			}
		}

		return teamMembers;
	}

	public virtual bool IsPlayerPlaying(string playerId)
	{
		// False for ids with no persistent game info, such as players who joined after the game
		// started.
		return PersistentGamePlayersInfos.ContainsKey(playerId) && PersistentGamePlayersInfos[playerId].IsPlaying;
	}

	public BaseRoundResult GetRoundResults(int roundNum)
	{
		// Rounds are keyed from 1 as loaded in HandleJoinRoomPayload; an unknown round yields
		// default.
		return RoundsResults.ContainsKey(roundNum) ? RoundsResults[roundNum] : default!;
	}

	public virtual bool CanStartGameAdditionalCheck(out string errorMessage)
	{
		// Base check always allows starting; modes override it to veto and supply errorMessage.
		errorMessage = null!;
		return true;
	}

	public void BroadcastTimeSettings(TimeSettings timeSettings, ChronoOptions chronoOptions)
	{
		// Both casts and payload building happen here, so a time settings object of another type
		// throws InvalidCastException before anything is queued.
		var message = new Message(MessageType.TIME_SETTINGS, PlayerId, CreateTimeSettingsPayload((Ts)timeSettings, chronoOptions));
		AddMessageToQueue(message);
	}

	protected abstract Payload CreateTimeSettingsPayload(Ts timeSettings, ChronoOptions chronoOptions);
}
