/*
 * Turns one raw dictionary line into WordDefinition objects, expands each into the set of word
 * forms it covers, and converts definitions to and from a separator-delimited file line. Build
 * first splits the line into numbered senses with TrySplitDefinitions. It then walks each sense
 * with a single character cursor: every TryGet/Retrieve helper takes the current index, consumes
 * its construct if it is present, and returns the new index, so the calls must run in the order
 * the line format expects. The parsed pieces go to BuildAllWords, which fills a HashSet through
 * HandleNonVerbWord and HandleVerb. Parse rebuilds a definition from the twelve fields that
 * ToFileString writes.
 */
using static TalreLia.tools.AssertTool;
using static TalreLia.tools.TextTool;
using static TalreLia.utils.Logger;

namespace TalreLia.definitions;

using System;
using System.Collections.Generic;
using System.Linq;
using utils;
using tools;

public class WordDefinition : BaseWordDefinition
{


    /// <summary>
    /// Terminations longer than this many characters are appended whole instead of replacing the
    /// end of the base word (see the default rule in HandleNonVerbWord).
    /// </summary>
    private const int MaxTerminationLength = 6;


    /// <summary>
    /// Target of a "--&gt;" reference; Build leaves it null when the sense has none.
    /// </summary>
    private SendsBackTo SendsBackTo { get; set; }

    /// <summary>
    /// The sense (whole line or one numbered sense) this definition was built from.
    /// </summary>
    public SplitDefinition SplitDefinition { get; set; }


    private WordDefinition(SplitDefinition splitDefinition, List<string> baseWords_, List<bool> invariables_, List<string> prefixes_, List<List<InvOrNotWord>> terminations_
        , List<WordInfo> wordInfo_, PluralOrFeminineInfo pluralsOrFeminines_, List<WordType> wordTypes_, string invButSendsTo_, List<string> equalsToList_
        , SendsBackTo sendsBackTo, List<PureDefinition> pureDefinitions_)
        : base(baseWords_, invariables_, wordInfo_, prefixes_, terminations_, pluralsOrFeminines_, wordTypes_, invButSendsTo_, equalsToList_, pureDefinitions_)
    {

        SplitDefinition = splitDefinition;
        SendsBackTo = sendsBackTo;

    }

    /// <summary>
    /// ISet.Add ignores duplicates, so the same form produced by several rules is stored once; with
    /// normalize set, TextTool.NormalizeWord is applied before insertion.
    /// </summary>
    public static void AddWord(ISet<string> words, string word, bool normalize)
    {
        words.Add(normalize ? TextTool.NormalizeWord(word) : word);
    }


    public int GetSplitDefinitionId()
    {
        return SplitDefinition.getDefinitionID();
    }

    public SendsBackTo GetSendsBackTo()
    {
        return SendsBackTo;
    }

