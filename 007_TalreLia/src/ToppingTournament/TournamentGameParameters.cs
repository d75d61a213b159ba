/*
 * Holds the parameters of one tournament game as parsed from its stored JSON. The constructor
 * turns integer flags into booleans, builds GameSettings from letter counts and optional bonus
 * values, and keeps an optional round time for each division. Only part of the constructor's input
 * is kept; the rest is not stored.
 */
using Newtonsoft.Json;
using TalreLia.tools;
using TalreLia.game;
using TalreLia.utils;

namespace TalreLia.ToppingTournament;

public class TournamentGameParameters {
    
    // Constructor
    public TournamentGameParameters(int gameNumber, string dateTime, int roundsNumber, int maxPlayedLettersNumber,
                                    int pulledLettersNumber, int isJoker, int truncatedGameRoundsNumber,
                                    int totalScore, Dictionary<int, int>? roundTimeByDivision,
                                    Dictionary<int, int>? scrabbleBonusValues,
                                    TournamentGameMode tournamentGameMode, int isSynchronizedGame,
                                    SynchronizedGameRole synchronizedGameRole) {
        GameNumber = gameNumber;
        // Parses the date text with the same pattern the master table uses for its creation date.
        DateTime = ParseDateTime(dateTime);
        // Without simplified bonus values, the default bonus values for all cases are used.
        GameSettings = new GameSettings(pulledLettersNumber, maxPlayedLettersNumber,
                                        scrabbleBonusValues == null ? ScrabbleBonusValues.DefaultAllBonusValue : 
                                                            ScrabbleBonusValues.BuildFromSimplifiedValues(scrabbleBonusValues));
        // Only the value 1 means true; 0 or any other number means false, and the same rule
        // applies to the synchronized flag.
        IsJokerGame = isJoker == 1;
        TruncatedGameRoundsNumber = truncatedGameRoundsNumber;
        RoundTimeByDivision = roundTimeByDivision;
        TournamentGameMode = tournamentGameMode;
        IsSynchronizedGame = isSynchronizedGame == 1;
        SynchronizedGameRole = synchronizedGameRole;
    }
    
    // Variables
    private int GameNumber { get; }
    private DateTime DateTime { get; }
    private Dictionary<int, int>? RoundTimeByDivision { get; }
    public GameSettings GameSettings { get; }
    public bool IsJokerGame { get; }
    public int TruncatedGameRoundsNumber { get; }
    public TournamentGameMode TournamentGameMode { get; }
    public bool IsSynchronizedGame { get; }
    public SynchronizedGameRole SynchronizedGameRole { get; }
    
    // Private methods
    
    private static DateTime ParseDateTime(string dateTime) {
        return DateTools.ConvertToDateTime(dateTime, "yyyy-MM-ddTHH:mm:ssK");
    }

    // Methods
    public int GetRoundTime(int division) {
        // The -1 result applies when no per-division table was given; RoundTime in
        // TournamentDataHandler treats it as "use the division default".
        return RoundTimeByDivision?[division] ?? -1;
    }
}
