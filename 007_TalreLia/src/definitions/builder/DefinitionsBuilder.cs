/*
 * Builds the dictionary's definition data files in stages, and each run does only the stage that
 * BUILD_DEF_TYPE selects. The stages clean a raw master file, expand it into per-letter definition
 * files plus a sorted key-to-ids index, fold definitions that refer to another entry into short
 * files, split the index by leading letters, write a prefix-to-line table, and compress or copy
 * the outputs into a parallel folder. Stages pass data to each other through files under BasePath
 * and through the static KeysIdMap and DefsIdsMap, which Build or LoadFullData must fill before
 * anything reads them. An id is the normalized first letter of a definition's first base word
 * followed by its zero-based line number in that letter's expanded file, so Build, LoadFullData
 * and GetDefinitions all depend on those files keeping their order.
 */
using Microsoft.Maui.ApplicationModel;
using TalreLia.definitions;
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.dawg;

namespace TalreLia.definitions.builder;

public static class DefinitionsBuilder
{
    //######################

    private const string BasePath = "007_TalreLia/Resources/DefBuild";

    /// <summary>
    /// The digit in each member's name gives the stage order. Both _1 members run the same build,
    /// and the second one also re-checks the result against the word list after reloading it from
    /// disk.
    /// </summary>
    public enum BuildDefType
    {
        _0_CLEAN_MASTER_FILE = 0,
        _1_SAVE_ID_AND_DEF = 1,
        _1_SAVE_ID_AND_DEF_WITH_WORDS_CHECK = 2,
        _2_LOAD_AND_SIMPLIFY = 3,
        _3_SPLIT_KEY_ID_FILE = 4,
        _4_PREPARE_FIRST_LETTER_ID = 5,
        _5_CHECK_ALL_DEF = 6,
        _6_LOAD_FROM_EXTERNAL_FILES = 7,
        _7_COMPRESS_FILES = 8,
        _8_LOAD_FROM_ASSETS_FILES = 9
    }

    /// <summary>
    /// This is the only switch that decides what TryBuildDefinitions does, and changing it means
    /// recompiling. At _8_LOAD_FROM_ASSETS_FILES no case in the switch matches, so the call returns
    /// without touching any file.
    /// </summary>
    public const BuildDefType BUILD_DEF_TYPE = BuildDefType._8_LOAD_FROM_ASSETS_FILES;

    //######################

    private static string BaseInputPath => Path.Combine(BasePath, "input");

    private static string BaseOutputPath => Path.Combine(BasePath, "output");

    /// <summary>
    /// The compressed outputs mirror the uncompressed layout one folder lower. For example,
    /// output/short_def has a counterpart at output/compressed/short_def.
    /// </summary>
    private static string GetBaseOutputPath(bool compressed)
    {
        return compressed ? Path.Combine(BaseOutputPath, "compressed") : BaseOutputPath;
    }

    /// <summary>
    /// This is the exact number of master lines that CleanMasterLine must drop. Any other count
    /// makes CleanMasterFile throw, and its own catch logs the error and ends the stage.
    /// </summary>
    private const int RemovedLinesNumber = 415;

    private const int StartLineIndex = 0;
    /// <summary>
    /// This is how many leading key characters the id-lines table compares. Shorter keys are padded
    /// with '@', which sorts below 'A'.
    /// </summary>
    private const int MaxLettersNumber = 4;


    //######################
    // KEYS INDEXES
    //######################

    private static Dictionary<string, List<string>> KeysIdMap { get; set; }

    //######################
    // DEF INDEXES
    //######################

    private static Dictionary<string, WordDefinition> DefsIdsMap { get; set; }

    //######################
    // PUBLIC
    //######################

    /// <summary>
    /// Runs the stage BUILD_DEF_TYPE names, on the ODS 9 master file. At _8_LOAD_FROM_ASSETS_FILES
    /// nothing is built: the shipped files loaded at start-up are used.
    /// </summary>
    public static void TryBuildDefinitions()
    {
        // This number picks the master file name, the cleaned file name and the DAWG root used by
        // the words check.
        const int odsNum = 9;
        switch (BUILD_DEF_TYPE)
        {
            case BuildDefType._0_CLEAN_MASTER_FILE:
                CleanMasterFile(odsNum);
                break;
            case BuildDefType._1_SAVE_ID_AND_DEF:
                Build(odsNum);
                break;
            // The reload goes through the files that Build just wrote. The check then runs with a
            // null map, so it looks words up via Contains and GetDefinitions, which need both maps
            // loaded. This confirms that the written key and definition files round-trip.
            case BuildDefType._1_SAVE_ID_AND_DEF_WITH_WORDS_CHECK:
                Build(odsNum);
                LoadFullData();
                DoesMapContainsAllDawgWords(null, odsNum);
                break;
            // Simplification resolves each referral through GetDefinitions, so both maps must be
            // loaded first.
            case BuildDefType._2_LOAD_AND_SIMPLIFY:
                LoadFullData();
                StoreSimplifiedDefinitions();
                break;
            // The split must run before the next stage, which reads the per-prefix key files it
            // writes.
            case BuildDefType._3_SPLIT_KEY_ID_FILE:
                SplitKeyIdFile();
                break;
            case BuildDefType._4_PREPARE_FIRST_LETTER_ID:
                StoreFirstLettersAndLinesCorrespondenceFile();
                break;
            case BuildDefType._5_CHECK_ALL_DEF:
                WordsDefinitions.CheckAllDef();
                break;
            case BuildDefType._6_LOAD_FROM_EXTERNAL_FILES:
                WordsDefinitions.LoadFinalExternalFilesData();
                break;
            case BuildDefType._7_COMPRESS_FILES:
                CompressFiles();
                break;
        }
    }

