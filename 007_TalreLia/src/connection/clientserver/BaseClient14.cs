/*
 * Routes server messages for one game mode, typed by the mode's online player Op. MessageReceived
 * itself handles the messages whose payloads use the mode's types, plus maintenance and server
 * updates. Any other message goes to the 12-argument base, renamed first through BaseNames when
 * Classic uses its own type for it. Join, start, round and game-end handlers update the shared
 * room players, the Op-typed persistent infos, the round results and the round number, each under
 * its lock. They then reach the current page through PlatformDependant.RunOnUiThread. Outgoing
 * messages from a local or bot client go straight to the in-process server; the rest take the
 * base's socket queue.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using Microsoft.Maui.Graphics;
using Colors = Microsoft.Maui.Graphics.Colors;
using TalreLia.board;
using TalreLia.game;
using TalreLia.notlicencie;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.connection.clientserver;

/// <summary>
/// Older-generation client base that Classic's clients derive from: the 12-argument BaseClient's
/// protocol, but room players' persistent infos and room player infos carry the mode's own online
/// player type (Op), the join and start payloads are the mode's (Jrp, Sgp), and Classic's extra
/// messages are handled. The messages these types change are handled here; every other one goes
/// to the 12-argument base, whose own join/start payload types are never received here.
/// </summary>
public abstract class BaseClient<Ogs, Bsp, Jrp, Ts, Spi, Bwup, Rr, Tsp, Nrp, Sgp, Spip, Gsp, Rpip, Op>
	: BaseClient<Ogs, Bsp, JoinRoomPayload<Rr>, Ts, Spi, Bwup, Rr, Tsp, Nrp, StartGamePayload, Spip, Gsp>, IClient
	where Ogs : OnlineGameSettings where Bsp : SettingsPayload where Jrp : IJoinRoomPayload where Ts : TimeSettings
	where Spi : BaseSpecPlayerInfo where Bwup : BestWordPayload where Rr : BaseRoundResult
	where Tsp : TimeSettingsPayload where Nrp : GoToNextRoundPayload where Sgp : StartGamePayload<Op>
	where Spip : BaseSpecPlayersInfoPayload where Gsp : GameSettingsPayload where Rpip : RoomPlayerInfosPayload<Op>
	where Op : OnlinePlayer
{
	/// <summary>
	/// Nothing is set up here; isLocal, kept by the base, later decides whether AddMessageToQueue
	/// sends in-process or through the socket queue.
	/// </summary>
	protected BaseClient(string clientId, PayloadHelper payloadHelper, bool isLocal = false) : base(clientId, payloadHelper, isLocal)
	{
	}

	// The infos typed with the mode's player hide the base's plain ones, which stay empty here.
	public new ConcurrentDictionary<string, PersistentPlayerInfo<Op>> PersistentGamePlayersInfos { get; } = new();

	// The shared interface reads the infos with plain online players: a copy of the current ones.
	ConcurrentDictionary<string, PersistentPlayerInfo> IClient.PersistentGamePlayersInfos => new(PersistentGamePlayersInfos.ToDictionary(info => info.Key,
		info => new PersistentPlayerInfo(info.Value.Player, info.Value.PlayerGameState, info.Value.TeamId, info.Value.Color, info.Value.TimeMsSpentInCurrentRound)));

	/// <summary>
	/// Spectators are room players with IsSpectating set; the count and list below read the room
	/// data, not the persistent game infos.
	/// </summary>
	public int SpecsCount => GameRoomPlayers.Values.Count(player => player.IsSpectating);
	/// <summary>
	/// Each spectator id goes through GetOnlinePlayerFromId, so its persistent game info is read
	/// first and the base's player data second.
	/// </summary>
	public IEnumerable<Op> SpecsList => GameRoomPlayers.Values.Where(player => player.IsSpectating).Select(player => GetOnlinePlayerFromId(player.PlayerId)!);
	public bool IsPlayerSpectating(string playerId) => GameRoomPlayers.TryGetValue(playerId, out var player) && player.IsSpectating;
	/// <summary>
	/// The first room player id that OnlineBotHelper flags as a bot, or null when the room has
	/// none.
	/// </summary>
	public string? BotOpponent => GameRoomPlayers.Keys.FirstOrDefault(OnlineBotHelper.IsBot);
	// Chat is kept between licenced players: a bot is no player to chat with either way.
	public bool IsAgainstNotLicencie => GameRoomPlayers.Keys.Any(playerId => !playerId.Equals(PlayerId) && !OnlinePlayer.IsPlayerLicencie(playerId) && !OnlineBotHelper.IsBot(playerId));

	// Classic's names for messages the base handles (round, game end, resumed match).
	private static readonly Dictionary<MessageType, MessageType> BaseNames = new()
	{
		{ MessageType.CLASSIC_GO_TO_NEXT_ROUND, MessageType.GO_TO_NEXT_ROUND },
		{ MessageType.CLASSIC_GAME_ENDED_READY_TO_NEW_GAME, MessageType.GAME_ENDED },
		{ MessageType.CONTINUE_BACKUP_MATCH, MessageType.JOIN_BACKUP_GAME_SUCCESS },
		{ MessageType.RETRIEVING_MATCH_FAILED, MessageType.JOIN_BACKUP_GAME_FAILED },
	};

	protected override void MessageReceived(Socket srcSocket, Message message)
	{
		// A payload of the wrong type throws instead of falling through to the base, so a
		// mismatched message stops here.
		switch (message.MessageType)
		{
			// The maintenance handler is empty here; a subclass overrides
			// MaintenanceMessageReceived to act on it.
			case MessageType.MAINTENANCE:
				if (message.Payload is MaintenanceStateChangePayload maintenancePayload) MaintenanceMessageReceived(maintenancePayload);
				else throw new Exception("Bad MaintenanceStateChangePayload");
				break;
			// Only the delay in milliseconds reaches the handler, which is empty unless
			// overridden.
			case MessageType.SERVER_UPDATE:
				if (message.Payload is ServerUpdatePayload serverUpdatePayload) ServerUpdateMessageReceivedUiUpdate(serverUpdatePayload.DelayTimeMs);
				else throw new Exception("Bad ServerUpdatePayload");
				break;
			// The room player list carries Op players, so the base's handler for this type is
			// never reached.
			case MessageType.ROOM_PLAYER_INFOS_LIST:
			{
				if (message.Payload is Rpip payload)
				{
					RoomPlayerInfosMessageReceivedUiUpdate(payload.RoomPlayerInfos);
				}
				else
				{
					throw new Exception("Bad RoomPlayerInfosPayload");
				}

				break;
			}
			// The generic join and Classic's own join type share one handler and one payload type,
			// Jrp.
			case MessageType.JOIN_ROOM_SUCCESS:
			case MessageType.SE_JOINED_CLASSIC_ROOM_SUCCESS:
			{
				if (message.Payload is Jrp payload)
					JoinRoomSuccess(payload);
				else
				{
					Type type = typeof(Jrp);
					// The error names the type's last dotted segment: a type printed as "N.M.Foo"
					// gives "Bad Foo".
					throw new Exception("Bad " + type.ToString().Split('.').Last());
				}

				break;
			}
			// Both start types expect the mode's Sgp payload.
			case MessageType.START_GAME:
			case MessageType.CLASSIC_START_GAME:
			{
				if (message.Payload is Sgp payload)
					lock (GameRoomPlayers)
					{
						// The start is handled under the room players lock, and only while this
						// player's room state is not ENDED_GAME.
						AssertTool.AssertIsTrue(GameRoomPlayers[PlayerId].State != PlayerState.ENDED_GAME);
						StartGame(payload);
					}
				else
				{
					Type type = typeof(Sgp);
					throw new Exception("Bad " + type.ToString().Split('.').Last());
				}

				break;
			}
			// The infos carry Op players and are stored in this class's typed dictionary, never in
			// the base's.
			case MessageType.UPDATE_PERSISTENT_PLAYERS_INFOS:
			{
				if (message.Payload is PersistentGamePlayersInfosPayload<Op> payload)
				{
					UpdatePersistentGamePlayersInfos(payload.PersistentGamePlayersInfos);
				}
				else
				{
					throw new Exception("Bad PersistentGamePlayersInfosPayload");
				}

				break;
			}
			default:
				// A Classic-named message is rebuilt with the base's type and the same id,
				// timestamp, sender and payload: CLASSIC_GO_TO_NEXT_ROUND reaches the base as
				// GO_TO_NEXT_ROUND. Others pass unchanged.
				base.MessageReceived(srcSocket, BaseNames.TryGetValue(message.MessageType, out var baseName)
					? new Message(message.MessageId, message.MessageTimestamp, baseName, message.SenderId, message.Payload) : message);
				break;
		}
	}

	/// <summary>
	/// The order matters: room players and persistent infos come first, then settings, chat, round
	/// number, chrono and round results, spec info and room id. RoomJoined runs last, so an
	/// override sees the whole joined state.
	/// </summary>
	protected void JoinRoomSuccess(Jrp payload)
	{
		lock (GameRoomPlayers)
		{
			lock (GameRoomPlayers)
			{
				UpdateGameRoomPlayers(payload.RoomPlayers);
				// The mode decides which infos the join payload holds, through
				// GetPersistentGamePlayersInfos.
				RefreshPersistentGamePlayersInfos(PersistentGamePlayersInfos, GetPersistentGamePlayersInfos(payload));
			}

			UpdateGameSettings(payload.GameSettings, payload.IsJokerGame, payload.OdsNum, payload.VocLevel);
			HandleJoinRoomTchatMessages(payload);

			// The round number is written under GameStateChangeLock, the lock StartGame holds
			// while it resets the game state.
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
	}

	/// <summary>
	/// Hook for subclasses; empty by default and run after every field of the join is set.
	/// </summary>
	protected virtual void RoomJoined(Jrp joinRoomPayload)
	{
	}

	/// <summary>
	/// IsGameEnded is cleared first. Then the persistent infos come from the payload and the
	/// spectators' data is reset. ResetGameState restarts at round 1 with the current tick time,
	/// and the UI update runs while the same lock is held.
	/// </summary>
	protected virtual void StartGame(Sgp startGamePayload)
	{
		IsGameEnded = false;
		RefreshPersistentGamePlayersInfos(PersistentGamePlayersInfos, startGamePayload.PersistentGamePlayersInfos);
		ResetSpecPlayersInfo();
		lock (GameStateChangeLock)
		{
			ResetGameState(1, TimeUtils.CurrentTickTimeMillis());
			StartGameMessageReceivedUiUpdate();
		}
	}

	/// <summary>
	/// Unlike the next round, the reset passes no time. CurrentPlayedRoundNum is read for the UI
	/// after ResetGameState has run.
	/// </summary>
	protected virtual void GameEndedReceived(Nrp gameEndedPayload, bool? wasMyTurnToPlay)
	{
		IsGameEnded = true;
		ResetSpecPlayersInfo();
		ResetGameState(CurrentPlayedRoundNum + 1);
		GameEndedMessageReceivedUiUpdate(wasMyTurnToPlay, CurrentPlayedRoundNum);
	}

	/// <summary>
	/// Spectators' data is reset for a new round rather than a new game, and the round restarts
	/// with the current tick time.
	/// </summary>
	protected virtual void GoToNextRoundReceived(Nrp goToNextRoundPayload, bool? wasMyTurnToPlay)
	{
		ResetSpecPlayersInfo(forNewRound: true);
		ResetGameState(CurrentPlayedRoundNum + 1, TimeUtils.CurrentTickTimeMillis());
		GoToNextRoundMessageReceivedUiUpdate(wasMyTurnToPlay, CurrentPlayedRoundNum);
	}

	/// <summary>
	/// The base's one-argument form routes here with null: whose turn it was is unknown.
	/// </summary>
	protected override void GameEndedReceived(Nrp gameEndedPayload) => GameEndedReceived(gameEndedPayload, null);

	protected override void GoToNextRoundReceived(Nrp goToNextRoundPayload) => GoToNextRoundReceived(goToNextRoundPayload, null);

	/// <summary>
	/// Each mode gets its persistent infos and round results out of its own join payload;
	/// GetRoundResults may return null, which leaves RoundsResults empty.
	/// </summary>
	protected abstract IEnumerable<PersistentPlayerInfo<Op>> GetPersistentGamePlayersInfos(Jrp joinRoomPayload);
	protected abstract List<Rr> GetRoundResults(Jrp joinRoomPayload);

	/// <summary>
	/// By default the chat is emptied on join; a mode that restores a backlog overrides this.
	/// </summary>
	protected virtual void HandleJoinRoomTchatMessages(Jrp joinRoomPayload)
	{
		ResetTchatMessages();
	}

	protected virtual void UpdateChronoOptions(Jrp joinRoomPayload)
	{
		ChronoOptions = joinRoomPayload.ChronoOptions;
	}

	/// <summary>
	/// RoundsResults is rebuilt under its lock and keyed from 1: a list [r0, r1, r2] is stored as
	/// 1→r0, 2→r1, 3→r2. A key that cannot be added throws.
	/// </summary>
	protected virtual void HandleJoinRoomPayload(Jrp joinRoomPayload)
	{
		UpdateChronoOptions(joinRoomPayload);
		AskingGameFutureState = joinRoomPayload.AskingGameFutureState;
		lock (RoundsResults)
		{
			RoundsResults.Clear();

			var roundsResults = GetRoundResults(joinRoomPayload);
			if (roundsResults != null)
			{
				for (int i = 1; i <= roundsResults.Count; i++)
					if (!RoundsResults.TryAdd(i, roundsResults[i - 1]))
						throw new Exception("RoundResults was not added to RoundsResults");
			}
		}
	}

	protected virtual void JoinRoomHandleSpecInfo(Jrp joinRoomPayload)
	{
	}

	/// <summary>
	/// Clears the typed dictionary that hides the base's, under a lock on it.
	/// </summary>
	protected override void ResetPersistentGamePlayersInfos()
	{
		lock (PersistentGamePlayersInfos)
		{
			PersistentGamePlayersInfos.Clear();
		}
	}

	/// <summary>
	/// The forfeited id starts null and the flags false; the update fills them, and only the
	/// forfeited id and resetScores go on to the UI.
	/// </summary>
	private void UpdatePersistentGamePlayersInfos(IEnumerable<PersistentPlayerInfo<Op>> infos)
	{
		string? forfeitedPlayerId = null;
		var isSomePlayerJustReconnected = false;
		var resetScores = false;
		UpdatePersistentGamePlayersInfos(infos, ref forfeitedPlayerId, ref isSomePlayerJustReconnected, ref resetScores);
		PersistentGamePlayersInfosMessageReceivedUiUpdate(forfeitedPlayerId, resetScores);
	}

	/// <summary>
	/// The default passes the typed dictionary to the base's shared update helper.
	/// </summary>
	protected virtual void UpdatePersistentGamePlayersInfos(IEnumerable<PersistentPlayerInfo<Op>> infos, ref string forfeitedPlayerId, ref bool isSomePlayerJustReconnected, ref bool resetScores)
		=> UpdatePersistentGamePlayersInfos(PersistentGamePlayersInfos, infos, ref forfeitedPlayerId, ref isSomePlayerJustReconnected);

	protected virtual void RoomPlayerInfosMessageReceivedUiUpdate(List<RoomPlayerInfo<Op>> roomPlayerInfos)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.RoomPlayersInfosMessageReceived(roomPlayerInfos));
	}
	
	/// <summary>
	/// The posting and the page call are split so a mode can override only the action run on the UI
	/// thread.
	/// </summary>
	protected virtual void GoToNextRoundMessageReceivedUiUpdate(bool? wasMyTurnToPlay, int currentPlayedRoundNum)
	{
		PlatformDependant.RunOnUiThread(() =>
			GoToNextRoundMessageReceivedUiUpdateAction(wasMyTurnToPlay, currentPlayedRoundNum));
	}

	protected virtual void GoToNextRoundMessageReceivedUiUpdateAction(bool? wasMyTurnToPlay, int currentPlayedRoundNum)
	{
		// The three-argument form, the one Classic's page overrides.
		BasePage.StartNextRoundReceived(-1, false, true);
	}
	
	protected virtual void GameEndedMessageReceivedUiUpdate(bool? wasMyTurnToPlay, int currentPlayedRoundNum)
	{
		PlatformDependant.RunOnUiThread(() =>
			GameEndedMessageReceivedUiUpdateAction(wasMyTurnToPlay, currentPlayedRoundNum));
	}

	protected virtual void GameEndedMessageReceivedUiUpdateAction(bool? wasMyTurnToPlay, int currentPlayedRoundNum)
	{
		// The form Classic's page overrides: the game ends as the message comes.
		BasePage.GameEndedReceived(true);
	}

	/// <summary>
	/// A version mismatch is shown as an online-version mismatch.
	/// </summary>
	protected override void WrongBattleVersionMessageReceivedUiUpdate(string clientVersion, string serverVersion) => WrongOnlineVersionMessageReceivedUiUpdate(clientVersion, serverVersion);

	/// <summary>
	/// No live match room and no info message are known here; the maintenance flag is the client's
	/// current one.
	/// </summary>
	protected override void ConnectionToServerOkMessageReceivedUiUpdate() => ConnectionToServerOkMessageReceivedUiUpdate(null, IsRennetoServerInMaintenance, null);

	// A player who left a started game may come back: the page then waits for the reconnection.
	protected override void PlayerLeftRoomMessageReceivedUiUpdate(OnlinePlayer player, bool amINewRoomMaster) =>
		PlayerLeftRoomMessageReceivedUiUpdate(player, amINewRoomMaster, PersistentGamePlayersInfos.ContainsKey(player.Id));

	/// <summary>
	/// A backup game problem is shown as a backup game error.
	/// </summary>
	protected override void BackupGameProblemMessageReceivedUiUpdate(string errorMessage) => BackupGameErrorMessageReceivedUiUpdate(errorMessage);

	protected virtual void WrongOnlineVersionMessageReceivedUiUpdate(string clientVersion, string serverVersion)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.WrongBattleVersionUiUpdate(clientVersion, serverVersion));
	}

	protected virtual void ConnectionToServerOkMessageReceivedUiUpdate(string liveMatchInProgressRoomId, bool isRennetoServerInMaintenance, string infoMessage)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.ConnectionToServerOkUiUpdate(IsLocal, liveMatchInProgressRoomId, isRennetoServerInMaintenance, infoMessage));
	}

	/// <summary>
	/// startWaitingReconnection defaults to false, and the default UI action ignores it; a mode's
	/// override uses it.
	/// </summary>
	protected virtual void PlayerLeftRoomMessageReceivedUiUpdate(OnlinePlayer player, bool amINewRoomMaster, bool startWaitingReconnection = false)
	{
		PlatformDependant.RunOnUiThread(() =>
			UiThreadPlayerLeftRoom(player, amINewRoomMaster, startWaitingReconnection));
	}

	protected virtual void UiThreadPlayerLeftRoom(OnlinePlayer player, bool amINewRoomMaster, bool startWaitingReconnection)
	{
		BasePage.PlayerLeftRoomUiUpdate(player, amINewRoomMaster);
	}

	protected virtual void PlayerEnteredInGameRoomUiUpdate(string gameRoomName, bool movedToCloneRoom = false)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.PlayerEnteredInGameRoom(gameRoomName, movedToCloneRoom));
	}

	/// <summary>
	/// Only the forfeited player id reaches the page.
	/// </summary>
	protected virtual void PersistentGamePlayersInfosMessageReceivedUiUpdate(string? forfeitedPlayerId, bool resetScores)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.PersistentGamePlayersInfosMessageReceived(forfeitedPlayerId));
	}

	protected virtual void BackupGameErrorMessageReceivedUiUpdate(string errorMessage)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.BackupGameProblemMessageReceived(errorMessage));
	}

	/// <summary>
	/// Both flags are set from the server's answer in ConnectPlayer.
	/// </summary>
	public bool IsMatchEnabled { get; protected set; }
	public bool IsRankedMatchEnabled { get; protected set; }

	/// <summary>
	/// The server accepted the player: the connected players and the server's state are taken from its answer.
	/// </summary>
	protected virtual void ConnectPlayer(IEnumerable<Op> players, string liveMatchInProgressRoomId, bool isMatchEnabled, bool isRankedMatchEnabled,
		bool isRennetoServerInMaintenance, string infoMessage)
	{
		// The players, flags and keep-alive start happen under the connected players lock, and the
		// UI hears of the connection last.
		lock (ConnectedPlayers)
		{
			UpdateConnectedPlayers(players);
			IsMatchEnabled = isMatchEnabled;
			IsRankedMatchEnabled = isRankedMatchEnabled;
			IsRennetoServerInMaintenance = isRennetoServerInMaintenance;
			// Keep-alive messages run on a pool task, and only for a remote client when the
			// connector asks for them.
			if (BasePage.Connector.SendKeepAliveMessages && !IsLocal) Task.Run(StartSendingKeepAliveMessages);

			ConnectionToServerOkMessageReceivedUiUpdate(liveMatchInProgressRoomId, isRennetoServerInMaintenance, infoMessage);
		}
	}

	protected virtual void MaintenanceMessageReceived(MaintenanceStateChangePayload payload)
	{
	}

	protected virtual void MaintenanceStateChangeMessageReceivedUiUpdate(bool isRennetoServerInMaintenance)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.MaintenanceStateChangeMessageReceived(isRennetoServerInMaintenance));
	}

	protected virtual void ServerUpdateMessageReceivedUiUpdate(int timeDelayMs)
	{
	}

	protected virtual void StartGameProblemMessageReceivedUiUpdate(string errorMessage)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.RoomErrorMessageReceived(errorMessage));
	}

	protected virtual void TchatBackupReceivedUiUpdate()
	{
	}

	protected virtual void DrawnLettersReceivedUiUpdate(string playerId)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.DrawnLettersReceived(playerId));
	}

	protected virtual void CancelPreviousRoundMessageReceivedUiUpdate(Rr cancelledRoundResult)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.CancelPreviousRoundMessageReceived(cancelledRoundResult));
	}

	protected virtual void InvitationDgDeclinedMessageReceivedUiUpdate(bool isInMatch, string opponentName, bool toInviter)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.InvitationDgDeclinedMessageReceived(isInMatch, opponentName, toInviter));
	}

	protected virtual void InvitationDgAcceptedMessageReceivedUiUpdate(bool isInMatch, int matchId, bool didIAccept, string opponentName)
	{
		PlatformDependant.RunOnUiThread(() =>
			BasePage.InvitationDgAcceptedMessageReceived(isInMatch, matchId, didIAccept, opponentName));
	}

	/// <summary>
	/// The server a local client (a training game) or a bot sends to, in-process.
	/// </summary>
	protected virtual IServer LocalDstServer => BasePage.Connector.LocalServer!;

	/// <summary>
	/// A local client or a bot sends nothing over a socket. The message is cloned through
	/// PayloadHelper and handed straight to LocalDstServer, which must be a MessagesHandler or the
	/// cast throws InvalidCastException.
	/// </summary>
	protected override void AddMessageToQueue(Socket socket, Message message, string dstId)
	{
		if (IsLocal || OnlineBotHelper.IsBot(PlayerId))
		{
			((MessagesHandler)LocalDstServer).LocalMessageReceived(CloneMessage(message, PayloadHelper));
		}
		else
		{
			base.AddMessageToQueue(socket, message, dstId);
		}
	}

	public virtual void StoreLastReadTchatTimestamp()
	{
	}

	/// <summary>
	/// No read timestamp is stored by default, so null is returned.
	/// </summary>
	public virtual DateTime? GetLastReadTchatTimestamp() => null;

	/// <summary>
	/// An Op player is sent wrapped in the mode's own OnlinePlayerPayload&lt;Op&gt;.
	/// </summary>
	protected virtual Payload CreateOnlinePlayerPayload(Op player) => new OnlinePlayerPayload<Op>(player);

	// The connected players list holds plain players: those are sent as such, the server reads their id alike.
	protected override Payload CreateOnlinePlayerPayload(OnlinePlayer player) => player is Op op ? CreateOnlinePlayerPayload(op) : base.CreateOnlinePlayerPayload(player);

	protected override Payload CreateConnectPayload(string playerId, bool forceConnection)
	{
		// A licence number is all digits; anyone else gives the name stored for the account.
		var version = BasePage.PlatformDependant.OnlineModeVersion;
		// IsPlayerLicencie on the id picks the payload; both carry the platform's online mode
		// version and forceConnection.
		return OnlinePlayer.IsPlayerLicencie(playerId) ? new ConnectAsLicenciePayload(version, null, null, forceConnection)
			: new ConnectAsNotLicenciePayload(version, null, null, forceConnection, AccountInfo.StoredNotLicencieFirstName, AccountInfo.StoredNotLicencieLastName);
	}

	/// <summary>
	/// The parameterless form passes no chosen hand letters; the default overload ignores them and
	/// sends the base's ready message.
	/// </summary>
	public override void SendReadyToStartGame() => SendReadyToStartGame(null);

	public virtual void SendReadyToStartGame(HandLetters? chosenHandLetters = null) => base.SendReadyToStartGame();

	/// <summary>
	/// The persistent info's color wins, with gray when that color is null; a player without info
	/// gets the base's color.
	/// </summary>
	public override Color GetPlayerColor(string playerId) =>
		// Game infos take priority over room data for the color, as in the base.
		PersistentGamePlayersInfos.TryGetValue(playerId, out var info) ? info.Color ?? Colors.Gray : base.GetPlayerColor(playerId);

	public abstract Color? GetSquareTileColor(int lineIndex, int colIndex, int replayRoundNum = 0);
	/// <summary>
	/// The base's two-index form asks for round 0, the current game.
	/// </summary>
	public override Color GetSquareTileColor(int lineIndex, int colIndex) => GetSquareTileColor(lineIndex, colIndex, 0)!;

	/// <summary>
	/// Only players with a persistent game info whose state is LEFT_ROOM count as disconnected.
	/// </summary>
	public override List<string> DisconnectedPlayersId => PersistentGamePlayersInfos.Values
		.Where(playerInfo => playerInfo.PlayerGameState == PlayerGameState.LEFT_ROOM)
		.Select(playerInfo => playerInfo.Id).ToList();

	/// <summary>
	/// The persistent info's player comes first. Otherwise the base's player is cast with as,
	/// giving null when it is not an Op.
	/// </summary>
	public override Op? GetOnlinePlayerFromId(string playerId) =>
		PersistentGamePlayersInfos.TryGetValue(playerId, out var info) ? info.Player : base.GetOnlinePlayerFromId(playerId) as Op;

	/// <summary>
	/// A player with no persistent info is never counted as playing.
	/// </summary>
	public override bool IsPlayerPlaying(string playerId) => PersistentGamePlayersInfos.TryGetValue(playerId, out var info) && info.IsPlaying;

	/// <summary>
	/// The base's form adds no bot level and no delayed game.
	/// </summary>
	public override void AskCreateRoom(string roomName, GameSettings gameSettings, bool isJokerGame, TimeSettings timeSettings, ChronoOptions chronoOptions, int odsNum, VocLevel vocLevel, OnlineGameSettings settings, IEnumerable<OnlinePlayer> playerToInviteIds)
		=> AskCreateRoom(roomName, gameSettings, isJokerGame, timeSettings, chronoOptions, odsNum, vocLevel, settings, playerToInviteIds, 0, false);

	public virtual void AskCreateRoom(string roomName, GameSettings gameSettings, bool isJokerGame, TimeSettings timeSettings, ChronoOptions chronoOptions, int odsNum, VocLevel vocLevel, OnlineGameSettings settings,
		IEnumerable<IOnlinePlayer> playerToInviteIds, int botLevel = 0, bool isDelayedGame = false)
	{
		// The time settings, online settings and each invitee are cast to the mode's types; one of
		// another type throws InvalidCastException.
		var message = new Message(GetCreateRoomMessageType(isDelayedGame), PlayerId, CreateCreateRoomPayload(roomName, gameSettings, isJokerGame, (Ts)timeSettings, chronoOptions, odsNum, vocLevel, (Ogs)settings,
			playerToInviteIds.Select(player => (Op)player), botLevel, isDelayedGame));
		AddMessageToQueue(message);
	}

	/// <summary>
	/// The default ignores isDelayedGame and always asks CREATE_ROOM; a mode that creates delayed
	/// games overrides it.
	/// </summary>
	protected virtual MessageType GetCreateRoomMessageType(bool isDelayedGame) => MessageType.CREATE_ROOM;

	protected abstract Payload CreateCreateRoomPayload(string roomName, GameSettings gameSettings, bool isJokerGame, Ts timeSettings, ChronoOptions chronoOptions, int odsNum, VocLevel vocLevel, Ogs settings,
		IEnumerable<Op> playerToInviteIds, int botLevel = 0, bool isDelayedGame = false);

	// Only the base's AskCreateRoom, overridden above, builds this payload.
	protected override Payload CreateCreateRoomPayload(string roomName, GameSettings gameSettings, bool isJokerGame, Ts timeSettings, ChronoOptions chronoOptions, int odsNum, VocLevel vocLevel, Ogs settings, IEnumerable<OnlinePlayer> playerToInviteIds)
		=> CreateCreateRoomPayload(roomName, gameSettings, isJokerGame, timeSettings, chronoOptions, odsNum, vocLevel, settings, playerToInviteIds.Cast<Op>(), 0, false);

	// Classic's server reopens a match on PLAYER_RETRIEVE_MATCH and a delayed game on ENTER_DELAYED_GAME.
	protected override MessageType GetJoinBackupGameMessageType(bool isDg) => isDg ? MessageType.ENTER_DELAYED_GAME : MessageType.PLAYER_RETRIEVE_MATCH;
}
