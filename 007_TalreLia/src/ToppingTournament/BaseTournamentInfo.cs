/*
 * Holds a tournament's settings in memory and maps them to and from the SQLite table "tournoi".
 * The Build factories make info objects, one of them first parsing yyyy-MM-dd date strings.
 * BaseTournamentInfoDb copies an info object into column form, with empty strings for missing
 * dates and the vocabulary level as an int. Its TournamentInfo method goes back through the string
 * Build and restores a level of 0 as ADULT.
 */
using SQLite;
using System;

using DateTools = TalreLia.tools.DateTools;
using VocLevel = TalreLia.utils.VocLevel;

namespace TalreLia.ToppingTournament
{
    public class BaseTournamentInfo
    {
        /// <summary>
        /// Used to parse the date strings in Build; the row class writes dates with the same
        /// pattern as a literal, so the two must stay in step.
        /// </summary>
        protected const string DATE_PATTERN = "yyyy-MM-dd";

		/// <summary>
		/// Protected, so code outside the class hierarchy gets instances only through the Build
		/// factories.
		/// </summary>
		protected BaseTournamentInfo(int publicId, string internalId, string name, DateTime? startDate, DateTime? endDate, int odsVersion, VocLevel vocLevel, bool isPauseAuthorized, bool isRoundSkipAuthorized,
							   bool isInternetConnectionRequired, bool sendRoundResultsAtEachRound, bool isSynchronizedGame)
		{
			PublicId = publicId;
			InternalId = internalId;
			Name = name;
			StartDate = startDate;
			EndDate = endDate;
			OdsVersion = odsVersion;
			VocLevel = vocLevel;
			IsPauseAuthorized = isPauseAuthorized;
            IsRoundSkipAuthorized = isRoundSkipAuthorized;
			IsInternetConnectionRequired = isInternetConnectionRequired;
			SendRoundResultsAtEachRound = sendRoundResultsAtEachRound;
			IsSynchronizedGame = isSynchronizedGame;
		}

		#region Getters/Setters ------------------------
		public int PublicId { get; set; }

        public string InternalId { get; set; }

        public string Name { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int OdsVersion { get; set; }

        public VocLevel VocLevel { get; set; }

        public bool IsPauseAuthorized { get; set; }

        public bool IsRoundSkipAuthorized { get; set; }

        public bool IsInternetConnectionRequired { get; set; }

        public bool SendRoundResultsAtEachRound { get; set; }

        public bool IsSynchronizedGame { get; set; }
        #endregion Getters/Setters ------------------------

        #region Static constructor methods ------------------------

        //Note : les dates sont facultatives, sauf dans le cas d'une demande pour la classée
        public static BaseTournamentInfo Build(int publicId, string internalId, string name, string startDateStr, string endDateStr, int odsVersion, VocLevel vocLevel, bool isPauseAuthorized, bool isRoundSkipAuthorized,
							bool isInternetConnectionRequired, bool sendRoundResultsAtEachRound, bool isSynchronizedGame, bool failIfNoDate)
        {
			// A null or empty string gives a null date without parsing, unless failIfNoDate is
			// set; then the string is always handed to DateTools.ConvertToDateTime, even when
			// empty, and what happens then depends on that method.
			DateTime? startDate = failIfNoDate || !string.IsNullOrEmpty(startDateStr) ? DateTools.ConvertToDateTime(startDateStr, DATE_PATTERN) : null;
			DateTime? endDate = failIfNoDate || !string.IsNullOrEmpty(endDateStr) ? DateTools.ConvertToDateTime(endDateStr, DATE_PATTERN) : null;

			// The string overload only converts the dates; all other values pass through unchanged
			// to the DateTime overload.
			return Build(publicId, internalId, name, startDate, endDate, odsVersion, vocLevel, isPauseAuthorized, isRoundSkipAuthorized, isInternetConnectionRequired, sendRoundResultsAtEachRound, isSynchronizedGame);
		}

		public static BaseTournamentInfo Build(int publicId, string internalId, string name, DateTime? startDate, DateTime? endDate, int odsVersion, VocLevel vocLevel, bool isPauseAuthorized, bool isRoundSkipAuthorized,
							   bool isInternetConnectionRequired, bool sendRoundResultsAtEachRound, bool isSynchronizedGame)
        {
			return new BaseTournamentInfo(publicId, internalId, name, startDate, endDate, odsVersion, vocLevel, isPauseAuthorized, isRoundSkipAuthorized, isInternetConnectionRequired,
										  sendRoundResultsAtEachRound, isSynchronizedGame);
		}
        #endregion Static constructor methods ------------------------

		/// <summary>
		/// Virtual, so a subclass can return a row type holding its extra columns.
		/// </summary>
		public virtual BaseTournamentInfoDb CreateDb()
		{
            return new BaseTournamentInfoDb(this);
        }
    }

