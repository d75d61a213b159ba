/*
 * Collects the words WordsList returns as front or back extensions of one to five letters, with
 * the side chosen at construction, and gives them to a CheckWordDialog grouped by extension
 * length. Work runs on a worker thread. Start and result callbacks go to the UI thread and reach
 * the dialog only while the weak reference still resolves. Unlike the anagram tasks, Cancel also
 * ends the search loop between lengths.
 */
using TalreLia.dawg;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalreLia.utils {
    public class RetrieveExtensionsTask {
        /// <summary>
        /// Inclusive upper bound of the extension lengths tried; each length costs one WordsList
        /// call.
        /// </summary>
        private const int MAX_EXTENSION_LETTERS_NUMBER = 5;
        private readonly WeakReference<CheckWordDialog> dialogRef;
        private CancellationTokenSource CancellationTokenSource { get; set; }

        public RetrieveExtensionsTask(CheckWordDialog checkWordDialog, bool isFrontExtensions) {
            dialogRef = new WeakReference<CheckWordDialog>(checkWordDialog);
            IsFrontExtensions = isFrontExtensions;
        }

        private bool IsFrontExtensions { get; }

        private bool IsCancelled {
            get {
                return (CancellationTokenSource != null) && CancellationTokenSource.IsCancellationRequested;
            }
        }

        private void OnPreExecute() {
            if (dialogRef.TryGetTarget(out var dialog)) {
                if (IsFrontExtensions) {
                    dialog.RetrieveFrontExtensionsStarted();
                }
                else {
                    dialog.RetrieveBackExtensionsStarted();
                }
            }
        }

        private void OnPostExecute(Dictionary<int, List<string>> extensionsArray) {
            if (dialogRef.TryGetTarget(out var dialog)) {
                dialog.UpdateExtensionsLayout(IsFrontExtensions, extensionsArray);
            }
        }

        public async Task DoInBackgroundAsync(string baseWord) {
            PlatformDependant.RunOnUiThread(OnPreExecute);

            CancellationTokenSource = new CancellationTokenSource();

            try {
                await Task.Run(() => RetrieveExtensionsAndPostExecute(baseWord));
            }
            catch (OperationCanceledException) {
                // Do nothing.
            }
            catch (Exception ex) {
                Logger.Log(ex.ToString());
                throw;
            }
        }

        private Dictionary<int, List<string>> RetrieveExtensionsAndPostExecute(string baseWord) {
            Dictionary<int, List<string>> extensionsArray = new Dictionary<int, List<string>>();
            // Cancel is checked before every length, so at most the lookup already under way
            // finishes after cancelling.
            for (int extensionIndex = 1; extensionIndex <= MAX_EXTENSION_LETTERS_NUMBER && !IsCancelled; extensionIndex++) {
                IEnumerable<string> extensions = IsFrontExtensions ?
                    WordsList.GetPossibleWordsFrontExtended(baseWord, extensionIndex, 9, VocLevel.ADULT) :
                    WordsList.GetPossibleWordsBackExtended(baseWord, extensionIndex, 9, VocLevel.ADULT);

                // Only lengths with results get a key. If only 1- and 3-letter extensions exist,
                // the keys are 1 and 3, not a consecutive range.
                if (extensions.Any()) {
                    List<string> extensionList = extensions.ToList();
                    // Sort uses the default string comparer, which is culture-sensitive, so
                    // accented words are ordered by the current culture's rules.
                    extensionList.Sort();
                    extensionsArray.Add(extensionIndex, extensionList);
                }
            }

            if (!IsCancelled) {
                PlatformDependant.RunOnUiThread(() => {
                    OnPostExecute(extensionsArray);
                });
            }

            return (IsCancelled) ? null : extensionsArray;
        }

        public void Cancel() {
            CancellationTokenSource?.Cancel();
        }
    }
}
