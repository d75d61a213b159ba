/*
 * A dialog hand tile whose SetIsLocked is virtual and does nothing here, so any locked look comes
 * from a subclass.
 */
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public class HandDialogHandTileLayout : HighlightableDialogTileLayout<HandDialogHandTileDrawing>, IHandDialogHandTileLayout
{
    public virtual void SetIsLocked(BoardPage boardPage, char letter)
    {
        // nothing by default
    }
}
