/*
 * Finds the short definitions of a normalized word in packaged or external data files and derives
 * its accented spelling from them. A loader must first fill KeysIdLinesMaps, which gives, for
 * prefixes of up to four letters, the line where their entries start in a key/id file. A lookup
 * reads the key/id file chosen by the word's first two or three letters and gathers the word's
 * definition ids, grouped by a leading character. It then parses the matching lines of one short
 * definition file per character. CheckAllDef walks the word graph to log words lacking
 * definitions.
 */
using TalreLia.definitions;
using TalreLia.definitions.builder;
using TalreLia.tools;
using TalreLia.dawg;
using TalreLia.utils;
using TalreLia.pages;
using TalreLia.dialogs;
using static TalreLia.tools.AssertTool;
using Ionic.Zip;
using System.Text;

namespace TalreLia.definitions;

public static class WordsDefinitions
{
    /// <summary>
    /// Prefix of every packaged asset path read here; the key/id and short definition files sit in
    /// subfolders below it.
    /// </summary>
    private const string BaseDefFolder = "definitions/rawfiles/";
    /// <summary>
    /// Length of the prefix used as key in KeysIdLinesMaps: "MAISON" is looked up as "MAIS", while
    /// a shorter word such as "LE" is used whole.
    /// </summary>
    private const int MaxLettersNumber = 4;

    private static BasePage BasePage => PlatformDependant.CurrentPage;

    /// <summary>
    /// Prefix-to-start-line index; it stays null until a loader runs, which CanRetrieveAssetsDef
    /// reports and GetSimplifiedDefinitions asserts.
    /// </summary>
    private static Dictionary<string, int> KeysIdLinesMaps { get; set; }

    /// <summary>
    /// Reads the packaged id_lines index into KeysIdLinesMaps, one "prefix/lineNumber" entry per
    /// line, and returns true. It returns false when the file cannot be opened or a line fails. A
    /// non-numeric number fails, and so does a repeated prefix, which Dictionary.Add rejects by
    /// throwing.
    /// </summary>
    public static async Task<bool> LoadAssetsData()
    {
        Stream? inputStream = null;
        StreamReader? streamReader = null;
        ZipInputStream? zipInputStream = null;
        try
        {
            TimeUtils.CurrentTickTimeMillis();
            (inputStream, streamReader, zipInputStream) = await UnzipDefFile(BaseDefFolder + "id_lines");

            // A null reader means the non-Windows extraction left no text file, so false is
            // returned and the map is not created.
            if (streamReader != null)
            {
                KeysIdLinesMaps = new Dictionary<string, int>();
                string? line;
                while ((line = streamReader.ReadLine()) != null)
                {
                    var data = line.Split('/');
                    AssertIsTrue(data.Length == 2);
                    KeysIdLinesMaps.Add(data[0], int.Parse(data[1]));
                }

                return true;
            }
        }
        catch (Exception e)
        {
            Logger.Log(e.ToString());
        }
        finally
        {
            // Every stream is closed on each path; outside Windows the zip stream is null and
            // inputStream is the extracted text file.
            inputStream?.Close();
            streamReader?.Close();
            zipInputStream?.Close();
        }
        return false;
    }

    /// <summary>
    /// Opens the one text file held in a packaged zip. Outside Windows the zip is extracted once
    /// into the app data "definitions" folder, and later calls reuse the extracted
    /// "&lt;name&gt;.txt". On Windows the first zip entry is read in place through a
    /// ZipInputStream. The caller owns and must close every returned stream; a tuple of nulls means
    /// the extracted file is absent.
    /// </summary>
    private static async Task<Tuple<Stream, StreamReader, ZipInputStream?>> UnzipDefFile(string filepathToUnzip)
    {
        var inputStream = await FileSystem.OpenAppPackageFileAsync(filepathToUnzip);
        if (!PlatformTool.IsWindows)
        {
            var extractFolder = Path.Combine(FileTool.BaseAppDataSystemFolder, "definitions");
            var extractedFile = Path.Combine(extractFolder, Path.GetFileName(filepathToUnzip) + ".txt");
            if (!FileTool.DoesFileExist(extractedFile))
            {
                // Runs only while the expected text file is missing, so a previous extraction is
                // reused rather than repeated.
                System.IO.Compression.ZipFile.ExtractToDirectory(inputStream, extractFolder);
            }
            // The package stream is closed here because the returned streams come from the
            // extracted file instead.
            inputStream.Close();
            if (FileTool.DoesFileExist(extractedFile))
            {
                var data = FileTool.OpenFile(extractedFile);
                return new Tuple<Stream, StreamReader, ZipInputStream?>(data.Item1, data.Item2, null);
            }
            return new Tuple<Stream, StreamReader, ZipInputStream?>(null!, null!, null);
        }
        else
        {
            var zipInputStream = new ZipInputStream(inputStream);
            // Positions the stream on the first entry, and the reader sees only that entry's
            // content, so each zip is read as holding a single file.
            zipInputStream.GetNextEntry();
            var streamReader = new StreamReader(zipInputStream, Encoding.UTF8);
            return new Tuple<Stream, StreamReader, ZipInputStream?>(inputStream, streamReader, zipInputStream);
        }
    }

