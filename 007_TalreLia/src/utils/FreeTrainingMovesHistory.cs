/*
 * A move history for free training that can swap its latest move for another word.
 */
using TalreLia.board;
using System;

namespace TalreLia.utils
{
    [Serializable]
    public sealed class FreeTrainingMovesHistory : MovesHistory<StoredMoveResult>
    {
        /// <summary>
        /// Does nothing when the history is empty. Otherwise it removes the last move and appends
        /// one built from it, a copy of bestWord and wordIndex, leaving the length unchanged.
        /// </summary>
        public void ReplacePreviousMove(NewWord bestWord, int wordIndex)
        {
            StoredMoveResult storedMoveResult = IsEmpty ? null : MoveResults[Count - 1];
            if (storedMoveResult != null)
            {
                MoveResults.RemoveAt(Count - 1);
                StoredMoveResult newMove = new StoredMoveResult(storedMoveResult, new NewWord(bestWord), wordIndex);
                Add(newMove);
            }
        }
    }
}
