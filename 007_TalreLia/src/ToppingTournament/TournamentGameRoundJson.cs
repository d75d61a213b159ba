/*
 * Carries one round of a predefined game as read from JSON (the draw, the word, its position
 * reference and its points) and turns it into a DrivenGameRound on demand.
 */
using TalreLia.board;
using TalreLia.drivengame;
using Newtonsoft.Json;

namespace TalreLia.ToppingTournament
{
    [Serializable]
    public class TournamentGameRoundJson
    {
        public TournamentGameRoundJson(string tirage, string word, string position, int points)
        {
            Tirage = tirage;
            Word = word;
            Position = position;
            Points = points;
        }

        /// <summary>
        /// Tirage en cours.
        /// </summary>
        [JsonProperty("tirage")]
        public string Tirage { get; set; }

        /// <summary>
        /// Mot deviné
        /// </summary>
        [JsonProperty("mot")]
        public string Word { get; set; }

        /// <summary>
        /// Position
        /// </summary>
        [JsonProperty("ref")]
        public string Position { get; set; }

        /// <summary>
        /// Points gagné en fonction du mot.
        /// </summary>
        [JsonProperty("score")]
        public int Points { get; set; }

        /// <summary>
        /// The hand size is not part of the JSON, so the caller supplies it; each call builds a new
        /// DrivenGameRound.
        /// </summary>
        public DrivenGameRound GetDrivenGameRound(int maxHandLettersNumber) =>
            DrivenGameRound.BuildFromJson(Tirage, Word, Position, Points, maxHandLettersNumber);
    }
}
