/*
 * Keeps a forward and a reverse Dawg for each of the numbers 8 and 9 in static dictionaries that
 * Build fills from four streams. Query methods turn their arguments into a Subwords pattern and
 * hand it to GetWords. GetWords searches the forward graph, or the reverse graph with a reversed
 * pattern and reversed results when the fixed text before a single '?' run is shorter than the
 * text after it. The found words are filtered by YoungVoc for a vocabulary level. Node helpers
 * expose a forward graph for letter-by-letter walks, and ConvertWordsListToDawgFile builds both
 * graphs from a word-list file with DawgBuilder and writes them out.
 */
using System;
using System.Collections.Generic;
using System.IO;

using TalreLia.dawg.builder;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.dawg
{
    public class WordsList
    {
        /// <summary>
        /// Used as the rack in searches. Because required '?' tokens do not spend rack letters,
        /// each '?' can take any of these letters.
        /// </summary>
        private const string AUTHORIZED_LETTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string BASE_PATH = "007_TalreLia/Resources/DawgBuild";
        /// <summary>
        /// Null until Build runs. After Build it has keys 8 and 9, with a null value for any graph
        /// whose stream failed to load.
        /// </summary>
        private static Dictionary<int, Dawg> Dawgs { get; set; }
        private static Dictionary<int, Dawg> ReverseDawgs { get; set; }
        public static bool Initialized
        {
            get
            {
                // Reports false if Build has not run yet, because the dictionaries are still null.
                if (Dawgs == null || ReverseDawgs == null) return false;
                foreach (var b in Dawgs.Keys)
                {
                    if (Dawgs[b] == null) return false;
                }
                foreach (var d in ReverseDawgs.Keys)
                {
                    if (ReverseDawgs[d] == null) return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Packed int of the root node of the forward graph with this number.
        /// </summary>
        public static int GetDawgRoot(int odsNum) => GetDawg(odsNum).Root;

        public static void Build(Stream previousOdsVersionStream, Stream lastOdsVersionStream,
            Stream previousOdsVersionReverseStream, Stream lastOdsVersionReverseStream)
        {
            // The keys are created with null values before loading, so if an IOException stops the
            // loads partway, the remaining graphs stay null and Initialized reports false. Other
            // exception types are not caught and reach the caller.
            Dawgs = new Dictionary<int, Dawg>() { { 8, null }, { 9, null } };
            ReverseDawgs = new Dictionary<int, Dawg>() { { 8, null }, { 9, null } };
            try
            {
                Dawgs[8] = new Dawg(StreamTool.GetInts(previousOdsVersionStream));
                Dawgs[9] = new Dawg(StreamTool.GetInts(lastOdsVersionStream));
                ReverseDawgs[8] = new Dawg(StreamTool.GetInts(previousOdsVersionReverseStream));
                ReverseDawgs[9] = new Dawg(StreamTool.GetInts(lastOdsVersionReverseStream));
            }
            catch (IOException e)
            {
                Logger.Log(e.ToString());
            }
        }

        public static void GetAllWords(List<string> words)
        {
            // Collects every word of forward graph 9 in depth-first order.
            GetAllWords(words, "", GetDawgRoot(9), 9);
        }

        public static void GetAllWords(List<string> words, string baseWord, int node, int odsNum)
        {
            // baseWord is the prefix spelled by node. Each child that ends a word adds the prefix
            // plus its character, and recursion goes as deep as the longest word.
            int childrenNumber = GetChildrenNumber(node, odsNum);
            for (int i = 0; i < childrenNumber; i++)
            {
                int child = GetChildAt(node, i, odsNum);
                string childWord = baseWord + GetChar(child);
                if (IsTerminal(child)) words.Add(childWord);
                GetAllWords(words, childWord, child, odsNum);
            }
        }

        public static IEnumerable<string> GetPossibleWords(string prefix, string suffix, int odsNum,
            VocLevel vocLevel)
        {
            // For example, prefix "CH" and suffix "T" give "$CH?T$", one unknown letter between
            // them. GetWords then keeps it on the forward graph because "$CH" is not shorter than
            // "T$".
            string pattern = "$" + prefix + '?' + suffix + '$';
            return GetWords(odsNum, vocLevel, pattern);
        }

        /// <summary>
        /// GetValueOrDefault yields null for numbers other than 8 and 9, so calls that go on to use
        /// the graph, such as Root or Contains, fail for them.
        /// </summary>
        private static Dawg GetDawg(int odsNum) => Dawgs.GetValueOrDefault(odsNum);

        private static Dawg GetReverseDawg(int odsNum) => ReverseDawgs.GetValueOrDefault(odsNum);

        public static bool DoesWordExist(string word, int odsNum) => GetDawg(odsNum).Contains(word);

        /// <summary>
        /// True for a word found in graph 9 but not in graph 8.
        /// </summary>
        public static bool IsNewInLastOds(string word) => DoesWordExist(word, 9) &&
                                                          !DoesWordExist(word, 8);

        private static List<string> GetPossibleWords(int minLettersNumber, int maxLettersNumber, int odsNum)
        {
            var question = "";
            var totalList = new List<string>();
            // The pattern grows by one '?' per pass, and only lengths from minLettersNumber to
            // maxLettersNumber are searched. For example, min 2 and max 3 search "$??$" and
            // "$???$".
            for (var i = 0; i < maxLettersNumber; i++)
            {
                question += "?";
                if (question.Length < minLettersNumber || question.Length > maxLettersNumber) continue;
                var wordsList = GetDawg(odsNum).Subwords(AUTHORIZED_LETTERS, "$" + question + "$");
                totalList.AddRange(wordsList);
            }

            return totalList;
        }

        public static IEnumerable<string> GetPossibleWordsFrontExtended(string word, int extensionLettersNumber, int odsNum,
            VocLevel vocLevel)
        {
            var question = "";
            // Word "AT" with 2 gives "$??AT$", which GetWords runs on the reverse graph because
            // "$" is shorter than "AT$".
            for (var i = 0; i < extensionLettersNumber; i++) question += "?";
            question += word;
            return GetWords(odsNum, vocLevel, "$" + question + "$");
        }

        private static IEnumerable<string> GetWords(int odsNum, VocLevel vocLevel, string pattern)
        {
            // Empty parts are dropped, so two parts means one unbroken run of '?'. Reversing when
            // the first fixed part is shorter puts the longer fixed part first in the search, e.g.
            // "$A?XYZ$" becomes "$ZYX?A$".
            string[] patterns = pattern.Split('?', StringSplitOptions.RemoveEmptyEntries);
            bool useReverse = patterns.Length == 2 && patterns[0].Length < patterns[1].Length;
            pattern = useReverse ? TextTool.Reverse(pattern) : pattern;
            // This is an iterator method, so the search runs only when the caller starts
            // enumerating.
            IEnumerable<string> words = (useReverse ? GetReverseDawg(odsNum) : GetDawg(odsNum))
                .Subwords(AUTHORIZED_LETTERS, pattern);
            foreach (string w in words)
            {
                // Words from the reverse graph are turned back into normal spelling before the
                // level filter.
                string wordResult = useReverse ? TextTool.Reverse(w) : w;
                if (YoungVoc.IsIncludedInWordLevel(wordResult, vocLevel)) yield return wordResult;
            }
        }

        public static IEnumerable<string> GetPossibleWordsBackExtended(string word, int extensionLettersNumber, int odsNum,
             VocLevel vocLevel)
        {
            var question = "";
            // Word "AT" with 2 gives "$AT??$", which stays on the forward graph because "$AT" is
            // longer than "$".
            for (var i = 0; i < extensionLettersNumber; i++)
                question += "?";
            question = word + question;
            return GetWords(odsNum, vocLevel, "$" + question + "$");
        }
        
        public static char GetChar(int node) => Dawg.GetChar(node);

        public static bool IsTerminal(int node) => Dawg.CanTerminate(node);

        public static int GetNodeForWord(string word, int odsNum)
        {
            // Returns the packed node reached, whether or not it ends a word, or -1 when a letter
            // has no matching child; an empty word returns the root.
            int node = GetDawgRoot(odsNum);
            int charNumber = word.Length;
            for (int j = 0; j < charNumber; j++)
            {
                char c = word[j];
                int childrenNumber = GetChildrenNumber(node, odsNum);
                if (childrenNumber == 0) return -1;
                for (int i = 0; i < childrenNumber; i++)
                {
                    int child = GetChildAt(node, i, odsNum);
                    if (GetChar(child) == c)
                    {
                        node = child;
                        break;
                    }
                    // After a miss, no later letter can match, so -1 is returned at once.
                    if (i == childrenNumber - 1)
                    {
                        return -1;
                    }
                }
            }
            return node;
        }

        public static int GetChildrenNumber(int parent, int odsNum) => GetDawg(odsNum).GetChildrenNumber(parent);

        public static int GetChildAt(int parent, int index, int odsNum) => GetDawg(odsNum).GetChildAt(parent, index);

        private static string BaseInputPath => Path.Combine(BASE_PATH, "input");

        private static string BaseOutputPath => Path.Combine(BASE_PATH, "output");

        public static void ConvertWordsListToDawgFile(int odsVersion)
        {
            // Reads one entry per line from the input folder under BASE_PATH. The output .txt
            // files hold the raw int bytes written by Dawg.Store.
            var wordsOdsFileName = "words_ods_" + odsVersion + ".txt";
            var inputFilePath = Path.Combine(BaseInputPath, wordsOdsFileName);
            var outputFilePath = Path.Combine(BaseOutputPath, "words_dawg_ods_" + odsVersion + ".txt");
            var outputFileReversePath = Path.Combine(BaseOutputPath, "words_dawg_reverse_ods_" + odsVersion +
                                                                   ".txt");
            try
            {
                var builder = new DawgBuilder();
                foreach (var line in File.ReadLines(inputFilePath))
                {
                     builder.Add(line);
                }
                var dawg = builder.Build(false);
                var dawgReverse = builder.Build(true);
                // The output folder is created before either Store call writes into it. Only
                // IOException is logged; other exceptions reach the caller.
                FileTool.CreateDirectory(BaseOutputPath);
                dawg.Store(outputFilePath);
                dawgReverse.Store(outputFileReversePath);
            }
            catch (IOException e)
            {
                Logger.Log("ConvertWordsListToDawgFile ERROR: " + e);
            }
        }
    }
}
