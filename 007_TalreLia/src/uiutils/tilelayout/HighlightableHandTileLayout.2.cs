/*
 * Highlightable tile layout specialized to IHandTileLayout, with its own parameterless constructor
 * and an update taking an optional tile side.
 */
using TalreLia.uiutils.tilelayout;

namespace TalreLia.uiutils.tilelayout;

public class HighlightableHandTileLayout : HighlightableTileLayout<IHandTileLayout>
{
    public HighlightableHandTileLayout()
    {
    }

    public void UpdateTileLayout(double? tileSide = null)
    {
    }
}
