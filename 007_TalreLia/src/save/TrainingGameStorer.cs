/*
 * Fills the training fields of a new storage during a save, merging with the previously stored
 * container: for each flagged field the fresh value comes from the page, otherwise the stored
 * value is carried over. For example, with only MAX_SCORE in whatToStore, MaxScore is read from
 * the page while the user word index, last-move words list and chosen index are copied from the
 * stored container.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save;

public abstract class TrainingGameStorer<Tp, Mh, Gs, Smr> : GameStorer<Tp, Mh, Smr, Gs>
    where Tp : TrainingPage
    where Mh : MovesHistory<Smr>
    where Gs : TrainingGameStorage<Smr>
    where Smr : StoredMoveResult
{
    // Override
    protected override void FillNewContainer(
        Gs newContainer,
        Gs storedContainer,
        Tp boardPage,
        ISet<WhatToStoreFlag> whatToStore,
        int userWordIndex)
    {
        base.FillNewContainer(newContainer, storedContainer, boardPage, whatToStore, userWordIndex);
        // Gated by BOARD_LETTERS, not by a flag of its own, so the user word index is saved
        // together with the board letters.
        newContainer.UserWordIndex = whatToStore.Contains(WhatToStoreFlag.BOARD_LETTERS)
            ? userWordIndex
            : storedContainer.UserWordIndex;
        if (whatToStore.Contains(WhatToStoreFlag.LAST_HISTORY_MOVE_WORDS_LIST))
        {
            SolutionsList? lastHistoryMoveWordsList = null;
            var lastHistoryMove = boardPage.Board.LastHistoryMove;
            if (lastHistoryMove != null)
                lastHistoryMoveWordsList = lastHistoryMove.MoveResult.SolutionsList.GetTruncatedList(Constants.MAX_STORED_WORDS_NUMBER);
            newContainer.LastHistoryMoveWordsList = lastHistoryMoveWordsList;
        }
        else
        {
            newContainer.LastHistoryMoveWordsList = storedContainer.LastHistoryMoveWordsList;
        }

        if (whatToStore.Contains(WhatToStoreFlag.LAST_HISTORY_MOVE_CHOSEN_WORD_INDEX))
        {
            var lastHistoryMove = boardPage.Board.LastHistoryMove;
            newContainer.LastHistoryMoveChosenWordIndex =
                lastHistoryMove?.MoveResult.ChosenWordIndex ?? 0;
        }
        else
        {
            newContainer.LastHistoryMoveChosenWordIndex = storedContainer.LastHistoryMoveChosenWordIndex;
        }

        newContainer.MaxScore = whatToStore.Contains(WhatToStoreFlag.MAX_SCORE)
            ? boardPage.MaxScore
            : storedContainer.MaxScore;
        // The game file path and its relative flag are refreshed from the page on every save,
        // whatever the flags.
        newContainer.GameFilePath = boardPage.GetCurrentDrivenGameFilepath(true);
        newContainer.IsPathRelative = boardPage.IsCurrentDrivenGamePathRelative();
    }
}