	/// <summary>
	/// Returns one (word forms, definition) pair per sense that yields at least one form. The line
	/// must be non-empty, and every helper below indexes the string without bounds checks, so a
	/// construct that is cut off ends in an IndexOutOfRangeException.
	/// </summary>
	public static List<Pair<HashSet<string>, WordDefinition>> Build(char previousChar, string line)
	{

        // Only logs when the normalized upper-case first letter differs from previousChar; parsing
        // does not depend on it.
        if (previousChar != NormalizeChar(char.ToUpper(line[0])))
        {
            Log("NEW CHAR: " + line);
        }


		var result = new List<Pair<HashSet<string>, WordDefinition>>();
		// Each numbered sense is parsed on its own copy of the head text, so the same base word
		// can give several definitions.
		foreach (var splitDefinition in TrySplitDefinitions(line))
		{


			
			string baseDefinition = splitDefinition.getDefinition();




			int charIndex = 0;

			char currentChar = baseDefinition[charIndex];


            //#*!* TRY GET WORDS
            var currentBaseWords = new List<string>();
            var invariables_ = new List<bool>();
			var currentTerminations = new List<List<InvOrNotWord>>();

			var currentBaseWord = "";

			// Reads the head word letter by letter until ',', ' ' or the broken pipe; a non-letter
			// fails the assertion.
			do
			{
				AssertIsTrue(char.IsLetter(currentChar));
				currentBaseWord += currentChar;
				charIndex++;
				currentChar = baseDefinition[charIndex];
			}
			while (currentChar != ',' && currentChar != ' ' && currentChar != '\u00a6');
            currentBaseWords.Add(currentBaseWord);
            // invariables_ stays index-aligned with currentBaseWords; TryGetInvBut may later set
            // entry 0 to true.
            invariables_.Add(currentChar == '\u00a6'); //broken pipe, meaning the word is invariable

            if (currentChar == '\u00a6')
			{
                // Skipping the broken pipe lets the following ' ' check consume the separator
                // before the pronunciations.
                charIndex++; //avance le '¦'
                currentChar = baseDefinition[charIndex];
			}

			if (currentChar == ' ') // espace avant pronociations facultative
			{
				charIndex++;
			}


			//#*!* TRY GET PRONUNCIATIONS
			List<string> currentPronunciations = new List<string>();
			// When the word is followed by ',' none of the next helpers match, so the cursor stays
			// on the comma for TryGetTerminations.
			charIndex = TryGetPronunciations(baseDefinition, charIndex, currentPronunciations);


			//#*!* TRY GET EQUALS TO
			var currentEqualsTo = new List<string>();
			charIndex = TryGetEqualsTo(baseDefinition, charIndex, currentEqualsTo);


			string? invButSendsTo = null;

			var tryGetInvBut = TryGetInvBut(baseDefinition, charIndex, invariables_);


			if (tryGetInvBut != null)
			{
				charIndex = tryGetInvBut.first;
				invButSendsTo = tryGetInvBut.second;
			}
			var currentPrefixes = new List<string>();
			// canAddNullPrefix is true, so a null is stored when no bracket is present, keeping
			// one prefix per base word.
			charIndex = TryGetPrefix(baseDefinition, charIndex, currentPrefixes, true);


			// #*!* TRY GET TERMINATION

			currentTerminations.Add(new List<InvOrNotWord>());
			// Slot 0 of currentTerminations belongs to the first base word, and slot 1 to the
			// alternative word read below.
			charIndex = TryGetTerminations(baseDefinition, charIndex, currentTerminations[0]);



			// An "ou " after the first word introduces a second base word with its own prefix and
			// terminations.
			if (SubstringCorrespondsTo(baseDefinition, charIndex, "ou"))
			{
				charIndex += "ou ".Length;

				currentTerminations.Add(new List<InvOrNotWord>());

				charIndex = RetrieveAlternativeWords(baseDefinition, charIndex,
					currentBaseWords, currentPrefixes, currentTerminations[1], invariables_);
			}


			// These checks enforce the alignment BuildAllWords relies on: at most two base words,
			// each with exactly one prefix, termination list and invariable flag.
			AssertIsTrue(currentPrefixes.Count == currentBaseWords.Count);
			AssertIsTrue(currentTerminations.Count == currentBaseWords.Count);
			AssertIsTrue(invariables_.Count == currentBaseWords.Count);
			AssertIsTrue(currentBaseWords.Count <= 2);

			// Pronunciations can sit before or after the plural/feminine bracket, so they are
			// tried on both sides.
			charIndex = TryGetPronunciations(baseDefinition, charIndex, currentPronunciations);

			var currentPluralsOrFeminines = new PluralOrFeminineInfo();
			charIndex = TryGetPluralsOrFeminines(baseDefinition, charIndex, currentPluralsOrFeminines, currentPronunciations);
			charIndex = TryGetPronunciations(baseDefinition, charIndex, currentPronunciations);

			SendsBackTo? currentSendsBackTo = null;
			var tryGetSendsBackTo = TryGetSendsBackTo(baseDefinition, charIndex);
			if (tryGetSendsBackTo != null)
			{
				charIndex = tryGetSendsBackTo.first;
				currentSendsBackTo = tryGetSendsBackTo.second;
			}

			// A second equals-to position; both positions append to the same list.
			charIndex = TryGetEqualsTo(baseDefinition, charIndex, currentEqualsTo); //when not invariable (main word), equals to changes !


			var wordTypes = new List<WordType>();
			var wordInfo = new List<WordInfo>();
			var pureDefinitions = new List<PureDefinition>();
            bool isV = false;

			#region TRY GET WORD TYPE OR WORD MEANING
			// A line that ends here gets no type, which is only accepted later if a "-->"
			// reference was found.
			if (charIndex < baseDefinition.Length)
			{


				currentChar = baseDefinition[charIndex];
				// Type abbreviations (including "v.") are parsed here; otherwise only the special
				// head words in the switch below produce a type.
				if (IsType(baseDefinition, charIndex))
				{



					//#*!* TRY GET WORD TYPE
					bool tryGetAnotherType;
					do
					{
						// A type keyword runs to the next ' ' or ',' or the end of the line;
						// WordType.Parse is also given the previous type on the same line.
						if (currentChar == 'n' || currentChar == 'a' || currentChar == 'l' || currentChar == 'i' || currentChar == 'p' || currentChar == 'c' || currentChar == 'I' || currentChar == 'f')
						{
							string endKeyWord = "";
							do
							{
								endKeyWord += currentChar;
								charIndex += 1;
								if (charIndex < baseDefinition.Length)
								{
									currentChar = baseDefinition[charIndex];
								}
							}
							while (charIndex < baseDefinition.Length && currentChar != ' ' && currentChar != ',');



							var prevous = wordTypes.Any() ? wordTypes[wordTypes.Count - 1] : null;
							var wordType = WordType.Parse(endKeyWord, prevous);
							wordTypes.Add(wordType);
						}
						else if (currentChar == 'v')
						{
                            
                            isV = true;

							// "v. déf." is matched before "v. ", and the flag is passed to
							// VerbType.Parse as isNot; the cursor skips either "v. " or "v. déf.
							// ".
							var isNot = SubstringCorrespondsTo(baseDefinition, charIndex, "v. déf.");
							charIndex += "v. ".Length + (isNot ? "déf. " : "").Length;
							currentChar = baseDefinition[charIndex];

							string? verbPronounciation = null;
                            // Optional verb pronunciation in parentheses; the text between '(' and
                            // ')' is kept and ") " is skipped.
                            if (currentChar == '(')
                            {
                                verbPronounciation = "";
	                            charIndex++;
								currentChar = baseDefinition[charIndex];
								do
								{
									verbPronounciation += currentChar;
									charIndex += 1;
									currentChar = baseDefinition[charIndex];
								}
								while ( currentChar != ')');
								charIndex += ") ".Length;

								if (charIndex < baseDefinition.Length)
                                {
									currentChar = baseDefinition[charIndex];
								}
                            }

							var verbConjugationIDs = new List<string>();

							// Conjugation IDs are digit runs split by " ou ". For "3 ou 6 x" the
							// cursor collects "3", steps over the space, sees "ou ", skips it,
							// collects "6", then stops because "x" does not start with "ou ".
							if (charIndex < baseDefinition.Length && Char.IsDigit(currentChar))
							{
								bool goOn = false;
								do
								{
									var cID = "";
									do
									{
										cID += currentChar;
										charIndex += 1;
										if (charIndex < baseDefinition.Length)
										{
											currentChar = baseDefinition[charIndex];
										}
									}
									while (charIndex < baseDefinition.Length && currentChar != ' ');
									verbConjugationIDs.Add(cID);

									if (charIndex < baseDefinition.Length)
									{
										charIndex += 1;
										currentChar = baseDefinition[charIndex];
										goOn = SubstringCorrespondsTo(baseDefinition, charIndex, "ou ");
										if (goOn)
										{
											charIndex += "ou ".Length;
											currentChar = baseDefinition[charIndex];
										}
									}
								}
								while (goOn);
							}
							// currentBaseWord is always the first head word, even when a second
							// one was read after "ou".
							wordTypes.Add(new WordType(VerbType.Parse(currentBaseWord, isNot, verbConjugationIDs, verbPronounciation)));
						}
						else
						{
							ShouldNotBeCalled();
						}

						tryGetAnotherType = false;


						if (charIndex < baseDefinition.Length)
						{
							// ", " after a type means another type follows, so the cursor skips
							// both characters.
							if (currentChar == ',')
							{
								tryGetAnotherType = true;
								charIndex += 1; //mandatory space
								charIndex += 1; //go to another char
								currentChar = baseDefinition[charIndex];
							}
							else if (currentChar == ' ')
							{
								charIndex += 1; //go to another char
								currentChar = baseDefinition[charIndex];
								// " et " or " ou " also chains a further type; the 3 skipped
								// characters are the two letters and the space after them.
								tryGetAnotherType = SubstringCorrespondsTo(baseDefinition, charIndex, "et") ||
								                    SubstringCorrespondsTo(baseDefinition, charIndex, "ou");
								if (tryGetAnotherType)
								{
									charIndex += 3;
									currentChar = baseDefinition[charIndex];
								}
							}
						}
					}
					while (tryGetAnotherType);
				}

                else if (currentBaseWord != null)
                {

	                WordType.Type kw;
	                // Some head words carry no abbreviation: AYANT gets its own type, and the
	                // cursor skips its abbreviation plus a space; the others get the EMPTY type
	                // and the cursor does not move.
	                switch (currentBaseWord)
                    {
                        case "AYANT":
                            kw = WordType.Type.AYANT;

                            wordTypes.Add(new WordType(kw));
                            charIndex += (WordType.TypeHelper.getAbbrv(kw) + " ").Length;
                            break;
                        case "MACH":
                        case "EXEUNT":
                        case "FILIOQUE":
                        case "CONFER":
                        case "MODULO":
                        case "MAYDAY":
                            wordTypes.Add(new WordType(WordType.Type.EMPTY));
                            break;
                    }
                }

				if (charIndex < baseDefinition.Length)
				{
					//equals to
					charIndex = TryGetPronunciations(baseDefinition, charIndex, currentPronunciations);
					charIndex = TryGetEqualsTo(baseDefinition, charIndex, currentEqualsTo);

					//#*!* TRY GET EXCLUSION
					if (charIndex < baseDefinition.Length)
					{
						// A second "(inv. mais" position is allowed only if the first one was not
						// used.
						var tryGetInvBut1 = TryGetInvBut(baseDefinition, charIndex, invariables_);
						if (tryGetInvBut1 != null)
						{
							AssertNull(invButSendsTo);
							charIndex = tryGetInvBut1.first;
							invButSendsTo = tryGetInvBut1.second;
						}

						var describeIForm = "";
						// "(je " or "(j'" holds a first-person form of the single verb type; the
						// text inside the brackets, without '(', is stored on that type.
						var isDescribeI = SubstringCorrespondsTo(baseDefinition, charIndex, "(je ")
						                  || SubstringCorrespondsTo(baseDefinition, charIndex, "(j'");
						if (isDescribeI)
						{
							AssertIsTrue(wordTypes.Count == 1);
							AssertIsTrue(wordTypes[0].isVerb());
							charIndex += 1;
							currentChar = baseDefinition[charIndex];
							do
							{
								describeIForm += currentChar;
								charIndex += 1;
								currentChar = baseDefinition[charIndex];
							}
							while (currentChar != ')');
							charIndex += ") ".Length;
							wordTypes[0].SetDescribeIForm(describeIForm);
						}

						if (charIndex < baseDefinition.Length)
						{
							// WordInfo abbreviations come before the equals-to and reference that
							// may still follow.
							charIndex = RetrieveInfo(baseDefinition, charIndex, wordInfo);


							charIndex = TryGetEqualsTo(baseDefinition, charIndex, currentEqualsTo); //when not Plural/feminine/invButBut word

							if (charIndex < baseDefinition.Length)
							{
								var tryGetIts = TryGetSendsBackTo(baseDefinition, charIndex);
								if (tryGetIts != null)
								{
									charIndex = tryGetIts.first;
									AssertNull(currentSendsBackTo);
									currentSendsBackTo = tryGetIts.second;
								}

								if (charIndex < baseDefinition.Length)
								{
									// Whatever remains is the definition text; each " - "
									// separated part becomes a PureDefinition with its own leading
									// info abbreviations.
									var endOfDef = TextTool.Substring(baseDefinition, charIndex, baseDefinition.Length);
									var pureDefs = SplitString(endOfDef, " - ");

									AssertIsTrue(pureDefs.Any());

									foreach (var pureDef in pureDefs)
									{

                                            var pureDefinition = ParsePureDefinition(pureDef);
                                            pureDefinitions.Add(pureDefinition);

                                    }
								}

							}
						}

					}
				}


			}
            #endregion
            
            // Cross-checks against the raw text: a "(= " or "-->" present anywhere in the sense
            // must have been consumed by a parser above.
            AssertIsTrue(currentEqualsTo.Any() || !baseDefinition.Contains("(= "));
			AssertIsTrue(currentSendsBackTo != null || !baseDefinition.Contains("-->"));
			AssertIsTrue(wordTypes.Any() || currentSendsBackTo != null);


            // A sense may have a "-->" reference or equals-to entries, but not both.
            AssertIsTrue(currentSendsBackTo == null || !currentEqualsTo.Any());

			// Forms are generated from the parsed parts; an empty result is allowed only for a
			// pure reference sense, and such senses are then dropped below.
			var developedWords = BuildAllWords(currentBaseWords, invariables_, currentTerminations, currentPluralsOrFeminines, wordTypes, 9, true);
			AssertIsTrue(currentSendsBackTo != null || developedWords.Any());

			// Unless the sense is a verb, any "(inv. mais" text must have produced invButSendsTo.
			AssertIsTrue(!baseDefinition.Contains("(inv. mais") | isV || invButSendsTo != null);



            if (developedWords.Any())
            {

                var wordDefinition = new WordDefinition(splitDefinition, currentBaseWords, invariables_, currentPrefixes, currentTerminations, wordInfo, currentPluralsOrFeminines, wordTypes,
                    invButSendsTo,
                    currentEqualsTo, currentSendsBackTo, pureDefinitions);

                result.Add(new Pair<HashSet<string>, WordDefinition>(developedWords, wordDefinition));



            }
            else
            {
                Log("NO DEVELOPED WORD");
            }

		}

        foreach (var def in result)
        {
            AssertIsTrue(def.second.GetWordTypes().Any() || def.second.SendsBackTo != null);

        }

		return result;
	}

