/*
 * Enumerates country values, using accented letters and underscores to join multi-word names;
 * EMPTY comes first and OTHER last.
 */
namespace TalreLia.utils
{
    public enum Country
    {
        /// <summary>
        /// Value 0, so a default Country is EMPTY.
        /// </summary>
        EMPTY,
        Algérie,
        Belgique,
        Bénin,
        Burkina_Faso,
        Cameroun,
        Canada,
        Centrafrique,
        Côte_d_Ivoire,
        Espagne,
        France,
        Gabon,
        Grèce,
        Guinée,
        Haïti,
        Hongrie,
        Île_Maurice,
        Italie,
        Liban,
        Luxembourg,
        Madagascar,
        Mali,
        Maroc,
        Mauritanie,
        Niger,
        Nouvelle_Zélande,
        Pays_Bas,
        Portugal,
        République_démocratique_du_Congo,
        République_du_Congo,
        Roumanie,
        Royaume_Uni,
        Sénégal,
        Singapour,
        Suisse,
        Tchad,
        Togo,
        Tunisie,
        /// <summary>
        /// Members are numbered in declaration order, so inserting a country shifts every later
        /// value, including OTHER.
        /// </summary>
        OTHER
    }
}
