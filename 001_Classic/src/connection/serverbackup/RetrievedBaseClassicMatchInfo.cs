/*
 * Holds a match restored from a backup as read-only data. Live and delayed-game matches share this
 * code through generic parameters that pair each match-settings JSON type with its settings type.
 * Forfeit player, cancel requester and global game settings are computed from the stored players
 * and context on each access. The live-match subclass adds a tournament id; the delayed-game one
 * adds nothing.
 */
using TalreLia.connection.clientserver;
using Classic.game;
using TalreLia.connection.clientserver.serverbackup;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Classic.connection.serverbackup
{
    public abstract class RetrievedBaseClassicMatchInfo<Gsb, Msb, Cs> : IRetrievedBaseClassicMatchInfo
        where Gsb : GameSettingsInBackupJson
        where Msb : MatchBaseSettingsBackupJson<Cs>
        where Cs : ClassicBaseSettings
    {
        public RetrievedBaseClassicMatchInfo(DateTime startDate, DateTime? endDate, MatchState state, int matchId, DateTime? adjournmentDate, GameContextBackupJson gameContext, List<PlayerInfoInBackupJson> players, Msb matchSettings, Gsb gameSettingsBackup, List<int> scores)
        {
            StartDate = startDate;
            EndDate = endDate;
            State = state;
            MatchId = matchId;
            AdjournmentDate = adjournmentDate;
            GameContext = gameContext;
            Players = players;
            MatchSettings = matchSettings;
            GameSettingsBackup = gameSettingsBackup;
            Scores = scores;
        }

        public List<int> Scores { get; }

        public DateTime StartDate { get; }
        public DateTime? EndDate { get; }
        public MatchState State { get; }
        public int MatchId { get; }
        public DateTime? AdjournmentDate { get; }
        public GameContextBackupJson GameContext { get; }
        public List<PlayerInfoInBackupJson> Players { get; }
        public Msb MatchSettings { get; }
        public Gsb GameSettingsBackup { get; }
        /// <summary>
        /// Builds a new GlobalGameSettings from the stored game settings on every access.
        /// </summary>
        public GlobalGameSettings GlobalGameSettings => new GlobalGameSettings(GameSettingsBackup);

        public bool IsRanked => MatchSettings.IsRanked;

        public string ForfeitPlayerId
        {
            get
            {
                // The first player whose ForfeitRoundNum is positive, or null when none is. A
                // value of zero or less counts as no forfeit.
                return Players.Where(player => player.ForfeitRoundNum > 0).Select(player => player.Id).FirstOrDefault();
            }
        }

        /// <summary>
        /// Null without a game context or when the index is negative. Otherwise the index points
        /// into Players, so Players must keep the stored order; for example, index 1 gives the
        /// second player's id.
        /// </summary>
        public string PlayerIdAskingForCancel => GameContext == null ? null :
            GameContext.PlayerAskingForCancelIndex < 0 ? null : Players[GameContext.PlayerAskingForCancelIndex].Id;
    }

    public class RetrievedClassicMatchInfo<Gsb> : RetrievedBaseClassicMatchInfo<Gsb,
        MatchSettingsBackupJson, ClassicSettings>
        where Gsb : GameSettingsInBackupJson
    {
        /// <summary>
        /// Scores are optional; LocalServerBackup passes the stored CumulsList here.
        /// </summary>
        public RetrievedClassicMatchInfo(DateTime startDate, DateTime? endDate, MatchState state, int matchId,
            int? tournamentId, DateTime? adjournmentDate, GameContextBackupJson gameContext,
            List<PlayerInfoInBackupJson> players, MatchSettingsBackupJson matchSettings, Gsb gameSettingsBackup, List<int> scores=null) : base(startDate, endDate, state, matchId,
            adjournmentDate, gameContext, players, matchSettings, gameSettingsBackup, scores)
        {
            TournamentId = tournamentId;
        }

        public int? TournamentId { get; }
    }

    public class RetrievedDgClassicMatchInfo<Gsb> : RetrievedBaseClassicMatchInfo<Gsb,
        MatchDgSettingsBackupJson, ClassicDgSettings> where Gsb : GameSettingsInBackupJson
    {
        public RetrievedDgClassicMatchInfo(DateTime startDate, DateTime? endDate, MatchState state, int matchId,
           DateTime? adjournmentDate, GameContextBackupJson gameContext,
           List<PlayerInfoInBackupJson> players, MatchDgSettingsBackupJson matchSettings, Gsb gameSettingsBackup, List<int> scores = null) : base(startDate, endDate, state, matchId,
           adjournmentDate, gameContext, players, matchSettings, gameSettingsBackup, scores)
        {
        }
    }
}
