/*
 * A saved player's id and game state. The state can be set, while IsPlaying is read-only.
 */
using TalreLia.utils;

namespace TalreLia.connection.clientserver
{
    public interface IPersistentPlayerInfo
    {
        string Id { get; }

        PlayerGameState PlayerGameState { get; set; }

        bool IsPlaying { get; }
    }
}
