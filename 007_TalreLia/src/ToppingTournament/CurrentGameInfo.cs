/*
 * Keeps the remaining round time and the game start time, and writes both to the session database
 * each time either property setter changes a value. CurrentGameInfoDb is the row form in table
 * "partie_en_cours", with the start time stored as a formatted string, empty when absent. Its
 * CurrentGameInfo property rebuilds the in-memory object through the constructor that does not
 * write.
 */
using SQLite;
using System;

using DateTools = TalreLia.tools.DateTools;

namespace TalreLia.ToppingTournament
{
    public class CurrentGameInfo
    {
        private int currentRemainingRoundTimeSec;
        private DateTime? currentGameStartTime;

        #region Getters/Setters ----------------------------

        public int CurrentRemainingRoundTimeSec
		{
			get => currentRemainingRoundTimeSec;
			set
			{
				// Assigning the value already held does not write to the database; only a real
				// change does.
				if (currentRemainingRoundTimeSec != value)
				{
					currentRemainingRoundTimeSec = value;

					UpdateDatabase();
				}
			}
		}

		public DateTime? CurrentGameStartTime
		{
			get => currentGameStartTime;
			set
			{
				if (currentGameStartTime != value)
				{
					currentGameStartTime = value;

					UpdateDatabase();
				}
			}
		}
        #endregion Getters/Setters ----------------------------

        public CurrentGameInfo()
		{
			// The table must exist before the next line, which goes through the property setter:
			// -1 differs from the field's initial 0, so a row is written at once.
			TournamentDataHandler.TournamentSessionDatabase.CreateTable<CurrentGameInfoDb>();
			CurrentRemainingRoundTimeSec = -1;
			// Assigning the field instead of the property avoids a second database write, since
			// the value is already null.
			currentGameStartTime = null;
		}

		public CurrentGameInfo(int currentRemainingRoundTimeSec, DateTime? currentGameStartTime)
        {
			// Assigns the fields directly so that rebuilding from a stored row writes nothing
			// back.
			this.currentRemainingRoundTimeSec = currentRemainingRoundTimeSec;
			this.currentGameStartTime = currentGameStartTime;
        }

        private void UpdateDatabase()
        {
            // The row's Id stays 0, so each write replaces the same single row instead of adding
            // another.
            CurrentGameInfoDb currentGameInfoDb = new CurrentGameInfoDb(CurrentRemainingRoundTimeSec, CurrentGameStartTime);
			TournamentDataHandler.TournamentSessionDatabase.InsertOrReplace(currentGameInfoDb);
		}
	}

	[Table("partie_en_cours")]
	public class CurrentGameInfoDb
    {
		const int ID_CONST_VALUE = 0;

		public CurrentGameInfoDb() { }

		public CurrentGameInfoDb(int currentRemainingTimeSec, DateTime? gameStartTime)
		{
			CurrentRemainingTimeSec = currentRemainingTimeSec;
			GameStartTime = gameStartTime == null ? "" : DateTools.DateToString(gameStartTime.Value, "yyyy-MM-ddTHH:mm:ssK");
        }

        #region Getters/Setters -------------
        [Column("id"), PrimaryKey]
        public int Id { get; set; }

		[Column("secondes_restantes")]
		public int CurrentRemainingTimeSec { get; set; }

        [Column("heure_debut")]
		public string GameStartTime { get; set; }

		/// <summary>
		/// An empty string means no start time and gives null; any other string is parsed with the
		/// pattern used when writing.
		/// </summary>
		public CurrentGameInfo CurrentGameInfo => new(CurrentRemainingTimeSec, GameStartTime.Length > 0 ? DateTools.ConvertToDateTime(GameStartTime, "yyyy-MM-ddTHH:mm:ssK") : null);
        #endregion Getters/Setters -------------

    }
}
