/*
 * Abstract board-tile layout over an OverallBoardTileDrawing that exposes state setters. A tile
 * can be marked as a played joker or a just-played letter, each either temporary or not, with
 * optional colors. It can also be selected in a direction or unselected, and private helpers show
 * or hide an insertion indicator for a direction.
 */
using TalreLia.board;
using TalreLia.uiutils.drawing;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils.tilelayout;

public abstract class OverallBoardTileLayout<T> : TileLayout<T> where T : OverallBoardTileDrawing
{
    public void SetIsPlayedJoker(char letter, bool isTemporary, Color? jokerColor = null, Color? backgroundColor = null)
    {
    }

    public void SetIsJustPlayed(char letter, bool isTemporary, Color? tileTextColor = null)
    {
    }

    public void SetSelected(DirectionHelper.Direction direction)
    {
    }

    public void SetUnselected()
    {
    }

    private void DisplayInsertionIndicator(DirectionHelper.Direction direction)
    {
    }

    private void HideInsertionIndicator()
    {
    }
}
