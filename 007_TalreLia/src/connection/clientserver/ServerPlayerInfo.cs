/*
 * Server-side record that links a player to their socket, with a settable last activity time and
 * two flags for subscriptions to list updates.
 */
using System.Net.Sockets;

namespace TalreLia.connection.clientserver
{
    public class ServerPlayerInfo<Op> where Op : OnlinePlayer
    {

        public ServerPlayerInfo(Op player, Socket socket)
        {
            Player = player;
            Socket = socket;
            // Only the rooms-list flag is set here. The other flag starts as false by default
            // anyway.
            IsSubscribedToRoomsListUpdate = false;
        }

        public Op Player { get; }

        public Socket Socket { get; }

        public long LastActivityTime { get; set; }

        public bool IsSubscribedToRoomsListUpdate { get; set; }

        public bool IsSubscribedToRoomPlayerInfosListUpdate { get; set; }

    }
}
