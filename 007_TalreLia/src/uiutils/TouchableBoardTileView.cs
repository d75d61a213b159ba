/*
 * Tracks one finger gesture on a board tile so the user can pick a start square and a direction
 * for a manually entered word; on desktop it can also start dragging a letter off the board.
 * InitTouch records where the gesture began and on which tile. OnTouch, reached directly or
 * through OnTouchBoardReferential, moves the direction arrow while the finger moves and reports
 * the outcome to BoardPage.BoardCaseClicked on release. While DragHoverLayout is dragging, touch
 * events feed the drag instead. The gesture fields are shared by these methods and cleared on
 * release or by ResetVars.
 */
using System;
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using SkiaSharp;

namespace TalreLia.uiutils
{
    public class TouchableBoardTileView : TouchableTileView
    {
        /// <summary>
        /// Slope limit used by IsFingerPositionValid. For a rightward move, yOffset*3 must exceed
        /// -xOffset, so the upward part may be at most a third of the horizontal distance. For
        /// example, (30, -9) passes and (30, -11) fails.
        /// </summary>
        private const int ARROW_VISIBLE_AREA_ANGLE_FACTOR = 3;

        /// <summary>
        /// Start point of the current gesture. Null means no gesture is in progress, which OnTouch
        /// and TryCancelFingerAction test.
        /// </summary>
        private Pair<double, double> basePointTouched;
        private BoardTileForegroundLayout baseTileTouched;

        /// <summary>
        /// Set by InitTouchForDrag. OnTouchBoardReferential ignores every event until this is
        /// non-null.
        /// </summary>
        private Square baseTouchedTileSquare;

        private Pair<double, double> currentTouchedPoint;

        private static BoardPage BoardPage => (BoardPage)PlatformDependant.CurrentPage;

        /// <summary>
        /// Does nothing while a dialog is shown, while manual entry is off, or while a gesture is
        /// already running. Base and current points start equal, so FingerDidntMoveMuch is true
        /// whenever the threshold is positive: the tile is highlighted and ActionMove runs. If the
        /// threshold is zero, the gesture is dropped at once.
        /// </summary>
        public void InitTouch(BoardTileForegroundLayout boardTileForeground, double x, double y)
        {
            if (BoardPage.IsDialogDisplayed || !BoardPage.CanManuallyAddWord)
            {
                return;
            }

            int lineIndex = boardTileForeground.LineIndex;
            int colIndex = boardTileForeground.ColIndex;
            currentTouchedPoint = new Pair<double, double>(x, y);
            if (basePointTouched == null)
            {
                basePointTouched = new Pair<double, double>(x, y);
                baseTileTouched = boardTileForeground;

                if (FingerDidntMoveMuch(lineIndex, colIndex, currentTouchedPoint.first, currentTouchedPoint.second))
                {
                    boardTileForeground.SetTouched();
                    ActionMove(boardTileForeground, currentTouchedPoint.first, currentTouchedPoint.second,
                               lineIndex, colIndex);
                }
                else
                {
                    baseTileTouched = null;
                    basePointTouched = null;
                    currentTouchedPoint = null;
                }
            }
        }

        /// <summary>
        /// Always records the touched square for OnTouchBoardReferential. On desktop, and only if
        /// BoardPage allows dragging, it asks DragHoverLayout to start dragging that square's
        /// letter from the tile's page position.
        /// </summary>
        public void InitTouchForDrag(BoardTileForegroundLayout boardTileForeground, double x, double y)
        {
            Square touchedSquare = new Square(boardTileForeground.LineIndex, boardTileForeground.ColIndex);
            baseTouchedTileSquare = new Square(touchedSquare);
            AssertTool.AssertIsTrue(baseTouchedTileSquare.IsValid);

            if (PlatformTool.IsDesktop && BoardPage.CanDragLetter())
            {
                BoardLetter boardLetter = BoardPage.Board.GetBoardLetter(baseTouchedTileSquare);
                SKPoint pos = GetAbsolutePosition(boardTileForeground);
                BoardPage.DragHoverLayout.TryInitDragFromBoard(touchedSquare, pos, x, y,
                                                                boardLetter.Letter, boardLetter.IsJoker);
            }
        }

