/*
 * Shows the tile being dragged from the hand or from the board. The drawing object owns the drag
 * state and turns pointer coordinates into a view offset. This view applies that offset as a
 * translation, so following the pointer moves the view rather than repainting it. Starting or
 * ending a drag also flags a redraw.
 */
using TalreLia.board;
using TalreLia.uiutils.drawing;
using SkiaSharp;

namespace TalreLia.uiutils.wpf
{
    public class WpfDragHoverLayout : WpfDrawView<DragHoverViewDrawing>, IDragHoverLayout
    {
        public WpfDragHoverLayout()
            : base(new DragHoverViewDrawing())
        {
        }

        public bool IsDragging => ViewDrawing.IsDragging;

        public void TryInitDragFromHand(int handTileIndex, SKPoint baseTilePosition, double pointedX, double pointedY, char letter)
        {
            SKPoint? viewPosition = ViewDrawing.TryInitDragFromHand(handTileIndex, baseTilePosition, pointedX, pointedY, letter);
            // A null result means no drag began; the view stays where it was but is still flagged
            // for redraw.
            if (viewPosition != null)
            {
                UpdateViewPosition((SKPoint)viewPosition);
            }

            Invalidate();
        }

        public void TryInitDragFromBoard(Square pointedBoardSquare, SKPoint baseTilePosition, double pointedX, double pointedY, char letter, bool isJoker)
        {
            SKPoint? viewPosition = ViewDrawing.TryInitDragFromBoard(pointedBoardSquare, baseTilePosition, pointedX, pointedY, letter, isJoker);
            if (viewPosition != null)
            {
                UpdateViewPosition((SKPoint)viewPosition);
            }

            Invalidate();
        }

        public void UpdateDrag(double pointedX, double pointedY)
        {
            // There is no Invalidate here: only the view's translation changes while the pointer
            // moves.
            SKPoint viewPosition = ViewDrawing.UpdateDrag(pointedX, pointedY);            
            UpdateViewPosition(viewPosition);
        }

        public void EndDrag()
        {
            ViewDrawing.EndDrag();
            Invalidate();
        }

        private void UpdateViewPosition(SKPoint viewPosition)
        {
            TranslationX = viewPosition.X;
            TranslationY = viewPosition.Y;
        }
    }
}
