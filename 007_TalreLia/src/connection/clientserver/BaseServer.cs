/*
 * Runs the TCP server side of online play: it accepts client sockets, authenticates players by
 * license number against a local SQLite database and an optional whitelist file, and manages game
 * rooms, invitations and subscription-based list broadcasts. Incoming messages reach
 * MessageReceived, which checks the payload type and then either edits the shared connected-player
 * and room dictionaries or forwards the request to the matching game room. Every reply goes
 * through TrySendMessage or AddMessageToQueue, keyed by the player ID used in
 * ServerConnectedPlayers. Multi-step checks on players and rooms are made under a lock on
 * ServerConnectedPlayers, and database lookups are made under RetrievePlayerInfoLock. Subclasses
 * supply the concrete room, settings and payload types, plus the room names and room-creation
 * rules.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.security;
using TalreLia.tools;
using TalreLia.utils;
using SQLite;

namespace TalreLia.connection.clientserver
{
    /// <summary>
    /// The generic parameters tie one concrete game mode together: the room type Gr is built from
    /// the settings, round and payload types, and Crp, Bsp, Gsp and Bwup are the payloads that
    /// MessageReceived casts incoming messages to. A message whose payload is not of the expected
    /// type makes the handler throw.
    /// </summary>
    public abstract class BaseServer<Gr, Gs, Ts, Rpi, Rr, Spi, Bwup, Crp, Bsp, Gsp> : MessagesHandler,
        IServer
        where Gr : GameRoom<Gs, Ts, Rpi, Rr, Spi, Bwup, Gsp>
        where Gs : OnlineGameSettings
        where Ts : TimeSettings
        where Rpi : BaseRoundPlayerInfo
        where Rr : BaseRoundResult
        where Spi : BaseSpecPlayerInfo
        where Bwup : BestWordPayload
        where Crp : CreateRoomPayload
        where Bsp : SettingsPayload
        where Gsp : GameSettingsPayload
    {
        /// <summary>
        /// Candidate room names used when a CREATE_ROOM payload gives no name.
        /// PickRandomUnusedRoomName removes the names already in use from the list this property
        /// returns.
        /// </summary>
        protected abstract List<string> GetBaseRoomNames { get; }
        /// <summary>
        /// Derives the vocabulary level from a GAME_SETTINGS payload. The result is passed,
        /// together with the rest of the payload, to the room's TryUpdateGameSettings.
        /// </summary>
        protected abstract VocLevel GetVocLevel(Gsp gameSettingsPayload);

        /// <summary>
        /// Error text sent back with ROOM_CREATION_FAILED when no unused room name is left.
        /// </summary>
        protected abstract string RoomCreationFailureMessage { get; }

        /// <summary>
        /// Serializes reads of the licensed-players database, so that a direct connection attempt
        /// and the retry after a database update do not query it at the same time.
        /// </summary>
        protected object RetrievePlayerInfoLock { get; } = new object();

        /// <summary>
        /// TIME_SETTINGS is handed to the subclass whole, with no payload cast in this class.
        /// </summary>
        protected abstract void TimeSettingsReceived(Message message);
        /// <summary>
        /// Turns a SETTINGS payload into the settings object that the target room's
        /// TryUpdateSettings receives.
        /// </summary>
        protected abstract Gs GetSettingsFromSettingsPayload(Bsp settingsPayload);
        /// <summary>
        /// Builds the room for CREATE_ROOM after a name has been chosen. HandleGameRoomCreation
        /// then registers it under its RoomId.
        /// </summary>
        protected abstract Gr CreateGameRoom(Crp createRoomPayload, string roomName);
        public int Port { get; }


        /// <summary>
        /// Creates the IPv4 TCP listening socket and the two concurrent maps, then binds to every
        /// local interface on the given port. If the bind fails, ServerSocket stays null, so
        /// IsOnline reports false and neither the accept loop nor the traffic log is started.
        /// </summary>
        protected BaseServer(int port, PayloadHelper payloadHelper) : base(payloadHelper)
        {

            Port = port;

            ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            ServerConnectedPlayers = new ConcurrentDictionary<string, ServerPlayerInfo>();
            GameRooms = new ConcurrentDictionary<string, Gr>();

            var serverEndPoint = new IPEndPoint(IPAddress.Any, Port);
            try
            {
                ServerSocket.Bind(serverEndPoint);
                // The accept loop blocks on Accept, so it runs on a thread-pool task and the
                // constructor returns at once.
                Task.Run(StartListeningIncomingConnections);
                // Starts the recurring traffic log only once the bind has succeeded.
                ScheduleDataBytesLog();
            }
            catch (Exception e)
            {
                ServerSocket = null;
                Logger.Log("Problem while creating server: " + e);
            }
        }

        /// <summary>
        /// Accepts clients one by one for as long as the server lives. Each accepted socket is
        /// handed to StartListening and the loop returns to Accept. The outer catch covers a
        /// failing Listen call, and the inner catch covers the end of the loop.
        /// </summary>
        private void StartListeningIncomingConnections()
        {
            try
            {

                // A backlog of 10: at most ten pending connections can wait while the loop is
                // between Accept calls.
                ServerSocket.Listen(10);
                try
                {
                    while (true)
                    {
                        Logger.Log("Listening incoming connections...");
                        // Blocks until a client connects. Closing ServerSocket, as Destroy does,
                        // makes Accept throw, which exits the loop through the inner catch.
                        var clientSocket = ServerSocket.Accept();
                        StartListening(clientSocket);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log("Server closed: " + e);
                    // Reached both on a real socket error and on a deliberate shutdown. The
                    // handler tells the two apart with IsBeingManuallyDestructed.
                    ErrorWhileListeningIncomingConnections();
                }
            }
            catch (Exception e)
            {
                Logger.Log("Problem while listening incoming connections: " + e);
            }
        }

        /// <summary>
        /// Tears the server down through BasePage in both cases, but shows the error on the UI
        /// thread only when the stop was not requested with IsBeingManuallyDestructed.
        /// </summary>
        private void ErrorWhileListeningIncomingConnections()
        {
            BasePage.DestroyServer();
            if (IsBeingManuallyDestructed)
                return;
            PlatformDependant.RunOnUiThread(BasePage.ServerErrorWhileListeningIncomingConnections);
        }


        /// <summary>
        /// Schedules LogDataBytes for the next 06:00 local time, and the callback schedules itself
        /// again, so the totals are logged once a day. For example, at 07:30 today's 06:00 has
        /// passed, so the target becomes tomorrow 06:00 and the delay is 22.5 hours, or 81,000,000
        /// ms. This fits easily in an int, since the delay never exceeds one day.
        /// </summary>
        private void ScheduleDataBytesLog()
        {
            var now = DateTime.Now;
            var nextMidnight = new DateTime(now.Year, now.Month, now.Day, 6, 0, 0);
            // At 05:00 the same-day 06:00 is still ahead and is kept. Only a time already past is
            // pushed one day forward.
            if (now > nextMidnight)
                nextMidnight = nextMidnight.AddDays(1);
            var delayToNextMidnight = (int)(nextMidnight - DateTime.Now).TotalMilliseconds;
        
            DelayTool.DelayAction(delayToNextMidnight,
                () =>
                {
                    LogDataBytes();
                    ScheduleDataBytesLog();
                });
        }
        
        /// <summary>
        /// Reports cumulative traffic in units of 1000 bytes, using integer division. For example,
        /// 2,499,999 bytes sent is logged as 2499.
        /// </summary>
        private void LogDataBytes()
        {
            Logger.Log(
                $"Total bytes sent : {TotalBytesSent / 1000} ko\n" +
                $"Total bytes received : {TotalBytesReceived / 1000} ko");
        }

        /// <summary>
        /// Returns a random name from GetBaseRoomNames that no current room uses, or null when
        /// every name is taken. CREATE_ROOM turns that null into a ROOM_CREATION_FAILED reply.
        /// </summary>
        protected string PickRandomUnusedRoomName
        {
            get
            {
                var roomNames = GetBaseRoomNames;
                // Names are matched by value, so a room whose name is not in the base list removes
                // nothing.
                foreach (var room in GameRooms.Values)
                    roomNames.Remove(room.RoomName);
                if (!roomNames.Any())
                    return null;
                return roomNames[ThreadSafeRandom.GetInt(minValue: 0, maxValue: roomNames.Count - 1)];
            }
        }

        /// <summary>
        /// Dispatches one decoded client message by type. Each branch first checks the payload's
        /// runtime type and throws on a mismatch. Most branches also throw when the sender is not
        /// connected or the referenced room ID does not exist, rather than replying to the client.
        /// Room-scoped requests are then delegated to the room object, with this server passed as
        /// context.
        /// </summary>
        protected override void MessageReceived(Socket srcSocket, Message message)
        {
            var messageType = message.MessageType;
            switch (messageType)
            {
                // Login requests carry an online-mode version payload. The forced variant differs
                // only in replacing a session that is already connected under the same ID.
                case MessageType.TRY_CONNECT_AS_PLAYER:
                    TryConnectAsPlayer(
                        srcSocket,
                        message.SenderId,
                        message.Payload);
                    break;
                case MessageType.FORCE_CONNECT_AS_PLAYER:
                    TryConnectAsPlayer(
                        srcSocket,
                        message.SenderId,
                        message.Payload,
                        forceConnection: true);
                    break;
                case MessageType.KEEP_ALIVE:
                    // Echoes the latency payload back to the sender unchanged, so the client can
                    // time the round trip. The reply is queued on the socket the request came
                    // from.
                    if (message.Payload is LatencyPayload latencyPayload)
                    {
                        var sendMessage = new Message(MessageType.KEEP_ALIVE, Id, latencyPayload);
                        AddMessageToQueue(srcSocket, sendMessage, message.SenderId);
                    }
                    else
                    {
                        throw new Exception("Bad LatencyPayload");
                    }

                    break;
                case MessageType.CHOOSE_COLOR:
                    AssertTool.NotImplemented();
                    break;

                #region Game Room

                // The ready, not-ready and next-round branches below do not take the
                // ServerConnectedPlayers lock. They only look the room up, and the room handles
                // the sender's state itself.
                case MessageType.PLAYER_READY_TO_START_GAME:
                    if (message.Payload is GameRoomIdPayload playerReadyToStartGamePayload)
                    {
                        if (GameRooms.ContainsKey(playerReadyToStartGamePayload.GameRoomId))
                            GameRooms[playerReadyToStartGamePayload.GameRoomId].SetPlayerReadyToStartGame(this,
                                message.SenderId);
                        else
                            throw new Exception("GameRooms should contain gameRoomId");
                    }
                    else
                    {
                        throw new Exception("Bad GameRoomIdPayload");
                    }

                    break;
                case MessageType.PLAYER_NOT_READY_TO_START_GAME:
                    if (message.Payload is GameRoomIdPayload playerNotReadyToStartGamePayload)
                    {
                        if (GameRooms.ContainsKey(playerNotReadyToStartGamePayload.GameRoomId))
                            GameRooms[playerNotReadyToStartGamePayload.GameRoomId].SetPlayerNotReadyToStartGame(this,
                                message.SenderId);
                        else
                            throw new Exception("GameRooms should contain gameRoomId");
                    }
                    else
                    {
                        throw new Exception("Bad GameRoomIdPayload");
                    }

                    break;
                case MessageType.READY_FOR_NEXT_ROUND:
                    if (message.Payload is RoundNumPayload readyForNextRoundPayload)
                    {
                        if (GameRooms.ContainsKey(readyForNextRoundPayload.GameRoomId))
                            GameRooms[readyForNextRoundPayload.GameRoomId].ReadyForNextRound(this,
                                message.SenderId, readyForNextRoundPayload.RoundNum);
                        else
                            throw new Exception("GameRooms should contain gameRoomId");
                    }
                    else
                    {
                        throw new Exception("Bad RoundNumPayload");
                    }

                    break;
                case MessageType.SUBSCRIBE_TO_ROOMS_LIST_UPDATE:
                    // Subscribing also sends the current rooms list straight to this player, so
                    // the client does not wait for the next change to get its first list.
                    if (ServerConnectedPlayers.ContainsKey(message.SenderId))
                    {
                        ServerConnectedPlayers[message.SenderId].IsSubscribedToRoomsListUpdate = true;
                        RoomsListUpdated(message.SenderId);
                    }
                    else
                    {
                        throw new Exception("ServerConnectedPlayers should contain player ID");
                    }
                    break;
                case MessageType.UNSUBSCRIBE_FROM_ROOMS_LIST_UPDATE:
                    if (ServerConnectedPlayers.ContainsKey(message.SenderId))
                    {
                        ServerConnectedPlayers[message.SenderId].IsSubscribedToRoomsListUpdate = false;
                    }
                    else
                    {
                        throw new Exception("ServerConnectedPlayers should contain player ID");
                    }
                    break;
                // As with the rooms list, subscribing triggers an immediate send of the
                // room-player infos to the subscriber alone.
                case MessageType.SUBSCRIBE_TO_ROOM_PLAYER_INFOS_LIST_UPDATE:
                    if (ServerConnectedPlayers.ContainsKey(message.SenderId))
                    {
                        ServerConnectedPlayers[message.SenderId].IsSubscribedToRoomPlayerInfosListUpdate = true;
                        RoomPlayerInfosUpdated(message.SenderId);
                    }
                    else
                    {
                        throw new Exception("ServerConnectedPlayers should contain player ID");
                    }
                    break;
                case MessageType.UNSUBSCRIBE_FROM_ROOM_PLAYER_INFOS_LIST_UPDATE:
                    if (ServerConnectedPlayers.ContainsKey(message.SenderId))
                    {
                        ServerConnectedPlayers[message.SenderId].IsSubscribedToRoomPlayerInfosListUpdate = false;
                    }
                    else
                    {
                        throw new Exception("ServerConnectedPlayers should contain player ID");
                    }
                    break;
                
                // Creating a room requires a connected sender who is not yet in any room. The room
                // is named from the payload, or from a random unused base name when the payload
                // gives none.
                case MessageType.CREATE_ROOM:
                    if (message.Payload is Crp crp)
                    {
                        // Held across the membership checks, room creation and invitations, so
                        // that no other locked handler can add, remove or move players between the
                        // check and the creation.
                        lock (ServerConnectedPlayers)
                        {
                            if (ServerConnectedPlayers.ContainsKey(message.SenderId))
                            {
                                if (!IsInRoom(message.SenderId))
                                {
                                    var roomName = crp.RoomName ?? PickRandomUnusedRoomName;
                                    if (roomName == null)
                                    {
                                        SendRoomCreationFailureMessage(message.SenderId, RoomCreationFailureMessage);
                                    }
                                    else
                                    {
                                        // The creator is added as FIRST_PLAYER inside
                                        // HandleGameRoomCreation before the invitations go out.
                                        // InviteToPlay throws if the inviter is not in a room, so
                                        // this order matters.
                                        var gameRoom = CreateGameRoom(crp, roomName);
                                        HandleGameRoomCreation(gameRoom, message.SenderId);
                                        
                                        // Each invitee is checked on its own. An invitee who is
                                        // disconnected or already in a room yields an
                                        // INVITATION_FAILED message to the creator, and the loop
                                        // carries on with the rest.
                                        foreach (var invitedPlayer in crp.PlayersToInvite)
                                        {
                                            InviteToPlay(message.SenderId, invitedPlayer);
                                        }
                                        
                                    }
                                    
                                }
                                else
                                {
                                    throw new Exception("Player should not be in a room yet");
                                }
                            }
                            else
                            {
                                throw new Exception("ServerConnectedPlayers should contain player ID");
                            }
                        }
                    }
                    else
                    {
                        // Builds the error text from the last dot-separated part of the generic
                        // type name. For example, "A.B.MyPayload" gives "Bad MyPayload".
                        throw new Exception("Bad " + typeof(Crp).ToString().Split('.').Last());
                    }
                    break;
                case MessageType.INVITE_TO_PLAY:
                    if (message.Payload is OnlinePlayerPayload invitePayload)
                    {
                        lock(ServerConnectedPlayers)
                        {
                            InviteToPlay(message.SenderId, invitePayload.Player);
                        }
                    }
                    else
                    {
                        throw new Exception("Bad BattlePlayerPayload");
                    }

                    break;

                // The accepting player joins the inviter's current room as a normal player. The
                // payload names the inviter, and every outcome is decided from the server's own
                // maps rather than from the invitation itself.
                case MessageType.ACCEPT_INVITATION:
                    if (message.Payload is OnlinePlayerPayload acceptPayload)
                    {
                        var srcPlayerId = message.SenderId;
                        var inviterPlayer = acceptPayload.Player;
                        
                        lock (ServerConnectedPlayers)
                        {
                            string errorMessage = null;
                            // The checks run in this order: the inviter must still be connected,
                            // the inviter must be in a room, and the accepting player must not
                            // already be in one. Each failure sets a different error text.
                            if (ServerConnectedPlayers.ContainsKey(inviterPlayer.Id))
                            {
                                var roomId = GetRoomId(inviterPlayer.Id);
                                // Both players being in rooms is tested first. An accepting player
                                // who is already in a room is therefore refused before any join is
                                // tried.
                                if (roomId != null && GetRoomId(srcPlayerId) != null)
                                {
                                    errorMessage =
                                        LeaveCurrentRoomFirstMessage;
                                }
                                else if(roomId != null)
                                {
                                    var srcPlayerInfo = ServerConnectedPlayers[srcPlayerId];
                                    errorMessage =
                                        GameRooms[roomId].TryAddPlayer(this, srcPlayerInfo.Player, JoiningRoomPlayerState.DEFAULT);
                                
                                    // The validity check and the player-info broadcast run after
                                    // the join attempt whether or not it succeeded.
                                    CheckRoomsValidity();
                                    RoomPlayerInfosUpdated();
                                }
                                else
                                {
                                    errorMessage =
                                        $"Le joueur dont vous avez reçu l'invitation n'est plus dans {(BasePage.Connector.IsRoomNameArena ? "aucune arène" : "aucun match")}.";
                                }
                            }
                            else
                            {
                                errorMessage =
                                    "Le joueur dont vous avez reçu l'invitation s'est déconnecté du serveur.";
                            }

                            if (errorMessage != null)
                            {
                                // The error is sent to the accepting player, with the inviter
                                // attached so the client can tell which invitation failed.
                                SendInvitationCantBeAcceptedMessage(inviterPlayer, srcPlayerId, errorMessage);
                            }
                        }
                        
                    }
                    else
                    {
                        throw new Exception("Bad BattlePlayerPayload");
                    }

                    break;
                // The inviter is told about a decline only if the inviter is still connected and
                // in a room and the decliner is still connected. In any other case the decline is
                // dropped without a reply.
                case MessageType.DECLINE_INVITATION:
                    if (message.Payload is PlayerIdPayload declinePayload)
                    {
                        var srcPlayerId = message.SenderId;
                        var inviterPlayerId = declinePayload.PlayerId;
                        
                        lock (ServerConnectedPlayers)
                        {
                            if (ServerConnectedPlayers.ContainsKey(inviterPlayerId))
                            {
                                if(IsInRoom(inviterPlayerId))
                                {
                                    if (ServerConnectedPlayers.ContainsKey(srcPlayerId))
                                    {
                                        var srcPlayer = ServerConnectedPlayers[srcPlayerId];
                                        SendInvitationDeclinedMessage(srcPlayer.Player, inviterPlayerId);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("Bad PlayerIdPayload");
                    }

                    break;
                case MessageType.TRY_JOIN_ROOM:
                    if (message.Payload is TryJoinRoomPayload joinPayload)
                    {
                        // Joining by room ID, either as a player or as a spectator. TryJoinRoom
                        // does the access checks and sends any refusal itself.
                        TryJoinRoom(message.SenderId, joinPayload.GameRoomId, joinPayload.AsSpectator);
                    }
                    else
                    {
                        throw new Exception("Bad GameRoomIdPayload");
                    }
                    break;
                // Leaving requires the payload's room ID to match the room the server has for the
                // sender. A mismatch or having no room throws instead of replying.
                case MessageType.LEAVE_GAME_ROOM:
                    if (message.Payload is GameRoomIdPayload leaveGameRoomPayload)
                    {
                        var srcPlayerId = message.SenderId;
                        lock (ServerConnectedPlayers)
                        {
                            if (ServerConnectedPlayers.ContainsKey(srcPlayerId))
                            {
                                var roomId = GetRoomId(srcPlayerId);
                                if (roomId != null)
                                {
                                    if (roomId == leaveGameRoomPayload.GameRoomId)
                                    {
                                        // Removes the player from every room that lists them. This
                                        // may delete a room that becomes empty, and it broadcasts
                                        // both lists before the ROOM_LEFT confirmation is queued.
                                        RemovePlayerFromGameRoom(ServerConnectedPlayers[srcPlayerId]);
                                        SendPlayerLeftRoomMessage(srcPlayerId, leaveGameRoomPayload.GameRoomId);
                                    }
                                    else
                                    {
                                        throw new Exception("Wrong game room ID");
                                    }
                                }
                                else
                                {
                                    throw new Exception("Player should be in a game room");
                                }
                            }
                            else
                            {
                                throw new Exception("ServerConnectedPlayers should contain player ID");
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("Bad GameRoomIdPayload");
                    }

                    break;
                case MessageType.PLAYER_ENDED_GAME:
                    if (message.Payload is GameRoomIdPayload endedGamePayload)
                    {
                        lock (ServerConnectedPlayers)
                        {
                            if (ServerConnectedPlayers.ContainsKey(message.SenderId))
                            {
                                if (GameRooms.ContainsKey(endedGamePayload.GameRoomId))
                                    GameRooms[endedGamePayload.GameRoomId].PlayerEndedGame(this, message.SenderId);
                                else
                                    throw new Exception("GameRooms should contain gameRoomId");
                            }
                            else
                            {
                                throw new Exception("ServerConnectedPlayers should contain player ID");
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("Bad GameRoomIdPayload");
                    }

                    break;
                case MessageType.JOIN_TEAM:
                    if (message.Payload is TeamPayload joinTeamPayload)
                    {
                        lock (ServerConnectedPlayers)
                        {
                            if (ServerConnectedPlayers.ContainsKey(message.SenderId))
                            {
                                if (GameRooms.ContainsKey(joinTeamPayload.GameRoomId))
                                    GameRooms[joinTeamPayload.GameRoomId].PlayerJoinTeam(this, message.SenderId,
                                        joinTeamPayload.TeamId);
                                else
                                    throw new Exception("GameRooms should contain gameRoomId");
                            }
                            else
                            {
                                throw new Exception("ServerConnectedPlayers should contain player ID");
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("Bad TeamPayload");
                    }

                    break;
                case MessageType.SETTINGS:
                    if (message.Payload is Bsp settingsPayload)
                    {
                        var gameRoomId = settingsPayload.GameRoomId;
                        if (GameRooms.ContainsKey(gameRoomId))
                            GameRooms[gameRoomId].TryUpdateSettings(this, message.SenderId,
                                GetSettingsFromSettingsPayload(settingsPayload));
                        else
                            throw new Exception("GameRooms should contain gameRoomId");
                    }
                    else
                    {
                        throw new Exception("Bad " + typeof(Bsp).ToString().Split('.').Last());
                    }

                    break;
                case MessageType.TIME_SETTINGS:
                    TimeSettingsReceived(message);
                    break;
                // Unpacks the payload fields for the room. The vocabulary level comes from the
                // subclass, since GameSettingsPayload does not provide it directly here.
                case MessageType.GAME_SETTINGS:
                    if (message.Payload is Gsp gameSettingsPayload)
                    {
                        var gameRoomId = gameSettingsPayload.GameRoomId;
                        if (GameRooms.ContainsKey(gameRoomId))
                        {
                            GameRooms[gameRoomId].TryUpdateGameSettings(
                                this,
                                message.SenderId,
                                gameSettingsPayload.GameSettings,
                                gameSettingsPayload.IsJokerGame,
                                gameSettingsPayload.OdsNum,
                                GetVocLevel(gameSettingsPayload)
                            );
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad " + typeof(Gsp).ToString().Split('.').Last());
                    }

                    break;
                
                // Spectator word updates and chat messages are passed to the room to broadcast.
                // The sender ID is not passed, so the payload alone identifies what is shown.
                case MessageType.SPEC_CURRENT_WORD_UPDATE:
                    if (message.Payload is CurrentWordUpdatePayload currentWordUpdatePayload)
                    {
                        var gameRoomId = currentWordUpdatePayload.GameRoomId;
                        if (GameRooms.ContainsKey(gameRoomId))
                        {
                            GameRooms[gameRoomId].TryBroadcastSpecCurrentWordUpdate(this, currentWordUpdatePayload);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad CurrentWordStatePayload");
                    }

                    break;
                case MessageType.SPEC_BEST_WORD_UPDATE:
                    if (message.Payload is Bwup bestWordStatePayload)
                    {
                        var gameRoomId = bestWordStatePayload.GameRoomId;
                        if (GameRooms.ContainsKey(gameRoomId))
                        {
                            GameRooms[gameRoomId].SpecNewBestWord(
                                this,
                                bestWordStatePayload);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad " + typeof(Bwup).ToString().Split('.').Last());
                    }

                    break;
                case MessageType.START_SPECTATE:
                    if (message.Payload is GameRoomIdPayload startSpectatePayload)
                    {
                        if (GameRooms.ContainsKey(startSpectatePayload.GameRoomId))
                        {
                            GameRooms[startSpectatePayload.GameRoomId].StartSpectate(
                                this,
                                message.SenderId);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain game room ID");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad GameRoomIdPayload");
                    }

                    break;
                case MessageType.STOP_SPECTATE:
                    if (message.Payload is GameRoomIdPayload stopSpectatePayload)
                    {
                        if (GameRooms.ContainsKey(stopSpectatePayload.GameRoomId))
                        {
                            GameRooms[stopSpectatePayload.GameRoomId].StopSpectate(
                                this,
                                message.SenderId);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain game room ID");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad GameRoomIdPayload");
                    }

                    break;
                
                case MessageType.TCHAT_MESSAGE:
                    if (message.Payload is TchatMessagePayload tchatMessagePayload)
                    {
                        if (GameRooms.ContainsKey(tchatMessagePayload.GameRoomId))
                        {
                            GameRooms[tchatMessagePayload.GameRoomId].BroadcastTchatMessage(
                                this,
                                tchatMessagePayload);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain game room ID");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad TchatMessagePayload");
                    }

                    break;
                #endregion
            }
        }
        
        /// <summary>
        /// Lets a connected player enter an existing room. Entry is allowed if the room is public,
        /// if SecurityTool grants access to private rooms, or if the room accepts this player back
        /// as a reconnection. A null error text means the join worked, and any non-null text is
        /// sent as ROOM_CANT_BE_JOINED.
        /// </summary>
        protected void TryJoinRoom(string playerId, string roomId, bool asSpectator)
        {
            string errorMessage;
            if (GameRooms.ContainsKey(roomId))
            {
                // The room is looked up outside the lock, so the join below works on the room
                // object fetched here.
                var gameRoom = GameRooms[roomId];
                if (gameRoom.IsPublic || SecurityTool.CanJoinPrivateRoom(playerId) || gameRoom.CanReconnect(playerId))
                {
                    lock (ServerConnectedPlayers)
                    {
                        // A player already listed in any room is refused here, before the room's
                        // own checks run.
                        if (GetRoomId(playerId) == null)
                        {
                            // The indexer requires the player to be connected. An unknown ID
                            // throws KeyNotFoundException here.
                            var srcPlayerInfo = ServerConnectedPlayers[playerId];
                            var joiningRoomPlayerState =
                                asSpectator ? JoiningRoomPlayerState.SPECTATOR : JoiningRoomPlayerState.DEFAULT;
                            errorMessage = gameRoom.TryAddPlayer(this, srcPlayerInfo.Player, 
                                joiningRoomPlayerState);

                            CheckRoomsValidity();
                            RoomPlayerInfosUpdated();
                        }
                        else
                        {
                            errorMessage =
                                LeaveCurrentRoomFirstMessage;
                        }
                    }
                }
                else
                {
                    errorMessage =
                        $"{(BasePage.Connector.IsRoomNameArena ? "Cette arène est privée et requiert une invitation de la part du maître de l'arène pour la rejoindre." : "Ce match est privé et requiert une invitation de la part du maître du match pour le rejoindre.")}";
                }
            }
            else
            {
                errorMessage =
                    $"{(BasePage.Connector.IsRoomNameArena ? "Cette arène" : "Ce match")} n'existe plus.";
            }

            if (errorMessage != null)
            {
                SendRoomCantBeJoinedMessage(playerId, errorMessage);
            }
        }
        
        
        /// <summary>
        /// Registers a new room and seats its creator. The room must be in GameRooms before
        /// TryAddPlayer so that room lookups by player work straight away. The lists are broadcast
        /// afterwards so that subscribers see both the new room and the creator's new location.
        /// </summary>
        protected void HandleGameRoomCreation(Gr gameRoom, string playerId)
        {
            // Rooms are keyed by RoomId. A second room with the same ID throws instead of
            // replacing the first.
            if (!GameRooms.TryAdd(gameRoom.RoomId, gameRoom))
                throw new Exception("GameRoom was not added to GameRooms");

            var srcPlayerInfo = ServerConnectedPlayers[playerId];
            // The add result is not checked: a creator is expected to be accepted as the first
            // player of an empty room.
            gameRoom.TryAddPlayer(this, srcPlayerInfo.Player,
                JoiningRoomPlayerState.FIRST_PLAYER);

            CheckRoomsValidity();
            RoomsListUpdated();
            RoomPlayerInfosUpdated();
        }
        
        
        private void SendRoomCreationFailureMessage(string playerId, string errorMessage)
        {
            var sendMessage = new Message(MessageType.ROOM_CREATION_FAILED, Id, 
                ErrorMessagePayload.Build(errorMessage));
            TrySendMessage(playerId, sendMessage);
        }
        
        /// <summary>
        /// Sends an invitation from a player who is in a room to another connected player who is
        /// not. A disconnected inviter makes this a silent no-op. A disconnected or busy invitee
        /// yields INVITATION_FAILED to the inviter. On success, two messages go out: the invitation
        /// to the invitee and an INVITATION_SENT confirmation to the inviter.
        /// </summary>
        private void InviteToPlay(string inviterPlayerId, OnlinePlayer invitedPlayer)
        {
            if (ServerConnectedPlayers.ContainsKey(inviterPlayerId))
            {
                string errorMessage = null;
                if (!ServerConnectedPlayers.ContainsKey(invitedPlayer.Id))
                {
                    errorMessage = "Le joueur invité s'est déconnecté du serveur.";
                }
                else if (IsInRoom(invitedPlayer.Id))
                {
                    errorMessage =
                        $"Le joueur invité est déjà dans {(BasePage.Connector.IsRoomNameArena ? "une arène" : "un match")}.";
                }

                if (errorMessage != null)
                {
                    // Error message
                    SendCantBeInvitedMessage(inviterPlayerId, invitedPlayer, errorMessage);
                }
                else
                {
                    // Inviting is only meaningful from inside a room, because an accepted
                    // invitation joins the inviter's room. An inviter without a room is treated as
                    // a broken state and throws.
                    if (!IsInRoom(inviterPlayerId))
                        throw new Exception("Player should be in a room yet");
                    SendInvitationMessages(ServerConnectedPlayers[inviterPlayerId].Player, 
                        invitedPlayer.Id);
                }
            }
        }
        
        
        
        



        /// <summary>
        /// Sends the full rooms list, not a diff, to every subscribed player, or only to dstId when
        /// one is given. The dstId path is used right after a subscription and skips the
        /// subscription filter.
        /// </summary>
        public void RoomsListUpdated(string dstId = null)
        {
            // The room snapshot is built once and shared by every send.
            var roomsToSend = GameRooms.Values
                .Select(room => room.GameRoomTransfer)
                .ToList();

            var subscribedPlayers = GetRoomsListUpdateSubscribedPlayers;

            if (dstId != null)
            {
                subscribedPlayers = new List<string>(){dstId};
            }

            foreach (var playerId in subscribedPlayers)
            {
                SendRoomsList(playerId, roomsToSend);
            }
        }
        /// <summary>
        /// Sends one entry per connected player, giving that player's room ID, name and state, to
        /// the subscribers, or only to dstId. Players in no room get null room fields and false
        /// flags, so the list also shows who is free to invite.
        /// </summary>
        public void RoomPlayerInfosUpdated(string dstId = null)
        {
            var subscribedPlayers = GetRoomPlayerInfosListUpdateSubscribedPlayers;

            if (dstId != null)
            {
                subscribedPlayers = new List<string>(){dstId};
            }

            var roomPlayerInfos = new List<RoomPlayerInfo>();
            foreach (var playerInfo in ServerConnectedPlayers.Values)
            {
                // GetRoom scans every room for each player. The cost grows with connected players
                // times room sizes, and it is paid on every broadcast.
                var playerRoom = GetRoom(playerInfo.Player.Id);
                var roomPlayerInfo = new RoomPlayerInfo(
                    playerInfo.Player,
                    playerRoom?.RoomId,
                    playerRoom?.RoomName,
                    playerRoom?.IsGameInProgressAndNotEnded ?? false,
                    playerRoom?.IsPublic == true,
                    playerRoom?.IsRoomFullOfPlayers ?? false,
                    playerRoom?.IsRoomFullOfSpecs ?? false,
                    playerRoom?.PersistentGamePlayerIds                    
                );
                roomPlayerInfos.Add(roomPlayerInfo);
            }

            foreach (var playerId in subscribedPlayers)
            {
                SendRoomPlayerInfosList(playerId, roomPlayerInfos);
            }
        }

        /// <summary>
        /// Re-evaluated on each enumeration. The subscriber set is read at send time, not when the
        /// property is fetched.
        /// </summary>
        private IEnumerable<string> GetRoomsListUpdateSubscribedPlayers => 
            ServerConnectedPlayers.Values
                .Where(playerInfo => playerInfo.IsSubscribedToRoomsListUpdate)
                .Select(playerInfo => playerInfo.Player.Id);
        private IEnumerable<string> GetRoomPlayerInfosListUpdateSubscribedPlayers => 
            ServerConnectedPlayers.Values
                .Where(playerInfo => playerInfo.IsSubscribedToRoomPlayerInfosListUpdate)
                .Select(playerInfo => playerInfo.Player.Id);

        /// <summary>
        /// A diagnostic only: it maps each player ID to the first room found containing it and logs
        /// every later room that also contains that ID. It changes no state. For example, a player
        /// in rooms A and B is logged once, as "in two rooms: B | A".
        /// </summary>
        protected void CheckRoomsValidity()
        {
            var roomsList = new Dictionary<string, string>();
            foreach (var gameRoom in GameRooms.Values)
            {
                foreach (var gameRoomPlayer in gameRoom.Players.Values)
                {
                    var playerId = gameRoomPlayer.PlayerId;
                    if (roomsList.ContainsKey(playerId))
                    {
                        Logger.Log(OnlineMode + " ERROR | " + "Player " + playerId + " is in two rooms: " +
                                   gameRoom.RoomId + " | " +
                                   roomsList[playerId]);
                    }
                    else
                    {
                        roomsList.Add(playerId, gameRoom.RoomId);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a login request. The payload version must equal this build's online-mode
        /// version, otherwise the client gets WRONG_ONLINE_MODE_VERSION with both versions and
        /// nothing else happens. With a matching version, the connection ID is reduced to a license
        /// number and the login goes ahead, waiting first if the licensed-players database is being
        /// refreshed.
        /// </summary>
        private void TryConnectAsPlayer(Socket srcSocket, string playerId, Payload payload, 
            bool forceConnection = false)
        {
            if (payload is OnlineModeVersionPayload onlineModeVersionPayload)
            {
                var versionReceived = onlineModeVersionPayload.Version;
                var currentVersion = BasePage.PlatformDependant.OnlineModeVersion;
                if (versionReceived.Equals(currentVersion))
                {
                    // If the user is debugging, the value is like : sender == 'licenseNumber-UUID'
                    var isDebug = playerId.Contains('-');
                    // For example, "12345-abc-def" yields the license "12345". The full sender ID
                    // is kept separately as the connection key.
                    var realLicenseNumber = isDebug ? playerId.Split('-')[0] : playerId;
                    
                    // While a refresh is in progress the login is retried once, 3000 ms later. If
                    // the refresh is still running then, the client gets PLAYER_CONNECTION_KO
                    // instead of waiting longer.
                    if (UpdatingLicenciesDatabase)
                    {
                        // Wait for updating the licencies DB is done before attempting connection
                        DelayTool.DelayAction(3000, () =>
                        {
                            if (UpdatingLicenciesDatabase)
                            {
                                //Still updating
                                RetrievePlayerFailure(srcSocket, playerId);
                                return;
                            }
        
                            TryConnectAsPlayer(srcSocket, isDebug, playerId, realLicenseNumber, forceConnection);
                        });
                    }
                    else
                    {
                        TryConnectAsPlayer(srcSocket, isDebug, playerId, realLicenseNumber, forceConnection);
                    }
                    
                }
                else
                {
                    var sendMessage = new Message(MessageType.WRONG_ONLINE_MODE_VERSION, Id,
                        new WrongVersionPayload(versionReceived, currentVersion));
                    SendMessage(srcSocket, sendMessage, playerId);
                }
            }
            else
            {
                throw new Exception("Bad OnlineModeVersionPayload");
            }
        }

        // Must block
        private void TryConnectAsPlayer(Socket srcSocket, bool isDebug, string senderId, string realLicenseNumber, 
            bool forceConnection = false)
        {
            
            // The lookup result decides between completing the login and starting a database
            // refresh. An unknown license number is not refused yet: it is looked up again after
            // UpdateLicenciesDatabase has run.
            lock (RetrievePlayerInfoLock)
            {
                var retrievedPlayer = RetrievePlayerFromLicenseNumber(realLicenseNumber);
                
                // If credentials are ok, save the player info to the server and reply with a success
                if (retrievedPlayer != null)
                {
                    RetrievePlayerSuccess(srcSocket, isDebug, retrievedPlayer, realLicenseNumber, 
                        senderId, forceConnection);
                }
                else
                {
                    UpdateLicenciesDatabase(srcSocket, isDebug, senderId, realLicenseNumber);
                }
            }

        }
        
        /// <summary>
        /// The three lookups below all derive a player's room by scanning GameRooms, since there is
        /// no separate player-to-room index.
        /// </summary>
        private bool IsInRoom(string playerId)
        {
            return PlayerRoomsList(playerId).Any();
        }
        private Gr GetRoom(string playerId)
        {
            var rooms = PlayerRoomsList(playerId);
            // More than one room for a player breaks the one-room rule that the join paths
            // enforce. It is logged, and the first room found is returned.
            if (rooms.Count > 1)
            {
                Logger.Log(OnlineMode + " ERROR | " + "Player " + playerId + " is in several rooms: " + String.Join(", ", rooms));
            }
            return rooms.Any() ? rooms[0] : default(Gr);
        }

        private string GetRoomId(string playerId)
        {
            var rooms = PlayerRoomsList(playerId);
            
            if (rooms.Count > 1)
            {
                Logger.Log(OnlineMode + " ERROR | " + "Player " + playerId + " is in several rooms: " + String.Join(", ", rooms));
            }
            
            // Take first for now
            return rooms.Any() ? rooms[0].RoomId : null;
        }

        /// <summary>
        /// Lists every room whose Players values include the given ID. The scan order follows the
        /// order in which the concurrent dictionary enumerates, so "first" in the callers is not
        /// tied to creation order.
        /// </summary>
        private List<Gr> PlayerRoomsList(string playerId)
        {
            var rooms = new List<Gr>();
            foreach (var gameRoom in GameRooms.Values)
            {
                foreach (var gameRoomPlayer in gameRoom.Players.Values)
                {
                    if (playerId.Equals(gameRoomPlayer.PlayerId))
                    {
                        rooms.Add(gameRoom);
                    }
                }
            }

            return rooms;
        }



        // Must block
        private void RetrievePlayerSuccess(Socket srcSocket, bool isDebug, OnlinePlayer player,
            string realLicenseNumber, string licenseNumber, bool forceConnection = false)
        {
            // Completes a login once the license is known. In debug mode, the player's
            // LicenseNumber is overwritten with the full sender ID, so debug clients sharing one
            // license appear as distinct players. The whitelist check still uses the real license
            // number.
            AssertTool.AssertNotNull(player);
            
            if (isDebug)
            {
                player.LicenseNumber = licenseNumber;
            }
            
            lock (ServerConnectedPlayers)
            {
                // With the whitelist disabled, every known license gets in. Otherwise the real
                // license must appear in the whitelist file.
                if (!BasePage.Connector.UseWhitelist || IsLicenceNumberWhitelisted(realLicenseNumber))
                {
                    var alreadyConnectedPlayerId = ServerConnectedPlayers.ContainsKey(licenseNumber);
                    // A forced login evicts the existing session: its socket is removed from the
                    // maps and rooms, then disconnected. The new socket then continues as if
                    // nobody had been connected under that ID.
                    if (alreadyConnectedPlayerId && forceConnection)
                    {
                        // Disconnect the already connected player
                        var alreadyConnectedSocket = ServerConnectedPlayers[licenseNumber].Socket;
                        TryRemoveConnectedPlayer(alreadyConnectedSocket);
                        DisconnectSocket(alreadyConnectedSocket);
                        alreadyConnectedPlayerId = false;
                    }

                    // Without force, a duplicate login gets ALREADY_CONNECTED_PLAYER on the new
                    // socket, and the existing session is kept.
                    if (alreadyConnectedPlayerId)
                    {
                        var sendMessage = new Message(MessageType.ALREADY_CONNECTED_PLAYER, Id,
                            PlayerIdPayload.Build(licenseNumber));
                        SendMessage(srcSocket, sendMessage, licenseNumber);
                    }
                    else
                    {
                        var playerInfo = new ServerPlayerInfo(player, srcSocket);
                        // The player is keyed by the sender ID, not by the license alone, which
                        // matches the IDs used in every later message.
                        if (ServerConnectedPlayers.TryAdd(licenseNumber, playerInfo))
                        {
                            // Sending for this ID is started before the connection-OK reply is
                            // queued. That reply lists all connected players, the new one
                            // included. The other clients are then notified, and the room-player
                            // infos are rebroadcast.
                            StartSending(licenseNumber);
                            var sendMessage = new Message(MessageType.PLAYER_CONNECTION_OK, Id,
                                new OnlinePlayersPayload(ConnectedPlayersList.Values.ToList()));
                            AddMessageToQueue(srcSocket, sendMessage, licenseNumber);
                            BroadcastNewClientConnected(player);
                            RoomPlayerInfosUpdated();
                        }
                        else
                        {
                            throw new Exception("Data was not added to ServerConnectedPlayers");
                        }
                    }
                }
                else
                {
                    var errorMessage = GetWhitelistErrorMessage(licenseNumber);
                    var sendMessage = new Message(MessageType.NOT_WHITELISTED_PLAYER, Id,
                        new NotWhitelistedPlayerPayload(licenseNumber, errorMessage));
                    SendMessage(srcSocket, sendMessage, licenseNumber);
                }

                 
            }
        }

        /// <summary>
        /// Reads the whitelist file and tests each line for the license. A missing file accepts
        /// everyone. A read error is logged and rejects the player.
        /// </summary>
        private bool IsLicenceNumberWhitelisted(string playerLicenseNumber)
        {
            var whitelistTxtPath = WhitelistFilePath;

            if (!FileTool.DoesFileExist(whitelistTxtPath))
            {
                Logger.Log(OnlineMode + " error | Le fichier " + whitelistTxtPath + " n'existe pas (connexion de " + playerLicenseNumber + ").");
                
                // No whitelist -> accept every one
                return true;
            }

            FileStream whitelistTxtFile = null;
            StreamReader reader = null;
            
            try
            {
                whitelistTxtFile = new FileStream(whitelistTxtPath, FileMode.Open, FileAccess.Read);
                reader = new StreamReader(whitelistTxtFile);
                // Splitting on '\n' leaves any '\r' at the line ends, which the Trim below
                // removes, so files with either line ending match.
                var whitelistContent = reader.ReadToEnd().Split('\n').ToList();
                foreach (var licenceNumber in whitelistContent)
                {
                    // Everything after '#' is a comment. For example, the line "12345 # club"
                    // matches the license "12345" and nothing else, because the comparison is
                    // exact.
                    if (licenceNumber.Split('#')[0].Trim().Equals(playerLicenseNumber))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(OnlineMode + " ERROR | " + e);
            }
            finally
            {
                // Both the stream and the reader are closed, each in its own try, so a failure
                // closing one does not stop the other from being closed.
                if (whitelistTxtFile != null)
                {
                    try
                    {
                        whitelistTxtFile.Close();
                    }
                    catch (IOException e)
                    {
                        Logger.Log(e.ToString());
                    }
                }

                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (IOException e)
                    {
                        Logger.Log(e.ToString());
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The same file is used for the access check and for the refusal text.
        /// </summary>
        private static string WhitelistFilePath => 
            Path.Combine(BasePaths.AppDirectoryPath, "whitelist.txt");

        /// <summary>
        /// The refusal given to a player who asks to enter a room while still in another.
        /// </summary>
        private static string LeaveCurrentRoomFirstMessage =>
            $"Veuillez quitter votre {(BasePage.Connector.IsRoomNameArena ? "arène actuelle avant d'en rejoindre une nouvelle" : "match actuel avant d'en rejoindre un nouveau")}.";
        
        
        
        
        /// <summary>
        /// Builds the text sent with NOT_WHITELISTED_PLAYER. By default it names the Classic or
        /// Battle mode. If the first line of the whitelist file contains "//", that line with every
        /// "//" removed and trimmed replaces the default. For example, "// Members only" becomes
        /// "Members only".
        /// </summary>
        private string GetWhitelistErrorMessage(string playerLicenseNumber)
        {
            var errorMessage =
                $"Vous n'êtes pas autorisé à jouer en mode {(BasePage.Connector.IsClassic ? "Classique" : "Battle")}.";
            var whitelistTxtPath = WhitelistFilePath;

            if (FileTool.DoesFileExist(whitelistTxtPath))
            {
                FileStream whitelistTxtFile = null;
                StreamReader reader = null;
            
                try
                {
                    whitelistTxtFile = new FileStream(whitelistTxtPath, FileMode.Open, FileAccess.Read);
                    reader = new StreamReader(whitelistTxtFile);
                    var whitelistContent = reader.ReadToEnd().Split('\n').ToList();

                    if (whitelistContent.Any())
                    {
                        // Only the first line is checked for the custom message. The access check
                        // reads that line too, but it would match a license only if its text were
                        // one.
                        if (whitelistContent[0].Contains("//"))
                        {
                            errorMessage = whitelistContent[0].Replace("//", "").Trim();
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(OnlineMode + " ERROR | " + e);
                }
                finally
                {
                    if (whitelistTxtFile != null)
                    {
                        try
                        {
                            whitelistTxtFile.Close();
                        }
                        catch (IOException e)
                        {
                            Logger.Log(e.ToString());
                        }
                    }

                    if (reader != null)
                    {
                        try
                        {
                            reader.Close();
                        }
                        catch (IOException e)
                        {
                            Logger.Log(e.ToString());
                        }
                    }
                }
            }
            else
            Logger.Log(OnlineMode + " error | Le fichier " + whitelistTxtPath + " n'existe pas (connexion de " + playerLicenseNumber + ").");

            return errorMessage;
        }
        
        
        
        
        
        
        
        
        
        
        
        
        /// <summary>
        /// Sends PLAYER_CONNECTION_KO straight to the socket, since a player who failed to log in
        /// has no entry in ServerConnectedPlayers to send through.
        /// </summary>
        private void RetrievePlayerFailure(Socket srcSocket, string senderId)
        {
            var sendMessage = new Message(MessageType.PLAYER_CONNECTION_KO, Id,
                PlayerIdPayload.Build(senderId));
            SendMessage(srcSocket, sendMessage, senderId);
        }

        // Must block
        public OnlinePlayer? RetrievePlayerFromLicenseNumber(string licenseNumber)
        {
            // Each call opens the database read-only, loads every currently licensed player,
            // closes the database and then searches the list in memory for an exact license match.
            // Any exception is logged and reported as null, the same result as an unknown license.
            try
            {
                var connection =
                    new SQLiteConnection(BasePage.FileTool.LicensedPlayersEditableFilePath, SQLiteOpenFlags.ReadOnly, storeDateTimeAsTicks: true);
                var licensedPlayers = DatabaseTool.LoadCurrentlyLicensedPlayers(connection);
                DatabaseTool.CloseReadOnlyDatabase(connection);
                var retrievedTournamentPlayer =
                    licensedPlayers.Find(player => player.LicenseNumber.Equals(licenseNumber));
                return retrievedTournamentPlayer != null ? new OnlinePlayer(retrievedTournamentPlayer) : null;
            }
            catch (Exception e)
            {
                Logger.Log(OnlineMode + " ERROR | " + e);
            }

            return null;
        }

        /// <summary>
        /// Refreshes the licensed-players database in the background and retries the login
        /// afterwards. UpdatingLicenciesDatabase is set first, so that logins arriving meanwhile
        /// wait in TryConnectAsPlayer. Of the three callbacks, the first logs the update and
        /// retries the lookup, the second answers PLAYER_CONNECTION_KO, and the third clears the
        /// flag.
        /// </summary>
        private void UpdateLicenciesDatabase(Socket srcSocket, bool isDebug, string senderId,
            string realLicenseNumber)
        {
            UpdatingLicenciesDatabase = true;
            TryAutoUpdateLicenciesDatabaseTask.DoInBackgroundAsync(
                () =>
                {
                    Logger.Log(OnlineMode + " | licencies.db file updated");
                    OnlinePlayer retrievedPlayer;
                    // The retry takes the same lock as a direct login, so it cannot overlap
                    // another lookup.
                    lock (RetrievePlayerInfoLock)
                    {
                        retrievedPlayer = RetrievePlayerFromLicenseNumber(realLicenseNumber);
                    }

                    if (retrievedPlayer != null)
                    {
                        // The retry is never forced. A player already connected under this ID is
                        // refused with ALREADY_CONNECTED_PLAYER even if the original request was
                        // forced.
                        RetrievePlayerSuccess(srcSocket, isDebug, retrievedPlayer, realLicenseNumber, 
                            senderId, false);
                    }
                    else
                    {
                        RetrievePlayerFailure(srcSocket, senderId);
                    }
                },
                    () =>
                    {
                        RetrievePlayerFailure(srcSocket, senderId);
                    },
                    () =>
                    {
                        UpdatingLicenciesDatabase = false;
                    }
            );
        }
        
        
        /// <summary>
        /// Removes the player from each room that lists them. TryRemovePlayer returning false means
        /// the room should end, so the room is taken out of GameRooms and told it is being deleted.
        /// Both lists are broadcast afterwards, even when the player was in no room.
        /// </summary>
        private void RemovePlayerFromGameRoom(ServerPlayerInfo playerInfo)
        {
            // PlayerRoomsList returns a fresh list, so rooms can be removed from GameRooms inside
            // this loop.
            foreach (var room in PlayerRoomsList(playerInfo.Player.Id))
            {
                var roomId = room.RoomId;
                Logger.Log(OnlineMode + " | Removing player '" + playerInfo.Player.Id + 
                           "' from game room " + roomId);
                if (!GameRooms[roomId].TryRemovePlayer(this, playerInfo.Player))
                {
                    // Should remove the room
                    if (GameRooms.TryRemove(roomId, out var gameRoom))
                    {
                        gameRoom.DeletingRoom();
                    }
                    else
                    {
                        throw new Exception("Game room was not removed from GameRooms list");
                    }
                }
            }
            RoomsListUpdated();
            RoomPlayerInfosUpdated();
        }
        
        
        /// <summary>
        /// Runs when reading from a client socket fails, which usually means the client went away.
        /// After the base handling, the player owning that socket is removed under the players
        /// lock, which also takes them out of their rooms.
        /// </summary>
        protected override void ErrorWhileListeningMessages(Socket socket)
        {
            base.ErrorWhileListeningMessages(socket);

            lock (ServerConnectedPlayers)
            {
                TryRemoveConnectedPlayer(socket);
            }
        }

        /// <summary>
        /// Finds the player by socket, since a socket error carries no player ID. It then stops
        /// their outgoing queue, removes them, tells the remaining clients and leaves their rooms.
        /// A socket with no matching player, such as one that never completed a login, is only
        /// logged.
        /// </summary>
        private void TryRemoveConnectedPlayer(Socket socket)
        {
            string senderId = null;
            foreach (var entry in ServerConnectedPlayers)
            {
                if (entry.Value.Socket.Equals(socket))
                {
                    senderId = entry.Key;
                    break;
                }
            }

            Logger.Log(OnlineMode + " | Disconnecting player '" + (senderId ?? "null") + "'");
            if (senderId != null)
            {
                // Sending is cancelled before removal, so nothing more is queued or sent to the
                // socket that is going away.
                CancelMessageSending(senderId);

                if (!ServerConnectedPlayers.ContainsKey(senderId))
                    throw new Exception("ServerConnectedPlayers should contain player ID");

                if (ServerConnectedPlayers.TryRemove(senderId, out var playerInfo))
                {
                    // This runs after the removal, so the disconnect notice goes only to the
                    // players who remain.
                    BroadcastClientDisconnected(playerInfo.Player);
                    RemovePlayerFromGameRoom(playerInfo);
                }
                else
                {
                    throw new Exception("Player was not removed from ServerConnectedPlayers");
                }
            }

        }

        
        /// <summary>
        /// The helpers below each build one message and queue it through TrySendMessage, so a
        /// recipient who has disconnected meanwhile is logged and skipped.
        /// </summary>
        private void SendInvitationDeclinedMessage(OnlinePlayer invitedPlayer, string inviterPlayerId)
        {
            var sendMessage = new Message(MessageType.INVITATION_DECLINED, Id, 
                new OnlinePlayerPayload(invitedPlayer));
            TrySendMessage(inviterPlayerId, sendMessage);
        }
        /// <summary>
        /// The recipient is the player who tried to accept, and the payload names the inviter the
        /// failure concerns.
        /// </summary>
        private void SendInvitationCantBeAcceptedMessage(OnlinePlayer inviterPlayer, 
            string invitedPlayerId, string errorMessage)
        {
            var sendMessage = new Message(MessageType.INVITATION_CANT_BE_ACCEPTED, Id, 
                new PlayerErrorMessagePayload(inviterPlayer, errorMessage));
            TrySendMessage(invitedPlayerId, sendMessage);
        }

        private void SendCantBeInvitedMessage(string srcPlayerId, OnlinePlayer invitedPlayer, 
            string errorMessage)
        {
            var sendMessage = new Message(MessageType.INVITATION_FAILED, Id, 
                new PlayerErrorMessagePayload(invitedPlayer, errorMessage));
            TrySendMessage(srcPlayerId, sendMessage);
        }

        /// <summary>
        /// The invitation carries the inviter's full player data, which the invitee later sends
        /// back in ACCEPT_INVITATION. The inviter is sent only the invitee's ID as confirmation.
        /// </summary>
        private void SendInvitationMessages(OnlinePlayer srcPlayer, string invitedPlayerId)
        {
            
            var sendMessage = new Message(MessageType.INVITE_TO_PLAY, Id, 
                new OnlinePlayerPayload(srcPlayer));
            TrySendMessage(invitedPlayerId, sendMessage);
            var sendMessage2 =
                new Message(MessageType.INVITATION_SENT, Id, PlayerIdPayload.Build(invitedPlayerId));
            TrySendMessage(srcPlayer.Id, sendMessage2);
        }
        private void SendRoomPlayerInfosList(string playerId, List<RoomPlayerInfo> roomPlayerInfos)
        {
            var sendMessage = new Message(MessageType.ROOM_PLAYER_INFOS_LIST, Id,
                new RoomPlayerInfosPayload(roomPlayerInfos));
            TrySendMessage(playerId, sendMessage);
        }


        private void SendRoomsList(string playerId, List<GameRoomTransfer> rooms)
        {
            var sendMessage = new Message(MessageType.ROOMS_LIST, Id,
                new RoomsListPayload(rooms));
            TrySendMessage(playerId, sendMessage);
        }
        
        
        private void SendRoomCantBeJoinedMessage(string playerId, string errorMessage)
        {
            var sendMessage = new Message(MessageType.ROOM_CANT_BE_JOINED, Id,
                ErrorMessagePayload.Build(errorMessage));
            TrySendMessage(playerId, sendMessage);
        }
        
        private void SendPlayerLeftRoomMessage(string playerId, string gameRoomId)
        {
            var sendMessage = new Message(MessageType.ROOM_LEFT, Id,
                GameRoomIdPayload.Build(gameRoomId));
            TrySendMessage(playerId, sendMessage);
        }

        /// <summary>
        /// Every connected player except the newcomer is told; the newcomer already received the
        /// whole list with PLAYER_CONNECTION_OK.
        /// </summary>
        private void BroadcastNewClientConnected(OnlinePlayer newPlayer)
        {
            var newPlayerPayload = new OnlinePlayerPayload(newPlayer);
            var sendMessage = new Message(MessageType.NEW_CLIENT_CONNECTED, Id, newPlayerPayload);
            IEnumerable<string> dstPlayers = ServerConnectedPlayers.Values
                .Where(playerInfo => playerInfo.Player.Id != newPlayer.Id)
                .Select(playerInfo => playerInfo.Player.Id);
            TrySendMessage(sendMessage, dstPlayers);
        }
        private void BroadcastClientDisconnected(OnlinePlayer newPlayer)
        {
            var sendMessage = new Message(MessageType.CLIENT_DISCONNECTED, Id,
                PlayerIdPayload.Build(newPlayer.Id));
            var playerIds = ServerConnectedPlayers.Values.Select(playerInfo => playerInfo.Player.Id).ToList();
            TrySendMessage(sendMessage, playerIds);
        }

        /// <summary>
        /// Builds a new ID-to-player dictionary on each access, a point-in-time copy of the
        /// connected players.
        /// </summary>
        private Dictionary<string, OnlinePlayer> ConnectedPlayersList =>
            ServerConnectedPlayers
                .ToDictionary(
                    keyValuePair => keyValuePair.Key,
                    keyValuePair => keyValuePair.Value.Player);
        /// <summary>
        /// Fan-out over the given IDs. IDs that are no longer connected are logged one by one and
        /// skipped, without stopping the rest.
        /// </summary>
        public void TrySendMessage(Message message, IEnumerable<string> playerIds)
        {
            foreach (var playerId in playerIds)
            {
                TrySendMessage(playerId, message);
            }
        }
        /// <summary>
        /// Resolves the ID to its current socket and queues the message there. Sending to an
        /// unknown ID only logs an error and does not throw.
        /// </summary>
        private void TrySendMessage(string playerId, Message message)
        {
            if(ServerConnectedPlayers.ContainsKey(playerId))
                AddMessageToQueue(ServerConnectedPlayers[playerId].Socket, message, playerId);
            else
            {
                Logger.Log(OnlineMode + " ERROR | " + "PlayerSockets should contain playerId");
            }
        }

        /// <summary>
        /// Returns null when the ID is not connected.
        /// </summary>
        public OnlinePlayer? GetOnlinePlayerFromId(string playerId)
        {
            if (!ConnectedPlayersList.ContainsKey(playerId))
                return null;

            return ConnectedPlayersList[playerId];
        }
        /// <summary>
        /// Shuts the server down: every room is told it is being deleted, every client socket is
        /// disconnected, the listening socket is closed and all sending is cancelled. Closing the
        /// listener ends the accept loop through its exception path. Set IsBeingManuallyDestructed
        /// beforehand to stop that path from reporting an error on the UI.
        /// </summary>
        public void Destroy()
        {
            Logger.Log(OnlineMode + " | Destroying server");
            foreach (var gameRoom in GameRooms.Values)
            {
                gameRoom.DeletingRoom();
            }
            
            
            foreach (var playerInfo in ServerConnectedPlayers.Values)
            {
                DisconnectSocket(playerInfo.Socket);
            }

            // ServerSocket is null when the bind failed in the constructor, hence the
            // null-conditional close.
            ServerSocket?.Close();
            CancelMessageSending();
        }
        
        /// <summary>
        /// Checked by the accept-loop error handler to tell a requested shutdown from a failure.
        /// </summary>
        public bool IsBeingManuallyDestructed { get; set; }
        /// <summary>
        /// False only when the constructor could not bind the port.
        /// </summary>
        public bool IsOnline => ServerSocket != null;
        /// <summary>
        /// Set while a background refresh of the licensed-players database runs. Login attempts
        /// read it to decide whether to wait before looking a license up.
        /// </summary>
        private bool UpdatingLicenciesDatabase { get; set; }

        private Socket ServerSocket { get; }
        /// <summary>
        /// Connected players keyed by sender ID: the license number, or the full license-plus-UUID
        /// ID in debug mode. It is also used as the lock object for multi-step changes to players
        /// and rooms.
        /// </summary>
        private ConcurrentDictionary<string, ServerPlayerInfo> ServerConnectedPlayers { get; }
        /// <summary>
        /// Live rooms keyed by RoomId. Room membership is stored only in each room's Players, which
        /// the lookups in this class scan.
        /// </summary>
        protected ConcurrentDictionary<string, Gr> GameRooms { get; }
    }
}
