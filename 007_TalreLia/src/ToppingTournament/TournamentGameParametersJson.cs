using Newtonsoft.Json;

namespace TalreLia.ToppingTournament
{
    /// <summary>
    /// Paramètres d'une partie duplicate
    /// </summary>
    [Serializable]
    public class TournamentGameParametersJson
    {
        /// <summary>
        /// The JSON names are what the server exchanges; flags such as joker and synchronized game
        /// travel as 0/1 ints rather than bools. The role defaults to "J" when the caller gives
        /// none.
        /// </summary>
        public TournamentGameParametersJson(int gameNumber, string dateTime, int isJoker, int maxPlayedLettersNumber, int pulledLettersNumber, int roundsNumber, int truncatedGameRoundsNumber, int totalScore, Dictionary<int, int> scrabbleBonusValues, int tournamentGameModeInt, int isSynchronizedGame, string synchronizedGameRole = "J")
        {
            GameNumber = gameNumber;
            DateTime = dateTime;
            IsJoker = isJoker;
            MaxPlayedLettersNumber = maxPlayedLettersNumber;
            PulledLettersNumber = pulledLettersNumber;
            RoundsNumber = roundsNumber;
            TruncatedGameRoundsNumber = truncatedGameRoundsNumber;
            TotalScore = totalScore;
            ScrabbleBonusValues = scrabbleBonusValues;
            TournamentGameModeInt = tournamentGameModeInt;
            IsSynchronizedGame = isSynchronizedGame;
            SynchronizedGameRoleValue = synchronizedGameRole;
        }

        /// <summary>
        /// Numéro de la partie.
        /// </summary>
        [JsonProperty("numero")]
        public int GameNumber { get; set; }

        /// <summary>
        /// Date et heure de la partie.
        /// </summary>
        [JsonProperty("horaire")]
        public string DateTime { get; set; }

        /// <summary>
        /// Partie avec joker ou non.
        /// </summary>
        [JsonProperty("joker")]
        public int IsJoker { get; set; }

        /// <summary>
        /// Nombre maximum de lettres à placer sur la grille par tour
        /// </summary>
        [JsonProperty("nb_jouees")]
        public int MaxPlayedLettersNumber { get; set; }

        /// <summary>
        /// Nombre de lettres tirées au début de chaque tours
        /// </summary>
        [JsonProperty("nb_tirees")]
        public int PulledLettersNumber { get; set; }

        /// <summary>
        /// Nombre de manches de la partie
        /// </summary>
        [JsonProperty("nb_coups")]
        public int RoundsNumber { get; set; }

        /// <summary>
        /// Nombre de manches de la partie sur lesquelles il s'agit de faire un top
        /// </summary>
        [JsonProperty("nb_coups_tronque")]
        public int TruncatedGameRoundsNumber { get; set; }

        /// <summary>
        /// Score maximum de la partie.
        /// </summary>
        [JsonProperty("top")]
        public int TotalScore { get; set; }

        /// <summary>
        /// Valeur des bonus pour les différentes longueurs de mot.
        /// </summary>
        [JsonProperty("primes")]
        public Dictionary<int, int> ScrabbleBonusValues { get; set; }

        /// <summary>
        /// Mode de la partie.
        /// </summary>
        [JsonProperty("mode_jeu")]
        public int TournamentGameModeInt { get; set; }

		[JsonProperty("partie_synchronisee")]
		public int IsSynchronizedGame { get; set; }

		[JsonProperty("role")]
		public string SynchronizedGameRoleValue { get; set; }

		/// <summary>
		/// Builds a fresh TournamentGameParameters on each read, so changes made to the returned
		/// object are not kept here. The mode int is cast unchecked, so an unknown value still
		/// yields an enum value. The role string goes through SynchronizedGameRoleHelper.Parse.
		/// </summary>
		[JsonIgnore]
		public TournamentGameParameters TournamentGameParameters =>
			new TournamentGameParameters(GameNumber, DateTime, RoundsNumber, MaxPlayedLettersNumber, PulledLettersNumber, IsJoker, TruncatedGameRoundsNumber, TotalScore, null, ScrabbleBonusValues, (TournamentGameMode)TournamentGameModeInt, IsSynchronizedGame, SynchronizedGameRoleHelper.Parse(SynchronizedGameRoleValue));

    }
}