	/// <summary>
	/// Splits on " 1. ", " 2. ", " 3. " markers; each sense is the shared head text plus its own
	/// part. For "H 1. a 2. b 3. c": sense 1 is "H a", sense 2 is "H b" and sense 3 is "H c".
	/// Without " 1. " the whole line becomes sense 0. " 2. " must exist when " 1. " does, and " 4.
	/// " is not accepted.
	/// </summary>
	private static List<SplitDefinition> TrySplitDefinitions(string line)
	{
		var result = new List<SplitDefinition>();

		if (line.Contains(" 1. "))
		{
			AssertIsTrue(line.Contains(" 2. "));
			var l1 = SplitString(line, " 2. ")[0].Replace(" 1. ", " ");
			result.Add(new SplitDefinition(l1, 1));

			var l = SplitString(line, " 1. ")[0];
			var ll = SplitString(line, " 2. ")[1];
			var l2 = SplitString(l + " " + ll, " 3. ")[0];
			result.Add(new SplitDefinition(l2, 2));

			if (line.Contains(" 3. "))
            {
                AssertIsTrue(!line.Contains(" 4. "));
                var l3 = SplitString(line, " 1. ")[0] + " " + SplitString(line, " 3. ")[1];
                result.Add(new SplitDefinition(l3, 3));

            }
        }
        else
		{
			result.Add(new SplitDefinition(line, 0));
		}

		return result;
	}

