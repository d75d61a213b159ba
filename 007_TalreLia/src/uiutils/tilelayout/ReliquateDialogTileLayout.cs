/*
 * Highlightable letter tile for a KeyboardDialog, built with its letter and a highlight switch.
 * Setting the write-only StillLettersNumber stores the count in the drawing and repaints.
 */
using TalreLia.dialogs;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public class ReliquateDialogTileLayout : HighlightableDialogTileLayout<ReliquateDialogTileDrawing>, IReliquateLetterTileLayout
{
    public ReliquateDialogTileLayout(KeyboardDialog dialog, char letter, bool enableHighlight) 
        : base(new ReliquateDialogTileDrawing(dialog, letter, enableHighlight))
    {
        ViewDrawing.Model = this;
    }
    
    public int StillLettersNumber
    {
        set
        {
            ViewDrawing.StillLettersNumber = value;
            Invalidate();
        }
    }
}
