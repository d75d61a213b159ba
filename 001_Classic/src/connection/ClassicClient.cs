/*
 * Keeps one player's client-side view of a turn-based letter-tile match and of that player's list
 * of delayed games, and turns server messages into state changes and UI calls. MessageReceived
 * checks each payload's type, takes the GameRoomPlayers lock, then GameStateChangeLock, then
 * RoundsResults, and checks the round number before touching shared state. It then updates play
 * order, turn, hand letters, time left, round results or DelayedGamesInfo, and hands a closure to
 * PlatformDependant.RunOnUiThread. Outgoing actions build a payload, wrap it in a Message stamped
 * with PlayerId and queue it with AddMessageToQueue. Score, contest, chrono and bag counts are
 * computed on demand from RoundsResults and PlayersHandLetters.
 */
using Classic.game;
using TalreLia.battle;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.connection;
using TalreLia.utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TalreLia.tools;
using TalreLia.dialogs;
using System.Threading;
using Classic.connection.serverbackup;
using TalreLia.pages;
using TalreLia.game;
using Classic.pages;
using Classic.utils;
using Classic.dialogs;
using Classic.tools;

namespace Classic.connection
{
    /// <summary>
    /// Binds BaseClient to the classic settings, payload, round-result and player types. Members
    /// used here but not declared here, such as RoundsResults, CurrentPlayedRoundNum,
    /// GameRoomPlayers, GameStateChangeLock, PersistentGamePlayersInfos, StartRoundTimeMs and
    /// AddMessageToQueue, come from that base. Most state here is rebuilt wholesale when a game
    /// starts or a room is joined, and changed piecemeal as round messages arrive.
    /// </summary>
    public class ClassicClient : BaseClient<ClassicBaseSettings, ClassicBaseSettingsPayload, IJoinClassicRoomPayload,
        ClassicTimeSettings, ClassicSpecPlayerInfo, BestWordPayload, ClassicRoundResult, ClassicTimeSettingsPayload,
        GoToNextClassicRoundPayload, ClassicStartGamePayload, ClassicSpecPlayersInfoPayload, GameSettingsPayload, RoomPlayerInfosPayload<ClassicOnlinePlayer>, ClassicOnlinePlayer>
    {
        /// <summary>
        /// Position in PlayersPlayOrder of the player who asked to cancel a delayed game, with -1
        /// meaning nobody. DidIAskForDgCancel reads it by indexing PlayersPlayOrder, so any value
        /// other than -1 must be a key present there. It is set by AskCancelGame and
        /// HandleJoinRoomPayload, and set back to -1 by a DeclineCancelDg message and by ResetGame.
        /// </summary>
        private int PlayerAskingForCancelIndex { get; set; } = -1;

        /// <summary>
        /// Creates every concurrent collection before any message can arrive, because
        /// MessageReceived and StartGame clear or index them without null checks. It then prunes
        /// old chat read markers from the stored preferences, so every new client triggers that
        /// preference read and write.
        /// </summary>
        public ClassicClient(string clientId, bool isLocal = false) : base(clientId, new ClassicPayloadHelper(), isLocal)
        {
            PlayersLeftTimeMs = new ConcurrentDictionary<string, int>();
            PlayersPlayOrder = new ConcurrentDictionary<int, string>();
            PlayersHandLetters = new ConcurrentDictionary<string, HandLetters>();
            PlayersEloEvol = new ConcurrentDictionary<string, int>();

            DelayedGamesInfo = new ConcurrentDictionary<int, ClassicDgSimpleInfo>();
            // Drops chat read timestamps older than three months from preferences, keeping the
            // stored per-match map from growing without bound.
            CleanUpLastReadTchatTimestamp();
        }

        /// <summary>
        /// Null whenever the current base page is not a ClassicPage.
        /// HandleEndRoundContestStuffUiUpdate tests for null; the other members that use it
        /// dereference it directly.
        /// </summary>
        private static ClassicPage ClassicPage => MessagesHandler.BasePage as ClassicPage;

        protected override GameSettings DefaultGameSettings => GameSettings.DefaultClassicValue;
        protected override ClassicTimeSettings DefaultTimeSettings => ClassicTimeSettings.DefaultValue;

        public override string OnlineMode => ClassicConnector.OnlineMode;

        /// <summary>
        /// Id of the match this client is currently in, or null. It is set by a MatchId message or
        /// when a room is joined, and cleared by ResetGame. Delayed-game handlers compare it with
        /// the match id of an incoming message to tell the UI whether the message concerns the
        /// match on screen.
        /// </summary>
        public int? MatchId { get; private set; }
        /// <summary>
        /// Chooses delayed-game behaviour. With it set, UseChrono is false, contest, additional
        /// minute and instant play are off, penalties read as 0, settings are cast to
        /// ClassicDgSettings, and round ends go through the next-round messages rather than
        /// RoundEndedMessageReceived. It is set only in HandleJoinRoomPayload and cleared in
        /// RoomLeft.
        /// </summary>
        public bool IsDelayedGame { get; private set; }

        public MatchmakingGameType? MatchmakingGameType { get; set; }

        /// <summary>
        /// Milliseconds of clock left per player id. It is filled only when UseChrono holds, which
        /// is why LeftTimeMsForPlayer falls back to the full PlayerTime for ids it does not hold.
        /// UpdateLeftTimeMs subtracts from it, and a negative amount gives time back.
        /// </summary>
        private ConcurrentDictionary<string, int> PlayersLeftTimeMs { get; }
        /// <summary>
        /// Keys run from 0 to the number of players minus 1 in turn order, and key 0 is the player
        /// who starts (InitPlayersPlayOrder sets PlayerTurn from it). The position of the local
        /// player here is what PlayerAskingForCancelIndex and ShouldShowDgGameMode test.
        /// </summary>
        public ConcurrentDictionary<int, string> PlayersPlayOrder { get; } // key = play order

        /// <summary>
        /// Id of the player whose turn it is. Every IsTurnToPlay check compares against it. It is
        /// replaced by next-round and game-end messages, moved back by a cancelled round, set to
        /// null by ResetPlayOrderAndTimesLeft, and switched from the matchmaking placeholder to the
        /// real player.
        /// </summary>
        public string PlayerTurn { get; set; }

        /// <summary>
        /// Each player's current rack. Entries are replaced, not edited, when a round ends, letters
        /// are drawn, a contest restores letters or a round is cancelled. Scores, bag counts and
        /// the letters hidden from the pull are all computed from it, so a missing id throws in
        /// GetCurrentHandLetters.
        /// </summary>
        private ConcurrentDictionary<string, HandLetters> PlayersHandLetters { get; }

        /// <summary>
        /// True while the player now on turn has used the extra minute in the current round.
        /// TriggerAdditionalMinute sets it for the local player, and an AdditionalMinuteInfo
        /// message sets it for other players. RoundEndedInfoReceived copies it into the round
        /// result and then clears it. GetScore adds the penalty while it is set.
        /// </summary>
        public bool AdditionalMinuteCurrentlyTriggered { get; set; }

        /// <summary>
        /// Set by an AdjournGame message or from the join payload. While it is set,
        /// PlayerLeftRoomMessageReceivedUiUpdate does not start a reconnection wait.
        /// </summary>
        public bool IsGameAdjourned { get; set; }

        /// <summary>
        /// Replaced on each StartWaitReconnectionTimeCountdown. Cancelling it stops the chain of
        /// delayed countdown refreshes.
        /// </summary>
        private CancellationTokenSource ReconnectionTimeCancelToken { get; set; }

        /// <summary>
        /// Starting player chosen before the game, set from messages and from the join payload.
        /// SomePlayerCantStartAnymore clears it when the chosen player is no longer in the dialog's
        /// candidate list.
        /// </summary>
        public string StartingPlayerId { get; private set; }

        /// <summary>
        /// True when the join payload lists this player among those the server waits on before the
        /// next round. RoomJoined then does not start the turn countdown, and GoToNextRoundReceived
        /// sets it back to false.
        /// </summary>
        public bool IsServerWaitingForUsToBeReady { get; private set; }

        /// <summary>
        /// Pair<Forfeiting player id, round time in ms>
        /// </summary>
        public Pair<string, int> PlayerAbandonTryInfo { get; private set; }

        /// <summary>
        /// Rating change per player id for the finished game. Each EloEvolUpdate message replaces
        /// it completely, and it is emptied at game start and on ResetGame.
        /// </summary>
        public ConcurrentDictionary<string, int> PlayersEloEvol { get; }

        /// <summary>
        /// Summary of each delayed game the player takes part in, keyed by match id. Handlers index
        /// it directly, so a message about an unknown match id throws. It is emptied when a
        /// non-local client disconnects and when server maintenance turns on.
        /// </summary>
        public ConcurrentDictionary<int, ClassicDgSimpleInfo> DelayedGamesInfo { get; }

        /// <summary>
        /// First player invited when a delayed game room is requested, kept until RoomLeft clears
        /// it.
        /// </summary>
        public string InvitedDgPlayerId { get; private set; }

        /// <summary>
        /// Queues the ready signal for game start. chosenHandLetters may be null, in which case the
        /// payload carries no chosen rack.
        /// </summary>
        public override void SendReadyToStartGame(HandLetters chosenHandLetters = null)
        {
            var readyToStartPayload = new ReadyToStartGamePayload(GameRoomId, chosenHandLetters);
            var message = new Message(MessageType.ReadyToStartGame, PlayerId, readyToStartPayload);
            AddMessageToQueue(message);
        }

        /// <summary>
        /// After the base disconnect, a non-local client also forgets all delayed games and
        /// refreshes the list in the UI so stale matches are not shown.
        /// </summary>
        public override void DisconnectFromServer()
        {
            base.DisconnectFromServer();

            if (!IsLocal)
            {
                DelayedGamesInfo.Clear();
                UpdateDgMessageReceivedUiUpdate();
            }
        }

        #region Message received and reply

        /// <summary>
        /// Dispatches by message type. Every case casts the payload with as and throws when the
        /// cast yields null, so a payload of the wrong type aborts handling before any state
        /// changes. Round-bound cases also throw when the round number does not match
        /// CurrentPlayedRoundNum. Types not listed fall through to the base handler. Exceptions are
        /// not caught here.
        /// </summary>
        protected override void MessageReceived(System.Net.Sockets.Socket srcSocket, Message message)
        {
            switch (message.MessageType)
            {
                case MessageType.ClassicPlayerConnectionOk:
                    {
                        // The connection attempt is over once the server confirms the player, so
                        // the flag is cleared before anything below can throw.
                        BasePage.Connector.IsTryingToConnectToServer = false;

                        var classicPlayerConnectionOkPayload = message.Payload as ClassicPlayerConnectionOkPayload;

                        if (classicPlayerConnectionOkPayload == null)
                            throw new Exception("Bad ClassicPlayerConnectionOkPayload");

                        // Loads the player's delayed games. TryAdd fails, and the handler throws,
                        // if a match id is already present, so DelayedGamesInfo must not still
                        // hold entries from an earlier connection.
                        foreach (var classicDgSimpleInfo in classicPlayerConnectionOkPayload.DgList)
                        {
                            if (!DelayedGamesInfo.TryAdd(classicDgSimpleInfo.MatchId, classicDgSimpleInfo))
                                throw new Exception("ClassicDgSimpleInfo was not added to DgList");
                        }

                        // The base connect runs after the delayed games are loaded, and the
                        // override of ConnectPlayer may then open a match from a pending
                        // notification.
                        ConnectPlayer(classicPlayerConnectionOkPayload.Players, classicPlayerConnectionOkPayload.LiveMatchInProgressRoomId,
                            classicPlayerConnectionOkPayload.IsMatchEnabled, classicPlayerConnectionOkPayload.IsRankedMatchEnabled,
                            classicPlayerConnectionOkPayload.IsRennetoServerInMaintenance, classicPlayerConnectionOkPayload.InfoMessage);
                    }
                    break;
                case MessageType.BackupDgErrorMessage:
                    {
                        var errorMessagePayload = message.Payload as ErrorMessagePayload;

                        if (errorMessagePayload == null)
                            throw new Exception("Bad ErrorMessagePayload");

                        BackupDgErrorMessageReceivedUiUpdate(errorMessagePayload.ErrorMessage);
                    }
                    break;
                // The server tells this client which match id the current room belongs to. It is
                // stored before the UI refresh so the UI reads the new value.
                case MessageType.MatchId:
                    {
                        var matchIdPayload = message.Payload as MatchIdPayload;

                        if (matchIdPayload == null)
                            throw new Exception("Bad MatchIdPayload");

                        MatchId = matchIdPayload.MatchId;
                        MatchIdMessageReceivedUiUpdate();
                    }
                    break;
                // Delayed-game settings updates are handled by the same base routine as ordinary
                // settings updates.
                case MessageType.UpdateDgSettings:
                    OnlineSettingsRetrieved(message);
                    break;
                // Both message types carry a ClassicChooseStartingPlayerPayload and are handled
                // the same way.
                case MessageType.UpdateStartingPlayer:
                case MessageType.CLASSIC_STARTING_PLAYER_CHANGED:
                    StartingPlayerRetrieved(message);
                    break;
                case MessageType.StartingPlayerCantBeUpdated:
                    StartingPlayerCantBeUpdatedMessageReceivedUiUpdate();
                    break;
                // A spectator of a delayed game receives the result of the round just played and
                // the start of the next round in one message. The round result is recorded first
                // with round number RoundNum - 1. For example, with CurrentPlayedRoundNum at 4 and
                // RoundNum 5, round 4 is stored and 5 equals 4 + 1, so the next round begins. Any
                // other RoundNum throws.
                case MessageType.GoToNextRoundWhileSpecInDg:
                    {
                        var gotToNextRoundPayload = message.Payload as GoToNextDgClassicRoundPayload;

                        if (gotToNextRoundPayload == null)
                            throw new Exception("Bad GoToNextDgClassicRoundPayload");

                        // Recorded before the locks below are taken; RoundEndedInfoReceived takes
                        // the same two locks itself, in the same order.
                        RoundEndedInfoReceived(gotToNextRoundPayload);

                        Logger.TryLogLockInfo("c - GameRoomPlayers 1", true);
                        lock (GameRoomPlayers)
                        {
                            Logger.TryLogLockInfo("c - GameRoomPlayers 1", false);
                            Logger.TryLogLockInfo("c - GameStateChangeLock 1", true);
                            lock (GameStateChangeLock)
                            {
                                Logger.TryLogLockInfo("c - GameStateChangeLock 1", false);
                                // Recording the round result does not change CurrentPlayedRoundNum
                                // for a delayed game, because RoundEndedMessageReceived is skipped
                                // there. So the payload must name exactly the following round.
                                if (gotToNextRoundPayload.RoundNum == CurrentPlayedRoundNum + 1)
                                {
                                    // Passing null is harmless: GoToNextRoundReceived overwrites
                                    // wasMyTurnToPlay with IsMyTurnToPlay before PlayerTurn
                                    // changes.
                                    GoToNextRoundReceived(gotToNextRoundPayload, null);
                                }
                                else
                                    throw new Exception("Bad RoundNum");
                            }
                            Logger.TryLogLockInfo("c - GameStateChangeLock 1", Logger.LockState.RELEASED);
                        }
                        Logger.TryLogLockInfo("c - GameRoomPlayers 1", Logger.LockState.RELEASED);
                    }
                    break;
                // Same sequence as GoToNextRoundWhileSpecInDg, but the final round also ends the
                // delayed game, so GameEndedReceived runs instead of GoToNextRoundReceived.
                case MessageType.GoToNextRoundWhileDgEnded:
                    {
                        var gotToNextRoundPayload = message.Payload as GoToNextDgClassicRoundPayload;

                        if (gotToNextRoundPayload == null)
                            throw new Exception("Bad GoToNextDgClassicRoundPayload");

                        RoundEndedInfoReceived(gotToNextRoundPayload);

                        Logger.TryLogLockInfo("c - GameRoomPlayers 2", true);
                        lock (GameRoomPlayers)
                        {
                            Logger.TryLogLockInfo("c - GameRoomPlayers 2", false);
                            Logger.TryLogLockInfo("c - GameStateChangeLock 2", true);
                            lock (GameStateChangeLock)
                            {
                                Logger.TryLogLockInfo("c - GameStateChangeLock 2", false);
                                if (gotToNextRoundPayload.RoundNum == CurrentPlayedRoundNum + 1)
                                {
                                    GameEndedReceived(gotToNextRoundPayload, null);
                                }
                                else
                                    throw new Exception("Bad RoundNum");
                            }
                            Logger.TryLogLockInfo("c - GameStateChangeLock 2", Logger.LockState.RELEASED);
                        }
                        Logger.TryLogLockInfo("c - GameRoomPlayers 2", Logger.LockState.RELEASED);
                    }
                    break;
                // Letters drawn by a player during the current round. A round number other than
                // CurrentPlayedRoundNum throws, so late draw messages from an earlier round are
                // refused rather than applied to the new rack.
                case MessageType.DrawnLetters:
                case MessageType.CLASSIC_DRAW_LETTERS:
                    {
                        var drawnLettersPayload = message.Payload as ClassicDrawnLettersPayload;

                        if (drawnLettersPayload == null)
                            throw new Exception("Bad ClassicDrawnLettersPayload");

                        Logger.TryLogLockInfo("c - GameRoomPlayers 3", true);
                        lock (GameRoomPlayers)
                        {
                            Logger.TryLogLockInfo("c - GameRoomPlayers 3", false);
                            Logger.TryLogLockInfo("c - GameStateChangeLock 3", true);
                            lock (GameStateChangeLock)
                            {
                                Logger.TryLogLockInfo("c - GameStateChangeLock 3", false);
                                if (drawnLettersPayload.RoundNum == CurrentPlayedRoundNum)
                                {
                                    DrawnLettersReceived(drawnLettersPayload.PlayerId, drawnLettersPayload.HandLetters);
                                }
                                else
                                    throw new Exception("Bad RoundNum");
                            }
                            Logger.TryLogLockInfo("c - GameStateChangeLock 3", Logger.LockState.RELEASED);
                        }
                        Logger.TryLogLockInfo("c - GameRoomPlayers 3", Logger.LockState.RELEASED);
                    }
                    break;
                // Result of the round now being played; RoundEndedInfoReceived checks its round
                // number.
                case MessageType.RoundEnded:
                    {
                        var roundEndedPayload = message.Payload as ClassicRoundEndedPayload;

                        if (roundEndedPayload == null)
                            throw new Exception("Bad ClassicRoundEndedPayload");

                        RoundEndedInfoReceived(roundEndedPayload);
                    }
                    break;
                // Carries the number of the round to undo. CancelPreviousRoundReceived accepts
                // only CurrentPlayedRoundNum - 1.
                case MessageType.CancelPreviousRound:
                    {
                        var previousRoundNumPayload = message.Payload as RoundNumPayload;

                        if (previousRoundNumPayload == null)
                            throw new Exception("Bad RoundNumPayload");

                        CancelPreviousRoundReceived(previousRoundNumPayload.RoundNum);
                    }
                    break;
                // A contest always concerns the round just finished, so the payload must name
                // CurrentPlayedRoundNum - 1, and that round's result must already be stored or the
                // handler throws.
                case MessageType.ContestResult:
                    {
                        var contestResultPayload = message.Payload as ClassicContestResultPayload;

                        if (contestResultPayload == null)
                            throw new Exception("Bad ClassicContestResultPayload");

                        Logger.TryLogLockInfo("c - GameRoomPlayers 4", true);
                        lock (GameRoomPlayers)
                        {
                            Logger.TryLogLockInfo("c - GameRoomPlayers 4", false);
                            Logger.TryLogLockInfo("c - GameStateChangeLock 4", true);
                            lock (GameStateChangeLock)
                            {
                                Logger.TryLogLockInfo("c - GameStateChangeLock 4", false);
                                var previousRoundNum = contestResultPayload.RoundNum;
                                if (previousRoundNum == CurrentPlayedRoundNum - 1)
                                {
                                    Logger.TryLogLockInfo("c - RoundsResults", true);
                                    lock (RoundsResults)
                                    {
                                        Logger.TryLogLockInfo("c - RoundsResults", false);
                                        if (!RoundsResults.ContainsKey(previousRoundNum))
                                            throw new Exception("RoundsResults should contain previousRoundNum");

                                        var roundResult = RoundsResults[previousRoundNum];
                                        // Fixes the round's contest outcome. CanBeContested,
                                        // IsContestTime and InBagLettersNumbers read this state
                                        // afterwards.
                                        roundResult.ContestState = contestResultPayload.Contested ? ContestState.CONTESTED : ContestState.NOT_CONTESTED;

                                        // A rightly contested invalid word gives its player the
                                        // rack held before the word was played.
                                        // RoundEndedInfoReceived had stored the rack with the
                                        // word's letters removed. The round result's rack is
                                        // copied so later edits do not change the stored result.
                                        if (contestResultPayload.Contested && roundResult.IsInvalid)
                                        {
                                            PlayersHandLetters[roundResult.PlayerId] = new HandLetters(roundResult.HandLetters);
                                        }
                                    }
                                    Logger.TryLogLockInfo("c - RoundsResults", Logger.LockState.RELEASED);
                                    ContestResultMessageReceivedUiUpdate();
                                }
                                else
                                    throw new Exception("Bad RoundNum");
                            }
                            Logger.TryLogLockInfo("c - GameStateChangeLock 4", Logger.LockState.RELEASED);
                        }
                        Logger.TryLogLockInfo("c - GameRoomPlayers 4", Logger.LockState.RELEASED);
                    }
                    break;
                // Reports that a player used the extra minute in the current round. A round number
                // other than CurrentPlayedRoundNum throws.
                case MessageType.AdditionalMinuteInfo:
                    {
                        var additionalMinuteInfoPayload = message.Payload as AdditionalMinuteInfoPayload;

                        if (additionalMinuteInfoPayload == null)
                            throw new Exception("Bad AdditionalMinuteInfoPayload");

                        Logger.TryLogLockInfo("c - GameRoomPlayers 5", true);
                        lock (GameRoomPlayers)
                        {
                            Logger.TryLogLockInfo("c - GameRoomPlayers 5", false);
                            Logger.TryLogLockInfo("c - GameStateChangeLock 5", true);
                            lock (GameStateChangeLock)
                            {
                                Logger.TryLogLockInfo("c - GameStateChangeLock 5", false);
                                if (additionalMinuteInfoPayload.RoundNum == CurrentPlayedRoundNum)
                                {
                                    var playerId = additionalMinuteInfoPayload.PlayerId;
                                    // The local player's own trigger already set the flag in
                                    // TriggerAdditionalMinute, so only another player's trigger
                                    // sets it here. The UI is told in both cases.
                                    if (!playerId.Equals(PlayerId))
                                    {
                                        AdditionalMinuteCurrentlyTriggered = true;
                                    }

                                    AdditionalMinuteInfoMessageReceivedUiUpdate(playerId);
                                }
                                else
                                    throw new Exception("Bad RoundNum");
                            }
                            Logger.TryLogLockInfo("c - GameStateChangeLock 5", Logger.LockState.RELEASED);
                        }
                        Logger.TryLogLockInfo("c - GameRoomPlayers 5", Logger.LockState.RELEASED);
                    }
                    break;
                case MessageType.AskNewGame:
                    {
                        var askCancelOrNewGamePayload = message.Payload as AskCancelAdjournOrNewGamePayload;

                        if (askCancelOrNewGamePayload == null)
                            throw new Exception("Bad AskCancelAdjournOrNewGamePayload");

                        AskNewGameMessageReceivedUiUpdate(askCancelOrNewGamePayload.PlayerId);
                    }
                    break;
                case MessageType.DeclineNewGame:
                    {
                        var declineCancelOrNewGamePayload = message.Payload as DeclineCancelAdjournOrNewGamePayload;

                        if (declineCancelOrNewGamePayload == null)
                            throw new Exception("Bad DeclineCancelAdjournOrNewGamePayload");

                        DeclineNewGameMessageReceivedUiUpdate(declineCancelOrNewGamePayload.PlayerId);
                    }
                    break;
                case MessageType.AskCancelGame:
                    {
                        var askCancelOrNewGamePayload = message.Payload as AskCancelAdjournOrNewGamePayload;

                        if (askCancelOrNewGamePayload == null)
                            throw new Exception("Bad AskCancelAdjournOrNewGamePayload");

                        // The UI shows a name, not an id. GetOnlinePlayerFromId falls back to a
                        // placeholder player for ids that are neither known nor licensed.
                        var playerAskingForCancelName = GetOnlinePlayerFromId(askCancelOrNewGamePayload.PlayerId).CompleteName;

                        AskCancelGameMessageReceivedUiUpdate(playerAskingForCancelName);
                    }
                    break;
                // Marks the delayed game as waiting for a cancel decision and records who asked.
                // The indexer throws if the match id is unknown. The first UI argument tells
                // whether this match is the one now open.
                case MessageType.AskCancelDg:
                    {
                        var matchIdAndPlayerIdPayload = message.Payload as MatchIdAndPlayerIdPayload;

                        if (matchIdAndPlayerIdPayload == null)
                            throw new Exception("Bad MatchIdAndPlayerIdPayload");

                        var matchId = matchIdAndPlayerIdPayload.MatchId;
                        var dgInfo = DelayedGamesInfo[matchId];
                        dgInfo.State = MatchState.WAIT_FOR_CANCEL;
                        dgInfo.PlayerIdAskingForCancel = matchIdAndPlayerIdPayload.PlayerId;

                        AskCancelDgMessageReceivedUiUpdate(MatchId == matchId, matchId, dgInfo.OpponentName(PlayerId));
                    }
                    break;
                case MessageType.CancelDg:
                    {
                        var matchIdPayload = message.Payload as MatchIdPayload;

                        if (matchIdPayload == null)
                            throw new Exception("Bad MatchIdPayload");

                        // The local summary is cancelled in place; the entry stays in
                        // DelayedGamesInfo, and CanStartNewDg no longer counts it.
                        DelayedGamesInfo[matchIdPayload.MatchId].Cancel();
                        DgCanceledMessageReceivedUiUpdate();
                    }
                    break;
                case MessageType.DeclineCancelDg:
                    {
                        var matchIdAndPlayerIdPayload = message.Payload as MatchIdAndPlayerIdPayload;

                        if (matchIdAndPlayerIdPayload == null)
                            throw new Exception("Bad MatchIdAndPlayerIdPayload");

                        // A refused cancel puts the delayed game back in progress and forgets who
                        // asked, both in the open-match state and in the match summary. This
                        // undoes what AskCancelGame or an AskCancelDg message set.
                        PlayerAskingForCancelIndex = -1;
                        var matchId = matchIdAndPlayerIdPayload.MatchId;
                        AskingGameFutureState = AskingOnlineGameFutureState.NONE;
                        DelayedGamesInfo[matchId].State = MatchState.IN_PROGRESS;
                        DelayedGamesInfo[matchId].PlayerIdAskingForCancel = null;

                        DeclineCancelDgMessageReceivedUiUpdate(MatchId == matchId, matchIdAndPlayerIdPayload.PlayerId);
                    }
                    break;
                case MessageType.DeclineCancelGame:
                case MessageType.DECLINE_CANCEL_GAME:
                    {
                        var declineCancelOrNewGamePayload = message.Payload as DeclineCancelAdjournOrNewGamePayload;

                        if (declineCancelOrNewGamePayload == null)
                            throw new Exception("Bad DeclineCancelAdjournOrNewGamePayload");

                        DeclineCancelGameMessageReceivedUiUpdate(declineCancelOrNewGamePayload.PlayerId);
                    }
                    break;
                case MessageType.AskAdjournGame:
                    {
                        var askCancelOrNewGamePayload = message.Payload as AskCancelAdjournOrNewGamePayload;

                        if (askCancelOrNewGamePayload == null)
                            throw new Exception("Bad AskCancelAdjournOrNewGamePayload");

                        AskAdjournGameMessageReceivedUiUpdate(askCancelOrNewGamePayload.PlayerId);
                    }
                    break;
                case MessageType.DeclineAdjournGame:
                    {
                        var declineCancelOrNewGamePayload = message.Payload as DeclineCancelAdjournOrNewGamePayload;

                        if (declineCancelOrNewGamePayload == null)
                            throw new Exception("Bad DeclineCancelAdjournOrNewGamePayload");

                        DeclineAdjournGameMessageReceivedUiUpdate(declineCancelOrNewGamePayload.PlayerId);
                    }
                    break;
                // Only the flag changes here. Later leave handling reads it and does not wait for
                // a reconnection in an adjourned game.
                case MessageType.AdjournGame:
                    IsGameAdjourned = true;

                    AdjournGameMessageReceivedUiUpdate();
                    break;
                // Pause and resume are only checked for payload type here. Both UI hooks do
                // nothing in this class and exist for subclasses.
                case MessageType.PauseGame:
                    {
                        if (!(message.Payload is GameRoomIdPayload))
                            throw new Exception("Bad GameRoomIdPayload");

                        PauseGameMessageReceivedUiUpdate();
                    }
                    break;
                case MessageType.ResumeGame:
                    {
                        if (!(message.Payload is GameRoomIdPayload))
                            throw new Exception("Bad GameRoomIdPayload");

                        ResumeGameMessageReceivedUiUpdate();
                    }
                    break;
                // The server moves a player's clock by a number of whole seconds; the conversion
                // and the choice of what to change are in ModifyPlayerTimeReceived.
                case MessageType.ModifyPlayerTime:
                    {
                        var modifyPlayerTimePayload = message.Payload as ModifyPlayerTimePayload;

                        if (modifyPlayerTimePayload == null)
                            throw new Exception("Bad ModifyPlayerTimePayload");

                        ModifyPlayerTimeReceived(modifyPlayerTimePayload.PlayerId, modifyPlayerTimePayload.Seconds);
                    }
                    break;
                case MessageType.PlayersRanking:
                    {
                        var playersRankingPayload = message.Payload as PlayersRankingPayload;

                        if (playersRankingPayload == null)
                            throw new Exception("Bad PlayersRankingPayload");

                        PlayersRankingMessageReceivedUiUpdate(playersRankingPayload.Ranking, playersRankingPayload.IsTopRanking,
                            playersRankingPayload.AskerPlayerId, playersRankingPayload.ErrorMessage);
                    }
                    break;
                case MessageType.PlayersRankingError:
                    {
                        var errorMessagePayload = message.Payload as ErrorMessagePayload;

                        if (errorMessagePayload == null)
                            throw new Exception("Bad ErrorMessagePayload");

                        PlayersRankingErrorMessageReceivedUiUpdate(errorMessagePayload.ErrorMessage);
                    }
                    break;
                // Sets new absolute ratings on the players in the current game.
                case MessageType.EloUpdate:
                    {
                        var eloUpdatePayload = message.Payload as EloUpdatePayload;

                        if (eloUpdatePayload == null)
                            throw new Exception("Bad EloUpdatePayload");

                        EloUpdated(eloUpdatePayload.PlayersElo);
                    }
                    break;
                // Carries rating changes, not ratings, and replaces PlayersEloEvol as a whole.
                case MessageType.EloEvolUpdate:
                    {
                        var eloUpdatePayload = message.Payload as EloUpdatePayload;

                        if (eloUpdatePayload == null)
                            throw new Exception("Bad EloUpdatePayload");

                        EloEvolUpdated(eloUpdatePayload.PlayersElo);
                    }
                    break;
                case MessageType.AcceptDgError:
                    {
                        var errorMessagePayload = message.Payload as ErrorMessagePayload;

                        if (errorMessagePayload == null)
                            throw new Exception("Bad ErrorMessagePayload");

                        AcceptDgErrorMessageReceivedUiUpdate(errorMessagePayload.ErrorMessage);
                    }
                    break;
                case MessageType.NewGameStartsSoon:
                    NewGameStartsSoonMessageReceivedUiUpdate();
                    break;
                case MessageType.CanBeDgOpponent:
                    {
                        var onlinePlayerPayload = message.Payload as OnlinePlayerPayload<ClassicOnlinePlayer>;

                        if (onlinePlayerPayload == null)
                            throw new Exception("Bad OnlinePlayerPayload");

                        CanBeDgOpponentMessageReceivedUiUpdate(onlinePlayerPayload.Player);
                    }
                    break;
                case MessageType.ChooseDgOpponentError:
                    {
                        var errorMessagePayload = message.Payload as ErrorMessagePayload;

                        if (errorMessagePayload == null)
                            throw new Exception("Bad ErrorMessagePayload");

                        ChooseDgOpponentErrorMessageReceivedUiUpdate(errorMessagePayload.ErrorMessage);
                    }
                    break;
                case MessageType.JoinClassicDgRoom:
                    {
                        var joinClassicDgRoomPayload = message.Payload as JoinClassicDgRoomPayload;

                        if (joinClassicDgRoomPayload == null)
                            throw new Exception("Bad JoinClassicDgRoomPayload");

                        JoinRoomSuccess(joinClassicDgRoomPayload);
                    }
                    break;
                case MessageType.MatchmakingGameFindingError:
                    {
                        var errorMessagePayload = message.Payload as ErrorMessagePayload;

                        if (errorMessagePayload == null)
                            throw new Exception("Bad ErrorMessagePayload");

                        MatchmakingGameFindingErrorMessageReceivedUiUpdate(errorMessagePayload.ErrorMessage);
                    }
                    break;
                // A matchmaking game found by the server becomes a new delayed game.
                // AddNewDgInfoGame throws if its match id is already stored.
                case MessageType.MatchmakingGameFound:
                    {
                        var dgInfoPayload = message.Payload as DgInfoPayload;

                        if (dgInfoPayload == null)
                            throw new Exception("Bad DgInfoPayload");

                        AddNewDgInfoGame(dgInfoPayload);

                        MatchmakingGameFoundMessageReceivedUiUpdate(dgInfoPayload.DgInfo.MatchId);
                    }
                    break;
                case MessageType.MatchmakingGameTypesFound:
                    {
                        var matchmakingGameTypesListPayload = message.Payload as MatchmakingGameSettingsListPayload;

                        if (matchmakingGameTypesListPayload == null)
                            throw new Exception("Bad GlobalGameSettingsListPayload");

                        MatchmakingGameTypesFoundMessageReceivedUiUpdate(matchmakingGameTypesListPayload.MatchmakingGameSettingsList);
                    }
                    break;
                case MessageType.NoMatchmakingGameTypeFound:
                    {
                        var matchmakingGameTypePayload = message.Payload as MatchmakingGameTypePayload;

                        if (matchmakingGameTypePayload == null)
                            throw new Exception("Bad MatchmakingGameTypePayload");

                        NoMatchmakingGameTypeFoundMessageReceivedUiUpdate(matchmakingGameTypePayload.GameType);
                    }
                    break;
                // An invitation to a delayed game is stored before the UI is asked to show it, so
                // accepting or declining can find it by match id. A duplicate match id throws.
                case MessageType.InvitationDg:
                    {
                        var dgPlayerAndInfoPayload = message.Payload as ClassicPlayerAndDgInfoPayload;

                        if (dgPlayerAndInfoPayload == null)
                            throw new Exception("Bad ClassicPlayerAndDgInfoPayload");

                        var matchId = dgPlayerAndInfoPayload.DgInfo.MatchId;

                        if (!DelayedGamesInfo.TryAdd(matchId, dgPlayerAndInfoPayload.DgInfo))
                            throw new Exception("DG was not added to DelayedGamesInfo");

                        InvitationDgReceivedMessageReceivedUiUpdate(matchId, dgPlayerAndInfoPayload.Player, dgPlayerAndInfoPayload.DgInfo.GameSettings);
                    }
                    break;
                // The server confirms a delayed game this player accepted. It is added to the
                // list, which the UI then reloads.
                case MessageType.AcceptDg:
                    {
                        var dgInfoPayload = message.Payload as DgInfoPayload;

                        if (dgInfoPayload == null)
                            throw new Exception("Bad DgInfoPayload");

                        AddNewDgInfoGame(dgInfoPayload);
                        UpdateDgMessageReceivedUiUpdate();
                    }
                    break;
                // Chat history sent for a delayed game. It is loaded only when its match id is the
                // open match; otherwise it is dropped.
                case MessageType.DgTchatBackup:
                    {
                        var dgTchatBackupPayload = message.Payload as TchatBackupPayload;

                        if (dgTchatBackupPayload == null)
                            throw new Exception("Bad DgDeclinedPayload");

                        TryLoadTchat(dgTchatBackupPayload.MatchId, dgTchatBackupPayload.TchatLines);
                    }
                    break;
                // A declined invitation is removed from the list. The opponent name is taken from
                // the removed entry, since the entry is gone afterwards. Removing an unknown match
                // id throws.
                case MessageType.DgInvitationDeclined:
                    {
                        var dgDeclinedPayload = message.Payload as InvitationDgDeclinedPayload;

                        if (dgDeclinedPayload == null)
                            throw new Exception("Bad DgDeclinedPayload");

                        if (!DelayedGamesInfo.TryRemove(dgDeclinedPayload.MatchId, out ClassicDgSimpleInfo classicDgRemoved))
                            throw new Exception("DG was not removed from DelayedGamesInfo");

                        var opponentName = classicDgRemoved.OpponentName(Id);

                        InvitationDgDeclinedMessageReceivedUiUpdate(MatchId == dgDeclinedPayload.MatchId, opponentName, dgDeclinedPayload.ToInviter);
                    }
                    break;
                // Marks the delayed game as in progress. When DidIStart returns false for this
                // client the match is joined at once with JoinBackupGame and the UI is told its
                // own invitation was accepted; otherwise only the UI is told.
                case MessageType.DgInvitationAccepted:
                    {
                        var matchIdPayload = message.Payload as MatchIdPayload;

                        if (matchIdPayload == null)
                            throw new Exception("Bad DgDeclinedPayload");

                        if (!DelayedGamesInfo.ContainsKey(matchIdPayload.MatchId))
                            throw new Exception("DelayedGamesInfo should contain match ID");

                        var classicDgSimpleInfo = DelayedGamesInfo[matchIdPayload.MatchId];
                        classicDgSimpleInfo.State = MatchState.IN_PROGRESS;
                        var wasMyInvitationAccepted = !classicDgSimpleInfo.DidIStart(Id);
                        if (wasMyInvitationAccepted)
                        {
                            JoinBackupGame(classicDgSimpleInfo.MatchId, true);
                        }

                        InvitationDgAcceptedMessageReceivedUiUpdate(MatchId == classicDgSimpleInfo.MatchId, classicDgSimpleInfo.MatchId, wasMyInvitationAccepted, classicDgSimpleInfo.OpponentName(Id));
                    }
                    break;
                // Progress of a delayed game reported through a DgUpdate message. The summary is
                // updated and the UI is given a game result only once the match has ENDED.
                case MessageType.DgUpdate:
                    {
                        var dgUpdatePayload = message.Payload as ClassicDgUpdatePayload;

                        if (dgUpdatePayload == null)
                            throw new Exception("Bad ClassicDgUpdatePayload");

                        UpdateNextRoundDisconnectedDgInfo(dgUpdatePayload);
                    }
                    break;
                // Matchmaking games may receive their opponent later, so this update also carries
                // the opponent id and name.
                case MessageType.MatchmakingDgUpdate:
                    {
                        var dgUpdatePayload = message.Payload as ClassicMatchmakingDgUpdatePayload;

                        if (dgUpdatePayload == null)
                            throw new Exception("Bad ClassicMatchmakingDgUpdatePayload");

                        UpdateMatchmakingDgInfo(dgUpdatePayload);
                    }
                    break;
                // The server flags a delayed game for a reminder. The summary's state changes and
                // the UI gets the opponent name and whose turn it is.
                case MessageType.DgRemindToPlay:
                    {
                        var matchIdPayload = message.Payload as MatchIdPayload;

                        if (matchIdPayload == null)
                            throw new Exception("Bad MatchIdPayload");

                        RemindToPlayDg(matchIdPayload.MatchId);
                    }
                    break;
                // The server allows this player to make the opponent abandon a delayed game; the
                // summary records it before the UI is told.
                case MessageType.DgCanMakeOpponentAbandon:
                    {
                        var matchIdPayload = message.Payload as MatchIdPayload;

                        if (matchIdPayload == null)
                            throw new Exception("Bad MatchIdPayload");

                        CanMakeOpponentAbandonDg(matchIdPayload.MatchId);
                    }
                    break;
                case MessageType.PlayersListRequestResponse:
                    {
                        var playersListRequestResponsePayload = message.Payload as PlayersListRequestResponsePayload;

                        if (playersListRequestResponsePayload == null)
                            throw new Exception("Bad PlayersListRequestResponsePayload");

                        PlayersListResponseMessageReceivedUiUpdate(playersListRequestResponsePayload.Players);
                    }
                    break;
                case MessageType.RoomError:
                    {
                        var errorMessagePayload = message.Payload as ErrorMessagePayload;

                        if (errorMessagePayload == null)
                            throw new Exception("Bad ErrorMessagePayload");

                        RoomErrorMessageReceivedUiUpdate(errorMessagePayload.ErrorMessage);
                    }
                    break;

                // Message types not handled above are left to the base client.
                default:
                    base.MessageReceived(srcSocket, message);
                    break;
            }
        }

        /// <summary>
        /// Handles a maintenance state change after the base handler. maintenanceActivated is
        /// computed before the flag is overwritten: old false and new true gives true, while old
        /// true and new true gives false. So the delayed-game list is emptied only on the
        /// transition into maintenance, and the UI is told which case happened.
        /// </summary>
        protected override void MaintenanceMessageReceived(MaintenanceStateChangePayload payload)
        {
            base.MaintenanceMessageReceived(payload);

            var maintenanceActivated = !IsRennetoServerInMaintenance && payload.IsRennetoServerInMaintenance;

            IsMatchEnabled = payload.IsMatchEnabled; 
            IsRankedMatchEnabled = payload.IsRankedMatchEnabled; 
            IsRennetoServerInMaintenance = payload.IsRennetoServerInMaintenance;

            if (maintenanceActivated)
            {
                DelayedGamesInfo.Clear();
            }

            MaintenanceStateChangeMessageReceivedUiUpdate(maintenanceActivated);
        }

        /// <summary>
        /// Converts the change to milliseconds, so 30 seconds becomes 30000. For the player now on
        /// turn, StartRoundTimeMs moves back by that amount, changing the running round's elapsed
        /// time. For anyone else, the last round result must be theirs (asserted); its TimeMs grows
        /// by the offset and their remaining clock shrinks by it. Only the player on turn gets a
        /// nonzero offset in the UI call.
        /// </summary>
        private void ModifyPlayerTimeReceived(string playerId, int seconds)
        {
            var msOffset = seconds * 1000;
            if (IsTurnToPlay(playerId))
            {
                // The live round measures elapsed time from StartRoundTimeMs, so moving the start
                // changes the elapsed time at once without touching PlayersLeftTimeMs.
                StartRoundTimeMs -= msOffset;
            }
            else
            {
                Logger.TryLogLockInfo("c - RoundsResults", true);
                lock (RoundsResults)
                {
                    Logger.TryLogLockInfo("c - RoundsResults", false);
                    var roundResult = LastRoundResult;
                    AssertTool.AssertIsTrue(roundResult.PlayerId.Equals(playerId));
                    roundResult.TimeMs += msOffset;
                }
                Logger.TryLogLockInfo("c - RoundsResults", Logger.LockState.RELEASED);

                // Keeps the stored clock consistent with the longer time recorded for that
                // player's last round.
                UpdateLeftTimeMs(playerId, msOffset);
            }

            ModifyPlayerTimeReceivedUiUpdate(IsTurnToPlay(playerId) ? msOffset : 0);
        }

        /// <summary>
        /// The offset is passed to the page so the visible countdown can move by the same amount.
        /// </summary>
        protected virtual void ModifyPlayerTimeReceivedUiUpdate(int msOffset)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.ModifyPlayerTimeReceived(msOffset);
            });
        }

        /// <summary>
        /// Maps a delayed-game next-round payload to the common round-end routine. It records round
        /// RoundNum - 1 with a time of 0, no time expiry and no invalid words, since this payload
        /// carries none of these.
        /// </summary>
        private void RoundEndedInfoReceived(GoToNextDgClassicRoundPayload roundEndedPayload)
        {
            RoundEndedInfoReceived(roundEndedPayload.RoundNum - 1,
                roundEndedPayload.RoundResultPlayerId, roundEndedPayload.RoundResultWord,
                roundEndedPayload.RoundResultForfeitPlayerIds,
                0, roundEndedPayload.GetHandLetters(GameSettings.PulledLettersNumber),
                roundEndedPayload.RoundResultLettersOnBoardYetIndices, false,
                roundEndedPayload.LettersToSwitch, null);
        }

        /// <summary>
        /// Maps a live round-end payload to the common routine; the payload's round number is that
        /// of the round now ending.
        /// </summary>
        private void RoundEndedInfoReceived(ClassicRoundEndedPayload roundEndedPayload)
        {
            RoundEndedInfoReceived(roundEndedPayload.RoundNum,
                roundEndedPayload.PlayerId, roundEndedPayload.Word,
                roundEndedPayload.ForfeitPlayerIds,
                roundEndedPayload.TimeMs, roundEndedPayload.GetHandLetters(GameSettings.PulledLettersNumber),
                roundEndedPayload.LettersOnBoardYetIndices, roundEndedPayload.HasTimeExpired,
                roundEndedPayload.LettersToSwitch, roundEndedPayload.InvalidWords);
        }

        /// <summary>
        /// Records the end of the current round under the GameRoomPlayers and GameStateChangeLock
        /// locks. The order of steps matters: the previous round's contest window is closed, the
        /// clock is charged, the result is stored under CurrentPlayedRoundNum, and then the
        /// player's rack is replaced by a copy without the letters just used. A round number other
        /// than CurrentPlayedRoundNum, or a result already stored for it, throws.
        /// </summary>
        private void RoundEndedInfoReceived(int roundNum,
            string playerId, OnlineWord word,
            IEnumerable<string> forfeitPlayerIds,
            int timeMs, HandLetters handLetters,
            List<int> lettersOnBoardYetIndices, bool hasTimeExpired,
            IEnumerable<char> lettersToSwitch, List<string> invalidWords)
        {
            Logger.TryLogLockInfo("c - GameRoomPlayers 6", true);
            lock (GameRoomPlayers)
            {
                Logger.TryLogLockInfo("c - GameRoomPlayers 6", false);
                Logger.TryLogLockInfo("c - GameStateChangeLock 6", true);
                lock (GameStateChangeLock)
                {
                    Logger.TryLogLockInfo("c - GameStateChangeLock 6", false);
                    if (roundNum == CurrentPlayedRoundNum)
                    {
                        ResetPlayerTime();
                        // A new round result closes the contest window of the round before it. A
                        // result still contestable is settled as NOT_CONTESTED.
                        HandleEndRoundContestStuff(roundNum - 1);

                        // Spectators keep each player's best word and clear the word being built,
                        // so the spectate view starts the next round empty.
                        if (IsSpectatingOrWaitingForNewGame)
                        {
                            UpdateSpecBestWord(playerId, word);
                            ResetSpecCurrentWord(playerId);
                        }

                        // Charges the round time to the player who just played. The local player's
                        // own time is deducted through EndMyRound, so here it is charged only for
                        // other players, or when a forfeit left a single playing player.
                        if (!playerId.Equals(PlayerId) || ((forfeitPlayerIds.Any()) && GetPlayingPlayersNumber() == 1))
                        {
                            UpdateLeftTimeMs(playerId, timeMs);
                        }

                        // The result is contestable only with manual contest enabled, which
                        // delayed games never have. The extra-minute flag of the ending round is
                        // captured here before it is cleared below.
                        var roundResult = new ClassicRoundResult(playerId, null,
                            word, handLetters, lettersOnBoardYetIndices,
                            lettersToSwitch,
                            timeMs, invalidWords, IsContestManual ? ContestState.CAN_BE_CONTESTED : ContestState.CANT_BE_CONTESTED,
                            AdditionalMinuteCurrentlyTriggered, hasTimeExpired,
                            forfeitPlayerIds);

                        AdditionalMinuteCurrentlyTriggered = false;

                        Logger.TryLogLockInfo("c - RoundsResults", true);
                        lock (RoundsResults)
                        {
                            Logger.TryLogLockInfo("c - RoundsResults", false);
                            if (!RoundsResults.ContainsKey(roundNum))
                            {
                                // Stored under CurrentPlayedRoundNum, which equals roundNum in
                                // this branch.
                                if (!RoundsResults.TryAdd(CurrentPlayedRoundNum, roundResult))
                                    throw new Exception("Round result was not added in RoundsResults");
                            }
                            else
                                throw new Exception("Round result should not be stored yet");
                        }
                        Logger.TryLogLockInfo("c - RoundsResults", Logger.LockState.RELEASED);

                        // Works on a copy so the rack stored in the round result stays the rack
                        // held before the word. A contest or cancel restores that rack later.
                        var handLettersUpdated = new HandLetters(handLetters);

                        RemoveUsedHandLetters(handLettersUpdated, roundResult);

                        PlayersHandLetters[playerId] = handLettersUpdated;

                        // In delayed games the round-end UI comes from the next-round handling
                        // (see GoToNextRoundMessageReceivedUiUpdateAction), so calling it here as
                        // well would report the round twice.
                        if (!IsDelayedGame)
                        {
                            RoundEndedMessageReceived();
                        }
                    }
                    else
                        throw new Exception("Bad RoundNum");
                }
                Logger.TryLogLockInfo("c - GameStateChangeLock 6", Logger.LockState.RELEASED);
            }
            Logger.TryLogLockInfo("c - GameRoomPlayers 6", Logger.LockState.RELEASED);
        }

        /// <summary>
        /// Undoes the last finished round. For example, with CurrentPlayedRoundNum at 6 and
        /// roundNum 5, result 5 is removed and the counter drops to 5. That round's player gets
        /// back their earlier rack and the turn, round 4 may become contestable again, the round
        /// timer restarts, and the removed round's time is given back to that player. Any roundNum
        /// other than CurrentPlayedRoundNum - 1 throws.
        /// </summary>
        private void CancelPreviousRoundReceived(int roundNum)
        {
            Logger.TryLogLockInfo("c - GameRoomPlayers 7", true);
            lock (GameRoomPlayers)
            {
                Logger.TryLogLockInfo("c - GameRoomPlayers 7", false);
                Logger.TryLogLockInfo("c - GameStateChangeLock 7", true);
                lock (GameStateChangeLock)
                {
                    Logger.TryLogLockInfo("c - GameStateChangeLock 7", false);
                    if (roundNum == CurrentPlayedRoundNum - 1)
                    {
                        ResetPlayerTime();

                        var previousRoundNum = CurrentPlayedRoundNum - 1;

                        Logger.TryLogLockInfo("c - RoundsResults", true);
                        lock (RoundsResults)
                        {
                            Logger.TryLogLockInfo("c - RoundsResults", false);
                            if (!RoundsResults.TryRemove(previousRoundNum, out ClassicRoundResult removedRoundResult))
                                throw new Exception("Round was not removed from RoundsResults");

                            // Decremented before the rack, turn and previous-result lookups below,
                            // which all refer to the round being replayed.
                            CurrentPlayedRoundNum--;

                            // The removed result holds the rack before its word was played, so the
                            // copy restores the player exactly.
                            PlayersHandLetters[removedRoundResult.PlayerId] = new HandLetters(removedRoundResult.HandLetters);

                            PlayerTurn = removedRoundResult.PlayerId;

                            // After the decrement, CurrentPlayedRoundNum - 1 is the round before
                            // the cancelled one. A validated word that was not rightly contested
                            // becomes contestable again, as it was before the cancelled round was
                            // played.
                            if (RoundsResults.Any())
                            {
                                var newLastRoundResult = RoundsResults[CurrentPlayedRoundNum - 1];
                                if (IsContestManual && newLastRoundResult.HasWordBeenValidated && !newLastRoundResult.HasBeenRightlyContested)
                                {
                                    newLastRoundResult.ContestState = ContestState.CAN_BE_CONTESTED;
                                }
                            }

                            // Spectator word displays belong to the cancelled round, so every
                            // player's spectate values are reset.
                            if (IsSpectatingOrWaitingForNewGame)
                            {
                                foreach (var playerInfo in PersistentGamePlayersInfos.Values)
                                {
                                    var specPlayerInfo = TryGetAddSpecPlayerInfo(playerInfo.Id);
                                    specPlayerInfo.ResetWordValues();
                                }
                            }

                            StartRoundTimeMs = TimeUtils.CurrentTickTimeMillis();
                            // A negative amount adds the cancelled round's time back to the
                            // player's remaining clock. It runs after StartRoundTimeMs is reset
                            // and before the countdown restarts.
                            UpdateLeftTimeMs(PlayerTurn, -removedRoundResult.TimeMs);
                            StartPlayerCountdown(PlayerTurn);

                            CancelPreviousRoundMessageReceivedUiUpdate(removedRoundResult);
                        }
                        Logger.TryLogLockInfo("c - RoundsResults", Logger.LockState.RELEASED);
                    }
                    else
                        throw new Exception("Bad RoundNum");
                }
                Logger.TryLogLockInfo("c - GameStateChangeLock 7", Logger.LockState.RELEASED);
            }
            Logger.TryLogLockInfo("c - GameRoomPlayers 7", Logger.LockState.RELEASED);
        }

        /// <summary>
        /// After the base connect, a human player may jump straight into a match opened from a
        /// notification. Bots skip this.
        /// </summary>
        protected override void ConnectPlayer(IEnumerable<ClassicOnlinePlayer> players, string liveMatchInProgressRoomId,
            bool isMatchEnabled, bool isRankedMatchEnabled, bool isFfscServerInMaintenance, string infoMessage)
        {
            base.ConnectPlayer(players, liveMatchInProgressRoomId, isMatchEnabled, isRankedMatchEnabled, isFfscServerInMaintenance, infoMessage);

            if (!OnlineBotHelper.IsBot(PlayerId))
            {
                // next code must be run on ui thread because it may instanciate a ui component (new messages badge)
                PlatformDependant.RunOnUiThread(TryJoinMatchFromNotification);
            }
        }

        /// <summary>
        /// Uses the notification info once and then clears it, so the match is not opened again on
        /// a later connection.
        /// </summary>
        public void TryJoinMatchFromNotification()
        {
            var matchIdNotificationInfo = BasePage.PlatformDependant.MatchIdNotificationInfo;
            if (matchIdNotificationInfo != null)
            {
                TryJoinMatchFromNotification(matchIdNotificationInfo.first, matchIdNotificationInfo.second);
                BasePage.PlatformDependant.MatchIdNotificationInfo = null;
            }
        }

        /// <summary>
        /// Acts only when the notification targets the connected player. It opens the match when no
        /// match is open, or when a different delayed game is open. An open live match is never
        /// replaced.
        /// </summary>
        public void TryJoinMatchFromNotification(string playerId, int matchId)
        {
            if (playerId.Equals(PlayerId))
            {
                if (MatchId == null || (IsDelayedGame && MatchId != matchId))
                {
                    BasePage.RetrieveMatch(MessagesHandler.BasePage, this, matchId, true);
                }
            }
        }

        /// <summary>
        /// Throws if a delayed game with the same match id is already stored.
        /// </summary>
        private void AddNewDgInfoGame(DgInfoPayload dgInfoPayload)
        {
            var matchId = dgInfoPayload.DgInfo.MatchId;

            if (!DelayedGamesInfo.TryAdd(matchId, dgInfoPayload.DgInfo))
                throw new Exception("DG was not added to DelayedGamesInfo");
        }

        /// <summary>
        /// Rebuilds chat messages from the backup only when the backup belongs to the open match.
        /// Each line is queued in the order given, with visibility decided by
        /// CanDisplayNewTchatMessage for its sender.
        /// </summary>
        private void TryLoadTchat(int matchId, List<TchatLine> tchatLines)
        {
            if (MatchId == matchId)
            {
                foreach (var tchatLine in tchatLines)
                {
                    var tchatMessage = TchatMessage.BuildFromTchatLine(GetOnlinePlayerFromId(tchatLine.PlayerId), tchatLine.Text, tchatLine.Timestamp, CanDisplayNewTchatMessage(tchatLine.PlayerId));
                    TchatMessages.Enqueue(tchatMessage);
                }

                TchatBackupReceivedUiUpdate();
            }
        }
        /// <summary>
        /// Handles progress of a delayed game reported through a DgUpdate message. The summary is
        /// updated, including any forfeit, and the UI gets a game result only once the state is
        /// ENDED. An unknown match id throws.
        /// </summary>
        private void UpdateNextRoundDisconnectedDgInfo(ClassicDgUpdatePayload dgUpdatePayload)
        {
            var matchId = dgUpdatePayload.MatchId;

            if (!DelayedGamesInfo.ContainsKey(matchId))
                throw new Exception("DgList should contain match ID " + matchId);
                
            var dgInfo = UpdateDgInfo(dgUpdatePayload.MatchId, dgUpdatePayload.PlayerTurnIndex, dgUpdatePayload.Scores,
                dgUpdatePayload.State, forfeitPlayerId: dgUpdatePayload.ForfeitPlayerId);

            UpdateOutOfRoomNextRoundMessageReceivedUiUpdate(dgInfo.MatchId, dgInfo.IsWaitingForMyAcceptation(Id), dgInfo.OpponentName(Id),
                dgInfo.State != MatchState.ENDED ? (GameResultType?)null : dgInfo.GetGameResult(Id), dgInfo.DidSomePlayerForfeit);
        }

        /// <summary>
        /// Updates a matchmaking game's summary, including the opponent id and name, which may be
        /// known only now. The whole list is then refreshed in the UI.
        /// </summary>
        private void UpdateMatchmakingDgInfo(ClassicMatchmakingDgUpdatePayload dgUpdatePayload)
        {
            var matchId = dgUpdatePayload.MatchId;

            if (!DelayedGamesInfo.ContainsKey(matchId))
                throw new Exception("DgList should contain match ID " + matchId);

            UpdateDgInfo(dgUpdatePayload.MatchId, dgUpdatePayload.PlayerTurnIndex, dgUpdatePayload.Scores,
                dgUpdatePayload.State, opponentId: dgUpdatePayload.OpponentId, opponentName: dgUpdatePayload.OpponentName);

            UpdateDgMessageReceivedUiUpdate();
        }

        /// <summary>
        /// Marks the delayed game for a reminder, then tells the UI whose turn it is and who the
        /// opponent is. An unknown match id throws.
        /// </summary>
        private void RemindToPlayDg(int matchId)
        {
            if (!DelayedGamesInfo.ContainsKey(matchId))
                throw new Exception("DgList should contain match ID " + matchId);

            var dgInfo = DelayedGamesInfo[matchId];
            dgInfo.SetRemindToPlay();

            RemindToPlayDgMessageReceivedUiUpdate(dgInfo.MatchId, dgInfo.OpponentName(PlayerId), dgInfo.IsMyTurn(PlayerId));
        }

        /// <summary>
        /// Records that the player may now force the opponent to abandon, then tells the UI. An
        /// unknown match id throws.
        /// </summary>
        private void CanMakeOpponentAbandonDg(int matchId)
        {
            if (!DelayedGamesInfo.ContainsKey(matchId))
                throw new Exception("DgList should contain match ID " + matchId);

            var dgInfo = DelayedGamesInfo[matchId];
            dgInfo.SetCanForceOpponentAbandon();

            CanMakeOpponentAbandonDgMessageReceivedUiUpdate(dgInfo.MatchId, dgInfo.OpponentName(PlayerId), dgInfo.IsMyTurn(PlayerId));
        }

        /// <summary>
        /// Copies the open delayed game's progress into its summary. Scores follow
        /// PlayersPlayOrder: with order {0: "a", 1: "b"} the list is [score of a, score of b], each
        /// truncated to int. The forfeit id is the first forfeit id found in any round result, or
        /// null. MatchId must be set (asserted).
        /// </summary>
        private void UpdateNextRoundConnectedDgInfo(MatchState? state = null)
        {
            AssertTool.AssertIsTrue(MatchId.HasValue);
            var matchId = MatchId.Value;
            var dgPlayerTurnIndex = GetPlayerTurnIndex(PlayerTurn);
            var scores = PlayersPlayOrder.OrderBy(kvp => kvp.Key).Select(kvp => kvp.Value).Select(playerId => (int)GetScore(playerId)).ToList();
            var forfeitPlayerId = RoundsResults.Values.Where(roundResult => roundResult.ForfeitPlayerIds.Any()).Select(roundResult => roundResult.ForfeitPlayerIds.FirstOrDefault()).FirstOrDefault();

            UpdateDgInfo(matchId, dgPlayerTurnIndex, scores, state, forfeitPlayerId);

            UpdateDgMessageReceivedUiUpdate();
        }

        /// <summary>
        /// Returns the play-order key holding the id. An id not in the order yields the default key
        /// 0, the same as the first player.
        /// </summary>
        private int GetPlayerTurnIndex(string playerId)
        {
            return PlayersPlayOrder.FirstOrDefault(item => item.Value.Equals(playerId)).Key;
        }

        /// <summary>
        /// A new round clears reminder and forced-abandon states. With no explicit state, a summary
        /// in REMIND_TO_PLAY or CAN_FORCE_OPP_ABANDON goes back to IN_PROGRESS, and any other state
        /// is passed as null. Null name and forfeit arguments are handed to Update as given.
        /// </summary>
        private ClassicDgSimpleInfo UpdateDgInfo(int matchId, int playerTurnIndex, List<int> scores, MatchState? state = null,
            string forfeitPlayerId = null, string opponentId = null, string opponentName = null)
        {
            var dgInfo = DelayedGamesInfo[matchId];

            if (!state.HasValue && (dgInfo.State == MatchState.REMIND_TO_PLAY || dgInfo.State == MatchState.CAN_FORCE_OPP_ABANDON))
            {
                state = MatchState.IN_PROGRESS;
            }

            dgInfo.Update(playerTurnIndex, scores, state, forfeitPlayerId, opponentId, opponentName);

            return dgInfo;
        }

        /// <summary>
        /// Updates ratings only for players already in the game; ids not present are ignored.
        /// </summary>
        private void EloUpdated(Dictionary<string, int> playersElo)
        {
            Logger.TryLogLockInfo("c - PersistentGamePlayersInfos 3", true);
            lock (PersistentGamePlayersInfos)
            {
                Logger.TryLogLockInfo("c - PersistentGamePlayersInfos 3", false);
                foreach (var entry in playersElo)
                {
                    if (PersistentGamePlayersInfos.ContainsKey(entry.Key))
                    {
                        PersistentGamePlayersInfos[entry.Key].Player.Elo = entry.Value;
                    }
                }
            }
            Logger.TryLogLockInfo("c - PersistentGamePlayersInfos 3", Logger.LockState.RELEASED);

            EloUpdatedMessageReceivedUiUpdate();
        }

        /// <summary>
        /// Replaces all rating changes under the PlayersEloEvol lock. Entries that cannot be added
        /// are only logged, so the UI refresh still runs.
        /// </summary>
        private void EloEvolUpdated(Dictionary<string, int> playersElo)
        {
            Logger.TryLogLockInfo("c - PlayersEloEvol", true);
            lock (PlayersEloEvol)
            {
                Logger.TryLogLockInfo("c - PlayersEloEvol", false);
                PlayersEloEvol.Clear();
                foreach (var entry in playersElo)
                {
                    if (!PlayersEloEvol.TryAdd(entry.Key, entry.Value))
                    {
                        Logger.Log("Player's rank evolution of " + entry.Key + " was not added to PlayersEloEvol");
                    }
                }
            }
            Logger.TryLogLockInfo("c - PlayersEloEvol", Logger.LockState.RELEASED);

            EloUpdatedMessageReceivedUiUpdate();
        }

        /// <summary>
        /// Stores the announced starting player before the page reads it.
        /// </summary>
        protected virtual void StartingPlayerRetrieved(Message message)
        {
            var chooseStartingPlayerPayload = message.Payload as ClassicChooseStartingPlayerPayload;

            if (chooseStartingPlayerPayload == null)
                throw new Exception("Bad ClassicChooseStartingPlayerPayload");

            StartingPlayerId = chooseStartingPlayerPayload.StartingPlayerId;

            StartingPlayerMessageReceivedUiUpdate();
        }

        /// <summary>
        /// Settles the given round's contest as NOT_CONTESTED if it was still open, and stops the
        /// contest timer on the page. Nothing happens when the round has no stored result, as for
        /// round 0.
        /// </summary>
        private void HandleEndRoundContestStuff(int previousRoundNum)
        {
            if (RoundsResults.ContainsKey(previousRoundNum))
            {
                var previousRoundResult = RoundsResults[previousRoundNum];

                if (previousRoundResult.CanBeContested)
                {
                    previousRoundResult.ContestState = ContestState.NOT_CONTESTED;
                    HandleEndRoundContestStuffUiUpdate();
                }
            }
        }

        protected virtual void HandleEndRoundContestStuffUiUpdate()
        {
            if (ClassicPage != null)
            {
                PlatformDependant.RunOnUiThread(() =>
                {
                    ClassicPage.StopContestTimer();
                });
            }
        }

        /// <summary>
        /// Order matters: InitPlayersPlayOrder sets PlayerTurn, which StartPlayerCountdown needs,
        /// and clocks and racks are filled before the base start raises its own updates. Game-end,
        /// adjourn, rating and pending-abandon state from a previous game are cleared here.
        /// </summary>
        protected override void StartGame(ClassicStartGamePayload startGamePayload)
        {
            InitPlayersPlayOrder(startGamePayload.PersistentGamePlayersInfos);
            InitPlayersLeftTimeMs(startGamePayload);
            InitHandLetters(startGamePayload.GetPlayersHandLetters(GameSettings.PulledLettersNumber));
            AdditionalMinuteCurrentlyTriggered = false;
            IsGameEnded = false;
            IsGameAdjourned = false;
            PlayersEloEvol.Clear();
            PlayerAbandonTryInfo = null;
            StartPlayerCountdown(PlayerTurn);

            base.StartGame(startGamePayload);
        }

        /// <summary>
        /// Leaving a room ends any delayed or matchmaking context before the base cleanup.
        /// </summary>
        protected override void RoomLeft()
        {
            IsDelayedGame = false;
            MatchmakingGameType = null;
            InvitedDgPlayerId = null;
            base.RoomLeft();
        }

        /// <summary>
        /// Clears and refills the racks from the given map. The HandLetters objects are stored as
        /// given, not copied. A duplicate key cannot occur in a Dictionary, so the throw only
        /// guards TryAdd.
        /// </summary>
        private void InitHandLetters(Dictionary<string, HandLetters> playersHandLetters)
        {
            PlayersHandLetters.Clear();
            foreach (var entry in playersHandLetters)
            {
                if (!PlayersHandLetters.TryAdd(entry.Key, entry.Value))
                    throw new Exception("HandLetters was not added to PlayersHandLetters");
            }
        }

        /// <summary>
        /// The previous turn's player gets the rack carried in the next-round payload.
        /// </summary>
        private void UpdateRoundEndedHandLetters(GoToNextClassicRoundPayload goToNextClassicRoundPayload)
        {
            UpdateRoundEndedHandLetters(goToNextClassicRoundPayload.PreviousPlayerTurn, goToNextClassicRoundPayload.GetHandLetters(GameSettings.PulledLettersNumber));
        }

        /// <summary>
        /// Stores a copy so later edits by the caller do not reach PlayersHandLetters.
        /// </summary>
        private void UpdateRoundEndedHandLetters(string playerId, HandLetters handLetters)
        {
            PlayersHandLetters[playerId] = new HandLetters(handLetters);
        }

        /// <summary>
        /// With the clock on, every player starts with PlayerTime seconds converted to
        /// milliseconds, so 900 becomes 900000. In delayed games the map stays empty and
        /// LeftTimeMsForPlayer returns the full time.
        /// </summary>
        private void InitPlayersLeftTimeMs(ClassicStartGamePayload startGamePayload)
        {
            PlayersLeftTimeMs.Clear();
            if (UseChrono)
            {
                foreach (var playerInfos in startGamePayload.PersistentGamePlayersInfos)
                {
                    if (!PlayersLeftTimeMs.TryAdd(playerInfos.Id, TimeSettings.PlayerTime * 1000))
                        throw new Exception("Player was not added to PlayersLeftTimeMs");
                }
            }
        }

        /// <summary>
        /// Numbers the players 0, 1 and so on in the order given and makes the first one the player
        /// on turn. An empty sequence makes the PlayersPlayOrder[0] lookup throw.
        /// </summary>
        private void InitPlayersPlayOrder(IEnumerable<PersistentPlayerInfo<ClassicOnlinePlayer>> playersOrder)
        {
            PlayersPlayOrder.Clear();
            var playerOrderList = playersOrder.ToList();
            for (int i = 0; i < playerOrderList.Count; i++)
            {
                if (!PlayersPlayOrder.TryAdd(i, playerOrderList[i].Id))
                    throw new Exception("Player was not added to PlayersPlayOrder");
            }

            PlayerTurn = PlayersPlayOrder[0];
        }

        private void UpdateSpecBestWord(string playerId, OnlineWord bestWord)
        {
            TryGetAddSpecPlayerInfo(playerId).BestWord = bestWord;
        }

        /// <summary>
        /// The incoming turn flag is replaced by IsMyTurnToPlay, read before PlayerTurn changes, so
        /// the UI learns whether the last round was the local player's. A delayed game's summary is
        /// then marked ENDED.
        /// </summary>
        protected override void GameEndedReceived(GoToNextClassicRoundPayload gameEndedPayload, bool? wasMyTurnToPlay)
        {
            wasMyTurnToPlay = IsMyTurnToPlay;

            PlayerTurn = gameEndedPayload.PlayerTurn;

            UpdateRoundEndedHandLetters(gameEndedPayload);

            IsGameEnded = true;
            // A pending abandon retry no longer applies once the game is over.
            PlayerAbandonTryInfo = null;

            base.GameEndedReceived(gameEndedPayload, wasMyTurnToPlay);

            if (IsDelayedGame)
            {
                UpdateNextRoundConnectedDgInfo(MatchState.ENDED);
            }
        }

        /// <summary>
        /// Same turn-flag handling as GameEndedReceived. The countdown for the new player on turn
        /// starts before the base handling. Delayed-game summaries are refreshed and the free-game
        /// counter is checked afterwards.
        /// </summary>
        protected override void GoToNextRoundReceived(GoToNextClassicRoundPayload goToNextRoundPayload, bool? wasMyTurnToPlay)
        {
            wasMyTurnToPlay = IsMyTurnToPlay;

            PlayerTurn = goToNextRoundPayload.PlayerTurn;

            // The server has moved on to the next round, so it is no longer waiting for this
            // player.
            IsServerWaitingForUsToBeReady = false;

            UpdateRoundEndedHandLetters(goToNextRoundPayload);

            StartPlayerCountdown(PlayerTurn);

            base.GoToNextRoundReceived(goToNextRoundPayload, wasMyTurnToPlay);

            if (IsDelayedGame)
            {
                UpdateNextRoundConnectedDgInfo();
            }

            TryIncreaseFreeGamesNum();
        }

        /// <summary>
        /// Replaces the player's rack with a copy of the drawn letters, then refreshes that
        /// player's rack in the UI.
        /// </summary>
        private void DrawnLettersReceived(string playerId, HandLetters handLetters)
        {
            UpdateRoundEndedHandLetters(playerId, handLetters);

            DrawnLettersReceivedUiUpdate(playerId);
        }

        /// <summary>
        /// Counts a free game once, when the round counter equals exactly 5 and the player is on
        /// free games.
        /// </summary>
        protected virtual void TryIncreaseFreeGamesNum()
        {
            if (CurrentPlayedRoundNum == 5  // We consider that playing 5 rounds is playing a game
                && BasePage.Connector.IsPlayingFreeGames)
            {
                TalreLia.connection.serverbackup.AccountServerTask.RunNewFreeGameStartedTask();
            }
        }

        protected override void HandleTimeSettingsPayload(ClassicTimeSettingsPayload timeSettingsPayload)
        {
            TimeSettings = timeSettingsPayload.TimeSettings; // Allows to refresh printed settings in created room game
        }

        /// <summary>
        /// A join that moves the player to a clone room does not load the chat history again.
        /// </summary>
        protected override void HandleJoinRoomTchatMessages(IJoinClassicRoomPayload joinRoomPayload)
        {
            if (!joinRoomPayload.GetMovedToCloneRoom())
            {
                base.HandleJoinRoomTchatMessages(joinRoomPayload);
            }
        }

        /// <summary>
        /// IsDelayedGame is set first because the settings type and UseChrono depend on it. Start
        /// times are rebuilt from elapsed times: with now at 100000 ms and 15000 ms spent,
        /// StartRoundTimeMs becomes 85000. The base join handling runs last, on this restored
        /// state.
        /// </summary>
        protected override void HandleJoinRoomPayload(IJoinClassicRoomPayload joinRoomPayload)
        {
            MatchId = joinRoomPayload.MatchId;
            IsDelayedGame = joinRoomPayload.IsDelayedGame;
            // Delayed games use ClassicDgSettings and live games ClassicSettings; ClassicSettings
            // and IsMatchmakingGame cast Settings back to these types.
            Settings = joinRoomPayload.IsDelayedGame ? joinRoomPayload.GetClassicSettings<ClassicDgSettings>() : joinRoomPayload.GetClassicSettings<ClassicSettings>();
            if (UseChrono)
            {
                TimeSettings = joinRoomPayload.ClassicTimeSettings;
            }
            StartingPlayerId = joinRoomPayload.StartingPlayerId;
            RefreshPlayersPlayOrder(joinRoomPayload.PlayersPlayOrder);
            RefreshPlayersLeftTimeMs(joinRoomPayload.PlayersLeftTimeMs);
            StartRoundTimeMs = TimeUtils.CurrentTickTimeMillis() - joinRoomPayload.RoundSpentTimeMs;
            WaitReconnectionStartTimeMs = TimeUtils.CurrentTickTimeMillis() - joinRoomPayload.WaitReconnectionSpentTimeMs;
            InitHandLetters(joinRoomPayload.GetPlayersHandLetters(GameSettings.PulledLettersNumber));
            AdditionalMinuteCurrentlyTriggered = joinRoomPayload.GetAdditionalMinuteCurrentlyTriggered();
            IsGameEnded = joinRoomPayload.IsGameEnded;
            IsGameAdjourned = joinRoomPayload.GetIsGameAdjourned();
            PlayerTurn = joinRoomPayload.PlayerTurn;
            // The server may still be waiting for this player's ready signal; RoomJoined then
            // holds back the countdown.
            IsServerWaitingForUsToBeReady = joinRoomPayload.WaitForPlayersNextRoundReadyIds.Contains(PlayerId);
            if (IsDelayedGame)
            {
                // The cast assumes a delayed-game join always carries a JoinClassicDgRoomPayload.
                var dgJoinPayload = joinRoomPayload as JoinClassicDgRoomPayload;
                PlayerAskingForCancelIndex = dgJoinPayload.CancellingPlayerIndex;
            }

            base.HandleJoinRoomPayload(joinRoomPayload);
        }

        /// <summary>
        /// Delayed games have no clock, so chrono options are only applied when UseChrono holds.
        /// </summary>
        protected override void UpdateChronoOptions(IJoinClassicRoomPayload joinRoomPayload)
        {
            if (UseChrono)
            {
                base.UpdateChronoOptions(joinRoomPayload);
            }
        }

        /// <summary>
        /// Does nothing in delayed games, where UseChrono is false.
        /// </summary>
        protected override void StartPlayerCountdown(string playerId)
        {
            if (UseChrono)
            {
                base.StartPlayerCountdown(playerId);
            }
        }

        protected override IEnumerable<PersistentPlayerInfo<ClassicOnlinePlayer>> GetPersistentGamePlayersInfos(IJoinClassicRoomPayload joinRoomPayload)
        {
            return joinRoomPayload.GetPersistentGamePlayersInfos();
        }

        protected override List<ClassicRoundResult> GetRoundResults(IJoinClassicRoomPayload joinRoomPayload)
        {
            return joinRoomPayload.GetRoundResults();
        }

        /// <summary>
        /// Restarts the turn countdown after the base join, unless the server is still waiting for
        /// this player to be ready or no game is in progress. The page is then told about the room
        /// and whether it is a clone room.
        /// </summary>
        protected override void RoomJoined(IJoinClassicRoomPayload joinRoomPayload)
        {
            base.RoomJoined(joinRoomPayload);

            if (!joinRoomPayload.WaitForPlayersNextRoundReadyIds.Contains(PlayerId))
            {
                if (IsGameInProgressAndNotEnded && PlayerTurn != null)
                {
                    StartPlayerCountdown(PlayerTurn);
                }
            }

            PlayerEnteredInGameRoomUiUpdate(GameRoomName, joinRoomPayload.GetMovedToCloneRoom());
        }

        /// <summary>
        /// Clears and refills remaining times; a null map leaves them empty.
        /// </summary>
        private void RefreshPlayersLeftTimeMs(Dictionary<string, int> playersLeftTimeMs)
        {
            PlayersLeftTimeMs.Clear();
            if (playersLeftTimeMs != null)
            {
                foreach (var playerLeftTime in playersLeftTimeMs)
                {
                    if (!PlayersLeftTimeMs.TryAdd(playerLeftTime.Key, playerLeftTime.Value))
                        throw new Exception("playerLeftTimeMs was not added to PlayersLeftTimeMs");
                }
            }
        }

        /// <summary>
        /// Clears and refills the play order from a list, with list positions as keys; a null list
        /// leaves it empty.
        /// </summary>
        private void RefreshPlayersPlayOrder(List<string> playersPlayOrder)
        {
            PlayersPlayOrder.Clear();
            if (playersPlayOrder != null)
            {
                for (int i = 0; i < playersPlayOrder.Count; i++)
                {
                    if (!PlayersPlayOrder.TryAdd(i, playersPlayOrder[i]))
                        throw new Exception("Player was not added to PlayersPlayOrder");
                }
            }
        }

        /// <summary>
        /// A player's clock runs only while it is their turn.
        /// </summary>
        protected override bool IsPlayerTimeRunning(string playerId)
        {
            return IsTurnToPlay(playerId);
        }

        /// <summary>
        /// After the base spectate handling, copies every player's best word from the payload under
        /// the SpecPlayersInfo lock.
        /// </summary>
        protected override void AcceptSpectate(ClassicSpecPlayersInfoPayload acceptSpectatePayload)
        {
            base.AcceptSpectate(acceptSpectatePayload);

            Logger.TryLogLockInfo("c - SpecPlayersInfo", true);
            lock (SpecPlayersInfo)
            {
                Logger.TryLogLockInfo("c - SpecPlayersInfo", false);
                foreach (var kvp in acceptSpectatePayload.SpecPlayersInfo)
                {
                    UpdateSpecBestWord(kvp.Key, kvp.Value.BestWord);
                }
            }
            Logger.TryLogLockInfo("c - SpecPlayersInfo", Logger.LockState.RELEASED);
        }

        /// <summary>
        /// A local player who leaves or forfeits the current game has no clock any more.
        /// </summary>
        protected override void PlayersStateUpdated(SpectateUpdateType spectateUpdateType)
        {
            base.PlayersStateUpdated(spectateUpdateType);

            if (spectateUpdateType == SpectateUpdateType.PLAYER_LEAVE_CURRENT || spectateUpdateType == SpectateUpdateType.PLAYER_FORFEIT_CURRENT)
            {
                PlayersLeftTimeMs.TryRemove(PlayerId, out int _);
            }
        }

        /// <summary>
        /// Copies best words from the join payload. A null spectate map clears all stored spectate
        /// info instead.
        /// </summary>
        protected override void JoinRoomHandleSpecInfo(IJoinClassicRoomPayload joinClassicRoomPayload)
        {
            Logger.TryLogLockInfo("c - SpecPlayersInfo", true);
            lock (SpecPlayersInfo)
            {
                Logger.TryLogLockInfo("c - SpecPlayersInfo", false);
                var specPlayersInfo = joinClassicRoomPayload.GetSpecPlayersInfo();
                if (specPlayersInfo != null)
                {
                    foreach (var kvp in specPlayersInfo)
                    {
                        UpdateSpecBestWord(kvp.Key, kvp.Value.BestWord);
                    }
                }
                else
                {
                    SpecPlayersInfo.Clear();
                }
            }
            Logger.TryLogLockInfo("c - SpecPlayersInfo", Logger.LockState.RELEASED);
        }

        /// <summary>
        /// The cast assumes Settings holds ClassicDgSettings whenever IsDelayedGame is true.
        /// </summary>
        public bool IsMatchmakingGame => IsDelayedGame && ((ClassicDgSettings)Settings).IsMatchmaking;

        /// <summary>
        /// In a matchmaking game the opponent can still be the placeholder id "virtual_mm". When
        /// the incoming infos contain a player not yet known, that player takes the placeholder's
        /// slot in the player infos, racks and play order, keeping the placeholder's rack and
        /// position, and takes the turn if the placeholder had it. resetScores is then set before
        /// the base update runs.
        /// </summary>
        protected override void UpdatePersistentGamePlayersInfos(IEnumerable<PersistentPlayerInfo<ClassicOnlinePlayer>> infos,
            ref string forfeitedPlayerId, ref bool somePlayerReconnected, ref bool resetScores)
        {
            if (IsMatchmakingGame && PersistentGamePlayersInfos.ContainsKey("virtual_mm"))
            {
                // The real player is the first incoming info whose id is not yet in
                // PersistentGamePlayersInfos; if none is found, nothing is swapped.
                var realPlayerInfo = infos.FirstOrDefault(playerInfo => !PersistentGamePlayersInfos.ContainsKey(playerInfo.Id));
                if (realPlayerInfo != null)
                {
                    var realPlayerId = realPlayerInfo.Id;

                    if (!PersistentGamePlayersInfos.TryRemove("virtual_mm", out var _))
                        throw new Exception("Player was not removed from PersistentGamePlayersInfos");
                    if (!PersistentGamePlayersInfos.TryAdd(realPlayerId, realPlayerInfo))
                        throw new Exception("Player was not added to PersistentGamePlayersInfos");

                    if (!PlayersHandLetters.TryRemove("virtual_mm", out HandLetters handLetters))
                        throw new Exception("HandLetters was not removed from PlayersHandLetters");
                    if (!PlayersHandLetters.TryAdd(realPlayerId, handLetters))
                        throw new Exception("HandLetters was not added to PlayersHandLetters");

                    var virtualPlayerIndex = -1;
                    foreach (var entry in PlayersPlayOrder)
                    {
                        if (entry.Value.Equals("virtual_mm"))
                        {
                            virtualPlayerIndex = entry.Key;
                            break;
                        }
                    }
                    if (virtualPlayerIndex == -1)
                        throw new Exception("Virtual player should be in PlayersPlayOrder");
                    if (!PlayersPlayOrder.TryRemove(virtualPlayerIndex, out string _))
                        throw new Exception("Player was not removed from PlayersPlayOrder");
                    if (!PlayersPlayOrder.TryAdd(virtualPlayerIndex, realPlayerId))
                        throw new Exception("Player was not added to PlayersPlayOrder");

                    if (PlayerTurn.Equals("virtual_mm"))
                    {
                        PlayerTurn = realPlayerId;
                    }

                    resetScores = true;
                }
            }

            base.UpdatePersistentGamePlayersInfos(infos, ref forfeitedPlayerId, ref somePlayerReconnected, ref resetScores);
        }

        /// <summary>
        /// A forfeited player's rack is replaced with a new HandLetters built from
        /// PulledLettersNumber.
        /// </summary>
        protected override void PlayerJustForfeited(string forfeitedPlayerId)
        {
            base.PlayerJustForfeited(forfeitedPlayerId);

            PlayersHandLetters[forfeitedPlayerId] = new HandLetters(GameSettings.PulledLettersNumber);
        }

        /// <summary>
        /// When the game goes on and nobody is disconnected any more, the reconnection countdown is
        /// stopped and its start time cleared.
        /// </summary>
        protected override void SomePlayerJustReconnected()
        {
            base.SomePlayerJustReconnected();

            if (IsGameInProgressAndNotEnded && !AreThereDisconnectedPlayers)
            {
                ResetPlayerReconnectTime();
            }
        }

        protected override ClassicSpecPlayerInfo CreateSpecPlayerInfo(string playerId)
        {
            return new ClassicSpecPlayerInfo(playerId);
        }

		#endregion

		#region End game

		/// <summary>
		/// Any reset of the game state also ends a running reconnection wait.
		/// </summary>
		protected override void ResetGameState(int roundNum, long? startRoundTimeMs = null)
		{
			base.ResetGameState(roundNum, startRoundTimeMs);

			ResetPlayerReconnectTime();
		}

		protected override void GoToNextRoundMessageReceivedUiUpdateAction(bool? wasMyTurnToPlay, int currentPlayedRoundNum)
		{
			// In delayed games the round-ended notice is sent before the base next-round handling,
			// for the round before the one now played. The turn flag must therefore be set, as both
			// overrides assert.
			if (IsDelayedGame)
			{
				AssertTool.AssertNotNull(wasMyTurnToPlay);
				MessagesHandler.BasePage.RoundEndedMessageReceived(wasMyTurnToPlay.Value, currentPlayedRoundNum - 1);
			}

			base.GoToNextRoundMessageReceivedUiUpdateAction(wasMyTurnToPlay, currentPlayedRoundNum);

			// A forced abandon stored by TryAbandonGame is sent again once the next round has
			// started.
			if (PlayerAbandonTryInfo != null)
			{
				TryAbandonGameDelayed();
			}
		}

		/// <summary>
		/// Same delayed-game handling as GoToNextRoundMessageReceivedUiUpdateAction, without the
		/// abandon retry.
		/// </summary>
		protected override void GameEndedMessageReceivedUiUpdateAction(bool? wasMyTurnToPlay, int currentPlayedRoundNum)
		{
			if (IsDelayedGame)
			{
				AssertTool.AssertNotNull(wasMyTurnToPlay);
				MessagesHandler.BasePage.RoundEndedMessageReceived(wasMyTurnToPlay.Value, currentPlayedRoundNum - 1);
			}

			base.GameEndedMessageReceivedUiUpdateAction(wasMyTurnToPlay, currentPlayedRoundNum);
		}

		protected virtual void PlayersListResponseMessageReceivedUiUpdate(IEnumerable<SimpleEloPlayer> players)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.PlayersListResponseMessageReceived(players);
            });
        }

		protected virtual void RoomErrorMessageReceivedUiUpdate(string errorMessage)
		{
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.RoomErrorMessageReceived(errorMessage);
            });
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Uses the player on turn. With PlayerTurn null, LeftTimeMsForPlayer returns the full
        /// starting time.
        /// </summary>
        public int LeftTimeMsForCurrentPlayer => LeftTimeMsForPlayer(PlayerTurn);

		/// <summary>
		/// Adds 60000 ms when the player has used the extra minute. For example, 120000 stored
		/// gives 180000. A null id, or an id with no stored time (as in delayed games), yields
		/// PlayerTime * 1000.
		/// </summary>
		public int LeftTimeMsForPlayer(string playerId)
		{
			return playerId != null && PlayersLeftTimeMs.ContainsKey(playerId) ? 
					PlayersLeftTimeMs[playerId] + (HasAdditionalMinuteBeenTriggered(playerId) ? 60000 : 0) :
					TimeSettings.PlayerTime * 1000;
		}

		/// <summary>
		/// Only spectators start the countdown here, and only when a reconnection wait is running.
		/// It shows the first disconnected player.
		/// </summary>
		public void TryStartSpecWaitReconnectionTimeCountdown()
        {
            if (IsSpectating)
            {
                if (WaitReconnectionStartTimeMs != null)
                {
                    StartWaitReconnectionTimeCountdown(GetOnlinePlayerFromId(DisconnectedPlayersId[0]));
                }
            }
        }

		/// <summary>
		/// Each wait gets a new token, so a cancel from an earlier wait does not stop this one.
		/// </summary>
		protected void StartWaitReconnectionTimeCountdown(OnlinePlayer player)
		{
			ReconnectionTimeCancelToken = new CancellationTokenSource();
			UpdateReconnectionTimeCountdown(player);
		}

		/// <summary>
		/// Computes whole seconds left as floor((start + limit*1000 - now)/1000 + 1), capped at the
		/// limit. With a 60 s limit and 30.5 s elapsed: 29.5 + 1 gives 30. While time is left and
		/// no cancel was requested, it schedules itself again on the UI thread after 20 ms and
		/// shows the value. Otherwise it clears the wait and reports the end.
		/// </summary>
		private void UpdateReconnectionTimeCountdown(OnlinePlayer player)
		{
			if (WaitReconnectionStartTimeMs != null)
			{
				// The + 1 makes the display count down from the limit: at the very start the raw
				// value is limit + 1, which the Min below caps.
				int leftTimeSeconds = (int)Math.Floor((((WaitReconnectionStartTimeMs + (BasePage.Connector.TimeToReconnectSeconds * 1000)) - TimeUtils.CurrentTickTimeMillis()) / 1000.0 + 1).Value);
				leftTimeSeconds = Math.Min(BasePage.Connector.TimeToReconnectSeconds, leftTimeSeconds);

				if (!ReconnectionTimeCancelToken.IsCancellationRequested && leftTimeSeconds > 0)
				{
					DelayTool.DelayUiThreadAction(20, () =>
					{
						UpdateReconnectionTimeCountdown(player);
					}, ReconnectionTimeCancelToken);

					ReconnectionTimeUpdated(leftTimeSeconds);
				}
				else
				{
					// Cleared before the page is told, so a refresh scheduled just before cannot
					// restart the countdown.
					ResetPlayerReconnectTime();
					ReconnectionTimeEnded(player);
				}
			}
			else
				Logger.Log("WaitReconnectionStartTimeMs is null");
		}

		/// <summary>
		/// The direct ClassicPage access requires the current page to be a ClassicPage.
		/// </summary>
		protected virtual void ReconnectionTimeUpdated(int leftSeconds)
		{
			ClassicPage.ReconnectionTimeUpdated(leftSeconds);
		}

		protected virtual void ReconnectionTimeEnded(OnlinePlayer player)
		{
			ClassicPage.ReconnectionTimeEnded(player);
		}

		/// <summary>
		/// Cancelling stops the pending delayed refresh. The null start time also makes
		/// UpdateReconnectionTimeCountdown stop at its null check.
		/// </summary>
		private void ResetPlayerReconnectTime()
		{
			ReconnectionTimeCancelToken?.Cancel();
			WaitReconnectionStartTimeMs = null;
		}

        /// <summary>
        /// The guards log and skip the refresh when the platform helper or the main page is not yet
        /// available, as can happen when a message arrives before the UI is built.
        /// </summary>
        protected virtual void UpdateDgMessageReceivedUiUpdate()
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                if (BasePage.PlatformDependant == null)
                {
                    Logger.Log("CLASSIJEU ERROR | UpdateDgMessageReceivedUiUpdate | BasePage.PlatformDependant is null");
                    return;
                }

                if (Application.Current.MainPage == null)
                {
                    Logger.Log("CLASSIJEU ERROR | UpdateDgMessageReceivedUiUpdate | Application.Current.MainPage is null");
                    return;
                }

                MessagesHandler.BasePage.UpdateDgMessageReceived();
            });
        }

        protected virtual void UpdateOutOfRoomNextRoundMessageReceivedUiUpdate(int matchId, bool isWaitingForMyAcceptation, string opponentName, GameResultType? gameResult, bool forfeit)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.UpdateOutOfRoomNextRoundMessageReceived(matchId, isWaitingForMyAcceptation, opponentName, gameResult, forfeit);
            });
        }

        protected virtual void RemindToPlayDgMessageReceivedUiUpdate(int matchId, string opponentName, bool isMyTurn)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.RemindToPlayDgMessageReceived(matchId, opponentName, isMyTurn);
            });
        }

        protected virtual void CanMakeOpponentAbandonDgMessageReceivedUiUpdate(int matchId, string opponentName, bool isMyTurn)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.CanMakeOpponentAbandonDgMessageReceived(matchId, opponentName, isMyTurn);
            });
        }

        protected virtual void InvitationDgReceivedMessageReceivedUiUpdate(int matchId, OnlinePlayer inviterPlayer, GlobalGameSettings settings)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.InvitationDgMessageReceived(matchId, inviterPlayer, settings);
            });
        }

        protected virtual void EloUpdatedMessageReceivedUiUpdate()
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.EloUpdatedMessageReceived();
            });
        }

        protected virtual void AcceptDgErrorMessageReceivedUiUpdate(string errorMessage)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.AcceptDgErrorMessageReceived(errorMessage);
            });
        }

        protected virtual void CanBeDgOpponentMessageReceivedUiUpdate(ClassicOnlinePlayer player)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.CanBeDgOpponentMessageReceived(player);
            });
        }

        protected virtual void StartingPlayerMessageReceivedUiUpdate()
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                ClassicPage.StartingPlayerRetrieved();
            });
        }

        protected virtual void StartingPlayerCantBeUpdatedMessageReceivedUiUpdate()
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                ClassicPage.StartingPlayerCantBeUpdated();
            });
        }

        protected virtual void MatchIdMessageReceivedUiUpdate()
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.MatchIdMessageReceived();
            });
        }

        protected virtual void BackupDgErrorMessageReceivedUiUpdate(string errorMessage)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.BackupDgErrorMessageReceived(errorMessage);
            });
        }

        /// <summary>
        /// The caller's startWaitingReconnection argument is always recomputed. A reconnection wait
        /// starts only against the remote server, in a live game that is neither ended, adjourned
        /// nor delayed, when no wait is already running and the leaving player is still playing.
        /// The start time is set here; the countdown itself starts on the UI thread in
        /// UiThreadPlayerLeftRoom.
        /// </summary>
        protected override void PlayerLeftRoomMessageReceivedUiUpdate(OnlinePlayer player, bool amINewRoomMaster, bool startWaitingReconnection = false)
        {
            startWaitingReconnection = BasePage.Connector.IsLocalServerNull && IsGameInProgressAndNotEnded && !IsGameAdjourned && !IsDelayedGame
                && WaitReconnectionStartTimeMs == null && IsPlayerPlaying(player.Id);

            if (startWaitingReconnection)
            {
                HandleStartWaitingReconnection();
            }

            base.PlayerLeftRoomMessageReceivedUiUpdate(player, amINewRoomMaster, startWaitingReconnection);
        }

        /// <summary>
        /// Sets the start time that UpdateReconnectionTimeCountdown measures from.
        /// </summary>
        protected virtual void HandleStartWaitingReconnection()
        {
            WaitReconnectionStartTimeMs = TimeUtils.CurrentTickTimeMillis();
            Logger.Log("Init waiting for player reconnection time: " + WaitReconnectionStartTimeMs);
        }

        /// <summary>
        /// Starts the visible countdown only after the base leave handling, and only when the wait
        /// was started in PlayerLeftRoomMessageReceivedUiUpdate.
        /// </summary>
        protected override void UiThreadPlayerLeftRoom(OnlinePlayer player, bool amINewRoomMaster, bool startWaitingReconnection)
        {
            base.UiThreadPlayerLeftRoom(player, amINewRoomMaster, startWaitingReconnection);

            if (startWaitingReconnection)
            {
                StartWaitReconnectionTimeCountdown(player);
            }
        }

        /// <summary>
        /// Clears match identity, game-end, adjourn, rating, abandon retry, play order, clocks and
        /// cancel requests after the base reset, so a new game starts with no leftovers.
        /// </summary>
        protected override void ResetGame()
        {
            base.ResetGame();

            MatchId = null;
            IsGameEnded = false;
            IsGameAdjourned = false;
            PlayersEloEvol.Clear();
            PlayerAbandonTryInfo = null;
            ResetPlayOrderAndTimesLeft();
            PlayerAskingForCancelIndex = -1;
            AskingGameFutureState = AskingOnlineGameFutureState.NONE;
        }

        /// <summary>
        /// Unknown ids get a placeholder player, so callers can read a name. Licensed ids are
        /// looked up in the licensed players database instead.
        /// </summary>
        public override ClassicOnlinePlayer GetOnlinePlayerFromId(string playerId)
        {
            var player = base.GetOnlinePlayerFromId(playerId);

            if (player == null)
            {
                if (!OnlinePlayer.IsPlayerLicencie(playerId))
                    return new ClassicOnlinePlayer("N", "L", playerId, null, null, null, null);

                player = ClassicDatabaseTool.GetClassicPlayerFromLicenciesDatabase(playerId);
            }

            return player;
        }

		/// <summary>
		/// Turn order, clocks and turn are cleared before the base leave handling.
		/// </summary>
		public override void LeaveGameRoom()
        {
            ResetPlayOrderAndTimesLeft();

            base.LeaveGameRoom();
        }

        private void ResetPlayOrderAndTimesLeft()
        {
            PlayersPlayOrder.Clear();
            PlayersLeftTimeMs.Clear();
            PlayerTurn = null;
        }

        protected override ClassicBaseSettings GetSettingsFromSettingsPayload(ClassicBaseSettingsPayload settingsPayload)
        {
            return settingsPayload.Settings;
        }

        /// <summary>
        /// Vocabulary level is always ADULT here, whatever the payload holds.
        /// </summary>
        protected override void UpdateGameSettings(GameSettingsPayload gameSettingsPayload)
        {
            base.UpdateGameSettings(gameSettingsPayload.GameSettings, gameSettingsPayload.IsJokerGame, gameSettingsPayload.OdsNum, VocLevel.ADULT);
        }

        /// <summary>
        /// A listening error ends any reconnection wait before the base error handling.
        /// </summary>
        protected override void ClientErrorWhileListeningMessagesUiUpdate()
        {
            ResetPlayerReconnectTime();
            base.ClientErrorWhileListeningMessagesUiUpdate();
        }

        protected override void RoundEndedMessageReceivedUiUpdate(int currentRoundNum)
        {
            // The turn of the ended round, read before the next round's message changes it.
            bool wasMyTurnToPlay = IsMyTurnToPlay;
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.RoundEndedMessageReceived(wasMyTurnToPlay, currentRoundNum);
            });
        }

        /// <summary>
        /// Delayed games never send the ready-for-next-round signal.
        /// </summary>
        protected override void TrySendReadyForNextRoundMessage()
        {
            if (!IsDelayedGame)
            {
                base.TrySendReadyForNextRoundMessage();
            }
        }

        /// <summary>
        /// Reads the previous round number now, on the message thread, so the UI gets the round the
        /// contest was about even if the counter changes before the closure runs.
        /// </summary>
        protected virtual void ContestResultMessageReceivedUiUpdate()
        {
            var previousRoundNum = CurrentPlayedRoundNum - 1;

            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.ContestResultMessageReceived(previousRoundNum);
            });
        }

        protected virtual void AdditionalMinuteInfoMessageReceivedUiUpdate(string playerId)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.AdditionalMinuteInfoMessageReceived(playerId);
            });
        }

        protected virtual void AskNewGameMessageReceivedUiUpdate(string playerId)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.AskNewGameMessageReceived(playerId);
            });
        }

        protected virtual void DeclineNewGameMessageReceivedUiUpdate(string playerId)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.DeclineNewGameMessageReceived(playerId);
            });
        }

        protected virtual void AskCancelGameMessageReceivedUiUpdate(string opponentName)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.AskCancelGameMessageReceived(opponentName);
            });
        }

        protected virtual void AskCancelDgMessageReceivedUiUpdate(bool isInMatch, int matchId, string opponentName)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.AskCancelDgMessageReceived(isInMatch, matchId, opponentName);
            });
        }

        protected virtual void DgCanceledMessageReceivedUiUpdate()
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.DgCanceledMessageReceived();
            });
        }

        protected virtual void DeclineCancelGameMessageReceivedUiUpdate(string playerId)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.DeclineCancelGameMessageReceived(playerId);
            });
        }

        protected virtual void DeclineCancelDgMessageReceivedUiUpdate(bool isInMatch, string playerId)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.DeclineCancelDgMessageReceived(isInMatch, playerId);
            });
        }

        protected virtual void AskAdjournGameMessageReceivedUiUpdate(string playerId)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.AskAdjournGameMessageReceived(playerId);
            });
        }

        protected virtual void DeclineAdjournGameMessageReceivedUiUpdate(string playerId)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.DeclineAdjournGameMessageReceived(playerId);
            });
        }

        protected virtual void AdjournGameMessageReceivedUiUpdate()
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.AdjournGameMessageReceived();
            });
        }

        protected virtual void PauseGameMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected virtual void ResumeGameMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected virtual void PlayersRankingMessageReceivedUiUpdate(List<PlayerRank> playerRanks, bool isTopRanking, string askerPlayerId, string errorMessage)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.PlayersRankingMessageReceived(playerRanks, isTopRanking, askerPlayerId, errorMessage);
            });
        }

        protected virtual void PlayersRankingErrorMessageReceivedUiUpdate(string errorMessage)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.PlayersRankingErrorMessageReceived(errorMessage);
            });
        }

        protected virtual void ChooseDgOpponentErrorMessageReceivedUiUpdate(string errorMessage)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.ChooseDgOpponentErrorMessageReceived(errorMessage);
            });
        }

        protected virtual void MatchmakingGameTypesFoundMessageReceivedUiUpdate(IEnumerable<MatchmakingGameSettings> gamesSettings)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.MatchmakingGameTypesFoundMessageReceived(gamesSettings);
            });
        }

        protected virtual void NoMatchmakingGameTypeFoundMessageReceivedUiUpdate(MatchmakingGameType gameType)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.NoMatchmakingGameTypeFoundMessageReceived(gameType);
            });
        }

        protected virtual void MatchmakingGameFindingErrorMessageReceivedUiUpdate(string errorMessage)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.MatchmakingGameFindingErrorMessageReceived(errorMessage);
            });
        }

        protected virtual void MatchmakingGameFoundMessageReceivedUiUpdate(int matchId)
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.MatchmakingGameFoundMessageReceived(matchId);
            });
        }

        protected virtual void NewGameStartsSoonMessageReceivedUiUpdate()
        {
            PlatformDependant.RunOnUiThread(() =>
            {
                MessagesHandler.BasePage.NewGameStartsSoonMessageReceived();
            });
        }

        /// <summary>
        /// Only a playing, non-forfeited participant sends the ready signal; the payload carries
        /// the current round and a null rack.
        /// </summary>
        public override void PlayerReadyForNextRound()
        {
            void ReadyForNextRoundAction(HandLetters handLetters)
            {
                var readyForNextRoundPayload = new ClassicReadyForNextRoundPayload(GameRoomId, CurrentPlayedRoundNum, handLetters);
                var readyForNextRoundMessage = new Message(MessageType.ClassicReadyForNextRound, PlayerId, readyForNextRoundPayload);

                AddMessageToQueue(readyForNextRoundMessage);
            }

            if (!AmIForfeit && !IsSpectatingOrWaitingForNewGame)
            {
                ReadyForNextRoundAction(null);
            }
        }

        /// <summary>
        /// Reports drawn letters for the current round under the local player's id.
        /// </summary>
        private void SendDrawnLetters(HandLetters handLetters)
        {
            var drawnLettersPayload = new ClassicDrawnLettersPayload(GameRoomId, PlayerId, CurrentPlayedRoundNum, handLetters);
            var drawnLettersMessage = new Message(MessageType.DrawnLetters, PlayerId, drawnLettersPayload);
            AddMessageToQueue(drawnLettersMessage);
        }

        /// <summary>
        /// Asks for a new game, carrying the current round so the server can tell which game the
        /// request refers to.
        /// </summary>
        public override void RequestStartNewGame()
        {
            var askNewGamePayload = new AskCancelAdjournOrNewGamePayload(GameRoomId, CurrentPlayedRoundNum, PlayerId);
            var askNewGameMessage = new Message(MessageType.AskNewGame, PlayerId, askNewGamePayload);
            AddMessageToQueue(askNewGameMessage);
        }

        #endregion

        #region Create room

        protected override Payload CreateOnlinePlayerPayload(ClassicOnlinePlayer player)
        {
            return new OnlinePlayerPayload<ClassicOnlinePlayer>(player);
        }

        /// <summary>
        /// Local training, live and delayed games each read their own stored settings.
        /// </summary>
        protected override ClassicBaseSettings StoredSettings => IsLocal
            ? ClassicSettings.StoredTrainingClassicSettings
            : !IsDelayedGame
                ? ClassicSettings.StoredClassicSettings
                : (ClassicBaseSettings)ClassicDgSettings.StoredDgClassicSettings;

        /// <summary>
        /// Delayed games send their settings with a different message type and payload type than
        /// live games.
        /// </summary>
        protected override MessageType GetSettingsMessageType()
        {
            return !IsDelayedGame ? base.GetSettingsMessageType() : MessageType.UpdateDgSettings;
        }

        protected override Payload CreateSettingsPayload(ClassicBaseSettings settings)
        {
            return !IsDelayedGame
                ? (Payload)new ClassicSettingsPayload(GameRoomId, (ClassicSettings)settings)
                : new ClassicDgSettingsPayload(GameRoomId, (ClassicDgSettings)settings);
        }

        /// <summary>
        /// vocLevel is not forwarded; the payload always gets false in its place.
        /// </summary>
        protected override GameSettingsPayload CreateGameSettingsPayload(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
        {
            return new GameSettingsPayload(GameRoomId, gameSettings, isJokerGame, odsNum, false);
        }

        public override void TrySendSpecCurrentWord(OnlineWord word, SquareMove currentSquare)
        {
            base.TrySendSpecCurrentWord(word, currentSquare);
        }

        public override void TrySendSpecBestWord(OnlineWord word, int wordFoundTimeMs)
        {
            base.TrySendSpecBestWord(word, wordFoundTimeMs);
        }

        /// <summary>
        /// wordFoundTimeMs is not sent; the payload has the round, word and player only.
        /// </summary>
        protected override BestWordPayload CreateBestWordUpdatePayload(OnlineWord word, int wordFoundTimeMs)
        {
            return new BestWordPayload(GameRoomId, CurrentPlayedRoundNum, word, PlayerId);
        }

        /// <summary>
        /// Builds a new container from the current settings on every read.
        /// </summary>
        public ClassicContainer CurrentContainer => new ClassicContainer(GameSettings, IsJokerGame, TimeSettings, OdsNum);

        public override void AskCreateRoom(string roomName, GameSettings gameSettings, bool isJokerGame,
            TimeSettings timeSettings, ChronoOptions chronoOptions, int odsNum, VocLevel vocLevel, OnlineGameSettings settings,
            IEnumerable<IOnlinePlayer> playerToInviteIds, int botLevel = 0, bool isDelayedGame = false)
        {
            // The first invited player is remembered for delayed games, so a new game after a
            // cancel can invite the same opponent.
            if (isDelayedGame && playerToInviteIds.Any())
                InvitedDgPlayerId = playerToInviteIds.First().Id; // keep what player was invited for newGame after cancel without soft refresh

            base.AskCreateRoom(roomName, gameSettings, isJokerGame, timeSettings, chronoOptions, odsNum, vocLevel, settings, playerToInviteIds, botLevel, isDelayedGame);
        }

        /// <summary>
        /// Live and delayed games are created with different message types, matching the payloads
        /// from CreateCreateRoomPayload.
        /// </summary>
        protected override MessageType GetCreateRoomMessageType(bool isDelayedGame)
        {
            return !isDelayedGame ? MessageType.CreateClassicRoom : MessageType.CreateClassicDg;
        }

        protected override Payload CreateCreateRoomPayload(string roomName, GameSettings gameSettings,
            bool isJokerGame, ClassicTimeSettings timeSettings, ChronoOptions chronoOptions, int odsNum, VocLevel vocLevel,
            ClassicBaseSettings settings, IEnumerable<ClassicOnlinePlayer> playerToInviteIds, int botLevel = 0,
            bool isDelayedGame = false)
        {
            // Delayed-game creation has no room name, time settings, chrono options or bot level.
            if (isDelayedGame)
            {
                return new CreateClassicDgMatchPayload(gameSettings, isJokerGame, odsNum, (ClassicDgSettings)settings, playerToInviteIds);
            }

            return new CreateClassicRoomPayload(roomName, gameSettings, isJokerGame, timeSettings, chronoOptions,
                odsNum, (ClassicSettings)settings, playerToInviteIds, botLevel);
        }

        #endregion

        #region Control end round

        /// <summary>
        /// Submits a word for the current round with its board indices, round time and any words
        /// judged invalid. The word must not be null (asserted).
        /// </summary>
        public void ValidateWord(NewWord word, int roundTimeMs, List<string> invalidWords = null)
        {
            AssertTool.AssertNotNull(word);
            var classicWord = OnlineWord.BuildFromWord(word);
            var validateWordPayload = new ValidateClassicWordPayload(GameRoomId, CurrentPlayedRoundNum, classicWord,
                word.LettersOnBoardYetIndices, roundTimeMs, invalidWords);
            var validateWordMessage = new Message(MessageType.ValidateClassicWord, PlayerId, validateWordPayload);
            AddMessageToQueue(validateWordMessage);
        }

        /// <summary>
        /// Null means the local player may enter a word; otherwise the user-facing reason is
        /// returned. The player is blocked while the opponent can still contest, when the clock ran
        /// out during their own contest window, and while spectating with a player selected.
        /// </summary>
        public override string CanEnterWord
        {
            get
            {
                if (!CanISeeMyLetters)
                    return "Vous ne pouvez pas jouer tant que votre adversaire peut encore contester";
                else if (CanPlayerContest && HasMyCurrentRoundTimeExpired)
                    return "Vous ne pouvez pas jouer car votre temps a expiré";
                else if (IsSpectatingOrWaitingForNewGame && SpecFollowedPlayerId != null)
                    return "Vous ne pouvez pas entrer de mot lorsqu'un joueur est sélectionné";
                else
                    return null;
            }
        }

        /// <summary>
        /// Always false without a clock. Otherwise the round is over once the page's end time lies
        /// in the past.
        /// </summary>
        private bool HasMyCurrentRoundTimeExpired
        {
            get
            {
                if (!UseChrono)
                    return false;

                var timeLeftBeforeEndRound = ClassicPage.ComputeEndRoundTimeMs - TimeUtils.CurrentTickTimeMillis();
                return timeLeftBeforeEndRound < 0;
            }
        }


        public bool IsMyTurnToPlay => IsTurnToPlay(PlayerId);

        /// <summary>
        /// Throws for a null id, so callers must not pass null.
        /// </summary>
        public bool IsTurnToPlay(string playerId)
        {
            return playerId.Equals(PlayerTurn);
        }

        /// <summary>
        /// Players see their own rack. Spectators see the followed player's rack, or the rack of
        /// the player on turn when nobody is followed.
        /// </summary>
        public HandLetters CurrentPersonalHandLetters
        {
            get
            {
                var playerId = !IsSpectatingOrWaitingForNewGame ? PlayerId : (SpecFollowedPlayerId ?? PlayerTurn);
                return GetCurrentHandLetters(playerId);
            }
        }


        /// <summary>
        /// True for a spectator following nobody, or following the player now on turn.
        /// </summary>
        public bool IsFollowingCurrentPlayer => IsSpectatingOrWaitingForNewGame && (SpecFollowedPlayerId == null || SpecFollowedPlayerId.Equals(PlayerTurn));

        /// <summary>
        /// Returns defaultValue when the player has no rack stored.
        /// </summary>
        public HandLetters TryGetCurrentHandLetters(string playerId, HandLetters defaultValue = null)
        {
            if (!PlayersHandLetters.TryGetValue(playerId, out HandLetters handLetters))
                return defaultValue;

            return handLetters;
        }


        /// <summary>
        /// For a stored round: the round's own player gets the rack held before their word. Another
        /// player gets the rack stored in the next round's result, or their current rack when no
        /// next round is stored. Every result is a copy. A round not stored gives defaultValue.
        /// </summary>
        public HandLetters TryGetHandLettersAtRoundNum(string playerId, int roundNum, HandLetters defaultValue = null)
        {
            if (RoundsResults.TryGetValue(roundNum, out ClassicRoundResult roundResult))
            {
                if (roundResult.PlayerId.Equals(playerId))
                {
                    return new HandLetters(roundResult.HandLetters);
                }

                if (RoundsResults.ContainsKey(roundNum + 1))
                {
                    return new HandLetters(RoundsResults[roundNum + 1].HandLetters);
                }

                return new HandLetters(GetCurrentHandLetters(playerId));
            }

            return defaultValue;
        }

        /// <summary>
        /// Throws when the player has no rack stored.
        /// </summary>
        public HandLetters GetCurrentHandLetters(string playerId)
        {
            return PlayersHandLetters[playerId];
        }

        /// <summary>
        /// Returns the rack of the first player who is not on turn.
        /// </summary>
        public HandLetters GetOtherPlayerHandLetters()
        {
            var opponentId = PersistentGamePlayersInfos.FirstOrDefault(info => !info.Value.Player.PlayerId.Equals(PlayerTurn)).Value.Id;
            return GetCurrentHandLetters(opponentId);
        }

        /// <summary>
        /// Id of the first player who is not the local player; HasOtherPlayerDrawnLetters uses it.
        /// </summary>
        private string OpponentPlayerId
        {
            get { return PersistentGamePlayersInfos.FirstOrDefault(info => !info.Value.Player.PlayerId.Equals(PlayerId)).Value.Id; }
        }

        /// <summary>
        /// Letters held in all racks, which InBagLettersNumbers subtracts.
        /// </summary>
        private int AllPlayersHandLettersNumber => PlayersHandLetters.Sum(kvp => kvp.Value.LettersNumber);

        /// <summary>
        /// Contesting needs manual contest mode and more than one player still playing.
        /// </summary>
        private bool CanContest => IsContestManual && GetPlayingPlayersNumber() > 1;
        /// <summary>
        /// Contest time lasts while the round before the current one has a stored result still open
        /// to contest.
        /// </summary>
        public bool IsContestTime => CanContest && RoundsResults.ContainsKey(CurrentPlayedRoundNum - 1) && RoundsResults[CurrentPlayedRoundNum - 1].CanBeContested;

        public bool CanPlayerContest => IsContestTime && IsMyTurnToPlay;
        public bool CanPlayerContestAsSpec => IsContestTime && IsSpectatingOrWaitingForNewGame;

        /// <summary>
        /// Contesting is done by the player on turn, and only while that player is still playing.
        /// </summary>
        public bool ShouldEnableContestButton => CanPlayerContest && IsPlayerPlaying(PlayerId);

        /// <summary>
        /// True when the local player is on turn and at least one other player is still playing.
        /// </summary>
        public bool ShouldSkipRoundRequestingNewGame => IsMyTurnToPlay && GetPlayingPlayersNumber() > 1;

        /// <summary>
        /// Collects the letters of every playing player, optionally leaving out the local player. A
        /// playing player with no stored rack throws.
        /// </summary>
        public List<char> GetAllPlayersLetters(bool exceptMe)
        {
            var allPlayersLetters = new List<char>();
            foreach (var player in PersistentGamePlayersInfos.Values)
            {
                if (exceptMe && player.Id.Equals(PlayerId))
                    continue;

                if (player.IsPlaying)
                {
                    allPlayersLetters.AddRange(PlayersHandLetters[player.Id].GetEnumerableLetters);
                }
            }

            return allPlayersLetters;
        }

        public int GetPlayingPlayersNumber()
        {
            return GetPlayingPlayersNumber(PersistentGamePlayersInfos);
        }

        /// <summary>
        /// Static so the same count can be taken on player infos that do not belong to a client.
        /// </summary>
        public static int GetPlayingPlayersNumber(ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> persistentGamePlayersInfos)
        {
            return persistentGamePlayersInfos.Values.Count(player => player.IsPlaying);
        }

        /// <summary>
        /// True once any round by the local player ended by time expiry.
        /// </summary>
        public bool HasMyTimeExpired => RoundsResults.Values.Any(roundResult => roundResult.PlayerId.Equals(PlayerId) && roundResult.HasTimeExpired);

        /// <summary>
        /// Requires at least one stored round. All() is then true when every round by another
        /// player ended by time expiry, including when no round by another player is stored.
        /// </summary>
        public bool HasOtherPlayersTimeExpired => RoundsResults.Any() && RoundsResults.Values.Where(roundResult => !roundResult.PlayerId.Equals(PlayerId)).All(roundResult => roundResult.HasTimeExpired);

        /// <summary>
        /// Collects players with any expired round, then scans playing players. It returns false as
        /// soon as a second player with time left is found, and true only when exactly one remains.
        /// With players a, b and c playing and only c expired, it finds a and then b, so the result
        /// is false.
        /// </summary>
        private bool OnlyOnePlayerStillHaveTime
        {
            get
            {
                var playersIdWhoHaveExpired = RoundsResults.Values
                                                    .Where(roundResult => roundResult.HasTimeExpired)
                                                    .Select(roundResult => roundResult.PlayerId)
                                                    .ToList();
                var hasFoundPlayerWhoStillHaveTime = false;
                foreach (var player in PersistentGamePlayersInfos.Values)
                {
                    if (player.IsPlaying && !playersIdWhoHaveExpired.Contains(player.Id))
                    {
                        if (hasFoundPlayerWhoStillHaveTime)
                            return false;

                        hasFoundPlayerWhoStillHaveTime = true;
                    }
                }

                return hasFoundPlayerWhoStillHaveTime;
            }
        }

        private int ComputeReliquatePointsToAdd(string playerId)
        {
            return ComputeStaticReliquatePointsToAdd(playerId, PlayersHandLetters, PersistentGamePlayersInfos);
        }

        /// <summary>
        /// End-of-game remnant points. A forfeited player, or one who won by forfeit, gets 0.
        /// Otherwise the player loses their own hand points, and gains the other players' hand
        /// points only if some non-forfeited player emptied their rack. For example, if A holds 5
        /// points and B holds an empty rack, A gets -5 and B gets +5. If nobody emptied their rack,
        /// each only loses their own.
        /// </summary>
        private static int ComputeStaticReliquatePointsToAdd(string playerId, ConcurrentDictionary<string, HandLetters> playersHandLetters,
            ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> persistentGamePlayersInfos)
        {
            var pointsToAdd = 0;

            if (!IsForfeit(playerId, persistentGamePlayersInfos) && !WonByForfeit(playerId, persistentGamePlayersInfos))
            {
                var playersHandLettersIfNotForfeit = new Dictionary<string, HandLetters>();
                foreach (var kvp in playersHandLetters)
                {
                    var id = kvp.Key;
                    // Forfeited players' racks count neither for the empty-rack test nor for the
                    // points.
                    if (!IsForfeit(id, persistentGamePlayersInfos))
                        playersHandLettersIfNotForfeit.Add(id, playersHandLetters[id]);
                }

                var addPoints = playersHandLettersIfNotForfeit.Any(kvp => kvp.Value != null && kvp.Value.LettersNumber == 0);

                foreach (var kvp in playersHandLettersIfNotForfeit)
                {
                    var id = kvp.Key;
                    var handLetters = kvp.Value;
                    if (handLetters != null)
                    {
                        if (playerId.Equals(id))
                        {
                            pointsToAdd -= handLetters.HandPoints;
                        }
                        else
                        {
                            if (addPoints)
                            {
                                pointsToAdd += handLetters.HandPoints;
                            }
                        }
                    }
                }
            }

            return pointsToAdd;
        }

        /// <summary>
        /// Empty outside a room. The title names the room, or shows a fixed text for delayed games,
        /// and appends the match id when known.
        /// </summary>
        public override string WindowTitleMatchText
        {
            get
            {
                if (!IsInRoom)
                    return "";

                return "Match " + (IsDelayedGame ? "en différé" : GameRoomName) + (MatchId != null ? " | " + MatchId.ToString() : "");
            }
        }

        /// <summary>
        /// Adds round scores from round 1 up to the smaller of the stored count and untilRoundNum,
        /// so untilRoundNum 3 with 5 results sums rounds 1 to 3. This relies on keys 1 to Count all
        /// being stored. The player on turn takes the extra-minute penalty. Remnant points are
        /// added only at game end and only for the current score (untilRoundNum -1).
        /// </summary>
        public override float GetScore(string playerId, int untilRoundNum = -1)
        {
            float score = 0;

            var toRoundNum = Math.Min(RoundsResults.Count, untilRoundNum > -1 ? untilRoundNum : int.MaxValue);
            for (int i = 1; i <= toRoundNum; i++)
            {
                score += RoundsResults[i].ComputeScore(playerId, Settings, IsDelayedGame);
            }

            if (IsTurnToPlay(playerId))
            {
                score += AdditionalMinuteCurrentlyTriggered ? AdditionalMinutePenaltyPoints : 0;
            }

            if (IsGameEnded && untilRoundNum == -1) // -1 default => current score
            {
                score += ComputeReliquatePointsToAdd(playerId);
            }

            return score;
        }

        /// <summary>
        /// Static delayed-game score. It sums all stored rounds and adds remnant points when the
        /// game is ended; there is no extra-minute penalty, since delayed games do not allow it.
        /// </summary>
        public static float ComputeStaticDgScore(string playerId, ClassicDgSettings settings, ConcurrentDictionary<int, ClassicRoundResult> roundResults,
            ConcurrentDictionary<string, HandLetters> playersHandLetters, ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> persistentGamePlayersInfos, bool isGameEnded)
        {
            float score = 0;

            for (int i = 1; i <= roundResults.Count; i++)
            {
                score += roundResults[i].ComputeScore(playerId, settings, true);
            }

            if (isGameEnded)
            {
                score += ComputeStaticReliquatePointsToAdd(playerId, playersHandLetters, persistentGamePlayersInfos);
            }

            return score;
        }

        public bool IsForfeit(string playerId)
        {
            return IsForfeit(playerId, PersistentGamePlayersInfos);
        }

        /// <summary>
        /// Unknown ids count as not forfeited.
        /// </summary>
        public static bool IsForfeit(string playerId, ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> persistentGamePlayersInfos)
        {
            return persistentGamePlayersInfos.ContainsKey(playerId) && persistentGamePlayersInfos[playerId].PlayerGameState == PlayerGameState.FORFEIT;
        }

        public bool AmIForfeit => IsForfeit(PlayerId);

        public bool WonByForfeit(string playerId)
        {
            return WonByForfeit(playerId, PersistentGamePlayersInfos);
        }

        /// <summary>
        /// True only when more than one player took part, exactly one is still playing, and this is
        /// that player. The indexer throws for an id with no player info.
        /// </summary>
        public static bool WonByForfeit(string playerId, ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> persistentGamePlayersInfos)
        {
            return persistentGamePlayersInfos.Count > 1 && GetPlayingPlayersNumber(persistentGamePlayersInfos) == 1 && persistentGamePlayersInfos[playerId].IsPlaying;
        }

        /// <summary>
        /// Sums the hand points of every other rack entry. The forfeit test is applied to playerId,
        /// so a forfeited playerId gets 0, as does a player who won by forfeit.
        /// </summary>
        public int GetOtherPlayersReliquatePoints(string playerId)
        {
            if (!WonByForfeit(playerId))
            {
                return PlayersHandLetters.Where(handLetters => !playerId.Equals(handLetters.Key) && !IsForfeit(playerId))
                                            .Sum(handLetters => handLetters.Value.HandPoints);
            }

            return 0;
        }

        public int GetMyScore => (int)GetScore(PlayerId);

        /// <summary>
        /// Players in play order, with unknown ids replaced by placeholder players from
        /// GetOnlinePlayerFromId.
        /// </summary>
        public IEnumerable<OnlinePlayer> GamePlayersSortedByTurnToPlay => PlayersPlayOrder.OrderBy(kvp => kvp.Key).Select(kvp => kvp.Value)
            .Select(id => (OnlinePlayer)GetOnlinePlayerFromId(id));

        /// <summary>
        /// Available only in live games with the extra minute enabled, and only once per player per
        /// game.
        /// </summary>
        public bool CanTriggerAdditionalMinute => IsAdditionalMinuteEnabled && !HasAdditionalMinuteBeenTriggered(PlayerId);

        public OnlinePlayer CurrentTurnOnlinePlayer => GetOnlinePlayerFromId(PlayerTurn);

        public bool CanISeeMyLetters => true;

        public int TotalRoundsNumber => RoundsResults.Count;

        /// <summary>
        /// Offered only online, outside delayed games, to spectators or when no game is running.
        /// </summary>
        public bool ShouldShowSwitchToSpectateButton => !IsLocal && !IsDelayedGame && (IsSpectatingOrWaitingForNewGame || !IsGameInProgressAndNotEnded);

        /// <summary>
        /// Players in a running game may ask to cancel. A delayed game must also be in progress or
        /// waiting on a reminder.
        /// </summary>
        public bool CanCancelGame => IsGameInProgress && !IsSpectatingOrWaitingForNewGame &&
                                    (!IsDelayedGame || IsDgInState(MatchState.IN_PROGRESS) || IsDgInState(MatchState.REMIND_TO_PLAY));

        /// <summary>
        /// Requires the local player to have a player info, since it is read with the indexer.
        /// Delayed games also allow abandoning when the opponent can be forced to abandon.
        /// </summary>
        public bool CanAbandonGame => IsGameInProgressAndNotEnded && !IsSpectatingOrWaitingForNewGame && PersistentGamePlayersInfos[PlayerId].PlayerGameState == PlayerGameState.STARTED_GAME &&
                                    (!IsDelayedGame || IsDgInState(MatchState.IN_PROGRESS) || IsDgInState(MatchState.REMIND_TO_PLAY) || IsDgInState(MatchState.CAN_FORCE_OPP_ABANDON));

        /// <summary>
        /// Cancelling the previous round is limited to online live games in progress, for a player
        /// who started the game.
        /// </summary>
        public bool CanCancelPreviousRound => !IsLocal && IsGameInProgressAndNotEnded && !IsSpectatingOrWaitingForNewGame && PersistentGamePlayersInfos[PlayerId].PlayerGameState == PlayerGameState.STARTED_GAME && !IsDelayedGame;

        /// <summary>
        /// False when no match is open or the open match has no summary.
        /// </summary>
        private bool IsDgInState(MatchState state)
        {
            if (MatchId != null && DelayedGamesInfo.ContainsKey(MatchId.Value))
                return DelayedGamesInfo[MatchId.Value].State == state;
            return false;
        }

        /// <summary>
        /// The contest window length changes once someone has an empty rack or only one player has
        /// time left.
        /// </summary>
        public int ContestTimeMs => ClassicSettings.GetContestTimeMs(SomePlayerHasNoMoreLetters || OnlyOnePlayerStillHaveTime);

        /// <summary>
        /// Only racks of players still playing count.
        /// </summary>
        public bool SomePlayerHasNoMoreLetters => PlayersHandLetters.Where(playersHandLetter => IsPlayerPlaying(playersHandLetter.Key)).Any(playersHandLetter => playersHandLetter.Value.IsEmpty);
        public bool MyTurnWhileOtherPlayerHasNoMoreLetter => GetPlayingPlayersNumber() > 1 && IsMyTurnToPlay && SomePlayerHasNoMoreLetters;
        /// <summary>
        /// Same test as the one that gives remnant points: a non-forfeited player with zero
        /// letters.
        /// </summary>
        public bool SomePlayerRanOutOfLettersAtGameEnd => PlayersHandLetters.Where(kvp => !IsForfeit(kvp.Key)).Any(kvp => kvp.Value != null && kvp.Value.LettersNumber == 0);

        /// <summary>
        /// Checks run in order and the first failure is returned. For example, with
        /// PulledLettersNumber 7 and 4 letters left in the bag, the bag message comes first. A null
        /// result means switching is allowed.
        /// </summary>
        public string CanSwitchLetters(GameSettings gameSettings)
        {
            if (InBagLettersNumbers < gameSettings.PulledLettersNumber)
                return "Il ne reste plus assez de lettres dans le sac (" + InBagLettersNumbers + ") pour en échanger.";

            if (GetPlayingPlayersNumber() == 1)
                return "Vous ne pouvez pas échanger de lettres car vous êtes seul dans la partie.";

            if (HasOtherPlayersTimeExpired)
                return "Vous ne pouvez plus échanger de lettres car le temps de " + (GetPlayingPlayersNumber() > 2 ? "vos adversaires" : "votre adversaire") + " est écoulé.";

            return null;
        }

        /// <summary>
        /// Letters left in the bag: the base set minus letters used by validated words not rightly
        /// contested, minus letters now in racks. For example, 102 - 30 - 14 = 58.
        /// </summary>
        public int InBagLettersNumbers
        {
            get
            {
                var usedNoReturnLetters = RoundsResults.Values.Where(roundResult => roundResult.HasWordBeenValidated && !roundResult.HasBeenRightlyContested).Sum(roundResult => roundResult.HandWordLettersUsed.Count);
                return BaseLettersPull.GetBase.Count - usedNoReturnLetters - AllPlayersHandLettersNumber;
            }
        }

        /// <summary>
        /// Throws for delayed games, whose Settings hold ClassicDgSettings. That is why the members
        /// below test IsDelayedGame before reading it.
        /// </summary>
        public ClassicSettings ClassicSettings => (ClassicSettings)Settings;

        private bool IsAdditionalMinuteEnabled => !IsDelayedGame && ClassicSettings.IsAdditionalMinuteEnabled;
        public int AdditionalMinutePenaltyPoints => !IsDelayedGame ? ClassicSettings.AdditionalMinutePenaltyPoints : 0;

        public bool IsContestManual => !IsDelayedGame && ClassicSettings.IsContestManual;
        public int ContestPenaltyPoints => !IsDelayedGame ? ClassicSettings.ContestPenaltyPoints : 0;

        public bool IsInstantPlay => !IsDelayedGame && ClassicSettings.InstantPlay;

        /// <summary>
        /// True when a cancel request is recorded and its play-order slot holds the local player.
        /// </summary>
        public bool DidIAskForDgCancel => PlayerAskingForCancelIndex > -1 && PlayersPlayOrder[PlayerAskingForCancelIndex].Equals(PlayerId);

        /// <summary>
        /// True for the second player in play order of a delayed game, until more than one round is
        /// stored.
        /// </summary>
        public bool ShouldShowDgGameMode => IsDelayedGame && PlayersPlayOrder.Count > 1 && Id.Equals(PlayersPlayOrder[1]) && TotalRoundsNumber <= 1;

        /// <summary>
        /// Allows a new delayed game while fewer than 10 are neither ended nor cancelled.
        /// </summary>
        public bool CanStartNewDg => DelayedGamesInfo.Values.Count(dgInfo => dgInfo.State != MatchState.ENDED && dgInfo.State != MatchState.CANCELED) < 10;

        /// <summary>
        /// Only a delayed game whose summary is known can grant this.
        /// </summary>
        public bool CanMakeOpponentAbandonGame
        {
            get
            {
                if (IsDelayedGame)
                {
                    if (MatchId != null && DelayedGamesInfo.ContainsKey(MatchId.Value))
                        return DelayedGamesInfo[MatchId.Value].CanMakeOpponentAbandon(PlayerId);
                }

                return false;
            }
        }

        /// <summary>
        /// Players not yet ready, with room masters put at the front.
        /// </summary>
        public IEnumerable<OnlinePlayer> PreMatchPlayers
        {
            get
            {
                var players = new List<OnlinePlayer>();

                foreach (var gameRoomPlayer in GameRoomPlayers.Values)
                {
                    if (gameRoomPlayer.IsNotReady)
                    {
                        if (gameRoomPlayer.IsRoomMaster)
                        {
                            players.Insert(0, (OnlinePlayer)GetOnlinePlayerFromId(gameRoomPlayer.PlayerId));
                        }
                        else
                        {
                            players.Add((OnlinePlayer)GetOnlinePlayerFromId(gameRoomPlayer.PlayerId));
                        }
                    }
                }

                return players;
            }
        }

        /// <summary>
        /// Always 0, since this mode is scored per player.
        /// </summary>
        public override float GetTeamScore(string teamId)
        {
            return 0;
        }

        /// <summary>
        /// On desktop, the two classic player colours are mapped to the battle mode's first two
        /// colours; other colours pass through unchanged.
        /// </summary>
        public override Color GetPlayerColor(string playerId)
        {
            var playerColor = base.GetPlayerColor(playerId);

            if (PlatformTool.IsDesktop)
            {
                if (ClassicBaseGameRoom<MatchSettingsBackupJson, ClassicSettings>.ClassicPlayerColors[0].Equals(playerColor))
                    playerColor = BattleGameRoom.PlayerColors[0];
                else if (ClassicBaseGameRoom<MatchSettingsBackupJson, ClassicSettings>.ClassicPlayerColors[1].Equals(playerColor))
                    playerColor = BattleGameRoom.PlayerColors[1];
            }

            return playerColor;
        }

        /// <summary>
        /// Only the round's player scores, with the word's points or 0 when the round has no word.
        /// </summary>
        public override Dictionary<string, float> GetRoundPoints(int roundNum)
        {
            var roundResult = GetRoundResult(roundNum);
            return new Dictionary<string, float> { { roundResult.PlayerId, roundResult.Word?.Points ?? 0 } };
        }

        public IComparer<OnlinePlayer> BuildPlayersOrderComparer()
        {
            return new PlayersOrderComparer(PlayersPlayOrder);
        }

        public override IComparer<OnlinePlayer> BuildSpectateLayoutPlayersComparer()
        {
            return BuildPlayersOrderComparer();
        }

        /// <summary>
        /// During a running game, chat from players who are not playing is hidden from players but
        /// not from spectators.
        /// </summary>
        public override bool CanDisplayNewTchatMessage(string senderId)
        {
            return IsSpectatingOrWaitingForNewGame || !IsGameInProgressAndNotEnded || IsPlayerPlaying(senderId);
        }

        /// <summary>
        /// A live game needs exactly 2 non-spectating room players; delayed games skip the check.
        /// </summary>
        public override bool CanStartGameAdditionalCheck(out string errorMessage)
        {
            var playersNumber = GameRoomPlayers.Values.Count(player => !GameRoomPlayers[player.PlayerId].IsSpectating);
            if (!IsDelayedGame && playersNumber != 2)
            {
                errorMessage = "Vous devez être " + 2.ToString() + " joueurs pour démarrer la partie.";
                return false;
            }

            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Sends the chosen starting player for this room.
        /// </summary>
        public void BroadcastStartingPlayerId(string startingPlayerId)
        {
            var startingPlayerPayload = new ClassicChooseStartingPlayerPayload(startingPlayerId, GameRoomId);
            var startingPlayerMessage = new Message(MessageType.UpdateStartingPlayer, PlayerId, startingPlayerPayload);

            AddMessageToQueue(startingPlayerMessage);
        }

        /// <summary>
        /// A tile takes the colour of the first round that placed it, scanning up to the round
        /// before the replayed one: replayRoundNum 4 scans rounds 1 to 3. Without a replay it scans
        /// up to the last stored round. Unplayed squares are black.
        /// </summary>
        public override Color? GetSquareTileColor(int lineIndex, int colIndex, int replayRoundNum = 0)
        {
            var computeUntilRoundNum = replayRoundNum > 0 ? replayRoundNum - 1 : LastRoundResultNum;
            for (int i = 1; i <= computeUntilRoundNum; i++)
            {
                var roundResult = GetRoundResult(i);
                if (roundResult.HasTileBeenPlayed(lineIndex, colIndex))
                {
                    return GetPlayerColor(roundResult.PlayerId);
                }
            }

            return Microsoft.Maui.Graphics.Colors.Black;
        }

        /// <summary>
        /// The preference holds a JSON map from match id to a "yyyy-MM-dd HH:mm:ss" timestamp.
        /// Entries at least three months old are kept; older ones are dropped and the map is
        /// written back.
        /// </summary>
        private static void CleanUpLastReadTchatTimestamp()
        {
            var prefKey = "match_tchat_read_key";

            var lastTchatTimeStampsStr = BasePage.PreferencesHelper.GetStringFromPrefs(prefKey, "");
            if (!string.IsNullOrEmpty(lastTchatTimeStampsStr))
            {
                var dict = JsonConvert.DeserializeObject<Dictionary<int, string>>(lastTchatTimeStampsStr);

                var updatedDict = new Dictionary<int, string>();

                var threeMonthsEarlierLimit = DateTime.Now.AddMonths(-3);

                foreach (var matchId in dict.Keys)
                {
                    if (DateTools.ConvertToDateTime(dict[matchId], "yyyy-MM-dd HH:mm:ss") >= threeMonthsEarlierLimit)
                    {
                        updatedDict.Add(matchId, dict[matchId]);
                    }
                }

                lastTchatTimeStampsStr = JsonConvert.SerializeObject(updatedDict);
                BasePage.PreferencesHelper.StoreStringInPrefs(prefKey, lastTchatTimeStampsStr);
            }
        }

        /// <summary>
        /// Records the newest chat message time for the open match, adding or overwriting its
        /// entry. Nothing is stored without a match id, with match id 0, or with no messages.
        /// </summary>
        public override void StoreLastReadTchatTimestamp()
        {
            base.StoreLastReadTchatTimestamp();

            var prefKey = "match_tchat_read_key";

            if (MatchId != null && MatchId != 0 && TchatMessages.Any())
            {
                var lastTchatTimeStampsStr = BasePage.PreferencesHelper.GetStringFromPrefs(prefKey, "");
                var dict = string.IsNullOrEmpty(lastTchatTimeStampsStr) ? new Dictionary<int, string>() : JsonConvert.DeserializeObject<Dictionary<int, string>>(lastTchatTimeStampsStr);

                var newTimeStamp = TchatMessages.Last().DateTime.ToString("yyyy-MM-dd HH:mm:ss");
                if (dict.ContainsKey(MatchId.Value))
                {
                    dict[MatchId.Value] = newTimeStamp;
                }
                else
                {
                    dict.Add(MatchId.Value, newTimeStamp);
                }

                lastTchatTimeStampsStr = JsonConvert.SerializeObject(dict);
                BasePage.PreferencesHelper.StoreStringInPrefs(prefKey, lastTchatTimeStampsStr);
            }
        }

        /// <summary>
        /// Returns the stored read time for the open match, or null when there is none.
        /// </summary>
        public override DateTime? GetLastReadTchatTimestamp()
        {
            var prefKey = "match_tchat_read_key";

            if (MatchId != null && MatchId != 0)
            {
                var lastTchatTimeStampsStr = BasePage.PreferencesHelper.GetStringFromPrefs(prefKey, "");
                if (!string.IsNullOrEmpty(lastTchatTimeStampsStr))
                {
                    var dict = JsonConvert.DeserializeObject<Dictionary<int, string>>(lastTchatTimeStampsStr);
                    if (dict.ContainsKey(MatchId.Value))
                    {
                        return DateTools.ConvertToDateTime(dict[MatchId.Value], "yyyy-MM-dd HH:mm:ss");
                    }
                }
            }

            return null;
        }

        #endregion

        #region Update times settings

        protected override Payload CreateTimeSettingsPayload(ClassicTimeSettings timeSettings, ChronoOptions chronoOptions)
        {
            return new ClassicTimeSettingsPayload(GameRoomId, timeSettings, chronoOptions);
        }

        #endregion

        #region Current round

        public string GetPlayerAtRound(int roundNum)
        {
            return GetRoundResult(roundNum).PlayerId;
        }

        public OnlineWord GetWordAtRound(int roundNum)
        {
            return GetRoundResult(roundNum).Word;
        }
        /// <summary>
        /// The base returns round results of a more general type, which this cast narrows.
        /// </summary>
        public ClassicRoundResult GetRoundResult(int roundNum) => (ClassicRoundResult)GetRoundResults(roundNum);

        /// <summary>
        /// Result with the highest round number, or null when none is stored.
        /// </summary>
        public ClassicRoundResult LastRoundResult => RoundsResults.Any() ? RoundsResults[LastRoundResultNum] : null;

        /// <summary>
        /// Sorts the round keys and returns the largest, or 0 when there are none.
        /// </summary>
        private int LastRoundResultNum
        {
            get
            {
                if (RoundsResults.Any())
                {
                    var roundsNums = RoundsResults.Keys.ToList();
                    roundsNums.Sort();
                    return roundsNums.Last();
                }

                return 0;
            }
        }

        #endregion

        #region ChronoData

        /// <summary>
        /// True in an ongoing delayed game with at least one round played, when it is the local
        /// player's turn.
        /// </summary>
        public bool CanHighlightLastOpponentWordWhenJoining => IsDelayedGame && IsGameInProgressAndNotEnded && TotalRoundsNumber > 0 && IsMyTurnToPlay;

        public bool UseChrono => StaticUseChrono(IsDelayedGame);

        /// <summary>
        /// The clock is on for live games and off for delayed games.
        /// </summary>
        public static bool StaticUseChrono(bool isDelayedGame) => !isDelayedGame;

        public bool HasOtherPlayerDrawnLetters => HasPlayerDrawnLetters(OpponentPlayerId);

        /// <summary>
        /// A player counts as having drawn when the pull is empty or their rack is full.
        /// </summary>
        private bool HasPlayerDrawnLetters(string playerId)
        {
            return !ClassicPage.GetClassicLettersPull().Any() || GetCurrentHandLetters(playerId).IsFull;
        }

        public HandLetters GetHandLettersAtRound(int roundNum)
        {
            var roundResult = GetRoundResult(roundNum);
            return roundResult.HandLetters;
        }

        /// <summary>
        /// Skips the current round. It must not be called while spectating (asserted).
        /// </summary>
        public void SkipRound(int roundTimeMs, bool switchingToSpectate = false)
        {
            AssertTool.AssertIsTrue(!IsSpectatingOrWaitingForNewGame);

            var roundSkippedPayload = new ClassicRoundSkippedPayload(GameRoomId, CurrentPlayedRoundNum, roundTimeMs, switchingToSpectate);
            var roundSkippedMessage = new Message(MessageType.RoundSkipped, PlayerId, roundSkippedPayload);
            AddMessageToQueue(roundSkippedMessage);
        }

        /// <summary>
        /// Swaps the given letters for the current round. It must not be called while spectating
        /// (asserted).
        /// </summary>
        public void SwitchLetters(IEnumerable<char> lettersToSwitch, int roundTimeMs)
        {
            AssertTool.AssertIsTrue(!IsSpectatingOrWaitingForNewGame);

            var switchLettersPayload = new ClassicSwitchLettersPayload(GameRoomId, CurrentPlayedRoundNum, roundTimeMs, lettersToSwitch);
            var switchLettersMessage = new Message(MessageType.SwitchLetters, PlayerId, switchLettersPayload);
            AddMessageToQueue(switchLettersMessage);
        }

        /// <summary>
        /// Tells the server the local player's time ran out in the current round. It must not be
        /// called while spectating (asserted).
        /// </summary>
        public void TimeExpired()
        {
            AssertTool.AssertIsTrue(!IsSpectatingOrWaitingForNewGame);

            var roundNumPayload = new RoundNumPayload(GameRoomId, CurrentPlayedRoundNum);
            var roundNumMessage = new Message(MessageType.TimeExpired, PlayerId, roundNumPayload);
            AddMessageToQueue(roundNumMessage);
        }

        /// <summary>
        /// Charges the local player for their own round, which RoundEndedInfoReceived does not
        /// charge, and resets the round timer.
        /// </summary>
        public void EndMyRound(int roundTimeMs)
        {
            UpdateLeftTimeMs(PlayerId, roundTimeMs);
            ResetPlayerTime();
        }

        /// <summary>
        /// Subtracts the round time from the player's clock, so a negative value gives time back.
        /// It does nothing without a clock, and throws when the player has no clock entry.
        /// </summary>
        private void UpdateLeftTimeMs(string playerId, int roundTimeMs)
        {
            if (UseChrono)
            {
                PlayersLeftTimeMs[playerId] -= roundTimeMs;
            }
        }

        /// <summary>
        /// The contest outcome is sent when contested or when time has not run out. If time ran
        /// out, the page handles the expiry instead. Both happen when a contest is made after the
        /// time ran out.
        /// </summary>
        public void EndContestTime(bool contested)
        {
            var haveExpired = HasMyCurrentRoundTimeExpired || HasMyTimeExpired;
            if (contested || !haveExpired)
            {
                var roundResultEndedPayload = new ClassicContestResultPayload(GameRoomId, CurrentPlayedRoundNum - 1, contested);
                var roundResultEndedMessage = new Message(MessageType.EndRoundContestTime, PlayerId, roundResultEndedPayload);
                AddMessageToQueue(roundResultEndedMessage);
            }

            if (haveExpired)
            {
                EndContestTimeIfTimeExpired();
            }
        }

        /// <summary>
        /// Tells the page whether the time ran out only for the current round (true) or in a
        /// finished round as well (false).
        /// </summary>
        protected virtual void EndContestTimeIfTimeExpired()
        {
            ClassicPage.TimeExpired(!HasMyTimeExpired);
        }

        /// <summary>
        /// The flag is set before the message goes out, so the local penalty and extra time apply
        /// at once.
        /// </summary>
        public void TriggerAdditionalMinute()
        {
            AdditionalMinuteCurrentlyTriggered = true;
            var triggerAdditionalMinutePayload = new RoundNumPayload(GameRoomId, CurrentPlayedRoundNum);
            var triggerAdditionalMinuteMessage = new Message(MessageType.TriggerAdditionalMinute, PlayerId, triggerAdditionalMinutePayload);
            AddMessageToQueue(triggerAdditionalMinuteMessage);
        }

        /// <summary>
        /// A null or empty id means the local player. True if the player on turn has the extra
        /// minute running now, or if any stored round by the player, up to replayRoundNum when one
        /// is given, used it.
        /// </summary>
        public bool HasAdditionalMinuteBeenTriggered(string playerId, int replayRoundNum = -1)
        {
            var id = string.IsNullOrEmpty(playerId) ? PlayerId : playerId;

            if (IsGameInProgressAndNotEnded && IsTurnToPlay(id) && AdditionalMinuteCurrentlyTriggered)
            {
                return true;
            }

            var toRoundNum = Math.Min(RoundsResults.Count, replayRoundNum > -1 ? replayRoundNum : int.MaxValue);
            for (int i = 1; i <= toRoundNum; i++)
            {
                var roundResults = RoundsResults[i];
                if (roundResults.PlayerId.Equals(id) && roundResults.AdditionalMinuteTriggered)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Match control

        /// <summary>
        /// Sends the adjourn request with the current round.
        /// </summary>
        public void AskAdjournGame()
        {
            var askCancelOrNewGamePayload = new AskCancelAdjournOrNewGamePayload(GameRoomId, CurrentPlayedRoundNum, PlayerId);
            var askCancelOrNewGameMessage = new Message(MessageType.AskAdjournGame, PlayerId, askCancelOrNewGamePayload);
            AddMessageToQueue(askCancelOrNewGameMessage);
        }

        /// <summary>
        /// Shows the waiting dialog, then sends the request. In a delayed game the request is also
        /// recorded at once in the open-match state and in the match summary, which needs MatchId
        /// set. A DeclineCancelDg message clears these again.
        /// </summary>
        public void AskCancelGame()
        {
            MessagesHandler.BasePage.ShowDialog(AskCancelGameProgressDialog.NewInstance(IsDelayedGame));

            var askCancelOrNewGamePayload = new AskCancelAdjournOrNewGamePayload(GameRoomId, CurrentPlayedRoundNum, PlayerId);
            var askCancelOrNewGameMessage = new Message(MessageType.AskCancelGame, PlayerId, askCancelOrNewGamePayload);
            AddMessageToQueue(askCancelOrNewGameMessage);

            if (IsDelayedGame)
            {
                PlayerAskingForCancelIndex = PlayersPlayOrder.First(player => player.Value.Equals(PlayerId)).Key;

                AskingGameFutureState = AskingOnlineGameFutureState.ASKING_CANCEL;
                DelayedGamesInfo[MatchId.Value].State = MatchState.WAIT_FOR_CANCEL;
                DelayedGamesInfo[MatchId.Value].PlayerIdAskingForCancel = PlayerId;
            }
        }

        /// <summary>
        /// The abandon info is stored only when none is stored and forceOpponentAbandon is set; any
        /// other call clears it. So the first forced call stores it, the next round start calls
        /// TryAbandonGameDelayed, and that call clears it and sends once more.
        /// </summary>
        public void TryAbandonGame(string playerId, int roundTimeMs, bool forceOpponentAbandon)
        {
            PlayerAbandonTryInfo = (PlayerAbandonTryInfo == null & forceOpponentAbandon) ? new Pair<string, int>(playerId, roundTimeMs) : null;

            var tryAbandonGamePayload = new TryAbandonGamePayload(GameRoomId, CurrentPlayedRoundNum, playerId, roundTimeMs);
            var tryAbandonGameMessage = new Message(MessageType.TryAbandonGame, PlayerId, tryAbandonGamePayload);
            AddMessageToQueue(tryAbandonGameMessage);
        }

        /// <summary>
        /// Replays the stored abandon; it needs PlayerAbandonTryInfo to be set.
        /// </summary>
        protected void TryAbandonGameDelayed()
        {
            TryAbandonGame(PlayerAbandonTryInfo.first, PlayerAbandonTryInfo.second, true);
        }

        /// <summary>
        /// Requests undoing the previous round; the server's CancelPreviousRound reply drives the
        /// local rollback.
        /// </summary>
        public void CancelPreviousRound()
        {
            var roundNumPayload = new RoundNumPayload(GameRoomId, CurrentPlayedRoundNum);
            var cancelPreviousRoundMessage = new Message(MessageType.CancelPreviousRound, PlayerId, roundNumPayload);
            AddMessageToQueue(cancelPreviousRoundMessage);
        }

        /// <summary>
        /// During a replay, highlights the replayed round's player; otherwise highlights the player
        /// on turn.
        /// </summary>
        public bool ShouldHighlightPlayer(string playerId, int replayRoundNum = 0)
        {
            if (replayRoundNum > 0)
                return GetPlayerAtRound(replayRoundNum).Equals(playerId);
            else
                return IsTurnToPlay(playerId);
        }

        /// <summary>
        /// Only players who finished the game compete. The seed int.MinValue keeps Max from
        /// throwing on an empty set. Every player tied on the best truncated score is a winner, so
        /// ties give several ids. Before the game ends the list is empty.
        /// </summary>
        public List<string> GetWinnerPlayersIds()
        {
            var winnersIds = new List<string>();

            if (IsGameEnded)
            {
                var bestScore = int.MinValue;
                Logger.TryLogLockInfo("c - PersistentGamePlayersInfos 4", true);
                lock (PersistentGamePlayersInfos)
                {
                    Logger.TryLogLockInfo("c - PersistentGamePlayersInfos 4", false);
                    bestScore = (from player in PersistentGamePlayersInfos.Values
                                 where player.PlayerGameState == PlayerGameState.ENDED_GAME
                                 select (int)GetScore(player.Id)
                        ).Concat(new[] { bestScore }).Max();

                    winnersIds.AddRange(from player in PersistentGamePlayersInfos.Values
                                        where player.PlayerGameState == PlayerGameState.ENDED_GAME
                                        where bestScore == (int)GetScore(player.Id)
                                        select player.Id);
                }
                Logger.TryLogLockInfo("c - PersistentGamePlayersInfos 4", Logger.LockState.RELEASED);
            }

            return winnersIds;
        }

        /// <summary>
        /// Sends the refusal of a new game.
        /// </summary>
        public void DeclineNewGame()
        {
            var declineCancelOrNewGamePayload = new DeclineCancelAdjournOrNewGamePayload(GameRoomId, PlayerId);
            var declineCancelOrNewGameMessage = new Message(MessageType.DeclineNewGame, PlayerId, declineCancelOrNewGamePayload);
            AddMessageToQueue(declineCancelOrNewGameMessage);
        }

        /// <summary>
        /// Sends acceptance of a new game for this room.
        /// </summary>
        public void AcceptNewGame()
        {
            var gameRoomPayload = GameRoomIdPayload.Build(GameRoomId);
            var acceptNewGameMessage = new Message(MessageType.AcceptNewGame, PlayerId, gameRoomPayload);
            AddMessageToQueue(acceptNewGameMessage);
        }

        public void DeclineCancelGame()
        {
            var declineCancelOrNewGamePayload = new DeclineCancelAdjournOrNewGamePayload(GameRoomId, PlayerId);
            var declineCancelOrNewGameMessage = new Message(MessageType.DeclineCancelGame, PlayerId, declineCancelOrNewGamePayload);
            AddMessageToQueue(declineCancelOrNewGameMessage);
        }

        public void AcceptCancelGame()
        {
            var gameRoomPayload = GameRoomIdPayload.Build(GameRoomId);
            var acceptCancelGameMessage = new Message(MessageType.AcceptCancelGame, PlayerId, gameRoomPayload);
            AddMessageToQueue(acceptCancelGameMessage);
        }

        public void DeclineAdjournGame()
        {
            var declineCancelOrNewGamePayload = new DeclineCancelAdjournOrNewGamePayload(GameRoomId, PlayerId);
            var declineCancelOrNewGameMessage = new Message(MessageType.DeclineAdjournGame, PlayerId, declineCancelOrNewGamePayload);
            AddMessageToQueue(declineCancelOrNewGameMessage);
        }

        public void AcceptAdjournGame()
        {
            var gameRoomPayload = GameRoomIdPayload.Build(GameRoomId);
            var acceptAdjournGameMessage = new Message(MessageType.AcceptAdjournGame, PlayerId, gameRoomPayload);
            AddMessageToQueue(acceptAdjournGameMessage);
        }

        /// <summary>
        /// With exactly one player disconnected (asserted), forces that player to abandon. The
        /// forced flag means one retry is stored, as described for TryAbandonGame.
        /// </summary>
        public void ForceEndGameAfterDisconnection(int roundTimeMs)
        {
            AssertTool.AssertIsTrue(DisconnectedPlayersId.Count == 1);
            TryAbandonGame(DisconnectedPlayersId[0], roundTimeMs, true);
        }

        /// <summary>
        /// Clears the chosen starting player when the dialog no longer lists them.
        /// </summary>
        public void SomePlayerCantStartAnymore()
        {
            if (StartingPlayerId != null && !ChooseStartPlayerDialog.GetPotentialStartingPlayersList.Contains(StartingPlayerId))
            {
                StartingPlayerId = null;
            }
        }

        /// <summary>
        /// Asks for either the top ranking or the player's own ranking.
        /// </summary>
        public override void RetrieveRanking(bool topRanking)
        {
            var retrieveRankingPayload = new RetrieveRankingPayload(topRanking);
            var retrieveRankingMessage = new Message(MessageType.RetrieveRanking, PlayerId, retrieveRankingPayload);
            AddMessageToQueue(retrieveRankingMessage);
        }

        public void ChooseDelayedGameOpponent(string opponentId)
        {
            var opponentPayload = PlayerIdPayload.Build(opponentId);
            var opponentMessage = new Message(MessageType.ChooseDgOpponent, PlayerId, opponentPayload);
            AddMessageToQueue(opponentMessage);
        }

        /// <summary>
        /// Sends the matchmaking search with the chosen type and the game settings taken from the
        /// matchmaking settings.
        /// </summary>
        public void TryFindMatchmakingGame(MatchmakingGameType gameType, MatchmakingGameSettings gameSettings)
        {
            var findMatchmakingGamePayload = new FindMatchmakingGamePayload(gameType, gameSettings.GameSettings, gameSettings.IsJokerGame, gameSettings.OdsNum, gameSettings.Settings);
            var findMatchmakingGameMessage = new Message(MessageType.FindMatchmakingGame, PlayerId, findMatchmakingGamePayload);
            AddMessageToQueue(findMatchmakingGameMessage);
        }

        /// <summary>
        /// Refusing and accepting both carry the match id and the inviter's id.
        /// </summary>
        public void DeclineDgInvitation(int matchId, string inviterPlayerId)
        {
            var dgPayload = new MatchIdAndPlayerIdPayload(matchId, inviterPlayerId);
            var dgMessage = new Message(MessageType.DeclineDgInvitation, PlayerId, dgPayload);
            AddMessageToQueue(dgMessage);
        }

        public void AcceptDgInvitation(int matchId, string inviterPlayerId)
        {
            var dgPayload = new MatchIdAndPlayerIdPayload(matchId, inviterPlayerId);
            var dgMessage = new Message(MessageType.AcceptDgInvitation, PlayerId, dgPayload);
            AddMessageToQueue(dgMessage);
        }

        /// <summary>
        /// Turns off matchmaking on the current settings object, then requests a delayed game with
        /// the same settings that invites every other player of this game. The new game is started
        /// locally afterwards.
        /// </summary>
        public void RestartNewDg()
        {
            ((ClassicDgSettings)Settings).IsMatchmaking = false;
            var playersToInviteIds = PersistentGamePlayersInfos.Values.Where(playerInfo => !playerInfo.Id.Equals(Id)).Select(playerInfo => playerInfo.Player);
            AskCreateRoom(null, GameSettings, IsJokerGame, null, null, OdsNum, VocLevel, Settings, playersToInviteIds, 0, true);
            NewGameStarting();
        }

        /// <summary>
        /// In an open delayed game (asserted) the opponent to force out is the player on turn, sent
        /// with their play-order index.
        /// </summary>
        public void MakeOpponentAbandonGame()
        {
            AssertTool.AssertIsTrue(IsDelayedGame);
            AssertTool.AssertNotNull(MatchId);
            var forfeitingPlayerId = PlayerTurn;
            MakeOpponentAbandonGame(MatchId.Value, forfeitingPlayerId, GetPlayerTurnIndex(forfeitingPlayerId));
        }

        public void MakeOpponentAbandonGame(int matchId, string forfeitingPlayerId, int forfeitingPlayerIndex)
        {
            var abandonGamePayload = new MatchIdPlayerIdAndIndexPayload(matchId, forfeitingPlayerId, forfeitingPlayerIndex);
            var abandonGameMessage = new Message(MessageType.MakeOpponentAbandon, PlayerId, abandonGamePayload);
            AddMessageToQueue(abandonGameMessage);
        }

        /// <summary>
        /// The prefix is lowercased and stripped of diacritics before it is sent.
        /// </summary>
        public void SendPlayersListRequest(string startLetters)
        {
            var startLettersWithoutDiacritics = TextTool.RemoveDiacritics(startLetters.ToLower());
            var playersListRequestPayload = PlayersListRequestPayload.Build(startLettersWithoutDiacritics);
            var playersListRequestMessage = new Message(MessageType.PlayersListRequest, PlayerId, playersListRequestPayload);
            AddMessageToQueue(playersListRequestMessage);
        }

        #endregion

        /// <summary>
        /// Chooses whose letters are removed from the visible pull. During a replay of an ended
        /// game, players remove the replayed round's player and spectators remove the followed
        /// player. During a live replay, or for a live spectator, it is the followed player, or the
        /// player on turn when nobody is followed. A live player removes only their own rack.
        /// </summary>
        public IEnumerable<char> GetLettersPullLettersToRemoveFromPov(int replayRoundNum)
        {
            var lettersToRemove = new List<char>();

            foreach (var player in PersistentGamePlayersInfos.Values)
            {
                if (player.IsPlaying)
                {
                    var isPlayerLettersToComputeFlag = false;

                    var isFollowedSpecPlayer = IsSpectatingOrWaitingForNewGame && (SpecFollowedPlayerId == null || SpecFollowedPlayerId == player.Id);
                    if (IsGameEnded && replayRoundNum > 0)
                    {
                        // Show specific game state
                        if (IsSpectatingOrWaitingForNewGame)
                        {
                            // Spec followed player handLetters
                            if (isFollowedSpecPlayer)
                            {
                                isPlayerLettersToComputeFlag = true;
                            }
                        }
                        else
                        {
                            // Player handLetters at replayed round
                            if (GetRoundResult(replayRoundNum).PlayerId == player.Id)
                            {
                                isPlayerLettersToComputeFlag = true;
                            }
                        }
                    }
                    else
                    {
                        if (replayRoundNum > 0)
                        {
                            // followed spec player handLetters
                            if (isFollowedSpecPlayer)
                            {
                                isPlayerLettersToComputeFlag = true;
                            }
                        }
                        else
                        {
                            if (IsSpectatingOrWaitingForNewGame)
                            {
                                // SpecFollowedPlayerId || PlayerTurn players handLetters
                                if (isFollowedSpecPlayer)
                                {
                                    isPlayerLettersToComputeFlag = true;
                                }
                            }
                            else
                            {
                                // me
                                if (PlayerId.Equals(player.Id))
                                {
                                    isPlayerLettersToComputeFlag = true;
                                }
                            }
                        }
                    }

                    if (isPlayerLettersToComputeFlag)
                    {
                        // Replays take the rack at that round, with a new HandLetters from
                        // PulledLettersNumber as the fallback. Otherwise the current rack is used.
                        var playerHandLetters = replayRoundNum > 0 ? TryGetHandLettersAtRoundNum(player.Id, replayRoundNum, new HandLetters(GameSettings.PulledLettersNumber))
                                                                            : GetCurrentHandLetters(player.Id);
                        lettersToRemove.AddRange(playerHandLetters.GetEnumerableLetters);
                    }
                }
            }

            return lettersToRemove;
        }

        /// <summary>
        /// Changes the given rack in place, removing each used letter and then compacting the rest
        /// to the left.
        /// </summary>
        private static void RemoveUsedHandLetters(HandLetters handLetters, ClassicRoundResult roundResult)
        {
            foreach (var handLetter in roundResult.HandLettersUsed)
            {
                handLetters.Remove(handLetter);
            }
            handLetters.CompactToLeft();
        }

        /// <summary>
        /// Orders players by their position in the play order. The order is copied when the
        /// comparer is built, so later changes do not affect it. Players not in the order get
        /// IndexOf -1 and sort first.
        /// </summary>
        private class PlayersOrderComparer : IComparer<OnlinePlayer>
        {
            public PlayersOrderComparer(ConcurrentDictionary<int, string> playersOrder)
            {
                PlayersOrder = new List<string>();
                var playersOrderIndexes = playersOrder.Keys.ToList();
                playersOrderIndexes.Sort();
                foreach (var index in playersOrderIndexes)
                {
                    PlayersOrder.Add(playersOrder[index]);
                }
            }

            private List<string> PlayersOrder { get; }

            public int Compare(OnlinePlayer p1, OnlinePlayer p2)
            {
                return PlayersOrder.IndexOf(p1.Id).CompareTo(PlayersOrder.IndexOf(p2.Id));
            }
        }
    }
}
