using TalreLia.board;
using TalreLia.drivengame;
using TalreLia.utils;
using TalreLia.tools;
using System.Globalization;
using Newtonsoft.Json;

namespace TalreLia.ToppingTournament
{
    /// <summary>
    /// Résultat d'une manche d'une tournoi talreLia
    /// </summary>
    [Serializable]
    public class TournamentGameRoundResultJson
    {
        /// <summary>
        /// Needed by Newtonsoft.Json to deserialize.
        /// </summary>
        public TournamentGameRoundResultJson()
        {
        }

        /// <summary>
        /// Topping round: BestWord must not be null. With no user word, the played fields become ""
        /// and 0, so the negative equals minus the top, e.g. 0 - 40 = -40. Invalid words are never
        /// recorded for this kind of round.
        /// </summary>
        public TournamentGameRoundResultJson(ToppingStoredMoveResult moveResult)
        {
            NewWord playedWord = moveResult.UserWord;
            Tirage = moveResult.GetHandLettersText(false, 0).ToString();
            TopWord = moveResult.BestWord.Word;
            TopWordScore = moveResult.BestWord.Points;
            TopWordPosition = moveResult.BestWord.StartingSquare.ToString();
            PlayedWord = playedWord?.Word ?? "";
            PlayedWordScore = moveResult.UserWord?.Points ?? 0;
            PlayedWordPosition = playedWord?.StartingSquare.ToString() ?? "";
            RoundStartTime = DateTools.DateToString(moveResult.RoundStartTime, "yyyy-MM-ddTHH:mm:ssK");
            RoundEndTime = DateTools.DateToString(moveResult.RoundEndTime, "yyyy-MM-ddTHH:mm:ssK");
            RoundTimeSec = (moveResult.SpentTimeMs / 1000.0).ToString("0.00", CultureInfo.InvariantCulture);
            // A negative of zero means the top was found. It goes below zero otherwise.
            Negative = PlayedWordScore - TopWordScore;
            InvalidWords = null;
            PenaltiesTimeSecDetail = moveResult.PenaltiesTimeSecDetail;
            PenaltiesTotalTimeSec = DatabaseTool.GetTotalValuesAmount(PenaltiesTimeSecDetail);
            PenaltiesNumberDetail = moveResult.PenaltiesNumberDetail;
            PenaltiesTotalNumber = DatabaseTool.GetTotalValuesAmount(PenaltiesNumberDetail);
        }

        /// <summary>
        /// Free-training round: the shown word and position fall back to the invalid word. The
        /// score comes only from the valid word, so an invalid play scores 0. Penalty fields stay
        /// unset.
        /// </summary>
        public TournamentGameRoundResultJson(StoredMoveResult moveResult)
        {
            NewWord playedWord = GetPlayedWord(moveResult);
            Tirage = moveResult.GetHandLettersText(false, 0).ToString();
            TopWord = moveResult.BestWord.Word;
            TopWordScore = moveResult.BestWord.Points;
            TopWordPosition = moveResult.BestWord.StartingSquare.ToString();
            PlayedWord = playedWord?.Word ?? "";
            PlayedWordScore = moveResult.UserWord?.Points ?? 0;
            PlayedWordPosition = playedWord?.StartingSquare.ToString() ?? "";
            RoundStartTime = DateTools.DateToString(moveResult.RoundStartTime, "yyyy-MM-ddTHH:mm:ssK");
            RoundEndTime = DateTools.DateToString(moveResult.RoundEndTime, "yyyy-MM-ddTHH:mm:ssK");
            RoundTimeSec = (moveResult.SpentTimeMs / 1000.0).ToString("0.00", CultureInfo.InvariantCulture);
            Negative = PlayedWordScore - TopWordScore;
            InvalidWords = GetInvalidWords(moveResult);
        }

        /// <summary>
        /// An empty list is stored as null, so the JSON holds null rather than [].
        /// </summary>
        private static List<string> GetInvalidWords(StoredMoveResult moveResult)
        {
            return moveResult.InvalidWords == null || !moveResult.InvalidWords.Any()
                ? null
                : new List<string>(moveResult.InvalidWords);
        }

        private static NewWord GetPlayedWord(StoredMoveResult moveResult)
        {
            return moveResult.UserWord ?? moveResult.InvalidUserWord;
        }

        /// <summary>
        /// Tirage en cours
        /// </summary>
        [JsonProperty("tirage")]
        public string Tirage { get; set; }

        /// <summary>
        /// Meilleur mot
        /// </summary>
        [JsonProperty("mot")]
        public string TopWord { get; set; }

        /// <summary>
        /// Score du meilleur mot
        /// </summary>
        [JsonProperty("top")]
        public int TopWordScore { get; set; }

        /// <summary>
        /// Emplacement du meilleur mot
        /// </summary>
        [JsonProperty("ref")]
        public string TopWordPosition { get; set; }

        /// <summary>
        /// Mot deviné
        /// </summary>
        [JsonProperty("mot_joue")]
        public string PlayedWord { get; set; }

        /// <summary>
        /// Score du mot deviné
        /// </summary>
        [JsonProperty("score_joue")]
        public int PlayedWordScore { get; set; }

        /// <summary>
        /// Emplacement du mot deviné
        /// </summary>
        [JsonProperty("ref_joue")]
        public string PlayedWordPosition { get; set; }

        /// <summary>
        /// Date et heure de début du coup
        /// </summary>
        [JsonProperty("heure_debut")]
        public string RoundStartTime { get; set; }

        /// <summary>
        /// Date et heure de fin du coup
        /// </summary>
        [JsonProperty("heure_fin")]
        public string RoundEndTime { get; set; }

        /// <summary>
        /// Temps passé pour faire le coup
        /// </summary>
        [JsonProperty("temps")]
        public string RoundTimeSec { get; set; }

        /// <summary>
        /// Score négatif total
        /// </summary>
        [JsonProperty("negatif")]
        public int Negative { get; set; }

        /// <summary>
        /// Mots invalides saisis
        /// </summary>
        [JsonProperty("mots_invalides")]
        public List<string> InvalidWords { get; set; }

        /// <summary>
        /// Détail des pénalités en montant de temps par type
        /// </summary>
        [JsonProperty("detail_montant_penalites")]
        public Dictionary<string, int> PenaltiesTimeSecDetail{ get;  set; }

        /// <summary>
        /// Montant total des pénalités en montant de temps sur la manche
        /// </summary>
        [JsonProperty("montant_penalites")]
        public int PenaltiesTotalTimeSec { get; set; }

        /// <summary>
        /// Détail du nombre de pénalités par type
        /// </summary>
        [JsonProperty("detail_nb_penalites")]
        public Dictionary<string, int> PenaltiesNumberDetail { get; set; }

        /// <summary>
        /// Nombre total de pénalités sur la manche
        /// </summary>
        [JsonProperty("nb_penalites")]
        public int PenaltiesTotalNumber { get; set; }
    }
}
