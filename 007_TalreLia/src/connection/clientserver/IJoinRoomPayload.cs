/*
 * Adds to the room's players and id what a joining client reads: room name, game, chrono and
 * vocabulary settings, joker and ods values, current round number and asked future state.
 */
using TalreLia.game;
using TalreLia.utils;

namespace TalreLia.connection.clientserver
{
    public interface IJoinRoomPayload : IRoomPlayersPayload
    {
        string GameRoomName { get; }
        
        
        GameSettings GameSettings { get; }
        ChronoOptions ChronoOptions { get; }
        bool IsJokerGame { get; }
        int OdsNum { get; }
        VocLevel VocLevel { get; }
        int CurrentGameRoundNum { get; }

        AskingOnlineGameFutureState AskingGameFutureState { get; }
        
    }
}
