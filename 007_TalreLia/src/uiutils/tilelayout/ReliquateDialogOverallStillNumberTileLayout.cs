/*
 * Dialog tile built for a KeyboardDialog. Setting the write-only StillLettersNumberInBag stores
 * the count in the drawing and repaints.
 */
using TalreLia.dialogs;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public class ReliquateDialogOverallStillNumberTileLayout : TileLayout<ReliquateDialogOverallStillNumberTileDrawing>, IReliquateDialogOverallStillNumberTileLayout
{
    public ReliquateDialogOverallStillNumberTileLayout(KeyboardDialog dialog)
        : base(new ReliquateDialogOverallStillNumberTileDrawing(dialog)) { }
    
    public int StillLettersNumberInBag
    {
        set
        {
            ViewDrawing.StillLettersNumber = value;
            Invalidate();
        }
    }
}
