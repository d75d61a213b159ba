/*
 * Tile layout for the count of letters left in the bag; setting StillLettersNumberInBag forwards
 * the number to the drawing's JustSetStillLettersNumberInBag without a redraw call here.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public class ReliquateDialogOverallStillNumberTileLayout : TileLayout<ReliquateDialogOverallStillNumberTileDrawing>,
                                                           IReliquateDialogOverallStillNumberTileLayout
{
    public int StillLettersNumberInBag
    {
        set => Drawing!.JustSetStillLettersNumberInBag(value);
    }
}