    //######################
    // CLEAN DEFS
    //######################

    private static void CleanMasterFile(int odsNum)
    {
        try
        {
            var masterFilePath = Path.Combine(BaseInputPath, "defs_master_" + odsNum + ".txt");

            var outputFilePath = GetCleanMasterFilePath(odsNum);
            // The old output is deleted first because the loop writes the cleaned file one line
            // per WriteIntoFile call.
            FileTool.TryDeleteFile(outputFilePath);
            CreateParentDirectory(outputFilePath);
            int progression = 0;
            // The whole file is read into memory so its line count is known for the progress
            // percentage.
            var lines = File.ReadLines(masterFilePath).ToList();
            long linesCount = lines.Count;
            int lineNumber = 0;
            int removedLines = 0;
            foreach (var line in lines)
            {
                lineNumber++;
                var cleaned = CleanMasterLine(line);
                if (cleaned == null)
                {
                    removedLines++;
                }
                else
                {
                    FileTool.WriteIntoFile(outputFilePath, cleaned);
                }

                int newProgression = (int) (lineNumber * 100D / linesCount);
                if (newProgression > progression)
                {
                    Logger.Log(newProgression + " %");
                    progression = newProgression;
                }
            }
            // This throw is caught by the method's own catch below. The stage ends with a log
            // message, and the cleaned output written so far is kept.
            if (removedLines != RemovedLinesNumber)
            {
                throw new Exception("Some lines have not been removed (" + removedLines + "/" + RemovedLinesNumber + ")");
            }
            // Unhandled special cases are logged one by one, then logged again as a single block,
            // and then the stage is aborted.
            var unhandledLines = CleanDefsSpecialCases.GetUnhandledLines();
            foreach (var unhandled in unhandledLines)
            {
                Logger.Log("Unhandled line: " + unhandled);
            }
            if (unhandledLines.Any())
            {
                var text = "All special cases have not been handled (" + unhandledLines.Count() + " unhandled)";
                foreach (var unhandled in unhandledLines)
                {
                    text += "\n" + unhandled;
                }
                Logger.Log(text);
                throw new Exception("Unhandled lines");
            }
            Logger.Log("CLEAN FINISHED");
        }
        catch (Exception e)
        {
            // Every failure in this stage ends here, so TryBuildDefinitions never sees an
            // exception from cleaning.
            Logger.Log("CleanMasterFile ERROR: " + e);
        }
    }

    private static string? CleanMasterLine(string line)
    {
        // The replacement order matters. Markers are stripped before ">" becomes "-->", and the
        // "1. et 2." rewrite below depends on that arrow.
        line = line.Replace("\"", "");
        line = line.Replace("*", "");
        line = line.Replace("+", "");
        line = line.Replace("#", "");
        line = line.Replace(" |", "¦");

        line = line.Replace(">", "-->");
        line = line.Replace("] ! ", "] ");
        line = line.Replace("[1,0] ", "");
        line = line.Replace("[2,0] ", "");
        line = line.Replace("[3,0] ", "");

        // "FP:" and "MP:" must go before "F:" and "P:". If "P:" were removed first, "MP:" would
        // leave a stray "M" behind.
        line = line.Replace("FP:", "");
        line = line.Replace("MP:", "");

        line = line.Replace("F:", "");
        line = line.Replace("P:", "");

        // Only the listed numbers after "v. déf." are stripped. Any other number in that position
        // stays in the line.
        line = line.Replace("v. déf. 200", "v. déf.");
        line = line.Replace("v. déf. 201", "v. déf.");
        line = line.Replace("v. déf. 202", "v. déf.");
        line = line.Replace("v. déf. 203", "v. déf.");
        line = line.Replace("v. déf. 206", "v. déf.");
        line = line.Replace("v. déf. 207", "v. déf.");
        line = line.Replace("v. déf. 209", "v. déf.");
        line = line.Replace("v. déf. 211", "v. déf.");
        line = line.Replace("v. déf. 212", "v. déf.");
        line = line.Replace("v. déf. 213", "v. déf.");
        line = line.Replace("v. déf. 214", "v. déf.");
        line = line.Replace("v. déf. 215", "v. déf.");
        line = line.Replace("v. déf. 216", "v. déf.");
        line = line.Replace("v. déf. 217", "v. déf.");
        line = line.Replace("v. déf. 219", "v. déf.");
        line = line.Replace("v. déf. 220", "v. déf.");
        line = line.Replace("v. déf. 221", "v. déf.");
        line = line.Replace("v. déf. 222", "v. déf.");
        line = line.Replace("v. déf. 223", "v. déf.");
        line = line.Replace("v. déf. 224", "v. déf.");
        line = line.Replace("v. déf. 226", "v. déf.");
        line = line.Replace("v. déf. 227", "v. déf.");
        line = line.Replace("v. déf. 228", "v. déf.");
        line = line.Replace("v. déf. 229", "v. déf.");
        line = line.Replace("v. déf. 230", "v. déf.");

        line = line.Replace("...", "…");

        // This turns one referral that covers two senses into one referral per sense. Example:
        // "--> FOO 1. et 2." becomes "1. --> FOO 1. 2. --> FOO 2.". Only the first "-->" in the
        // line is used.
        if (line.Contains("-->") && line.Contains("1. et 2."))
        {
            // The start skips "-->" and the space after it, and the end stops one character before
            // "1. et 2.". The Replace only matches if the extracted text sits exactly between "-->
            // " and " 1. et 2."; otherwise the line is left unchanged.
            int indexStart = line.IndexOf("-->", StringComparison.Ordinal) + "-->".Length + 1;
            int indexEnd = line.IndexOf("1. et 2.", StringComparison.Ordinal) - 1;
            var toDup = TextTool.Substring(line, indexStart, indexEnd);
            line = line.Replace("--> " + toDup + " 1. et 2.", "1. --> " +  toDup + " 1. 2. --> " +  toDup + " 2.");
        }

        line = line.Replace(" - 2.", " 2.");

        // The special-case rules see the fully rewritten line, so they must match the text after
        // all the replacements above. A null return counts toward RemovedLinesNumber.
        if (CleanDefsSpecialCases.RemoveLineSpecialCase(line))
        {
            return null;
        }

        line = CleanDefsSpecialCases.GetCleanedLineSpecialCase(line);

        return line;
    }