	/// <summary>
	/// Reads "[...]" groups chained by "ou ". For "[ab] ou [cd] x" it adds "ab" and "cd" and
	/// returns the index of 'x'. A following ' ' is skipped after every group.
	/// </summary>
	private static int TryGetPronunciations(string line, int charIndex, List<string> outPronunciations)
	{
		char currentChar = line[charIndex];

		if (currentChar == '[')
		{
			bool goOn;
			do
			{
				goOn = false;
				charIndex++;
				currentChar = line[charIndex];
				string pronunciation = "";

				do
				{
					pronunciation += currentChar;
					charIndex += 1;
					currentChar = line[charIndex];
				}
				while (currentChar != ']');

				outPronunciations.Add(pronunciation);

				charIndex += 1;
				currentChar = line[charIndex];

				if (currentChar == ' ')
				{
					charIndex += 1;
				}

				if (SubstringCorrespondsTo(line, charIndex, "ou ["))
				{
					goOn = true;
					charIndex += "ou ".Length;
				}
			}
			while (goOn);
		}

		return charIndex;
	}

	/// <summary>
	/// Reads "(= A, B) " into A and B: letters up to ',' or ')', then 2 characters are skipped (",
	/// " or ") "). Only letters are allowed in each entry.
	/// </summary>
	private static int TryGetEqualsTo(string line, int charIndex, List<string> outEqualsTo)
	{
        if (SubstringCorrespondsTo(line, charIndex, "(= "))
		{
			charIndex += "(= ".Length;
			bool goOn;

			do
			{
				var currentChar = line[charIndex];
				goOn = false;
				var equalsTo = "";

				do
				{
					AssertIsTrue(char.IsLetter(currentChar));
					equalsTo += currentChar;
                    charIndex++;
					currentChar = line[charIndex];
				}
				while (currentChar != ')' && currentChar != ',');

				outEqualsTo.Add(equalsTo);

				if (currentChar == ',')
				{
					goOn = true;
				}
				charIndex += 2;
			} while (goOn);
		}

		return charIndex;
	}

	/// <summary>
	/// Returns null when "(inv. mais " is absent; otherwise it marks the single base word
	/// invariable and returns the index after ") " together with the bracket text.
	/// </summary>
	private static Pair<int, string>? TryGetInvBut(string baseDefinition, int charIndex, List<bool> invariables)
	{
		if (SubstringCorrespondsTo(baseDefinition, charIndex, "(inv. mais "))
		{
			AssertIsTrue(invariables.Count == 1);
			invariables[0] = true;
			charIndex += "(inv. mais ".Length;
			var invButSendsTo = "";

			char currentIndexChar = baseDefinition[charIndex];

			do
			{
				invButSendsTo += currentIndexChar;
				charIndex += 1;
				currentIndexChar = baseDefinition[charIndex];
			}
			while (currentIndexChar != ')');

			charIndex += ") ".Length;

			return new Pair<int, string>(charIndex, invButSendsTo);
		}

		return null;
	}

	/// <summary>
	/// Reads a "(...)" prefix unless the bracket is a "(pl." or "(f." list. It adds null when there
	/// is no prefix and canAddNullPrefix is true; with it false, nothing is added.
	/// </summary>
	private static int TryGetPrefix(string line, int charIndex, List<string> currentPrefixes, bool canAddNullPrefix)
	{
		char currentIndexChar = line[charIndex];
		string? endOfDefintionBracket = null;
		if (currentIndexChar == '(')
		{
			bool isPlural = SubstringCorrespondsTo(line, charIndex, "(pl.");
			bool isFeminine = SubstringCorrespondsTo(line, charIndex, "(f.");

			if (!isPlural && !isFeminine)
			{
				charIndex += 1;
				currentIndexChar = line[charIndex];


				endOfDefintionBracket = "";
				do
				{
					endOfDefintionBracket += currentIndexChar;
					charIndex += 1;
					currentIndexChar = line[charIndex];
				}
				while (currentIndexChar != ')');

				charIndex += ")".Length;
				charIndex += " ".Length;
			}
		}

		if (canAddNullPrefix || endOfDefintionBracket != null)
		{
			currentPrefixes.Add(endOfDefintionBracket);
		}

		return charIndex;
	}

