/*
 * Adds the training-specific steps to the board load sequence. LoadGame restores test mode from
 * storage and refreshes the joker count. UpdateAfterLoadGame then resets the user typing board and
 * re-evaluates it, but only when storage holds at least one round.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.Maui.Core.Extensions;
using TalreLia.pages;
using TalreLia.save;
using TalreLia.templates;
using TalreLia.utils;

namespace TalreLia.pagesimpl;

public abstract partial class TrainingImpl<Tp, Mh, Smr, Tc, Tgs>(Mh storedMovesHistory)
    : BoardImpl<Tp, Mh, Tgs, Smr>(storedMovesHistory), ITraining
    where Tp : TrainingPage
    where Mh : MovesHistory<Smr>
    where Smr : StoredMoveResult
    where Tc : TrainingContainer
    where Tgs : TrainingGameStorage<Smr>
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadGame(Tgs trainingGameStorage)
    {
        // Base load runs first, so the page state it restores is in place before test mode and
        // jokers are applied.
        base.LoadGame(trainingGameStorage);
        Page.SetTestMode(trainingGameStorage.IsTestMode);
        // Called after test mode is set.
        UpdateJokerCount();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void UpdateAfterLoadGame(Tgs trainingGameStorage)
    {
        base.UpdateAfterLoadGame(trainingGameStorage);
        // With TotalRounds equal to 0, the user board's moves history is left as it is and no
        // evaluation runs.
        if (trainingGameStorage.TotalRounds > 0)
        {
            // Clearing comes before BoardEvaluation, so evaluation starts from an empty user-board
            // history.
            Page.UserTypingBoard.UserBoardModel.MovesHistory.Clear();
            Page.BoardEvaluation(false);
        }
    }
}