    /// <summary>
    /// Opens an uncompressed packaged file as UTF-8 text; the caller closes both the reader and the
    /// stream.
    /// </summary>
    private static async Task<Tuple<StreamReader, Stream>?> ReadDefFile(string filepath)
    {
        var inputStream = await FileSystem.OpenAppPackageFileAsync(filepath);
        return new Tuple<StreamReader, Stream>(new StreamReader(inputStream, Encoding.UTF8), inputStream);
    }

    public static bool CanRetrieveAssetsDef()
    {
        return KeysIdLinesMaps != null;
    }

    /// <summary>
    /// Returns the parsed short definitions of normalizedWord. It returns null when the prefix is
    /// not indexed, when the key/id file cannot be opened, or when a short definition file cannot
    /// be opened. It returns an empty list when the word has no entry. fromAssets chooses packaged
    /// assets over files at DefinitionsBuilder paths.
    /// </summary>
    public static async Task<List<SimplifiedWordDefinition>?> GetSimplifiedDefinitions(string normalizedWord, bool fromAssets, bool logRetrieveTime)
    {
        AssertIsTrue(KeysIdLinesMaps != null);
        string currentCheckLimit = TextTool.Substring(normalizedWord, 0, Math.Min(MaxLettersNumber, normalizedWord.Length));
        var idStartLine = KeysIdLinesMaps.TryGetValue(currentCheckLimit, out var value) ? value : (int?)null;
        if (!idStartLine.HasValue)
            return null;

        AssertIsTrue(normalizedWord.Length >= 2);
        char letter1 = normalizedWord[0];
        char letter2 = normalizedWord[1];
        // Words starting with "DE" or "RE" are split over finer key/id files named by their third
        // letter: "DEMAIN" reads key_DEM_id. "MAISON" reads key_MA_id, because letter3 stays a
        // space, which GetKeyIdFileName leaves out.
        char letter3 = (letter1 == 'D' || letter1 == 'R') && letter2 == 'E' && normalizedWord.Length > 2 ? normalizedWord[2] : ' ';

        StreamReader? streamReader = null;
        Stream? inputStream = null;
        ZipInputStream? zipInputStream = null;
        Dictionary<char, List<int>>? keyIds = null;
        try
        {
            TimeUtils.CurrentTickTimeMillis();
            if (fromAssets)
            {
                (inputStream, streamReader, zipInputStream) = await UnzipDefFile(BaseDefFolder + GetKeyIdFolderName() + "/" + GetKeyIdFileName(letter1, letter2, letter3, true));
            }
            else
            {
                var keyIdFilePath = DefinitionsBuilder.GetKeyIdFilePath(letter1, letter2, letter3, false);
                inputStream = new FileStream(keyIdFilePath, FileMode.Open, FileAccess.Read);
                streamReader = new StreamReader(inputStream);
            }

            if (streamReader != null)
            {
                keyIds = new Dictionary<char, List<int>>();
                string? line;
                int lineIndex = 0;
                while ((line = streamReader.ReadLine()) != null)
                {
                    // Lines before the indexed start of this prefix are skipped without being
                    // split, so the scan begins near the word's entries.
                    if (lineIndex >= idStartLine)
                    {
                        var data = line.Split('/');
                        AssertIsTrue(data.Length == 2);
                        // Only an exact match counts, and the first one ends the scan; if none
                        // matches, the whole file is read and keyIds stays empty.
                        if (data[0].Equals(normalizedWord))
                        {
                            // An entry such as "WORD/A12;B7;A3" means: the first character picks a
                            // short definition file and the rest is a line id, giving keyIds
                            // {A:[12,3], B:[7]}.
                            var defsIdChar = data[1].Split(';');
                            foreach (var defIdChar in defsIdChar)
                            {
                                var firstChar = defIdChar[0];
                                var id = int.Parse(defIdChar[1..]);
                                List<int> list = keyIds.ContainsKey(firstChar) ? keyIds[firstChar] : null;
                                if (list == null)
                                {
                                    list = new List<int>();
                                    keyIds.Add(firstChar, list);
                                }
                                list.Add(id);
                            }
                            break;
                        }
                    }
                    lineIndex++;
                }
            }
            else
            {
                // The toast is posted to the UI thread rather than shown from this continuation.
                PlatformDependant.RunOnUiThread(() =>
                {
                    BasePage.ShowToast("Problème lors de l'affichage de la définition");
                });
                Logger.Log("failed_to_load_key_id_file");
            }
        }
        catch (Exception e)
        {
            Logger.Log(e.ToString());
        }
        finally
        {
            inputStream?.Close();
            streamReader?.Close();
            zipInputStream?.Close();
        }
        if (keyIds != null)
        {
            TimeUtils.CurrentTickTimeMillis();
            List<SimplifiedWordDefinition>? definitions = new List<SimplifiedWordDefinition>();
            List<char> chars = new List<char>(keyIds.Keys);
            // Sorting the characters makes the files, and so the returned definitions, follow
            // character order.
            chars.Sort();
            foreach (var firstChar in chars)
            {
                StreamReader? defStreamReader = null;
                Stream? defInputStream = null;
                try
                {
                    if (fromAssets)
                    {
                        (defStreamReader, defInputStream) = await ReadDefFile(BaseDefFolder + GetShortDefFolderName() + "/" + GetShortDefFilename(firstChar, true));
                    }
                    else
                    {
                        var defFilePath = DefinitionsBuilder.GetShortDefFilePath(firstChar, false);
                        defInputStream = new FileStream(defFilePath, FileMode.Open, FileAccess.Read);
                        defStreamReader = new StreamReader(defInputStream);
                    }

                    if (defInputStream != null)
                    {
                        var idDefsToReach = keyIds[firstChar];
                        idDefsToReach.Sort();
                        string? defLine;
                        var index = 0;
                        var indexIdDefToReach = 0;
                        var idDefToReach = idDefsToReach[indexIdDefToReach];
                        while ((defLine = defStreamReader.ReadLine()) != null)
                        {
                            // index counts lines from 0, so an id is a zero-based line number in
                            // the short definition file.
                            if (index == idDefToReach) // start line
                            {
                                var definition = SimplifiedWordDefinition.Parse(defLine);
                                definitions.Add(definition);
                                indexIdDefToReach++;
                                if (indexIdDefToReach == idDefsToReach.Count)
                                {
                                    break;
                                }
                                idDefToReach = idDefsToReach[indexIdDefToReach];
                            }
                            index++;
                        }

                        AssertIsTrue(definitions.Any());
                        AssertIsTrue(!definitions.Contains(null!));
                    }
                    else
                    {
                        PlatformDependant.RunOnUiThread(() =>
                        {
                            BasePage.ShowToast("Problème lors de l'affichage de la définition");
                        });
                        Logger.Log("failed_to_load_short_def_file");
                        // A file that cannot be opened discards everything gathered and ends the
                        // loop, so the caller gets null rather than a partial list.
                        definitions = null;
                        break;
                    }
                }
                catch (Exception e)
                {
                    // An exception while reading one file is only logged; the loop moves on to the
                    // next character and keeps the definitions gathered so far.
                    Logger.Log(e.ToString());
                }
                finally
                {
                    defStreamReader?.Close();
                    defInputStream?.Close();
                }
                defStreamReader = null;
                defInputStream = null;
            }
            return definitions;
        }
        return null;
    }

