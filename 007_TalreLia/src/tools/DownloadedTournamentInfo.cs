/*
 * Holds, read-only, what is known about one tournament offered for download: identifiers, name,
 * dates, game count, subscription, payment and charter state, warning and play permission, all set
 * once in the constructor. The constructor turns the server's date strings into nullable DateTime
 * values. GetCroppedName shortens the name for display.
 */
using System;

namespace TalreLia.tools
{
    public class DownloadedTournamentInfo
    {
        public DownloadedTournamentInfo(int publicId, string name, string internalId, string startDate, string endDate,
            int gamesNumber, bool isSubscriptionRequired, bool isSubscribed, bool isPaymentRequired, bool isPaid,
            bool downloadedYet, bool onlineResultsStored, bool canDownload, bool isChartSigned, string chartUrl,
            string warning, DownloadGameTool.CanPlayTournament canPlayTournament, bool playedByAnotherPlayer,
            bool started, bool ended)
        {
            PublicId = publicId;
            Name = name;
            InternalId = internalId;
            // A null or empty string gives a null date. Any other string is parsed with the server
            // pattern, and one that does not match becomes the current time, because
            // ConvertToDateTime returns DateTime.Now on failure.
            StartDate = !string.IsNullOrEmpty(startDate) ? DateTools.ConvertToDateTime(startDate, DatabaseTool.SERVER_DATE_TIME_FORMATTING) : (DateTime?)null;
            EndDate = !string.IsNullOrEmpty(endDate) ? DateTools.ConvertToDateTime(endDate, DatabaseTool.SERVER_DATE_TIME_FORMATTING) : (DateTime?)null;
            GamesNumber = gamesNumber;
            IsSubscriptionRequired = isSubscriptionRequired;
            IsPaymentRequired = isPaymentRequired;
            IsSubscribed = isSubscribed;
            IsPaid = isPaid;
            DownloadedYet = downloadedYet;
            OnlineResultsStored = onlineResultsStored;
            CanDownload = canDownload;
            IsChartSigned = isChartSigned;
            ChartUrl = chartUrl;
            Warning = warning;
            CanPlayTournament = canPlayTournament;
            PlayedByAnotherPlayer = playedByAnotherPlayer;
            Started = started;
            Ended = ended;
        }

        public int PublicId { get; }
        public string Name { get; }
        public DateTime? StartDate { get; }
        public DateTime? EndDate { get; }
        public int GamesNumber { get; }
        public bool IsSubscriptionRequired { get; }
        public bool IsSubscribed { get; }
        public bool IsPaymentRequired { get; }
        public bool IsPaid { get; }
        public bool DownloadedYet { get; }
        public string InternalId { get; }
        public bool OnlineResultsStored { get; }
        public bool CanDownload { get; }
        public bool IsChartSigned { get; }
        public string ChartUrl { get; }
        public string Warning { get; }
        public DownloadGameTool.CanPlayTournament CanPlayTournament { get; }
        public bool PlayedByAnotherPlayer { get; }
        public bool Started { get; }
        public bool Ended { get; }

        public string GetCroppedName(int charsNum)
        {
            // Names longer than charsNum go through TextTool.Substring from index 0 with charsNum
            // - 3 as its last argument, are trimmed, and get three dots. A name of exactly
            // charsNum characters comes back unchanged.
            if (Name.Length > charsNum)
                return TextTool.Substring(Name, 0, charsNum - 3).Trim() + "...";
            return Name;
        }
    }
}
