/*
 * Contract for a game room: its id, name, visibility and fullness flags, the ids of players kept
 * for a persistent game, a concurrent map of current players, and operations for joining, leaving,
 * readiness, round progress, settings, team choice, spectating and chat. Every operation except
 * CanPlayerJoin takes the IServer as its first argument.
 */
using TalreLia.board;
using TalreLia.game;
using TalreLia.utils;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace TalreLia.connection.clientserver
{
    public interface IGameRoom
    {
        string RoomId { get; }
        string RoomName { get; }
        bool IsPublic { get; }
        bool IsDelayedGame { get; }
        bool IsRoomFullOfPlayers { get; }
        IEnumerable<string> PersistentGamePlayerIds { get; }
        /// <summary>
        /// A ConcurrentDictionary lets several threads read and update players without extra
        /// locking. It is keyed by string.
        /// </summary>
        ConcurrentDictionary<string, GameRoomPlayer> Players { get; }
        bool IsGameInProgressAndNotEnded { get; }
        bool IsRoomFullOfSpecs { get; }

        void TryUpdateTimeSettings(IServer server, string playerId, TimeSettings timeSettings, ChronoOptions chronoOptions);
        bool TryRemovePlayer(IServer server, OnlinePlayer onlinePlayer);
        bool IsStillPlayers(IServer server);
        void DeletingRoom(IServer server);
        /// <summary>
        /// handLetters is optional and defaults to null.
        /// </summary>
        void SetPlayerReadyToStartGame(IServer server, string playerId, HandLetters handLetters = null);
        void SetPlayerNotReadyToStartGame(IServer server, string playerId);
        /// <summary>
        /// roundNum gives the round being readied, and force defaults to false.
        /// </summary>
        void ReadyForNextRound(IServer server, string playerId, int roundNum, HandLetters chosenHandLetters, bool force = false);
        /// <summary>
        /// Returns a string rather than a bool. moveToCloneRoom defaults to false.
        /// </summary>
        string TryAddPlayer(IServer server, OnlinePlayer player, JoiningRoomPlayerState joiningRoomPlayerState, bool moveToCloneRoom = false);
        void PlayerEndedGame(IServer server, string playerId);
        void PlayerJoinTeam(IServer server, string playerId, string teamId);
        void TryUpdateGameSettings(IServer server, string playerId, GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel);
        void TryBroadcastSpecCurrentWordUpdate(IServer server, CurrentWordUpdatePayload currentWordUpdatePayload);
        void SpecNewBestWord(IServer server, BestWordPayload inBestWordUpdatePayload);
        void StartSpectate(IServer server, string playerId);
        void StopSpectate(IServer server, string playerId);
        void BroadcastTchatMessage(IServer server, TchatMessagePayload tchatMessagePayload);
        void TryUpdateSettings(IServer server, string playerId, OnlineGameSettings settings);
        bool CanPlayerJoin(string playerId);
        GameRoomTransfer CreateGameRoomTransfer(IServer server);
    }

    
}
