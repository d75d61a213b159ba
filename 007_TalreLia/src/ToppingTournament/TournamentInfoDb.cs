/*
 * Maps a tournament to a row of the tournoi table and back, storing the server-upload flag and the
 * center code and name beside the inherited columns.
 */
using TalreLia.tools;
using TalreLia.utils;
using SQLite;

namespace TalreLia.ToppingTournament
{
	/// <summary>
	/// Informations de base d'un tournoi stockées en base de données
	/// </summary>
	[Table("tournoi")]
	public class TournamentInfoDb: BaseTournamentInfoDb
	{
		#region Constructor

		/// <summary>
		/// sqlite-net needs this parameterless constructor to materialize rows read from the table.
		/// </summary>
		public TournamentInfoDb() {}

		public TournamentInfoDb(TournamentInfo tournamentInfo) : base(tournamentInfo)
		{
			SendResultsToServer = tournamentInfo.SendTournamentResultsToServer;
			CenterCode = tournamentInfo.CenterCode;
            CenterName = tournamentInfo.CenterName;
		}

		#endregion

		#region Properties
		
		[Column("envoyer_resultats")]
		public bool SendResultsToServer { get; set; }
        
        [Column("code_centre")]
        public string CenterCode { get; set; }
        
        [Column("nom_centre")]
        public string CenterName { get; set; }

		#endregion

		#region Public methods

		public override BaseTournamentInfo TournamentInfo(bool failIfNoDate)
		{
            // The class is qualified with its namespace because this method is itself named
            // TournamentInfo. The stored DateTime values go through the DateTime overload of
            // Build, so nothing is parsed here.
            return ToppingTournament.TournamentInfo.Build(PublicId, InternalId, SendResultsToServer, Name, StartDateTime, EndDateTime, OdsVersion, GetVocLevel(), CenterCode, CenterName,
                IsPauseAuthorized, IsRoundSkipAuthorized, IsInternetConnectionRequired, SendRoundResultsAtEachRound, IsSynchronizedGame);
		}

		#endregion
	}
}
