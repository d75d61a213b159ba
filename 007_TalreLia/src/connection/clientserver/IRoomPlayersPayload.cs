/*
 * A payload that carries a room's id and its list of players.
 */
using System.Collections.Generic;

namespace TalreLia.connection.clientserver
{
    public interface IRoomPlayersPayload
    {
        List<GameRoomPlayer> RoomPlayers { get; }
        string GameRoomId { get; }
    }
}