    private static string GetCleanMasterFilePath(int odsNum)
    {
        return Path.Combine(BaseOutputPath, "clean_definitions_master_ods_" + odsNum + ".txt");
    }

    private static string GetBaseKeyIdFilePath()
    {
        return Path.Combine(BaseOutputPath, "key_id.txt");
    }
    private static string GetExpandedDefsFilePath(char letter)
    {
        return Path.Combine(GetExpandedDefFilesFolderPath(), "expanded_" + letter + "_def.txt");
    }

    private static string GetExpandedDefFilesFolderPath()
    {
        return Path.Combine(BaseOutputPath, "expanded_def");
    }

    /// <summary>
    /// Compressed names drop the extension. Example: short_A_def.txt becomes
    /// compressed/short_def/short_A_def.
    /// </summary>
    public static string GetShortDefFilePath(char letter, bool compressed)
    {
        return Path.Combine(GetShortDefFilesFolderPath(compressed), GetShortDefFilename(letter, compressed));
    }

    private static string GetShortDefFilesFolderPath(bool compressed)
    {
        return Path.Combine(GetBaseOutputPath(compressed), GetShortDefFolderName());
    }

    private static string GetShortDefFolderName()
    {
        return "short_def";
    }

    private static string GetShortDefFilename(char letter, bool compressed)
    {
        return "short_" + letter + "_def" + (compressed ? "" : ".txt");
    }

    public static string GetKeyIdFilePath(char letter1, char letter2, char letter3, bool compressed)
    {
        return Path.Combine(GetKeyIdFilesFolderPath(compressed), GetKeyIdFileName(letter1, letter2, letter3, compressed));
    }

    private static string GetKeyIdFilesFolderPath(bool compressed)
    {
        return Path.Combine(GetBaseOutputPath(compressed), GetKeyIdFolderName());
    }

    private static string GetKeyIdFolderName()
    {
        return "key_id";
    }

    /// <summary>
    /// A space as letter3 gives a two-letter file name. Example: ('A','B',' ') gives key_AB_id.txt,
    /// and ('D','E','S') gives key_DES_id.txt.
    /// </summary>
    private static string GetKeyIdFileName(char letter1, char letter2, char letter3, bool compressed)
    {
        return "key_" + letter1 + letter2 + (letter3 == ' ' ? "" : letter3.ToString()) + "_id" + (compressed ? "" : ".txt");
    }

    public static string GetIdLinesFilePath(bool compressed)
    {
        return Path.Combine(GetBaseOutputPath(compressed), "id_lines" + (compressed ? "" : ".txt"));
    }

    private static void Build(int odsNum)
    {
        // Earlier outputs are removed because each id is taken from the current line count of an
        // expanded file. Leftover lines from a previous run would shift every new id.
        var keysIdFile = GetBaseKeyIdFilePath();
        FileTool.TryDeleteFile(keysIdFile);


        for (char letter = 'A'; letter <= 'Z'; letter++)
        {
            FileTool.TryDeleteFile(GetExpandedDefsFilePath(letter));
        }

        var cleanMasterFilePath = GetCleanMasterFilePath(odsNum);
        // This stage needs the cleaned master file written by stage _0.
        AssertTool.AssertIsTrue(FileTool.DoesFileExist(cleanMasterFilePath));
        try
        {
            var lines = File.ReadLines(cleanMasterFilePath).ToList();

            int lineIndex = -1;
            // The first line receives a space. Each later line receives the normalized, uppercased
            // first character of the line before it, so every line must be non-empty for line[0]
            // to be read.
            char previousChar = ' ';
            KeysIdMap = new Dictionary<string, List<string>>();
            // RECONSTRUCT KEYS/ID MAP
            foreach (var line in lines)
            {
                lineIndex ++;
                if (lineIndex >= 0)
                {
                    ParseNewWord(previousChar, lineIndex, line, KeysIdMap);
                }
                previousChar = TextTool.NormalizeChar(char.ToUpper(line[0]));
            }

            // The check runs before the index is written. Missing words are only logged and do not
            // stop the write.
            DoesMapContainsAllDawgWords(KeysIdMap, odsNum);

            // STORE KEYS/ID MAP
            Logger.Log("Writing keysId file...");
            // The keys are sorted with the default string comparer. The split and id-lines stages
            // rely on this file being in sorted order.
            var keys = new List<string>(KeysIdMap.Keys.ToList());
            keys.Sort();
            foreach (var key in keys)
            {
                // Each line has the form key, slash, then ids joined by ';'. Example: a key with
                // ids A0 and A3 is written as "KEY/A0;A3".
                string line = key + "/";
                var ids = KeysIdMap[key];
                AssertTool.AssertNotNull(ids);
                AssertTool.AssertIsTrue(ids.Any());
                for (int i = 0; i < ids.Count; i++)
                {
                    line += (i == 0 ? "" : ";") + ids[i];
                }
                FileTool.WriteIntoFile(keysIdFile, line);
            }

            Logger.Log("BUILD FINISHED");
        }
        catch (IOException e)
        {
            // Only IOException is caught here. Other exceptions, such as a failed assert, leave
            // the method.
            Logger.Log("Build ERROR: " + e);
        }
    }

