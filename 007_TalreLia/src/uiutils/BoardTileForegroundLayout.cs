/*
 * Foreground view of one board square: it wraps a BoardTileLayout that holds the letter and its
 * state, and adds the highlight box from the base class on top. Update reads the board letter,
 * picks exactly one display state, sets or clears the selection marker, then lays out the tile
 * again. The constructor runs Update once so a new tile shows the current board at once.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.uiutils.tilelayout;

namespace TalreLia.uiutils;

public class BoardTileForegroundLayout : HighlightableTileLayout<IBoardTileLayout>
{
    private IBoardTileLayout BoardTileLayout { get; }

    protected override IBoardTileLayout Tile => BoardTileLayout;

    public int LineIndex => BoardTileLayout.LineIndex;
    public int ColIndex => BoardTileLayout.ColIndex;

    public BoardTileForegroundLayout(BoardPage boardPage, int lineIndex, int colIndex, Microsoft.Maui.Graphics.Color tileTextColor = null)
    {
        BoardTileLayout = new BoardTileLayout(lineIndex, colIndex)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        Children.Add((View)BoardTileLayout);
        // Uses the page's current user word square so a newly built tile already shows the
        // selection marker.
        Update(boardPage, lineIndex, colIndex, boardPage.GetDisplayedUserWordCurrentSquare(), tileTextColor);

        // Added after the tile layout, so it comes later in Children and is drawn above it.
        AddHighlightBoxView();
    }

    public void Update(BoardPage boardPage, int lineIndex, int colIndex, SquareMove userWordStartSquare, Microsoft.Maui.Graphics.Color tileTextColor = null, double? tileSide = null) {
        var boardLetter = boardPage.Board.GetBoardLetter(lineIndex, colIndex);
        // A square counts as empty only if it has no letter and the user has not added one.
        if (boardLetter.IsEmpty && !boardLetter.IsUserAdded) {
            BoardTileLayout.SetIsEmpty();
        } else {
            if (boardLetter.IsJoker) {
                // A joker whose letter is still a space is shown as '?'.
                BoardTileLayout.SetIsPlayedJoker(boardLetter.Letter == ' ' ? '?' : boardLetter.Letter, boardLetter.IsTemporary, tileTextColor, BasePage.PlatformDependant.JokerTileBackgroundColor);
            } else if (boardLetter.IsUserAdded || boardLetter.IsFromSelectedWord) {
                BoardTileLayout.SetIsJustPlayed(boardLetter.Letter, boardLetter.IsTemporary, tileTextColor);
            } else if (tileTextColor != null) {
                BoardTileLayout.SetIsFilled(boardLetter.Letter, tileTextColor);
            } else {
                BoardTileLayout.SetIsFilled(boardLetter.Letter);
            }
        }

        // Only the square matching the start of the user's word, by line and column, gets the
        // direction marker; every other tile is cleared, so Update also removes an outdated
        // selection.
        if(userWordStartSquare != null && userWordStartSquare.LineIndex == lineIndex && userWordStartSquare.ColIndex == colIndex)
        {
            BoardTileLayout.SetSelected(userWordStartSquare.Direction);
        } else {
            BoardTileLayout.SetUnselected();
        }
        
        // Layout runs last so it reflects the state and selection set above.
        BoardTileLayout.UpdateTileLayout(tileSide);
    }

    public void SetSelected(TalreLia.board.DirectionHelper.Direction direction) {
        BoardTileLayout.SetSelected(direction);
    }

    public void SetUnselected()
    {
        BoardTileLayout.SetUnselected();
    }

    public void UpdateTileLayout(double? tileSide = null)
    {
        BoardTileLayout.UpdateTileLayout(tileSide);
    }
}
