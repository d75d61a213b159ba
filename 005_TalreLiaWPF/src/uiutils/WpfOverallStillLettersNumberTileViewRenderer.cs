/*
 * Pairs the reliquate dialog overall still-number tile layout with its drawing via the draw-view
 * renderer.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf.tilelayout;

namespace TalreLia.WPF.uiutils
{
    public class WpfOverallStillLettersNumberTileViewRenderer : WpfDrawViewRenderer<WpfReliquateDialogOverallStillNumberTileLayout, ReliquateDialogOverallStillNumberTileDrawing>
    {
    }
}