    private static void CreateParentDirectory(string filePath)
    {
        // Every path built in this class has a parent folder under BasePath, so GetParent does not
        // return null for them.
        FileTool.CreateDirectory(Directory.GetParent(filePath)!.FullName);
    }

    private static void ParseNewWord(char previousChar, int lineIndex, string line, Dictionary<string, List<string>> keysIdMap)
    {
        Logger.Log(line);
        // One master line can produce several definitions, and each comes with its own list of key
        // words.
        var wordsToDefinitions = WordDefinition.Build(previousChar, line);

        foreach (var pair in wordsToDefinitions)
        {
            var keyWords = pair.first;
            var wordDefinition = pair.second;

            var c = wordDefinition.GetBaseWords()[0][0];
            c = TextTool.NormalizeChar(c);
            var expandedDefFile = GetExpandedDefsFilePath(c);
            CreateParentDirectory(expandedDefFile);
            // CountLines re-reads the whole file for every definition, so the id always matches
            // the line about to be written.
            string id = c.ToString() + CountLines(expandedDefFile);

            var defString = wordDefinition.ToFileString();
            FileTool.WriteIntoFile(expandedDefFile, defString);

            foreach (var keyWord in keyWords)
            {
                if (lineIndex % 1000 == 0)
                {
                    Logger.Log("SAVED lineIndex: " + lineIndex);
                }
                // A key seen for the first time gets a new list. Ids already in the list are
                // skipped, so each id appears once per key.
                var ids = keysIdMap.ContainsKey(keyWord) ? keysIdMap[keyWord] : null;
                if (ids == null)
                {
                    ids = new List<string>();
                    keysIdMap.Add(keyWord, ids);
                }
                if (!ids.Contains(id))
                {
                    ids.Add(id);
                }
            }
        }
    }

    private static int CountLines(string filePath)
    {
        // A missing file counts as empty, so the first definition for a letter gets id letter +
        // "0".
        if (!FileTool.DoesFileExist(filePath)) return 0 ;
        return File.ReadLines(filePath).Count();
    }

    /// <summary>
    /// With a map, words are checked against its keys. With null, they are checked through
    /// Contains, which needs KeysIdMap and DefsIdsMap already loaded.
    /// </summary>
    private static void DoesMapContainsAllDawgWords(Dictionary<string, List<string>>? keysIdMap, int odsNum)
    {
        Logger.Log("doesMapContainsAllDawgWords STARTED");
        var doesMapContainsAllDawgWords = DoesMapContainsAllDawgWords("", WordsList.GetDawgRoot(odsNum), keysIdMap, odsNum);
        Logger.Log("doesMapContainsAllDawgWords FINISHED: " + (doesMapContainsAllDawgWords ? "CONTAINS ALL" : "WORDS MISSING"));
    }

    /// <summary>
    /// Walks the DAWG depth first and appends each child's character to the prefix. A child marked
    /// terminal completes a word. Example: root → A → B, with B terminal, checks "AB".
    /// </summary>
    private static bool DoesMapContainsAllDawgWords(string currentWord, int node, Dictionary<string, List<string>>? keysIdMap, int odsNum)
    {
        int childrenNumber = WordsList.GetChildrenNumber(node, odsNum);
        bool doesMapContainsAllDawgWords = true;
        for (int i = 0; i < childrenNumber; i++)
        {
            int childIndex = WordsList.GetChildAt(node, i, odsNum);
            char c = WordsList.GetChar(childIndex);
            string word = currentWord + c;
            bool isTerminal = WordsList.IsTerminal(childIndex);
            if (isTerminal)
            {
                if (keysIdMap != null)
                {
                    if (!keysIdMap.ContainsKey(word))
                    {
                        doesMapContainsAllDawgWords = false;
                        Logger.Log("WORD PAS LA: " + word);
                    }
                }
                else if (!Contains(word))
                {
                    doesMapContainsAllDawgWords = false;
                    Logger.Log("WORD PAS LA: " + word);
                }
            }
            // The recursive call comes before the && so it is never short-circuited. This way
            // every missing word below this node is still logged after the first one is found.
            doesMapContainsAllDawgWords = DoesMapContainsAllDawgWords(word, childIndex, keysIdMap, odsNum) && doesMapContainsAllDawgWords;
        }
        return doesMapContainsAllDawgWords;
    }

    private static bool Contains(string word)
    {
        return GetDefinitions(word) != null;
    }

