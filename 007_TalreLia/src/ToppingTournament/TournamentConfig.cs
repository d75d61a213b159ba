using System.Collections.Generic;

namespace TalreLia.ToppingTournament
{
    /// <summary>
    /// Represents the configuration of a tournament
    /// </summary>
    public class TournamentConfig : BaseTournamentConfig
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="divisionConfigs">Games done at the tournament</param>
        /// <param name="players">All players using for this tournament (could be all players or imported ones)</param>
        /// <param name="tournamentGames">Configuration of each game</param>
        /// <param name="tournamentInfo">Additional information of the tournament</param>
        public TournamentConfig(List<DivisionConfig> divisionConfigs, List<TournamentPlayer> players, Dictionary<int, TournamentGame> tournamentGames, BaseTournamentInfo tournamentInfo) : base(divisionConfigs, tournamentGames, tournamentInfo)
        {
            // Stored as given; the list is not copied.
            Players = players;
        }

        /// <summary>
        /// Players using for this tournament (could be all players or imported ones)
        /// </summary>
        public List<TournamentPlayer> Players { get; }

        /// <summary>
        /// Configs built from this type are always offline, whatever players or games they hold.
        /// </summary>
        public override bool IsOnlineGame => false;
    }
}
