/*
 * Runs a word search for a TrainingPage in the background and sends its result back to the page.
 * Execute builds the FindWordsTask from the hand's joker count and passes the command to it;
 * EndAction then shows the words or reports that none exist, and clears the task.
 */
using System;
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.utils
{
    public sealed class FindWordsCommand
    {
        public FindWordsTask FindWordsTask { get; private set; }
        private bool LoadingInProgressBattleGame { get; }
        
        public FindWordsCommand(bool loadingInProgressBattleGame)
        {
            LoadingInProgressBattleGame = loadingInProgressBattleGame;
        }

        public void Execute(TrainingPage trainingPage)
        {
            FindWordsTask = new FindWordsTask(trainingPage.BaseHandLetters.JokersNumber);

            FindWordsTask.DoInBackgroundAsync(trainingPage, this);
        }
        
        public void EndAction(TrainingPage trainingPage, SolutionsList bestWords)
        {
            try
            {
                // A null list shows nothing. Only an empty one calls NoWordCanBeFound, on the
                // calling thread, while found words are posted to the UI thread.
                if (bestWords != null)
                {
                    if (bestWords.Empty)
                    {
                        trainingPage.NoWordCanBeFound();
                    }
                    else
                    {
                        PlatformDependant.RunOnUiThread(() =>
                        {
                            // When an in-progress battle game is being loaded, the page has to be
                            // a ToppingPage for this cast.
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

                // Skipped if an earlier step throws, which leaves the old task set.
                FindWordsTask = null;
            }
            catch (Exception e)
            {
                Logger.Log(e.ToString());
            }
        }

        public void TryCancelFindWordsTask()
        {
            FindWordsTask?.Cancel();
        }
    }
}
