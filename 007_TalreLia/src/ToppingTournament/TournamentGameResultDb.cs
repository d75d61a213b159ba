using TalreLia.tools;
using Newtonsoft.Json;
using SQLite;

namespace TalreLia.ToppingTournament
{
    /// <summary>
    /// Résultat d'une partie de tournoi talreLia stocké en base
    /// </summary>
    [Table("resultats")]
    public class TournamentGameResultDb
    {
        /// <summary>
        /// Only the game number stays in clear text. Every other field is stored inside the JSON
        /// string, encrypted when cipherResults is true.
        /// </summary>
        public TournamentGameResultDb(TournamentGameResult gameResult, bool cipherResults)
        {
            GameNumber = gameResult.GameNumber;
            string jsonRepresentation = JsonConvert.SerializeObject(TournamentGameResultJson.FromGameResult(gameResult));
            CipheredJson = cipherResults ? CipheringTool.CipherFromUniqueId(jsonRepresentation) : jsonRepresentation;
        }

        /// <summary>
        /// Parameterless constructor used by SQLite-net to materialize rows.
        /// </summary>
        public TournamentGameResultDb()
        {
        }

        /// <summary>
        /// Numéro de la partie
        /// </summary>
        [Column("numero")]
        public int GameNumber { get; set; }

        /// <summary>
        /// Résultats au format json, éventuellement chiffrés avec l'identifiant unique de l'appareil
        /// </summary>
        [Column("resultat")]
        public string CipheredJson { get; set; }

        /// <summary>
        /// isCiphered must match how the row was written. A failed decryption returns null rather
        /// than throwing, so callers can mark the load as failed.
        /// </summary>
        public TournamentGameResultJson ResultJson(bool isCiphered)
        {
            string jsonRepresentation;
            if (isCiphered)
            {
                jsonRepresentation = CipheringTool.Decrypt(CipheredJson);
                if (jsonRepresentation == null)
                    return null;
            }
            else
            {
                jsonRepresentation = CipheredJson;
            }

            return JsonConvert.DeserializeObject<TournamentGameResultJson>(jsonRepresentation);
        }
    }
}
