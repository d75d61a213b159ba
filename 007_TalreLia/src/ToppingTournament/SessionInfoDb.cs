/*
 * Row form of SessionInfo in the SQLite "session" table. The start time is kept as a formatted
 * string, the player as JSON and the role as its integer value; GetSessionInfo converts a row back
 * into a SessionInfo.
 */
using System;
using TalreLia.tools;
using Newtonsoft.Json;
using SQLite;

namespace TalreLia.ToppingTournament;

[Table("session")]
public class SessionInfoDb
{
    /// <summary>
    /// Second precision plus the K offset specifier, so fractions of a second are lost across a
    /// save and load.
    /// </summary>
    private const string DATE_FORMAT = "yyyy-MM-ddTHH:mm:ssK";

    public SessionInfoDb()
    {
    }

    public SessionInfoDb(DateTime startTime, TournamentPlayer currentPlayer, int currentPlayerDivision,
        int currentPlayedGameNum, int lastEndedGameNum, SynchronizedGameRole synchronizedGameRole)
    {
        StartTime = DateTools.DateToString(startTime, DATE_FORMAT);
        // A null player is stored as an empty string rather than as JSON.
        PlayerJson = currentPlayer == null ? "" : JsonConvert.SerializeObject(currentPlayer);
        CurrentPlayerDivisionNum = currentPlayerDivision;
        CurrentPlayedGameNum = currentPlayedGameNum;
        LastEndedGameNum = lastEndedGameNum;
        SynchronizedGameRoleValue = (int)synchronizedGameRole;
    }

    [Column("date_debut")] public string StartTime { get; set; }

    [Column("joueur")] public string PlayerJson { get; set; }

    [Column("division_joueur")] public int CurrentPlayerDivisionNum { get; set; }

    [Column("numero_partie_jouee")] public int CurrentPlayedGameNum { get; set; }

    [Column("numero_derniere_partie_terminee")] public int LastEndedGameNum { get; set; }

    [Column("role_partie_sync")]
    public int SynchronizedGameRoleValue { get; set; }


    public SessionInfo GetSessionInfo()
    {
        var startTime = DateTools.ConvertToDateTime(StartTime, DATE_FORMAT);
        var player = JsonConvert.DeserializeObject<TournamentPlayer>(PlayerJson);
        // An integer that is not a defined SynchronizedGameRole falls back to PLAYER instead of
        // becoming an undefined enum value.
        var role = Enum.IsDefined(typeof(SynchronizedGameRole), SynchronizedGameRoleValue) 
            ? (SynchronizedGameRole)SynchronizedGameRoleValue 
            : SynchronizedGameRole.PLAYER;
        return new SessionInfo(startTime, player, CurrentPlayerDivisionNum, CurrentPlayedGameNum, LastEndedGameNum, role);
    }
}
