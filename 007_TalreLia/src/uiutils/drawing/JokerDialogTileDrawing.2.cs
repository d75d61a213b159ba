/*
 * Highlightable dialog tile drawing bound to ChooseJokerLetterDialog, with a private helper that
 * takes one letter for joker state.
 */
using TalreLia.board;
using TalreLia.debug;
using TalreLia.dialogs;
using Microsoft.Maui.Graphics;
using System.Diagnostics.CodeAnalysis;

namespace TalreLia.uiutils.drawing;

public class JokerDialogTileDrawing : DialogHighlightableTileDrawing<ChooseJokerLetterDialog>
{
    private void SetIsJoker(char letter)
    {
    }
}