	/// <summary>
	/// Collects ", TERM" items until the next char is not ','. For "ACTEUR, TRICE n." the cursor
	/// starts on the comma, skips ", ", reads "TRICE", skips the space and stops on 'n'. A
	/// termination ending in the broken pipe is flagged invariable.
	/// </summary>
	private static int TryGetTerminations(string line, int charIndex, List<InvOrNotWord> currentTerminations)
	{
        char currentIndexChar = line[charIndex];

		do
		{
			var termination = "";
			if (currentIndexChar == ',')
			{
				//in the pronincations could have gone to this part
				charIndex += 2;
				// The read starts two characters after the comma, so a space after every comma is
				// required.
				currentIndexChar = line[charIndex];

				do
				{
					AssertIsTrue(char.IsLetter(currentIndexChar));
					termination += currentIndexChar;
					charIndex += 1;
					currentIndexChar = line[charIndex];
				}
				while (currentIndexChar != ',' && currentIndexChar != ' ' && currentIndexChar != '\u00a6');

				currentTerminations.Add(new InvOrNotWord(termination, currentIndexChar == '\u00a6'));
			}
			if (currentIndexChar == '\u00a6')
			{
				charIndex += 1; //avance le '¦'
				currentIndexChar = line[charIndex];
			}
			if (currentIndexChar == ' ')
			{
				charIndex += 1;
				currentIndexChar = line[charIndex];
			}
		}
		while (currentIndexChar == ',');

		return charIndex;
	}

	/// <summary>
	/// Parses the word after "ou": an optional "S'" or "SE " prefix (stored as its first two
	/// characters), then the word, its invariable marker, and its terminations. A bracket prefix is
	/// only read when no S'/SE prefix was given, so each word gets exactly one prefix entry.
	/// </summary>
	private static int RetrieveAlternativeWords(string line, int charIndex, List<string> currentBaseWords, List<string> currentPrefixes, List<InvOrNotWord> currentTerminations, List<bool> invariables)
	{
		char currentIndexChar = line[charIndex];
		var hasDeclaredPrefixes = false;

		var se = SubstringCorrespondsTo(line, charIndex, "S'");
        var ss = SubstringCorrespondsTo(line, charIndex, "SE ");

        if (se || ss)
		{
			currentPrefixes.Add(TextTool.Substring(line, charIndex, charIndex + 2));
			charIndex += 2;
            if (ss)
                charIndex += 1;


            currentIndexChar = line[charIndex];
			hasDeclaredPrefixes = true;
		}

		var currentBaseWord = "";
		do
		{
			AssertIsTrue(char.IsLetter(currentIndexChar));
			currentBaseWord += currentIndexChar;
			charIndex += 1;
			currentIndexChar = line[charIndex];
		}
		while (currentIndexChar != ',' && currentIndexChar != ' ' && currentIndexChar != '\u00a6');

		currentBaseWords.Add(currentBaseWord);

        invariables.Add(currentIndexChar == '\u00a6');

		if (currentIndexChar == '\u00a6')
		{
            charIndex += 1;
            currentIndexChar = line[charIndex];
        }

		if (currentIndexChar == ' ')
		{
			charIndex += 1;
		}


		charIndex = TryGetPrefix(line, charIndex, currentPrefixes, !hasDeclaredPrefixes);
		charIndex = TryGetTerminations(line, charIndex, currentTerminations);

		return charIndex;
	}

	/// <summary>
	/// Reads "(pl. ...)" or "(f. ...)" into outPluralsOrFeminines. Words are split by ", " or by "
	/// ou ", and pronunciations may follow each word. For "(pl. CHEVAUX) " it adds "CHEVAUX" as not
	/// invariable and skips ") ". Returns charIndex unchanged when neither bracket starts here.
	/// </summary>
	private static int TryGetPluralsOrFeminines(string line, int charIndex, PluralOrFeminineInfo outPluralsOrFeminines, List<string> outPronunciations)
	{
		var isPlural = SubstringCorrespondsTo(line, charIndex, "(pl.");
		var isFeminine = SubstringCorrespondsTo(line, charIndex, "(f.");


		if (isPlural || isFeminine)
		{
            outPluralsOrFeminines.setIsPlural(isPlural);
			charIndex += isPlural ? "(pl. ".Length : "(f. ".Length;

			var currentIndexChar = line[charIndex];
			bool goOn;

			do
			{
				goOn = false;
				var currentWord = "";

				do
				{
					AssertIsTrue(char.IsLetter(currentIndexChar));
					currentWord += currentIndexChar;
					charIndex += 1;
					currentIndexChar = line[charIndex];
				}
				while (currentIndexChar != ')' && currentIndexChar != ' ' && currentIndexChar != ',' && currentIndexChar != '\u00a6');

				outPluralsOrFeminines.add(currentWord, currentIndexChar == '\u00a6');

				if (currentIndexChar == '\u00a6')
				{
					charIndex += 1;
				}

				if (currentIndexChar == ',')
				{
					charIndex += ", ".Length;
					currentIndexChar = line[charIndex];
					goOn = true;
				}
				else if (currentIndexChar == ' ')
				{
					charIndex += 1;
					charIndex = TryGetPronunciations(line, charIndex, outPronunciations);
					currentIndexChar = line[charIndex];

					if (currentIndexChar == ',')
					{
						charIndex += ", ".Length;
						currentIndexChar = line[charIndex];
						goOn = true;
					}

					else if (SubstringCorrespondsTo(line, charIndex, "ou "))
					{
						goOn = true;
						charIndex += "ou ".Length;
						currentIndexChar = line[charIndex];
					}
				}
			}
			while (goOn);

			// Steps over the closing ')' and the space after it.
			charIndex += ") ".Length;
		}


		return charIndex;
	}
    /// <summary>
    /// Any '-' here is taken as the start of "--&gt; ". The target word runs to '.' or ' '. An
    /// optional trailing keyword must be a single digit or a known type. Two more characters are
    /// skipped after the terminator, e.g. ". " after the target.
    /// </summary>
    private static Pair<int, SendsBackTo>? TryGetSendsBackTo(string line, int charIndex)
    {
        var currentIndexChar = line[charIndex];
        if (currentIndexChar == '-')
        {
            charIndex += "--> ".Length;
            currentIndexChar = line[charIndex];
            var sendsBackWord = "";

            do
            {
                AssertIsTrue(char.IsLetter(currentIndexChar));
                sendsBackWord += currentIndexChar;
                charIndex += 1;
                currentIndexChar = line[charIndex];
            }
            while (currentIndexChar != '.' &&  currentIndexChar != ' ');


            string? endKeyWord = null;
			if (currentIndexChar == ' ')
            {
                endKeyWord = "";
                charIndex += 1;
                currentIndexChar = line[charIndex];
                do
                {
                    endKeyWord += currentIndexChar;
                    charIndex += 1;
                    // The keyword may run to the end of the line, so this check stops the loop
                    // before reading past it.
                    if (charIndex >= line.Length)
                        break;
                    currentIndexChar = line[charIndex];
                }
                while (currentIndexChar != ' ');


                if (endKeyWord.Length == 1)
                {
                    AssertIsTrue(char.IsDigit(endKeyWord[0]));
                }
                else
                {
					AssertNotNull(WordType.isType(endKeyWord));
				}

                AssertIsTrue(!endKeyWord.Contains(" "));
            }

            charIndex += ") ".Length;
            return new Pair<int, SendsBackTo>(charIndex, new SendsBackTo(sendsBackWord, endKeyWord));
        }

		return null;
    }

