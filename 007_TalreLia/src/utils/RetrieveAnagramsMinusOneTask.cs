/*
 * Computes, off the UI thread, the anagrams left when one letter is removed from a word, grouped
 * by the removed letter, and hands them to a CheckWordDialog. The dialog is held weakly, so the
 * task does not keep it alive. Both callbacks are posted to the UI thread and do nothing once the
 * dialog has been collected. DoInBackgroundAsync starts a run; Cancel drops its result.
 */
using TalreLia.dialogs;
using TalreLia.tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalreLia.utils {
    public class RetrieveAnagramsMinusOneTask {
        private readonly WeakReference<CheckWordDialog> dialogRef;
        private CancellationTokenSource CancellationTokenSource { get; set; }

        public RetrieveAnagramsMinusOneTask(CheckWordDialog checkWordDialog) {
            dialogRef = new WeakReference<CheckWordDialog>(checkWordDialog);
        }

        private bool IsCancelled {
            get {
                return (CancellationTokenSource != null) && CancellationTokenSource.IsCancellationRequested;
            }
        }

        private void OnPreExecute() {
            if (dialogRef.TryGetTarget(out var dialog)) {
                dialog.RetrieveAnagramsMinusOneStarted();
            }
        }

        private void OnPostExecute(Dictionary<char, List<Pair<string, List<int>>>> anagrams) {
            if (dialogRef.TryGetTarget(out var dialog)) {
                dialog.UpdateAnagramsMinusOneLayout(anagrams);
            }
        }

        public async Task DoInBackgroundAsync(string baseWord) {
            PlatformDependant.RunOnUiThread(OnPreExecute);

            // The source is created after OnPreExecute is posted and anew on each run. Cancel
            // before the first run therefore does nothing, and a cancel from an earlier run does
            // not carry over.
            CancellationTokenSource = new CancellationTokenSource();

            try {
                await Task.Run(() => RetrieveAnagramsMinusOneAndPostExecute(baseWord));
            }
            catch (OperationCanceledException) {
                // Do nothing.
            }
            catch (Exception ex) {
                Logger.Log(ex.ToString());
                throw;
            }
        }

        private Dictionary<char, List<Pair<string, List<int>>>> RetrieveAnagramsMinusOneAndPostExecute(string baseWord) {
            Dictionary<char, List<Pair<string, List<int>>>> anagramsMinusOneDictionary = new Dictionary<char, List<Pair<string, List<int>>>>();
            for (int i = 0; i < baseWord.Length; i++) {
                char iEntryChar = baseWord[i];
                // Letters are keys, so a repeated letter is searched only once: for ELLE, only E
                // and L are tried, each with its first occurrence removed. A letter whose search
                // found nothing is not added, so it is searched again at its next occurrence.
                if (!anagramsMinusOneDictionary.ContainsKey(iEntryChar)) {
                    String shortenedWord = baseWord.Remove(i, 1);
                    List<Pair<string, List<int>>> iEntryCharAnagrams = WordsTool.GetSortedAnagrams(shortenedWord, false, 9);
                    if (iEntryCharAnagrams.Any()) {
                        anagramsMinusOneDictionary.Add(iEntryChar, iEntryCharAnagrams);
                    }
                }
            }

            // Cancellation is checked only after the whole loop, so Cancel suppresses the dialog
            // update but does not shorten the search.
            if (!IsCancelled) {
                PlatformDependant.RunOnUiThread(() => {
                    OnPostExecute(anagramsMinusOneDictionary);
                });
            }

            return (IsCancelled) ? null : anagramsMinusOneDictionary;
        }

        public void Cancel() {
            CancellationTokenSource?.Cancel();
        }
    }
}
