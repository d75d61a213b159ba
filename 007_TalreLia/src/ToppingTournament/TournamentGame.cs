/*
 * Pairs a DrivenGame holding the game's rounds with its parameters, forwarding settings, joker,
 * truncation, mode, synchronization and per-division round time. TournamentDataHandler reads all
 * per-game values through this class.
 */
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.utils;

namespace TalreLia.ToppingTournament;

public class TournamentGame {

    public TournamentGame(DrivenGame drivenGame, TournamentGameParameters tournamentGameParameters) {
        DrivenGame = drivenGame;
        TournamentGameParameters = tournamentGameParameters;
    }
    
    // Variables
    public DrivenGame DrivenGame { get; set; }
    /// <summary>
    /// Kept private so callers get only the forwarded values, not the whole parameters object.
    /// </summary>
    private TournamentGameParameters TournamentGameParameters { get; }
    
    // Game info
    public GameSettings GameSettings => TournamentGameParameters.GameSettings;
    public bool IsJokerGame => TournamentGameParameters.IsJokerGame;
    public int TruncatedGameRoundsNumber => TournamentGameParameters.TruncatedGameRoundsNumber;
    public TournamentGameMode TournamentGameMode => TournamentGameParameters.TournamentGameMode;
    public bool IsSynchronizedGame => TournamentGameParameters.IsSynchronizedGame;
    public SynchronizedGameRole SynchronizedGameRole => TournamentGameParameters.SynchronizedGameRole;

    // Methods
    public int GetRoundTime(int currentDivision) {
        // Returns -1 when the parameters hold no per-division table; callers then use the
        // division's default time.
        return TournamentGameParameters.GetRoundTime(currentDivision);
    }

}
