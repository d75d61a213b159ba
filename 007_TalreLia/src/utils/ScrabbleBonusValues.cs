/*
 * Holds the bonus points given for playing a given number of letters, each as a Pair of bonus
 * value and enabled flag keyed by letter count, and converts it to and from text such as
 * "7;50-8;75-!9;100", where '-' separates entries, ';' separates count from bonus and a leading
 * '!' marks a disabled entry. Parse, ParseAndFill and BuildFromSimplifiedValues build instances.
 * ParseAndFill and BuildFromSimplifiedValues also add any letter count from the 7 to 10 defaults
 * that is missing, as a disabled entry. The text and dictionary outputs can be cut at a maximum
 * letter count.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.tools;
using Newtonsoft.Json;

#endregion

namespace TalreLia.utils;

[Serializable]
public class ScrabbleBonusValues {
    const char MAIN_SEPARATOR = '-';
    const char SUB_SEPARATOR = ';';
    const char IS_DISABLED_CHAR = '!';

    /// <summary>
    /// An empty string gives an empty dictionary. A repeated letter count makes Dictionary.Add
    /// throw, and an entry without exactly one ';' fails the assertion.
    /// </summary>
    public static ScrabbleBonusValues Parse(string text) {
        Dictionary<int, Pair<int, bool>> scrabbleBonusScores = new Dictionary<int, Pair<int, bool>>();

        if (text.Any()) {
			string[] scrabbleScoreStrings = text.Split(MAIN_SEPARATOR);
			AssertTool.AssertIsTrue(scrabbleScoreStrings.Any());

			foreach (string scrabbleScoreString in scrabbleScoreStrings) {
				string[] strings = scrabbleScoreString.Split(SUB_SEPARATOR);
				AssertTool.AssertIsTrue(strings.Length == 2);

				// Only the first character is checked: "!9;100" gives key 9, bonus 100, disabled,
				// while "9;100" gives the same entry enabled.
				bool isBonusEnabled = strings[0][0] != IS_DISABLED_CHAR;
				int playedLettersNumber = int.Parse(isBonusEnabled ? strings[0] : strings[0][1..]);
				scrabbleBonusScores.Add(playedLettersNumber, new Pair<int, bool>(int.Parse(strings[1]), isBonusEnabled));
			}
		}

        return new ScrabbleBonusValues(scrabbleBonusScores);
    }

	/// <summary>
	/// Leaves Dictionary null until it is set, for example by JSON deserialization through the
	/// public setter.
	/// </summary>
	public ScrabbleBonusValues() {
	}

    public ScrabbleBonusValues(Dictionary<int, Pair<int, bool>> scrabbleBonusValues) {
        Dictionary = scrabbleBonusValues;
    }

    /// <summary>
    /// Maps a played letter count to a Pair whose first item is the bonus points and whose second
    /// is whether that bonus is enabled.
    /// </summary>
    [JsonProperty("Dictionary")] public Dictionary<int, Pair<int, bool>> Dictionary { get; set; }

    /// <summary>
    /// Each access parses the default text again, so every caller gets its own instance and may add
    /// entries to it.
    /// </summary>
    [JsonIgnore]
    public static ScrabbleBonusValues DefaultAllBonusValue => Parse(DefaultAllBonusTextValue);

    [JsonIgnore]
    public static string DefaultAllBonusTextValue {
        get {
            string defaultAllBonusText = "";

            for (int i = 7; i <= 10; ++i) {
                defaultAllBonusText += (i > 7 ? MAIN_SEPARATOR.ToString() : "") + i + SUB_SEPARATOR + GetDefaultBonus(i);
            }

            return defaultAllBonusText;
        }
    }

    /// <summary>
    /// Keys above maxPlayedLettersNumber are dropped and disabled bonuses become 0. For example,
    /// {7:(50,on), 8:(75,off), 9:(100,on)} with max 8 gives {7:50, 8:0}.
    /// </summary>
    public Dictionary<int, int> GetSimplifiedValues(int maxPlayedLettersNumber) {
        Dictionary<int, int> result = new Dictionary<int, int>();

        foreach (KeyValuePair<int, Pair<int, bool>> pair in Dictionary) {
            int updatedKey = pair.Key;
            if (updatedKey <= maxPlayedLettersNumber) {
                result.Add(updatedKey, pair.Value.second ? pair.Value.first : 0);
            }
        }

        return result;
    }

    /// <summary>
    /// Emits only bonus values, with "0" for disabled ones, taken by position in sorted key order.
    /// The last index is max minus the smallest key, capped at the list end: keys 7..10 with max 8
    /// give index 1, so "50-75". Needs at least one key, since updatedKeys[0] is read.
    /// </summary>
    public string GetBonusText(int maxPlayedLettersNumber) {
        List<int> updatedKeys = new List<int>(Dictionary.Keys);
        updatedKeys.Sort();

        string bonusText = "";
        int maximumIndex = Math.Min(updatedKeys.Count - 1, maxPlayedLettersNumber - updatedKeys[0]);
        for (int i = 0; i <= maximumIndex; ++i) {
            int updatedKey = updatedKeys[i];
            bonusText += (Dictionary[updatedKey].second ? Dictionary[updatedKey].first.ToString() : "0") +
                         (i < maximumIndex ? MAIN_SEPARATOR.ToString() : "");
        }

        return bonusText;
    }

    /// <summary>
    /// Starts at 50 for 7 letters and adds 25 per extra letter: 7 gives 50 and 10 gives 125.
    /// </summary>
    static int GetDefaultBonus(int lettersNumber) {
        return 50 + ((lettersNumber - 7) * 25);
    }

    /// <summary>
    /// Writes every entry in ascending key order, keeping the '!' marker for disabled ones, so the
    /// result can be read back by Parse.
    /// </summary>
    public override string ToString() {
        List<int> sortedKeys = new List<int>(Dictionary.Keys);
        sortedKeys.Sort();

        string result = "";
        for (int i = 0; i < sortedKeys.Count; i++) {
            int key = sortedKeys[i];
            result += (Dictionary[key].second ? "" : IS_DISABLED_CHAR.ToString()) + key + SUB_SEPARATOR +
                      Dictionary[key].first + (i == sortedKeys.Count - 1 ? "" : MAIN_SEPARATOR.ToString());
        }

        return result;
    }

    /// <summary>
    /// Every given entry becomes enabled. Default keys the input lacks are added as disabled with
    /// their default bonus, so {7:60} becomes 7;60 enabled plus 8, 9 and 10 disabled at 75, 100 and
    /// 125.
    /// </summary>
    public static ScrabbleBonusValues BuildFromSimplifiedValues(Dictionary<int, int> scrabbleBonusValues) {
        Dictionary<int, Pair<int, bool>> bonusScrabbleValues = new Dictionary<int, Pair<int, bool>>();

        foreach (KeyValuePair<int, int> pair in scrabbleBonusValues) {
            bonusScrabbleValues.Add(pair.Key, new Pair<int, bool>(pair.Value, true));
        }

        foreach (KeyValuePair<int, Pair<int, bool>> keyValuePair in DefaultAllBonusValue.Dictionary) {
            int key = keyValuePair.Key;
            if (!bonusScrabbleValues.ContainsKey(key)) {
                bonusScrabbleValues.Add(key, new Pair<int, bool>(keyValuePair.Value.first, false));
            }
        }

        return new ScrabbleBonusValues(bonusScrabbleValues);
    }

    /// <summary>
    /// Both instances must hold the same number of keys, but only keys up to maxComparedKey are
    /// compared, as whole Pairs (bonus and flag).
    /// </summary>
    public bool Equals(object o, int maxComparedKey) {
        if (this == o) {
            return true;
        }

        if (o == null || GetType() != o.GetType()) {
            return false;
        }

        ScrabbleBonusValues that = (ScrabbleBonusValues)o;
        if (that.Dictionary.Keys.Count != Dictionary.Keys.Count) {
            return false;
        }

        foreach (int key in Dictionary.Keys) {
            if (key <= maxComparedKey) {
                if (!that.Dictionary.Keys.Contains(key)) {
                    return false;
                } else if (!that.Dictionary[key].Equals(Dictionary[key])) {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Compares keys up to 10, the highest letter count in the defaults.
    /// </summary>
    public override bool Equals(object o) {
        return Equals(o, 10);
    }

    /// <summary>
    /// Combines every key and its Pair in sorted key order, so the hash does not depend on
    /// dictionary enumeration order.
    /// </summary>
    public override int GetHashCode() {
        List<int> sortedKeys = new List<int>(Dictionary.Keys);
        sortedKeys.Sort();

        int result = 0;
        foreach (int key in sortedKeys) {
            result += (31 * result) + key.GetHashCode();
            result += (31 * result) + Dictionary[key].GetHashCode();
        }

        return result;
    }

    /// <summary>
    /// Reads the bonus whether or not it is enabled. A missing key throws KeyNotFoundException, so
    /// check with DoesBonusExist first.
    /// </summary>
    public int GetBonus(int lettersNumber) {
        return Dictionary[lettersNumber].first;
    }

    public bool IsBonusEnabled(int playedLettersNumber) {
        return Dictionary[playedLettersNumber].second;
    }

    public bool DoesBonusExist(int lettersNumber) {
        return Dictionary.ContainsKey(lettersNumber);
    }

    /// <summary>
    /// Unlike ToString, disabled entries are left out entirely rather than marked with '!'. The
    /// same positional cut as GetBonusText is applied, and a '-' is written only once something is
    /// already in the result.
    /// </summary>
    public string ToFileString(int maxPlayedLetters) {
        List<int> sortedKeys = new List<int>(Dictionary.Keys);
        sortedKeys.Sort();

        string result = "";
        int maximumIndex = Math.Min(sortedKeys.Count - 1, maxPlayedLetters - sortedKeys[0]);
        for (int i = 0; i <= maximumIndex; i++) {
            int key = sortedKeys[i];
            if (Dictionary[key].second) {
                result += result.Any() ? MAIN_SEPARATOR.ToString() : "";
                result += key + SUB_SEPARATOR.ToString() + Dictionary[key].first;
            }
        }

        return result;
    }

    /// <summary>
    /// Fills in the 7 to 10 defaults the parsed text lacks as disabled entries, so "8;80" yields an
    /// enabled 8 plus disabled 7, 9 and 10.
    /// </summary>
    public static ScrabbleBonusValues ParseAndFill(string bonusString) {
        ScrabbleBonusValues scrabbleBonuses = Parse(bonusString);

        ScrabbleBonusValues defaultScrabbleBonusValues = DefaultAllBonusValue;
        foreach (int bonusExistingKey in defaultScrabbleBonusValues.Dictionary.Keys) {
            if (!scrabbleBonuses.DoesBonusExist(bonusExistingKey)) {
                scrabbleBonuses.Dictionary.Add(bonusExistingKey,
                    new Pair<int, bool>(defaultScrabbleBonusValues.Dictionary[bonusExistingKey].first, false));
            }
        }

        return scrabbleBonuses;
    }
}
