/*
 * Converts Country values to French display names and to ISO 3166-1 two-letter region codes, and
 * converts back from display text or from a .NET RegionInfo. Parsing works by trying every enum
 * value through the forward mapping, so the display switch and the code switch must each cover
 * every value or the scan throws. EMPTY has a null code and OTHER has "XX", and the region lookup
 * skips both, so a region only ever maps to a named country or to EMPTY.
 */
using System;
using System.Globalization;
using System.Linq;

namespace TalreLia.utils
{
    public static class CountryHelper
    {
        /// <summary>
        /// Display names are in French and often differ from the enum identifiers, so the text
        /// stored or shown must be the name returned here, not the enum name.
        /// </summary>
        public static string GetStrFromCountry(Country country)
        {
            string countryStr;

            switch (country)
            {
                case Country.EMPTY:
                    // EMPTY shows as an empty string, so parsing "" gives EMPTY back.
                    countryStr = "";
                    break;
                case Country.Algérie:
                    countryStr = "Algérie";
                    break;
                case Country.Belgique:
                    countryStr = "Belgique";
                    break;
                case Country.Bénin:
                    countryStr = "Bénin";
                    break;
                case Country.Burkina_Faso:
                    // Underscores in identifiers become spaces, so "Burkina Faso" parses but
                    // "Burkina_Faso" does not.
                    countryStr = "Burkina Faso";
                    break;
                case Country.Cameroun:
                    countryStr = "Cameroun";
                    break;
                case Country.Canada:
                    countryStr = "Canada";
                    break;
                case Country.Centrafrique:
                    // This display name is not derived from the identifier, so only "République
                    // centrafricaine" parses to Centrafrique.
                    countryStr = "République centrafricaine";
                    break;
                case Country.République_du_Congo:
                    countryStr = "République du Congo";
                    break;
                case Country.République_démocratique_du_Congo:
                    countryStr = "République démocratique du Congo";
                    break;
                case Country.Côte_d_Ivoire:
                    // The apostrophe in the display name replaces the identifier's "_d_", so only
                    // "Côte d'Ivoire" parses to Côte_d_Ivoire.
                    countryStr = "Côte d'Ivoire";
                    break;
                case Country.Espagne:
                    countryStr = "Espagne";
                    break;
                case Country.France:
                    countryStr = "France";
                    break;
                case Country.Gabon:
                    countryStr = "Gabon";
                    break;
                case Country.Grèce:
                    countryStr = "Grèce";
                    break;
                case Country.Guinée:
                    countryStr = "Guinée";
                    break;
                case Country.Haïti:
                    countryStr = "Haïti";
                    break;
                case Country.Hongrie:
                    countryStr = "Hongrie";
                    break;
                case Country.Île_Maurice:
                    countryStr = "Île Maurice";
                    break;
                case Country.Italie:
                    countryStr = "Italie";
                    break;
                case Country.Liban:
                    countryStr = "Liban";
                    break;
                case Country.Luxembourg:
                    countryStr = "Luxembourg";
                    break;
                case Country.Madagascar:
                    countryStr = "Madagascar";
                    break;
                case Country.Mali:
                    countryStr = "Mali";
                    break;
                case Country.Maroc:
                    countryStr = "Maroc";
                    break;
                case Country.Mauritanie:
                    countryStr = "Mauritanie";
                    break;
                case Country.Niger:
                    countryStr = "Niger";
                    break;
                case Country.Nouvelle_Zélande:
                    // A hyphen replaces the underscore here, as it also does for Pays-Bas and
                    // Royaume-Uni.
                    countryStr = "Nouvelle-Zélande";
                    break;
                case Country.Pays_Bas:
                    countryStr = "Pays-Bas";
                    break;
                case Country.Portugal:
                    countryStr = "Portugal";
                    break;
                case Country.Roumanie:
                    countryStr = "Roumanie";
                    break;
                case Country.Royaume_Uni:
                    countryStr = "Royaume-Uni";
                    break;
                case Country.Sénégal:
                    countryStr = "Sénégal";
                    break;
                case Country.Singapour:
                    countryStr = "Singapour";
                    break;
                case Country.Suisse:
                    countryStr = "Suisse";
                    break;
                case Country.Tchad:
                    countryStr = "Tchad";
                    break;
                case Country.Togo:
                    countryStr = "Togo";
                    break;
                case Country.Tunisie:
                    countryStr = "Tunisie";
                    break;
                case Country.OTHER:
                    // OTHER is shown as "Autre", the same word CivilityHelper uses for its own
                    // OTHER.
                    countryStr = "Autre";
                    break;
                default:
                    // Thrown for an integer cast to Country that matches no declared member;
                    // GetCountryFromStr hits this if a member is added without a case here.
                    throw new ArgumentOutOfRangeException();
            }

            return countryStr;
        }

        public static Country GetCountryFromStr(string countryStr)
        {
            // Works like CivilityHelper.GetCivilityFromStr: an exact, case-sensitive scan whose
            // failure returns default(Country), the enum's zero value.
            return Enum.GetValues(typeof(Country)).Cast<Country>().FirstOrDefault(civility => GetStrFromCountry(civility).Equals(countryStr));
        }

