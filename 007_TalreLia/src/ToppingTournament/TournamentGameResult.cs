/*
 * Holds the outcome of one tournament game: fixed settings and times copied at construction,
 * counters and scores that stay settable, and two figures derived on each read from the player
 * score and the top.
 */
using TalreLia.game;
using TalreLia.utils;

namespace TalreLia.ToppingTournament
{
    /// <summary>
    /// Résultat d'une partie de tournoi talreLia
    /// </summary>
    public abstract class TournamentGameResult
    {
        /// <summary>
        /// Only the pulled-letter count, the max played letters and the bonus values are copied out
        /// of gameSettings; the settings object itself is not kept.
        /// </summary>
        public TournamentGameResult(int gameNumber, int roundsNumber, int playedRoundsNumber, int playerScore, int totalGameScore, GameSettings gameSettings, bool isJokerGame, DateTime? gameStartTime, DateTime gameEndTime, Dictionary<int, TournamentGameRoundResultJson> tournamentGameRoundResultJsons)
        {
            GameNumber = gameNumber;
            RoundsNumber = roundsNumber;
            PlayedRoundsNumber = playedRoundsNumber;
            PlayerScore = playerScore;
            TotalGameScore = totalGameScore;
            PulledLettersNumber = gameSettings.PulledLettersNumber;
            MaxPlayedLettersMaxNumber = gameSettings.MaxPlayedLettersNumber;
            ScrabbleBonusValues = gameSettings.ScrabbleBonusValues;
            IsJokerGame = isJokerGame;
            GameStartTime = gameStartTime;
            GameEndTime = gameEndTime;
            TournamentGameRoundResultJsons = tournamentGameRoundResultJsons;
        }

        public bool IsJokerGame { get; }
        public int PulledLettersNumber { get; }
        public int MaxPlayedLettersMaxNumber { get; }
        public ScrabbleBonusValues ScrabbleBonusValues { get; }
        public DateTime? GameStartTime { get; }
        public DateTime GameEndTime { get; }
        public int PlayedRoundsNumber { get; set; }
        public Dictionary<int, TournamentGameRoundResultJson> TournamentGameRoundResultJsons { get; set; }
        public int GameNumber { get; set; }
        public int RoundsNumber { get; set; }
        public int TotalGameScore { get; set; }
        public int PlayerScore { get; set; }

        /// <summary>
        /// Zero or negative whenever the player is at or below the top: 850 against a top of 900
        /// gives -50.
        /// </summary>
        public int Negative => PlayerScore - TotalGameScore;

        /// <summary>
        /// Uses double division, so a top of zero gives NaN or infinity instead of throwing; 850 of
        /// 900 gives 94.44...
        /// </summary>
        public double ScorePercent => (double)PlayerScore / (double)TotalGameScore * 100.0;
    }
}