	/// <summary>
	/// The class maps to the table "tournoi" and each property to the column named in its
	/// attribute.
	/// </summary>
	[Table("tournoi")]
	public class BaseTournamentInfoDb
	{
        /// <summary>
        /// sqlite-net creates rows through a parameterless constructor when it reads the table.
        /// </summary>
        public BaseTournamentInfoDb() { }

        public BaseTournamentInfoDb(BaseTournamentInfo tournamentInfo)
        {
            PublicId = tournamentInfo.PublicId;
            InternalId = tournamentInfo.InternalId;
            Name = tournamentInfo.Name;
            // A missing date is stored as an empty string, which Build turns back into null unless
            // failIfNoDate is set.
            StartDateTime = tournamentInfo.StartDate == null ? "" : DateTools.DateToString(tournamentInfo.StartDate.Value, "yyyy-MM-dd");
            EndDateTime = tournamentInfo.EndDate == null ? "" : DateTools.DateToString(tournamentInfo.EndDate.Value, "yyyy-MM-dd");
            OdsVersion = tournamentInfo.OdsVersion;
            // The enum is stored as its underlying integer; GetVocLevel casts it back when
            // reading.
            VocLevel = (int)tournamentInfo.VocLevel;
            IsPauseAuthorized = tournamentInfo.IsPauseAuthorized;
            IsRoundSkipAuthorized = tournamentInfo.IsRoundSkipAuthorized;
            IsInternetConnectionRequired = tournamentInfo.IsInternetConnectionRequired;
            SendRoundResultsAtEachRound = tournamentInfo.SendRoundResultsAtEachRound;
            IsSynchronizedGame = tournamentInfo.IsSynchronizedGame;
        }

        #region Getters/Setters ------------------
        [Column("id")]
		public int PublicId { get; set; }

		[Column("id_interne")]
		public string InternalId { get; set; }

		[Column("nom")]
		public string Name { get; set; }

		[Column("date_debut")]
		public string StartDateTime { get; set; }

		[Column("date_fin")]
		public string EndDateTime { get; set; }

		[Column("ODS")]
		public int OdsVersion { get; set; }

		/// <summary>
		/// The initializer takes effect only with the parameterless constructor; the copying
		/// constructor overwrites it with the info object's level.
		/// </summary>
		[Column("vocabulaire")]
		public int VocLevel { get; set; } = 3;

		[Column("pause_autorisee")]
		public bool IsPauseAuthorized { get; set; } = true;

		[Column("passer_le_tour_autorise")]
		public bool IsRoundSkipAuthorized { get; set; } = true;

		[Column("connexion_internet_requise")]
		public bool IsInternetConnectionRequired { get; set; }

		[Column("envoyer_resultats_tour")]
		public bool SendRoundResultsAtEachRound { get; set; }

		[Column("partie_synchronisee")]
		public bool IsSynchronizedGame { get; set; }
        #endregion Getters/Setters ------------------

		/// <summary>
		/// failIfNoDate is passed through unchanged to Build, so the caller decides whether empty
		/// date columns are parsed or left null.
		/// </summary>
		public virtual BaseTournamentInfo TournamentInfo(bool failIfNoDate)
		{
			return BaseTournamentInfo.Build(PublicId, InternalId, Name, StartDateTime, EndDateTime, OdsVersion, GetVocLevel(), IsPauseAuthorized, IsRoundSkipAuthorized,
						 IsInternetConnectionRequired, SendRoundResultsAtEachRound, IsSynchronizedGame, failIfNoDate);
		}

		protected VocLevel GetVocLevel()
		{
			// A stored 0 counts as unset and becomes ADULT; any other integer is cast as it is,
			// even one that matches no VocLevel member.
			return VocLevel != 0 ? (VocLevel)VocLevel : utils.VocLevel.ADULT;
		}
	}
}
