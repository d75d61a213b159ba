using TalreLia.board;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils.tilelayout;

/// <summary>
/// A null tile side leaves the choice of size to the implementation.
/// </summary>
public interface IBaseTileLayout
{

    public void UpdateTileLayout(double? tileSide = null);

}

public interface IBoardTileLayout : ITileLayout, IBaseTileLayout
{

    public int LineIndex { get; }

    public int ColIndex { get; }

    /// <summary>
    /// Optional colors default to null; isTemporary marks a tile not yet validated.
    /// </summary>
    public void SetIsPlayedJoker(char letter, bool isTemporary, Color jokerColor = null, Color backgroundColor = null);

    public void SetIsJustPlayed(char letter, bool isTemporary, Color tileTextColor = null);

    public void SetSelected(DirectionHelper.Direction direction);

    public void SetUnselected();

    public void SetIsEmpty();

}
