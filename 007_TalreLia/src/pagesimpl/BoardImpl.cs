/*
 * Declares the shared generic base for board screens. It holds the stored moves history, which the
 * constructor supplies and the setter can replace, and seeds it from the page's block strings. It
 * also exposes two load hooks that derived trainings override, each calling base first.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.save;
using TalreLia.utils;

namespace TalreLia.pagesimpl;

public abstract partial class BoardImpl<Bp, Mh, Gs, Smr>(Mh storedMovesHistory) : IBoard
    where Bp : BoardPage
    where Mh : BaseMovesHistory<Smr>
    where Gs : GameStorage<Smr>
    where Smr : BaseStoredMoveResult
{
    /// <summary>
    /// Backing field shared by the setter and InitStoredMovesHistory, so a replacement history is
    /// the one that later gets seeded.
    /// </summary>
    private Mh _storedMovesHistory = storedMovesHistory;

    /// <summary>
    /// Write-only: callers can swap the history but cannot read it through this property.
    /// </summary>
    public Mh StoredMovesHistory { set => _storedMovesHistory = value; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitStoredMovesHistory()
    {
        // SaveGameTask calls this before its background fill, so the history holds the current
        // board and user-board blocks before storage is built.
        _storedMovesHistory.InitWithBlockStrings(Page.BlocksBoard, Page.BlocksUserBoard);
    }

    /* LOAD GAME **************************************************************************/

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void LoadGame(Gs gameStorage) { }

    /// <summary>
    /// Runs after LoadGame; overrides call base first so the layers apply in order.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void UpdateAfterLoadGame(Gs gameStorage) { }
}
