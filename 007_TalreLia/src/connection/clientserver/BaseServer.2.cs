/*
 * Runs the server side of an online game mode. When not local, it binds a TCP socket on every IPv4
 * interface and accepts clients on a background task. In local mode there is no socket, and
 * messages for the local client or for bots go to them in memory. MessageReceived sorts each
 * incoming message by its payload type and message type, then hands it to the connection, room
 * creation, join and leave, invitation, settings or subscription code. The shared state is two
 * dictionaries, connected players by id and rooms by room id; a player's room is found by scanning
 * every room's Players, never stored on the player. After most membership changes the room list
 * and the player-info list are sent again to subscribers, and subclasses fill in rooms, players
 * and connection completion through abstract members.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using TalreLia.security;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using static TalreLia.utils.Logger;
using TalreLia.dialogs;

namespace TalreLia.connection.clientserver
{
    /// <summary>
    /// The type parameters tie one game mode together: the room type, its settings, and the payload
    /// and player types it exchanges. The constraint Crp : CreateRoomPayload&lt;Op&gt; is what lets
    /// a creation payload carry the Op players to invite.
    /// </summary>
    public abstract class BaseServer<Gr, Gs, Bwup, Crp, Sp, Gsp, Op> : MessagesHandler, IServer where Gr : IGameRoom where Gs : OnlineGameSettings where Bwup : BestWordPayload where Crp : CreateRoomPayload<Op> where Sp : SettingsPayload where Gsp : GameSettingsPayload where Op : OnlinePlayer
    {
        public int Port { get; }
        /// <summary>
        /// Stays null in local mode and after a failed Bind, and Destroy closes it through a null
        /// check. IsSocketNotNull and IsOnline are both read straight from it.
        /// </summary>
        private Socket ServerSocket { get; }
        /// <summary>
        /// Keyed by player id. Join, invitation acceptance and connection success lock on this
        /// object, so their sequences of check then add cannot interleave with each other. Other
        /// readers rely only on the concurrent dictionary.
        /// </summary>
        protected ConcurrentDictionary<string, ServerPlayerInfo<Op>> ServerConnectedPlayers { get; }
        /// <summary>
        /// Keyed by RoomId. A room leaves it when TryRemovePlayer returns false for a leaving
        /// player, or when TryCleanRooms finds that IsStillPlayers is false.
        /// </summary>
        protected ConcurrentDictionary<string, Gr> GameRooms { get; }
        /// <summary>
        /// Set to true before a deliberate shutdown. ErrorWhileListeningIncomingConnections then
        /// skips its UI error notice when the accept loop fails during teardown.
        /// </summary>
        public bool IsBeingManuallyDestructed { get; set; }

        public bool IsSocketNotNull => ServerSocket != null;

        public bool IsOnline => IsSocketNotNull;

        /// <summary>
        /// Keyed by bot id. AddMessageToQueue looks recipients up here, so every bot that receives
        /// messages must be registered before anything is sent to it.
        /// </summary>
        protected ConcurrentDictionary<string, IBotClient> BotClients { get; }
        /// <summary>
        /// Serializes player lookups in the licence database, both the first attempt and the retry
        /// after a database refresh.
        /// </summary>
        protected object RetrievePlayerInfoLock { get; } = new object();
        protected object LastConnectionTimestampLock { get; } = new object();

        /// <summary>
        /// Holds the tick time at which the update countdown began. Zero means no countdown, which
        /// is what IsUpdateProcedureStarted and ComputeServerUpdateLeftTime test for.
        /// </summary>
        private long ServerUpdateProcedureStartTime { get; set; }

        public bool IsUpdateProcedureStarted => ServerUpdateProcedureStartTime > 0;

        public bool IsMatchEnabled { get; set; }
        public bool IsRankedMatchEnabled { get; set; }
        public bool IsRennetoServerInMaintenance { get; set; }
        public DateTime? RennetoServerMaintenanceStartTime { get; set; }

        /// <summary>
        /// True while a background refresh of the licence database runs. A licensed connection that
        /// arrives during it waits 3 seconds once before giving up.
        /// </summary>
        private bool UpdatingLicenciesDatabase { get; set; }

        public abstract bool EnableRennetoServerBackup { get; }

        /// <summary>
        /// The three dictionaries are created first, so message handling that starts once the
        /// accept task runs never sees them as null.
        /// </summary>
        protected BaseServer(int port, PayloadHelper payloadHelper, bool isLocal, bool isMatchEnabled, bool isRankedMatchEnabled, bool isRennetoServerInMaintenance) : base(payloadHelper, isLocal)
        {
            ServerConnectedPlayers = new ConcurrentDictionary<string, ServerPlayerInfo<Op>>();
            GameRooms = new ConcurrentDictionary<string, Gr>();
            BotClients = new ConcurrentDictionary<string, IBotClient>();

            IsMatchEnabled = isMatchEnabled;
            IsRankedMatchEnabled = isRankedMatchEnabled;
            IsRennetoServerInMaintenance = isRennetoServerInMaintenance;
            RennetoServerMaintenanceStartTime = null;

            // A local server creates no socket at all, so Port keeps its default and IsOnline
            // reports false.
            if (!isLocal)
            {
                Port = port;
                ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Any, Port);
                try
                {
                    // Bind must succeed before the accept loop starts. Listen and Accept run
                    // inside the task, so their failures are logged there and not caught here.
                    ServerSocket.Bind(ipEndPoint);
                    Task.Run(StartListeningIncomingConnections);
                }
                catch (Exception e)
                {
                    // On a Bind failure the socket is dropped, so the server counts as offline
                    // while the dictionaries stay usable.
                    ServerSocket = null;
                    Log("Problem while creating server: " + e);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool task for the whole life of the server. Each accepted socket is
        /// handed to StartListening from the base handler, and the loop then returns to Accept.
        /// </summary>
        private void StartListeningIncomingConnections()
        {
            try
            {
                // The backlog of 10 limits how many connections can wait to be accepted. Accept
                // blocks this task until a client arrives.
                ServerSocket.Listen(10);
                try
                {
                    // The loop has no exit condition. It ends only when Accept throws, which is
                    // also what happens once the listening socket is closed.
                    while (true)
                    {
                        Log("Listening incoming connections...");
                        Socket newClientSocket = ServerSocket.Accept();
                        StartListening(newClientSocket);
                    }
                }
                catch (Exception e)
                {
                    Log("Server closed: " + e);
                    // Any failure of Accept tears the whole server down, including a failure
                    // caused by a deliberate close.
                    ErrorWhileListeningIncomingConnections();
                }
            }
            catch (Exception e)
            {
                Log("Problem while listening incoming connections: " + e);
            }
        }

        /// <summary>
        /// Called on the accept task. The error page call is marshalled to the UI thread, and it is
        /// skipped when the shutdown was deliberate.
        /// </summary>
        private void ErrorWhileListeningIncomingConnections()
        {
            Log("Destroying server after socket error");
            BasePage.Connector.DestroyServer();
            if (!IsBeingManuallyDestructed)
            {
                PlatformDependant.RunOnUiThread(() => { BasePage.ServerErrorWhileListeningIncomingConnections(); });
            }
        }

        /// <summary>
        /// Logs the traffic totals once a day at 06:00 local time. After each log the method
        /// schedules the next one with the same token, so cancelling that token stops the chain.
        /// </summary>
        private void ScheduleDataBytesLog(CancellationTokenSource token)
        {
            DateTime now = DateTime.Now;
            // The target is 06:00 today, moved to tomorrow once it has passed. At 07:30 that gives
            // tomorrow 06:00, a delay of 22.5 hours or 81,000,000 ms; at 05:00 the delay is one
            // hour.
            DateTime midnight = new DateTime(now.Year, now.Month, now.Day, 6, 0, 0, 0);
            if (now > midnight)
            {
                midnight = midnight.AddDays(1);
            }
            TimeSpan untilTomorrow = midnight - DateTime.Now;
            // The delay is always under 24 hours, which is 86,400,000 ms, so the cast to int stays
            // below int.MaxValue of 2,147,483,647.
            DelayTool.DelayAction((int)untilTomorrow.TotalMilliseconds, () =>
            {
                LogDataBytes();
                ScheduleDataBytesLog(token);
            }, token);
        }

        private void LogDataBytes()
        {
            // Both counters are divided by 1000 to report kilo-units under the label "ko".
            Log("Total bytes sent : " + (TotalBytesSent / 1000) + " ko\n" + "Total bytes received : " + (TotalBytesReceived / 1000) + " ko");
        }

        protected abstract List<string> GetBaseRoomNames { get; }
        /// <summary>
        /// Starts from the base names and removes each name that an existing room already uses,
        /// then picks one of the remaining names at random. It returns null when every name is
        /// taken. Removing names changes the list that GetBaseRoomNames returned, so that getter
        /// must hand back a new list on each call, or the removed names would stay gone for later
        /// calls.
        /// </summary>
        protected string PickRandomUnusedRoomName
        {
            get
            {
                List<string> baseRoomNames = GetBaseRoomNames;
                foreach (Gr room in GameRooms.Values)
                {
                    // List.Remove drops only the first occurrence of a name. A name that appears
                    // twice in the base list can therefore still be offered while one room uses
                    // it.
                    baseRoomNames.Remove(room.RoomName);
                }
                return !baseRoomNames.Any() ? null : baseRoomNames[ThreadSafeRandom.GetInt(0, baseRoomNames.Count - 1)];
            }
        }

        protected abstract void TryMakeBotJoin(int botLevel);

        /// <summary>
        /// Stores the new flags and sends them to every connected player. The maintenance start
        /// time is stored but not sent.
        /// </summary>
        public void MaintenanceStateChanged(bool isMatchEnabled, bool isRankedMatchEnabled, bool isRennetoServerInMaintenance, DateTime? rennetoServerMaintenanceStartTime)
        {
            IsMatchEnabled = isMatchEnabled;
            IsRankedMatchEnabled = isRankedMatchEnabled;
            IsRennetoServerInMaintenance = isRennetoServerInMaintenance;
            RennetoServerMaintenanceStartTime = rennetoServerMaintenanceStartTime;

            // Clients see ranked matches as enabled only when they are enabled and Renneto is not
            // in maintenance. For example, ranked true with maintenance true is sent as false.
            bool isWhoileRankedMatchEnabled = IsRankedMatchEnabled && !IsRennetoServerInMaintenance;
            Message message = new Message(MessageType.MAINTENANCE, Id, new MaintenanceStateChangePayload(isMatchEnabled, isWhoileRankedMatchEnabled, isRennetoServerInMaintenance));
            // The Select is lazy, so the player ids are read from the dictionary while
            // TrySendMessage iterates them.
            IEnumerable<string> playerIds = ServerConnectedPlayers.Values.Select(playerInfo => playerInfo.Player.Id);
            TrySendMessage(message, playerIds);
        }

        /// <summary>
        /// Passes the converted settings to the room, which decides whether this sender may change
        /// them. An unknown room id throws, and the exception leaves MessageReceived for its
        /// caller.
        /// </summary>
        protected void SettingsMessageReceived(string senderId, Sp settingsPayload)
        {
            string gameRoomId = settingsPayload.GameRoomId;
            if (GameRooms.TryGetValue(gameRoomId, out Gr gameRoom))
            {
                gameRoom.TryUpdateSettings(this, senderId, GetSettingsFromSettingsPayload(settingsPayload));
            }

            else
            {
                throw new Exception("GameRooms should contain gameRoomId");
            }
        }

        protected abstract void TimeSettingsReceived(Message message);
        protected abstract Gs GetSettingsFromSettingsPayload(Sp settingsPayload);

        protected abstract VocLevel GetVocLevel(Gsp gameSettingsPayload);

        /// <summary>
        /// A player's room (bot level 0) keeps the requested name, or a random unused base name
        /// when none was given, which can be null if all are taken. A bot game (level above 0) uses
        /// the bot helper's room name.
        /// </summary>
        private string GetRoomName(string givenRoomName, int botLevel)
        {
            return botLevel == 0 ? givenRoomName ?? PickRandomUnusedRoomName : OnlineBotHelper.GetBotRoomName(IsLocal, botLevel);
        }

        protected abstract RoomPlayerInfo<Op> InstantiateRoomPlayerInfo(OnlinePlayer player, string roomId, string roomName, bool isPlayingGame, bool isRoomPublic, bool isRoomFullOfPlayers, bool isRoomFullOfSpecs, IEnumerable<string> persistentGamePlayerIds, bool isDelayedGame);

        /// <summary>
        /// Messages every mode shares: log-in, keep-alive, lists, room creation, joining and leaving.
        /// </summary>
        protected override void MessageReceived(Socket srcSocket, Message message)
        {
            // Every message from a connected sender counts as activity before dispatch. Senders
            // that are not connected yet, such as connection attempts, make this a no-op.
            UpdateLastActivityTime(message.SenderId);
            switch (message.Payload)
            {
                // A connection request from a sender that fails the licence check must carry a
                // ConnectAsNotLicenciePayload, or the cast below throws InvalidCastException.
                case ConnectAsLicenciePayload connectPayload when message.MessageType == MessageType.TRY_CONNECT_AS_PLAYER || message.MessageType == MessageType.FORCE_CONNECT_AS_PLAYER:
                    // A licence number is all digits; anyone else connects under a name.
                    if (OnlinePlayer.IsPlayerLicencie(message.SenderId) || "local_player".Equals(message.SenderId) || OnlineBotHelper.IsBot(message.SenderId))
                        TryConnectAsLicencie(srcSocket, message.SenderId, connectPayload);
                    else
                        TryConnectAsNotLicencie(srcSocket, message.SenderId, (ConnectAsNotLicenciePayload)connectPayload);
                    break;
                // The latency payload comes back to its sender unchanged, inside a new keep-alive
                // message from the server.
                case LatencyPayload latencyPayload when message.MessageType == MessageType.KEEP_ALIVE:
                    TrySendMessage(message.SenderId, new Message(MessageType.KEEP_ALIVE, Id, latencyPayload));
                    break;
                // Creation is accepted only from connected senders, and it matches on payload type
                // alone, whatever the message type. creatorInfo is only assigned when the guard
                // succeeds.
                case Crp crp when IsPlayerConnectedToServer(message.SenderId, out ServerPlayerInfo<Op> creatorInfo):
                    // Creating a room while already in one is treated as a protocol error, and the
                    // exception propagates.
                    if (IsInRoom(message.SenderId)) throw new Exception("Player should not be in a room yet");
                    var roomName = GetRoomName(crp.RoomName, crp.BotLevel);
                    // A null room name gives the no-name error without building a room. Otherwise
                    // HandleGameRoomCreation returns null on success or the text to show the
                    // creator.
                    var errorMessage = roomName == null ? "Aucun nom de salle n'est disponible." : HandleGameRoomCreation(CreateGameRoom(crp, roomName), creatorInfo);
                    if (errorMessage != null)
                        SendRoomCreationFailureMessage(message.SenderId, errorMessage);
                    else
                    {
                        // Invitations go out only after the room exists and holds its creator,
                        // because InviteToPlay throws when the inviter is in no room. A null
                        // invite list is treated as empty.
                        foreach (var invitedPlayer in crp.PlayersToInvite ?? Enumerable.Empty<Op>())
                            InviteToPlay(message.SenderId, invitedPlayer);
                        // A player's game against a bot: the bot logs in and joins the room named after it.
                        if (crp.BotLevel > 0 && !OnlineBotHelper.IsBot(message.SenderId))
                            TryMakeBotJoin(crp.BotLevel);
                    }
                    break;
                // Chat for a room id that is not in GameRooms is dropped without a reply.
                case TchatMessagePayload tchatPayload when message.MessageType == MessageType.TCHAT_MESSAGE:
                    if (GameRooms.TryGetValue(tchatPayload.GameRoomId, out Gr tchatRoom))
                        tchatRoom.BroadcastTchatMessage(this, tchatPayload);
                    break;
                case TryJoinRoomPayload joinPayload when message.MessageType == MessageType.TRY_JOIN_ROOM:
                    TryJoinRoom(message.SenderId, joinPayload.GameRoomId, joinPayload.AsSpectator);
                    break;
                // The room master's changes in the start dialog of a room.
                case Sp settingsPayload when message.MessageType == MessageType.SETTINGS:
                    SettingsMessageReceived(message.SenderId, settingsPayload);
                    break;
                // Type patterns never match null, so this case takes any non-null payload of a
                // time-settings message. Messages with a null payload, such as the subscription
                // toggles, fall through to default.
                case Payload when message.MessageType == MessageType.TIME_SETTINGS:
                    TimeSettingsReceived(message);
                    break;
                // Updates for an unknown room are dropped silently. The vocabulary level is
                // extracted by the subclass.
                case Gsp gameSettingsPayload when message.MessageType == MessageType.GAME_SETTINGS:
                    if (GameRooms.TryGetValue(gameSettingsPayload.GameRoomId, out Gr settingsRoom))
                        settingsRoom.TryUpdateGameSettings(this, message.SenderId, gameSettingsPayload.GameSettings, gameSettingsPayload.IsJokerGame, gameSettingsPayload.OdsNum, GetVocLevel(gameSettingsPayload));
                    break;
                // An invitation sent from inside a match, and the invited player's answer.
                case OnlinePlayerPayload invitePayload when message.MessageType == MessageType.INVITE_TO_PLAY:
                    // The invited player must be connected, and it is the server's own Op instance
                    // from ServerConnectedPlayers that is passed on, not the player object the
                    // client sent.
                    if (IsPlayerConnectedToServer(invitePayload.Player.Id, out ServerPlayerInfo<Op> invitedInfo))
                        InviteToPlay(message.SenderId, invitedInfo.Player);
                    break;
                case OnlinePlayerPayload acceptPayload when message.MessageType == MessageType.ACCEPT_INVITATION:
                    // Here the payload player is the inviter, and the sender is the one accepting.
                    AcceptInvitation(message.SenderId, acceptPayload.Player.Id);
                    break;
                // The payload id is the inviter. The decline is forwarded to the inviter only
                // while the inviter is still in a room and the decliner is still connected.
                case PlayerIdPayload declinePayload when message.MessageType == MessageType.DECLINE_INVITATION:
                    if (IsInRoom(declinePayload.PlayerId) && IsPlayerConnectedToServer(message.SenderId, out ServerPlayerInfo<Op> declinerInfo))
                        SendInvitationDeclinedMessage(declinerInfo.Player, declinePayload.PlayerId);
                    break;
                case GameRoomIdPayload leavePayload when message.MessageType == MessageType.LEAVE_GAME_ROOM:
                    // The player leaves only if the room id in the request is the player's current
                    // room, so a stale or mismatched leave request does nothing.
                    if (IsPlayerConnectedToServer(message.SenderId, out ServerPlayerInfo<Op> leavingInfo) && leavePayload.GameRoomId.Equals(GetRoomId(message.SenderId)))
                    {
                        // This removes the player from every room that lists them and sends both
                        // lists again. The confirmation below goes only to the leaver.
                        RemovePlayerFromGameRoom(leavingInfo);
                        SendPlayerLeftRoomMessage(message.SenderId, leavePayload.GameRoomId);
                    }
                    break;
                // Here come the subscription toggles and any combination of payload and message
                // type that no case above matched. Senders that are not connected are ignored.
                default:
                    if (IsPlayerConnectedToServer(message.SenderId, out ServerPlayerInfo<Op> subscriberInfo))
                    {
                        if (message.MessageType == MessageType.SUBSCRIBE_TO_ROOMS_LIST_UPDATE || message.MessageType == MessageType.UNSUBSCRIBE_FROM_ROOMS_LIST_UPDATE)
                        {
                            // Subscribing sends an immediate snapshot to this sender alone, so the
                            // sender does not wait for the next change. Unsubscribing only clears
                            // the flag.
                            subscriberInfo.IsSubscribedToRoomsListUpdate = message.MessageType == MessageType.SUBSCRIBE_TO_ROOMS_LIST_UPDATE;
                            if (subscriberInfo.IsSubscribedToRoomsListUpdate) RoomsListUpdated(message.SenderId);
                        }
                        else if (message.MessageType == MessageType.SUBSCRIBE_TO_ROOM_PLAYER_INFOS_LIST_UPDATE || message.MessageType == MessageType.UNSUBSCRIBE_FROM_ROOM_PLAYER_INFOS_LIST_UPDATE)
                        {
                            subscriberInfo.IsSubscribedToRoomPlayerInfosListUpdate = message.MessageType == MessageType.SUBSCRIBE_TO_ROOM_PLAYER_INFOS_LIST_UPDATE;
                            if (subscriberInfo.IsSubscribedToRoomPlayerInfosListUpdate) RoomPlayerInfosUpdated(message.SenderId);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Routes by destination: bots first, then the local client when the server is local, and
        /// otherwise the socket send queue of the base class. Both in-memory paths receive the
        /// result of CloneMessage, not the message object itself.
        /// </summary>
        protected override void AddMessageToQueue(Socket socket, Message message, string dstId)
        {
            if (OnlineBotHelper.IsBot(dstId))
            {
                // The indexer throws KeyNotFoundException if the bot id was never added to
                // BotClients.
                BotClients[dstId].LocalMessageReceived(CloneMessage(message, PayloadHelper));
            }
            else if (IsLocal)
            {
                BasePage.LocalClient.LocalMessageReceived(CloneMessage(message, PayloadHelper));
            }
            else
            {
                base.AddMessageToQueue(socket, message, dstId);
            }
        }

        /// <summary>
        /// The checks run in order: the room exists, the room lets this player in, and the player
        /// is in no room yet. Only then, under the players lock, is the player added, as spectator
        /// or as second player. If the player is not connected, errorMessage stays null and no
        /// reply is sent at all.
        /// </summary>
        protected void TryJoinRoom(string playerId, string roomId, bool asSpectator)
        {
            string errorMessage = null;

            if (GameRooms.TryGetValue(roomId, out Gr gameRoom))
            {
                if (gameRoom.CanPlayerJoin(playerId))
                {
                    if (GetRoomId(playerId) != null)
                    {
                        errorMessage = LeaveCurrentRoomFirstMessage;
                    }

                    else
                    {
                        // TryLogLockInfo brackets the lock: waiting before it, acquired inside it
                        // and released after it. Each tag string marks one lock site.
                        TryLogLockInfo("ServerConnectedPlayers 7", true);
                        lock (ServerConnectedPlayers)
                        {
                            TryLogLockInfo("ServerConnectedPlayers 7", false);
                            if (IsPlayerConnectedToServer(playerId, out ServerPlayerInfo<Op> playerInfo))
                            {
                                JoiningRoomPlayerState roomPlayerState = asSpectator ? JoiningRoomPlayerState.SPECTATOR : JoiningRoomPlayerState.SECOND_PLAYER;
                                // TryAddPlayer returns null on success or the refusal text, which
                                // is sent below.
                                errorMessage = gameRoom.TryAddPlayer(this, playerInfo.Player, roomPlayerState, false);
                                UpdateLastActivityTime(playerInfo.Player.Id);
                                // Only logs players found in two rooms; nothing is corrected. Only
                                // the player-info list is sent again here, not the room list.
                                CheckRoomsValidity();
                                RoomPlayerInfosUpdated();
                            }
                        }
                        TryLogLockInfo("ServerConnectedPlayers 7", Logger.LockState.RELEASE);
                    }
                }

                else
                {
                    // A room that refuses the player is private, and the wording follows whether
                    // rooms are called arenas.
                    errorMessage = BasePage.Connector.IsRoomNameArena ? "Cette arène est privée et requiert une invitation de la part du maître de l\'arène pour la rejoindre." : "Ce match est privé et requiert une invitation de la part du maître du match pour le rejoindre.";
                }
            }

            else
            {
                errorMessage = (BasePage.Connector.IsRoomNameArena ? "Cette arène" : "Ce match") + " n\'existe plus.";
            }

            if (errorMessage != null)
            {
                SendRoomCantBeJoinedMessage(playerId, errorMessage);
            }
        }

        /// <summary>
        /// Stamps the player's last activity with the current tick time. An unknown id does
        /// nothing.
        /// </summary>
        public void UpdateLastActivityTime(string playerId)
        {
            if (IsPlayerConnectedToServer(playerId, out ServerPlayerInfo<Op> playerInfo))
            {
                playerInfo.LastActivityTime = TimeUtils.CurrentTickTimeMillis();
            }
        }

        public virtual void InitOnlineBots()
        {
        }

        /// <summary>
        /// Destroys the bot client before removing it from BotClients. An unknown bot id does
        /// nothing.
        /// </summary>
        public void DestroyBot(string botId)
        {
            if (BotClients.TryGetValue(botId, out IBotClient botClient))
            {
                botClient.Destroy();
                BotClients.TryRemove(botId, out _);
            }
        }

        /// <summary>
        /// Starts the daily traffic log with the token passed in; subclasses can extend this setup
        /// by overriding it.
        /// </summary>
        public virtual void Init(CancellationTokenSource scheduleTasksCancellationToken)
        {
            ScheduleDataBytesLog(scheduleTasksCancellationToken);
        }

        /// <summary>
        /// Checks every player that is not a bot against a two-hour limit since their last
        /// activity, then schedules itself again 15 minutes later. No cancellation token is passed
        /// to that schedule. This method only sends the inactivity message and removes nobody from
        /// ServerConnectedPlayers itself.
        /// </summary>
        private void HandleInactivityRecurrently()
        {
            foreach (KeyValuePair<string, ServerPlayerInfo<Op>> pair in ServerConnectedPlayers)
            {
                if (!pair.Value.Player.IsBot && TimeUtils.CurrentTickTimeMillis() > pair.Value.LastActivityTime + TimeTool.HourToMs(2))
                {
                    DisconnectForInactivity(pair.Key);
                }
            }
            DelayTool.DelayAction((int)TimeTool.MinToMs(15), HandleInactivityRecurrently);
        }

        private void DisconnectForInactivity(string playerId)
        {
            Message message = new Message(MessageType.DISCONNECT_FOR_INACTIVITY, Id, null);
            TrySendMessage(playerId, message);
        }

        /// <summary>
        /// Starts a 30-minute update countdown, 1,800,000 ms. Players are told at once, again 25
        /// minutes later that 5 minutes (300,000 ms) remain, and the server shuts down at 30
        /// minutes. The start time is stored so that players who connect later get the remaining
        /// time.
        /// </summary>
        public void TriggerServerUpdate()
        {
            ServerUpdateProcedureStartTime = TimeUtils.CurrentTickTimeMillis();
            SendServerUpdateTimeMessage(30 * 60 * 1000);
            DelayTool.DelayAction(25 * 60 * 1000, TriggerServerUpdateLastAdvise);
            DelayTool.DelayAction(30 * 60 * 1000, TriggerServerUpdateShutdown);
        }

        public int ComputeServerUpdateLeftTime()
        {
            // The remaining time is the start plus 1,800,000 ms minus now. Ten minutes after the
            // start that gives 1,200,000; with no countdown it is 0, and after 30 minutes the
            // result goes negative.
            return ServerUpdateProcedureStartTime <= 0 ? 0 : (int)(ServerUpdateProcedureStartTime + 30 * 60 * 1000 - TimeUtils.CurrentTickTimeMillis());
        }

        private void TriggerServerUpdateLastAdvise()
        {
            SendServerUpdateTimeMessage(5 * 60 * 1000);
        }

        /// <summary>
        /// Sets IsBeingManuallyDestructed before DestroyServer, so if the accept loop fails during
        /// the teardown, its handler does not show the socket error notice. The menu button refresh
        /// runs on the UI thread, and the shutdown dialog is then shown.
        /// </summary>
        protected virtual void TriggerServerUpdateShutdown()
        {
            Log("Destroying server after update countdown");
            IsBeingManuallyDestructed = true;
            BasePage.Connector.DestroyServer();
            if (BasePage is MenuPage menuPage)
            {
                PlatformDependant.RunOnUiThread(menuPage.UpdateServerButton);
            }
            BaseOkDialog dialog = BaseOkDialog.NewInstance(BasePage, "Le serveur a été coupé afin d'effectuer la mise à jour.", "server_shutdown_for_update_dialog", true);
            BasePage.ShowDialog(dialog);
        }

        private void SendServerUpdateTimeMessage(int timeLeftMs)
        {
            Message message = new Message(MessageType.SERVER_UPDATE, Id, new ServerUpdatePayload(timeLeftMs));
            // ToList takes a snapshot of the ids before sending, so the loop does not enumerate
            // the dictionary while sends are in progress.
            IEnumerable<string> playerIds = ServerConnectedPlayers.Values.Select(playerInfo => playerInfo.Player.Id).ToList();
            TrySendMessage(message, playerIds);
        }

        protected abstract Gr CreateGameRoom(Crp createRoomPayload, string roomName);

        /// <summary>
        /// Registers the room under its RoomId and then adds the creator as FIRST_PLAYER. A
        /// duplicate RoomId, or an exception from TryAdd, returns the generic creation error
        /// without adding the player. The room is already registered when TryAddPlayer runs, and
        /// its error text is returned as is. moveToCloneRoom is passed through to TryAddPlayer.
        /// </summary>
        protected string HandleGameRoomCreation(Gr gameRoom, ServerPlayerInfo<Op> playerInfo, bool moveToCloneRoom = false)
        {
            string errorMessage = null;
            try
            {
                if (!GameRooms.TryAdd(gameRoom.RoomId, gameRoom))
                {
                    errorMessage = "Un problème est survenu lors de la création du match.";
                    Log("HandleGameRoomCreation ERROR: GameRoom was not added to GameRooms");
                }
            }
            catch (Exception e)
            {
                errorMessage = "Un problème est survenu lors de la création du match.";
                Log("HandleGameRoomCreation ERROR: " + e);
            }

            if (errorMessage == null)
            {
                errorMessage = gameRoom.TryAddPlayer(this, playerInfo.Player, JoiningRoomPlayerState.FIRST_PLAYER, moveToCloneRoom);
                CheckRoomsValidity();
                // Delayed games are kept out of the broadcasts, which matches RoomsListUpdated
                // leaving them out of the room list.
                if (!gameRoom.IsDelayedGame)
                {
                    RoomsListUpdated();
                    RoomPlayerInfosUpdated();
                }
            }

            return errorMessage;
        }

        private void SendRoomCreationFailureMessage(string playerId, string errorMessage)
        {
            Message message = new Message(MessageType.ROOM_CREATION_FAILED, Id, ErrorMessagePayload.Build(errorMessage));
            TrySendMessage(playerId, message);
        }

        /// <summary>
        /// The invited player joins the inviter's room; a gone inviter leaves nothing to answer.
        /// </summary>
        private void AcceptInvitation(string srcPlayerId, string inviterPlayerId)
        {
            // Holding the players lock keeps this check-then-add from interleaving with joins and
            // new connections. If either player has disconnected, the method returns with no
            // reply.
            lock (ServerConnectedPlayers)
            {
                if (!IsPlayerConnectedToServer(inviterPlayerId, out ServerPlayerInfo<Op> inviterInfo) || !IsPlayerConnectedToServer(srcPlayerId, out ServerPlayerInfo<Op> srcInfo))
                    return;
                string roomId = GetRoomId(inviterPlayerId);
                // The checks run in order. First, the inviter must still be in a room. Second, the
                // accepting player must not already be in one. Only then is the accepting player
                // added as SECOND_PLAYER. Each failure becomes the text for the error message
                // below.
                string errorMessage = roomId == null ? $"Le joueur dont vous avez reçu l'invitation n'est plus dans {(BasePage.Connector.IsRoomNameArena ? "aucune arène" : "aucun match")}."
                    : GetRoomId(srcPlayerId) != null ? LeaveCurrentRoomFirstMessage
                    : GameRooms[roomId].TryAddPlayer(this, srcInfo.Player, JoiningRoomPlayerState.SECOND_PLAYER);
                // The checks and the player-info list run even when the acceptance failed. The
                // error goes to the accepting player (srcPlayerId) and names the inviter.
                CheckRoomsValidity();
                RoomPlayerInfosUpdated();
                if (errorMessage != null)
                    SendInvitationCantBeAcceptedMessage(inviterInfo.Player, srcPlayerId, errorMessage);
            }
        }

        /// <summary>
        /// Does nothing if the inviter is not connected. If the invited player has left or is
        /// already in a room, the inviter gets the reason. Otherwise the inviter must be in a room,
        /// or this throws. When the checks pass, two messages go out: the invitation to the invited
        /// player and a confirmation to the inviter.
        /// </summary>
        private void InviteToPlay(string inviterPlayerId, Op invitedPlayer)
        {
            if (IsPlayerConnectedToServer(inviterPlayerId, out ServerPlayerInfo<Op> playerInfo))
            {
                string error = null;
                if (!IsPlayerConnectedToServer(invitedPlayer.Id, out _))
                {
                    error = "Le joueur invité s\'est déconnecté du serveur.";
                }
                else if (IsInRoom(invitedPlayer.Id))
                {
                    error = "Le joueur invité est déjà dans " + (BasePage.Connector.IsRoomNameArena ? "une arène" : "un match") + ".";
                }

                if (error != null)
                {
                    SendCantBeInvitedMessage(inviterPlayerId, invitedPlayer, error);
                    return;
                }

                if (!IsInRoom(inviterPlayerId))
                {
                    throw new Exception("Player should be in a room yet");
                }
                SendInvitationMessages(playerInfo.Player, invitedPlayer.Id);
            }
        }

        /// <summary>
        /// A null dstId sends to every player subscribed to room list updates; otherwise only dstId
        /// gets it, used for the snapshot on subscribing. Delayed games are left out, and the
        /// transfer list is built once and shared by all sends.
        /// </summary>
        public void RoomsListUpdated(string dstId = null)
        {
            Log("Start rooms list update...");

            IEnumerable<string> subscribedPlayers = dstId != null ? new List<string> { dstId } : GetRoomsListUpdateSubscribedPlayers;
            List<GameRoomTransfer> rooms = GameRooms.Values.Where(room => !room.IsDelayedGame).Select(room => room.CreateGameRoomTransfer(this)).ToList();
            
            Log("Sending rooms list...");
            foreach (string playerId in subscribedPlayers)
            {
                SendRoomsList(playerId, rooms);
            }
            Log("Rooms list updated");
        }

        /// <summary>
        /// Builds one entry per connected player, including players in no room, whose room id and
        /// name are null and whose flags are false. GetRoom scans every room for each player, so
        /// the cost grows with players times room members.
        /// </summary>
        public void RoomPlayerInfosUpdated(string dstId = null)
        {
            Log("Start room player infos update...");

            IEnumerable<string> subscribedPlayers = dstId != null ? new List<string> { dstId } : GetRoomPlayerInfosListUpdateSubscribedPlayers;
            List<RoomPlayerInfo<Op>> infos = new List<RoomPlayerInfo<Op>>();
            foreach (ServerPlayerInfo<Op> playerInfo in ServerConnectedPlayers.Values)
            {
                Gr gameRoom = GetRoom(playerInfo.Player.Id);
                RoomPlayerInfo<Op> roomPlayerInfo = InstantiateRoomPlayerInfo(playerInfo.Player, gameRoom?.RoomId, gameRoom?.RoomName, gameRoom?.IsGameInProgressAndNotEnded ?? false, gameRoom?.IsPublic ?? false, gameRoom?.IsRoomFullOfPlayers ?? false, gameRoom?.IsRoomFullOfSpecs ?? false, gameRoom?.PersistentGamePlayerIds, gameRoom?.IsDelayedGame ?? false);
                infos.Add(roomPlayerInfo);
            }

            foreach (string playerId in subscribedPlayers)
            {
                SendRoomPlayerInfosList(playerId, infos);
            }
            Log("Room player infos updated");
        }

        /// <summary>
        /// Lazy queries over the live dictionary. They are re-evaluated each time they are
        /// enumerated.
        /// </summary>
        private IEnumerable<string> GetRoomsListUpdateSubscribedPlayers => ServerConnectedPlayers.Values.Where(playerInfo => playerInfo.IsSubscribedToRoomsListUpdate).Select(playerInfo => playerInfo.Player.Id);
        private IEnumerable<string> GetRoomPlayerInfosListUpdateSubscribedPlayers => ServerConnectedPlayers.Values.Where(playerInfo => playerInfo.IsSubscribedToRoomPlayerInfosListUpdate).Select(playerInfo => playerInfo.Player.Id);

        protected abstract string RoomCreationFailureMessage { get; }


        /// <summary>
        /// A diagnostic pass over every room. It records each player id with the first room seen
        /// and logs any later room holding the same id. For example, player p in rooms A and B
        /// produces one error line naming both rooms.
        /// </summary>
        private void CheckRoomsValidity()
        {
            Dictionary<string, string> al = new Dictionary<string, string>();
            foreach (Gr gameRoom in GameRooms.Values)
            {
                foreach (GameRoomPlayer roomPlayer in gameRoom.Players.Values)
                {
                    string playerId = roomPlayer.PlayerId;
                    if (al.ContainsKey(playerId))
                    {
                        Log(OnlineMode + " ERROR | Player " + playerId + " is in two rooms: " + gameRoom.RoomId + " | " + al[playerId]);
                    }

                    else
                    {
                        al.Add(playerId, gameRoom.RoomId);
                    }
                }
            }
        }

        /// <summary>
        /// The client's version string must equal the server's online-mode version exactly. On a
        /// mismatch the reply goes through the raw socket, because the player is not in
        /// ServerConnectedPlayers yet and TrySendMessage would find no recipient.
        /// </summary>
        private void TryConnectAsLicencie(Socket srcSocket, string playerId, ConnectAsLicenciePayload payload)
        {
            string pver = payload.Version;
            string mver = BasePage.PlatformDependant.OnlineModeVersion;
            if (pver.Equals(mver))
            {
                string deviceId = payload.DeviceId;
                string firebaseToken = payload.FirebaseToken;
                bool forceConnection = payload.ForceConnection;

                Log("Trying to connect as licencie... (UpdatingLicenciesDatabase: " + UpdatingLicenciesDatabase + ")");
                // While the licence database is being refreshed, the attempt is retried once after
                // 3000 ms. If the refresh is still running then, the connection fails. The values
                // it needs are copied into locals before the delay.
                if (UpdatingLicenciesDatabase)
                {
                    DelayTool.DelayAction(3000, () =>
                    {
                        Log("Trying to connect as licencie delayed... (UpdatingLicenciesDatabase: " + UpdatingLicenciesDatabase + ")");
                        if (UpdatingLicenciesDatabase)
                        {
                            RetrievePlayerFailure(srcSocket, playerId);
                        }
                        else
                        {
                            TryConnectAsLicencie(srcSocket, playerId, deviceId, firebaseToken, forceConnection);
                        }
                    });
                }

                else
                {
                    TryConnectAsLicencie(srcSocket, playerId, deviceId, firebaseToken, forceConnection);
                }
            }

            else
            {
                Message message = new Message(MessageType.WRONG_ONLINE_MODE_VERSION, Id, new WrongVersionPayload(pver, mver));
                SendMessage(srcSocket, message, playerId);
            }
        }

        /// <summary>
        /// Uses the same exact version check as the licensed path, then passes the names from the
        /// payload to the overridable connection method.
        /// </summary>
        private void TryConnectAsNotLicencie(Socket srcSocket, string playerId, ConnectAsNotLicenciePayload payload)
        {
            string pver = payload.Version;
            string mver = BasePage.PlatformDependant.OnlineModeVersion;
            if (pver.Equals(mver))
            {
                string deviceId = payload.DeviceId;
                string firebaseToken = payload.FirebaseToken;
                bool forceConnection = payload.ForceConnection;

                TryConnectAsNotLicencie(srcSocket, playerId, payload.FirstName, payload.LastName, deviceId, firebaseToken, forceConnection);
            }

            else
            {
                Message message = new Message(MessageType.WRONG_ONLINE_MODE_VERSION, Id, new WrongVersionPayload(pver, mver));
                SendMessage(srcSocket, message, playerId);
            }
        }

        /// <summary>
        /// The base version asserts. Any mode that lets players without a licence connect must
        /// override it.
        /// </summary>
        protected virtual void TryConnectAsNotLicencie(Socket srcSocket, string playerId, string firstName, string lastName, string deviceId, string firebaseToken, bool forceConnection = false)
        {
            AssertTool.ShouldNotBeCalled();
        }

        /// <summary>
        /// The lookup runs under RetrievePlayerInfoLock. "local_player" gets an unidentified local
        /// player, and other ids go to InstantiatePlayerFromId. A null result starts a database
        /// refresh, which later completes the connection or reports failure. On success,
        /// RetrievePlayerSuccess runs outside the lock.
        /// </summary>
        private void TryConnectAsLicencie(Socket srcSocket, string playerId, string deviceId, string firebaseToken, bool forceConnection = false)
        {
            TryLogLockInfo("RetrievePlayerInfoLock 4", true);
            Op player;
            lock (RetrievePlayerInfoLock)
            {
                TryLogLockInfo("RetrievePlayerInfoLock 4", false);
                player = "local_player".Equals(playerId) ? InstantiateUnidentifiedLocalPlayer() : InstantiatePlayerFromId(playerId, null, null, true);
                if (player == null)
                {
                    UpdateLicenciesDatabase(srcSocket, playerId, deviceId, firebaseToken);
                }
            }
            TryLogLockInfo("RetrievePlayerInfoLock 4", Logger.LockState.RELEASE);

            if (player != null)
            {
                RetrievePlayerSuccess(srcSocket, player, deviceId, firebaseToken, forceConnection);
            }
        }

        /// <summary>
        /// True when any room lists the player, found by scanning every room.
        /// </summary>
        protected bool IsInRoom(string playerId)
        {
            return PlayerRoomsList(playerId).Any();
        }
        /// <summary>
        /// Returns the first room that lists the player, or default when there is none. More than
        /// one room is logged as an error but still returns the first.
        /// </summary>
        protected Gr GetRoom(string playerId)
        {
            List<Gr> gameRooms = PlayerRoomsList(playerId);
            if (gameRooms.Count > 1)
            {
                Log(OnlineMode + " ERROR | Player " + playerId + " is in several rooms: " + string.Join(", ", gameRooms));
            }
            return !gameRooms.Any() ? default : gameRooms[0];
        }
        /// <summary>
        /// Same scan and logging as GetRoom, but returns only the room id, or null when the player
        /// is in no room.
        /// </summary>
        private string GetRoomId(string playerId)
        {
            List<Gr> gameRooms = PlayerRoomsList(playerId);
            if (gameRooms.Count > 1)
            {
                Log(OnlineMode + " ERROR | Player " + playerId + " is in several rooms: " + string.Join(", ", gameRooms));
            }
            return !gameRooms.Any() ? null : gameRooms[0].RoomId;
        }

        /// <summary>
        /// A room is added once for every Players entry with this id, so duplicate entries inside
        /// one room would list it more than once.
        /// </summary>
        private List<Gr> PlayerRoomsList(string playerId)
        {
            List<Gr> gameRooms = new List<Gr>();
            foreach (Gr gameRoom in GameRooms.Values)
            {
                foreach (GameRoomPlayer roomPlayer in gameRoom.Players.Values)
                {
                    if (!playerId.Equals(roomPlayer.PlayerId))
                    {
                        continue;
                    }

                    gameRooms.Add(gameRoom);
                }
            }
            return gameRooms;
        }

        /// <summary>
        /// Runs under the players lock. When a whitelist is in use, the player must be listed. A
        /// forced connection evicts the existing session, while a second connection without force
        /// gets ALREADY_CONNECTED_PLAYER on the new socket. A new entry is then added, and the
        /// subclass finishes the connection through TryConnectPlayer.
        /// </summary>
        protected void RetrievePlayerSuccess(Socket srcSocket, Op player, string deviceId, string firebaseToken, bool forceConnection = false)
        {
            AssertTool.AssertNotNull(player);
            Log("Player retrieving success (player: " + player.Id + ")");

            TryLogLockInfo("ServerConnectedPlayers 6", true);
            lock (ServerConnectedPlayers)
            {
                TryLogLockInfo("ServerConnectedPlayers 6", false);

                if (!BasePage.Connector.UseWhitelist || IsLicenceNumberWhitelisted(player.Id))
                {
                    bool alreadyConnected = IsPlayerConnectedToServer(player.Id, out ServerPlayerInfo<Op> playerInfo);
                    Log("Player connection (alreadyConnected: " + alreadyConnected + "/forceConnection: " + forceConnection + ")");
                    if (alreadyConnected && forceConnection)
                    {
                        Socket playerSocket = playerInfo.Socket;
                        // Eviction goes through TryRemoveConnectedPlayer. That broadcasts the
                        // disconnect and removes the old session from its rooms before the new
                        // session is added.
                        TryRemoveConnectedPlayer(playerSocket);
                        DisconnectSocket(playerSocket);
                        alreadyConnected = false;
                    }

                    if (alreadyConnected)
                    {
                        Message message = new Message(MessageType.ALREADY_CONNECTED_PLAYER, Id, PlayerIdPayload.Build(player.Id));
                        SendMessage(srcSocket, message, player.Id);
                    }

                    else
                    {
                        ServerPlayerInfo<Op> newPlayerInfo = new ServerPlayerInfo<Op>(player, srcSocket);
                        if (ServerConnectedPlayers.TryAdd(player.Id, newPlayerInfo))
                        {
                            // Bots are added to the dictionary but get no send loop, no timestamp
                            // log and no new-player hook; their messages go in memory through
                            // AddMessageToQueue.
                            if (!player.IsBot)
                            {
                                StartSending(player.Id);
                                if (!IsLocal)
                                {
                                    TryLogLastConnectionTimestamp(player.Id, player.LastName, player.FirstName);
                                    NewPlayerConnected(player.Id);
                                }
                            }

                            TryUpdateNotificationToken(player.Id, deviceId, firebaseToken);

                            // A player returning to a live match they belong to gets that room id,
                            // so TryConnectPlayer can bring them back to it.
                            string liveMatchInProgressRoomId = GetLiveMatchInProgressRoomId(player.Id);
                            TryConnectPlayer(srcSocket, player, player.Id, liveMatchInProgressRoomId);
                        }

                        else
                        {
                            // The release is logged here because the throw skips the log after the
                            // lock block.
                            TryLogLockInfo("ServerConnectedPlayers 6-1", Logger.LockState.RELEASE);
                            throw new Exception("Data was not added to ServerConnectedPlayers");
                        }
                    }
                }

                else
                {
                    string whitelistErrorMessage = GetWhitelistErrorMessage(player.Id);

                    Message message = new Message(MessageType.NOT_WHITELISTED_PLAYER, Id, new NotWhitelistedPlayerPayload(player.Id, whitelistErrorMessage));
                    SendMessage(srcSocket, message, player.Id);
                }
            }
            TryLogLockInfo("ServerConnectedPlayers 6-2", Logger.LockState.RELEASE);
        }

        protected virtual void NewPlayerConnected(string playerId)
        {
        }

        /// <summary>
        /// Picks a room that is not a delayed game, whose game is in progress and not ended, and
        /// that lists the player among its persistent players. Returns the first match, or null.
        /// </summary>
        private string GetLiveMatchInProgressRoomId(string playerId)
        {
            return GameRooms.Values.Where(room => !room.IsDelayedGame && room.IsGameInProgressAndNotEnded && room.PersistentGamePlayerIds.Contains(playerId)).Select(room => room.RoomId).FirstOrDefault();
        }

        protected abstract void TryConnectPlayer(Socket srcSocket, Op player, string licenseNumber, string liveMatchInProgressRoomId);

        protected virtual void TryUpdateNotificationToken(string playerId, string deviceId, string token)
        {
        }

        /// <summary>
        /// Called by subclasses to finish a connection. The OK message is queued on the socket
        /// directly, the other players hear of the newcomer, and the player-info list is sent
        /// again. A running update countdown also sends its remaining time. Exceptions are logged
        /// and not rethrown.
        /// </summary>
        protected void ConnectPlayer(Socket srcSocket, Op player, string licenseNumber, Payload payload)
        {
            Message connectionOkMessage = new Message(MessageType.PLAYER_CONNECTION_OK, Id, payload);
            try
            {
                AddMessageToQueue(srcSocket, connectionOkMessage, licenseNumber);
                BroadcastNewClientConnected(player);
                UpdateLastActivityTime(licenseNumber);
                RoomPlayerInfosUpdated();
                if (ServerUpdateProcedureStartTime > 0)
                {
                    Message message = new Message(MessageType.SERVER_UPDATE, Id, new ServerUpdatePayload(ComputeServerUpdateLeftTime()));
                    TrySendMessage(player.Id, message);
                }
            }
            catch (Exception e)
            {
                Log(e.ToString());
            }
        }

        protected virtual void TryLogLastConnectionTimestamp(string playerId, string lastName, string firstName)
        {
        }

        /// <summary>
        /// Bots always pass, and a missing whitelist file lets everyone in, with a log line. Each
        /// line is cut at the first '#' and trimmed before an exact comparison, so "123456 # note"
        /// matches 123456. Trim also removes a trailing '\r' from Windows line endings. A read
        /// error ends with false.
        /// </summary>
        private bool IsLicenceNumberWhitelisted(string playerLicenseNumber)
        {
            if (OnlineBotHelper.IsBot(playerLicenseNumber))
            {
                return true;
            }

            string whitelistFilePath = WhitelistFilePath;
            if (!FileTool.DoesFileExist(whitelistFilePath))
            {
                Log(OnlineMode + " error | Le fichier " + whitelistFilePath + " n\'existe pas (connexion de " + playerLicenseNumber + ").");
                return true;
            }

            FileStream fs = null;
            StreamReader sr = null;
            try
            {
                fs = new FileStream(whitelistFilePath, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs);
                List<string> allEntries = sr.ReadToEnd().Split('\n').ToList();
                foreach (string line in allEntries)
                {
                    string number = line.Split('#')[0].Trim();
                    if (number.Equals(playerLicenseNumber))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log(OnlineMode + " ERROR | " + e);
            }
            finally
            {
                if (fs != null)
                {
                    try { fs.Close(); }
                    catch (IOException io) { Log(io.ToString()); }
                }
                if (sr != null)
                {
                    try { sr.Close(); }
                    catch (IOException io) { Log(io.ToString()); }
                }
            }
            return false;
        }

        private static string WhitelistFilePath => Path.Combine(BasePaths.AppDirectoryPath, "whitelist.txt");

        /// <summary>
        /// The refusal given to a player who asks to enter a room while still in another.
        /// </summary>
        private static string LeaveCurrentRoomFirstMessage => "Veuillez quitter votre " + (BasePage.Connector.IsRoomNameArena ? "arène actuelle avant d\'en rejoindre une nouvelle" : "match actuel avant d\'en rejoindre un nouveau") + ".";

        /// <summary>
        /// Starts from a default refusal that names the current mode. If the first line of the
        /// whitelist contains "//", that line with every "//" removed and trimmed replaces it; "//
        /// Closed for now" becomes "Closed for now". Such a line does not match any licence number
        /// in IsLicenceNumberWhitelisted.
        /// </summary>
        private string GetWhitelistErrorMessage(string playerLicenseNumber)
        {
            string result = "Vous n\'êtes pas autorisé à jouer au mode " + (BasePage.Connector.IsClassic ? "Classique" : "Battle") + ".";
            string whitelistFilePath = WhitelistFilePath;
            if (FileTool.DoesFileExist(whitelistFilePath))
            {
                FileStream fs = null;
                StreamReader sr = null;
                try
                {
                    fs = new FileStream(whitelistFilePath, FileMode.Open, FileAccess.Read);
                    sr = new StreamReader(fs);
                    List<string> allEntries = sr.ReadToEnd().Split('\n').ToList();

                    if (allEntries.Any() && allEntries[0].Contains("//"))
                    {
                        result = allEntries[0].Replace("//", "").Trim();
                    }
                }
                catch (Exception e)
                {
                    Log(OnlineMode + " ERROR | " + e);
                }
                finally
                {
                    if (fs != null)
                    {
                        try { fs.Close(); }
                        catch (IOException io) { Log(io.ToString()); }
                    }
                    if (sr != null)
                    {
                        try { sr.Close(); }
                        catch (IOException io) { Log(io.ToString()); }
                    }
                }
            }

            else
            {
                Log(OnlineMode + " error | Le fichier " + whitelistFilePath + " n\'existe pas (connexion de " + playerLicenseNumber + ").");
            }

            return result;
        }

        /// <summary>
        /// Sends PLAYER_CONNECTION_KO over the raw socket, since the sender is not a connected
        /// player.
        /// </summary>
        private void RetrievePlayerFailure(Socket srcSocket, string senderId)
        {
            Message message = new Message(MessageType.PLAYER_CONNECTION_KO, Id, PlayerIdPayload.Build(senderId));
            SendMessage(srcSocket, message, senderId);
        }

        /// <summary>
        /// Bot ids (bot level above 0) and ids that fail the licence check are built without the
        /// database, the latter from the names given. Licensed ids open the licence database
        /// read-only, load the licensed players (leaving out expired licences when asked) and match
        /// the licence number exactly. Returns default when the number is not found or an exception
        /// is caught.
        /// </summary>
        public Op InstantiatePlayerFromId(string playerId, string firstName = null, string lastName = null, bool excludePlayersWithExpiredLicense = true)
        {
            if (OnlineBotHelper.GetBotLevel(playerId) > 0)
            {
                return InstantiateBotPlayer(playerId);
            }

            if (!OnlinePlayer.IsPlayerLicencie(playerId))
            {
                return InstantiateNotLicenciePlayer(playerId, firstName, lastName);
            }

            try
            {
                SQLite.SQLiteConnection con = new SQLite.SQLiteConnection(BasePage.FileTool.LicensedPlayersEditableFilePath, SQLite.SQLiteOpenFlags.ReadOnly, true);
                List<TournamentPlayer> allPlayers = DatabaseTool.LoadCurrentlyLicensedPlayers(con, excludePlayersWithExpiredLicense);
                DatabaseTool.CloseReadOnlyDatabase(con);

                TournamentPlayer player = allPlayers.Find(player1 => player1.LicenseNumber.Equals(playerId));
                return player == null ? default : InstantiateLicenciePlayer(player);
            }
            catch (Exception e)
            {
                Log(OnlineMode + " ERROR | " + e);
            }

            return default;
        }

        protected abstract Op InstantiateLicenciePlayer(TournamentPlayer player);
        protected abstract Op InstantiateNotLicenciePlayer(string playerId, string firstName, string lastName);

        protected abstract Op InstantiateBotPlayer(string botId);
        protected abstract Op InstantiateUnidentifiedLocalPlayer();

        /// <summary>
        /// Sets UpdatingLicenciesDatabase and starts the background refresh with three callbacks.
        /// The first repeats the lookup under RetrievePlayerInfoLock and reports success or
        /// failure. The second reports failure. The third clears the flag. The retry passes no
        /// forceConnection, so it takes the default of false.
        /// </summary>
        private void UpdateLicenciesDatabase(Socket srcSocket, string playerId, string deviceId, string firebaseToken)
        {
            Log("Updating licencies database...");
            UpdatingLicenciesDatabase = true;

            TryAutoUpdateLicenciesDatabaseTask.DoInBackgroundAsync(
            () =>
            {
                Log(OnlineMode + " | licencies.db file updated");
                TryLogLockInfo("RetrievePlayerInfoLock 5", true);
                Op player;
                lock (RetrievePlayerInfoLock)
                {
                    TryLogLockInfo("RetrievePlayerInfoLock 5", false);
                    player = InstantiatePlayerFromId(playerId, null, null, true);
                }
                TryLogLockInfo("RetrievePlayerInfoLock 5", Logger.LockState.RELEASE);

                if (player != null)
                {
                    RetrievePlayerSuccess(srcSocket, player, deviceId, firebaseToken);
                }
                else
                {
                    RetrievePlayerFailure(srcSocket, playerId);
                }
            },
            () =>
            {
                Log("Updating licencies failure.");
                RetrievePlayerFailure(srcSocket, playerId);
            },
            () =>
            {
                Log("Updating licencies process ended.");
                UpdatingLicenciesDatabase = false;
            });
        }

        /// <summary>
        /// Removes the player from every room that lists them. When TryRemovePlayer returns false,
        /// the room is dropped from GameRooms and told it is being deleted. TryCleanRooms then
        /// removes any other room left without players, and both lists are sent again.
        /// </summary>
        protected void RemovePlayerFromGameRoom(ServerPlayerInfo<Op> playerInfo)
        {
            string playerId = playerInfo.Player.Id;
            foreach (Gr gameRoom in PlayerRoomsList(playerId))
            {
                string gameRoomId = gameRoom.RoomId;
                Log(OnlineMode + " | Removing player '" + playerId + "' from game room " + gameRoomId);

                if (!GameRooms[gameRoomId].TryRemovePlayer(this, playerInfo.Player))
                {
                    if (GameRooms.TryRemove(gameRoomId, out Gr removingGameRoom))
                    {
                        removingGameRoom.DeletingRoom(this);
                    }
                    else
                    {
                        throw new Exception("Game room was not removed from GameRooms list");
                    }
                }
            }
            TryCleanRooms();
            RoomsListUpdated();
            RoomPlayerInfosUpdated();
        }

        /// <summary>
        /// Removing entries from a ConcurrentDictionary while enumerating it is allowed. An
        /// exception is logged and ends the sweep early, leaving any later empty rooms in place.
        /// </summary>
        private void TryCleanRooms()
        {
            Log("Start cleaning rooms...");
            try
            {
                foreach (Gr gameRoom in GameRooms.Values)
                {
                    string gameRoomId = gameRoom.RoomId;
                    if (!GameRooms[gameRoomId].IsStillPlayers(this))
                    {
                        Log(OnlineMode + " | Removing empty game room " + gameRoomId);

                        if (GameRooms.TryRemove(gameRoomId, out Gr roomToClose))
                        {
                            roomToClose.DeletingRoom(this);
                        }
                        else
                        {
                            throw new Exception("Game room was not removed from GameRooms list");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log("TryCleanRooms error: " + e);
            }
            Log("Rooms cleaned");
        }

        /// <summary>
        /// The base class handles the socket error first; then the player bound to that socket, if
        /// any, is removed.
        /// </summary>
        protected override void ErrorWhileListeningMessages(Socket socket)
        {
            base.ErrorWhileListeningMessages(socket);
            TryRemoveConnectedPlayer(socket);
        }

        /// <summary>
        /// Finds the player by a linear scan over the connected sockets; entries with a null socket
        /// never match. The player's sending is cancelled, the entry removed, the disconnect
        /// broadcast and the player taken out of their rooms. The entry is removed before the
        /// broadcast, so the leaving player gets no copy.
        /// </summary>
        private void TryRemoveConnectedPlayer(Socket socket)
        {
            Op removingPlayer = default;
            foreach (KeyValuePair<string, ServerPlayerInfo<Op>> pair in ServerConnectedPlayers)
            {
                if (pair.Value.Socket == null || !pair.Value.Socket.Equals(socket))
                {
                    continue;
                }

                removingPlayer = pair.Value.Player;
                break;
            }

            Log(OnlineMode + " | Disconnecting player '" + (removingPlayer != null ? removingPlayer.Id : "null") + "'");

            if (removingPlayer != null)
            {
                CancelMessageSending(removingPlayer.Id);
                if (ServerConnectedPlayers.TryRemove(removingPlayer.Id, out ServerPlayerInfo<Op> removedPlayerInfo))
                {
                    if (!IsLocal)
                    {
                        TryLogLastConnectionTimestamp(removingPlayer.Id, removingPlayer.LastName, removingPlayer.FirstName);
                    }
                    BroadcastClientDisconnected(removedPlayerInfo.Player);
                    RemovePlayerFromGameRoom(removedPlayerInfo);
                }

                else
                {
                    // Reached when another thread removed the same player between the scan and
                    // TryRemove.
                    Log("Classic ERROR | Player [" + removingPlayer.Id + "] has already been removed from ServerConnectedPlayers");
                }
            }
        }

        /// <summary>
        /// Goes to the inviter and names the player who declined.
        /// </summary>
        private void SendInvitationDeclinedMessage(Op invitedPlayer, string inviterPlayerId)
        {
            Message message = new Message(MessageType.INVITATION_DECLINED, Id, new OnlinePlayerPayload<Op>(invitedPlayer));
            TrySendMessage(inviterPlayerId, message);
        }

        /// <summary>
        /// Goes to the invited player who tried to accept and names the inviter, with the reason.
        /// </summary>
        private void SendInvitationCantBeAcceptedMessage(Op inviterPlayer, string invitedPlayerId, string errorMessage)
        {
            Message message = new Message(MessageType.INVITATION_CANT_BE_ACCEPTED, Id, new PlayerErrorMessagePayload<Op>(inviterPlayer, errorMessage));
            TrySendMessage(invitedPlayerId, message);
        }

        /// <summary>
        /// Goes back to the inviter and names the player who could not be invited.
        /// </summary>
        private void SendCantBeInvitedMessage(string srcPlayerId, Op invitedPlayer, string errorMessage)
        {
            Message message = new Message(MessageType.INVITATION_FAILED, Id, new PlayerErrorMessagePayload<Op>(invitedPlayer, errorMessage));
            TrySendMessage(srcPlayerId, message);
        }

        private void SendInvitationMessages(Op srcPlayer, string invitedPlayerId)
        {
            Message invitationMessage = new Message(MessageType.INVITE_TO_PLAY, Id, new OnlinePlayerPayload<Op>(srcPlayer));
            TrySendMessage(invitedPlayerId, invitationMessage);

            Message invitationSentFeedbackMessage = new Message(MessageType.INVITATION_SENT, Id, PlayerIdPayload.Build(invitedPlayerId));
            TrySendMessage(srcPlayer.Id, invitationSentFeedbackMessage);
        }

        private void SendRoomPlayerInfosList(string playerId, List<RoomPlayerInfo<Op>> roomPlayerInfos)
        {
            Message message = new Message(MessageType.ROOM_PLAYER_INFOS_LIST, Id, CreateRoomPlayerInfosPayload(roomPlayerInfos));
            TrySendMessage(playerId, message);
        }

        protected abstract Payload CreateRoomPlayerInfosPayload(List<RoomPlayerInfo<Op>> roomPlayerInfos);

        private void SendRoomsList(string playerId, List<GameRoomTransfer> rooms)
        {
            Message message = new Message(MessageType.ROOMS_LIST, Id, new RoomsListPayload(rooms));
            TrySendMessage(playerId, message);
        }

        private void SendRoomCantBeJoinedMessage(string playerId, string errorMessage)
        {
            Message message = new Message(MessageType.ROOM_CANT_BE_JOINED, Id, ErrorMessagePayload.Build(errorMessage));
            TrySendMessage(playerId, message);
        }


        private void SendPlayerLeftRoomMessage(string playerId, string gameRoomId)
        {
            Message message = new Message(MessageType.ROOM_LEFT, Id, GameRoomIdPayload.Build(gameRoomId));
            TrySendMessage(playerId, message);
        }

        /// <summary>
        /// Everyone except the newcomer is told; the Where clause compares player ids.
        /// </summary>
        private void BroadcastNewClientConnected(Op newPlayer)
        {
            OnlinePlayerPayload<Op> onlinePlayerPayload = new OnlinePlayerPayload<Op>(newPlayer);
            Message message = new Message(MessageType.NEW_CLIENT_CONNECTED, Id, onlinePlayerPayload);
            IEnumerable<string> playerIds = ServerConnectedPlayers.Values.Where(playerInfo => playerInfo.Player.Id != newPlayer.Id).Select(playerInfo => playerInfo.Player.Id);
            TrySendMessage(message, playerIds);
        }

        /// <summary>
        /// The player passed in is the one leaving. ToList snapshots the remaining ids before
        /// sending.
        /// </summary>
        private void BroadcastClientDisconnected(OnlinePlayer newPlayer)
        {
            Message message = new Message(MessageType.CLIENT_DISCONNECTED, Id, PlayerIdPayload.Build(newPlayer.Id));
            IEnumerable<string> playerIds = ServerConnectedPlayers.Values.Select(playerInfo => playerInfo.Player.Id).ToList();
            TrySendMessage(message, playerIds);
        }

        /// <summary>
        /// Builds a new dictionary on every access, so each read copies the whole player table.
        /// </summary>
        protected Dictionary<string, Op> ConnectedPlayersList => ServerConnectedPlayers.ToDictionary(keyValuePair => keyValuePair.Key, keyValuePair => keyValuePair.Value.Player);

        /// <summary>
        /// Sends one by one; recipients that are not connected are logged and skipped without
        /// stopping the rest.
        /// </summary>
        public void TrySendMessage(Message message, IEnumerable<string> playerIds)
        {
            foreach (string playerId in playerIds)
            {
                TrySendMessage(playerId, message);
            }
        }

        /// <summary>
        /// Sends are queued only for connected players, through the socket stored with the player's
        /// entry. Unknown ids produce a log line and no exception.
        /// </summary>
        public void TrySendMessage(string playerId, Message message)
        {
            if (IsPlayerConnectedToServer(playerId, out ServerPlayerInfo<Op> playerInfo))
            {
                AddMessageToQueue(playerInfo.Socket, message, playerId);
            }
            else
            {
                Log(OnlineMode + " ERROR | Player [" + playerId + "] is not connected to server");
            }
        }

        public bool IsPlayerConnectedToServer(string playerId, out ServerPlayerInfo<Op> playerInfo)
        {
            return ServerConnectedPlayers.TryGetValue(playerId, out playerInfo);
        }

        public virtual void RemoveNotificationTokens(string playerId, IEnumerable<string> tokensToRemove)
        {
        }

        public virtual OnlinePlayer GetOnlinePlayerFromId(string playerId)
        {
            // Returns default when the player is not connected. Each access to
            // ConnectedPlayersList builds a new dictionary, so this builds two.
            return !ConnectedPlayersList.ContainsKey(playerId) ? default : ConnectedPlayersList[playerId];
        }

        /// <summary>
        /// Tells every room it is being deleted, but leaves the rooms in GameRooms, then
        /// disconnects every player socket. A failure while disconnecting is swallowed, so the
        /// listening socket is still closed. Closing it makes the blocked Accept throw, which ends
        /// the accept loop. The socket is null in local mode, hence the null check. Last, the
        /// parameterless CancelMessageSending runs.
        /// </summary>
        public void Destroy()
        {
            Log(OnlineMode + " | Destroying server");
            foreach (Gr gameRoom in GameRooms.Values)
            {
                gameRoom.DeletingRoom(this);
            }
            try
            {
                foreach (ServerPlayerInfo<Op> playerInfo in ServerConnectedPlayers.Values)
                {
                    DisconnectSocket(playerInfo.Socket);
                }
            }
            catch (Exception)
            {

            }
            ServerSocket?.Close();
            CancelMessageSending();
        }

        /// <summary>
        /// The base version asserts and returns null. A mode that asks for ratings must override
        /// it.
        /// </summary>
        public virtual int? GetPlayerElo(string playerId)
        {
            AssertTool.ShouldNotBeCalled();
            return default;
        }
    }

}