        public void OnTouchBoardReferential(double x, double y, TouchAction touchAction)
        {
            if (baseTouchedTileSquare != null)
            {
                // Subtracts the base tile's position on the board, so the offsets OnTouch computes
                // are measured from that tile rather than from the board.
                double x2 = x - LayoutTool.GetTilePositionInBoard(LayoutTool.GetBoardTileSide(),
                                                                  baseTouchedTileSquare.ColIndex);
                double y2 = y - LayoutTool.GetTilePositionInBoard(LayoutTool.GetBoardTileSide(),
                                                                  baseTouchedTileSquare.LineIndex);
                OnTouch(x2, y2, touchAction);
            }
        }

        /// <summary>
        /// Adds the tile's layout position to the board's absolute position, giving page
        /// coordinates for the drag start.
        /// </summary>
        private static SKPoint GetAbsolutePosition(BoardTileForegroundLayout boardTileForeground)
        {
            SKPoint srcPos = BoardPage.GetAbsoluteBoardPosition();
            double x = boardTileForeground.X + srcPos.X;
            double y = boardTileForeground.Y + srcPos.Y;
            return new SKPoint((float)x, (float)y);
        }

        public void OnTouch(double x, double y, TouchAction touchAction,
                            DirectionHelper.Direction? forcedSquareDirection = null)
        {
            // An active drag takes every event. UP or CANCEL ends the drag and clears all gesture
            // state, including the drag square.
            if (BoardPage.DragHoverLayout.IsDragging)
            {
                if (touchAction == TouchAction.MOVE)
                {
                    BoardPage.DragHoverLayout.UpdateDrag(x, y);
                }
                else if (touchAction == TouchAction.UP || touchAction == TouchAction.CANCEL)
                {
                    BoardPage.DragHoverLayout.EndDrag();
                    ResetVars();
                }
            }
            else if (baseTileTouched != null && BoardPage.CanManuallyAddWord)
            {
                // Events are handled only while a base tile exists and manual entry is still
                // allowed; all others are ignored.
                int lineIndex = baseTileTouched.LineIndex;
                int colIndex = baseTileTouched.ColIndex;
                if (touchAction == TouchAction.MOVE)
                {
                    currentTouchedPoint = new Pair<double, double>(x, y);
                    if (basePointTouched != null)
                    {
                        ActionMove(baseTileTouched, x, y, lineIndex, colIndex);
                    }
                }
                else if (touchAction == TouchAction.UP || touchAction == TouchAction.CANCEL)
                {
                    if (basePointTouched != null)
                    {
                        // Offsets are measured from the gesture start. On UP the result is VALID
                        // with a direction if past the threshold, DIDNT_MOVE for a near-still
                        // finger, and otherwise CANCELLED with a null position.
                        double xOffset = x - basePointTouched.first;
                        double yOffset = y - basePointTouched.second;
                        baseTileTouched.SetUntouched();

                        // Stays CANCELLED with a null position when the finger moved past the
                        // threshold in a rejected direction, such as left or up.
                        BoardTileFingerAction action = BoardTileFingerAction.CANCELLED;
                        SquareMove finalTilePosition = null;
                        if (touchAction == TouchAction.UP)
                        {
                            if (IsFingerPositionValid(lineIndex, colIndex, xOffset, yOffset))
                            {
                                action = BoardTileFingerAction.VALID;
                                // Whichever axis moved further wins; on a tie VERTICAL is chosen.
                                DirectionHelper.Direction direction = xOffset > yOffset
                                    ? DirectionHelper.Direction.HORIZONTAL
                                    : DirectionHelper.Direction.VERTICAL;
                                finalTilePosition = new SquareMove(lineIndex, colIndex, direction);
                            }
                            else
                            {
                                int offset = GetOffsetToUser(lineIndex, colIndex);
                                // A near-still finger counts as a tap; the forced direction is
                                // used if given, otherwise HORIZONTAL.
                                if (Math.Abs(xOffset) < offset && Math.Abs(yOffset) < offset)
                                {
                                    action = BoardTileFingerAction.DIDNT_MOVE;
                                    finalTilePosition = new SquareMove(lineIndex, colIndex,
                                                                       forcedSquareDirection ??
                                                                       DirectionHelper.Direction.HORIZONTAL);
                                }
                            }

                            // Runs on every UP, including the CANCELLED case where
                            // finalTilePosition is null. A CANCEL event never reaches this call.
                            BoardPage.BoardCaseClicked(finalTilePosition, action, true);
                        }

                        // Both UP and CANCEL hide the arrow and drop the base point and tile.
                        // baseTouchedTileSquare is kept.
                        BoardPage.CancelArrow();
                        basePointTouched = null;
                        baseTileTouched = null;
                    }

                    currentTouchedPoint = null;
                }
            }
        }

