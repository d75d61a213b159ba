/*
 * Starts a background word search for a training page and applies the results when they arrive.
 * Execute does not call the base save, so nothing is stored when the search starts. Reverse only
 * saves every store flag and does not undo the search. EndAction takes the finished list and
 * reports that no word was found, passes the words to a battle page quietly, or shows them from
 * the first index. It then drops the task so that a later cancel does nothing.
 */
using System.Collections.Generic;
using TalreLia.board;
using TalreLia.pages;
using TalreLia.save;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.undoredo
{
    public sealed class FindAndChooseWordCommand : ReversibleCommand
    {
        public FindAndChooseWordCommand(bool loadingInProgressBattleGame)
        {
            LoadingInProgressBattleGame = loadingInProgressBattleGame;
        }

        private bool LoadingInProgressBattleGame { get; }

        protected override ISet<WhatToStoreFlag> WhatToStore => WhatToStoreHelper.AllValues;

        public FindWordsTask FindWordsTask { get; private set; }

        public override void Execute(BoardPage boardPage)
        {
            TrainingPage trainingPage = boardPage as TrainingPage;
            // Only training pages can run this command, because the search reads their hand
            // letters.
            AssertTool.AssertNotNull(trainingPage);

            // The task is built with the hand's joker count and is kept in a field so that
            // UndoRedoManager can cancel it later.
            FindWordsTask = new FindWordsTask(trainingPage.HandLetters.JokersNumber);
            FindWordsTask.DoInBackgroundAsync(trainingPage, new FindWordsCommand(LoadingInProgressBattleGame));
        }

        public void EndAction(TrainingPage trainingPage, SolutionsList bestWords)
        {
            try
            {
                // A null list skips every UI update, but the task reference below is still
                // cleared.
                if (bestWords != null)
                {
                    if (bestWords.Empty)
                    {
                        trainingPage.NoWordCanBeFound();
                    }
                    else
                    {
                        // Results are applied on the UI thread because EndAction may be called
                        // from the background search.
                        PlatformDependant.RunOnUiThread(() =>
                        {
                            // In battle loading mode the page is cast to ToppingPage, so the page
                            // must be one.
                            if (LoadingInProgressBattleGame)
                            {
                                ((ToppingPage) trainingPage).BattleWordsFoundQuietly(bestWords);
                            }
                            else
                            {
                                trainingPage.WordsFound(bestWords, 0);
                            }
                        });
                    }
                }

                // Once this is cleared, TryCancelFindWordsTask has no task to cancel.
                FindWordsTask = null;
            }
            catch (System.Exception exception)
            {
                // Exceptions thrown while the results are dispatched are logged and not rethrown,
                // so the caller carries on.
                Logger.Log(exception.ToString());
            }
        }

        public override void Reverse(BoardPage activity)
        {
            base.Reverse(activity);
        }

        internal void TryCancelFindWordsTask()
        {
            FindWordsTask?.Cancel();
        }
    }
}
