/*
 * Searches anagrams of a word with a space appended, regroups each result under the letters at the
 * positions its index list names, and posts the grouping to a CheckWordDialog on the UI thread.
 * The dialog is held through a weak reference. Start a run with DoInBackgroundAsync; Cancel skips
 * the grouping and the update if it arrives before they run.
 */
using TalreLia.dialogs;
using TalreLia.tools;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TalreLia.utils {
    public class RetrieveAnagramsPlusOneTask {
        private readonly WeakReference<CheckWordDialog> dialogRef;
        private CancellationTokenSource CancellationTokenSource { get; set; }

        public RetrieveAnagramsPlusOneTask(CheckWordDialog checkWordDialog) {
            dialogRef = new WeakReference<CheckWordDialog>(checkWordDialog);
        }

        private bool IsCancelled {
            get {
                return (CancellationTokenSource != null) && CancellationTokenSource.IsCancellationRequested;
            }
        }

        private void OnPreExecute() {
            if (dialogRef.TryGetTarget(out var dialog)) {
                dialog.RetrieveAnagramsPlusOneStarted();
            }
        }

        private void OnPostExecute(Dictionary<char, List<Pair<string, List<int>>>> anagrams) {
            if (dialogRef.TryGetTarget(out var dialog)) {
                dialog.UpdateAnagramsPlusOneLayout(anagrams);
            }
        }

        public async Task DoInBackgroundAsync(string baseWord) {
            PlatformDependant.RunOnUiThread(OnPreExecute);

            CancellationTokenSource = new CancellationTokenSource();

            try {
                await Task.Run(() => RetrieveAnagramsPlusOneAndPostExecute(baseWord));
            }
            catch (OperationCanceledException) {
                // Do nothing.
            }
            catch (Exception ex) {
                Logger.Log(ex.ToString());
                throw;
            }
        }

        private Dictionary<char, List<Pair<string, List<int>>>> RetrieveAnagramsPlusOneAndPostExecute(string baseWord) {
            // The search runs on baseWord with one space appended, so "ARBRE" becomes "ARBRE ";
            // Cancel does not interrupt the search itself.
            baseWord += " ";
            List<Pair<string, List<int>>> anagrams = WordsTool.GetSortedAnagrams(baseWord, true, 9);
            Dictionary<char, List<Pair<string, List<int>>>> anagramsPlusOneDictionary = new Dictionary<char, List<Pair<string, List<int>>>>();
            if (!IsCancelled) {
                foreach (Pair<string, List<int>> anagram in anagrams) {
                    // Each result is a word and a list of indices, and the word is filed once per
                    // index under the letter at that index. For ("ABCD", [1, 3]), key B gets
                    // ("ABCD", [3]) and key D gets ("ABCD", [1]).
                    foreach (int index in anagram.second) {
                        char entryChar = anagram.first[index];
                        List<Pair<string, List<int>>> anagramsPlusOne = anagramsPlusOneDictionary.ContainsKey(entryChar) ? anagramsPlusOneDictionary[entryChar] : null;
                        if (anagramsPlusOne == null) {
                            anagramsPlusOne = new List<Pair<string, List<int>>>();
                            anagramsPlusOneDictionary.Add(entryChar, anagramsPlusOne);
                        }
                        // A fresh copy per index keeps the stored lists independent. List.Remove
                        // drops the first element equal to index, not the element at that
                        // position.
                        List<int> anagramCopy = new List<int>(anagram.second);
                        anagramCopy.Remove(index);
                        anagramsPlusOne.Add(new Pair<string, List<int>>(anagram.first, anagramCopy));
                    }
                }
            }

            if (!IsCancelled) {
                PlatformDependant.RunOnUiThread(() => {
                    OnPostExecute(anagramsPlusOneDictionary);
                });
            }

            // DoInBackgroundAsync discards this return value; the dialog receives results only
            // through OnPostExecute.
            return (IsCancelled) ? null : anagramsPlusOneDictionary;
        }


        public void Cancel() {
            CancellationTokenSource?.Cancel();
        }
    }
}
