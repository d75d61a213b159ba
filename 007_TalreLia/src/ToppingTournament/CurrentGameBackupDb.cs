/*
 * Snapshot of a game in progress, stored in the SQLite table "sauvegarde_partie". The constructor
 * turns the board, hands, last move solutions and move history into JSON strings with
 * Newtonsoft.Json, and keeps the indexes and scores as plain ints. The constructor never sets Id,
 * so it stays 0, which equals ID_CONST_VALUE, and every snapshot built this way has the same
 * primary key.
 */
using SQLite;

using TalreLia.board;
using TalreLia.utils;

namespace TalreLia.ToppingTournament
{
	[Table("sauvegarde_partie")]
	public class CurrentGameBackupDb
    {
        public CurrentGameBackupDb(BoardLetters boardLetters, HandLetters lastMoveHandLetters, SolutionsList lastHistoryMoveSolutions, int lastHistoryMoveChosenWordIndex, 
			HandLetters handLetters, int maxScore, int roundsNumber, int playerScore, int playerWordIndex, IBaseMovesHistory movesHistoryJson)
		{
            // Default serializer settings are used, so reading a column back needs deserialization
            // into the same concrete type.
            BoardLettersJson = Newtonsoft.Json.JsonConvert.SerializeObject(boardLetters);
            LastMoveHandLettersJson = Newtonsoft.Json.JsonConvert.SerializeObject(lastMoveHandLetters);
            LastHistoryMoveSolutionsJson = Newtonsoft.Json.JsonConvert.SerializeObject(lastHistoryMoveSolutions);
			LastHistoryMoveChosenWordIndex = lastHistoryMoveChosenWordIndex;
            HandLettersJson = Newtonsoft.Json.JsonConvert.SerializeObject(handLetters);
			MaxScore = maxScore;
			RoundsNumber = roundsNumber;
			PlayerScore = playerScore;
			PlayerWordIndex = playerWordIndex;
            // The history is passed through an interface and serialized without type names (the
            // default), so reading it back needs the concrete type named explicitly.
            MovesHistoryJson = Newtonsoft.Json.JsonConvert.SerializeObject(movesHistoryJson);
        }

		/// <summary>
		/// Used by sqlite-net to build instances when it reads the table.
		/// </summary>
		public CurrentGameBackupDb() { }

        #region Getters/Setters ------------------
        public const int ID_CONST_VALUE = 0;

        [Column("id"), PrimaryKey]
		public int Id { get; set; }

        [Column("lettres_grille_json")]
        public string BoardLettersJson { get; set; }

        [Column("lettres_main_dernier_coup_json")]
        public string LastMoveHandLettersJson { get; set; }

        [Column("solutions_dernier_coup_json")]
        public string LastHistoryMoveSolutionsJson { get; set; }

		[Column("index_mot_choisi_dernier_coup")]
		public int LastHistoryMoveChosenWordIndex { get; set; }

        [Column("lettres_main_json")]
        public string HandLettersJson { get; set; }

		[Column("score_max")]
		public int MaxScore { get; set; }

		[Column("nombre_coups")]
		public int RoundsNumber { get; set; }

		[Column("score_joueur")]
		public int PlayerScore { get; set; }

		[Column("index_mot_joueur")]
		public int PlayerWordIndex { get; set; }

        [Column("historique_coups_json")]
        public string MovesHistoryJson { get; set; }
        #endregion Getters/Setters ------------------
    }
}