    /// <summary>
    /// The result lists the definitions whose ids are stored under the normalized key. If
    /// accentuatedWord is given, only definitions that have a base word exactly equal to it
    /// (ordinal, case-sensitive) are kept. At least one must survive the filter.
    /// </summary>
    private static List<WordDefinition>? GetDefinitions(string normalizedWord, string? accentuatedWord = null)
    {
        AssertTool.AssertIsTrue(KeysIdMap != null);
        AssertTool.AssertIsTrue(DefsIdsMap != null);
        // A missing word gives no ids (null), as the words check reports it.
        var ids = KeysIdMap!.GetValueOrDefault(normalizedWord);

        if (ids != null)
        {
            var result = new List<WordDefinition>();
            foreach (var id in ids)
            {
                // Every id in KeysIdMap must exist in DefsIdsMap, or the indexer throws.
                var wordDefinition = DefsIdsMap![id];
                AssertTool.AssertNotNull(wordDefinition);

                // Manage case issues
                var toAdd = accentuatedWord == null;
                if (accentuatedWord != null)
                {
                    foreach (var baseWord in wordDefinition.GetBaseWords())
                    {
                        if (!baseWord.Equals(accentuatedWord)) continue;

                        toAdd = true;
                        break;
                    }
                }
                if (toAdd)
                {
                    result.Add(wordDefinition);
                }
            }

            // A key that is present but whose definitions all fail the accent filter breaks this
            // assert rather than returning an empty list.
            AssertTool.AssertIsTrue(result.Any());
            AssertTool.AssertIsTrue(!result.Contains(null!));

            return result;
        }

        return null;
    }

    //###########################################
    // ASSEMBLE FILES
    //###########################################

    private static void LoadFullData()
    {
        // CONSTRUCT KEYS/ID MAP
        var keysIdFile = GetBaseKeyIdFilePath();

        // Reads the index written by Build. Each line must contain exactly one '/'.
        var keysIdLines = File.ReadLines(keysIdFile).ToList();
        KeysIdMap = new Dictionary<string, List<string>>();
        foreach (var line in keysIdLines)
        {
            var split1 = line.Split('/');
            AssertTool.AssertIsTrue(split1.Length == 2);
            string key = split1[0];

            var split2 = split1[1].Split(';');

            List<string> ids;
            // A key that appears on several lines gets its id lists concatenated, and no
            // duplicates are removed.
            if (!KeysIdMap.ContainsKey(key))
            {
                ids = new List<string>();
                KeysIdMap.Add(key, ids);
            }
            else
            {
                ids = KeysIdMap[key];
            }

            ids.AddRange(split2);
        }
        Logger.Log("ID CONSTRUCTED");

        // CONSTRUCT DEF MAP
        DefsIdsMap = new Dictionary<string, WordDefinition>();
        // Every expanded file from A to Z must exist, or ReadLines throws.
        for (char letter = 'A'; letter <= 'Z'; letter++)
        {
            var file = GetExpandedDefsFilePath(letter);
            var lines = File.ReadLines(file).ToList();
            int index = 0;
            foreach (var line in lines)
            {
                // Ids are rebuilt as letter plus zero-based line index, the same scheme
                // ParseNewWord uses, so the expanded files must be unchanged since Build.
                string id = letter + "" + index;
                var wordDefinition = WordDefinition.Parse(line);
                DefsIdsMap.Add(id, wordDefinition);

                index += 1;
            }
        }
        Logger.Log("DEF CONSTRUCTED");
    }

    //###########################################
    // SIMPLIFICATION
    //###########################################

    private static void StoreSimplifiedDefinitions()
    {
        // Each short file is rebuilt from scratch from the matching expanded file. Definitions
        // without a referral pass through HandleSendsBackTo unchanged.
        for (char letter = 'A'; letter <= 'Z'; letter++)
        {
            Logger.Log("Building short definitions " + letter);
            var shortDefFilePath = GetShortDefFilePath(letter, false);
            FileTool.TryDeleteFile(shortDefFilePath);
            CreateParentDirectory(shortDefFilePath);
            var fileLines = File.ReadLines(GetExpandedDefsFilePath(letter)).ToList();
            foreach (var line in fileLines)
            {
                var wordDefinition = WordDefinition.Parse(line);
                // A false result drops the definition from the short file. The reason is logged by
                // HandleSendsBackTo or GetDefinitionPointedBy.
                if (HandleSendsBackTo(wordDefinition))
                {
                    var simplifiedWordDefinition = new SimplifiedWordDefinition(wordDefinition);
                    FileTool.WriteIntoFile(shortDefFilePath, simplifiedWordDefinition.ToFileString());
                }
            }
        }
        Logger.Log("SHORT DEF CONSTRUCTED");
    }

