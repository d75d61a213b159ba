using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils.drawing;
using Microsoft.Maui.Controls;
using SkiaSharp;
using Point = Microsoft.Maui.Graphics.Point;

namespace TalreLia.uiutils
{
    /// <summary>
    /// This class allows displaying a tile wherever there is a touch on a mobile device. Displaying this class in a layout above the rest
    /// of the app display one tile wherever the user touches the screen to drag and drop it.
    /// On desktop with mouse, we display the tile at the current mouse position (not on a layer above the rest of the app display)
    /// </summary>
    public class DragHoverLayout : SKBaseCanvasView<DragHoverViewDrawing>, IDragHoverLayout
    {
        #region constructors

        public DragHoverLayout() : base(new DragHoverViewDrawing())
        {
        }

        #endregion

        public bool IsDragging => ViewDrawing.IsDragging;
        public int CurrentDropHandTargetIndex => ViewDrawing.CurrentDropHandTargetIndex;

        /// <summary>
        /// Tries to init a touch drag from the hand of the player
        /// The drop hover layout is positioned right below the player finger. 
        /// Works both for mobile (touch) and desktop (mouse)
        /// </summary>
        /// <param name="handTileIndex">The hand tile index which has been touched</param>
        /// <param name="baseTilePosition">The current tile position (x=left, y=top)</param>
        /// <param name="pointedX">The point where the user touches (x)</param>
        /// <param name="pointedY">The point where the user touches (y)</param>
        /// <param name="letter">Letter on the tile which has been touched</param>
        public void TryInitDragFromHand(int handTileIndex, SKPoint baseTilePosition, double pointedX, double pointedY, char letter)
        {
            // A null result means no drag was started. In that case the position stays as it is,
            // but the view is still redrawn.
            var viewPos = ViewDrawing.TryInitDragFromHand(handTileIndex, baseTilePosition, pointedX, pointedY, letter);
            if (viewPos != null)
            {
                UpdateViewPosition(viewPos.Value);
            }
            // Redraws even when no drag started, so the drawing's state is always shown.
            Invalidate();
        }

        /// <summary>
        /// Tries to init a touch drag from the board of the player
        /// This is used only with mobile (touch)
        /// </summary>
        /// <param name="pointedBoardSquare">The square from the board which has been touched</param>
        /// <param name="baseTilePosition">The current tile position (x=left, y=top)</param>
        /// <param name="pointedX">The point where the user touches (x)</param>
        /// <param name="pointedY">The point where the user touches (y)</param>
        /// <param name="letter">Letter on the tile which has been touched</param>
        /// <param name="isJoker">Is the tile touched a joker</param>
        public void TryInitDragFromBoard(Square pointedBoardSquare, SKPoint baseTilePosition, double pointedX, double pointedY, char letter, bool isJoker)
        {
            // The same contract as the hand drag applies: a null position means no drag started
            // from this square.
            var viewPos = ViewDrawing.TryInitDragFromBoard(pointedBoardSquare, baseTilePosition, pointedX, pointedY, letter, isJoker);
            if (viewPos != null)
            {
                UpdateViewPosition(viewPos.Value);
            }
            Invalidate();
        }

        /// <summary>
        /// Updates the drag using current touch or mouse current position
        /// </summary>
        /// <param name="pointedX">The pointed x position</param>
        /// <param name="pointedY">The pointed y position</param>
        public void UpdateDrag(double pointedX, double pointedY)
        {
            // UpdateDrag always returns a position, so no null check is needed here.
            var viewPos = ViewDrawing.UpdateDrag(pointedX, pointedY);
            UpdateViewPosition(viewPos);
        }

        public void EndDrag() 
        {
            // The drawing's state is cleared before the redraw, so the tile disappears on that
            // redraw.
            ViewDrawing.EndDrag();
            Invalidate();
        } 

        /// <summary>
        /// Updates the view position when the icon being dragged has moved
        /// </summary>
        private void UpdateViewPosition(SKPoint viewPosition)
        {
            // On mobile, the view is an overlay, so the tile is redrawn at the new point inside it
            // and the view itself does not move.
            if (PlatformTool.IsMobile) 
            {
                ViewDrawing.UpdatePosition(viewPosition);
                Invalidate();
                return;
            }
            // On desktop, we rely on UI object position
            TranslationX = viewPosition.X;
            TranslationY = viewPosition.Y;
        }
    }  
}