        /// <summary>
        /// Variante d'OnTouch, pour le mode Clic & déplacement uniquement
        /// </summary>
        public void OnDesktopClickMove(double x, double y)
        {
            if (baseTileTouched == null || !BoardPage.CanManuallyAddWord)
            {
                return;
            }

            currentTouchedPoint = new Pair<double, double>(x, y);
            if (basePointTouched != null)
            {
                // If the pointer leaves the base tile, or leaves the grid so no tile is found, the
                // gesture ends through OnTouch with CANCEL, so BoardCaseClicked is not called.
                BoardTileForegroundLayout tileTarget =
                    (BoardTileForegroundLayout) BoardPage.BoardLettersGrid.GetTileAtCoords(x, y);
                if (tileTarget == null || tileTarget.LineIndex != baseTileTouched.LineIndex ||
                    tileTarget.ColIndex != baseTileTouched.ColIndex)
                {
                    OnTouch(x, y, TouchAction.CANCEL);
                }
            }
        }

        /// <summary>
        /// Clears all four gesture fields, including the drag square that the release path in
        /// OnTouch leaves in place.
        /// </summary>
        private void ResetVars()
        {
            baseTouchedTileSquare = null;
            basePointTouched = null;
            baseTileTouched = null;
            currentTouchedPoint = null;
        }

        /// <summary>
        /// Requires basePointTouched to be set. True when both axes moved less than the threshold
        /// from the start point.
        /// </summary>
        private bool FingerDidntMoveMuch(int lineIndex, int colIndex, double x, double y)
        {
            int offset = GetOffsetToUser(lineIndex, colIndex);
            double xOffset = x - basePointTouched.first;
            double yOffset = y - basePointTouched.second;
            return Math.Abs(xOffset) < offset && Math.Abs(yOffset) < offset;
        }

        /// <summary>
        /// The threshold is a quarter of the board tile side, rounded. On line or column 14 it
        /// drops to 30% of that value. For example, a tile side of 40 gives 10, or 3 on index 14.
        /// </summary>
        private static int GetOffsetToUser(int lineIndex, int colIndex)
        {
            int offset = (int) Math.Round(LayoutTool.GetBoardTileSide() * 0.25);
            return (int) (lineIndex == 14 || colIndex == 14
                ? Math.Round(offset * 0.3f)
                : offset);
        }

        /// <summary>
        /// Requires basePointTouched. While the move passes IsFingerPositionValid, the arrow is
        /// drawn using the larger signed offset. Otherwise the tile stays highlighted and the arrow
        /// is hidden.
        /// </summary>
        private void ActionMove(BoardTileForegroundLayout boardTileForeground, double x, double y,
                                int lineIndex, int colIndex)
        {
            double xOffset = x - basePointTouched.first;
            double yOffset = y - basePointTouched.second;
            if (IsFingerPositionValid(lineIndex, colIndex, xOffset, yOffset))
            {
                DirectionHelper.Direction direction = xOffset > yOffset
                    ? DirectionHelper.Direction.HORIZONTAL
                    : DirectionHelper.Direction.VERTICAL;
                BoardPage.DrawArrow(lineIndex, colIndex, direction);
            }
            else
            {
                boardTileForeground.SetTouched();
                BoardPage.CancelArrow();
            }
        }

        /// <summary>
        /// Valid when the finger moved right past the threshold without rising more than a third of
        /// that distance, or moved down past it without drifting left more than a third; &amp;&amp;
        /// binds tighter than ||. With a threshold of 10: (30, -9) passes, (30, -11) fails, and
        /// (-20, 5) fails both tests.
        /// </summary>
        private static bool IsFingerPositionValid(int lineIndex, int colIndex, double xOffset, double yOffset)
        {
            int offset = GetOffsetToUser(lineIndex, colIndex);
            return xOffset > offset && yOffset * ARROW_VISIBLE_AREA_ANGLE_FACTOR > -xOffset || yOffset > offset &&
                xOffset * ARROW_VISIBLE_AREA_ANGLE_FACTOR >       -yOffset;
        }

        /// <summary>
        /// Only removes the base tile's highlight and reports whether a gesture was active. The
        /// gesture fields stay set.
        /// </summary>
        public bool TryCancelFingerAction()
        {
            if (basePointTouched != null)
            {
                baseTileTouched.SetUntouched();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops all gesture state without changing any tile's highlight or the arrow.
        /// </summary>
        public void CancelCurrentWordInsertionAction()
        {
            ResetVars();
        }
    }
}
