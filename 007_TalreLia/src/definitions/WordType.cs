/*
 * Represents the grammatical category of a dictionary word: a part of speech, an optional gender,
 * a plural flag and, for verbs, a VerbType. Instances come from two text forms. Dictionary
 * abbreviations such as "n.f.pl." go through Parse, and the pipe-separated storage form written by
 * ToFileString goes through parse(string). ToDefString turns a word type back into abbreviation
 * text. The nested helpers map the Type and Gender enums to and from their text forms, and both
 * parsers and both writers rely on them.
 */
using System.Diagnostics.CodeAnalysis;

using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.definitions {
    public class WordType {
        /// <summary>
        /// Only MALE or FEMALE adds a marker to ToDefString. The stored id comes from
        /// GenderHelper.getId.
        /// </summary>
        private readonly Gender gender;
        private readonly bool isPlural;

        /// <summary>
        /// Compared in Equals and hashed in GetHashCode, together with gender, isPlural and
        /// verbType.
        /// </summary>
        private readonly Type type;

        /// <summary>
        /// Holds a reference to the caller's VerbType object, so SetDescribeIForm changes an object
        /// that other holders of that reference also see.
        /// </summary>
        public readonly VerbType verbType;

        /// <summary>
        /// The only public way to attach a VerbType. It forces Type.VERB, no gender and singular.
        /// </summary>
        public WordType(VerbType verbType) : this(Type.VERB, Gender.NONE, false, verbType) { }

        private WordType(Type type_, Gender gender_) : this(type_, gender_, false) { }

        private WordType(Type type_, bool isPlural_) : this(type_, Gender.NONE, isPlural_) { }

        private WordType(Type type_, Gender gender_, bool isPlural_) : this(type_, gender_, isPlural_, null) { }

        /// <summary>
        /// Every constructor chains down to this one, so all four fields are set in one place.
        /// </summary>
        private WordType(Type type_, Gender gender_, bool isPlural_, VerbType? verbType_) {
            type = type_;
            gender = gender_;
            isPlural = isPlural_;
            verbType = verbType_;
        }

        /// <summary>
        /// Builds a genderless, singular type with no VerbType. This is also allowed for Type.VERB,
        /// and then getVerbType returns null.
        /// </summary>
        public WordType(Type type_) : this(type_, Gender.NONE) { }

        public bool isVerb() {
            return type == Type.VERB;
        }

        public Type getType() {
            return type;
        }

        public bool isType(Type type_) {
            return type == type_;
        }

        /// <summary>
        /// Returns null unless a VerbType was supplied, either through the VerbType constructor or
        /// through the verb field of parse(string).
        /// </summary>
        public VerbType getVerbType() {
            return verbType;
        }

        /// <summary>
        /// Checks whether typeStr equals the leading segment, up to and including the first dot, of
        /// any non-special abbreviation. For example, "adj.num.card." yields "adj." and "pr.indéf."
        /// yields "pr.", so "pr." and "v." match, but a full form such as "pr.indéf." does not.
        /// AYANT and EMPTY are skipped because their abbreviations are not dot-terminated type
        /// codes.
        /// </summary>
        public static bool isType(string typeStr) {
            foreach (Type type in Enum.GetValues<Type>()) {
                if ((TypeHelper.isSpecial(type)) || (!TextTool.Substring(TypeHelper.getAbbrv(type), 0, TypeHelper.getAbbrv(type).IndexOf(".", StringComparison.Ordinal) + 1).Equals(typeStr))) continue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same table as the public Parse but does not log before the fallback assertion.
        /// </summary>
        private static WordType parse(string type, WordType? previousWordType) {
            switch (type) {
                case "n.":
                    return new WordType(Type.NOUN);
                case "n.f.":
                    return new WordType(Type.NOUN, Gender.FEMALE);
                case "n.m.":
                    return new WordType(Type.NOUN, Gender.MALE);
                case "n.f.pl.":
                    return new WordType(Type.NOUN, Gender.FEMALE, true);
                case "n.m.pl.":
                    return new WordType(Type.NOUN, Gender.MALE, true);
                case "adj.":
                    return new WordType(Type.ADJECTIVE);
                case "adj.f.":
                    return new WordType(Type.ADJECTIVE, Gender.FEMALE);
                case "adj.m.":
                    return new WordType(Type.ADJECTIVE, Gender.MALE);
                case "adj.pl.":
                    return new WordType(Type.ADJECTIVE, true);
                case "adj.f.pl.":
                    return new WordType(Type.ADJECTIVE, Gender.FEMALE, true);
                case "adj.m.pl.":
                    return new WordType(Type.ADJECTIVE, Gender.MALE, true);
                case "adj.dém.":
                    return new WordType(Type.DEMONSTRATIVE_ADJECTIVE);
                case "adj.indéf.":
                    return new WordType(Type.UNDEFINED_ADJECTIVE);
                case "adj.poss.":
                    return new WordType(Type.POSSESSIVE_ADJECTIVE);
                case "adj.num.card.":
                    return new WordType(Type.NUMERAL_CARDINAL_ADJECTIVE);
                case "adj.num.ord.":
                    return new WordType(Type.NUMERAL_ORDINAL_ADJECTIVE);
                case "adv.":
                    return new WordType(Type.ADVERB);
                case "loc.":
                    return new WordType(Type.LOCUTION);
                case "interj.":
                    return new WordType(Type.INTERJECTION);
                case "prép.":
                    return new WordType(Type.PREPOSITION);
                case "art.":
                    return new WordType(Type.ARTICLE);
                case "pr.indéf.":
                    return new WordType(Type.UNDEF_PRONOUN);
                case "pr.indéf.pl.":
                    return new WordType(Type.UNDEF_PRONOUN, true);
                case "pr.relat.":
                    return new WordType(Type.RELATIVE_PRONOUN);
                case "pr.int.":
                    return new WordType(Type.INTERROGATIVE_PRONOUN);
                case "pr.dém.":
                    return new WordType(Type.DEMONSTRATIVE_PRONOUN);
                case "pr.pers.":
                    return new WordType(Type.PERSONAL_PRONOUN);
                case "pr.poss.":
                    return new WordType(Type.POSSESSIVE_PRONOUN);
                case "conj.":
                    return new WordType(Type.CONJONCTION);
                // A bare gender suffix is accepted only right after a singular noun type. It
                // produces a new feminine singular noun and leaves the previous object unchanged.
                case "f.":
                    AssertTool.AssertIsTrue(previousWordType is { type: Type.NOUN, isPlural: false });
                    return new WordType(Type.NOUN, Gender.FEMALE);
                // The plural counterpart of "f.": it needs a plural noun as the previous type.
                case "f.pl.":
                    AssertTool.AssertIsTrue(previousWordType is { type: Type.NOUN, isPlural: true });
                    return new WordType(Type.NOUN, Gender.FEMALE, true);
                // The bare "int." and "indéf." forms only need some previous type to exist,
                // whatever its kind.
                case "int.":
                    AssertTool.AssertIsTrue(previousWordType != null);
                    return new WordType(Type.INTERROGATIVE_PRONOUN);
                case "indéf.":
                    AssertTool.AssertIsTrue(previousWordType != null);
                    return new WordType(Type.UNDEF_PRONOUN);
            }

            AssertTool.ShouldNotBeCalled();
            return null;
        }

        /// <summary>
        /// This is the longest code in the Parse tables: "adj.num.card." is 13 characters.
        /// </summary>
        public static int maxTypeLength() {
            return "adj.num.card.".Length;
        }

        /// <summary>
        /// Returns false for eight kinds of word that take no plural form. Every other Type returns
        /// true, including AYANT and EMPTY.
        /// </summary>
        public bool canBePluralized() {
            return (type != Type.VERB)
               && (type != Type.ADVERB)
               && (type != Type.INTERJECTION)
               && (type != Type.PREPOSITION)
               && (type != Type.ARTICLE)
               && (type != Type.CONJONCTION)
               && (type != Type.POSSESSIVE_ADJECTIVE)
               && (type != Type.PERSONAL_PRONOUN);
        }

        /// <summary>
        /// Reads the storage form produced by ToFileString: abbreviation, verb data, gender id and
        /// plural flag, separated by '|', in exactly four fields. For example, "adj.||2|0" gives a
        /// masculine singular adjective, and an empty first field maps to EMPTY because that is the
        /// only type whose abbreviation is "". Only "1" counts as plural. Any other text, including
        /// "true", gives singular.
        /// </summary>
        public static WordType parse(string s) {
            string[] lexicalInformation = s.Split('|');
            AssertTool.AssertIsTrue(lexicalInformation.Length == 4);
            // Both the abbreviation lookup and the gender lookup below do exact string matching,
            // so surrounding spaces make them fail.
            Type type_ = TypeHelper.getFromAbbrv(lexicalInformation[0]);
            VerbType? verbType_ = VerbType.parse(lexicalInformation[1]);
            Gender gender_ = GenderHelper.getFromID(lexicalInformation[2]);
            bool isPlural_ = lexicalInformation[3].Equals("1");
            return new WordType(type_, gender_, isPlural_, verbType_);
        }

        /// <summary>
        /// Maps a dictionary abbreviation to a new WordType by exact, case-sensitive match.
        /// Accented codes such as "prép." must match character for character. previousWordType is
        /// only consulted for the four suffix-only codes at the end of the table.
        /// </summary>
        public static WordType Parse(string type, WordType? previousWordType) {
            switch (type) {
                case "n.":
                    return new WordType(Type.NOUN);
                case "n.f.":
                    return new WordType(Type.NOUN, Gender.FEMALE);
                case "n.m.":
                    return new WordType(Type.NOUN, Gender.MALE);
                case "n.f.pl.":
                    return new WordType(Type.NOUN, Gender.FEMALE, true);
                case "n.m.pl.":
                    return new WordType(Type.NOUN, Gender.MALE, true);
                case "adj.":
                    return new WordType(Type.ADJECTIVE);
                case "adj.f.":
                    return new WordType(Type.ADJECTIVE, Gender.FEMALE);
                case "adj.m.":
                    return new WordType(Type.ADJECTIVE, Gender.MALE);
                case "adj.pl.":
                    return new WordType(Type.ADJECTIVE, true);
                case "adj.f.pl.":
                    return new WordType(Type.ADJECTIVE, Gender.FEMALE, true);
                case "adj.m.pl.":
                    return new WordType(Type.ADJECTIVE, Gender.MALE, true);
                case "adj.dém.":
                    return new WordType(Type.DEMONSTRATIVE_ADJECTIVE);
                case "adj.indéf.":
                    return new WordType(Type.UNDEFINED_ADJECTIVE);
                case "adj.poss.":
                    return new WordType(Type.POSSESSIVE_ADJECTIVE);
                case "adj.num.card.":
                    return new WordType(Type.NUMERAL_CARDINAL_ADJECTIVE);
                case "adj.num.ord.":
                    return new WordType(Type.NUMERAL_ORDINAL_ADJECTIVE);
                case "adv.":
                    return new WordType(Type.ADVERB);
                case "loc.":
                    return new WordType(Type.LOCUTION);
                case "interj.":
                    return new WordType(Type.INTERJECTION);
                case "prép.":
                    return new WordType(Type.PREPOSITION);
                case "art.":
                    return new WordType(Type.ARTICLE);
                case "pr.indéf.":
                    return new WordType(Type.UNDEF_PRONOUN);
                case "pr.indéf.pl.":
                    return new WordType(Type.UNDEF_PRONOUN, true);
                case "pr.relat.":
                    return new WordType(Type.RELATIVE_PRONOUN);
                case "pr.int.":
                    return new WordType(Type.INTERROGATIVE_PRONOUN);
                case "pr.dém.":
                    return new WordType(Type.DEMONSTRATIVE_PRONOUN);
                case "pr.pers.":
                    return new WordType(Type.PERSONAL_PRONOUN);
                case "pr.poss.":
                    return new WordType(Type.POSSESSIVE_PRONOUN);
                case "conj.":
                    return new WordType(Type.CONJONCTION);
                case "f.":
                    AssertTool.AssertIsTrue(previousWordType is { type: Type.NOUN, isPlural: false });
                    return new WordType(Type.NOUN, Gender.FEMALE);
                case "f.pl.":
                    AssertTool.AssertIsTrue(previousWordType is { type: Type.NOUN, isPlural: true });
                    return new WordType(Type.NOUN, Gender.FEMALE, true);
                case "int.":
                    AssertTool.AssertIsTrue(previousWordType != null);
                    return new WordType(Type.INTERROGATIVE_PRONOUN);
                case "indéf.":
                    AssertTool.AssertIsTrue(previousWordType != null);
                    return new WordType(Type.UNDEF_PRONOUN);
            }

            // The unknown code is logged before ShouldNotBeCalled. If that call returns, the
            // method yields null.
            Logger.Log("CRASH: " + type);
            AssertTool.ShouldNotBeCalled();
            return null;
        }

        /// <summary>
        /// Two word types are equal when all four components match. A pair of null verb types
        /// counts as equal, and otherwise the check relies on VerbType.Equals. The first check is a
        /// reference comparison because no == operator is defined here.
        /// </summary>
        public override bool Equals(object? o) {
            if (this == o) return true;
            if (o is not WordType wordType) return false;

            if (isPlural != wordType.isPlural) return false;
            if (verbType != null ? !verbType.Equals(wordType.verbType) : wordType.verbType != null) return false;
            if (type != wordType.type) return false;
            return gender == wordType.gender;
        }

        /// <summary>
        /// Combines the same four fields that Equals compares, using a multiplier of 31, so equal
        /// objects get equal hashes. For example, a plural word with no verb type starts from 1 and
        /// becomes 31 after the verb step, before type and gender are mixed in.
        /// </summary>
        public override int GetHashCode() {
            int result = isPlural ? 1 : 0;
            result = 31 * result + (verbType != null ? verbType.GetHashCode() : 0);
            result = 31 * result + type.GetHashCode();
            result = 31 * result + gender.GetHashCode();
            return result;
        }

        /// <summary>
        /// Verbs use VerbType's own text, so their gender and plural flag are ignored here.
        /// Otherwise the result is the abbreviation, then "m." or "f.", then "pl.". For example, a
        /// feminine plural adjective gives "adj.f.pl.", which Parse reads back to an equal
        /// WordType.
        /// </summary>
        public string ToDefString() {
            if (verbType != null) return verbType.ToDefString();

            string genderString = gender == Gender.MALE ? "m." : gender == Gender.FEMALE ? "f." : "";

            string pluralString = isPlural ? "pl." : "";

            return WordType.TypeHelper.getAbbrv(type) + genderString + pluralString;
        }

        /// <summary>
        /// Asserts that a verb type is present, then writes through the shared VerbType reference.
        /// </summary>
        public void SetDescribeIForm(string describeIForm) {
            AssertTool.AssertNotNull(verbType);

            verbType.DescribeIForm = describeIForm;
        }

        /// <summary>
        /// Writes the four-field form that parse(string) reads back. A masculine singular adjective
        /// becomes "adj.||2|0", with the verb field left empty when there is no VerbType.
        /// </summary>
        public string ToFileString() {
            return WordType.TypeHelper.getAbbrv(type) + "|" + (verbType != null ? verbType.ToFileString() : "") + "|" + WordType.GenderHelper.getId(gender) + "|" + (isPlural ? '1' : '0');
        }

        /// <summary>
        /// AYANT and EMPTY are flagged by TypeHelper.isSpecial, and isType(string) excludes them.
        /// </summary>
        public enum Type { VERB, ADJECTIVE, NOUN, ADVERB, LOCUTION, INTERJECTION, PREPOSITION, ARTICLE, CONJONCTION, UNDEF_PRONOUN, RELATIVE_PRONOUN, INTERROGATIVE_PRONOUN, DEMONSTRATIVE_PRONOUN, PERSONAL_PRONOUN, POSSESSIVE_PRONOUN, DEMONSTRATIVE_ADJECTIVE, UNDEFINED_ADJECTIVE, POSSESSIVE_ADJECTIVE, NUMERAL_CARDINAL_ADJECTIVE, NUMERAL_ORDINAL_ADJECTIVE, AYANT, EMPTY }

        public enum Gender { NONE, FEMALE, MALE }

        public static class TypeHelper {
            public static bool isSpecial(Type type) {
                return (type == Type.AYANT) || (type == Type.EMPTY);
            }

            /// <summary>
            /// Each Type has a distinct abbreviation, which lets getFromAbbrv invert this mapping
            /// by searching. A value outside the declared enum members throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public static string getAbbrv(Type type) {
                switch (type) {
                    case Type.VERB:
                        return "v.";
                    case Type.ADJECTIVE:
                        return "adj.";
                    case Type.NOUN:
                        return "n.";
                    case Type.ADVERB:
                        return "adv.";
                    case Type.LOCUTION:
                        return "loc.";
                    case Type.INTERJECTION:
                        return "interj.";
                    case Type.PREPOSITION:
                        return "prép.";
                    case Type.ARTICLE:
                        return "art.";
                    case Type.CONJONCTION:
                        return "conj.";
                    case Type.UNDEF_PRONOUN:
                        return "pr.indéf.";
                    case Type.RELATIVE_PRONOUN:
                        return "pr.relat.";
                    case Type.INTERROGATIVE_PRONOUN:
                        return "pr.int.";
                    case Type.DEMONSTRATIVE_PRONOUN:
                        return "pr.dém.";
                    case Type.PERSONAL_PRONOUN:
                        return "pr.pers.";
                    case Type.POSSESSIVE_PRONOUN:
                        return "pr.poss.";
                    case Type.DEMONSTRATIVE_ADJECTIVE:
                        return "adj.dém.";
                    case Type.UNDEFINED_ADJECTIVE:
                        return "adj.indéf.";
                    case Type.POSSESSIVE_ADJECTIVE:
                        return "adj.poss.";
                    case Type.NUMERAL_CARDINAL_ADJECTIVE:
                        return "adj.num.card.";
                    case Type.NUMERAL_ORDINAL_ADJECTIVE:
                        return "adj.num.ord.";
                    case Type.AYANT:
                        return "participe présent du v. avoir.";
                    case Type.EMPTY:
                        return "";
                    default:
                        throw new ArgumentOutOfRangeException(nameof(type), type, null);
                }
            }

            /// <summary>
            /// Searches all Type values in declaration order for an exact abbreviation match. With
            /// no match it calls ShouldNotBeCalled and then falls back to NOUN.
            /// </summary>
            public static Type getFromAbbrv(string s) {
                foreach (Type type in Enum.GetValues<Type>()) {
                    if (s.Equals(getAbbrv(type))) return type;
                }
                AssertTool.ShouldNotBeCalled();
                return Type.NOUN;
            }
        }

        public class GenderHelper {
            /// <summary>
            /// Returns the numeric id that ToFileString writes in the gender field: 0 for none, 1
            /// for female, 2 for male.
            /// </summary>
            public static int getId(Gender gender) {
                switch (gender) {
                    case Gender.NONE:
                        return 0;
                    case Gender.FEMALE:
                        return 1;
                    case Gender.MALE:
                        return 2;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(gender), gender, null);
                }
            }

            /// <summary>
            /// Compares idStr against each id converted to text, so only "0", "1" and "2" are
            /// recognized. Anything else reaches ShouldNotBeCalled, and the method then returns
            /// NONE.
            /// </summary>
            public static Gender getFromID(string idStr) {
                foreach (Gender gender in Enum.GetValues<Gender>()) {
                    if (idStr.Equals(getId(gender) + "")) return gender;
                }

                AssertTool.ShouldNotBeCalled();
                return Gender.NONE;
            }
        }
    }
}
