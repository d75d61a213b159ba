/*
 * Flattens a tournament game result into a JSON-serializable record and rebuilds a result from it.
 * FromGameResult reads a TournamentGameResult, taking timing, penalties and missed tops when it is
 * a ToppingTournamentGameResult and neutral values otherwise. The constructor then derives the
 * penalty totals and formats the percentage. GetGameResult reverses the trip, using the
 * IsDuplicateTournament flag to pick the concrete result type and restoring the player score from
 * the top and the negative. Times use the same yyyy-MM-ddTHH:mm:ssK pattern both ways, and
 * decimals use the invariant culture, so the text parses the same on any device locale.
 */
using TalreLia.board;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.utils;
using TalreLia.tools;
using System.Globalization;
using Newtonsoft.Json;

namespace TalreLia.ToppingTournament
{
    /// <summary>
    /// Résultat d'une partie de tournoi talreLia stocké en json dans un fichier à envoyer éventuellement au serveur
    /// </summary>
    [Serializable]
    public class TournamentGameResultJson
    {
        /// <summary>
        /// JsonConvert uses this parameterless constructor when it deserializes a stored record,
        /// and the setters then fill every mapped property.
        /// </summary>
        public TournamentGameResultJson() {}

        /// <summary>
        /// Times and durations arrive as already-formatted strings, while the penalty totals are
        /// not parameters at all: each is derived from its detail dictionary, so a total always
        /// comes from the same dictionary it is stored beside.
        /// </summary>
        public TournamentGameResultJson(int isDuplicateTournament, int isJokerGame, int pulledLettersNumber,
            int maxPlayedLettersNumber, Dictionary<int, int> scrabbleBonusValues, string gameStartTime,
            string gameEndTime, int playedRoundsNumber, Dictionary<string, int> penaltiesTotalNumberDetail,
            Dictionary<string, int> penaltiesTotalTimeSecDetail, Dictionary<int, TournamentGameRoundResultJson> tournamentGameRoundResultJsons, int roundsNumber, int totalGameScore, string totalTimeSec,
            int missedTopsNumber, string averageTimeSec, int negative, double scorePercent)
        {
            IsDuplicateTournament = isDuplicateTournament;
            IsJokerGame = isJokerGame;
            PulledLettersNumber = pulledLettersNumber;
            MaxPlayedLettersNumber = maxPlayedLettersNumber;
            ScrabbleBonusValues = scrabbleBonusValues;
            GameStartTime = gameStartTime;
            GameEndTime = gameEndTime;
            PlayedRoundsNumber = playedRoundsNumber;
            PenaltiesTotalNumberDetail = penaltiesTotalNumberDetail;
            PenaltiesTotalNumber = DatabaseTool.GetTotalValuesAmount(PenaltiesTotalNumberDetail);
            PenaltiesTotalTimeSecDetail = penaltiesTotalTimeSecDetail;
            PenaltiesTotalTimeSec = DatabaseTool.GetTotalValuesAmount(PenaltiesTotalTimeSecDetail);
            TournamentGameRoundResultJsons = tournamentGameRoundResultJsons;
            RoundsNumber = roundsNumber;
            TotalGameScore = totalGameScore;
            TotalTimeSec = totalTimeSec;
            MissedTopsNumber = missedTopsNumber;
            AverageTimeSec = averageTimeSec;
            Negative = negative;
            // Two decimals with the invariant culture, so 94.4444 is stored as "94.44" with a dot
            // on every device locale.
            ScorePercent = scorePercent.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Tournoi duplicate
        /// </summary>
        [JsonProperty("is_duplicate_tournament")]
        public int IsDuplicateTournament { get; set; }

        /// <summary>
        /// Partie avec joker ou non
        /// </summary>
        [JsonProperty("joker")]
        public int IsJokerGame { get; set; }

        /// <summary>
        /// Nombre de lettres tirées par tour
        /// </summary>
        [JsonProperty("nb_tirees")]
        public int PulledLettersNumber { get; set; }

        /// <summary>
        /// Nombre maximum de lettres placées par tour
        /// </summary>
        [JsonProperty("nb_jouees")]
        public int MaxPlayedLettersNumber { get; set; }

        /// <summary>
        /// Valeurs des bonus pour les mots de 1-5-6-7-8
        /// </summary>
        [JsonProperty("primes")]
        public Dictionary<int, int> ScrabbleBonusValues { get; set; }

        /// <summary>
        /// Heure de lancement de la partie
        /// </summary>
        [JsonProperty("heure_debut")]
        public string GameStartTime { get; set; }

        /// <summary>
        /// Heure de fin de partie, calculée automatiquement dès le stockage des résultats
        /// </summary>
        [JsonProperty("heure_fin")]
        public string GameEndTime { get; set; }

        /// <summary>
        /// Nombre de manches jouées
        /// </summary>
        [JsonProperty("nb_coups_joues")]
        public int PlayedRoundsNumber { get; set; }

        /// <summary>
        /// Détail du nombre de pénalités
        /// </summary>
        [JsonProperty("detail_nb_penalites")]
        public Dictionary<string, int> PenaltiesTotalNumberDetail { get; set; }

        /// <summary>
        /// Nombre total de pénalités
        /// </summary>
        [JsonProperty("nb_penalites")]
        public int PenaltiesTotalNumber { get; set; }

        /// <summary>
        /// Détail du montant des pénalités
        /// </summary>
        [JsonProperty("detail_montant_penalites")]
        public Dictionary<string, int> PenaltiesTotalTimeSecDetail { get; set; }

        /// <summary>
        /// Montant total des pénalités
        /// </summary>
        [JsonProperty("montant_penalites")]
        public int PenaltiesTotalTimeSec { get; set; }

        /// <summary>
        /// Résultat de chaque manche, réellement jouées
        /// </summary>
        [JsonProperty("coups")]
        public Dictionary<int, TournamentGameRoundResultJson> TournamentGameRoundResultJsons { get; set; }

        /// <summary>
        /// Nombre de manches total de la partie
        /// </summary>
        [JsonProperty("nb_coups")]
        public int RoundsNumber { get; set; }

        /// <summary>
        /// Score total de la partie
        /// </summary>
        [JsonProperty("top")]
        public int TotalGameScore { get; set; }

        /// <summary>
        /// Temps total passé 
        /// </summary>
        [JsonProperty("temps_total")]
        public string TotalTimeSec { get; set; }

        /// <summary>
        /// Nombre de tops ratés
        /// </summary>
        [JsonProperty("nb_coups_rates")]
        public int MissedTopsNumber { get; set; }

        /// <summary>
        /// Temps moyen par manche
        /// </summary>
        [JsonProperty("temps_moyen")]
        public string AverageTimeSec { get; set; }

        /// <summary>
        /// Score négatif
        /// </summary>
        [JsonProperty("negatif")]
        public int Negative { get; set; }

        /// <summary>
        /// Score en pourcentage du top
        /// </summary>
        [JsonProperty("pourcentage")]
        public string ScorePercent { get; set; }

        /// <summary>
        /// The record holds no game number, so the caller supplies it; TournamentGameResults passes
        /// the number kept in the database row beside this JSON.
        /// </summary>
        public TournamentGameResult GetGameResult(int gameNumber)
        {
            // FromGameResult writes 1 for any result that is not a ToppingTournamentGameResult, so
            // 1 rebuilds a FreeTrainingTournamentGameResult and any other value a topping result.
            // The player score is restored as TotalGameScore + Negative, e.g. 900 + -50 = 850.
            // Total time goes back from seconds text to whole milliseconds through float, so
            // precision under 10 ms is lost: 12347 ms stored as "12.35" comes back as 12350.
            return IsDuplicateTournament == 1
                ? new FreeTrainingTournamentGameResult(gameNumber, RoundsNumber, PlayedRoundsNumber, TotalGameScore + Negative,
                    TotalGameScore, new GameSettings(PulledLettersNumber, MaxPlayedLettersNumber, TalreLia.utils.ScrabbleBonusValues.BuildFromSimplifiedValues(ScrabbleBonusValues)),
                    IsJokerGame == 1, DateTools.ConvertToDateTime(GameStartTime, "yyyy-MM-ddTHH:mm:ssK"),
                    DateTools.ConvertToDateTime(GameEndTime, "yyyy-MM-ddTHH:mm:ssK"),
                   TournamentGameRoundResultJsons)
                : new ToppingTournamentGameResult(gameNumber,
                    (int)(float.Parse(TotalTimeSec, CultureInfo.InvariantCulture) * 1000), RoundsNumber,
                    PlayedRoundsNumber, MissedTopsNumber, TotalGameScore + Negative, TotalGameScore,
                    new GameSettings(PulledLettersNumber, MaxPlayedLettersNumber, TalreLia.utils.ScrabbleBonusValues.BuildFromSimplifiedValues(ScrabbleBonusValues)),
                    IsJokerGame == 1, DateTools.ConvertToDateTime(GameStartTime, "yyyy-MM-ddTHH:mm:ssK"),
                    DateTools.ConvertToDateTime(GameEndTime, "yyyy-MM-ddTHH:mm:ssK"),
                   PenaltiesTotalNumberDetail, PenaltiesTotalTimeSecDetail, TournamentGameRoundResultJsons);
        }

        /// <summary>
        /// The as-cast yields null for every result that is not a topping one, and that null
        /// selects each fallback below.
        /// </summary>
        public static TournamentGameResultJson FromGameResult(TournamentGameResult gameResult)
        {
            ToppingTournamentGameResult toppingTournamentGameResult = gameResult as ToppingTournamentGameResult;

            // Free training is written as IsDuplicateTournament = 1, the value GetGameResult tests
            // for when reading back.
            bool isFreeTraining = toppingTournamentGameResult == null;
            // Milliseconds become seconds with two decimals, e.g. 12347 ms gives "12.35"; results
            // without timing write "0.00" for both total and average.
            string totalTimeSec = (toppingTournamentGameResult == null ? (double)0 : toppingTournamentGameResult.TotalTimeMs / 1000.0).ToString("0.00", CultureInfo.InvariantCulture);
            string averageTimeSec = (toppingTournamentGameResult == null ? 0.0 : toppingTournamentGameResult.AverageTimeMs / 1000.0).ToString("0.00", CultureInfo.InvariantCulture);
            // Results without penalties get new empty dictionaries rather than null, so the JSON
            // always carries both detail objects and the constructor derives its totals from them.
            Dictionary<string, int> penaltiesTotalNumberDetail =
               toppingTournamentGameResult == null ? new Dictionary<string, int>() : toppingTournamentGameResult.PenaltiesTotalNumberDetail;
            Dictionary<string, int> penaltiesTotalTimeSecDetail =
               toppingTournamentGameResult == null ? new Dictionary<string, int>() : toppingTournamentGameResult.PenaltiesTotalTimeSecDetail;
            // Null-conditional access gives zero missed tops for free-training results.
            int missedTopsNumber = toppingTournamentGameResult?.MissedTopsNumber ?? 0;
            // The bonus values are reduced to the simplified dictionary for the game's max played
            // letters, which GetGameResult expands again. A missing start time is written as an
            // empty string, while the end time is always written.
            return new TournamentGameResultJson(
                isFreeTraining ? 1 : 0,
                gameResult.IsJokerGame ? 1 : 0,
                gameResult.PulledLettersNumber,
                gameResult.MaxPlayedLettersMaxNumber,
                gameResult.ScrabbleBonusValues.GetSimplifiedValues(gameResult.MaxPlayedLettersMaxNumber),
                gameResult.GameStartTime.HasValue ? DateTools.DateToString(gameResult.GameStartTime.Value, "yyyy-MM-ddTHH:mm:ssK") : "",
                DateTools.DateToString(gameResult.GameEndTime, "yyyy-MM-ddTHH:mm:ssK"),
                gameResult.PlayedRoundsNumber,
                penaltiesTotalNumberDetail,
                penaltiesTotalTimeSecDetail,
               gameResult.TournamentGameRoundResultJsons,
               gameResult.RoundsNumber,
                   gameResult.TotalGameScore,
                   totalTimeSec,
                   missedTopsNumber,
                   averageTimeSec,
                   gameResult.Negative,
                   gameResult.ScorePercent);
        }
    }

}