	/// <summary>
	/// Makes a cheap check for a type abbreviation at charIndex. "v." always counts; otherwise up
	/// to WordType.maxTypeLength() characters, cut after the first '.', are tested.
	/// </summary>
	private static bool IsType(string line, int charIndex)
	{
        if (SubstringCorrespondsTo(line, charIndex, "v."))
            return true;

        var typeCandidate = "";
		for (var i = charIndex; i < line.Length && i < charIndex + WordType.maxTypeLength(); ++i)
		{
			typeCandidate += line[i];
			if (line[i] == '.')
				break;
        }

		return WordType.isType(typeCandidate);
	}

	/// <summary>
	/// Greedily matches WordInfo abbreviations at the cursor. On each pass the first enum value
	/// whose abbreviation matches wins. After a match an optional ',' and one space are skipped,
	/// and the loop stops at the first position where nothing matches.
	/// </summary>
	private static int RetrieveInfo(string baseDefinition, int charIndex, List<WordInfo> infoList)
	{
		bool goOn;
		do
		{
			goOn = false;
			foreach (WordInfo info in Enum.GetValues(typeof(WordInfo)))
			{
				var infoAbbrv = WordInfoHelper.getAbbrv(info);
				if (SubstringCorrespondsTo(baseDefinition, charIndex, infoAbbrv))
				{
					charIndex += infoAbbrv.Length;
					goOn = true;

                    infoList.Add(info);
					break;
				}
			}

			if (goOn && charIndex < baseDefinition.Length)
			{
				if (baseDefinition[charIndex] == ',')
				{
					charIndex += 1;
				}

				charIndex += 1; //the white space
			}

		}
		while (goOn);

		return charIndex;
	}

	/// <summary>
	/// Leading info abbreviations are stripped, and the rest of the part becomes the definition
	/// text.
	/// </summary>
	private static PureDefinition ParsePureDefinition(string pureDef)
    {
        var pureInfos = new List<WordInfo>();

        var charIndex = RetrieveInfo(pureDef, 0, pureInfos);

        var pureDefinition = new PureDefinition(pureDef.Substring(charIndex), pureInfos);

        return pureDefinition;
    }
    
	/// <summary>
	/// Produces every form for each base word. A non-invariable word is pluralizable if any type
	/// allows it, and can hold one verb type. Invariable words may not have verb types. Non-verb
	/// forms are always added; verb conjugations are added on top.
	/// </summary>
	public static HashSet<string> BuildAllWords(List<string> currentBaseWords, List<bool> invariables, List<List<InvOrNotWord>> currentTerminations, PluralOrFeminineInfo currentPluralsOrFeminines
        , List<WordType> wordTypes, int odsNum, bool normalize)
	{
		var outAllWords = new HashSet<string>();

		for (var i = 0; i < currentBaseWords.Count; ++i)
		{
			var currentWord = currentBaseWords[i];

            var canBePluralized = false;
			VerbType? verbType = null;

			if (!invariables[i])
			{
                foreach (var w in wordTypes)
				{
				    if (w.canBePluralized() )
				        canBePluralized = true;

					else if (w.isVerb())
					{
						AssertNull(verbType);
						verbType = w.getVerbType();
						AssertNotNull(verbType);
					}
				}
			}
			else
			{
                
                foreach (var w in wordTypes)
				{
					AssertIsTrue(!w.isVerb());
				}
			}

			// Build always supplies one termination list per base word; an empty outer list falls
			// back to no terminations.
			var terminations = currentTerminations.Any() ? currentTerminations[i] : new List<InvOrNotWord>();


			HandleNonVerbWord(outAllWords, currentWord, currentPluralsOrFeminines, terminations, canBePluralized, normalize);



			if (verbType != null)
            {

                // A verb may not also carry a plural/feminine list.
                AssertIsTrue(currentPluralsOrFeminines.isEmpty());

                HandleVerb(outAllWords, currentWord, verbType, normalize);

			}
		}

		return outAllWords;
	}

