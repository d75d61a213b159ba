/*
 * Models how a dictionary verb conjugates: which numbered conjugation patterns it follows, whether
 * it is defective with a fixed list of remaining forms, and whether its past participle is
 * invariable, optionally with one exception form. Instances come either from raw dictionary fields
 * through Parse, which sorts the free-text note into one of four cases, or from the
 * underscore-separated line that ToFileString writes and the one-argument parse reads back.
 * ToDefString renders the same data as a short French definition label, and Conjugate adds a
 * defective verb's listed forms to a word set. Equals and GetHashCode cover every field, so a
 * parsed instance can be compared with one reloaded from file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.tools;

namespace TalreLia.definitions
{
    public class VerbType
    {
        /// <summary>
        /// Forms a defective verb still has, infinitive first; null when there is no such list. One
        /// entry means infinitive only, two means one other form, and more come from a
        /// comma-separated note.
        /// </summary>
        private readonly List<string> definedConjugations;
        private readonly bool isDefective;
        private readonly bool isPastPartInvariable;
        /// <summary>
        /// Text after "mais " in an invariable-participle note, kept as the exception form; null
        /// when the note has no "mais".
        /// </summary>
        public readonly string ppiButLinksTo;
        /// <summary>
        /// Numeric conjugation pattern IDs. Both parse routes always build a list, which is empty
        /// for a defective verb given no IDs.
        /// </summary>
        private readonly List<int> verbConjugationIDs;

        /// <summary>
        /// Leaves DescribeIForm null, so Parse never sets it; only file loading or the setter
        /// supply it.
        /// </summary>
        private VerbType(List<int> verbConjugationIDs_, bool isPastPartInvariable_, bool isDefective_, string ppiButLinksTo_,
            List<string> definedConjugations_)
            : this(verbConjugationIDs_, isPastPartInvariable_, isDefective_, ppiButLinksTo_, null, definedConjugations_)
        {
        }

        private VerbType(List<int> verbConjugationIDs_, bool isPastPartInvariable_, bool isDefective_, string ppiButLinksTo_,
            string describeIForm_, List<string> definedConjugations_)
        {
            verbConjugationIDs = verbConjugationIDs_;
            isPastPartInvariable = isPastPartInvariable_;
            isDefective = isDefective_;
            ppiButLinksTo = ppiButLinksTo_;
            DescribeIForm = describeIForm_;
            definedConjugations = definedConjugations_;
        }

        /// <summary>
        /// Settable after construction, yet Equals and GetHashCode read it, so changing it while
        /// the instance is a hash key would misplace that entry.
        /// </summary>
        public string DescribeIForm { get; set; }

        public List<int> getVerbConjugationIDs()
        {
            return verbConjugationIDs;
        }

        public bool isPastParticipleInvariable()
        {
            return isPastPartInvariable;
        }

        private bool IsDefective()
        {
            return isDefective;
        }

        private static VerbType parse(string verbInfinitive, bool isDefective, List<string> verbConjugationsStr_, string additionalInfo)
        {
            // Same steps as Parse, except that any comma selects the form-list branch and the
            // "mais" search is ordinal.
            AssertTool.AssertIsTrue(verbConjugationsStr_.Any() || isDefective);

            var verbConjugationIds = new List<int>();
            foreach (var s in verbConjugationsStr_)
                verbConjugationIds.Add(int.Parse(s.Replace(".", "")));

            List<string> definedConjugations = null;
            string ppiButLinksTo = null;
            var isPastPartInvariable = false;
            if (additionalInfo != null)
            {
                if (additionalInfo.Contains(","))
                {
                    definedConjugations = new List<string>();
                    definedConjugations.Add(verbInfinitive);
                    foreach (var s in TextTool.SplitString(additionalInfo, ", ", false))
                        definedConjugations.Add(s.ToUpper());
                    AssertTool.AssertIsTrue(definedConjugations.Count > 2);
                    logPPI("VERB HAS DEF CONJ: ", verbInfinitive);
                }
                else if (additionalInfo.Equals("Ne s'emploie qu'à l'infinitif"))
                {
                    definedConjugations = new List<string>();
                    definedConjugations.Add(verbInfinitive);
                    logPPI("VERB HAS ONLY INF: ", verbInfinitive);
                }
                else if (additionalInfo.Contains("Seule autre forme : "))
                {
                    definedConjugations = new List<string>();
                    definedConjugations.Add(verbInfinitive);

                    var ss = TextTool.SplitString(additionalInfo, " : ", false);
                    AssertTool.AssertIsTrue(ss.Length == 2);
                    definedConjugations.Add(ss[1].ToUpper());
                    logPPI("VERB HAS 1 FORM: ", verbInfinitive);
                }
                else
                {
                    AssertTool.AssertIsTrue(verbConjugationIds.Any());
                    isPastPartInvariable = true;
                    var i = additionalInfo.IndexOf("mais", StringComparison.Ordinal);
                    // ex. avoir_ind. présent 1er sg._eu_mais est
                    // ex. comparaître_ind. présent 1er sg._comparu
                    if (i > -1)
                        ppiButLinksTo = additionalInfo.Substring(i + "mais ".Length);
                    else
                        logPPI("VERB HAS PPI: ", verbInfinitive);
                }
            }
            else if (isDefective)
            {
                logPPI("VERB HAS DEF CONJ: ", verbInfinitive);
            }

            return new VerbType(verbConjugationIds, isPastPartInvariable, isDefective, ppiButLinksTo, definedConjugations);
        }

        private static void logPPI(string log, string verbInfinitive)
        {
        }

        public void Conjugate(ISet<string> outAllWords, bool normalize)
        {
            // Callable only on a defective verb with a non-empty form list; every stored form,
            // infinitive included, goes to WordDefinition.AddWord with the caller's normalize
            // flag.
            AssertTool.AssertIsTrue(IsDefective());
            AssertTool.AssertIsTrue(definedConjugations != null && definedConjugations.Any());
            foreach (var conj in definedConjugations)
                WordDefinition.AddWord(outAllWords, conj, normalize);
        }

        public List<string> getDefinedConjugations()
        {
            return definedConjugations;
        }

        public static VerbType parse(string s)
        {
            // An empty line returns null. Otherwise exactly six "_" fields are required, in
            // ToFileString's order, so no stored value may contain "_".
            if (!s.Any())
                return null;
            var splits = s.Split('_');
            AssertTool.AssertIsTrue(splits.Length == 6);
            // IDs and forms are "-" separated; an empty field gives an empty ID list but a null
            // form list.
            var conjugationIds = parseConjugationIDs(splits[0]);
            var definedConjugations = parseDefinedConjugations(splits[1]);
            // Empty text fields load as null, matching ToFileString writing null as nothing.
            var ppiButLinksTo = splits[2].Any() ? splits[2] : null;
            var describeIForm = splits[3].Any() ? splits[3] : null;
            // A flag is true only for exactly "1".
            var isPastParticipleInvariable = splits[4].Equals("1");
            var isDefective = splits[5].Equals("1");
            return new VerbType(conjugationIds, isPastParticipleInvariable, isDefective, ppiButLinksTo, describeIForm, definedConjugations);
        }

        public static VerbType Parse(string verbInfinitive, bool isDefective, List<string> verbConjugationsStr_, string additionalInfo)
        {
            // At least one conjugation ID or the defective flag is required.
            AssertTool.AssertIsTrue(verbConjugationsStr_.Any() || isDefective);

            var verbConjugationIds = new List<int>();
            // Dots are stripped before parsing, so "3.1" becomes 31, and a non-numeric entry
            // throws FormatException.
            foreach (var s in verbConjugationsStr_)
                verbConjugationIds.Add(int.Parse(s.Replace(".", "")));

            List<string> definedConjugations = null;
            string ppiButLinksTo = null;
            var isPastPartInvariable = false;
            if (additionalInfo != null)
            {
                // A comma marks a list of remaining forms unless the note contains ", e ".
                // Example: infinitive ABC with note "x, y" gives [ABC, X, Y]. The assertion needs
                // at least two parts after splitting on ", ", so a comma with no following space
                // fails.
                if (additionalInfo.Contains(",") && !additionalInfo.Contains(", e "))
                {
                    definedConjugations = new List<string>();
                    definedConjugations.Add(verbInfinitive);
                    foreach (string s in TextTool.SplitString(additionalInfo, ", ", false))
                        definedConjugations.Add(s.ToUpper());
                    AssertTool.AssertIsTrue(definedConjugations.Count > 2);
                    logPPI("VERB HAS DEF CONJ: ", verbInfinitive);
                }
                else if (additionalInfo.Equals("Ne s'emploie qu'à l'infinitif"))
                {
                    definedConjugations = new List<string> { verbInfinitive };

                    logPPI("VERB HAS ONLY INF: ", verbInfinitive);
                }
                else if (additionalInfo.Contains("Seule autre forme : "))
                {
                    definedConjugations = new List<string> { verbInfinitive };

                    // Exactly one " : " separator is asserted; the uppercased text after it
                    // becomes the single extra form, giving a two-element list.
                    var ss = TextTool.SplitString(additionalInfo, " : ", false);
                    AssertTool.AssertIsTrue(ss.Length == 2);
                    definedConjugations.Add(ss[1].ToUpper());
                    logPPI("VERB HAS 1 FORM: ", verbInfinitive);
                }
                else
                {
                    // Any other note is read as an invariable past participle, which needs at
                    // least one conjugation ID.
                    AssertTool.AssertIsTrue(verbConjugationIds.Any());
                    isPastPartInvariable = true;

                    // For the note "eu mais est", i is 3 and the substring from 3 + 5 = 8 yields
                    // "est".
                    var i = additionalInfo.IndexOf("mais");
                    // ex. avoir_ind. présent 1er sg._eu_mais est
                    // ex. comparaître_ind. présent 1er sg._comparu
                    if (i > -1)
                        ppiButLinksTo = additionalInfo.Substring(i + "mais ".Length);
                    else
                        logPPI("VERB HAS PPI: ", verbInfinitive);
                }
            }
            else if (isDefective)
            {
                // A defective verb with no note keeps definedConjugations null, so its label shows
                // only " déf.".
                logPPI("VERB HAS DEF CONJ: ", verbInfinitive);
            }

            return new VerbType(verbConjugationIds, isPastPartInvariable, isDefective, ppiButLinksTo, definedConjugations);
        }

        private static List<int> parseConjugationIDs(string s)
        {
            var l = new List<int>();
            // Returning an empty list rather than null keeps verbConjugationIDs non-null after
            // loading.
            if (s.Any())
            {
                var ss = s.Split('-');
                l.AddRange(ss.Select(int.Parse));
            }

            return l;
        }

        private static List<string> parseDefinedConjugations(string s)
        {
            if (!s.Any())
                return null;
            var ss = s.Split('-');
            return ss.ToList();
        }

        public override bool Equals(object o)
        {
            // Same reference is equal without comparing fields.
            if (this == o)
                return true;
            if (o is not VerbType that)
                return false;

            if (isPastPartInvariable != that.isPastPartInvariable)
                return false;
            if (isDefective != that.isDefective)
                return false;
            // Lists compare element by element in order, and a null list equals only another null
            // list.
            if (verbConjugationIDs != null ? !(that.verbConjugationIDs != null && verbConjugationIDs.SequenceEqual(that.verbConjugationIDs)) : that.verbConjugationIDs != null)
                return false;
            if (ppiButLinksTo != null ? !ppiButLinksTo.Equals(that.ppiButLinksTo) : that.ppiButLinksTo != null)
                return false;
            if (DescribeIForm != null ? !DescribeIForm.Equals(that.DescribeIForm) : that.DescribeIForm != null)
                return false;
            return definedConjugations != null ? that.definedConjugations != null && definedConjugations.SequenceEqual(that.definedConjugations) : that.definedConjugations == null;
        }

        public override int GetHashCode()
        {
            // Both lists are folded with the same 31-multiplier scheme, order-sensitive like
            // SequenceEqual, so equal instances get equal hashes.
            var result = verbConjugationIDs != null ? verbConjugationIDs.Aggregate(0, (h, x) => unchecked(31 * h + x)) : 0;
            result = 31 * result + (isPastPartInvariable ? 1 : 0);
            result = 31 * result + (isDefective ? 1 : 0);
            result = 31 * result + (ppiButLinksTo != null ? ppiButLinksTo.GetHashCode() : 0);
            result = 31 * result + (DescribeIForm != null ? DescribeIForm.GetHashCode() : 0);
            result = 31 * result + (definedConjugations != null ? definedConjugations.Aggregate(0, (h, x) => unchecked(31 * h + (x != null ? x.GetHashCode() : 0))) : 0);
            return result;
        }

        private static class Holder
        {
            public static Func<string, int> bwf;
        }

        public string ToDefString()
        {
            // getConjTypeStr starts with a space when non-empty. Example: two IDs and no flags
            // give "v. [cj. A ou B]", where A and B come from VerbConjugations.getBaseWord; a
            // defective verb starts "v. déf.".
            var s = "v." + getConjTypeStr();
            if (verbConjugationIDs.Any())
            {
                // The label assumes IDs and a defined-forms list never coexist; the assertion
                // stops rendering if they do.
                AssertTool.AssertNull(getDefinedConjugations());

                s += " [cj. ";
                for (var i = 0; i < verbConjugationIDs.Count; i++)
                {
                    var verbConjugationId = verbConjugationIDs[i];
                    s += (i > 0 ? " ou " : "") + VerbConjugations.getBaseWord(verbConjugationId);
                }
                s += "]";

                // DescribeIForm is shown only when the verb has IDs.
                if (DescribeIForm != null)
                    s += " (" + DescribeIForm + ")";
            }

            return s;
        }

        private string getConjTypeStr()
        {
            var s = "";
            if (IsDefective())
                s += " déf." + getDefinedConjugationsStr();
            if (isPastParticipleInvariable())
                s += " (p.p. inv." + (ppiButLinksTo != null ? " mais " + ppiButLinksTo : "") + ")";
            return s;
        }

        private string getDefinedConjugationsStr()
        {
            // Mirrors Parse's three note cases: one entry gives the infinitive-only phrase, two
            // the single-other-form phrase, more a lowercased comma list that also includes the
            // infinitive.
            if (getDefinedConjugations() == null || !getDefinedConjugations().Any())
                return "";

            if (getDefinedConjugations().Count == 1)
                return " (ne s'emploie qu'à l'infinitif)";

            if (getDefinedConjugations().Count == 2)
                return " (seule autre forme : " +
                    getDefinedConjugations()[1].ToLower() + ")";

            var s = " (";
            for (var i = 0; i < getDefinedConjugations().Count; i++)
                s += (i > 0 ? ", " : "") + getDefinedConjugations()[i].ToLower();
            s += ")";
            return s;
        }

        public string ToFileString()
        {
            var s = "";
            // Writes the six fields parse expects; null text fields become empty. Example: IDs [5,
            // 12], no forms, invariable participle, not defective gives "5-12____1_0". A form
            // containing "-" would split into extra entries when read back.
            for (var i = 0; i < verbConjugationIDs.Count; i++)
                s += (i != 0 ? "-" : "") + verbConjugationIDs[i];
            s += "_";
            if (definedConjugations != null)
            {
                for (var i = 0; i < definedConjugations.Count; i++)
                    s += (i != 0 ? "-" : "") + definedConjugations[i];
            }
            s += "_" + ppiButLinksTo +
                "_" + DescribeIForm + "_" + (isPastParticipleInvariable() ? '1' : '0') +
                "_" + (IsDefective() ? '1' : '0');
            return s;
        }
    }
}
