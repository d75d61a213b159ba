/*
 * Shared base for board tile views: each setter passes tile state to the drawing object and
 * invalidates so the tile repaints. Selecting shows a word-insertion indicator for a direction,
 * and deselecting passes null to hide it.
 */
using TalreLia.board;
using TalreLia.tools;
using TalreLia.uiutils.drawing;
using TalreLia.utils;
using static TalreLia.board.DirectionHelper;

namespace TalreLia.uiutils.tilelayout;

// Base de OpponentsBoardTileLayout, LiveBoardTileLayout et BoardTileLayout.
public abstract class OverallBoardTileLayout<T> : TileLayout<T> where T : OverallBoardTileDrawing
{
    protected OverallBoardTileLayout(T viewDrawing) : base(viewDrawing) { }

    public void SetIsPlayedJoker(char letter, bool isTemporary, Color? jokerColor = null, Color? backgroundColor = null)
    {
        ViewDrawing.SetIsPlayedJoker(letter, isTemporary, jokerColor, backgroundColor);
        Invalidate();
    }

    public void SetIsJustPlayed(char letter, bool isTemporary, Color? tileTextColor = null)
    {
        ViewDrawing.SetIsJustPlayed(letter, isTemporary, tileTextColor);
        Invalidate();
    }

    public void SetSelected(Direction direction)
    {
        DisplayInsertionIndicator(direction);
    }

    public void SetUnselected()
    {
        HideInsertionIndicator();
        // Repaints again even when the indicator was already hidden.
        Invalidate();
    }

    private void DisplayInsertionIndicator(Direction direction)
    {
        // Invalidates only when the drawing returns true, so unchanged calls cause no repaint.
        if (ViewDrawing.DisplayWordInsertionIndicator(direction)) Invalidate();
    }

    private void HideInsertionIndicator()
    {
        if (ViewDrawing.DisplayWordInsertionIndicator(null)) Invalidate();
    }
}
