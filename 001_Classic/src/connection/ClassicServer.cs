/*
 * Routes Classic-mode client messages to the game room named by their room ID, or to helpers that
 * create, load or join Dg matches from backups; message types not handled here fall through to the
 * base server. Slow work runs off the receiving thread: background tasks fetch backups, ranks,
 * matchmaking games and Dg lists, then call the public methods here (MatchRetrieved,
 * RanksRetrieved, DgListRetrieved and others), which build and send the replies. Notification
 * tokens and last-connection timestamps live in small SQLite files in one server folder, each file
 * behind its own lock. An in-memory Elo cache fed by RanksRetrieved backs GetPlayerElo and a
 * ranking that is rebuilt only when stale, and Init starts daily jobs that reschedule themselves
 * until the shared token is cancelled.
 */
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.connection.clientserver.serverbackup;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using Classic.connection.serverbackup;
using Classic.tools;
using SQLite;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using RetrievedDgClassicMatchInfo = Classic.connection.serverbackup.RetrievedDgClassicMatchInfo<TalreLia.connection.clientserver.serverbackup.GameWithRoundSettingsBackupJson>;
using RetrievedClassicMatchInfo = Classic.connection.serverbackup.RetrievedClassicMatchInfo<TalreLia.connection.clientserver.serverbackup.GameWithRoundSettingsBackupJson>;

namespace Classic.connection
{
    /// <summary>
    /// Binds the generic base server to the Classic room interface, settings, payload and player
    /// types. GameRooms, ServerConnectedPlayers, TrySendMessage, TryJoinRoom,
    /// HandleGameRoomCreation and the other members used here without a declaration are inherited,
    /// so their threading and failure behaviour is set by the base.
    /// </summary>
    public class ClassicServer : BaseServer<IClassicBaseGameRoom, ClassicBaseSettings, BestWordPayload, CreateClassicRoomPayload, ClassicBaseSettingsPayload, GameSettingsPayload, ClassicOnlinePlayer>
    {
        /// <summary>
        /// One lock object shared by TryUpdateNotificationToken, GetNotificationTokens and
        /// RemoveNotificationTokens, so only one of them has notification_tokens.db open at a time.
        /// Each of the three wraps its lock in a pair of Logger.TryLogLockInfo calls that record
        /// entering and releasing it.
        /// </summary>
        private object NotificationTokenLock { get; } = new object();

        /// <summary>
        /// Passes the port, the mode flags and a new ClassicPayloadHelper straight to the base. The
        /// three collections are built here because the handlers and scheduled jobs read them
        /// without null checks, and the properties cannot be assigned from outside the class.
        /// </summary>
        public ClassicServer(int port, bool isMatchEnabled, bool isRankedMatchEnabled, bool isRennetoServerInMaintenance, bool isLocal = false) :
            base(port, new ClassicPayloadHelper(), isLocal, isMatchEnabled, isRankedMatchEnabled, isRennetoServerInMaintenance)
        {
            // Maps player ID to Elo. Writes and multi-step reads take a lock on this object, even
            // though it is a concurrent dictionary, so a batch update from RanksRetrieved is seen
            // all at once.
            PlayersRankCache = new ConcurrentDictionary<string, int>();
            // Stays empty until the first ranking request triggers SortRanking.
            SortedPlayersRanking = new List<PlayerRank>();
            // A set, so a player who connects several times in one day is counted once by
            // LogDayConnectedUsers.
            ConnectedPlayersOfTheDay = new HashSet<string>();
        }

        /// <summary>
        /// Id is backed by a static field, so every ClassicServer in the process reports the same
        /// ID, and that ID is the sender ID on every message built here.
        /// </summary>
        public override string Id => ServerId;

        //Does never take into the ranking position
        private ConcurrentDictionary<string, int> PlayersRankCache { get; }

        /// <summary>
        /// Chosen once, during static initialization. Random.Next excludes its upper bound, so the
        /// number has eight digits in the range 10000000 to 99999998, giving IDs such as
        /// "server12345678".
        /// </summary>
        private static readonly string ServerId =
            $"server{new Random().Next(10000000, 99999999).ToString()}";

        /// <summary>
        /// Rebuilt wholesale by SortRanking from a snapshot of PlayersRankCache. Readers and the
        /// writer lock on the list itself. Entries are in descending Elo order, and tied players
        /// share a rank.
        /// </summary>
        private List<PlayerRank> SortedPlayersRanking { get; }
        /// <summary>
        /// Cleared by RanksRetrieved whenever the cache changes and set by SortRanking once the
        /// list is rebuilt. While it stays true, ranking requests reuse the existing list without
        /// sorting again.
        /// </summary>
        private bool SortedPlayersRankingUpToDate { get; set; }

        /// <summary>
        /// Static pool of base room names shared by every instance.
        /// </summary>
        private static readonly List<string> ClassicBaseRoomNames = new List<string>()
        {
            "Paris", "Marseille", "Lyon", "Lille", "Toulouse", "Nantes", "Montpellier", "Strasbourg", "Nancy", "Metz",
            "Grenoble", "Annecy", "Mulhouse", "Clermont-Ferrand", "Angers", "Aix-en-Provence", "Nice", "Bordeaux",
            "Rennes", "Brest", "Reims", "Saint-Etienne", "Le Havre", "Toulon", "Nîmes", "Aix-les-Bains", "Vichy",
            "Cannes", "Biarritz", "La Rochelle", "Villeurbanne", "Cayenne", "Bastia", "Fort-de-France", "Pointe-à-Pitre",
            "Nouméa", "Saint-Denis", "Bruxelles", "Liège", "Namur", "Mons", "Charleroi", "Louvain", "Tournai", "Wavre",
            "Lausanne", "Genève", "Neuchâtel", "Bulle", "Martigny", "Montreux", "Fribourg", "Berne", "Montréal",
            "Québec", "Laval", "Saint-Hyacinthe", "Trois-Rivières", "Mont-Tremblant", "Alger", "Luanda", "Cotonou",
            "Ouagadougou", "Bobo-Dioulasso", "Douala", "Bangui", "Brazzaville", "Kinshasa", "Abidjan", "Libreville",
            "Conakry", "Antananarivo", "Bamako", "Yaoundé", "Marrakech", "Casablanca", "Nouakchott", "Niamey", "Dakar",
            "N'Djamena", "Lomé", "Tunis", "Beyrouth", "Bucarest", "Athènes", "Luxembourg", "Liverpool"
        };

        /// <summary>
        /// Returns a fresh copy on every call, so the caller can remove the names it hands out
        /// without changing the static pool.
        /// </summary>
        protected override List<string> GetBaseRoomNames => new List<string>(ClassicBaseRoomNames);

        /// <summary>
        /// Filled by NewPlayerConnected; the daily job in ScheduleConnectedUsersLog counts it,
        /// writes the count and clears it.
        /// </summary>
        private HashSet<string> ConnectedPlayersOfTheDay { get; set; }

