/*
 * Routes battle-mode client messages by message id to per-room game logic. A room-creation message
 * builds a PlayerState for the sender and registers a new BattleGameRoom with that player as
 * creator. Most other messages parse a typed payload, find the room of the named player through
 * WithRoomOfPlayerId and hand the values to a room method. Ids with no case here are passed to
 * ForwardMessageToPlayers unchanged. Time-settings messages come in through a separate override
 * and are applied to the sender's room.
 */
using TalreLia.battle;
using TalreLia.utils;
using System.Diagnostics;
using System.Net.Sockets;
using TalreLia.connection.discovery.message;

namespace TalreLia.connection.clientserver;

public class BattleServer : BaseServer<BattleGameRoom, BattleSettings, TalreLia.game.DuplicateTimeSettings,  
    BattleRoundPlayerInfo, BattleRoundResult, 
    BattleSpecPlayerInfo, BestTimedWordPayload, CreateBattleRoomPayload, 
    BattleSettingsPayload, BattleGameSettingsPayload>
{
    /// <summary>
    /// Each case parses its own payload type, so the payload layout must match the message id.
    /// </summary>
    protected override void MessageReceived(Socket srcSocket, Message message)
    {
        var messageId = message.MessageId;

        switch (messageId)
        {
            case MessageCode.CREATE_ROOM_BATTLE:
            {
                var (pseudo, playerId, appVersion, threadId) = message.ParseGetPayload<CreateBattleRoomPayload>();
                
                // The PlayerState is given a sender built for this player id, which lets the
                // player's join be reported later.
                var playerState = new PlayerState(server, pseudo, playerId, CreateHasJoinedMessageSender(server, playerId),
                    appVersion, threadId);
                Debug.WriteLine($"Player {pseudo} has" +
                                $" created room {playerState.RoomId}");
                
                var gameRoom = new BattleGameRoom();
                // The creator is added before the room goes into GameRoomList, so the room is
                // never listed without its creator.
                gameRoom.AddAndSetIfCreator(playerState);

                
                GameRoomList.Add(gameRoom);
                break;
            }
                
            case MessageCode.PLAYER_IS_READY_FOR_NEXT_ROUND:
            {
                var (playerId, _) = message.ParsePayload<PlayerIsReadyForNextRoundPayload>();
                // This case uses the one-argument callback, because only the room is needed and
                // not the server.
                WithRoomOfPlayerId(playerId, room => room.PlayerIsReadyForNextRound(playerId));
                break;
            }
            
            case MessageCode.PLAYER_REQUEST_GAME:
            {
                var(playerId, _) = message.ParsePayload<PlayerRequestGamePayload>();
                WithRoomOfPlayerId(playerId, (server, room) => room.PlayerRequestGame(server, playerId));
                break;
            }
            
            case MessageCode.REQUEST_NEW_GAME_BATTLE:
            {
                var (playerId, _) = message.ParsePayload<RequestNewGameMessagePayload>();
                WithRoomOfPlayerId(playerId, (server, room) => room.TryRequestStartNewGame(server, playerId));
                break;
            }
            case MessageCode.PENALTY_SENT:
            {
                var (playerId, roomId) = message.ParsePayload<PlayerPenaltyPayload>();
                WithRoomOfPlayerId(playerId, (server, room) =>
                {
                    // The sender gets a resync payload listing only its own id, while the
                    // broadcast below goes to the other players in the room and marks the penalty
                    // as Sent.
                    server.SendMessage(playerId, new PenaltyResyncPayload(new[] {playerId}));
                    
                    room.BroadcastNewMessageToExceptSender(playerId,
                        new PenaltyTriggeredPayload(playerId, BattlePenaltyState.Sent));
                });
                break;
            }
            case MessageCode.TRIGGER_PENALTY:
            {
                // The round number is passed on so the room can match the penalty to a round.
                var (playerId, roundNum, _) = message.ParsePayload<TriggerPenaltyPayload>();
                WithRoomOfPlayerId(playerId, (server, room) => room.TriggerPenalty(server, playerId, roundNum));
                break;
            }
            case MessageCode.TOP_NOT_FOUND:
            {
                var payload = message.ParsePayload<TopNotFoundPayload>();
                // The word and its found time in milliseconds go to the room together with the
                // round number.
                WithRoomOfPlayerId(payload.PlayerId, (server, room) => room.TopNotFound(server, payload.PlayerId, payload.RoundNum, payload.Word, payload.FoundTimeMs) );
                break;
            }
            
            case MessageCode.WORD_FOUND:
            {
                var payload = message.ParsePayload<TopFoundPayload>();
                WithRoomOfPlayerId(payload.PlayerId, (server, room) => room.TopFound(server, payload.PlayerId, payload.RoundNum, payload.Word, payload.FoundTimeMs) );
                break;
            }
            
            // Ids with no battle-specific handling are relayed to players without being parsed.
            default: {
                ForwardMessageToPlayers(message);
                break;
            }
        }
    }

    protected override void TimeSettingsReceived(Message message)
    {
        var payload = message.ParsePayload<BattleTimeSettingsPayload>();
        // The room is looked up by the message's sender id, not by an id inside the payload.
        WithRoomOfPlayerId(message.SenderId, (server, angryGangRoom) =>
        {
            angryGangRoom.TryUpdateTimeSettings(server, message.SenderId, payload.TimeSettings, payload.ChronoOptions);
        });
    }
}
