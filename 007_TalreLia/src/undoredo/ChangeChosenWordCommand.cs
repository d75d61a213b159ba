/*
 * An undoable command that moves the board page's chosen word between two indices and then saves
 * the board letters, the hand letters, and the chosen word index and hand letters of the last
 * history move. Execute applies the new index and Reverse restores the old one, and each does so
 * before the base save. The save runs synchronously only if that was requested at construction.
 */
using System.Collections.Generic;
using TalreLia.pages;
using TalreLia.save;

namespace TalreLia.undoredo
{
    public class ChangeChosenWordCommand : ReversibleCommand
    {
        private readonly int newChosenWordIndex;
        private readonly int oldChosenWordIndex;
        private readonly bool synchronousSave;

        public ChangeChosenWordCommand(int oldChosenWordIndex, int newChosenWordIndex, bool synchronousSave)
        {
            this.oldChosenWordIndex = oldChosenWordIndex;
            this.newChosenWordIndex = newChosenWordIndex;
            this.synchronousSave = synchronousSave;
        }

        protected override ISet<WhatToStoreFlag> WhatToStore => WhatToStoreHelper.Of(WhatToStoreFlag.BOARD_LETTERS, WhatToStoreFlag.LAST_HISTORY_MOVE_HAND_LETTERS,
            WhatToStoreFlag.LAST_HISTORY_MOVE_CHOSEN_WORD_INDEX, WhatToStoreFlag.HAND_LETTERS);

        public override void Execute(BoardPage boardPage)
        {
            boardPage.ChangeChosenWord(newChosenWordIndex);

            // Saving after the change means the stored game reflects the newly chosen word.
            base.Execute(boardPage);
        }

        public override void Reverse(BoardPage boardPage)
        {
            boardPage.ChangeChosenWord(oldChosenWordIndex);

            base.Reverse(boardPage);
        }

        protected override bool ShouldExecuteSynchronously()
        {
            return synchronousSave;
        }
    }
}
