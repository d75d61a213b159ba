using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.tools;

/// <summary>
/// The vocabulary level of each word, from the shipped young-vocabulary database (table
/// words_level: a word and the youngest level it belongs to, as VocLevel's order). A word that
/// is not listed is an adult word.
/// </summary>
public static class YoungVoc
{
    private const string YOUNG_VOC_PACKAGE_FILE = "files/young_voc.db";

    private static Dictionary<string, VocLevel> WordsLevels { get; set; }

    /// <summary>
    /// Returns null on success or when already loaded, otherwise a message for the user.
    /// </summary>
    public static async Task<string> TryLoadYoungVocFile()
    {
        if (WordsLevels != null)
            return null;

        var dbFilePath = BasePage.FileTool.GetTempFileName(true);
        if (dbFilePath == null)
            return "Le fichier du vocabulaire jeune n'a pas pu être chargé (fichier temporaire non généré).";

        var database = await FileTool.TryCopyAndOpenPackageDatabase(YOUNG_VOC_PACKAGE_FILE, dbFilePath);
        if (database == null)
            return "Le fichier du vocabulaire jeune n'a pas pu être chargé.";

        try
        {
            var wordsLevels = new Dictionary<string, VocLevel>();
            foreach (var line in database.Table<YoungVocDb>())
                wordsLevels[line.Word] = (VocLevel)line.Level;
            WordsLevels = wordsLevels;
            return null;
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return "Le fichier du vocabulaire jeune n'a pas pu être chargé.";
        }
        finally
        {
            database.Close();
            FileTool.TryDeleteFile(dbFilePath);
        }
    }

    public static VocLevel GetWordLevel(string word)
    {
        return WordsLevels != null && WordsLevels.TryGetValue(word, out var vocLevel) ? vocLevel : VocLevel.ADULT;
    }

    /// <summary>
    /// True when the word is known at this level: its own level is the same or younger.
    /// </summary>
    public static bool IsIncludedInWordLevel(string word, VocLevel vocLevel)
    {
        return GetWordLevel(word) <= vocLevel;
    }
}