	/// <summary>
	/// Adds the base word, then its derived forms. When the word is pluralizable, the forms depend
	/// on whether terminations or a plural/feminine list are present; otherwise terminations
	/// shorter than 2 are appended to the word and longer ones added as they are.
	/// </summary>
	private static void HandleNonVerbWord(HashSet<string> outAllWords, string currentWord, 
		PluralOrFeminineInfo currentPluralsOrFeminines,  List<InvOrNotWord> terminations, bool canBePluralized, bool normalize)
	{
        AddWord(outAllWords, currentWord, normalize);


        if (canBePluralized)
		{
            //base
            if (!terminations.Any())
            {
				// With no other data the plural is word + "S", except for words already ending in
				// S, X or Z.
				if (currentPluralsOrFeminines.isEmpty())
				{
					var last = currentWord[currentWord.Length - 1];
                    if (last == 'S' || last == 'X' || last == 'Z')
                        return;

                    var toAdd = currentWord + "S";
                    AddWord(outAllWords, toAdd, normalize);
                }
				else
                {
					var isPlural = currentPluralsOrFeminines.IsPlural();
					// For a feminine list, the masculine plural is still word + "S"; among
					// existing S/X endings only S is accepted here.
					if (!isPlural)
                    {
						var last = currentWord[currentWord.Length - 1];
                        if (last != 'S' && last != 'X')
                        {
							var toAdd = currentWord + "S";
							AddWord(outAllWords, toAdd, normalize);
						}
                        else
                        {
                            AssertIsTrue(last == 'S');
                        }
                    }

					foreach (var p in currentPluralsOrFeminines)
					{
						if (isPlural)
						{
							AddWord(outAllWords, p.getWord(), normalize);
						}
						else
						{
							var word = p.getWord();
							AddWord(outAllWords, word, normalize);
							// Feminine forms get their own "S" plural unless they are invariable
							// or already end in S.
							if (!p.IsInvariable() && word[word.Length - 1] != 'S')
							{
								AddWord(outAllWords, word + "S", normalize);
							}
						}
					}
				}
            }
            // with terminations
            else
            {

				var newTermiation = new List<string>();

				// Each termination becomes a full form. MA/SA/TA and MES/SES/TES stand alone; the
				// listed 4-, 5- and 6-letter endings replace 2 or 3 final letters. E.g. "CRUEL"
				// with "ELLE" gives "CRU" + "ELLE" = "CRUELLE".
				foreach (var t in terminations)
				{
					var numToRemove = 0;
					var justAddTermination = false;
					var termToTest = t.getWord();
					switch (termToTest?.Length ?? 0)
					{
						case 2:
							switch (termToTest[0])
							{
								case 'M':
									switch (termToTest)
									{
										case "MA":
											justAddTermination = true;
											break;
									}
									break;

								case 'S':
									switch (termToTest)
									{
										case "SA":
											justAddTermination = true;
											break;
									}
									break;
								case 'T':
									switch (termToTest)
									{
										case "TA":
											justAddTermination = true;
											break;
									}
									break;
							}

							break;
						case 3:
							switch (termToTest[0])
							{
								case 'M':
									switch (termToTest)
									{
										case "MES":
											justAddTermination = true;
											break;
									}

									break;

								case 'S':
									switch (termToTest)
									{
										case "SES":
											justAddTermination = true;
											break;
									}

									break;

								case 'T':
									switch (termToTest)
									{
										case "TES":
											justAddTermination = true;
											break;
									}

									break;
							}

							break;
						case 4:
							switch (termToTest[0])
							{
								case 'A':
									switch (termToTest)
									{
										case "ANNE":
											numToRemove = 2;
											break;
									}

									break;
								case 'E':
									switch (termToTest)
									{
										case "ELLE":
										case "ETTE":
										case "ENNE":
											numToRemove = 2;
											break;
									}

									break;
								case 'O':
									switch (termToTest)
									{
										case "OTTE":
										case "ONNE":
											numToRemove = 2;
											break;
									}

									break;
								case 'I':
									switch (termToTest)
									{
										case "ISSE":
										case "ILLE":
											numToRemove = 2;
											break;
									}

									break;
							}

							break;


						case 5:
							switch (termToTest[0])
							{
								case 'A':
									switch (termToTest)
									{
										case "AISSE":
											numToRemove = 3;
											break;
									}

									break;
								case 'E':
									switch (termToTest)
									{
										case "EILLE":
											numToRemove = 3;
											break;
									}

									break;
								case 'T':
									switch (termToTest)
									{
										// "TRICE" replaces "TER" (3 letters) or otherwise 4
										// letters: "ACTEUR" drops "TEUR" to give "ACTRICE".
										case "TRICE":
											int differenceToOne = currentWord.Length - 3; //"TER".Length
											var currentEnding = TextTool.Substring(currentWord, differenceToOne, currentWord.Length);
											justAddTermination = false;
											if (currentEnding.Equals("TER"))
												numToRemove = 3;
											else
												numToRemove = 4;
											break;
									}

									break;
							}

							break;
						case 6:
							switch (termToTest)
							{
								case "ERESSE":
									numToRemove = 3;

									break;
							}

							break;
					}

					// Default rule: replace termination length minus 1 final letters. "DANSEUR"
					// with "EUSE" drops 3 to give "DANSEUSE". A termination longer than
					// MaxTerminationLength, or at least as long as the word, is used whole.
					if (!justAddTermination && numToRemove == 0)
					{
						var goOn = termToTest.Length > MaxTerminationLength || !(currentWord.Length > termToTest.Length);

						justAddTermination = goOn;
						if (!goOn)
						{
							numToRemove = termToTest.Length - 1;
						}
					}

					//ADD TERMINATION = termToTest
					var v = (justAddTermination ? "" : numToRemove > 0 ? TextTool.Substring(currentWord, 0, currentWord.Length - numToRemove) : currentWord) + termToTest;
					newTermiation.Add(v);
				}

				// With one termination and no plural list, an S/X-final form is added alone. An
				// E/A-final form adds the base plural, the form and the form + "S". So "ACTEUR,
				// TRICE" yields ACTEUR, ACTEURS, ACTRICE and ACTRICES.
				if (terminations.Count == 1)
				{
					AssertIsTrue(newTermiation.Count == 1);
					if (currentPluralsOrFeminines.isEmpty())
                    {
                        var s = newTermiation[0];
                        var lastChar = s[s.Length - 1];
                        // The ending letter is compared without its accent, so É counts as E.
                        var normalizedLastChar = RemoveAccentuation(lastChar.ToString())[0];
                        if (normalizedLastChar == 'S' || normalizedLastChar == 'X')
                        {
                            AddWord(outAllWords, s, normalize);
                        }
                        else if (normalizedLastChar == 'E' || normalizedLastChar == 'A')
                        {
                            var lastCharCurrWord = currentWord[currentWord.Length - 1];
                            if (lastCharCurrWord != 'S' && lastCharCurrWord != 'X' && lastCharCurrWord != 'Z')
                            {
                                var toAdd = currentWord + "S";
                                AddWord(outAllWords, toAdd, normalize);
                            }
                            AddWord(outAllWords, s, normalize);
                            AddWord(outAllWords, s + "S", normalize);
                        }
                        else
                        {
                            ShouldNotBeCalled();
                        }
					}
					else
					{
						// With a plural list, the derived form and its "S" plural are added, and
						// the list must be a plural list whose words are added unchanged.
						var s = newTermiation[0];
						AddWord(outAllWords, s, normalize);
						AddWord(outAllWords, s + "S", normalize);
						AssertIsTrue(currentPluralsOrFeminines.IsPlural());
						foreach (var t in currentPluralsOrFeminines)
						{
							AddWord(outAllWords, t.getWord(), normalize);
						}
					}
				}

				else if (terminations.Count == 2)
				{
					// With two terminations, the first gets an "S" plural and the second is added
					// as it is.
					AssertIsTrue(currentPluralsOrFeminines.isEmpty());
					AddWord(outAllWords, newTermiation[0], normalize);
					AddWord(outAllWords, newTermiation[0] + "S", normalize);
					AddWord(outAllWords, newTermiation[1], normalize);
				}
				else
				{
					ShouldNotBeCalled();
				}

			}
		}
		else
		{
			foreach (var t in terminations)
            {
                var toAdd = (t.getWord().Length < 2 ? currentWord : "") + t.getWord();
                AddWord(outAllWords, toAdd, normalize);

			}
            foreach (var p in currentPluralsOrFeminines)
            {
                AddWord(outAllWords, p.getWord(), normalize);
            }
		}
		
	}
	