        public static Country GetCountryFromRegion(RegionInfo region)
        {
            // A null region gives EMPTY without looking at any country.
            if (region != null)
            {
                // For example, new RegionInfo("BE") gives "BE", which matches Belgique below; an
                // unlisted region such as "DE" ends the loop with no match and returns EMPTY.
                string regionIsoCode = region.TwoLetterISORegionName;
                // The values arrive boxed in ascending value order, hence the casts, and the first
                // country whose code matches is returned.
                foreach (var country in Enum.GetValues(typeof(Country)))
                {
                    switch (country)
                    {
                        // These two are skipped: EMPTY's code is null, and OTHER's "XX" must never
                        // be chosen from a region.
                        case Country.EMPTY:
                        case Country.OTHER:
                            break;
                        default:
                            // An exact, case-sensitive string comparison against the region's
                            // two-letter name.
                            if (regionIsoCode.Equals(GetCountryIsoCode((Country) country)))
                            {
                                return (Country) country;
                            }

                            break;
                    }
                }
            }

            return Country.EMPTY;
        }

        /// <summary>
        /// Returns the ISO 3166-1 alpha-2 code for each named country. The case order here does not
        /// follow the display switch, so when adding a country, check both switches.
        /// </summary>
        public static string GetCountryIsoCode(Country country)
        {
            string isoCode;

            switch (country)
            {
                case Country.Algérie:
                    isoCode = "DZ";
                    break;
                case Country.Belgique:
                    isoCode = "BE";
                    break;
                case Country.Bénin:
                    isoCode = "BJ";
                    break;
                case Country.Burkina_Faso:
                    isoCode = "BF";
                    break;
                case Country.Cameroun:
                    isoCode = "CM";
                    break;
                case Country.Canada:
                    isoCode = "CA";
                    break;
                case Country.Centrafrique:
                    isoCode = "CF";
                    break;
                case Country.Côte_d_Ivoire:
                    isoCode = "CI";
                    break;
                case Country.Espagne:
                    isoCode = "ES";
                    break;
                case Country.France:
                    isoCode = "FR";
                    break;
                case Country.Gabon:
                    isoCode = "GA";
                    break;
                case Country.Grèce:
                    isoCode = "GR";
                    break;
                case Country.Guinée:
                    isoCode = "GN";
                    break;
                case Country.Haïti:
                    isoCode = "HT";
                    break;
                case Country.Hongrie:
                    isoCode = "HU";
                    break;
                case Country.Île_Maurice:
                    // Île Maurice uses MU, the code for Mauritius, and does not follow the French
                    // spelling.
                    isoCode = "MU";
                    break;
                case Country.Italie:
                    isoCode = "IT";
                    break;
                case Country.Liban:
                    isoCode = "LB";
                    break;
                case Country.Luxembourg:
                    isoCode = "LU";
                    break;
                case Country.Madagascar:
                    isoCode = "MG";
                    break;
                case Country.Mali:
                    isoCode = "ML";
                    break;
                case Country.Maroc:
                    isoCode = "MA";
                    break;
                case Country.Mauritanie:
                    isoCode = "MR";
                    break;
                case Country.Niger:
                    isoCode = "NE";
                    break;
                case Country.Nouvelle_Zélande:
                    isoCode = "NZ";
                    break;
                case Country.Pays_Bas:
                    // Several codes do not follow the French names: Pays-Bas is NL, Suisse is CH,
                    // Algérie is DZ and Royaume-Uni is GB.
                    isoCode = "NL";
                    break;
                case Country.Portugal:
                    isoCode = "PT";
                    break;
                case Country.République_démocratique_du_Congo:
                    // The two Congos have distinct codes, CD for the Democratic Republic and CG
                    // for the Republic, and swapping them would mislabel regions.
                    isoCode = "CD";
                    break;
                case Country.République_du_Congo:
                    isoCode = "CG";
                    break;
                case Country.Roumanie:
                    isoCode = "RO";
                    break;
                case Country.Royaume_Uni:
                    isoCode = "GB";
                    break;
                case Country.Sénégal:
                    isoCode = "SN";
                    break;
                case Country.Singapour:
                    isoCode = "SG";
                    break;
                case Country.Suisse:
                    isoCode = "CH";
                    break;
                case Country.Tchad:
                    isoCode = "TD";
                    break;
                case Country.Togo:
                    isoCode = "TG";
                    break;
                case Country.Tunisie:
                    isoCode = "TN";
                    break;
                case Country.OTHER:
                    // "XX" belongs to no listed country, and GetCountryFromRegion never returns
                    // OTHER.
                    isoCode = "XX";
                    break;
                case Country.EMPTY:
                    // Callers must handle a null code for EMPTY.
                    isoCode = null;
                    break;
                default:
                    // Unlike the display switch, this exception names the argument and carries the
                    // bad value.
                    throw new ArgumentOutOfRangeException(nameof(country), country, null);
            }

            return isoCode;
        }
    }
}
