/*
 * Base class for undoable board commands. Execute and Reverse each save the game using the
 * subclass's WhatToStore flags, and the save is synchronous only if ShouldExecuteSynchronously
 * returns true. Subclass overrides change the page first and then call base.
 */
using System.Collections.Generic;
using TalreLia.pages;
using TalreLia.save;

namespace TalreLia.undoredo
{
    public abstract class ReversibleCommand
    {
        protected abstract ISet<WhatToStoreFlag> WhatToStore { get; }

        public virtual void Execute(BoardPage boardPage)
        {
            SaveGame(boardPage);
        }

        public virtual void Reverse(BoardPage activity)
        {
            SaveGame(activity);
        }

        private void SaveGame(BoardPage activity)
        {
            activity.SaveGame(WhatToStore, ShouldExecuteSynchronously());
        }

        protected virtual bool ShouldExecuteSynchronously()
        {
            return false;
        }
    }
}
