/*
 * Imports a tournament configuration file chosen by the user, and defines the data holders and
 * fixed option lists used for batch game generation. A file ending in "db" is copied over the
 * import path. A file ending in "zip" goes through TryUnzipTournamentFile. Both routes end in
 * DisplayTournamentFileInfo. Weekly batch info sums its games over its day entries, and each day
 * counts its list of per-game settings.
 */
using TalreLia.game;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using Microsoft.Maui.Controls.Shapes;

namespace TalreLia.pages;

public partial class TournamentGamesGenerationPage : BasePage
{
    /// <summary>
    /// Converted once when the type is first used, one entry per base mode, in the order Blitz,
    /// Fast, HalfFast, Normal.
    /// </summary>
    private static readonly List<DuplicateTimeSettings> BaseTimeSettings =
        [
            DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.Blitz),
            DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.Fast),
            DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.HalfFast),
            DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.Normal)
        ];

    private static readonly IReadOnlyList<VocLevel> VocLevels =
        [
            VocLevel.CHILD,
            VocLevel.TEENAGER,
            VocLevel.ADULT
        ];

    private void ImportTournamentFile(string filePath)
    {
        if(filePath != null)
        {
            // The suffix match is case-sensitive and needs no dot, so only the exact lowercase
            // ending selects a branch.
            if (filePath[^"db".Length..].Equals("db"))
            {
                // File.Copy without overwrite throws if the destination exists, so any earlier
                // import file is removed first.
                if (FileTool.DoesFileExist(FileTool.TournamentConfigImportFilePath))
                {
                    FileTool.TryDeleteFile(FileTool.TournamentConfigImportFilePath);
                }
                File.Copy(filePath, FileTool.TournamentConfigImportFilePath);
                DisplayTournamentFileInfo(true);
            }
            else if (filePath[^"zip".Length..].Equals("zip"))
            {
                // Both callbacks end by showing the file info with false. The first one routes
                // through UnzipFileResult, which gets a continuation to run.
                TryUnzipTournamentFile(filePath,
                    (unzipResult) =>
                    {
                        UnzipFileResult(unzipResult,
                            () =>
                            {
                                DisplayTournamentFileInfo(false);
                            });
                    },
                    () =>
                    {
                        DisplayTournamentFileInfo(false);
                    });
            }
        }
    }

    private class BatchWeekGamesInfo(int weekNum, List<BatchDayGamesInfo> dayGamesInfo)
    {
        public int WeekNum { get; } = weekNum;

        public List<BatchDayGamesInfo> DayGamesInfo { get; } = dayGamesInfo;

        /// <summary>
        /// Sums the day counts, starting from 0, so an empty week gives 0 and days holding 3 and 2
        /// games give 5.
        /// </summary>
        public int TotalGamesNumber => DayGamesInfo.Aggregate(0, (current, dayGameInfo) => current + dayGameInfo.TotalGamesNumber);
    }

    private class BatchDayGamesInfo(DayOfWeek dayOfWeek, List<OnlineGameGenerationSettings> gamesInfo)
    {
        public DayOfWeek DayOfWeek { get; } = dayOfWeek;

        public List<OnlineGameGenerationSettings> GamesInfo { get; } = gamesInfo;

        public int TotalGamesNumber => GamesInfo.Count;
    }
}

/// <summary>
/// Immutable holder for the settings of one generated online game, set only through the
/// constructor.
/// </summary>
public class OnlineGameGenerationSettings(
    GameSettings gameSettings,
    bool isJokerGame,
    VocLevel vocLevel,
    DuplicateTimeSettings timeSettings,
    TournamentGameMode tournamentGameMode,
    bool isSynchronizedGame,
    int truncatedGameRoundsNumber,
    int penaltyTimeSec)
{

    public GameSettings GameSettings { get; } = gameSettings;
    public bool IsJokerGame { get; } = isJokerGame;
    public VocLevel VocLevel { get; } = vocLevel;

    public DuplicateTimeSettings TimeSettings { get; } = timeSettings;

    public TournamentGameMode TournamentGameMode { get; } = tournamentGameMode;

    public bool IsSynchronizedGame { get; } = isSynchronizedGame;

    public int TruncatedGameRoundsNumber { get; } = truncatedGameRoundsNumber;

    public int PenaltyTimeSec { get; } = penaltyTimeSec;
}
