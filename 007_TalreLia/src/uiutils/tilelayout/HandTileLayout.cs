/*
 * Plain hand tile: a tile layout bound to a new HandTileDrawing.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public sealed class HandTileLayout : TileLayout<HandTileDrawing>, IHandTileLayout
{
    public HandTileLayout() : base(new HandTileDrawing()) { }
}