    /// <summary>
    /// Returns flatWord with its accents restored, or flatWord itself when no accented form is
    /// found. The AccentuatedWords list is tried first. Otherwise the word's definitions are loaded
    /// and every form each one generates for odsNum is built. One definition is picked, and its
    /// forms that normalize back to flatWord become the candidates.
    /// </summary>
    public static async Task<string> GetAccentuatedWord(string flatWord, int odsNum)
    {
        var accentuatedWord = AccentuatedWords.GetAccentuatedWord(flatWord);
        if (!string.IsNullOrWhiteSpace(accentuatedWord))
            return accentuatedWord;

        // Definitions come from packaged assets unless the build type loads from external files.
        var definitions = await GetSimplifiedDefinitions(flatWord, DefinitionsBuilder.BUILD_DEF_TYPE != DefinitionsBuilder.BuildDefType._6_LOAD_FROM_EXTERNAL_FILES, false);
        if (definitions != null && definitions.Any())
        {
            var defToDefinedWords = new Dictionary<SimplifiedWordDefinition, HashSet<string>>();
            // True makes the final pick prefer a candidate with "É" among its last three letters;
            // it turns false only when an invariable past participle decides the definition.
            var prioritizeIfOnlyDefinition = true;
            foreach (var definition in definitions)
            {
                var allDefinedWords = WordDefinition.BuildAllWords(definition.GetBaseWords(), definition.GetInvariables(), definition.GetTerminations(), definition.GetPluralsOrFeminines(), definition.GetWordTypes(), odsNum, false);
                defToDefinedWords.Add(definition, allDefinedWords);
            }

            var chosenDefinition = (SimplifiedWordDefinition)null;
            var minimalDefinedWords = int.MaxValue;
            foreach (var (definition, allDefinedWords) in defToDefinedWords)
            {
                var containInvariablePp = false;
                var clearlyToBePlural = false;
                foreach (var wordType in definition.GetWordTypes())
                {
                    if (wordType.getVerbType() != null)
                    {
                        var vt = wordType.getVerbType();
                        // A verb whose past participle is invariable and links nowhere else
                        // decides the choice at once, ahead of the smallest-form rule below.
                        if (vt.isPastParticipleInvariable() && string.IsNullOrWhiteSpace(vt.ppiButLinksTo))
                        {
                            containInvariablePp = true;
                            break;
                        }
                        if (definitions.Count == 1)
                        {
                            clearlyToBePlural = true;
                        }
                    }
                }
                if (containInvariablePp)
                {
                    prioritizeIfOnlyDefinition = false;
                    chosenDefinition = definition;
                    break;
                }
                // Otherwise the definition generating the fewest forms wins; the test is strict,
                // so on a tie the one visited first is kept.
                if(allDefinedWords.Count < minimalDefinedWords)
                {
                    if(clearlyToBePlural)
                    {
                        prioritizeIfOnlyDefinition = true;
                    }
                    chosenDefinition = definition;
                    minimalDefinedWords = allDefinedWords.Count;
                }
            }

            if(chosenDefinition == null)
            {
                Logger.Log("GetAccentuatedWord error: chosenDefinition should not be null for word " + flatWord);
            }
            else
            {
                List<string> accentuatedWords = new List<string>();
                foreach (var definedWord in defToDefinedWords[chosenDefinition])
                {
                    // Forms are compared after normalization but collected with accents kept,
                    // through the false argument.
                    if (TextTool.NormalizeWord(definedWord).Equals(flatWord))
                    {
                        accentuatedWords.Add(TextTool.NormalizeWord(definedWord, false));
                    }
                }
                if (accentuatedWords.Any())
                {
                    if (accentuatedWords.Count == 1)
                    {
                        return accentuatedWords.First();
                    }

                    // Several candidates are put in descending order under the default string
                    // comparer, so both the loop and the final fallback start from the greatest.
                    accentuatedWords.Sort();
                    accentuatedWords.Reverse();
                    foreach (var candidateWord in accentuatedWords)
                    {
                        // True when "É" is one of the last three characters: "AIMÉ" and "AIMÉS"
                        // qualify, while "AIMER" does not. With the preference true, the first
                        // such candidate is returned; with it false, the first candidate without
                        // one is.
                        bool isFinalAccentuated = candidateWord.Last().Equals('É') || (candidateWord.Length > 1 && candidateWord[candidateWord.Length - 2].Equals('É')) || (candidateWord.Length > 2 && candidateWord[candidateWord.Length - 3].Equals('É'));
                        if ((isFinalAccentuated && prioritizeIfOnlyDefinition) || (!isFinalAccentuated && !prioritizeIfOnlyDefinition))
                        {
                            return candidateWord;
                        }
                    }
                    return accentuatedWords.First();
                }
                else
                {
                    Logger.Log("GetAccentuatedWord error: " + flatWord + " has not been found as accentuated");
                }
            }
        }
        return flatWord;
    }

