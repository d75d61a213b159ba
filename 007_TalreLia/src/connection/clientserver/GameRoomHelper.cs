/*
 * Finds the player flagged as room master by scanning the players; if several are flagged,
 * whichever the dictionary enumerates first wins, and none found throws.
 */
using System.Collections.Concurrent;

namespace TalreLia.connection.clientserver;

public static class GameRoomHelper
{
    public static string GetRoomMasterPlayerId(ConcurrentDictionary<string, GameRoomPlayer> gameRoomPlayers, string onlineMode)
    {
        foreach (var roomPlayer in gameRoomPlayers.Values)
        {
            if (roomPlayer.IsRoomMaster)
            {
                return roomPlayer.PlayerId;
            }
        }

        throw new Exception(onlineMode + " ERROR | Room should have one master");
    }
}
