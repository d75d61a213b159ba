/*
 * Highlightable dialog tile drawing bound to RowAndKeyboardDialog, adding a locked-state setter
 * that takes one letter.
 */
using TalreLia.board;
using TalreLia.dialogs;
using Microsoft.Maui.Graphics;
using System.Diagnostics.CodeAnalysis;

namespace TalreLia.uiutils.drawing;

public class HandDialogHandTileDrawing : DialogHighlightableTileDrawing<RowAndKeyboardDialog>
{
    public void SetIsLocked(char letter)
    {
    }
}
