/*
 * Exposes a classic room's connection type, room id, player ids and bot ids to code that holds
 * only the interface.
 */
using System.Collections.Generic;
using TalreLia.connection.clientserver;

namespace Classic.connection
{
    public interface IClassicBaseGameRoom : IGameRoom
    {
        public string ConnectionType { get; }
        public string RoomId { get; }
        public List<string> RoomPlayerIds { get; }
        public List<string> BotPlayerIds { get; }
    }
}
