/*
 * Sets how a board tile is drawn: as a played joker, as a just-played letter, or as selected with
 * an insertion indicator. Inside DoInMainThreadWait, the two letter setters run ResetTile, switch
 * the drawing into just-played mode for the window size, then set the joker flag, temporary flag,
 * letter and colours. The selection methods use DoInMainThreadNoWait instead.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public abstract class OverallBoardTileLayout<T> : TileLayout<T> where T : OverallBoardTileDrawing
{
    public void SetIsPlayedJoker(BoardPage boardPage, char letter, bool isTemporary,
        Color? jokerColor = null, Color? backgroundColor = null)
    {
        DoInMainThreadWait(() =>
        {
            ResetTile();

            TileBackgroundCanvasView.TileDrawing.ActivateIsJustPlayedMode(boardPage.WindowWidth, boardPage.WindowHeight);
            
            TileBackgroundCanvasView.TileDrawing.IsJoker = true;
            TileBackgroundCanvasView.TileDrawing.IsTemporary = isTemporary;
            // Joker letters are always shown uppercase, so 'e' appears as 'E'. The text defaults
            // to white and the background to dark gray when no colours are given.
            TileBackgroundCanvasView.TileDrawing.LetterContent =
                char.ToUpper(letter);
            TileBackgroundCanvasView.TileDrawing.LetterContentForeGroundColor = jokerColor ?? Colors.White;
            TileBackgroundCanvasView.TileDrawing.BackgroundColor = backgroundColor ?? Colors.DarkGray;
        });
    }

    public void SetIsJustPlayed(BoardPage boardPage, char letter, bool isTemporary,
        Color? tileTextColor = null)
    {
        DoInMainThreadWait(() =>
        {
            ResetTile();

            TileBackgroundCanvasView.TileDrawing.ActivateIsJustPlayedMode(boardPage.WindowWidth, boardPage.WindowHeight);

            TileBackgroundCanvasView.TileDrawing.IsJoker = false;
            TileBackgroundCanvasView.TileDrawing.IsTemporary = isTemporary;
            // Unlike the joker case, the letter is shown as given. The background is always light
            // green, and only the text colour can be chosen.
            TileBackgroundCanvasView.TileDrawing.LetterContent = letter;
            TileBackgroundCanvasView.TileDrawing.LetterContentForeGroundColor = tileTextColor ?? Colors.White;
            TileBackgroundCanvasView.TileDrawing.BackgroundColor = Colors.LightGreen;
        });
    }

    public void SetSelected(DirectionHelper.Direction direction)
    {
        DoInMainThreadNoWait(() =>
        {
            TileBackgroundCanvasView.TileDrawing.SetTileSelectedColor(Colors.Gainsboro);

            DisplayInsertionIndicator(direction);
        });
    }

    public void SetUnselected()
    {
        DoInMainThreadNoWait(() =>
        {
            TileBackgroundCanvasView.TileDrawing.SetTileSelectedColor(Colors.Transparent);

            HideInsertionIndicator();
        });
    }

    private void DisplayInsertionIndicator(DirectionHelper.Direction direction)
    {
        // Down shows the top indicator and Right the left one; any other direction shows none.
        // This only turns a flag on, and HideInsertionIndicator clears both.
        switch (direction)
        {
            case DirectionHelper.Direction.Down:
                TileBackgroundCanvasView.TileDrawing.ShowTopInsertionIndicator = true;
                break;
            case DirectionHelper.Direction.Right:
                TileBackgroundCanvasView.TileDrawing.ShowLeftInsertionIndicator = true;
                break;
        }
    }

    private void HideInsertionIndicator()
    {
        TileBackgroundCanvasView.TileDrawing.ShowTopInsertionIndicator = false;
        TileBackgroundCanvasView.TileDrawing.ShowLeftInsertionIndicator = false;
    }
}
