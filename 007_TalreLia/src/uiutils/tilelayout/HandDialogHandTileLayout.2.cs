/*
 * Highlightable dialog tile layout whose virtual SetIsLocked passes the letter straight to the
 * drawing object, without a redraw call here.
 */
using TalreLia.board;
using TalreLia.uiutils.drawing;
using System.Diagnostics.CodeAnalysis;

namespace TalreLia.uiutils.tilelayout;

public class HandDialogHandTileLayout : HighlightableDialogTileLayout<HandDialogHandTileDrawing>, IHandDialogHandTileLayout
{
    public virtual void SetIsLocked(char letter)
        => Drawing!.SetIsLocked(letter);
}
