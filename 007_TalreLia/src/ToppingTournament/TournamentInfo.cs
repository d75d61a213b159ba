/*
 * Describes one tournament, adding the server-upload flag and the center code and name to the
 * fields held by BaseTournamentInfo. Instances come only from the two Build methods. CreateDb
 * turns one into the TournamentInfoDb row that stores it, and that row's TournamentInfo method
 * rebuilds it through Build again.
 */
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.ToppingTournament
{
    /// <summary>
    /// Informations de base d'un tournoi (nom, date de début et de fin, version de l'ods...)
    /// </summary>
    public class TournamentInfo : BaseTournamentInfo
    {
		#region Constructor

        /// <summary>
        /// Private so that Build is the only way in; every argument except the three specific to
        /// this class goes straight to the base constructor.
        /// </summary>
        private TournamentInfo(int publicId, string internalId, bool sendTournamentResultsToServer, string name,
                                DateTime startDate, DateTime endDate, int odsVersion, VocLevel vocLevel,
                                string centerCode, string centerName,
                                bool isPauseAuthorized, bool isRoundSkipAuthorized, bool isInternetConnectionRequired,
                                bool sendRoundResultsAtEachRound,
                                bool isSynchronizedGame) :
            base(publicId, internalId, name, startDate, endDate, odsVersion, vocLevel, isPauseAuthorized, isRoundSkipAuthorized, isInternetConnectionRequired, sendRoundResultsAtEachRound, isSynchronizedGame)
        {
            SendTournamentResultsToServer = sendTournamentResultsToServer;
            CenterCode = centerCode;
            CenterName = centerName;
        }

		#endregion

		#region Properties
		
		public bool SendTournamentResultsToServer { get; set; }
        
        public string CenterCode { get; set; }
        public string CenterName { get; set; }

		#endregion

		#region Public methods

        /// <summary>
        /// Parses both date strings with the DATE_PATTERN constant, then delegates to the DateTime
        /// overload, so both overloads end in the same constructor call.
        /// </summary>
        public static TournamentInfo Build(int publicId, string internalId, bool sendResultsToServer, string name, string startDateStr, string endDateStr, int odsVersion, VocLevel vocLevel, string centerCode, string centerName,
            bool isPauseAuthorized, bool isRoundSkipAuthorized, bool isInternetConnectionRequired, bool sendRoundResultsAtEachRound, bool isSynchronizedGame)
        {
            DateTime startDate = DateTools.ConvertToDateTime(startDateStr, DATE_PATTERN);
            DateTime endDate = DateTools.ConvertToDateTime(endDateStr, DATE_PATTERN);

            return Build(publicId, internalId, sendResultsToServer, name, startDate, endDate, odsVersion, vocLevel, centerCode, centerName,
                isPauseAuthorized, isRoundSkipAuthorized, isInternetConnectionRequired, sendRoundResultsAtEachRound, isSynchronizedGame);
        }

        /// <summary>
        /// Used directly when the dates are already DateTime values, as when a TournamentInfoDb row
        /// is turned back into a tournament.
        /// </summary>
        public static TournamentInfo Build(int publicId, string internalId, bool sendResultsToServer, string name, DateTime startDate, DateTime endDate, int odsVersion, VocLevel vocLevel, string centerCode, string centerName,
            bool isPauseAuthorized, bool isRoundSkipAuthorized, bool isInternetConnectionRequired, bool sendRoundResultsAtEachRound, bool isSynchronizedGame)
        {
            return new TournamentInfo(publicId, internalId, sendResultsToServer, name, startDate, endDate, odsVersion, vocLevel, centerCode, centerName,
                isPauseAuthorized, isRoundSkipAuthorized, isInternetConnectionRequired, sendRoundResultsAtEachRound, isSynchronizedGame);
        }

        /// <summary>
        /// Overrides the base factory so that saving this tournament stores the topping-specific
        /// columns as well as the common ones.
        /// </summary>
        public override BaseTournamentInfoDb CreateDb()
        {
            return new TournamentInfoDb(this);
        }

        #endregion
    }
}
