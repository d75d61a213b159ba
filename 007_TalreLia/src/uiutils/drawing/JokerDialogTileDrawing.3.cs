/*
 * Draws a chosen joker letter on a dialog tile. Inside DoInMainThreadNoWait, the foreground enters
 * just-played mode for the window size, is marked as a non-temporary joker with white text, and is
 * repainted.
 */
using TalreLia.dialogs;
using TalreLia.global;
using TalreLia.pages;
using TalreLia.player;

namespace TalreLia.uiutils.drawing;

public class JokerDialogTileDrawing : DialogHighlightableTileDrawing<ChooseJokerLetterDialog>
{
    private void SetIsJoker(BoardPage boardPage, char letter)
    {
        DoInMainThreadNoWait(() =>
        {
            var isLowerCase = letter is >= 'a' and <= 'z';

            Foreground.ActivateIsJustPlayedMode(boardPage.WindowWidth, boardPage.WindowHeight);

            Foreground.IsJoker = true;
            Foreground.IsTemporary = false;
            // The case is swapped: 'a' shows 'A' on half-transparent orange, and 'A' shows 'a' on
            // solid orange. Anything outside a to z, such as 'é', counts as uppercase.
            Foreground.LetterContent = isLowerCase ? char.ToUpper(letter) : char.ToLower(letter);
            Foreground.LetterContentForeGroundColor = Colors.White;
            Foreground.BackgroundColor = isLowerCase ? Colors.DarkOrange.WithAlpha(0.5f) : Colors.DarkOrange;

            Foreground.CanvasView.InvalidateSurface();
        });
    }
}
