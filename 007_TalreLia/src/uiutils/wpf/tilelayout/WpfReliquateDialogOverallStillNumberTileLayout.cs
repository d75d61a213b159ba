/*
 * Dialog tile showing how many letters remain in the bag. Each assignment stores the number in the
 * drawing and flags a redraw, even when the value is unchanged.
 */
using TalreLia.dialogs;
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.tilelayout;

namespace TalreLia.uiutils.wpf.tilelayout
{
    public class WpfReliquateDialogOverallStillNumberTileLayout : WpfTileLayout<ReliquateDialogOverallStillNumberTileDrawing>, IReliquateDialogOverallStillNumberTileLayout
    {
        public WpfReliquateDialogOverallStillNumberTileLayout(KeyboardDialog dialog)
            : base(new ReliquateDialogOverallStillNumberTileDrawing(dialog))
        { }

        public int StillLettersNumberInBag {
            set {
                ViewDrawing.StillLettersNumber = value;
                Invalidate();
            }
        }
    }
}
