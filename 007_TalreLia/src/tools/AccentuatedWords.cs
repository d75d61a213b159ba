/*
 * Loads a flat-to-accentuated word map once from a temporary SQLite file and answers lookups from
 * it. TryLoadAccentuatedWordsFile returns null when loading succeeds or the map already exists. On
 * failure it returns a French error message, and caught exceptions are logged. The temporary
 * database is closed and its file deleted whatever the outcome. GetAccentuatedWord returns null
 * before loading and for unknown words.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using TalreLia.pages;
using TalreLia.utils;
using SQLite;

namespace TalreLia.tools;

public static class AccentuatedWords
{
    // This is a dictionary to retrieve the accentuated written form of a word, based on the flat written form
    private static Dictionary<string, string> AccentuatedWordsDict { set; get; }

    public static async Task<string> TryLoadAccentuatedWordsFile()
    {
        try
        {
            if (AccentuatedWordsDict == null)
            {
                var dbFilePath = BasePage.FileTool.GetTempFileName(true);
                if (dbFilePath == null)
                {
                    return "Le fichier des mots accentués n'a pas pu être chargé (fichier temporaire non généré).";
                }
                var databaseTmp = await FileTool.TryLoadAccentuatedWordsFile(dbFilePath);
                if (databaseTmp == null)
                {
                    return "Le fichier des mots accentués n'a pas pu être chargé.";
                }

                try
                {
                    var accentuated = databaseTmp.Table<AccentuatedWordsDb>();

                    AccentuatedWordsDict = new Dictionary<string, string>();
                    foreach (var line in accentuated) // around 8700 of them, no pb
                    {
                        // A duplicate flat word makes Add throw; the catch reports failure, but
                        // the partly filled dictionary stays assigned, so later calls return null
                        // without reloading.
                        AccentuatedWordsDict.Add(line.FlatWord, line.AccentuatedWord);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.ToString());
                    return "Le fichier des mots accentués n'a pas pu être chargé.";
                }
                finally
                {
                    databaseTmp.Close();
                    FileTool.TryDeleteFile(dbFilePath);
                }
            }
            return null;
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return "Le fichier des mots accentués n'a pas pu être chargé.";
        }
    }

    public static string GetAccentuatedWord(string flatWord)
    {
        if (AccentuatedWordsDict != null && AccentuatedWordsDict.TryGetValue(flatWord, out var accentuatedWord))
        {
            return accentuatedWord;
        }

        return null;
    }

    [Table("accentuated")]
    public class AccentuatedWordsDb
    {
        /// <summary>
        /// Splits on ';' and keeps fields 0 and 2, ignoring field 1; a line with fewer than three
        /// fields throws IndexOutOfRangeException.
        /// </summary>
        public AccentuatedWordsDb(string line)
        {
            var split = line.Split(';');
            FlatWord = split[0].Trim();
            AccentuatedWord = split[2].Trim();
        }

        /// <summary>
        /// sqlite-net needs a parameterless constructor to materialize rows in
        /// Table&lt;AccentuatedWordsDb&gt;().
        /// </summary>
        public AccentuatedWordsDb()
        {
        }

        [Column("flat_word")]
        public string FlatWord { set; get; }

        [Column("accentuated_word")]
        public string AccentuatedWord { set; get; }
    }
}
