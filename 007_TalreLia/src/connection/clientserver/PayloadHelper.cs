/*
 * Turns a received message's type and JSON text into the matching payload object. Load forwards to
 * GetPayload, which is virtual so a subclass can extend or replace the mapping. GetPayload is one
 * switch in which each listed message type builds one payload class from the JSON. Several types
 * share a class when they carry the same fields, such as the many room notices that need only a
 * room id. An unlisted type is accepted only when it comes with no JSON.
 */
using Microsoft.Maui.Graphics;
using Newtonsoft.Json.Linq;
using TalreLia.battle;
using TalreLia.game;
using TalreLia.utils;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class PayloadHelper
{
    /// <summary>
    /// Entry point for callers; because GetPayload is virtual, any overriding mapping applies here
    /// too.
    /// </summary>
    public Payload Load(MessageType messageType, string payloadJson)
    {
        return GetPayload(messageType, payloadJson);
    }

    /// <summary>
    /// Returns null only for an unlisted type with null JSON. Each listed type builds a payload
    /// whose constructor parses payloadJson, so listed types expect JSON text. For example,
    /// TRIGGER_PENALTY with {"game_room_id":"r1","round_num":3} gives a RoundNumPayload with
    /// GameRoomId "r1" and RoundNum 3.
    /// </summary>
    public virtual Payload GetPayload(MessageType messageType, string payloadJson)
    {
        switch (messageType)
        {
            // Common
            case MessageType.KEEP_ALIVE:
                return new LatencyPayload(payloadJson);
            case MessageType.TRY_CONNECT_AS_PLAYER:
            case MessageType.FORCE_CONNECT_AS_PLAYER:
                // Both connect attempts carry only an app version.
                return new OnlineModeVersionPayload(payloadJson);
            case MessageType.WRONG_ONLINE_MODE_VERSION:
                return new WrongVersionPayload(payloadJson);
            // Game room
            case MessageType.SOME_PLAYER_JOINED_ROOM:
                return new RoomPlayerPayload(payloadJson);
            case MessageType.SOME_PLAYER_LEFT_ROOM:
                return new PlayerLeftRoomPayload(payloadJson);
            case MessageType.PLAYERS_STATE:
            case MessageType.TEAMS_UPDATED:
                // Both messages carry a room's full players list.
                return new RoomPlayersPayload(payloadJson);
            case MessageType.CHOOSE_COLOR:
                return new ColorPayload(payloadJson);
            case MessageType.READY_FOR_NEXT_ROUND:
            case MessageType.TRIGGER_PENALTY:
                // Both carry just the room id and round number.
                return new RoundNumPayload(payloadJson);
            case MessageType.GAME_DATA:
                return new GameDataPayload(payloadJson);
            case MessageType.PLAYER_READY_TO_START_GAME:
            case MessageType.PLAYER_NOT_READY_TO_START_GAME:
            case MessageType.LEAVE_GAME_ROOM:
            case MessageType.PLAYER_ENDED_GAME:
            case MessageType.START_SPECTATE:
            case MessageType.STOP_SPECTATE:
            case MessageType.NEW_GAME_STARTING:
            case MessageType.ROOM_LEFT:
            case MessageType.ONLINE_SETTINGS_CANT_BE_UPDATED:
            case MessageType.TIME_SETTINGS_CANT_BE_UPDATED:
            case MessageType.GAME_SETTINGS_CANT_BE_UPDATED:
            case MessageType.TEAMS_CANT_BE_UPDATED:
                // These notices carry nothing but the room id, so GameRoomIdPayload covers all of
                // them.
                return new GameRoomIdPayload(payloadJson);
            case MessageType.TRY_JOIN_ROOM:
                return new TryJoinRoomPayload(payloadJson);
            case MessageType.JOIN_TEAM:
                return new TeamPayload(payloadJson);
            // Online_player
            case MessageType.ACCEPT_INVITATION:
            case MessageType.NEW_CLIENT_CONNECTED:
            case MessageType.INVITATION_DECLINED:
            case MessageType.INVITE_TO_PLAY:
                return new OnlinePlayerPayload(payloadJson);
            case MessageType.DECLINE_INVITATION:
            case MessageType.CLIENT_DISCONNECTED:
                // Shares PlayerIdPayload with ALREADY_CONNECTED_PLAYER, PLAYER_CONNECTION_KO and
                // INVITATION_SENT in the server group below.
                return new PlayerIdPayload(payloadJson);

            // Server
            case MessageType.PLAYER_CONNECTION_OK:
                return new OnlinePlayersPayload(payloadJson);
            case MessageType.MAINTENANCE:
                return new MaintenanceStateChangePayload(payloadJson);
            case MessageType.ALREADY_CONNECTED_PLAYER:
            case MessageType.PLAYER_CONNECTION_KO:
            case MessageType.INVITATION_SENT:
                return new PlayerIdPayload(payloadJson);
            case MessageType.NOT_WHITELISTED_PLAYER:
                return new NotWhitelistedPlayerPayload(payloadJson);
            case MessageType.INVITATION_FAILED:
            case MessageType.INVITATION_CANT_BE_ACCEPTED:
                return new PlayerErrorMessagePayload(payloadJson);
            case MessageType.ROOMS_LIST:
                return new RoomsListPayload(payloadJson);
            case MessageType.ROOM_PLAYER_INFOS_LIST:
                return new RoomPlayerInfosPayload(payloadJson);
            // Errors
            case MessageType.ROOM_CREATION_FAILED:
            case MessageType.ROOM_CANT_BE_JOINED:
            case MessageType.JOIN_BACKUP_GAME_FAILED:
            case MessageType.BACKUP_GAME_PROBLEM:
                return new ErrorMessagePayload(payloadJson);
            case MessageType.SPEC_CURRENT_WORD_UPDATE:
                return new CurrentWordUpdatePayload(payloadJson);
            case MessageType.TCHAT_MESSAGE:
                return new TchatMessagePayload(payloadJson);
            case MessageType.UPDATE_PERSISTENT_PLAYERS_INFOS:
                return new PersistentGamePlayersInfosPayload(payloadJson);
            default:
                // An unlisted type must come with null JSON; any JSON text for it throws instead
                // of being dropped.
                if (payloadJson != null)
                {
                    throw new System.Exception("Payload should be instantiated");
                }

                break;
        }

        // Reached only from the default branch with null JSON.
        return null;
    }
}
