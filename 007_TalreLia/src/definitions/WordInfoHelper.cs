/*
 * Maps each WordInfo usage label to the French abbreviation printed with a definition, and maps
 * such an abbreviation back to its label. The forward mapping is one switch. The reverse mapping
 * has no table of its own: it runs the forward switch over the enum values until the text matches.
 * Editing the switch alone therefore keeps both directions in step.
 */
using TalreLia.definitions;
using static TalreLia.tools.AssertTool;

namespace TalreLia.definitions;

/// <summary>
/// Holds no state of its own; both methods are lookups over the WordInfo enum.
/// </summary>
public static class WordInfoHelper
{
    /// <summary>
    /// Returns the display abbreviation for one label. Most end with a period, and a few span two
    /// words, such as "Dr. anc." or "Ch. de f.". TRADEMARK yields a parenthesized phrase instead.
    /// Accents and capitals are part of the text, which matters because getFromAbbrv compares it
    /// exactly.
    /// </summary>
    public static string getAbbrv(WordInfo wordInfo)
    {
        // Every case returns directly, so no case falls through; a value with no case leaves the
        // switch and reaches the code below.
        switch (wordInfo)
        {
            case WordInfo.VX:
                return "Vx.";
            case WordInfo.QUEB:
                return "Québ.";
            case WordInfo.HELV:
                return "Helv.";
            case WordInfo.BELG:
                return "Belg.";
            case WordInfo.LUXEMB:
                return "Luxemb.";
            case WordInfo.TRADEMARK:
                return "(Nom déposé)";
            case WordInfo.FAM:
                return "Fam.";
            case WordInfo.REL:
                return "Rel.";
            case WordInfo.PEJ:
                return "Péj.";
            case WordInfo.GEOL:
                return "Géol.";
            case WordInfo.ZOOL:
                return "Zool.";
            case WordInfo.PSYCH:
                return "Psych.";
            case WordInfo.LING:
                return "Ling.";
            case WordInfo.TECHN:
                return "Techn.";
            case WordInfo.POL:
                return "Pol.";
            case WordInfo.OPT:
                return "Opt.";
            case WordInfo.AFR:
                return "Afr.";
            case WordInfo.DR_ANC:
                return "Dr. anc.";
            case WordInfo.DR_ROM:
                return "Dr. rom.";
            case WordInfo.DR:
                return "Dr.";
            case WordInfo.MED:
                return "Méd.";
            case WordInfo.MAR:
                return "Mar.";
            case WordInfo.BIOL:
                return "Biol.";
            case WordInfo.HIST:
                return "Hist.";
            case WordInfo.CHIR:
                return "Chir.";
            case WordInfo.ANC:
                return "Anc.";
            case WordInfo.MATH:
                return "Math.";
            case WordInfo.CHIM:
                return "Chim.";
            case WordInfo.ASTR:
                return "Astr.";
            case WordInfo.BOT:
                return "Bot.";
            case WordInfo.PHARM:
                return "Pharm.";
            case WordInfo.AGR:
                return "Agr.";
            case WordInfo.PHILOS:
                return "Philos.";
            case WordInfo.LOG:
                return "Log.";
            case WordInfo.BIOCHIM:
                return "Biochim.";
            case WordInfo.ANTIQ_ROM:
                return "Antiq. rom.";
            case WordInfo.ANTIQ_GR:
                return "Antiq. gr.";
            case WordInfo.ANTIQ:
                return "Antiq.";
            case WordInfo.ANAT:
                return "Anat.";
            case WordInfo.INF:
                return "Inf.";
            case WordInfo.GEOGR:
                return "Géogr.";
            case WordInfo.LITT:
                return "Litt.";
            case WordInfo.ARCHEOL:
                return "Archéol.";
            case WordInfo.RHET:
                return "Rhét.";
            case WordInfo.ARG:
                return "Arg.";
            case WordInfo.ECON:
                return "Écon.";
            case WordInfo.PHON:
                return "Phon.";
            case WordInfo.MUS:
                return "Mus.";
            case WordInfo.FIN:
                return "Fin.";
            case WordInfo.MEDIEV:
                return "Médiév.";
            case WordInfo.ELECTR:
                return "Électr.";
            case WordInfo.ARCH:
                return "Arch.";
            case WordInfo.HIPP:
                return "Hipp.";
            case WordInfo.HER:
                return "Hér.";
            case WordInfo.PHYS:
                return "Phys.";
            case WordInfo.PHOT:
                return "Phot.";
            case WordInfo.MIN:
                return "Min.";
            case WordInfo.SP:
                return "Sp.";
            case WordInfo.SEN:
                return "Sén.";
            case WordInfo.AERON:
                return "Aéron.";
            case WordInfo.ELECTRON:
                return "Électron.";
            case WordInfo.MIL:
                return "Mil.";
            case WordInfo.PHYSIOL:
                return "Physiol.";
            case WordInfo.IMPR:
                return "Impr.";
            case WordInfo.MEC:
                return "Méc.";
            case WordInfo.ANTHR:
                return "Anthr.";
            case WordInfo.BX_ARTS:
                return "Bx-arts.";
            case WordInfo.POET:
                return "Poét.";
            case WordInfo.CIN:
                return "Cin.";
            case WordInfo.FEOD:
                return "Féod.";
            case WordInfo.ETHN:
                return "Ethn.";
            case WordInfo.STAT:
                return "Stat.";
            case WordInfo.VET:
                return "Vét.";
            case WordInfo.CH_DE_F:
                return "Ch. de f.";
            case WordInfo.MET:
                return "Mét.";
            case WordInfo.TAUR:
                return "Taur.";
            case WordInfo.CAM:
                return "Cam.";
            case WordInfo.VEN:
                return "Vén.";
            case WordInfo.METEOR:
                return "Météor.";
            case WordInfo.TEXT:
                return "Text.";
            case WordInfo.CHOR:
                return "Chor.";
            case WordInfo.RACISTE:
                return "Raciste.";
            case WordInfo.REG:
                return "Rég.";
        }
        // Reached only for a value not handled above; after the ShouldNotBeCalled check, the
        // string default, null, is returned.
        ShouldNotBeCalled();
        return default;
    }

    /// <summary>
    /// Inverse of getAbbrv: finds the label whose abbreviation equals the given text. The test is
    /// exact, so "Dr." gives DR and never DR_ANC ("Dr. anc."), while "Queb." without its accent
    /// matches nothing. The cost grows with the number of enum values, each running the switch
    /// once.
    /// </summary>
    public static WordInfo getFromAbbrv(string abbrv)
    {
        // Values are tried in the order Enum.GetValues yields them and the first match is
        // returned; the strings in the switch are all distinct, so at most one case can match.
        foreach (WordInfo wordInfo in System.Enum.GetValues(typeof(WordInfo)))
        {
            // String.Equals compares ordinally and case-sensitively: "Med." or "méd." do not match
            // "Méd.", and a null abbrv matches nothing and ends in the fallback below.
            if (getAbbrv(wordInfo).Equals(abbrv))
                return wordInfo;
        }
        // With no match, the ShouldNotBeCalled check runs and VX comes back, so from the return
        // value alone a miss looks like a real "Vx." entry.
        ShouldNotBeCalled();
        return WordInfo.VX;
    }
}
