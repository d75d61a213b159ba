/*
 * Turns an incoming message's JSON into the battle-specific payload object for its type; any type
 * not listed is left to the base helper. Several types share one payload class, e.g. TOP_FOUND and
 * TOP_NOT_FOUND both parse to WordFoundPayload, and GO_TO_NEXT_ROUND and GAME_ENDED both parse to
 * GoToNextBattleRoundPayload.
 */
using TalreLia.battle;
using TalreLia.game;

namespace TalreLia.connection.clientserver;

public class BattlePayloadHelper : PayloadHelper
{
    /// <summary>
    /// A type that is missing here but handled by the base still parses, only as the base payload
    /// class.
    /// </summary>
    public override Payload GetPayload(MessageType messageType, string payloadJson)
    {
        return messageType switch
        {
            MessageType.CREATE_ROOM => new CreateBattleRoomPayload(payloadJson),
            MessageType.JOIN_ROOM_SUCCESS => new JoinBattleRoomPayload(payloadJson),
            MessageType.SETTINGS => new BattleSettingsPayload(payloadJson),
            MessageType.TIME_SETTINGS => new BattleTimeSettingsPayload(payloadJson),
            MessageType.GAME_SETTINGS => new BattleGameSettingsPayload(payloadJson),
            MessageType.REQUEST_START_NEW_GAME or MessageType.PLAYER_REQUEST_GAME or MessageType.GENERATE_NEW_GAME => new GameRoomIdPayload(payloadJson),
            MessageType.START_GAME => new StartGamePayload(payloadJson),
            MessageType.TOP_FOUND or MessageType.TOP_NOT_FOUND => new WordFoundPayload(payloadJson),
            MessageType.TOP_FOUND_INFO or MessageType.TOP_NOT_FOUND_INFO => new WordFoundInfoPayload(payloadJson),
            MessageType.GO_TO_NEXT_ROUND or MessageType.GAME_ENDED => new GoToNextBattleRoundPayload(payloadJson),
            MessageType.SPEC_PENALTY_TRIGGERED => new PenaltyTriggeredPayload(payloadJson),
            MessageType.SPEC_BEST_WORD_UPDATE => new BestTimedWordPayload(payloadJson),
            MessageType.ACCEPT_SPECTATE => new BattleSpecPlayersInfoPayload(payloadJson),
            _ => base.GetPayload(messageType, payloadJson)
        };
    }
}
