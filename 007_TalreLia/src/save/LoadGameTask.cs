/*
 * Loads a stored game off the UI thread while a loading dialog is shown, then hands the result to
 * the page on the UI thread. DoInBackgroundAsync calls OnPreExecute to show the dialog and start
 * the timer, runs LoadGame on the thread pool, then posts OnPostExecute, which waits out the rest
 * of a 500 ms minimum before calling GameLoaded or GameLoadingFailed. Subclasses supply the mode
 * and the storer that reads and deletes the saved game.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TalreLia.save
{

    public abstract class LoadGameTask<Gster, Gstage, Bp, Mh, Smr>
        where Gster : GameStorer<Bp, Mh, Smr, Gstage>
        where Gstage : GameStorage<Smr>
        where Bp : BoardPage
        where Mh : BaseMovesHistory<Smr>
        where Smr : BaseStoredMoveResult
    {

        /// <summary>
        /// Held weakly so a pending load does not keep a closed page alive; every use goes through
        /// TryGetTarget.
        /// </summary>
        private System.WeakReference<ILoadingGamePage> PageRef { get; }
        protected abstract TrainingMode Mode { get; }
        private Gster GameStorer { get; }
        private long totalTimeLoadGame = 0;

        protected LoadGameTask(ILoadingGamePage page)
        {
            PageRef = new System.WeakReference<ILoadingGamePage>(page);
            // CreateGameStorer is a virtual call made from the base constructor, so it runs before
            // a subclass constructor body and must not depend on fields that body sets.
            GameStorer = CreateGameStorer();
        }

        protected abstract Gster CreateGameStorer();

        private void OnPreExecute(ILoadingGamePage loadingGamePage)
        {
            loadingGamePage.ShowLoadGameDialog();
            this.totalTimeLoadGame = TimeUtils.CurrentTickTimeMillis();
        }

        private void OnPostExecute(IGameStorage? gameStorage)
        {
            if (PageRef.TryGetTarget(out ILoadingGamePage? loadingGamePage))
            {
                totalTimeLoadGame = TimeUtils.CurrentTickTimeMillis() - totalTimeLoadGame;
                // Pads the dialog to at least 500 ms: a load of 320 ms gives a 180 ms delay, one
                // of 800 ms gives 0. The elapsed time includes the 200 ms sleep in LoadGame.
                int undisplayDelay = (int)(500 - Math.Min(500, totalTimeLoadGame));
                if (gameStorage == null)
                {
                    Logger.Log("Delaying game load problem...");
                    DelayTool.DelayUiThreadAction(undisplayDelay, () => {
                        GameLoadingFailed(loadingGamePage);
                    });
                    return;
                }
                Logger.Log("Delaying game launch...");
                DelayTool.DelayUiThreadAction(undisplayDelay, () => {
                    GameLoaded(loadingGamePage, gameStorage);
                });
            }
        }

        private void GameLoaded(ILoadingGamePage loadingGamePage, IGameStorage gameStorage)
        {
            Logger.Log("Launching game...");
            loadingGamePage.GameLoaded(gameStorage, Mode);
            totalTimeLoadGame = TimeUtils.CurrentTickTimeMillis() - totalTimeLoadGame;
        }

        private void GameLoadingFailed(ILoadingGamePage loadingGamePage)
        {
            loadingGamePage.GameLoadingFailed();
            totalTimeLoadGame = TimeUtils.CurrentTickTimeMillis() - totalTimeLoadGame;
        }

        public async void DoInBackgroundAsync()
        {
            try
            {
                Logger.Log("Loading game task launched");
                Gstage? gameStorage = null;
                // If the page is already gone, nothing is loaded and OnPostExecute still runs with
                // null, where the second TryGetTarget also fails and nothing is shown.
                if (PageRef.TryGetTarget(out ILoadingGamePage? loadingGamePage))
                {
                    OnPreExecute(loadingGamePage);
                    gameStorage = await Task.Run<Gstage?>(() => LoadGame());
                }
                PlatformDependant.RunOnUiThread(() => {
                    OnPostExecute(gameStorage);
                });
            }
            catch (Exception e)
            {
                // With async void no exception could reach a caller, so all are caught and logged
                // here.
                Logger.LogCrash("LoadGameTask.DoInBackgroundAsync", e);
            }
        }

        private Gstage? LoadGame()
        {
            Thread.Sleep(200);
            Gstage? gameStorage = default;
            try
            {
                gameStorage = GameStorer.LoadGame();
                // Null letters skip the check; letters that are present but invalid count as a
                // failure and go through the same catch as a read error.
                if (gameStorage?.BoardLetters != null && !gameStorage.AreBoardLettersValid)
                {
                    gameStorage = default;
                    throw new Exception("Invalid BoardLetters");
                }
                Logger.Log("Game loaded (gameStorage " + (gameStorage != null ? "not " : "") + "null)");
            }
            catch (Exception e)
            {
                Logger.Log(e.ToString());
                // Any failure deletes the stored game, so a later load will not find it, and null
                // is returned.
                RemoveStoredGame();
            }
            return gameStorage;
        }

        private void RemoveStoredGame()
        {
            GameStorer.RemoveStoredGame();
        }

    }

}