    private static bool HandleSendsBackTo(WordDefinition wordDefinition)
    {
        var sendsBackTo = wordDefinition.GetSendsBackTo();
        // Returns true at once when there is no referral. Otherwise the definition is rewritten in
        // place with data from the entry it refers to, or false is returned when that entry cannot
        // be chosen or does not name this word back.
        if (sendsBackTo != null)
        {
            // The target is looked up by its normalized form and then filtered to the exact
            // uppercase spelling given in the referral.
            string refederWord = sendsBackTo.getWord().ToUpper();
            var normalized = TextTool.NormalizeWord(refederWord, true);
            var refederDefinitions = GetDefinitions(normalized, refederWord);
            AssertTool.AssertNotNull(refederDefinitions);
            var referent = GetDefinitionPointedBy(wordDefinition, refederDefinitions, sendsBackTo.getDefinitionID(), wordDefinition.GetWordTypes());
            if (referent == null) return false;

            // The referent must list this word in its equals list, compared case-insensitively.
            // Entries whose first base word is ZIST or PATATI are exempt from this check.
            if (!referent.GetBaseWords()[0].Equals("ZIST", StringComparison.OrdinalIgnoreCase)
                && !referent.GetBaseWords()[0].Equals("PATATI", StringComparison.OrdinalIgnoreCase)
                && !EqualsToListContains(referent.GetEqualsToList(), wordDefinition.GetBaseWords()[0]))
            {
                Logger.Log("ERROR [redirection] for word " + referent.GetBaseWords()[0] + ": doesn't contain " + wordDefinition.GetBaseWords()[0]);
                return false;
            }

            var baseWords = wordDefinition.GetBaseWords();
            var invariables = wordDefinition.GetInvariables();
            var wordInfo = wordDefinition.GetWordInfo();
            // The referent's info is added after this word's own info.
            wordInfo.AddRange(referent.GetWordInfo());
            var wordTypes = wordDefinition.GetWordTypes();

            // Empty word types are only logged, and the definition is still simplified.
            if (!wordTypes.Any())
            {
                if (wordDefinition.GetSplitDefinitionId() > 0)
                {
                    Logger.Log("ERROR [word types empty] for word " + referent.GetBaseWords()[0] + " (SEVERAL IDS)");
                }
                else if (wordDefinition.GetBaseWords().Count > 1)
                {
                    Logger.Log("ERROR [word types empty] for word " + referent.GetBaseWords()[0] + " (SEVERAL BASE WORDS)");
                }
                else
                {
                    Logger.Log("ERROR [word types empty] for word " + referent.GetBaseWords()[0]);
                }
            }

            var invButSendsTo = wordDefinition.GetInvButSendsTo();

            // An entry that refers elsewhere must not carry its own pure definitions; such entries
            // are dropped.
            if (wordDefinition.GetPureDefinitions().Any())
            {
                Logger.Log("ERROR [pure definition] for word " + referent.GetBaseWords()[0] + ": must not contain any pure definition");
                return false;
            }

            // Both entries must have the same number of prefixes, and each of this word's prefixes
            // must appear in the referent's list.
            AssertTool.AssertIsTrue(wordDefinition.GetPrefixes().Count == referent.GetPrefixes().Count);
            foreach (var prefix in wordDefinition.GetPrefixes())
            {
                AssertTool.AssertIsTrue(referent.GetPrefixes().Contains(prefix));
            }
            var terminations = wordDefinition.GetTerminations();
            var pluralsOrFeminines = wordDefinition.GetPluralsOrFeminines();

            var equalsToList = wordDefinition.GetEqualsToList();
            // The equals list must start empty, so it ends up holding only data taken from the
            // referent. Example: if BAR refers to FOO and FOO lists bar and baz, the list becomes
            // foo, baz.
            AssertTool.AssertIsTrue(!equalsToList.Any());

            foreach (var baseWord in referent.GetBaseWords())
            {
                equalsToList.Add(baseWord.ToLower());
            }
            // Entries naming one of this word's own base words are skipped, so a word never lists
            // itself as its equal.
            foreach (var equalsTo in referent.GetEqualsToList())
            {
                if (!wordDefinition.GetBaseWords().Contains(equalsTo.ToUpper()))
                {
                    equalsToList!.Add(equalsTo);
                }
            }

            // The definition text comes from the referent, but this word keeps its own split id.
            var splitDefinition = new SplitDefinition(referent.SplitDefinition.getDefinition(), wordDefinition.GetSplitDefinitionId());

            // Only one hop is allowed: the chosen referent must not refer anywhere itself.
            AssertTool.AssertIsTrue(referent.GetSendsBackTo() == null);

            wordDefinition.Apply(splitDefinition, baseWords, invariables, referent.GetPrefixes(), terminations, wordInfo, pluralsOrFeminines, wordTypes, invButSendsTo, equalsToList, null, referent.GetPureDefinitions());
        }

        return true;
    }

