/*
 * Labels that can be attached to word information in definitions. Each member keeps its
 * abbreviated name, and its position gives its integer value.
 */
namespace TalreLia.definitions;

public enum WordInfo
{
	VX, QUEB, HELV, BELG, LUXEMB, TRADEMARK, FAM, REL, PEJ, GEOL, ZOOL, PSYCH, LING, TECHN, POL, OPT,
	AFR, DR_ANC, DR_ROM, DR, MED, MAR, BIOL, HIST, CHIR, ANC, MATH, CHIM, ASTR, BOT, PHARM, AGR, PHILOS,
	LOG, BIOCHIM, ANTIQ_ROM, ANTIQ_GR, ANTIQ, ANAT, INF, GEOGR, LITT, ARCHEOL, RHET, ARG, ECON, PHON,
	MUS, FIN, MEDIEV, ELECTR, ARCH, HIPP, HER, PHYS, PHOT, MIN, SP, SEN, AERON, ELECTRON, MIL, PHYSIOL,
	IMPR, MEC, ANTHR, BX_ARTS, POET, CIN, FEOD, ETHN, STAT, VET, CH_DE_F, MET, TAUR, CAM, VEN, METEOR,
	/// <summary>
	/// Adding new members after REG keeps the integer values of all earlier members unchanged.
	/// </summary>
	TEXT, CHOR, RACISTE, REG
	
}
