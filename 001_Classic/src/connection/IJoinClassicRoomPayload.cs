/*
 * Declares the data a client reads when joining a classic room. It covers the settings, starting
 * player, play order and current turn, each player's remaining time and the elapsed round and
 * reconnection-wait times. It also carries hand letters, round results, persistent player and
 * spectator info, and flags for ended, delayed, adjourned or moved-to-clone games.
 */
using TalreLia.connection.clientserver;
using System.Collections.Generic;

namespace Classic.connection
{
    public interface IJoinClassicRoomPayload : IJoinRoomPayload, IRoomPlayersPayload
    {
        /// <summary>
        /// This id is nullable, unlike the room's int MatchId, so a payload may carry no match id.
        /// </summary>
        int? MatchId { get; }

        ClassicBaseSettings GetClassicSettings<Cs>() where Cs : ClassicBaseSettings;

        string StartingPlayerId { get; }

        List<string> PlayersPlayOrder { get; }

        Dictionary<string, int> PlayersLeftTimeMs { get; }

        int? RoundSpentTimeMs { get; }
        int? WaitReconnectionSpentTimeMs { get; }
        bool IsGameEnded { get; }
        string PlayerTurn { get; }

        IEnumerable<string> WaitForPlayersNextRoundReadyIds { get; }

        /// <summary>
        /// The caller passes the game settings' pulled-letters count to build each hand.
        /// </summary>
        Dictionary<string, TalreLia.board.HandLetters> GetPlayersHandLetters(int gameSettingsPulledLettersNumber);

        IEnumerable<PersistentPlayerInfo<ClassicOnlinePlayer>> GetPersistentGamePlayersInfos();

        List<ClassicRoundResult> GetRoundResults();

        bool IsDelayedGame { get; }

        game.ClassicTimeSettings ClassicTimeSettings { get; }

        IEnumerable<KeyValuePair<string, ClassicSpecPlayerInfo>> GetSpecPlayersInfo();

        bool GetAdditionalMinuteCurrentlyTriggered();

        bool GetIsGameAdjourned();
        bool GetMovedToCloneRoom();
    }
}