    /// <summary>
    /// Builds a key/id file name: ('M','A',' ',true) gives "key_MA_id" and ('D','E','M',false)
    /// gives "key_DEM_id.txt"; packaged zips carry no extension.
    /// </summary>
    private static string GetKeyIdFileName(char letter1, char letter2, char letter3, bool compressed)
    {
        return "key_" + letter1 + letter2 + (letter3 == ' ' ? "" : letter3.ToString()) + "_id" + (compressed ? "" : ".txt");
    }

    private static string GetKeyIdFolderName()
    {
        return "key_id";
    }

    private static string GetShortDefFolderName()
    {
        return "short_def";
    }

    /// <summary>
    /// Names the short definition file for one leading character, e.g. 'A' gives "short_A_def" when
    /// compressed.
    /// </summary>
    private static string GetShortDefFilename(char letter, bool compressed)
    {
        return "short_" + letter + "_def" + (compressed ? "" : ".txt");
    }

    /// <summary>
    /// Checks every word of the graph for odsNum 9 for a decorated definition. As an async void
    /// method it returns to its caller at the first await, and its outcome shows only in the log.
    /// </summary>
    public static async void CheckAllDef()
    {
        Logger.Log("checkAllDef STARTED");

        var odsNum = 9; // important

        var okOrNot = await CheckAllDef("", WordsList.GetDawgRoot(odsNum), odsNum);
        Logger.Log("checkAllDef FINISHED: " + (okOrNot ? "OK" : "KO"));
    }

