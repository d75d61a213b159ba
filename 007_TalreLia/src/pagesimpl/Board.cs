/*
 * Base for board page helpers: it owns the moves history and restores a saved game into the page.
 * TryLoadGame casts the storage to the subclass's storage type, then runs LoadGame and
 * UpdateAfterLoadGame in that order; subclasses may override both, and the page comes from the
 * abstract GetPage.
 */
using TalreLia.board;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.save;
using TalreLia.uiutils;
using TalreLia.utils;

namespace TalreLia.pagesimpl
{
    public interface IBoard
    {
        public abstract void InitStoredMovesHistory();

        public HandLetters GetLastHandLetters { get; }

        public abstract bool TryLoadGame(IGameStorage gameStorage);
    }

    public abstract class BoardImpl<Bp, Mh, Gs, Smr> : IBoard
        where Bp : BoardPage
        where Mh : BaseMovesHistory<Smr>
        where Gs : GameStorage<Smr>
        where Smr : BaseStoredMoveResult
    {
        public Mh StoredMovesHistory { get; set; }

        protected BoardImpl(Mh storedMovesHistory)
        {
            StoredMovesHistory = storedMovesHistory;
        }

        public void InitStoredMovesHistory()
        {
            StoredMovesHistory = CreateEmptyMoveHistory();
        }

        /// <summary>
        /// Null while no move is stored, otherwise the hand of the last move.
        /// </summary>
        public HandLetters GetLastHandLetters => StoredMovesHistory.Count > 0 ? StoredMovesHistory.Last.HandLetters : null;
        protected abstract Mh CreateEmptyMoveHistory();

        /// <summary>
        /// Returns false for null storage; on any exception while loading it logs, has the page
        /// drop its stored game and returns false. The as cast turns a storage of another type into
        /// null before LoadGame.
        /// </summary>
        public bool TryLoadGame(IGameStorage gameStorage)
        {
            var ret = true;
            if (gameStorage != null)
            {
                try
                {
                    Gs gs = gameStorage as Gs;
                    LoadGame(gs);
                    UpdateAfterLoadGame(gs);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.ToString());
                    GetPage().RemoveStoredGame();
                    ret = false;
                }
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        protected virtual void LoadGame(Gs gameStorage)
        {
            GetPage().LoadGame(gameStorage);
        }

        protected virtual void UpdateAfterLoadGame(Gs gameStorage)
        {
            GetPage().UpdateNewMoveUi(null, -1);
        }

        protected abstract Bp GetPage();
    }
}
