/*
 * An undoable command that swaps the board page's hand letters between two snapshots and saves
 * only the hand letters. The snapshots are copied at construction, and each apply passes a fresh
 * copy, so later edits to the caller's objects or to the page's letters leave the stored snapshots
 * unchanged.
 */
using System.Collections.Generic;
using TalreLia.board;
using TalreLia.pages;
using TalreLia.save;

namespace TalreLia.undoredo
{
    public sealed class ChangeHandLettersCommand : ReversibleCommand
    {
        public ChangeHandLettersCommand(HandLetters oldHandLetters, HandLetters newHandLetters, bool quietly)
        {
            OldHandLetters = new HandLetters(oldHandLetters);
            NewHandLetters = new HandLetters(newHandLetters);
            Quietly = quietly;
        }

        protected override ISet<WhatToStoreFlag> WhatToStore => WhatToStoreHelper.Of(WhatToStoreFlag.HAND_LETTERS);

        private HandLetters OldHandLetters { get; }

        private HandLetters NewHandLetters { get; }

        private bool Quietly { get; }

        public override void Execute(BoardPage boardPage)
        {
            ExecuteWithoutSave(boardPage);

            base.Execute(boardPage);
        }

        /// <summary>
        /// Applies the new letters without the base save, so callers can update the hand without
        /// writing the game.
        /// </summary>
        public void ExecuteWithoutSave(BoardPage boardPage)
        {
            // The second argument is the inverse of Quietly, so a quiet command passes false.
            boardPage.SetHandLettersAndUpdateUi(new HandLetters(NewHandLetters), !Quietly);
        }

        public override void Reverse(BoardPage boardPage)
        {
            boardPage.SetHandLettersAndUpdateUi(new HandLetters(OldHandLetters), !Quietly);

            base.Reverse(boardPage);
        }
    }
}
