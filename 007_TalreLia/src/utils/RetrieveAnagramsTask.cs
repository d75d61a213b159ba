/*
 * Runs one anagram search for a word on a worker thread and posts the resulting list, ungrouped,
 * to a CheckWordDialog on the UI thread. The dialog is held weakly, so a collected dialog simply
 * gets no callbacks. Cancel only blocks the final update; the search itself runs to completion.
 */
using TalreLia.dialogs;
using TalreLia.tools;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TalreLia.utils {
    public class RetrieveAnagramsTask {
        private readonly WeakReference<CheckWordDialog> dialogRef;
        private CancellationTokenSource CancellationTokenSource { get; set; }

        public RetrieveAnagramsTask(CheckWordDialog checkWordDialog) {
            dialogRef = new WeakReference<CheckWordDialog>(checkWordDialog);
        }

        private bool IsCancelled {
            get {
                return (CancellationTokenSource != null) && CancellationTokenSource.IsCancellationRequested;
            }
        }

        private void OnPreExecute() {
            if (dialogRef.TryGetTarget(out var dialog)) {
                dialog.RetrieveAnagramsStarted();
            }
        }

        private void OnPostExecute(List<Pair<string, List<int>>> anagrams) {
            if (dialogRef.TryGetTarget(out var dialog)) {
                dialog.UpdateAnagramsLayout(anagrams);
            }
        }

        public async Task DoInBackgroundAsync(string baseWord) {
            PlatformDependant.RunOnUiThread(OnPreExecute);

            // The source is created after the start callback is posted and anew on each run.
            // Cancel before the first run has no effect, and an earlier cancel does not affect a
            // later run.
            CancellationTokenSource = new CancellationTokenSource();

            try {
                await Task.Run(() => RetrieveAnagramsAndPostExecute(baseWord));
            }
            catch (OperationCanceledException) {
                // Do nothing.
            }
            catch (Exception ex) {
                Logger.Log(ex.ToString());
                throw;
            }
        }

        private void RetrieveAnagramsAndPostExecute(string baseWord) {
            List<Pair<string, List<int>>> anagrams = WordsTool.GetSortedAnagrams(baseWord, true, 9);
            // Cancellation is checked once, after the search and before the result is posted.
            if (!IsCancelled) {
                PlatformDependant.RunOnUiThread(() => {
                    OnPostExecute(anagrams);
                });
            }
        }

        public void Cancel() {
            CancellationTokenSource?.Cancel();
        }
    }
}
