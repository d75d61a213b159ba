/*
 * Holds the state of the running tournament session: start time, player, division, game numbers
 * and synchronized-game role. Every setter stores the new value and then rewrites the whole
 * session table through UpdateSessionInfoTable, so the table tracks the latest in-memory state.
 * The full constructor assigns fields without writing, which lets SessionInfoDb rebuild an
 * instance from a stored row without rewriting it.
 */
using System;
using TalreLia.game;
using TalreLia.pages;

namespace TalreLia.ToppingTournament;

public class SessionInfo
{
    /// <summary>
    /// A fresh session starts now, on game 1, with no game ended yet and the player role. It is
    /// written at once, so TournamentDataHandler.TournamentSessionDatabase must already be usable;
    /// CurrentPlayer is still null at that point.
    /// </summary>
    public SessionInfo()
    {
        startTime = DateTime.Now;
        currentPlayedGameNum = 1;
        lastEndedGameNum = 0;
        synchronizedGameRole = SynchronizedGameRole.PLAYER;
        UpdateCurrentInfoDatabase();
    }

    public SessionInfo(DateTime startTime, TournamentPlayer currentPlayer, int currentPlayerDivisionNum,
        int currentPlayedGameNum, int lastEndedGameNum, SynchronizedGameRole synchronizedGameRole =
            SynchronizedGameRole.PLAYER)
    {
        this.startTime = startTime;
        this.currentPlayer = currentPlayer;
        this.currentPlayerDivisionNum = currentPlayerDivisionNum;
        this.currentPlayedGameNum = currentPlayedGameNum;
        this.lastEndedGameNum = lastEndedGameNum;
        this.synchronizedGameRole = synchronizedGameRole;
    }

    private DateTime StartTime
    {
        get => startTime;
        set
        {
            startTime = value;
            UpdateCurrentInfoDatabase();
        }
    }

    public TournamentPlayer CurrentPlayer
    {
        get => currentPlayer;
        set
        {
            currentPlayer = value;
            UpdateCurrentInfoDatabase();
        }
    }

    public int CurrentPlayerDivision
    {
        get => currentPlayerDivisionNum;
        set
        {
            currentPlayerDivisionNum = value;
            UpdateCurrentInfoDatabase();
        }
    }

    public int CurrentPlayedGameNum
    {
        get => currentPlayedGameNum;
        set
        {
            currentPlayedGameNum = value;
            UpdateCurrentInfoDatabase();
        }
    }

    public int LastEndedGameNum
    {
        get => lastEndedGameNum;
        set
        {
            lastEndedGameNum = value;
            UpdateCurrentInfoDatabase();
        }
    }

    public SynchronizedGameRole SynchronizedGameRole
    {
        get => synchronizedGameRole;
        set
        {
            synchronizedGameRole = value;
            UpdateCurrentInfoDatabase();
        }
    }

    private void UpdateCurrentInfoDatabase()
    {
        // Each setter call triggers a full rewrite, so changing three properties in a row writes
        // the table three times.
        UpdateSessionInfoTable(
            TournamentDataHandler.TournamentSessionDatabase, StartTime, CurrentPlayer, CurrentPlayerDivision,
            CurrentPlayedGameNum, LastEndedGameNum, SynchronizedGameRole);
    }

    public static void UpdateSessionInfoTable(SQLite.SQLiteConnection sessionDatabase,
        DateTime startTime, TournamentPlayer currentPlayer, int currentPlayerDivision,
        int currentPlayedGameNum, int lastEndedGameNum, SynchronizedGameRole synchronizedGameRole = SynchronizedGameRole.PLAYER)
    {
        // The drop, recreate and insert run inside one transaction, so after Commit the table
        // holds exactly one row, which readers take as the first row.
        sessionDatabase.BeginTransaction();
        sessionDatabase.DropTable<SessionInfoDb>();
        sessionDatabase.CreateTable<SessionInfoDb>();
        var sessionInfoDb =
            new SessionInfoDb(startTime, currentPlayer, currentPlayerDivision, currentPlayedGameNum,
                lastEndedGameNum, synchronizedGameRole);
        sessionDatabase.Insert(sessionInfoDb);
        sessionDatabase.Commit();
    }

    public override string ToString()
    {
        // Expects CurrentPlayer to have been set.
        return CurrentPlayer.ToString();
    }

    private DateTime startTime;
    private TournamentPlayer currentPlayer;
    private int currentPlayerDivisionNum;
    private int currentPlayedGameNum;
    private int lastEndedGameNum;
    private SynchronizedGameRole synchronizedGameRole;

    public string GetPlayGameButtonText(bool isSomeGameStored, bool isStoredGameEnded, bool isOnlineGame, bool isSynchronized, GameSettings gameSettings, bool isJokerGame)
    {
        // Example: offline, nothing stored, game 3 gives "Jouer la partie 3" above "(partie " plus
        // the mode text. Stored and ended gives "Jouer" above "(partie 3 terminée)". Online games
        // leave out the game number, and a synchronized game adds a third line.
        var play = "Jouer" + (!isSomeGameStored ? " la partie" + (isOnlineGame ? "" : " " + CurrentPlayedGameNum) : "");
        var info = "(partie ";
        if (isSomeGameStored)
            info += (isOnlineGame? "" : CurrentPlayedGameNum + " ") + (isStoredGameEnded ? "terminée" : "en cours");
        else
            info += TrainingPage.GetGameModeCompleteDisplayText(gameSettings, isJokerGame);

        info += ")";
        string syncText = isSynchronized ? "Partie synchronisée" : "";
        return play + "\n" + info + (syncText != "" ? "\n" + syncText : "");
    }
}
