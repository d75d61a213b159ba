/*
 * Shows the number of letters still in the bag: the setter stores it in the tile drawing and
 * invalidates that drawing's canvas, inside DoInMainThreadNoWait.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public class
    ReliquateDialogOverallStillNumberTileLayout : TileLayout<ReliquateDialogOverallStillNumberTileDrawing>,
        IReliquateDialogOverallStillNumberTileLayout
{
    public int StillLettersNumberInBag
    {
        set => DoInMainThreadNoWait(() =>
        {
            TileBackgroundCanvasView.TileDrawing.StillLettersNumber = value;
            TileBackgroundCanvasView.CanvasView.InvalidateSurface();
        });
    }
}
