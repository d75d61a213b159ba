/*
 * Read-only view of a player and their room, with playing, visibility and fullness flags and a
 * CanReconnect test for an id.
 */
namespace TalreLia.connection.clientserver
{
    public interface IRoomPlayerInfo
    {

        IOnlinePlayer GetPlayer { get; }

        string RoomId { get; }

        string RoomName { get; }

        bool IsPlayingGame { get; }

        bool IsInRoom { get; }

        bool IsRoomPublic { get; }

        bool IsRoomFullOfPlayers { get; }

        bool IsRoomFullOfSpecs { get; }

        bool IsRoomFull { get; }

        bool IsJoinableOrInvitable { get; }

        bool CanReconnect(string playerId);

    }
}