	/// <summary>
	/// Without conjugation IDs the verb type conjugates itself. Otherwise it must have no defined
	/// conjugations, and each ID is conjugated only if it is above 85 or at most 1, or if the
	/// infinitive ends in 'R'.
	/// </summary>
	private static void HandleVerb(HashSet<string> outAllWords, string verbInfinitive, VerbType verbType, bool normalize)
	{
        var verbConjugations = verbType.getVerbConjugationIDs();
		if (!verbConjugations.Any())
        {
            verbType.Conjugate(outAllWords, normalize);
        }
        else
        {
            AssertNull(verbType.getDefinedConjugations());
			
			foreach (var conjugationID in verbConjugations)
			{
				if(conjugationID > 85 || conjugationID <= 1 || verbInfinitive[verbInfinitive.Length - 1] == 'R')
					VerbConjugations.Conjugate(outAllWords, verbInfinitive, conjugationID, verbType.isPastParticipleInvariable(), normalize);
			}
        }
	}

	/// <summary>
	/// Overwrites an existing instance: the base Apply sets the shared fields, and then the two
	/// fields of this class are set.
	/// </summary>
	public void Apply(SplitDefinition splitDefinition, List<string> baseWords_, List<bool> invariables_, List<string> prefixes_, List<List<InvOrNotWord>> terminations_, List<WordInfo> wordInfo_,
		PluralOrFeminineInfo pluralsOrFeminines_, List<WordType> wordTypes_, string invButSendsTo_, List<string> equalsToList_
        , SendsBackTo sendsBackTo, List<PureDefinition> pureDefinitions_)
    {
        Apply(baseWords_, invariables_, wordInfo_, prefixes_, terminations_, pluralsOrFeminines_, wordTypes_,
            invButSendsTo_, equalsToList_, pureDefinitions_);
        SplitDefinition = splitDefinition;
		SendsBackTo = sendsBackTo;

    }




	/// <summary>
	/// Field order is split definition, reference (empty when null), then the base fields; Parse
	/// reads them back in the same order.
	/// </summary>
	public override string ToFileString()
    {
        return SplitDefinition.ToFileString() + FIRST_LEVEL_SEPARATOR
            + (SendsBackTo != null ? SendsBackTo.ToFileString() : "") + FIRST_LEVEL_SEPARATOR
            + base.ToFileString();
    }

    /// <summary>
    /// Expects exactly 12 fields: 2 from this class and 10 read in the base order. The '!' added to
    /// the line is removed again from field 11 before the pure definitions are parsed, so the two
    /// steps must stay paired.
    /// </summary>
    public new static WordDefinition Parse(string line)
    {
        line += "!";
        var splittedFsLine = line.Split(FIRST_LEVEL_SEPARATOR_WITH_ANTI_SLASH);
        AssertIsTrue(splittedFsLine.Length == 12); 
        var splitDef = SplitDefinition.parse(splittedFsLine[0]);
        var sendsBackTo = SendsBackTo.parse(splittedFsLine[1]);
        var baseWords = ParseItems(splittedFsLine[2], false);
        var invariables = ParseBooleans(splittedFsLine[3]);
        var prefixes = ParseItems(splittedFsLine[4], true);
        var terminations = ParseTerminations(splittedFsLine[5]);
        var wordInfos = ParseWordInfo(splittedFsLine[6], ';');
        var pluralsOrFeminines_ = PluralOrFeminineInfo.parse(splittedFsLine[7]);
        var wordTypes = ParseWordTypes(splittedFsLine[8]);
        var invButSendsTo = ParseInvButSendsTo(splittedFsLine[9]);
        var equalsTo = ParseItems(splittedFsLine[10], false);
        var pureDefs = ParsePureDefinitions(TextTool.Substring(splittedFsLine[11], 0, splittedFsLine[11].Length - 1));



        return new WordDefinition(splitDef, baseWords, invariables, prefixes, terminations, wordInfos,
           pluralsOrFeminines_, wordTypes, invButSendsTo, equalsTo, sendsBackTo, pureDefs);
    }
}
