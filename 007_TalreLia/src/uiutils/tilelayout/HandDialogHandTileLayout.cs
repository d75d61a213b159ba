/*
 * Highlightable hand tile in a RowAndKeyboardDialog. It registers itself as its drawing's model,
 * and repaints after marking a letter as locked.
 */
using TalreLia.dialogs;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public class HandDialogHandTileLayout : HighlightableDialogTileLayout<HandDialogHandTileDrawing>, IHandDialogHandTileLayout
{
    public HandDialogHandTileLayout(RowAndKeyboardDialog dialog) : base(new HandDialogHandTileDrawing(dialog))
    {
        ViewDrawing.Model = this;
    }

    public virtual void SetIsLocked(char letter)
    {
        ViewDrawing.SetIsLocked(letter);
        Invalidate();
    }
}
