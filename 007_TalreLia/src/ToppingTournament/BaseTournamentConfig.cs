/*
 * Bundles a tournament's division settings, its games keyed by game number and its general info,
 * and hands each out on request. Games are looked up by key in the dictionary, while divisions are
 * looked up by a one-based number in a zero-based list.
 */
using System.Collections.Generic;

using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.ToppingTournament
{
    public class BaseTournamentConfig
    {
        public BaseTournamentConfig(List<DivisionConfig> divisionConfigs, Dictionary<int, TournamentGame> tournamentGames, BaseTournamentInfo tournamentInfo)
        {
            DivisionConfigs = divisionConfigs;
            TournamentGames = tournamentGames;
            TournamentInfo = tournamentInfo;
        }

        #region Getters/Setters ---------------------------------
        private List<DivisionConfig> DivisionConfigs { get; }

        public Dictionary<int, TournamentGame> TournamentGames { get; }

        public BaseTournamentInfo TournamentInfo { get; }

        public virtual bool IsOnlineGame => true;
        #endregion Getters/Setters ---------------------------------

        /// <summary>
        /// Gets a game for the specified game number
        /// </summary>
        /// <param name="gameNum">The game number</param>
        /// <returns>The game corresponding to the specific number</returns>
        public TournamentGame GetCurrentTournamentGame(int gameNum)
        {
            // Lookup is by key, not by position, so a gameNum with no stored game throws
            // KeyNotFoundException.
            return TournamentGames[gameNum];
        }

        public DivisionConfig GetDivisionConfig(int divisionNumber)
        {
            // divisionNumber is one-based: division 1 reads index 0, and 0 or a number above the
            // list count throws ArgumentOutOfRangeException.
            return DivisionConfigs[divisionNumber - 1];
        }
    }
}
