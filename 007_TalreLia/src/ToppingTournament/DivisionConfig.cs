/*
 * Maps one row of the SQLite "divisions" table to a division's penalty and timing settings. It
 * also builds a text summary of the game settings for display, and its nested comparer orders
 * configs by division number.
 */
using System;
using System.Collections.Generic;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using SQLite;

namespace TalreLia.ToppingTournament;

[Table("divisions")]
public class DivisionConfig
{
    public DivisionConfig()
    {
    }

    /// <summary>
    /// Sets every mapped column in one call. The parameterless constructor above is the one SQLite
    /// uses when it builds objects from rows.
    /// </summary>
    public DivisionConfig(int division, int helpPenaltySec, int abandonmentPenaltySec, int overtimePenaltySec,
        int zeroPenaltySec, bool preciseZeros, int missedTopsAuthorizedNumber, int roundTime)
    {
        Division = division;
        HelpPenaltySec = helpPenaltySec;
        AbandonmentPenaltySec = abandonmentPenaltySec;
        OvertimePenaltySec = overtimePenaltySec;
        ZeroPenaltySec = zeroPenaltySec;
        PreciseZeros = preciseZeros;
        MissedTopsAuthorizedNumber = missedTopsAuthorizedNumber;
        RoundTime = roundTime;
    }

    [Column("division")] public int Division { get; set; }

    [Column("penalite_aide")] public int HelpPenaltySec { get; set; }

    [Column("penalite_abandon")] public int AbandonmentPenaltySec { get; set; }

    [Column("penalite_depassement")] public int OvertimePenaltySec { get; set; }

    [Column("penalite_zero")] public int ZeroPenaltySec { get; set; }

    [Column("preciser_zeros")] public bool PreciseZeros { get; set; }

    [Column("nb_coups_rates_max")] public int MissedTopsAuthorizedNumber { get; set; }

    [Column("rythme")] public int RoundTime { get; set; }

    public override string ToString()
    {
        // In duplicate mode the summary stops after the round-time line. The penalty and zero
        // settings below are listed only for other modes.
        var isDuplicate = BasePage.TournamentDataHandler.CurrentTournamentGameMode == TournamentGameMode.DUPLICATE;
        var ret = "//Paramètres " + (BasePage.TournamentDataHandler.IsOnlineGame ? "de jeu" : "de Topping") + " ://\n";
        // The round time comes from the tournament data handler, not from this instance's
        // RoundTime. It is multiplied by 1000 because the formatter takes milliseconds, so 90
        // becomes 90000.
        ret += "    Temps par tour : //" + TimeTool.FormatMsToMinSec(BasePage.TournamentDataHandler.RoundTime * 1000, false) + "//\n";
        if (!isDuplicate)
        {
            ret += "    Pénalité pour top non trouvé : //" + OvertimePenaltySec + " s//\n";
            ret += "    Préciser les zéros : //" + (PreciseZeros ? "oui" : "non") + "//\n";
            // A stored value of -1 is shown as unlimited. Any other number is printed as is.
            ret += "    Nombre de tops non trouvés autorisés : //" + (MissedTopsAuthorizedNumber == -1 ? "illimité" : MissedTopsAuthorizedNumber.ToString()) + "//\n";
            ret += "    Pénalité pour un mot non-valide : //" + 0 + " s//";
        }
        return ret;
    }

    public class DivisionConfigComparer : IComparer<DivisionConfig>
    {
        public int Compare(DivisionConfig division1, DivisionConfig division2)
        {
            // Both configs must be non-null. Ordering is ascending by Division, so division 1
            // sorts before division 2.
            AssertTool.AssertNotNull(division1);
            AssertTool.AssertNotNull(division2);
            return division1.Division.CompareTo(division2.Division);
        }
    }
}
