/*
 * Fills a dialog hand tile with a letter inside DoInMainThreadNoWait. The letter is shown
 * uppercase, the tile colour lookup gets the letter as given, and TileForegroundColor is then
 * copied to the letter's colour.
 */
using TalreLia.dialogs;
using TalreLia.global;
using TalreLia.pages;

namespace TalreLia.uiutils.drawing;

public class HandDialogHandTileDrawing : DialogHighlightableTileDrawing<RowAndKeyboardDialog>
{
    public void SetIsLocked(BoardPage boardPage, char letter)
    {
        DoInMainThreadNoWait(() =>
        {
            LetterContent = char.ToUpper(letter);
            HandLetterHelper.SetTileColorFromLetter(Canvas, letter);
            LetterContentForeGroundColor = TileForegroundColor; // Necessary !
        });
    }
}