    /// <summary>
    /// Depth-first walk: each child appends its character to currentWord and terminal children are
    /// checked as whole words. Every child is also descended into, since one word can start a
    /// longer one.
    /// </summary>
    private static async Task<bool> CheckAllDef(string currentWord, int node, int odsNum)
    {
        var childNumbers = WordsList.GetChildrenNumber(node, odsNum);
        var allIsOk = true;
        for (var childIndex = 0; childIndex < childNumbers; childIndex++)
        {
            var child = WordsList.GetChildAt(node, childIndex, odsNum);
            var newWord = currentWord + WordsList.GetChar(child);
            if (WordsList.IsTerminal(child))
            {
                Logger.Log("Analyzed word: " + newWord);
                if (string.IsNullOrEmpty(await CheckWordDialog.GetDecoratedDefinition(true, newWord, false)))
                {
                    allIsOk = false;
                    Logger.Log("NO DEFINITION FOR WORD: " + newWord);
                }
            }
            // The recursive call comes before "&& allIsOk" so it still runs after a failure; with
            // the operands swapped, a single missing definition would skip whole subtrees.
            allIsOk = await CheckAllDef(newWord, child, odsNum) && allIsOk;
        }
        return allIsOk;
    }

    // only for use on PC versions
    public static void LoadFinalExternalFilesData()
    {        
        // Reads the same "prefix/lineNumber" format synchronously from the path DefinitionsBuilder
        // gives. Unlike LoadAssetsData, nothing is caught here, so a missing file or a bad line
        // throws to the caller.
        var lines = File.ReadLines(DefinitionsBuilder.GetIdLinesFilePath(false)).ToList();
        KeysIdLinesMaps = new Dictionary<string, int>();
        foreach (var line in lines)
        {
            var data = line.Split('/');
            AssertIsTrue(data.Length == 2);
            KeysIdLinesMaps.Add(data[0], int.Parse(data[1]));
        }

        Logger.Log("ID LINES CONSTRUCTED");
    }
}
