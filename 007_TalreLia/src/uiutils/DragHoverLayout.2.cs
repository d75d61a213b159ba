/*
 * Skia overlay that draws the tile being dragged. A drag starts from a hand tile or a board
 * square; each UpdateDrag then moves the drawn tile to the pointer and refreshes the board's
 * target indicator colors, and EndDrag stops the drawing and resets those colors. Every member
 * treats the current page as a BoardPage, so it is only usable while one is shown.
 */
using TalreLia.pages;
using TalreLia.uiutils.drawing;
using SkiaSharp;
using TalreLia.board;

namespace TalreLia.uiutils;

public class DragHoverLayout : SKBaseCanvasView<DragHoverViewDrawing>, IDragHoverLayout
{
    /// <summary>
    /// Letters outside the range above InvalidHandTileLetter up to and including JokerSubTag start
    /// no drag. Otherwise the hand tile drawing is marked as dragged and the start position comes
    /// from the hand layout for that index.
    /// </summary>
    public void TryInitDragFromHand(int handTileIndex, SKPoint baseTilePosition, double pointedX, double pointedY, char letter) {
        if (letter is > Game.InvalidHandTileLetter and <= Constants.JokerSubTag) {
            TileDrawing handTileDrawing = SingletonContext.Instance.GameActivity.GameBoardView.HandLayout.HandTilesDrawings[handTileIndex];
            handTileDrawing.DragTileInHand();
            
            Drawer.InitDragFromHand((SingletonContext.Instance.CurrentPage as BoardPage)!.HandView.HandAbsolutePathLayout.GetTilePosition(handTileIndex), pointedX, pointedY, letter);
        }
    }
    
    /// <summary>
    /// Same letter check; the pointed square is emptied before drawing starts, so the tile shows
    /// only under the pointer.
    /// </summary>
    public void TryInitDragFromBoard(Square pointedBoardSquare, SKPoint baseTilePosition, double pointedX, double pointedY, char letter, bool isJoker) {
        if (letter is > Game.InvalidHandTileLetter and <= Constants.JokerSubTag) {
            BoardPage boardPage = (SingletonContext.Instance.CurrentPage as BoardPage)!;
            Grid tileLayout = ((Grid)boardPage.TileLayoutsArray[pointedBoardSquare.LineIndex, pointedBoardSquare.ColIndex].Content);
            boardPage.BoardView.SetBoardSquareEmpty(pointedBoardSquare, tileLayout);
            
            Drawer.InitDragFromBoard(baseTilePosition, pointedX, pointedY, letter, isJoker);
        }
    }    
    
    public void UpdateDrag(double pointedX, double pointedY) {
        UpdateViewPosition(new SKPoint((float)pointedX, (float)pointedY));
        ((BoardPage)SingletonContext.Instance.CurrentPage).BoardView.UpdateObjectTargetIndicatorColors();
    }

    public void EndDrag() {
        Drawer.EndDrag();
        ((BoardPage)SingletonContext.Instance.CurrentPage).BoardView.ResetObjectTargetIndicatorColors();
    }
    
    private void UpdateViewPosition(SKPoint viewPosition) {
        Drawer.TilePosition = new SKPoint(viewPosition.X, viewPosition.Y);
    }
}
