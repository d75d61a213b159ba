/*
 * Holds, read-only, the settings and state of one game offered for download: identifiers, number,
 * game and time settings, mode, synchronisation role and progress flags, all set in the
 * constructor. ToString builds a French label from the number, one status and both identifiers.
 */
using TalreLia.game;
using TalreLia.ToppingTournament;
using TalreLia.utils;

namespace TalreLia.tools
{
    public class DownloadedGameInfo
    {
        public DownloadedGameInfo(int publicId, string internalId, int num, GameSettings gameSettings,
            DuplicateTimeSettings timeSettings, bool isJokerGame, VocLevel vocLevel, int truncatedRoundsNum,
            TournamentGameMode tournamentGameMode, bool isSynchronizedGame, SynchronizedGameRole synchronizedGameRole,
            bool onlineResultsStored, bool started, bool ended)
        {
            PublicId = publicId;
            InternalId = internalId;
            Num = num;
            GameSettings = gameSettings;
            TimeSettings = timeSettings;
            IsJokerGame = isJokerGame;
            VocLevel = vocLevel;
            TruncatedRoundsNum = truncatedRoundsNum;
            TournamentGameMode = tournamentGameMode;
            IsSynchronizedGame = isSynchronizedGame;
            SynchronizedGameRole = synchronizedGameRole;
            OnlineResultsStored = onlineResultsStored;
            Started = started;
            Ended = ended;
        }

        public int PublicId { get; }
        /// <summary>
        /// Private, and read only by ToString.
        /// </summary>
        private string InternalId { get; }
        public int Num { get; }
        public GameSettings GameSettings { get; }
        public DuplicateTimeSettings TimeSettings { get; }
        public bool IsJokerGame { get; }
        public VocLevel VocLevel { get; }
        public int TruncatedRoundsNum { get; }
        public TournamentGameMode TournamentGameMode { get; }
        public bool IsSynchronizedGame { get; }
        public SynchronizedGameRole SynchronizedGameRole { get; }
        public bool OnlineResultsStored { get; }
        public bool Started { get; }
        public bool Ended { get; }

        public override string ToString()
        {
            // Only one status is shown, checked in the order results stored, started, ended. For
            // example, Num 3 with Started and Ended both true prints Partie 3 (en cours) - IDs
            // followed by PublicId/InternalId. With no flag set there is no status text.
            return "Partie " + Num + " "
                             + (OnlineResultsStored ? "(déjà jouée) " : Started ? "(en cours) " : Ended ? "(terminée) " : "") + "- IDs "
                             + PublicId + "/" + InternalId;
        }
    }
}