    private static bool EqualsToListContains(IEnumerable<string> equalsToList, string word)
    {
        // Compares ordinally and ignores case.
        return equalsToList.Any(equalsTo => equalsTo.Equals(word, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Picks one candidate in this order. First, candidates with a non-empty equals list; if there
    /// are none (outside ZIST and PATATI) the result is null. If exactly one such candidate exists,
    /// it is returned. Otherwise a referral id starting with a digit selects by split id, and any
    /// other id, or the word's single type, selects by word type.
    /// </summary>
    private static WordDefinition? GetDefinitionPointedBy(WordDefinition wordDefinition, List<WordDefinition> definitions, string? definitionId, List<WordType> wordTypes)
    {
        var equalDefinitions = new List<WordDefinition>();
        foreach (var definition in definitions)
        {
            if (definition.GetEqualsToList().Any())
            {
                equalDefinitions.Add(definition);
            }
        }
        if (!definitions[0].GetBaseWords()[0].Equals("ZIST", StringComparison.OrdinalIgnoreCase)
            && !definitions[0].GetBaseWords()[0].Equals("PATATI", StringComparison.OrdinalIgnoreCase)
            && !equalDefinitions.Any())
        {
            var errorString = "ERROR [equality] for word " + definitions[0].GetBaseWords()[0] + ": should include (= " + wordDefinition.GetBaseWords()[0] + (wordDefinition.GetSplitDefinitionId() > 0 ? " "+wordDefinition.GetSplitDefinitionId()+"." : "") + ")";
            Logger.Log(errorString);

            return null;
        }
        if (equalDefinitions.Count == 1)
        {
            return equalDefinitions[0];
        }
        // Only the first character is parsed. Example: "2." selects split id 2, and the search
        // covers all candidates, not only those with equals lists.
        if (definitionId != null && char.IsDigit(definitionId[0]))
        {
            var splitDefinitionId = int.Parse(definitionId[0] + "");
            WordDefinition? r = null;
            foreach (var definition in definitions)
            {
                if (definition.GetSplitDefinitionId() == splitDefinitionId)
                {
                    AssertTool.AssertNull(r);
                    r = definition;
                }
            }

            return r;
        }
        else
        {
            WordType.Type type;
            if (definitionId != null)
            {
                try
                {
                    // A trailing dot is added if missing. Example: "adj" becomes "adj.", while
                    // "n.m." is mapped to "n." before the type lookup.
                    var refabbrv = definitionId + (definitionId[definitionId.Length - 1]== '.' ? "" : ".");
                    if (definitionId.Equals("n.m.", StringComparison.OrdinalIgnoreCase))
                    {
                        refabbrv = "n.";
                    }
                    type = WordType.TypeHelper.getFromAbbrv(refabbrv);
                }
                catch (Exception)
                {
                    Logger.Log("ERROR [retrieveByType] for word " + definitions[0].GetBaseWords()[0]);
                    return null;
                }
            }
            else
            {
                // Without a referral id, the word must have exactly one type to choose by.
                if (wordTypes.Count != 1)
                {
                    Logger.Log("ERROR [wordTypes.size] for word " + definitions[0].GetBaseWords()[0]);
                    return null;
                }
                type = wordTypes[0].getType();
            }

            AssertTool.AssertNotNull(type);

            WordDefinition? result = null;
            // Every type of every candidate is tested. A second match trips the null assert, so
            // the chosen type must belong to exactly one candidate.
            foreach (var currentDefinition in definitions)
            {
                foreach (var wordType in currentDefinition.GetWordTypes())
                {
                    if (wordType.isType(type))
                    {
                        AssertTool.AssertNull(result);
                        result = currentDefinition;
                    }
                }
            }

            AssertTool.AssertNotNull(result);
            return result;
        }
    }


    //###########################################
    // PREPARE ID/LETTERS FILE
    //###########################################

    private static void SplitKeyIdFile()
    {
        Logger.Log("Splitting key/id...");

        // Each line of the sorted index is sent to one per-prefix file. All possible file names
        // are deleted first because the loop writes those files line by line.
        var keysIdFile = GetBaseKeyIdFilePath();

        // DELETE
        for (char letter1 = 'A'; letter1 <= 'Z'; letter1++)
        {
            for (char letter2 = 'A'; letter2 <= 'Z'; letter2++)
            {
                // Keys starting with DE or RE are split one letter further, so these two prefixes
                // also get 26 three-letter file names.
                if ((letter1 == 'D' || letter1 == 'R') && letter2 == 'E')
                {
                    // get third letter in this case
                    FileTool.TryDeleteFile(GetKeyIdFilePath(letter1, letter2, ' ', false));


                    for (char letter3 = 'A'; letter3 <= 'Z'; letter3++)
                    {
                        FileTool.TryDeleteFile(GetKeyIdFilePath(letter1, letter2, letter3, false));
                    }

                }
                else
                {
                    FileTool.TryDeleteFile(GetKeyIdFilePath(letter1, letter2, ' ', false));
                }
            }
        }

        // Because the index is sorted, each split file receives its keys in sorted order.
        var keysIdLines = File.ReadLines(keysIdFile).ToList();
        char currentFirstLetter = '@';
        foreach (var line in keysIdLines)
        {
            var split = line.Split('/');
            AssertTool.AssertIsTrue(split.Length == 2);
            var key = split[0];
            AssertTool.AssertIsTrue(key.Length >= 2);
            char letter1 = key[0];
            char letter2 = key[1];
            // Example: "DESSIN" goes to key_DES_id.txt, "DE" alone goes to key_DE_id.txt, and
            // "ABC" goes to key_AB_id.txt. Keys shorter than two characters fail the assert.
            char letter3 = (letter1 == 'D' || letter1 == 'R') && letter2 == 'E' && key.Length > 2 ? key[2] : ' ';

            var keySplitIdFile = GetKeyIdFilePath(letter1, letter2, letter3, false);

            CreateParentDirectory(keySplitIdFile);
            FileTool.WriteIntoFile(keySplitIdFile, line);

            // '@' sorts below every letter, so the first line always logs its letter; this
            // variable is used only for that progress log.
            if (currentFirstLetter != letter1)
            {
                currentFirstLetter = letter1;
                Logger.Log("Splitting letter " + letter1 + "...");
            }
        }

        Logger.Log("KEY/ID FILE SPLIT");
    }

    /// <summary>
    /// All split files are appended to one id_lines file, in the same name order SplitKeyIdFile
    /// uses. Missing files are skipped.
    /// </summary>
    private static void StoreFirstLettersAndLinesCorrespondenceFile()
    {

        // letter1
        var outIdLinesFile = GetIdLinesFilePath(false);

        FileTool.TryDeleteFile(outIdLinesFile);

        for (char letter1 = 'A'; letter1 <= 'Z'; letter1++)
        {
            for (char letter2 = 'A'; letter2 <= 'Z'; letter2++)
            {
                if ((letter1 == 'D' || letter1 == 'R') && letter2 == 'E')
                {
                    // get third letter in this case
                    StoreFirstLettersAndLinesCorrespondenceFile(outIdLinesFile, letter1, letter2, ' ');


                    for (char letter3 = 'A'; letter3 <= 'Z'; letter3++)
                    {
                        StoreFirstLettersAndLinesCorrespondenceFile(outIdLinesFile, letter1, letter2, letter3);
                    }
                }
                else
                {
                    StoreFirstLettersAndLinesCorrespondenceFile(outIdLinesFile, letter1, letter2, ' ');
                }
            }
        }
    }

    private static void StoreFirstLettersAndLinesCorrespondenceFile(string outIdLinesFilePath, char letter1, char letter2, char letter3)
    {
        var keyIdFile = GetKeyIdFilePath(letter1, letter2, letter3, false);

        // Each entry's index is a zero-based line number within this split file, so numbering
        // restarts for every file.
        if (FileTool.DoesFileExist(keyIdFile))
        {
            var keysIdLines = File.ReadLines(keyIdFile).ToList();

            int index = 0;
            int oldIndex = 0;
            // Holds the padded four-character prefix of the last key that produced an entry. '@'
            // sorts below every letter.
            var charValues = new char[MaxLettersNumber];
            for (int i = 0; i < MaxLettersNumber; i++)
            {
                charValues[i] = '@';
            }

            int maxGap = 0;
            string maxGapLine = "";
            foreach (var line in keysIdLines)
            {
                var split = line.Split('/');
                AssertTool.AssertIsTrue(split.Length == 2);
                var key = split[0];
                var charValuesTemp = new char[MaxLettersNumber];
                for (int i = 0; i < MaxLettersNumber; i++)
                {
                    charValuesTemp[i] = (key.Length > i ? key[i] : '@');
                }

                // An entry is written whenever the key's padded prefix exceeds the stored one at
                // some position. Example: the keys ABAC, ABACA, ABAD, ABB produce "ABAC/0",
                // "ABAD/2" and "ABB/3", while ABACA shares a prefix with ABAC and produces none.
                for (int i = MaxLettersNumber - 1; i >= 0; i--)
                {
                    if (charValuesTemp[i] > charValues[i])
                    {
                        string lin = "";
                        foreach (char charValue in charValuesTemp)
                        {
                            if (charValue != '@')
                            {
                                lin += charValue;
                            }
                        }

                        // The '@' padding is dropped, so a short key such as ABB is written as
                        // "ABB".
                        lin += "/" + index;
                        FileTool.WriteIntoFile(outIdLinesFilePath, lin);

                        for (int o = 0; o < charValuesTemp.Length; o++)
                        {
                            var charValue = charValuesTemp[o];
                            charValues[o] = charValue;
                        }

                        // This tracks the largest number of lines between two consecutive entries,
                        // for the final log message.
                        if (index - oldIndex > maxGap)
                        {
                            maxGap = index - oldIndex;
                            maxGapLine = lin;
                        }

                        oldIndex = index;
                        break;
                    }
                }

                index++;
            }

            Logger.Log("ID LINES CONSTRUCTED (maxGap: " + maxGap + "/" + maxGapLine + ")");
        }
    }


    //###########################################
    // COMPRESSION
    //###########################################

    private static void CompressFiles()
    {
        // CLEAN FIRST LETTER FILE
        var lettersFile = GetIdLinesFilePath(false);

        // The id-lines table and all key files are compressed into the compressed folder, while
        // the short definition files are copied unchanged.
        var copiedLettersFile = GetIdLinesFilePath(true);
        FileTool.TryDeleteFile(copiedLettersFile);

        CopyDefFileToAssets(lettersFile, copiedLettersFile, true);
        Logger.Log("ID/LINES FILE COMPRESSED");

        // DEF FILES
        for (char letter = 'A'; letter <= 'Z'; letter++)
        {
            var sourceDefFile = GetShortDefFilePath(letter, false);
            var copiedDefFile = GetShortDefFilePath(letter, true);
            // The old copy is removed first because File.Copy without overwrite throws if the
            // destination exists.
            FileTool.TryDeleteFile(copiedDefFile);

            CopyDefFileToAssets(sourceDefFile, copiedDefFile, false);
        }
        Logger.Log("SHORT DEF FILES COPIED");


        // ID KEY FILES

        for (char letter1 = 'A'; letter1 <= 'Z'; letter1++)
        {
            for (char letter2 = 'A'; letter2 <= 'Z'; letter2++)
            {
                // These are the same file names that SplitKeyIdFile writes. Missing files are
                // skipped.
                if ((letter1 == 'D' || letter1 == 'R') && letter2 == 'E')
                {
                    // get third letter in this case
                    var keyIdFile = GetKeyIdFilePath(letter1, letter2, ' ', false);
                    if (FileTool.DoesFileExist(keyIdFile))
                    {
                        var copiedKeyIdFile = GetKeyIdFilePath(letter1, letter2, ' ', true);
                        FileTool.TryDeleteFile(copiedKeyIdFile);
                        CopyDefFileToAssets(keyIdFile, copiedKeyIdFile, true);
                    }
                    for (char letter3 = 'A'; letter3 <= 'Z'; letter3++)
                    {
                        keyIdFile = GetKeyIdFilePath(letter1, letter2, letter3, false);
                        if (FileTool.DoesFileExist(keyIdFile))
                        {
                            var copiedKeyIdFile = GetKeyIdFilePath(letter1, letter2, letter3, true);
                            FileTool.TryDeleteFile(copiedKeyIdFile);
                            CopyDefFileToAssets(keyIdFile, copiedKeyIdFile, true);
                        }
                    }
                }
                else
                {
                    var keyIdFile = GetKeyIdFilePath(letter1, letter2, ' ', false);
                    if (FileTool.DoesFileExist(keyIdFile))
                    {
                        var copiedKeyIdFile = GetKeyIdFilePath(letter1, letter2, ' ', true);
                        FileTool.TryDeleteFile(copiedKeyIdFile);
                        CopyDefFileToAssets(keyIdFile, copiedKeyIdFile, true);
                    }
                }
            }
        }
        Logger.Log("KEY/ID FILES COMPRESSED");
    }

    private static void CopyDefFileToAssets(string inputFilePath, string outputFilePath, bool compress)
    {
        CreateParentDirectory(outputFilePath);

        // A null password is passed through to FileTool as is.
        if (compress)
        {
            FileTool.CompressWithPassword(inputFilePath, outputFilePath, null);
        }
        else
        {
            File.Copy(inputFilePath, outputFilePath);
        }
    }

}