        /// <summary>
        /// Each case checks that the payload has the expected type and, for room actions, that
        /// GameRooms holds the room ID. A wrong payload type or an unknown room throws, and the
        /// exception leaves this method for the caller. Most room calls pass this server and
        /// message.SenderId, so the room can reply and check which player is acting. Unhandled
        /// types go to the base implementation.
        /// </summary>
        protected override void MessageReceived(Socket srcSocket, Message message)
        {
            switch (message.MessageType)
            {
                // The sender is passed as well as the chosen starting player, so the room can
                // decide whether this sender may choose.
                case MessageType.CHOOSE_STARTING_PLAYER:
                    if (message.Payload is ClassicChooseStartingPlayerPayload chooseStartingPlayerPayload)
                    {
                        string gameRoomId = chooseStartingPlayerPayload.GameRoomId;
                        if (GameRooms.TryGetValue(gameRoomId, out IClassicBaseGameRoom foundGameRoom))
                        {
                            // Named TryUpdate: the room may refuse the change, and nothing is sent
                            // from here in either case.
                            foundGameRoom.TryUpdateStartingPlayer(this, message.SenderId,
                                chooseStartingPlayerPayload.StartingPlayerId);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad ClassicChooseStartingPlayerPayload");
                    }

                    break;
                // Dg settings go through the shared SettingsMessageReceived path with the sender's
                // ID.
                case MessageType.DG_SETTINGS:
                    if (message.Payload is ClassicDgSettingsPayload settingsPayloadDg)
                    {
                        SettingsMessageReceived(message.SenderId, settingsPayloadDg);
                    }
                    else
                    {
                        throw new Exception("Bad ClassicDgSettingsPayload");
                    }

                    break;
                // Rejoining a match either reuses a room that already holds it or loads it from
                // the backup.
                case MessageType.PLAYER_RETRIEVE_MATCH:
                    Payload retrieveMatchPayload = message.Payload;
                    if (retrieveMatchPayload is MatchIdPayload joinBackupGamePayload)
                    {
                        // Linear scan over every room, comparing MatchId; if several rooms held
                        // the same match, the first one enumerated is used.
                        IClassicBaseGameRoom? gameRoomWithPlayer = GameRooms.Values.FirstOrDefault(gameRoom =>
                            gameRoom.MatchId.Equals(joinBackupGamePayload.MatchId));
                        //If Delayed game is already loaded in a room, simply join it
                        if (gameRoomWithPlayer != null)
                        {
                            // Joins the loaded room by its RoomId; any reply comes from the base
                            // join logic.
                            TryJoinRoom(message.SenderId, gameRoomWithPlayer.RoomId, false);
                        }
                        else
                        {
                            // Asynchronous. The outcome reaches the player later through a message
                            // from the retrieval flow, not from this switch.
                            RetrieveBackupGame(message.SenderId, joinBackupGamePayload.MatchId);
                        }
                    }
                    else
                    {
                        throw new Exception("Bad MatchIdPayload");
                    }

                    break;
                case MessageType.ENTER_DELAYED_GAME:
                    if (message.Payload is MatchIdPayload dgMatchIdPayload)
                    {
                        // JoinDgRoom checks the connection itself and only logs when the player is
                        // unknown, so this case never throws for a disconnected sender.
                        JoinDgRoom(message.SenderId, dgMatchIdPayload.MatchId);
                    }
                    else
                    {
                        throw new Exception("Bad MatchIdPayload");
                    }

                    break;
                case MessageType.READY_TO_START_GAME:
                    // The player's hand letters go with the ready signal, so the room receives the
                    // hand and the readiness together.
                    if (message.Payload is ReadyToStartGamePayload startGamePayload)
                    {
                        if (GameRooms.TryGetValue(startGamePayload.GameRoomId, out IClassicBaseGameRoom foundGameRoom))
                        {
                            foundGameRoom.SetPlayerReadyToStartGame(this, message.SenderId, startGamePayload.HandLetters);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad ReadyToStartGamePayload");
                    }

                    break;
                case MessageType.VALIDATE_CLASSIC_WORD:
                    // The round number, word, board indices, elapsed time and invalid-word list
                    // are passed through unchanged; any check of the round or the word is done by
                    // the room.
                    if (message.Payload is ValidateClassicWordPayload validateWordPayload)
                    {
                        if (GameRooms.TryGetValue(validateWordPayload.GameRoomId,
                            out IClassicBaseGameRoom foundGameRoom))
                        {
                            foundGameRoom.WordValidated(this, message.SenderId, validateWordPayload.RoundNum,
                                validateWordPayload.Word, validateWordPayload.LettersOnBoardYetIndices,
                                validateWordPayload.TimeMs, validateWordPayload.InvalidWords);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad ValidateClassicWordPayload");
                    }

                    break;
                case MessageType.ROUND_SKIPPED:
                    // The three literal flags and SwitchingToSpectate are passed to RoundSkipped
                    // as they stand; a skip coming from this message always uses this same
                    // combination.
                    if (message.Payload is ClassicRoundSkippedPayload roundSkippedPayload)
                    {
                        if (GameRooms.TryGetValue(roundSkippedPayload.GameRoomId,
                            out IClassicBaseGameRoom foundGameRoom))
                        {
                            foundGameRoom.RoundSkipped(this, message.SenderId, roundSkippedPayload.RoundNum,
                                roundSkippedPayload.TimeMs, false, roundSkippedPayload.SwitchingToSpectate, false,
                                true);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad ClassicRoundSkippedPayload");
                    }

                    break;
                case MessageType.SWITCH_LETTERS:
                    // A letter switch names the round and the letters, so the room can apply it to
                    // the matching round.
                    if (message.Payload is ClassicSwitchLettersPayload switchLettersPayload)
                    {
                        if (GameRooms.TryGetValue(switchLettersPayload.GameRoomId,
                            out IClassicBaseGameRoom foundGameRoom))
                        {
                            foundGameRoom.SwitchLetters(this, message.SenderId, switchLettersPayload.RoundNum,
                                switchLettersPayload.LettersToSwitch, switchLettersPayload.TimeMs);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad ClassicSwitchLettersPayload");
                    }

                    break;
                case MessageType.READY_FOR_NEXT_ROUND:
                    // The hand letters come with the ready signal, as in READY_TO_START_GAME.
                    if (message.Payload is ClassicReadyForNextRoundPayload readyForNextRoundPayload)
                    {
                        if (GameRooms.TryGetValue(readyForNextRoundPayload.GameRoomId,
                            out IClassicBaseGameRoom foundGameRoom))
                        {
                            foundGameRoom.ReadyForNextRound(this, message.SenderId, readyForNextRoundPayload.RoundNum,
                                readyForNextRoundPayload.HandLetters);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad ClassicReadyForNextRoundPayload");
                    }

                    break;
                case MessageType.DRAW_LETTERS:
                    // This case uses the payload's PlayerId rather than SenderId, so the drawn
                    // letters are recorded for the player named in the payload, whoever sent the
                    // message.
                    if (message.Payload is ClassicDrawnLettersPayload classicDrawnLettersPayload)
                    {
                        if (GameRooms.TryGetValue(classicDrawnLettersPayload.GameRoomId,
                            out IClassicBaseGameRoom foundGameRoom))
                        {
                            foundGameRoom.PlayerLettersDrawn(this, classicDrawnLettersPayload.PlayerId,
                                classicDrawnLettersPayload.RoundNum, classicDrawnLettersPayload.HandLetters);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad ClassicDrawLettersPayload");
                    }

                    break;
                case MessageType.CONTEST_RESULT:
                    if (message.Payload is ClassicContestResultPayload contestResultPayload)
                    {
                        if (GameRooms.TryGetValue(contestResultPayload.GameRoomId,
                            out IClassicBaseGameRoom foundGameRoom))
                        {
                            // Contested is the outcome being reported for the given round; the
                            // room applies it.
                            foundGameRoom.HandleContestResult(this, message.SenderId, contestResultPayload.RoundNum,
                                contestResultPayload.Contested);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain GameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad ClassicContestResultPayload");
                    }

                    break;
                case MessageType.ADD_ADDITIONAL_MINUTE:
                    if (message.Payload is RoundNumPayload roundNumPayload1)
                    {
                        // Keyed by room and round, so the room can ignore a minute requested for a
                        // round that is no longer current.
                        if (GameRooms.TryGetValue(roundNumPayload1.GameRoomId, out IClassicBaseGameRoom foundGameRoom))
                        {
                            foundGameRoom.AddAdditionalMinute(this, message.SenderId, roundNumPayload1.RoundNum);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad RoundNumPayload");
                    }

                    break;
                case MessageType.TIME_EXPIRED:
                    if (message.Payload is RoundNumPayload roundNumPayload2)
                    {
                        // The sender is passed, so the room knows whose clock ran out.
                        if (GameRooms.TryGetValue(roundNumPayload2.GameRoomId, out IClassicBaseGameRoom foundGameRoom))
                        {
                            foundGameRoom.TimeExpired(this, message.SenderId, roundNumPayload2.RoundNum);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad RoundNumPayload");
                    }

                    break;
                case MessageType.MODIFY_PLAYER_TIME:
                    //Note here that chanllenger can modify opponent's time, which is why we don't use message.SenderId
                    if (message.Payload is ModifyPlayerTimePayload modifyPlayerTimePayload)
                    {
                        // The player whose time changes is taken from the payload, and no sender
                        // is passed, so the room cannot tell here who asked for the change.
                        if (GameRooms.TryGetValue(modifyPlayerTimePayload.GameRoomId, out IClassicBaseGameRoom foundGameRoom))
                        {
                            foundGameRoom.TryModifyTime(this, modifyPlayerTimePayload.PlayerId, modifyPlayerTimePayload.Seconds);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad ModifyPlayerTimePayload");
                    }

                    break;
                case MessageType.TRY_ABANDON_GAME:
                    if (message.Payload is TryAbandonGamePayload tryAbandonGamePayload)
                    {
                        if (GameRooms.TryGetValue(tryAbandonGamePayload.GameRoomId,
                            out IClassicBaseGameRoom foundGameRoom))
                        {
                            // Forced when someone abandons on behalf of another player. Example:
                            // sender "A" with payload PlayerId "B" gives true; sender "A"
                            // abandoning for "A" gives false.
                            bool forceAbandonDgGame = !message.SenderId.Equals(tryAbandonGamePayload.PlayerId);
                            foundGameRoom.TryAbandonGame(this, tryAbandonGamePayload.PlayerId,
                                tryAbandonGamePayload.RoundNum,
                                tryAbandonGamePayload.TimeMs, forceAbandonDgGame);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad TryAbandonGamePayload");
                    }

                    break;
                case MessageType.CANCEL_PREVIOUS_ROUND:
                    if (message.Payload is RoundNumPayload roundNumPayload3)
                    {
                        // Cancelling the previous round names the current round, so the room can
                        // tell which round is meant.
                        if (GameRooms.TryGetValue(roundNumPayload3.GameRoomId, out IClassicBaseGameRoom foundGameRoom))
                        {
                            foundGameRoom.TryCancelPreviousRound(this, message.SenderId, roundNumPayload3.RoundNum);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad RoundNumPayload");
                    }

                    break;
                case MessageType.START_NEW_GAME_WITH_SAME_PLAYERS:
                    if (message.Payload is AskCancelAdjournOrNewGamePayload askNewGamePayload)
                    {
                        // The whole payload goes to the room together with the requesting sender.
                        if (GameRooms.TryGetValue(askNewGamePayload.GameRoomId, out IClassicBaseGameRoom gameRoom))
                        {
                            gameRoom.AskStartNewGame(this, message.SenderId, askNewGamePayload);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain game room ID");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad AskCancelAdjournOrNewGamePayload");
                    }

                    break;
                case MessageType.START_NEW_GAME_WITH_SAME_PLAYERS_ACCEPTED:
                    if (message.Payload is GameRoomIdPayload acceptNewGamePayload)
                    {
                        if (GameRooms.TryGetValue(acceptNewGamePayload.GameRoomId, out IClassicBaseGameRoom gameRoom))
                        {
                            // Acceptance carries no sender, so the room cannot tell here which
                            // player accepted.
                            gameRoom.AcceptStartNewGame(this);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad GameRoomIdPayload");
                    }

                    break;
                case MessageType.START_NEW_GAME_WITH_SAME_PLAYERS_DECLINED:
                    if (message.Payload is DeclineCancelAdjournOrNewGamePayload declineStartNewGamePayload)
                    {
                        if (GameRooms.TryGetValue(declineStartNewGamePayload.GameRoomId,
                            out IClassicBaseGameRoom gameRoom))
                        {
                            gameRoom.DeclineStartNewGame(this, declineStartNewGamePayload);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad DeclineCancelAdjournOrNewGamePayload");
                    }

                    break;
                case MessageType.ASK_CANCEL_GAME:
                    if (message.Payload is AskCancelAdjournOrNewGamePayload askCancelPayload)
                    {
                        // Unlike the new-game and adjourn requests, the sender ID is not passed
                        // for a cancel request; only the payload reaches the room.
                        if (GameRooms.TryGetValue(askCancelPayload.GameRoomId, out IClassicBaseGameRoom gameRoom))
                        {
                            gameRoom.TryAskCancelGame(this, askCancelPayload);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad AskCancelAdjournOrNewGamePayload");
                    }

                    break;
                case MessageType.ASK_CANCEL_GAME_ACCEPTED:
                    if (message.Payload is GameRoomIdPayload acceptCancelPayload)
                    {
                        if (GameRooms.TryGetValue(acceptCancelPayload.GameRoomId, out IClassicBaseGameRoom gameRoom))
                        {
                            // The literal true is passed for every acceptance that arrives as a
                            // message.
                            gameRoom.AcceptCancelGame(this, true);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad GameRoomIdPayload");
                    }

                    break;
                case MessageType.ASK_CANCEL_GAME_DECLINED:
                    if (message.Payload is DeclineCancelAdjournOrNewGamePayload declineCancelPayload)
                    {
                        if (GameRooms.TryGetValue(declineCancelPayload.GameRoomId, out IClassicBaseGameRoom gameRoom))
                        {
                            gameRoom.DeclineCancelGame(this, declineCancelPayload);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad DeclineCancelAdjournOrNewGamePayload");
                    }

                    break;
                case MessageType.ASK_ADJOURN_GAME:
                    if (message.Payload is AskCancelAdjournOrNewGamePayload askAdjournPayload)
                    {
                        // The adjourn request follows the same pattern as the new-game request:
                        // sender and payload both reach the room.
                        if (GameRooms.TryGetValue(askAdjournPayload.GameRoomId, out IClassicBaseGameRoom gameRoom))
                        {
                            gameRoom.AskAdjournGame(this, message.SenderId, askAdjournPayload);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad AskCancelAdjournOrNewGamePayload");
                    }

                    break;
                case MessageType.ASK_ADJOURN_GAME_ACCEPTED:
                    if (message.Payload is GameRoomIdPayload acceptAdjournPayload)
                    {
                        if (GameRooms.TryGetValue(acceptAdjournPayload.GameRoomId, out IClassicBaseGameRoom gameRoom))
                        {
                            gameRoom.AcceptAdjournGame(this);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad GameRoomIdPayload");
                    }

                    break;
                case MessageType.ASK_ADJOURN_GAME_DECLINED:
                    if (message.Payload is DeclineCancelAdjournOrNewGamePayload declineAdjournPayload)
                    {
                        if (GameRooms.TryGetValue(declineAdjournPayload.GameRoomId, out IClassicBaseGameRoom gameRoom))
                        {
                            gameRoom.DeclineAdjournGame(this, declineAdjournPayload);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad DeclineCancelAdjournOrNewGamePayload");
                    }

                    break;
                case MessageType.PAUSE_GAME:
                    if (message.Payload is GameRoomIdPayload pauseGamePayload)
                    {
                        // Pause and resume carry only the room ID and no sender, so any player in
                        // the room can trigger them.
                        if (GameRooms.TryGetValue(pauseGamePayload.GameRoomId, out IClassicBaseGameRoom gameRoom))
                        {
                            gameRoom.PauseGame(this);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad GameRoomIdPayload");
                    }

                    break;
                case MessageType.RESUME_GAME:
                    if (message.Payload is GameRoomIdPayload resumeGamePayload)
                    {
                        if (GameRooms.TryGetValue(resumeGamePayload.GameRoomId, out IClassicBaseGameRoom gameRoom))
                        {
                            gameRoom.ResumeGame(this);
                        }
                        else
                        {
                            throw new Exception("GameRooms should contain gameRoomId");
                        }
                    }
                    else
                    {
                        throw new Exception("Bad GameRoomIdPayload");
                    }

                    break;
                case MessageType.RETRIEVE_RANKING:
                    //Run in separate task because this could take some time
                    Payload retrieveRankingPayloadBase = message.Payload;
                    // Task.Run moves sorting and sending to the thread pool. An exception inside
                    // that task is not thrown back through this switch.
                    if (retrieveRankingPayloadBase is RetrieveRankingPayload retrieveRankingPayload)
                    {
                        Task.Run(() =>
                        {
                            // TopRanking picks between the global top list and a list centred on
                            // the asker; SendRanking also falls back to the top list when the
                            // asker is not ranked.
                            TrySortAndSendRanking(message.SenderId, retrieveRankingPayload.TopRanking);
                        });
                    }
                    else
                    {
                        throw new Exception("Bad RetrieveRankingPayload");
                    }

                    break;
                case MessageType.TRY_CHOOSE_DELAYED_GAME_OPPONENT:
                    // Only the opponent ID is read from the payload; the requester is always the
                    // sender.
                    if (message.Payload is PlayerIdPayload playerIdPayload)
                    {
                        TryChooseDelayedGameOpponent(message.SenderId, playerIdPayload.PlayerId);
                    }
                    else
                    {
                        throw new Exception("Bad PlayerIdPayload");
                    }

                    break;
                case MessageType.CREATE_DG_MATCH:
                    if (message.Payload is CreateClassicDgMatchPayload createDgMatchPayload)
                    {
                        // The whole payload is kept, because CreateClassicDgGameRoom reads the
                        // settings and the list of players to invite from it.
                        CreateDgMatch(message.SenderId, createDgMatchPayload);
                    }
                    else
                    {
                        throw new Exception("Bad CreateClassicDgMatchPayload");
                    }

                    break;
                case MessageType.FIND_MATCHMAKING_GAME:
                    //Run after a delay because a server info is sent right after connection
                    Payload findMatchmakingGamePayloadBase = message.Payload;
                    if (findMatchmakingGamePayloadBase is FindMatchmakingGamePayload findMatchmakingGamePayload)
                    {
                        // The lookup starts 2500 ms later, after the existing comment's server
                        // info has gone out, and runs on the delay tool's callback rather than on
                        // this thread.
                        DelayTool.DelayAction(2500,
                            () => { TryFindMatchmakingGame(message.SenderId, findMatchmakingGamePayload); });
                    }
                    else
                    {
                        throw new Exception("Bad FindMatchmakingGamePayload");
                    }

                    break;
                case MessageType.ACCEPT_DG_INVITATION:
                    if (message.Payload is MatchIdAndPlayerIdPayload matchIdAndPlayerIdPayload)
                    {
                        // The match ID and the invited PlayerId come from the payload, and the
                        // sender is passed last as the acting player.
                        ServerBackupAcceptDgGameTask.Run(this, matchIdAndPlayerIdPayload.MatchId,
                            matchIdAndPlayerIdPayload.PlayerId, message.SenderId);
                    }
                    else
                    {
                        throw new Exception("Bad MatchIdAndPlayerIdPayload");
                    }

                    break;
                case MessageType.DECLINE_DG_INVITATION:
                    if (message.Payload is MatchIdAndPlayerIdPayload matchIdAndPlayerIdPayloadDecline)
                    {
                        // Argument order for ServerBackupDeclineDgGame.Run is match, then the
                        // invited player from the payload, then the sender.
                        int matchId = matchIdAndPlayerIdPayloadDecline.MatchId;
                        string playerId = message.SenderId;
                        string invitedPlayerId = matchIdAndPlayerIdPayloadDecline.PlayerId;
                        ServerBackupDeclineDgGame.Run(this, matchId, invitedPlayerId, playerId);
                    }
                    else
                    {
                        throw new Exception("Bad MatchIdAndPlayerIdPayload");
                    }

                    break;
                case MessageType.SET_NOTIFICATION_TOKEN:
                    if (message.Payload is NotificationTokenPayload notificationTokenPayload)
                    {
                        // A null token is ignored inside TryUpdateNotificationToken, as is any
                        // token on a local server.
                        TryUpdateNotificationToken(message.SenderId, notificationTokenPayload.DeviceId,
                            notificationTokenPayload.Token);
                    }
                    else
                    {
                        throw new Exception("Bad NotificationTokenPayload");
                    }

                    break;
                case MessageType.FORCE_ABANDON_DG_GAME:
                    if (message.Payload is MatchIdPlayerIdAndIndexPayload forceAbandonDgGamePayload)
                    {
                        // The sender is checked against the match backup inside
                        // MakePlayerAbandonDg before anything changes.
                        MakePlayerAbandonDg(message.SenderId, forceAbandonDgGamePayload.MatchId, forceAbandonDgGamePayload.PlayerId,
                            forceAbandonDgGamePayload.PlayerIndex);
                    }
                    else
                    {
                        throw new Exception("Bad MatchIdPlayerIdAndIndexPayload");
                    }

                    break;
                case MessageType.PLAYERS_LIST_REQUEST:
                    if (message.Payload is PlayersListRequestPayload playersListRequestPayload)
                    {
                        // StartLetters is used as the search string for a last-name prefix match.
                        FindAndSendPlayersList(message.SenderId, playersListRequestPayload.StartLetters);
                    }
                    else
                    {
                        throw new Exception("Bad PlayersListRequestPayload");
                    }
                    break;
                default:
                    // Also reached by every message type that has no case above.
                    base.MessageReceived(srcSocket, message);
                    break;
            }
        }

        /// <summary>
        /// Always sends a response, even when the list is empty or the lookup failed, because the
        /// lookup returns an empty list on errors.
        /// </summary>
        private void FindAndSendPlayersList(string senderId, string searchString)
        {
            IEnumerable<SimpleEloPlayer> list = GetRecentPlayersListFromSearchString(searchString, senderId);
            Message message = new Message(MessageType.PLAYERS_LIST_REQUEST_RESPONSE, Id,
                new PlayersListRequestResponsePayload(list));
            TrySendMessage(senderId, message);
        }

        /// <summary>
        /// Only the other player of the match, as its backup lists its players, may force a player to abandon.
        /// </summary>
        private void MakePlayerAbandonDg(string senderId, int matchId, string playerId, int playerIndex)
        {
            // Blocks the calling thread until the backup match is fetched. If the lookup has no
            // match, second is null and playerIds stays null.
            List<string> playerIds = ServerBackupTool.GetMatch<MatchDgSettingsBackupJson, ClassicDgSettings>(matchId, true, false)
                .GetAwaiter().GetResult().second?.Players.Select(player => player.Id).ToList();
            // Passes only if the sender is a listed player, is not the forfeiting player, and
            // playerIndex is the forfeiting player's actual position. Example: players [A, B],
            // sender A, playerId B and index 1 pass; index 0 throws.
            if (playerIds == null || !playerIds.Contains(senderId) || senderId.Equals(playerId) || playerIds.IndexOf(playerId) != playerIndex)
            {
                throw new Exception("Sender should be the opponent of the forfeiting player in the match");
            }

            // A loaded room abandons through the room with its current round, time 0 and the force
            // flag, so connected players see it live.
            IClassicBaseGameRoom foundGameRoom = GetDgRoomFromMatchId(matchId);
            if (foundGameRoom != null)
            {
                ClassicDgGameRoom dgRoom = (ClassicDgGameRoom)foundGameRoom;
                dgRoom.TryAbandonGame(this, playerId, dgRoom.CurrentPlayedRoundNum, 0, true);
            }
            else
            {
                // With no room loaded, the forfeit is written straight to the backup using only
                // the match ID and player index.
                ServerBackupForfeit.Run(this, null, matchId, playerIndex, null);
            }
        }

        /// <summary>
        /// Schedules the next cleanup for 06:00 local time. Example: at 05:30 it waits 30 minutes;
        /// at 07:00 the target moves to tomorrow 06:00, about 23 hours away. Each run schedules the
        /// next one, so the chain stops only when the token is cancelled.
        /// </summary>
        private static void ScheduleTchatCleanUp(CancellationTokenSource token)
        {
            DateTime now = DateTime.Now;
            DateTime nextCleanUpTime = new DateTime(now.Year, now.Month, now.Day, 6, 0, 0);
            if (now > nextCleanUpTime)
            {
                nextCleanUpTime = nextCleanUpTime.AddDays(1);
            }

            // The delay is computed again from DateTime.Now, which is at least as late as now, so
            // it is slightly shorter and never larger than a day; a day in milliseconds
            // (86,400,000) fits in an int.
            DelayTool.DelayAction((int)(nextCleanUpTime - DateTime.Now).TotalMilliseconds, () =>
            {
                //Ensure first clean up occurs at 6:00 am
                CleanUpTchatDb();
                ScheduleTchatCleanUp(token);
            }, token);
        }

        /// <summary>
        /// Deletes each Tchat .db file whose last stored line is more than three months old. Files
        /// without the tchat_backup table, and files whose table is empty, are kept.
        /// </summary>
        private static void CleanUpTchatDb()
        {
            string tchatDbFolderPath = ClassicDgGameRoom.GetTchatDbFolder;
            if (FileTool.DoesFolderExist(tchatDbFolderPath))
            {
                // Computed once per run, so every file is judged against the same cutoff.
                DateTime threeMonthsAgo = DateTime.Now.AddMonths(-3);
                List<string> tchatDbFiles = new List<string>();
                // Fills the list with the file names found in the folder, filtered by the "db"
                // argument; each name is combined with the folder path below.
                FileTool.ListAllFiles(tchatDbFolderPath, tchatDbFiles, "db");
                foreach (string tchatDbFile in tchatDbFiles)
                {
                    string tchatDbFilePath = Path.Combine(tchatDbFolderPath, tchatDbFile);
                    // Opens each file in turn. A failure in one file is not caught here, so it
                    // stops the loop for the remaining files.
                    SQLiteConnection tchatDbConnection = new SQLiteConnection(tchatDbFilePath);
                    bool deleteTchatDb = false;
                    if (DatabaseTool.DoesTableExist(tchatDbConnection, "tchat_backup"))
                    {
                        // Reads the whole table, then treats the last row in table order as the
                        // newest line of that chat.
                        List<TchatLine> tchatLine = tchatDbConnection.Table<TchatLine>().ToList();
                        // The stored timestamp is parsed with the same "yyyy-MM-dd HH:mm:ss"
                        // format used elsewhere in this class for timestamps.
                        if (tchatLine.Any() && DateTools.ConvertToDateTime(tchatLine.Last().Timestamp,
                                "yyyy-MM-dd HH:mm:ss") < threeMonthsAgo)
                        {
                            deleteTchatDb = true;
                        }
                    }

                    // The connection is closed before the delete is attempted, so the file is no
                    // longer held open by this process.
                    DatabaseTool.CloseReadOnlyDatabase(tchatDbConnection);
                    if (deleteTchatDb)
                    {
                        FileTool.TryDeleteFile(tchatDbFilePath);
                        Logger.Log($"Tchat file {tchatDbFile} removed");
                    }
                }
            }
        }

        /// <summary>
        /// DgChronicTasksManager receives the same token, so cancelling Init's token stops it along
        /// with the other scheduled jobs.
        /// </summary>
        private static void StartDgChronicTasks(CancellationTokenSource token)
        {
            DgChronicTasksManager.Start(token);
        }

        /// <summary>
        /// Requires the player to be connected; otherwise it only logs, and the client gets no
        /// reply.
        /// </summary>
        private void JoinDgRoom(string playerId, int matchId)
        {
            if (IsPlayerConnectedToServer(playerId, out ServerPlayerInfo<ClassicOnlinePlayer> playerInfo))
            {
                //If player is in a room, we must remove him first
                if (IsInDgRoom(playerId))
                {
                    RemovePlayerFromGameRoom(playerInfo);
                }

                // Same lookup as for PLAYER_RETRIEVE_MATCH: the first room with this MatchId is
                // reused rather than loading a second copy.
                IClassicBaseGameRoom? gameRoomWithPlayer = GameRooms.Values.FirstOrDefault(gameRoom =>
                    gameRoom.MatchId.Equals(matchId));

                //If Dg is already loaded in a room, simply join it
                if (gameRoomWithPlayer != null)
                {
                    TryJoinRoom(playerId, gameRoomWithPlayer.RoomId, false);
                }
                else
                {
                    // Loads the Dg match from the backup in the background; the room is created
                    // later by CreateRetrievedBackupDgGame.
                    RetrieveBackupDgGame(playerId, matchId);
                }
            }
            else
            {
                Logger.Log($"{OnlineMode} ERROR | ServerConnectedPlayers should contain player ID [{playerId}]");
            }
        }

        /// <summary>
        /// False when the player is in no room, and also when the room is not a Dg room.
        /// </summary>
        private bool IsInDgRoom(string playerId)
        {
            IClassicBaseGameRoom gameRoom = GetRoom(playerId);
            return gameRoom != null && gameRoom.IsDelayedGame;
        }

        /// <summary>
        /// One message is sent to the whole list of player IDs.
        /// </summary>
        private void SendInvitationDgAcceptedMessage(int matchId, IEnumerable<string> dstPlayersId)
        {
            Message message = new Message(MessageType.DG_INVITATION_ACCEPTED, Id, new MatchIdPayload(matchId));
            TrySendMessage(message, dstPlayersId);
        }

        /// <summary>
        /// toInviter lets the client tell the inviter's notice apart from the invited player's,
        /// since both get the same message type.
        /// </summary>
        private void SendInvitationDgDeclinedMessage(int matchId, string dstPlayerId, bool toInviter)
        {
            Message message = new Message(MessageType.DG_INVITATION_DECLINED, Id,
                new InvitationDgDeclinedPayload(matchId, toInviter));
            TrySendMessage(dstPlayerId, message);
        }

        /// <summary>
        /// false marks a normal retrieval; MoveToCloneRoom starts the same task with true.
        /// </summary>
        private void RetrieveBackupGame(string senderId, int matchId)
        {
            new ServerBackupRetrieveMatchTask().DoInBackgroundAsync(this, senderId, matchId, false);
        }

        /// <summary>
        /// Fire and forget: the returned task is not awaited.
        /// </summary>
        private void RetrieveBackupDgGame(string senderId, int matchId)
        {
            new ServerBackupRetrieveDgMatchTask().DoInBackgroundAsync(this, senderId, matchId);
        }

        /// <summary>
        /// Copies every matchmaking field from the payload into the background task and returns
        /// without waiting for it.
        /// </summary>
        private void TryFindMatchmakingGame(string playerId,
            FindMatchmakingGamePayload findMatchmakingGamePayload)
        {
            new ServerBackupFindMatchmakingGameTask().DoInBackgroundAsync(this, playerId,
                findMatchmakingGamePayload.GameType, findMatchmakingGamePayload.GameSettings,
                findMatchmakingGamePayload.IsJokerGame, findMatchmakingGamePayload.OdsNum,
                findMatchmakingGamePayload.Settings);
        }

        /// <summary>
        /// Sent with a specific failure message type so the client can tell a failure apart from an
        /// empty settings list.
        /// </summary>
        public void MatchmakingGameFindingFailed(string playerId, string errorMessage)
        {
            Message messageToSend = new Message(MessageType.MATCHMAKING_GAME_SETTINGS_LIST_RETRIEVING_FAILED, Id,
                ErrorMessagePayload.Build(errorMessage));
            TrySendMessage(playerId, messageToSend);
        }

        /// <summary>
        /// The requester gets the full match info. Players[0] is then treated as the other player,
        /// who receives the scores, state and the entry at index 1, the newly arrived opponent.
        /// Example: Players [X, Y], requester Y: X receives Y's player and name.
        /// </summary>
        public void MatchmakingGameFound(string playerId, RetrievedDgClassicMatchInfo match)
        {
            ClassicDgSimpleInfo matchmakingDgInfo = new ClassicDgSimpleInfo(match);
            Message messageToSend = new Message(MessageType.DG_INFO, Id,
                new DgInfoPayload(matchmakingDgInfo));
            TrySendMessage(playerId, messageToSend);
            //Need to update second player's game room if its still in room
            string secondPlayerId = match.Players[0].Id;
            // The update is sent only if that other player is connected; otherwise it is simply
            // skipped.
            if (IsPlayerConnectedToServer(secondPlayerId, out _))
            {
                Message messageToSend2 = new Message(MessageType.CLASSIC_MATCHMAKING_DG_UPDATE, Id,
                    new ClassicMatchmakingDgUpdatePayload(matchmakingDgInfo.MatchId, matchmakingDgInfo.TurnIndex,
                        matchmakingDgInfo.Scores, matchmakingDgInfo.State, matchmakingDgInfo.Players[1],
                        matchmakingDgInfo.PlayersName[1]));
                TrySendMessage(secondPlayerId, messageToSend2);
            }
        }

        public void MatchmakingGameSettingsListRetrieved(string playerId, MatchmakingGameType gameType,
            ClassicDgSettings dgSettings, IEnumerable<GlobalGameSettings> matchmakingGameSettings)
        {
            // An empty settings list sends MATCHMAKING_GAME_SETTINGS_LIST_EMPTY with only the game
            // type, so the client knows which search returned nothing.
            Message messageToSend = matchmakingGameSettings.Any()
                ? new Message(MessageType.MATCHMAKING_GAME_SETTINGS_LIST, Id,
                    new MatchmakingGameSettingsListPayload(matchmakingGameSettings, dgSettings))
                : new Message(MessageType.MATCHMAKING_GAME_SETTINGS_LIST_EMPTY, Id,
                    new MatchmakingGameTypePayload(gameType));
            TrySendMessage(playerId, messageToSend);
        }

        /// <summary>
        /// Eligibility is decided by whether an error string came back, not by whether a player was
        /// found.
        /// </summary>
        private void TryChooseDelayedGameOpponent(string senderId, string opponentPlayerId)
        {
            Pair<ClassicOnlinePlayer, string> eligibleForDelayedGameAnswer =
                IsEligibleForDelayedGame(senderId, opponentPlayerId);
            // A found player who has not connected recently yields both a player and an error, and
            // this check sends the refusal.
            Message message = eligibleForDelayedGameAnswer.second == null
                ? new Message(MessageType.ALLOWED_TO_PLAY_DELAYED_GAME, Id,
                    new OnlinePlayerPayload<ClassicOnlinePlayer>(eligibleForDelayedGameAnswer.first))
                : new Message(MessageType.DELAYED_GAME_NOT_ALLOWED, Id,
                    ErrorMessagePayload.Build(eligibleForDelayedGameAnswer.second));
            TrySendMessage(senderId, message);
        }

        /// <summary>
        /// The socket message needs the invited player to be online, while the push is attempted
        /// whatever the connection state.
        /// </summary>
        public void InviteToPlayDelayedGame(ClassicOnlinePlayer inviterPlayer, string invitedPlayerId,
            ClassicDgSimpleInfo dgInfo)
        {
            //Invited player handling
            if (IsPlayerConnectedToServer(invitedPlayerId, out _))
            {
                SendDgInvitationMessage(inviterPlayer, invitedPlayerId, dgInfo);
            }

            //Push notifications are always sent, the more info the better :)
            TrySendDgNotificationPush(DgNotificationType.INVITATION, invitedPlayerId, dgInfo.MatchId,
                inviterPlayer.CompleteName, dgInfo.GameSettings);
        }

        /// <summary>
        /// Only the creator gets DG_CREATED_TO_CREATOR, and only while connected; nothing is stored
        /// for later.
        /// </summary>
        public void SendDgCreatedToCreatorPlayer(string inviterPlayerId, ClassicDgSimpleInfo dgInfo)
        {
            //Inviter playerhandling, only if inviter is playing backup game is connected
            if (IsPlayerConnectedToServer(inviterPlayerId, out _))
            {
                SendDgCreatedMessage(inviterPlayerId, dgInfo);
            }
        }

        private void SendDgCreatedMessage(string inviterPlayerId, ClassicDgSimpleInfo dgInfo)
        {
            Message message = new Message(MessageType.DG_CREATED_TO_CREATOR, Id,
                new DgInfoPayload(dgInfo));
            TrySendMessage(inviterPlayerId, message);
        }

        /// <summary>
        /// The payload carries the inviter player object with the Dg info, so the invited client
        /// can show who is inviting.
        /// </summary>
        private void SendDgInvitationMessage(ClassicOnlinePlayer inviterPlayer, string invitedPlayerId,
            ClassicDgSimpleInfo dgInfo)
        {
            Message message = new Message(MessageType.DG_INVITATION, Id,
                new ClassicPlayerAndDgInfoPayload(inviterPlayer, dgInfo));
            TrySendMessage(invitedPlayerId, message);
        }

        /// <summary>
        /// Sent from RemindToPlayDg to every connected player of the match.
        /// </summary>
        private void SendRemindToPlayDgMessage(string playerId, int matchId)
        {
            Message message = new Message(MessageType.REMIND_TO_PLAY_DG, Id, new MatchIdPayload(matchId));
            TrySendMessage(playerId, message);
        }

        /// <summary>
        /// Sent from AdviseCanForceAbandonDg to every connected player of the match.
        /// </summary>
        private void SendCanMakeOpponentAbandonDgMessage(string playerId, int matchId)
        {
            Message message = new Message(MessageType.CAN_MAKE_OPPONENT_ABANDON_DG, Id, new MatchIdPayload(matchId));
            TrySendMessage(playerId, message);
        }

        /// <summary>
        /// Holds the ServerConnectedPlayers lock while checking the connection, leaving any current
        /// room and creating the new room, so the player's connection state cannot change halfway
        /// through.
        /// </summary>
        private void CreateDgMatch(string playerId, CreateClassicDgMatchPayload createMatchPayload)
        {
            Logger.TryLogLockInfo("ServerConnectedPlayers 5", true);
            lock (ServerConnectedPlayers)
            {
                Logger.TryLogLockInfo("ServerConnectedPlayers 5", false);
                if (IsPlayerConnectedToServer(playerId, out ServerPlayerInfo<ClassicOnlinePlayer> playerInfo))
                {
                    //If player is in a room, we must remove him first
                    if (IsInRoom(playerId))
                    {
                        RemovePlayerFromGameRoom(playerInfo);
                    }

                    ClassicDgGameRoom newGameRoom = CreateClassicDgGameRoom(createMatchPayload);
                    // IsInRoom is evaluated after the removal above, so it reports the player's
                    // state after leaving the old room.
                    HandleGameRoomCreation(newGameRoom, playerInfo, IsInRoom(playerId));
                }
                else
                {
                    // Logged here because the throw leaves the method and skips the unlock log
                    // after the lock block; the lock itself is still released.
                    Logger.TryLogLockInfo("ServerConnectedPlayers 5-1", Logger.LockState.UNLOCK);
                    throw new Exception("ServerConnectedPlayers should contain player ID");
                }
            }

            Logger.TryLogLockInfo("ServerConnectedPlayers 5-2", Logger.LockState.UNLOCK);
        }

        /// <summary>
        /// Returns a pair of the resolved opponent and an error string. A null error means
        /// eligible; a found player who has not connected recently comes back with both set.
        /// </summary>
        private Pair<ClassicOnlinePlayer, string> IsEligibleForDelayedGame(string senderId, string opponentPlayerId)
        {
            ClassicOnlinePlayer foundPlayer = null;
            string errorMessage = null;

            //Check for potential self players
            if (senderId.Equals(opponentPlayerId))
            {
                errorMessage = "Vous ne pouvez pas jouer contre vous-même.";
            }
            else
            {
                Logger.TryLogLockInfo("RetrievePlayerInfoLock 1", true);
                // The nested HasPlayerBeenRecentlyConnected call takes LastConnectionTimestampLock
                // inside this lock. Other code that needs both locks should take them in this same
                // order.
                lock (RetrievePlayerInfoLock)
                {
                    Logger.TryLogLockInfo("RetrievePlayerInfoLock 1", false);
                    // A player who is not licencie is rebuilt from the last-connection record,
                    // which supplies the name; a licencie player is built from the ID alone.
                    if (!OnlinePlayer.IsPlayerLicencie(opponentPlayerId))
                    {
                        Pair<string, string> playerName = GetRecentlyConnectedPlayerInfo(opponentPlayerId);
                        if (playerName != null)
                        {
                            foundPlayer = InstantiatePlayerFromId(opponentPlayerId, playerName.first, playerName.second,
                                true);
                        }
                    }
                    else
                    {
                        foundPlayer = InstantiatePlayerFromId(opponentPlayerId, null, null, true);
                    }

                    if (foundPlayer == null)
                    {
                        errorMessage = "Le joueur n'a pas pu être trouvé dans la base de données";
                    }
                    else if (!HasPlayerBeenRecentlyConnected(foundPlayer.PlayerId))
                    {
                        errorMessage =
                            $"Le joueur choisi ne s'est pas connecté sur ClassiJeu depuis {45.ToString()} jours, il ne peut donc pas être choisi comme adversaire.";
                    }
                }

                Logger.TryLogLockInfo("RetrievePlayerInfoLock 1-1", Logger.LockState.UNLOCK);
            }

            return new Pair<ClassicOnlinePlayer, string>(foundPlayer, errorMessage);
        }

        /// <summary>
        /// The optional arguments default to null, and the push goes through the platform-dependent
        /// sender only when at least one stored token exists for the player.
        /// </summary>
        public void TrySendDgNotificationPush(DgNotificationType type, string playerId, int matchId,
            string opponentName, GlobalGameSettings settings = null, GameResultType? result = null,
            bool? forfeit = null, bool? isMyTurn = null)
        {
            // GetNotificationTokens returns an empty list instead of throwing, so a missing
            // database or an error only means no push is sent.
            IEnumerable<string> notificationTokens = GetNotificationTokens(playerId);
            if (notificationTokens.Any())
            {
                BasePage.PlatformDependant.SendDgNotificationPush(this, type, playerId, notificationTokens,
                    matchId, opponentName, settings, result, forfeit, isMyTurn);
            }
        }

        /// <summary>
        /// The base connection handling runs first, then the ID is recorded for the daily count.
        /// </summary>
        protected override void NewPlayerConnected(string playerId)
        {
            base.NewPlayerConnected(playerId);
            ConnectedPlayersOfTheDay.Add(playerId);
        }

        /// <summary>
        /// Same 06:00 scheduling as ScheduleTchatCleanUp, but an instance method, because it reads
        /// and clears ConnectedPlayersOfTheDay.
        /// </summary>
        private void ScheduleConnectedUsersLog(CancellationTokenSource token)
        {
            DateTime now = DateTime.Now;
            DateTime nextCleanUpTime = new DateTime(now.Year, now.Month, now.Day, 6, 0, 0);
            if (now > nextCleanUpTime)
            {
                nextCleanUpTime = nextCleanUpTime.AddDays(1);
            }

            DelayTool.DelayAction((int)(nextCleanUpTime - DateTime.Now).TotalMilliseconds, () =>
            {
                //Ensure first clean up occurs at 6:00 am
                LogDayConnectedUsers();
                // Cleared right after writing, so each written count covers the period since the
                // previous 06:00 run.
                ConnectedPlayersOfTheDay.Clear();
                ScheduleConnectedUsersLog(token);
            }, token);
        }

        /// <summary>
        /// Appends one tab-separated line to users.txt in the app directory: yesterday's date as
        /// yyyy-MM-dd, a tab, then the number of distinct players. The date is yesterday because
        /// the job runs at 06:00, after midnight.
        /// </summary>
        private void LogDayConnectedUsers()
        {
            string connectedUsersFile = Path.Combine(BasePaths.AppDirectoryPath, "users.txt");
            int nConnectedToday = ConnectedPlayersOfTheDay.Count;
            string csvLineToAdd =
                DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + "\t" + nConnectedToday.ToString();
            FileTool.WriteIntoFile(connectedUsersFile, csvLineToAdd, true);
        }

        /// <summary>
        /// Upserts the token for one device of the player. It does nothing on a local server or
        /// with a null token, creates the server folder if needed, and logs errors instead of
        /// throwing.
        /// </summary>
        protected override void TryUpdateNotificationToken(string playerId, string deviceId, string? token)
        {
            if (!IsLocal && token != null)
            {
                string serverDbFilesFolder = GetServerDbFilesFolder;
                try
                {
                    if (FileTool.DoesFolderExist(serverDbFilesFolder) ||
                        FileTool.CreateDirectory(serverDbFilesFolder))
                    {
                        Logger.TryLogLockInfo("NotificationTokenLock 1", true);
                        lock (NotificationTokenLock)
                        {
                            Logger.TryLogLockInfo("NotificationTokenLock 1", false);
                            string lastConnectionDbFilePath =
                                Path.Combine(serverDbFilesFolder, "notification_tokens.db");
                            SQLiteConnection db = new SQLiteConnection(lastConnectionDbFilePath);
                            db.BeginTransaction();
                            NotificationTokens notificationTokens = null;
                            // On first use the table is created, and there is no existing record
                            // to look up.
                            if (!DatabaseTool.DoesTableExist(db, "tokens"))
                            {
                                db.CreateTable<NotificationTokens>();
                            }
                            else
                            {
                                notificationTokens = db.Find<NotificationTokens>(playerId);
                            }

                            // The old row is deleted and the changed object is inserted again in
                            // the same transaction. ReplaceOrAdd keeps one token per device ID, so
                            // a device's new token replaces its old one.
                            if (notificationTokens != null)
                            {
                                db.Delete(notificationTokens);
                                notificationTokens.ReplaceOrAdd(deviceId, token);
                            }
                            else
                            {
                                notificationTokens = new NotificationTokens(playerId, deviceId, token);
                            }

                            db.Insert(notificationTokens);

                            // Commit comes before closing, so the delete and the insert become
                            // visible together.
                            db.Commit();
                            DatabaseTool.CloseReadOnlyDatabase(db);
                        }

                        Logger.TryLogLockInfo("NotificationTokenLock 1", Logger.LockState.UNLOCK);
                    }
                    else
                    {
                        Logger.Log($"Folder {serverDbFilesFolder} can't be created");
                    }
                }
                catch (Exception e)
                {
                    Logger.Log($"Error while logging new {playerId} token: {e}");
                }
            }
        }

        /// <summary>
        /// Collects every device token of one player. A missing folder, table or record, or any
        /// exception, gives an empty list; the folder is never created here.
        /// </summary>
        private IEnumerable<string> GetNotificationTokens(string playerId)
        {
            List<string> tokens = new List<string>();
            string serverDbFilesFolder = GetServerDbFilesFolder;
            try
            {
                if (FileTool.DoesFolderExist(serverDbFilesFolder))
                {
                    Logger.TryLogLockInfo("NotificationTokenLock 2", true);
                    lock (NotificationTokenLock)
                    {
                        Logger.TryLogLockInfo("NotificationTokenLock 2", false);
                        string lastConnectionDbFilePath =
                            Path.Combine(serverDbFilesFolder, "notification_tokens.db");
                        // The second argument is passed as given; this method only reads.
                        SQLiteConnection db = new SQLiteConnection(lastConnectionDbFilePath, true);
                        if (DatabaseTool.DoesTableExist(db, "tokens"))
                        {
                            NotificationTokens notificationTokens = db.Find<NotificationTokens>(playerId);
                            if (notificationTokens != null)
                            {
                                // One token per device, since the record keys its tokens by device
                                // ID.
                                tokens.AddRange(notificationTokens.TokensByDeviceId.Values);
                            }
                        }

                        DatabaseTool.CloseReadOnlyDatabase(db);
                    }

                    Logger.TryLogLockInfo("NotificationTokenLock 2", Logger.LockState.UNLOCK);
                }
            }
            catch (Exception e)
            {
                Logger.Log($"Error while retrieving {playerId} token: {e}");
            }

            return tokens;
        }

        /// <summary>
        /// Same delete-then-insert pattern as TryUpdateNotificationToken, inside one transaction.
        /// Errors are logged with the tokens joined by "|".
        /// </summary>
        public override void RemoveNotificationTokens(string playerId, IEnumerable<string> tokensToRemove)
        {
            string serverDbFilesFolder = GetServerDbFilesFolder;
            try
            {
                if (FileTool.DoesFolderExist(serverDbFilesFolder))
                {
                    Logger.TryLogLockInfo("NotificationTokenLock 3", true);
                    lock (NotificationTokenLock)
                    {
                        Logger.TryLogLockInfo("NotificationTokenLock 3", false);
                        string lastConnectionDbFilePath =
                            Path.Combine(serverDbFilesFolder, "notification_tokens.db");
                        SQLiteConnection db = new SQLiteConnection(lastConnectionDbFilePath);
                        if (DatabaseTool.DoesTableExist(db, "tokens"))
                        {
                            db.BeginTransaction();
                            NotificationTokens notificationTokens = db.Find<NotificationTokens>(playerId);
                            if (notificationTokens != null)
                            {
                                db.Delete(notificationTokens);
                                // RemoveTokens works on the in-memory record before it is written
                                // back.
                                notificationTokens.RemoveTokens(tokensToRemove);
                            }

                            db.Insert(notificationTokens);
                            db.Commit();
                        }

                        DatabaseTool.CloseReadOnlyDatabase(db);
                    }

                    Logger.TryLogLockInfo("NotificationTokenLock 3", Logger.LockState.UNLOCK);
                }
            }
            catch (Exception e)
            {
                Logger.Log($"Error while removing tokens {string.Join("|", tokensToRemove)} : {e}");
            }
        }

        /// <summary>
        /// Starts the same background retrieval as RetrieveBackupGame for the match of the given
        /// room, but passes true where that method passes false.
        /// </summary>
        public void MoveToCloneRoom(string playerId, string gameRoomId)
        {
            new ServerBackupRetrieveMatchTask().DoInBackgroundAsync(this, playerId, GameRooms[gameRoomId].MatchId,
                true);
        }

        /// <summary>
        /// Runs on the thread pool from RETRIEVE_RANKING. The sort is skipped while the ranking is
        /// up to date, and the elapsed milliseconds are logged either way.
        /// </summary>
        private void TrySortAndSendRanking(string askerPlayerId, bool isTopRanking)
        {
            long timestamp = TimeUtils.CurrentTickTimeMillis();

            if (!SortedPlayersRankingUpToDate)
            {
                SortRanking();
            }
            SendRanking(askerPlayerId, isTopRanking);

            timestamp = TimeUtils.CurrentTickTimeMillis() - timestamp;
            Logger.Log($"Sorting/sending ranking time: {timestamp} ms");
        }

        /// <summary>
        /// Takes PlayersRankCache then SortedPlayersRanking, nested in that order. It builds
        /// standard competition ranks: tied Elo share a rank, and the next Elo takes its list
        /// position. Example: Elo 1800, 1700, 1700, 1600 gives ranks 1, 2, 2, 4.
        /// </summary>
        private void SortRanking()
        {
            Logger.TryLogLockInfo("PlayersRankCache 1", true);
            lock (PlayersRankCache)
            {
                Logger.TryLogLockInfo("PlayersRankCache 1", false);
                // Copies the cache into a list of pairs under the lock, so sorting works on a
                // fixed snapshot.
                List<Pair<string, int>> given = PlayersRankCache.Select(keyValuePair =>
                    new Pair<string, int>(keyValuePair.Key, keyValuePair.Value)).ToList();

                //Sort with the top ELO first
                given.Sort(new PlayersRankComparator());

                Logger.TryLogLockInfo("SortedPlayersRanking 1", true);
                lock (SortedPlayersRanking)
                {
                    Logger.TryLogLockInfo("SortedPlayersRanking 1", false);
                    SortedPlayersRanking.Clear();
                    int currentRank = 1;
                    // Starting at Int32.MaxValue makes the first player open a new rank; even an
                    // Elo equal to MaxValue would keep rank 1, which is still correct.
                    int currentElo = Int32.MaxValue;
                    foreach (Pair<string, int> player in given)
                    {
                        int rank;
                        if (player.second == currentElo)
                        {
                            rank = currentRank;
                        }
                        else
                        {
                            // The rank is the 1-based position of the first player with this Elo.
                            rank = SortedPlayersRanking.Count + 1;
                            currentRank = rank;
                            currentElo = player.second;
                        }

                        SortedPlayersRanking.Add(new PlayerRank(player.first, player.second, rank));
                    }

                    // Set inside the list lock, so a reader never sees the flag set while the list
                    // is half built.
                    SortedPlayersRankingUpToDate = true;
                }

                Logger.TryLogLockInfo("SortedPlayersRanking 1", Logger.LockState.UNLOCK);
            }

            Logger.TryLogLockInfo("PlayersRankCache 1", Logger.LockState.UNLOCK);
        }

        /// <summary>
        /// Builds either a top list or a window around the asker, then sends it or an error. isSelf
        /// starts as isTopRanking and becomes true when the asker is not ranked, so an unranked
        /// asker always gets the top list.
        /// </summary>
        private void SendRanking(string askerPlayerId, bool isTopRanking)
        {
            List<PlayerRank> rankingToSend = new List<PlayerRank>();
            bool isSelf = isTopRanking;
            Logger.TryLogLockInfo("SortedPlayersRanking 2", true);
            lock (SortedPlayersRanking)
            {
                Logger.TryLogLockInfo("SortedPlayersRanking 2", false);
                bool foundAsker =
                    SortedPlayersRanking.Any(playerRank => playerRank.PlayerId.Equals(askerPlayerId));
                isSelf |= !foundAsker;

                #region Just send top 30

                // Whole tie groups are added until at least 20 entries; a tie group may grow up to
                // 30. Example: ranks 1 to 19 one each, then 10 tied at rank 20, gives 29 entries,
                // and the break comes at the next rank.
                if (isSelf)
                {
                    int currentRank = 1;
                    foreach (PlayerRank playerRank in SortedPlayersRanking)
                    {
                        // The first entry has rank 1, equal to the starting currentRank, so it
                        // goes through the 30-entry check instead.
                        if (playerRank.Rank != currentRank)
                        {
                            currentRank = playerRank.Rank;
                            if (rankingToSend.Count >= 20)
                            {
                                break;
                            }
                        }
                        else if (rankingToSend.Count >= 30)
                        {
                            break;
                        }

                        rankingToSend.Add(new PlayerRank(playerRank));
                    }

                    #endregion
                }
                else
                {
                    #region Personalized ranking

                    // Finds the asker's index by a linear search over the sorted list.
                    int index = 0;
                    for (; index < SortedPlayersRanking.Count; index++)
                    {
                        if (SortedPlayersRanking[index].PlayerId.Equals(askerPlayerId))
                        {
                            break;
                        }
                    }

                    if (index != SortedPlayersRanking.Count)
                    {
                        PlayerRank playerRank = SortedPlayersRanking[index];
                        rankingToSend.Add(new PlayerRank(playerRank));

                        int currentRank = playerRank.Rank;
                        // Walks toward better ranks, inserting at the front. Count - 1 is the
                        // number already added above the asker; it stops at a new rank once 10 are
                        // there, or within a tie once 15 are there.
                        for (int downIndex = index - 1; downIndex >= 0; downIndex--)
                        {
                            PlayerRank currentPlayer = SortedPlayersRanking[downIndex];
                            if (currentPlayer.Rank != currentRank)
                            {
                                currentRank = currentPlayer.Rank;
                                if (rankingToSend.Count - 1 >= 10)
                                {
                                    break;
                                }
                            }
                            else if (rankingToSend.Count - 1 >= 15)
                            {
                                break;
                            }

                            // Inserting at index 0 keeps the best rank first.
                            rankingToSend.Insert(0, new PlayerRank(currentPlayer));
                        }

                        currentRank = playerRank.Rank;
                        int upCount = 0;
                        // Walks toward worse ranks with the same 10 and 15 limits counted by
                        // upCount. Example: with no ties and the asker at index 50, indices 40 to
                        // 60 are sent, 21 entries.
                        for (int upIndex = index + 1; upIndex < SortedPlayersRanking.Count; upIndex++)
                        {
                            PlayerRank currentPlayer = SortedPlayersRanking[upIndex];
                            if (currentPlayer.Rank != currentRank)
                            {
                                currentRank = currentPlayer.Rank;
                                if (upCount >= 10)
                                {
                                    break;
                                }
                            }
                            else if (upCount >= 15)
                            {
                                break;
                            }

                            upCount++;
                            rankingToSend.Add(new PlayerRank(currentPlayer));
                        }
                    }

                    #endregion
                }
            }

            Logger.TryLogLockInfo("SortedPlayersRanking 2", Logger.LockState.UNLOCK);

            // An empty list sends SEND_RANKING_ERROR. An asker who asked for their own position
            // but was not found gets the top list with an explanatory text; a top request gets no
            // text.
            Message messageToSend = rankingToSend.Any()
                ? new Message(MessageType.SEND_RANKING, Id,
                    new PlayersRankingPayload(rankingToSend, isSelf, askerPlayerId,
                        !isTopRanking && isSelf
                            ? "Vous n'avez pas pu être trouvé dans le classement (vous devez avoir joué au moins un match classé pour y apparaître)."
                            : null))
                : new Message(MessageType.SEND_RANKING_ERROR, Id,
                    ErrorMessagePayload.Build("Un problème est survenu lors de la récupération du classement."));
            TrySendMessage(askerPlayerId, messageToSend);
        }

        /// <summary>
        /// Levels of 0 or below are ignored. The bot is registered in BotClients under its level's
        /// ID before it connects, and an ID already present there makes this throw.
        /// </summary>
        protected override void TryMakeBotJoin(int botLevel)
        {
            if (botLevel > 0)
            {
                BotClassicClient botClient = new BotClassicClient(botLevel, IsLocal);
                if (!BotClients.TryAdd(OnlineBotHelper.GetBotId(IsLocal, botLevel), botClient))
                {
                    throw new Exception($"Bot client {OnlineBotHelper.GetBotId(IsLocal, botLevel)} was not added to BotClients");
                }
                // Connection is attempted only after registration succeeds.
                botClient.SendTryConnectAsPlayer();
            }
        }

        /// <summary>
        /// Starts one bot for each level from 1 up to and including GetMaxBotLevel(false).
        /// </summary>
        public override void InitOnlineBots()
        {
            for (int i = 1; i <= OnlineBotHelper.GetMaxBotLevel(false); i++)
            {
                TryMakeBotJoin(i);
            }
        }

        /// <summary>
        /// The base is initialized first, then bots. The scheduled jobs start only on a server that
        /// is not a server checker, and all of them share the token, so cancelling it stops every
        /// reschedule.
        /// </summary>
        public override void Init(CancellationTokenSource scheduleTasksCancellationToken)
        {
            base.Init(scheduleTasksCancellationToken);
            InitOnlineBots();
            if (!BasePage.Connector.IsServerChecker)
            {
                InitAndScheduleRanksCacheUpdate(scheduleTasksCancellationToken);
                ScheduleTchatCleanUp(scheduleTasksCancellationToken);
                StartDgChronicTasks(scheduleTasksCancellationToken);
                ScheduleConnectedUsersLog(scheduleTasksCancellationToken);
            }
        }

        /// <summary>
        /// Refreshes ranks immediately, then schedules itself for the next 03:00 local time.
        /// Example: at 02:00 it waits one hour; at 04:00 it waits 23 hours. A maintenance error is
        /// logged but does not stop the schedule.
        /// </summary>
        private void InitAndScheduleRanksCacheUpdate(CancellationTokenSource token)
        {
            string error = TryUpdateRanksCache();
            if (error != null)
            {
                Logger.Log($"InitAndScheduleRanksCacheUpdate error: {error}");
            }

            DateTime now = DateTime.Now;
            DateTime runTime = new DateTime(now.Year, now.Month, now.Day, 3, 0, 0);
            if (now > runTime)
            {
                runTime = runTime.AddDays(1);
            }

            TimeSpan delay = runTime - now;
            // At exactly 03:00:00 now equals runTime, so the delay is zero and the refresh runs at
            // once; by then the clock is past 03:00 and the next run moves to tomorrow.
            if (delay <= TimeSpan.Zero)
            {
                delay = TimeSpan.Zero;
            }

            DelayTool.DelayAction((int)delay.TotalMilliseconds, () => { InitAndScheduleRanksCacheUpdate(token); },
                token);
        }

        /// <summary>
        /// A null return only means the background retrieval was started, not that ranks were
        /// updated; the result arrives later in RanksRetrieved or RetrieveRanksFailed.
        /// </summary>
        public string TryUpdateRanksCache()
        {
            if (IsRennetoServerInMaintenance)
            {
                return "RenneTo server in maintenance";
            }

            new ServerBackupRetrieveRanksTask().DoInBackgroundAsync(this);
            return null;
        }

        /// <summary>
        /// Each room is told about the shutdown before the base shutdown runs.
        /// </summary>
        protected override void TriggerServerUpdateShutdown()
        {
            foreach (IClassicBaseGameRoom gameRoom in GameRooms.Values)
            {
                gameRoom.ServerUpdateShutdown(this);
            }

            base.TriggerServerUpdateShutdown();
        }

        protected override string RoomCreationFailureMessage => "Impossible de créer un match car tous les matchs sont actuellement utilisés.";
        /// <summary>
        /// Every Classic game uses the adult vocabulary level, whatever the payload says.
        /// </summary>
        protected override VocLevel GetVocLevel(GameSettingsPayload gameSettingsPayload)
        {
            return VocLevel.ADULT;
        }

        protected override RoomPlayerInfo<ClassicOnlinePlayer> InstantiateRoomPlayerInfo(OnlinePlayer player,
            string roomId, string roomName,
            bool isPlayingGame, bool isRoomPublic, bool isRoomFullOfPlayers, bool isRoomFullOfSpecs,
            IEnumerable<string> persistentGamePlayerIds, bool isDelayedGame)
        {
            // The generic player is wrapped in a ClassicOnlinePlayer carrying the cached Elo,
            // which is null for an unranked player.
            return new RoomPlayerInfo<ClassicOnlinePlayer>(new ClassicOnlinePlayer(player, GetPlayerElo(player.Id)),
                roomId, roomName, isPlayingGame, isRoomPublic, isRoomFullOfPlayers, isRoomFullOfSpecs,
                persistentGamePlayerIds);
        }

        /// <summary>
        /// Handles the Classic time settings payload with the same payload-type and room-ID checks
        /// as MessageReceived; either failure throws.
        /// </summary>
        protected override void TimeSettingsReceived(Message message)
        {
            if (message.Payload is ClassicTimeSettingsPayload classicTimeSettingsPayload)
            {
                string gameRoomId = classicTimeSettingsPayload.GameRoomId;
                if (GameRooms.TryGetValue(gameRoomId, out IClassicBaseGameRoom foundGameRoom))
                {
                    foundGameRoom.TryUpdateTimeSettings(this, message.SenderId,
                        classicTimeSettingsPayload.TimeSettings,
                        classicTimeSettingsPayload.ChronoOptions);
                }
                else
                {
                    throw new Exception("GameRooms should contain gameRoomId");
                }
            }
            else
            {
                throw new Exception("Bad ClassicTimeSettingsPayload");
            }
        }

        protected override ClassicBaseSettings GetSettingsFromSettingsPayload(
            ClassicBaseSettingsPayload settingsPayload)
        {
            // The settings object is returned as is from the payload.
            return settingsPayload.Settings;
        }

        private static ClassicDgGameRoom CreateClassicDgGameRoom(
            CreateClassicDgMatchPayload createRoomPayload)
        {
            // Each Dg room gets a fresh ID, and the payload's list of players to invite is handed
            // to the room.
            return new ClassicDgGameRoom(DatabaseTool.GenerateSimpleUuid, createRoomPayload.GameSettings,
                createRoomPayload.IsJokerGame, createRoomPayload.OdsNum, createRoomPayload.ClassicDgSettings,
                createRoomPayload.PlayersToInvite);
        }

        protected override IClassicBaseGameRoom CreateGameRoom(CreateClassicRoomPayload createRoomPayload,
            string roomName)
        {
            // A new room for a live game uses a fresh ID and the given name, and passes this
            // server's IsLocal flag.
            return new ClassicGameRoom(DatabaseTool.GenerateSimpleUuid, roomName,
                createRoomPayload.GameSettings, createRoomPayload.IsJokerGame,
                createRoomPayload.OdsNum, createRoomPayload.TimeSettings, createRoomPayload.ChronoOptions,
                createRoomPayload.ClassicSettings, IsLocal);
        }

        protected override void TryConnectAsNotLicencie(Socket srcSocket, string playerId, string firstName,
            string lastName, string deviceId, string? firebaseToken, bool forceConnection = false)
        {
            // The Elo comes from the cache, so an unranked player connects with a null Elo.
            ClassicOnlinePlayer onlinePlayer = new ClassicOnlinePlayer(firstName, lastName, playerId,
                elo: GetPlayerElo(playerId));
            RetrievePlayerSuccess(srcSocket, onlinePlayer, deviceId, firebaseToken, forceConnection);
        }

        /// <summary>
        /// Shared folder for notification_tokens.db, last_connection_timestamp.db and
        /// maintenance.txt, under the base app-data folder.
        /// </summary>
        private static string GetServerDbFilesFolder
        {
            get
            {
                return Path.Combine(FileTool.BaseAppDataSystemFolder, "server");
            }
        }

        public static string GetServerMaintenanceTextFilePath
        {
            get
            {
                return Path.Combine(GetServerDbFilesFolder, "maintenance.txt");
            }
        }

        /// <summary>
        /// A bot connects at once with an empty Dg list and no live match. Any other player
        /// connects only after ServerBackupDgListTask has fetched its Dg list; DgListRetrieved and
        /// DgListRetrievingFailed below both end in ConnectPlayer.
        /// </summary>
        protected override void TryConnectPlayer(Socket srcSocket, ClassicOnlinePlayer player, string licenseNumber, string liveMatchInProgressRoomId)
        {
            if (OnlineBotHelper.IsBot(licenseNumber))
            {
                DgListRetrieved(srcSocket, player, licenseNumber, new List<IRetrievedBaseClassicMatchInfo>(), null);
            }
            else
            {
                new ServerBackupDgListTask().DoInBackgroundAsync(srcSocket, this, player, licenseNumber,
                    liveMatchInProgressRoomId);
            }
        }

        /// <summary>
        /// A null dgList is passed on as null, while the failure path sends an empty list. Select
        /// is lazy, so each ClassicDgSimpleInfo is built when the payload enumerates it.
        /// </summary>
        public void DgListRetrieved(Socket srcSocket, ClassicOnlinePlayer player, string licenseNumber,
            IEnumerable<IRetrievedBaseClassicMatchInfo> dgList, string liveMatchInProgressRoomId)
        {
            Logger.Log($"DG list retrieving success");

            IEnumerable<ClassicDgSimpleInfo> sortedDgList =
                dgList != null ? dgList.Select(matchInfo => new ClassicDgSimpleInfo(matchInfo)) : null;
            // Backup tools are offered only when ranked matches are enabled and
            // IsRennetoServerInMaintenance is false.
            bool enableRennetoBackupTools = IsRankedMatchEnabled && !IsRennetoServerInMaintenance;
            Payload resultPayload = new ClassicPlayerConnectionOkPayload(
                ConnectedPlayersList.Values.ToList(), sortedDgList, liveMatchInProgressRoomId, IsMatchEnabled,
                enableRennetoBackupTools, IsRennetoServerInMaintenance, MaintenanceDelayedInfoMessage);
            ConnectPlayer(srcSocket, player, licenseNumber, resultPayload);
        }

        /// <summary>
        /// Null when no maintenance start time is set. The single space between date and time in
        /// the formatted value is replaced with " à ".
        /// </summary>
        private string MaintenanceDelayedInfoMessage
        {
            get
            {
                if (RennetoServerMaintenanceStartTime != null)
                {
                    return
                        $"Une maintenance d'une durée indéterminée est prévue le //{RennetoServerMaintenanceStartTime.Value.ToString("dd/MM/yyyy HH:mm:ss").Replace(" ", " à ")}//.\n\nPendant la maintenance, les fonctionnalités suivantes //ne seront pas disponibles// :\n    - parties en différé\n    - sauvegarde et ajournement des matchs\n    - parties classées";
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Still connects the player, with an empty Dg list, so failing to fetch Dg matches never
        /// blocks the connection.
        /// </summary>
        public void DgListRetrievingFailed(Socket srcSocket, ClassicOnlinePlayer player, string licenseNumber, string errorMessage, string liveMatchInProgressRoomId)
        {
            Logger.Log($"Dg list retrieving failed: {errorMessage}");
            bool enableRennetoBackupTools = IsRankedMatchEnabled && !IsRennetoServerInMaintenance;
            Payload resultPayload = new ClassicPlayerConnectionOkPayload(
                ConnectedPlayersList.Values.ToList(), new List<ClassicDgSimpleInfo>(), liveMatchInProgressRoomId, 
                IsMatchEnabled, enableRennetoBackupTools, IsRennetoServerInMaintenance, MaintenanceDelayedInfoMessage);
            ConnectPlayer(srcSocket, player, licenseNumber, resultPayload);
        }

        /// <summary>
        /// Scans every last-connection row and keeps other players seen in the last 45 days whose
        /// last name starts with the search string. The name's prefix has its diacritics removed
        /// and is lowercased, but the search string is compared as sent. Example: "lef" matches
        /// "Lefèvre", and so does "lefe".
        /// </summary>
        private IEnumerable<SimpleEloPlayer> GetRecentPlayersListFromSearchString(string requestSearchString, string requesterId)
        {
            List<SimpleEloPlayer> result = new List<SimpleEloPlayer>();
            try
            {
                string serverDbFilesFolder = GetServerDbFilesFolder;
                if (FileTool.DoesFolderExist(serverDbFilesFolder))
                {
                    lock (LastConnectionTimestampLock)
                    {
                        string lastConnectionDbFilePath =
                            Path.Combine(serverDbFilesFolder, "last_connection_timestamp.db");
                        // Opened with the flag passed as given, inside
                        // LastConnectionTimestampLock.
                        SQLiteConnection db = new SQLiteConnection(lastConnectionDbFilePath, true);
                        TableQuery<LastConnectionTimestamp> lastConnections = db.Table<LastConnectionTimestamp>();

                        // The last name must be at least as long as the search string, so a longer
                        // search never matches a shorter name.
                        int searchStringLengthMinusOne = requestSearchString.Length - 1;
                        // An error partway through the scan keeps the matches found so far, and
                        // finally always closes the database.
                        try
                        {
                            foreach (LastConnectionTimestamp lastConnection in lastConnections)
                            {
                                if (!lastConnection.LicenseNumber.Equals(requesterId) &&
                                    HasPlayerBeenRecentlyConnected(lastConnection))
                                {
                                    bool matchesSearch = false;
                                    if (searchStringLengthMinusOne < lastConnection.LastName.Length)
                                    {
                                        string currentName = TextTool.RemoveDiacritics(TextTool
                                            .Substring(lastConnection.LastName, 0, searchStringLengthMinusOne + 1)).ToLower();
                                        matchesSearch = requestSearchString.Equals(currentName);
                                    }

                                    if (matchesSearch)
                                    {
                                        // The Elo comes from the rank cache, taking the
                                        // PlayersRankCache lock while this lock is held.
                                        result.Add(new SimpleEloPlayer(lastConnection.LicenseNumber,
                                            lastConnection.LastName,
                                            lastConnection.FirstName,
                                            GetPlayerElo(lastConnection.LicenseNumber)));
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Log($"GetRecentPlayersListFromStartLetters ERROR: {e}");
                        }
                        finally
                        {
                            DatabaseTool.CloseReadOnlyDatabase(db);
                        }
                    }
                }
                else
                {
                    Logger.Log($"Folder {serverDbFilesFolder} does not exist");
                }
            }
            catch (Exception e)
            {
                Logger.Log($"Error while retrieving players from letters \"{requestSearchString}\":{e}");
            }

            return result;
        }

        /// <summary>
        /// Upserts the player's row after the base logging: the old row is deleted and a new one
        /// inserted in one transaction. The local time is stored in the same format that
        /// HasPlayerBeenRecentlyConnected parses.
        /// </summary>
        protected override void TryLogLastConnectionTimestamp(string playerId, string lastName, string firstName)
        {
            base.TryLogLastConnectionTimestamp(playerId, lastName, firstName);
            try
            {
                string serverDbFilesFolder = GetServerDbFilesFolder;
                if (FileTool.DoesFolderExist(serverDbFilesFolder) ||
                    FileTool.CreateDirectory(serverDbFilesFolder))
                {
                    lock (LastConnectionTimestampLock)
                    {
                        string lastConnectionDbFilePath =
                            Path.Combine(serverDbFilesFolder, "last_connection_timestamp.db");
                        SQLiteConnection db = new SQLiteConnection(lastConnectionDbFilePath);
                        db.BeginTransaction();
                        if (!DatabaseTool.DoesTableExist(db, "last_connection_timestamp"))
                        {
                            db.CreateTable<LastConnectionTimestamp>();
                        }
                        else
                        {
                            // Deleted by primary key, since Delete is given only the player ID.
                            db.Delete<LastConnectionTimestamp>(playerId);
                        }

                        db.Insert(new LastConnectionTimestamp(playerId, lastName, firstName,
                            DateTools.DateToString(DateTime.Now, "yyyy-MM-dd HH:mm:ss")));
                        db.Commit();
                        DatabaseTool.CloseReadOnlyDatabase(db);
                    }
                }
                else
                {
                    Logger.Log($"Folder {serverDbFilesFolder} can't be created");
                }
            }
            catch (Exception e)
            {
                Logger.Log($"Error while logging last {playerId} connection timestamp: {e}");
            }
        }

        /// <summary>
        /// Opens the database read-only. Returns false when the folder, the table or the player's
        /// row is missing, or on any error.
        /// </summary>
        private bool HasPlayerBeenRecentlyConnected(string playerId)
        {
            string serverDbFilesFolder = GetServerDbFilesFolder;
            try
            {
                if (FileTool.DoesFolderExist(serverDbFilesFolder))
                {
                    lock (LastConnectionTimestampLock)
                    {
                        string lastConnectionDbFilePath =
                            Path.Combine(serverDbFilesFolder, "last_connection_timestamp.db");
                        SQLiteConnection db =
                            new SQLiteConnection(
                                lastConnectionDbFilePath, SQLiteOpenFlags.ReadOnly);
                        if (DatabaseTool.DoesTableExist(db, "last_connection_timestamp"))
                        {
                            bool recentlyConnected =
                                HasPlayerBeenRecentlyConnected(db.Find<LastConnectionTimestamp>(playerId));
                            DatabaseTool.CloseReadOnlyDatabase(db);
                            return recentlyConnected;
                        }

                        DatabaseTool.CloseReadOnlyDatabase(db);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log($"Error while checking last {playerId} connection timestamp: {e}");
            }

            return false;
        }

        /// <summary>
        /// Returns the names as a (first name, last name) pair, or null when there is no row or an
        /// error occurs. Recency is not checked here.
        /// </summary>
        private Pair<string, string> GetRecentlyConnectedPlayerInfo(string playerId)
        {
            string serverDbFilesFolder = GetServerDbFilesFolder;
            try
            {
                if (FileTool.DoesFolderExist(serverDbFilesFolder))
                {
                    lock (LastConnectionTimestampLock)
                    {
                        string lastConnectionDbFilePath =
                            Path.Combine(serverDbFilesFolder, "last_connection_timestamp.db");
                        SQLiteConnection db =
                            new SQLiteConnection(
                                lastConnectionDbFilePath, SQLiteOpenFlags.ReadOnly);
                        if (DatabaseTool.DoesTableExist(db, "last_connection_timestamp"))
                        {
                            LastConnectionTimestamp lastConnection = db.Find<LastConnectionTimestamp>(playerId);
                            DatabaseTool.CloseReadOnlyDatabase(db);
                            return lastConnection != null
                                ? new Pair<string, string>(lastConnection.FirstName, lastConnection.LastName)
                                : null;
                        }

                        DatabaseTool.CloseReadOnlyDatabase(db);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log($"Error while checking last {playerId} connection timestamp: {e}");
            }

            return null;
        }

        /// <summary>
        /// Inclusive 45-day limit on the elapsed time, including fractions of a day: 45.0 days
        /// passes and 45.5 does not. A null row gives false.
        /// </summary>
        private static bool HasPlayerBeenRecentlyConnected(LastConnectionTimestamp timestamp)
        {
            if (timestamp != null)
            {
                DateTime lastConnection =
                    DateTools.ConvertToDateTime(timestamp.Timestamp, "yyyy-MM-dd HH:mm:ss");
                return (DateTime.Now - lastConnection).TotalDays <= 45;
            }

            return false;
        }

        protected override ClassicOnlinePlayer InstantiateLicenciePlayer(TournamentPlayer player)
        {
            // Ranking, category and club come from the tournament record; the Elo comes from the
            // cache.
            return new ClassicOnlinePlayer(player.FirstName, player.LastName, player.LicenseNumber, player.Ranking,
                player.Category, player.Club, GetPlayerElo(player.LicenseNumber));
        }

        protected override ClassicOnlinePlayer InstantiateNotLicenciePlayer(string playerId, string firstName,
            string lastName)
        {
            return new ClassicOnlinePlayer(firstName, lastName, playerId, elo: GetPlayerElo(playerId));
        }

        protected override ClassicOnlinePlayer InstantiateBotPlayer(string botId)
        {
            // The bot's display name comes from OnlineBotHelper and its Elo from the cache, like
            // any player.
            return ClassicOnlinePlayer.InstantiateBotPlayer(OnlineBotHelper.GetBotName(botId), botId,
                GetPlayerElo(botId));
        }

        protected override ClassicOnlinePlayer InstantiateUnidentifiedLocalPlayer()
        {
            return ClassicOnlinePlayer.InstantiateUnidentifiedLocalPlayer();
        }

        protected override Payload CreateRoomPlayerInfosPayload(
            List<RoomPlayerInfo<ClassicOnlinePlayer>> roomPlayerInfos)
        {
            return new RoomPlayerInfosPayload<ClassicOnlinePlayer>(roomPlayerInfos);
        }

        /// <summary>
        /// Falls back to a placeholder player with names "N" and "L" for an unknown player who is
        /// not licencie, and to the licencies database for a licencie player. The cast assumes the
        /// base returns a ClassicOnlinePlayer or null.
        /// </summary>
        public override OnlinePlayer GetOnlinePlayerFromId(string playerId)
        {
            ClassicOnlinePlayer onlineClassicPlayer = (ClassicOnlinePlayer)base.GetOnlinePlayerFromId(playerId);
            if (onlineClassicPlayer == null)
            {
                if (!OnlinePlayer.IsPlayerLicencie(playerId))
                {
                    return new ClassicOnlinePlayer("N", "L", playerId,
                        null, null, null, null);
                }

                onlineClassicPlayer = ClassicDatabaseTool.GetClassicPlayerFromLicenciesDatabase(playerId);
            }

            return onlineClassicPlayer;
        }

        /// <summary>
        /// Null means no cached Elo. The lock makes this read wait while RanksRetrieved swaps in a
        /// batch.
        /// </summary>
        public override int? GetPlayerElo(string playerId)
        {
            Logger.TryLogLockInfo("PlayersRankCache 2", true);
            lock (PlayersRankCache)
            {
                Logger.TryLogLockInfo("PlayersRankCache 2", false);
                if (!PlayersRankCache.TryGetValue(playerId, out int rank))
                {
                    Logger.TryLogLockInfo("PlayersRankCache 2", Logger.LockState.UNLOCK);
                    return null;
                }

                Logger.TryLogLockInfo("PlayersRankCache 2", Logger.LockState.UNLOCK);
                return rank;
            }
        }

        public override string OnlineMode => ClassicConnector.OnlineMode;

        /// <summary>
        /// Backup use switches off whenever the maintenance flag is set.
        /// </summary>
        public override bool EnableRennetoServerBackup => !IsRennetoServerInMaintenance;

        /// <summary>
        /// A local retrieval is never a clone move and carries the bot level.
        /// </summary>
        public void LocalMatchRetrieved(RetrievedClassicMatchInfo match, int botLevel, string playerId)
        {
            MatchRetrieved(match, playerId, false, botLevel);
        }

        /// <summary>
        /// Builds the retrieved room while holding the ServerConnectedPlayers lock. A clone move
        /// first takes the player out of the current room. On success, only a non-clone retrieval
        /// sends CONTINUE_BACKUP_MATCH; on failure a bot game's local backup is reset and the
        /// player is told.
        /// </summary>
        public void MatchRetrieved(RetrievedClassicMatchInfo match, string playerId, bool moveToCloneRoom,
            int botLevel = 0)
        {
            string errorMessage;
            try
            {
                Logger.TryLogLockInfo("ServerConnectedPlayers 2", true);
                lock (ServerConnectedPlayers)
                {
                    Logger.TryLogLockInfo("ServerConnectedPlayers 2", false);
                    if (IsPlayerConnectedToServer(playerId, out ServerPlayerInfo<ClassicOnlinePlayer> playerInfo))
                    {
                        if (moveToCloneRoom)
                        {
                            RemovePlayerFromGameRoom(playerInfo);
                        }

                        errorMessage = CreateRetrievedBackupGame(playerInfo, match, moveToCloneRoom, botLevel);
                    }
                    else
                    {
                        errorMessage = "Vous n'êtes plus connecté·e au serveur.";
                    }
                }

                Logger.TryLogLockInfo("ServerConnectedPlayers 2", Logger.LockState.UNLOCK);
            }
            catch (Exception e)
            {
                Logger.Log($"MatchRetrieved error: {e}");
                // An exception from inside the lock also skips the unlock log; its message becomes
                // the error sent to the player.
                errorMessage = e.Message;
            }

            if (errorMessage == null)
            {
                if (!moveToCloneRoom)
                {
                    //No error => send continue backup match
                    Message message = new Message(MessageType.CONTINUE_BACKUP_MATCH, Id);
                    TrySendMessage(playerId, message);
                }
            }
            else
            {
                if (botLevel > 0)
                {
                    LocalServerBackup.ResetGame(botLevel);
                }

                MatchRetrievingFailed(errorMessage, playerId);
            }
        }

        /// <summary>
        /// The connection check happens inside CreateRetrievedBackupDgGame, and a disconnected
        /// player is only logged there, not reported as an error.
        /// </summary>
        public void MatchDgRetrieved(RetrievedDgClassicMatchInfo match, string playerId)
        {
            string errorMessage = CreateRetrievedBackupDgGame(playerId, match);
            if (errorMessage == null)
            {
                //No error => send continue backup match
                Message message = new Message(MessageType.CONTINUE_BACKUP_MATCH, Id);
                TrySendMessage(playerId, message);
            }
            else
            {
                MatchRetrievingFailed(errorMessage, playerId);
            }
        }

        public void MatchRetrievingFailed(string errorMessage, string playerId)
        {
            // The error text is wrapped in "//" markers inside the French message sent to the
            // client.
            string finalErrorMessage = $"Une erreur est survenue lors de la récupération du match : {"//" + errorMessage + "//"}";
            Message messageToSend = new Message(MessageType.RETRIEVING_MATCH_FAILED, Id,
                ErrorMessagePayload.Build(finalErrorMessage));
            TrySendMessage(playerId, messageToSend);
        }

        /// <summary>
        /// Returns null on success or an error string. A backup room name that is already used is
        /// replaced entirely by a random unused name, not given a suffix.
        /// </summary>
        private string CreateRetrievedBackupGame(ServerPlayerInfo<ClassicOnlinePlayer> playerInfo,
            RetrievedClassicMatchInfo match, bool moveToCloneRoom, int botLevel)
        {
            string roomName = botLevel > 0 ? OnlineBotHelper.GetBotRoomName(true, botLevel) : match.MatchSettings.RoomName + (moveToCloneRoom ? " (clone)" : "");
            string errorMessage;
            try
            {
                //Determine a name not already existing in current server
                foreach (IClassicBaseGameRoom room in GameRooms.Values)
                {
                    if (room.RoomName != null && room.RoomName.Equals(roomName))
                    {
                        roomName = PickRandomUnusedRoomName;
                        break;
                    }
                }

                // The alert fires at PlayerTime minus AlertTimeFromEnd. Example: 300 and 60 give
                // 240, in the TimeSettings units.
                ChronoOptions chronoOptions = new ChronoOptions(
                    match.MatchSettings.TimeSettings.PlayerTime - match.MatchSettings.TimeSettings.AlertTimeFromEnd,
                    true, true);
                ClassicGameRoom gameRoom = new ClassicGameRoom(
                    DatabaseTool.GenerateSimpleUuid, roomName, match.GameSettingsBackup.GameSettings,
                    match.GameSettingsBackup.IsJokerGame, match.GameSettingsBackup.OdsNum, match.MatchSettings.TimeSettings,
                    chronoOptions, match.MatchSettings.ClassicSettings, false);
                
                Logger.TryLogLockInfo("RetrievePlayerInfoLock 2", true);
                // LoadRoom runs under RetrievePlayerInfoLock; an exception becomes an error string
                // starting with a newline.
                lock (RetrievePlayerInfoLock)
                {
                    Logger.TryLogLockInfo("RetrievePlayerInfoLock 2", false);
                    //Retrieve players
                    try
                    {
                        errorMessage = gameRoom.LoadRoom(this, match, botLevel);
                    }
                    catch (Exception e)
                    {
                        Logger.Log($"Error: {e}");
                        errorMessage = $"\nErreur : {e.Message}";
                    }
                }

                Logger.TryLogLockInfo("RetrievePlayerInfoLock 2", Logger.LockState.UNLOCK);
                if (errorMessage == null)
                {
                    // The room is registered only after loading succeeds, so a failed load leaves
                    // no room behind.
                    errorMessage = HandleGameRoomCreation(gameRoom, playerInfo, moveToCloneRoom);

                    if (botLevel > 0)
                    {
                        // The bot's client is started 2000 ms after the room is created.
                        DelayTool.DelayAction(2000, () => { TryMakeBotJoin(botLevel); });
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log($"CreateRetrievedBackupGame error: {e}");
                errorMessage = e.Message;
            }

            return errorMessage;
        }

        private string CreateRetrievedBackupDgGame(string playerId,
            RetrievedDgClassicMatchInfo match)
        {
            // A retrieved Dg room passes null instead of players to invite.
            ClassicDgGameRoom gameRoom = new ClassicDgGameRoom(DatabaseTool.GenerateSimpleUuid,
                match.GameSettingsBackup.GameSettings, match.GameSettingsBackup.IsJokerGame,
                match.GameSettingsBackup.OdsNum, match.MatchSettings.ClassicSettings, null);

            Logger.TryLogLockInfo("RetrievePlayerInfoLock 3", true);
            string errorMessage;
            lock (RetrievePlayerInfoLock)
            {
                Logger.TryLogLockInfo("RetrievePlayerInfoLock 3", false);
                //Retrieve players
                try
                {
                    errorMessage = gameRoom.LoadRoom(this, match);
                }
                catch (Exception e)
                {
                    Logger.Log($"Error: {e}");
                    errorMessage = $"\nErreur : {e.Message}";
                }
            }

            Logger.TryLogLockInfo("RetrievePlayerInfoLock 3", Logger.LockState.UNLOCK);

            if (errorMessage == null)
            {
                Logger.TryLogLockInfo("ServerConnectedPlayers 4", true);
                // The room is loaded first, then the connection check and room creation run under
                // the ServerConnectedPlayers lock.
                lock (ServerConnectedPlayers)
                {
                    Logger.TryLogLockInfo("ServerConnectedPlayers 4", false);
                    if (IsPlayerConnectedToServer(playerId, out ServerPlayerInfo<ClassicOnlinePlayer> playerInfo))
                    {
                        errorMessage = HandleGameRoomCreation(gameRoom, playerInfo, false);
                    }
                    else
                    {
                        Logger.Log($"{OnlineMode} ERROR | Player [{playerId}] should be connected to server");
                    }
                }

                Logger.TryLogLockInfo("ServerConnectedPlayers 4", Logger.LockState.UNLOCK);
            }

            return errorMessage;
        }

        /// <summary>
        /// Static: shows an error dialog through BasePage and logs the message.
        /// </summary>
        public static void RetrieveRanksFailed(string errorMessage)
        {
            BasePage.ShowDialog(
                BaseOkDialog.NewInstance(BasePage, $"Problème lors de la récupération du ELO des joueurs.\n{errorMessage}",
                    "error_while_retrieving_ranks_dialog", true));
            Logger.Log($"ERROR: {nameof(RetrieveRanksFailed)}. Message : {errorMessage}");
        }

        /// <summary>
        /// A null dictionary is ignored. With reset, the whole cache is replaced; without it, only
        /// the incoming players are removed and added again, so others keep their Elo. Example:
        /// cache {A:1500, B:1600} with {B:1650, C:1400} gives {A:1500, B:1650, C:1400}; with reset,
        /// {B:1650, C:1400}.
        /// </summary>
        public void RanksRetrieved(Dictionary<string, int> playersElo, bool reset)
        {
            if (playersElo != null)
            {
                Logger.TryLogLockInfo("PlayersRankCache 3", true);
                lock (PlayersRankCache)
                {
                    Logger.TryLogLockInfo("PlayersRankCache 3", false);
                    // Marking the ranking stale inside the lock makes the next ranking request
                    // sort again.
                    SortedPlayersRankingUpToDate = false;
                    if (reset)
                    {
                        PlayersRankCache.Clear();
                    }
                    else
                    {
                        foreach (string playerId in playersElo.Keys)
                        {
                            if (PlayersRankCache.ContainsKey(playerId) && !PlayersRankCache.TryRemove(playerId, out _))
                            {
                                Logger.Log(
                                    $"Player's rank of {playerId} was not removed from {nameof(PlayersRankCache)}");
                            }
                        }
                    }

                    foreach (KeyValuePair<string, int> keyValuePair in playersElo)
                    {
                        if (!PlayersRankCache.TryAdd(keyValuePair.Key, keyValuePair.Value))
                        {
                            Logger.Log(
                                $"Player's rank of {keyValuePair.Key} was not added to {nameof(PlayersRankCache)}");
                        }
                    }
                }

                Logger.TryLogLockInfo("PlayersRankCache 3", Logger.LockState.UNLOCK);

                // Runs after the cache lock is released, using the incoming Elo values.
                UpdateConnectedPlayersEloRank(playersElo);
            }
        }

        /// <summary>
        /// Only connected players whose Elo actually changed are updated and collected. Every room
        /// is then called with that subset, even when it is empty.
        /// </summary>
        private void UpdateConnectedPlayersEloRank(Dictionary<string, int> playersElo)
        {
            Dictionary<string, int> playersEloUpdated = new Dictionary<string, int>();
            foreach (KeyValuePair<string, int> playerElo in playersElo)
            {
                string playerId = playerElo.Key;
                int elo = playerElo.Value;
                if (IsPlayerConnectedToServer(playerId, out ServerPlayerInfo<ClassicOnlinePlayer> playerInfo))
                {
                    if (playerInfo.Player.Elo != elo)
                    {
                        playerInfo.Player.Elo = elo;
                        playersEloUpdated.Add(playerId, elo);
                    }
                }
            }

            foreach (IClassicBaseGameRoom gameRoom in GameRooms.Values)
            {
                gameRoom.TryUpdatePlayersElo(this, playersEloUpdated);
            }
        }

        /// <summary>
        /// Merges any returned ranks into the cache without a reset, tells a loaded Dg room (the
        /// null-conditional call skips a match without a room), and sends one acceptance message to
        /// whichever of the two players are connected.
        /// </summary>
        public void DgGameAccepted(int matchId, string inviterPlayerId, string invitedPlayerId,
            Dictionary<string, int> playersRank)
        {
            if (playersRank != null)
            {
                RanksRetrieved(playersRank, false);
            }

            ((ClassicDgGameRoom)GetDgRoomFromMatchId(matchId))?.DgGameAccepted();
            List<string> playerIds = new List<string>();
            if (IsPlayerConnectedToServer(invitedPlayerId, out ServerPlayerInfo<ClassicOnlinePlayer> playerInfo))
            {
                playerIds.Add(invitedPlayerId);
            }

            if (IsPlayerConnectedToServer(inviterPlayerId, out playerInfo))
            {
                playerIds.Add(inviterPlayerId);
            }

            if (playerIds.Any())
            {
                SendInvitationDgAcceptedMessage(matchId, playerIds);
            }
        }

        /// <summary>
        /// Unlike the MatchId scans in the message handlers, only Dg rooms are considered.
        /// </summary>
        private IClassicBaseGameRoom GetDgRoomFromMatchId(int matchId)
        {
            return GameRooms.Values.FirstOrDefault(room =>
                room is ClassicDgGameRoom && room.MatchId == matchId);
        }

        /// <summary>
        /// Puts the action name and error into the same French template as HandleDgBackupProblem,
        /// but with a different message type.
        /// </summary>
        public void DgGameAcceptProblem(string playerId, string action, string errorMessage)
        {
            Message messageToSend = new Message(MessageType.DG_GAME_ACCEPT_PROBLEM, Id,
                ErrorMessagePayload.Build($"Problème lors de l'action [{action}] : {errorMessage}"));
            TrySendMessage(playerId, messageToSend);
        }

        /// <summary>
        /// Each side is notified only if connected, and the toInviter flag tells the two notices
        /// apart.
        /// </summary>
        public void DgInvitationDeclined(int matchId, string inviterPlayerId, string invitedPlayerId)
        {
            //Inviter player handling, only if inviter is playing backup game is connected
            if (IsPlayerConnectedToServer(inviterPlayerId, out _))
            {
                SendInvitationDgDeclinedMessage(matchId, inviterPlayerId, true);
            }

            //Invited player handling
            if (IsPlayerConnectedToServer(invitedPlayerId, out _))
            {
                SendInvitationDgDeclinedMessage(matchId, invitedPlayerId, false);
            }
        }

        public void HandleDgBackupProblem(string action, string errorMessage, string playerId)
        {
            Message messageToSend = new Message(MessageType.BACKUP_PROBLEM, Id,
                ErrorMessagePayload.Build($"Problème lors de l'action [{action}] : {errorMessage}"));
            TrySendMessage(playerId, messageToSend);
        }

        /// <summary>
        /// Goes to every player of the room instead of a single player.
        /// </summary>
        public void HandleDgBackupProblem(string action, string errorMessage, IClassicBaseGameRoom room)
        {
            Message messageToSend = new Message(MessageType.BACKUP_PROBLEM, Id,
                ErrorMessagePayload.Build($"Problème lors de l'action [{action}] : {errorMessage}"));
            TrySendMessage(messageToSend, room.RoomPlayerIds);
        }

        /// <summary>
        /// Static: only logs, with the cleaning type's key from DgCleaningTypeHelper.
        /// </summary>
        public static void DgMatchCleaningFailed(DgCleaningType dgCleaningType,
            string errorMessage)
        {
            Logger.Log(
                $"Erreur lors du nettoyage {DgCleaningTypeHelper.GetKey(dgCleaningType)} des matchs.\n{errorMessage}");
        }

        /// <summary>
        /// REMIND_TO_PLAY sends reminders and CAN_FORCE_ABANDON tells players they may force an
        /// abandon; any other cleaning type cancels each returned match.
        /// </summary>
        public void DgMatchsCleaned(DgCleaningType dgCleaningType, CleanedDgMatchsResponse result)
        {
            foreach (CleanedMatch match in result.CleanedMatchs)
            {
                if (dgCleaningType == DgCleaningType.REMIND_TO_PLAY)
                {
                    RemindToPlayDg(match);
                }
                else if (dgCleaningType == DgCleaningType.CAN_FORCE_ABANDON)
                {
                    AdviseCanForceAbandonDg(match);
                }
                else
                {
                    ClassicDgGameRoom.CancelDgGame(this, match.MatchId, match.PlayersId);
                }
            }
        }

        /// <summary>
        /// Every connected player of the match gets the socket reminder, but the push goes only to
        /// the player whose turn it is, carrying the opponent's name, and is skipped if the
        /// opponent cannot be resolved.
        /// </summary>
        private void RemindToPlayDg(CleanedMatch match)
        {
            foreach (string playerId in match.PlayersId.Where(id =>
                IsPlayerConnectedToServer(id, out _)))
            {
                //Both players handling
                SendRemindToPlayDgMessage(playerId, match.MatchId);
            }

            string playerIdToPlay = match.PlayerIdToPlay;
            string opponentPlayerId = match.OpponentPlayerId;
            ClassicOnlinePlayer opponentPlayer = (ClassicOnlinePlayer)GetOnlinePlayerFromId(opponentPlayerId);
            if (opponentPlayer != null)
            {
                //Send players their notification push
                TrySendDgNotificationPush(DgNotificationType.REMIND_TO_PLAY, playerIdToPlay, match.MatchId,
                    opponentPlayer.CompleteName);
            }
        }

        /// <summary>
        /// The push goes only to the player whose turn it is, with the isMyTurn argument set to
        /// true.
        /// </summary>
        private void AdviseCanForceAbandonDg(CleanedMatch match)
        {
            foreach (string playerId in match.PlayersId.Where(id =>
                IsPlayerConnectedToServer(id, out _)))
            {
                //Both players handling
                SendCanMakeOpponentAbandonDgMessage(playerId, match.MatchId);
            }

            try
            {
                string opponentPlayerId = match.OpponentPlayerId;
                string playerId = match.PlayerIdToPlay;
                // A null opponent would throw when CompleteName is read, and the catch below logs
                // it.
                ClassicOnlinePlayer opponentPlayer = (ClassicOnlinePlayer)GetOnlinePlayerFromId(opponentPlayerId);
                //Send player his notification push
                TrySendDgNotificationPush(DgNotificationType.CAN_MAKE_OPP_ABANDON, playerId, match.MatchId,
                    opponentPlayer.CompleteName, null, null, null, true);
            }
            catch (Exception e)
            {
                Logger.Log($"AdviseCanForceAbandonDg ERROR: {e}");
            }
        }

        /// <summary>
        /// Orders pairs by Elo, highest first, for SortRanking.
        /// </summary>
        private class PlayersRankComparator : IComparer<Pair<string, int>>
        {
            public int Compare(Pair<string, int> player1, Pair<string, int> player2)
            {
                // Negating CompareTo reverses the order; equal Elo gives 0 and leaves tie order to
                // the sort.
                return -player1.second.CompareTo(player2.second);
            }
        }
    }
}
