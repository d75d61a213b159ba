using System;
using System.Collections.Generic;
using System.Linq;

using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

using SkiaSharp;
using SkiaSharp.Views.Maui;

using static TalreLia.utils.Colors;

namespace TalreLia.uiutils.drawing
{
    /// <summary>
    /// Draws the letter tile that follows the pointer during a drag between hand and board, and
    /// tracks where it would drop. A drag runs InitDrag, then UpdateDrag per move, then EndDrag,
    /// which clears all state through ResetDragVars.
    /// </summary>
    public class DragHoverViewDrawing : ViewDrawing
    {
        /// <summary>
        /// A tile picked from the board and dropped back within this many milliseconds counts as a
        /// tap rather than a drag.
        /// </summary>
        private const int MAX_TILE_CLICK_DETECT_TIME_MS = 400;

        /// <summary>
        /// Used to remember if a letter is currently being picked up or dropped
        /// </summary>
        private Pair<char, bool> CurrentlyDraggedLetter { get; set; } = null;

        /// <summary>
        /// Helper function to cast the model as a word likes in an easier way
        /// </summary>
        private static BoardPage BoardPage => (BoardPage)BasePage;


        /// <summary>
        /// Shortcut to check if a tile is currently being moved
        /// </summary>
        public bool IsDragging => CurrentlyDraggedLetter != null;

        /// <summary>
        /// Absolute position in hand where the currently held letter is placed
        /// </summary>
        public int CurrentDropHandTargetIndex { get; set; } = -1;

        private SKPoint BaseTilePosition { get; set; }

        private char TileLetter { get; set; }

        private string TileScore { get; set; }

        private double LetterFontSize { get; set; }

        private double ScoreFontSize { get; set; }

        private bool HasBeenDrawn { get; set; } = false;

        private SKPoint MobileTilePosition { get; set; }

        /// <summary>
        /// The size of the tiles displayed in the hand
        /// </summary>
        private static double TileSide() => LayoutTool.GetHandTileWidth();

        private int BasePickedHandTileIndex { get; set; } = -1;

        private Square BasePickedBoardSquare { get; set; }

        private Square CurrentDropBoardSquareTarget { get; set; } = null;
        private long PickedLetterFromBoardTime { get; set; }
        private bool WasPickedFromBoard => BasePickedBoardSquare != null;
        private bool WasPickedFromHand => BasePickedHandTileIndex != -1;

        /// <summary>
        /// A blank letter in the hand is a joker, so the joker flag is derived from the letter
        /// itself.
        /// </summary>
        public SKPoint? TryInitDragFromHand(int handTileIndex, SKPoint tilePosition, double pointedX, double pointedY, char letter)
        {
            return InitDrag(handTileIndex, null, tilePosition, letter, letter == ' ', pointedX, pointedY);
        }

        public SKPoint? TryInitDragFromBoard(Square pointedBoardSquare, SKPoint tilePosition, double pointedX, double pointedY, char letter, bool isJoker)
        {
            return InitDrag(-1, pointedBoardSquare, tilePosition, letter, isJoker, pointedX, pointedY);
        }

        /// <summary>
        /// Returns null and changes nothing while a previous drag still holds a letter or a drop
        /// target, so a second pointer cannot start a parallel drag.
        /// </summary>
        private SKPoint? InitDrag(int pointedHandTileIndex, Square pointedBoardSquare, SKPoint tilePosition, char letter, bool isJoker, double pointedX, double pointedY)
        {
            if (CurrentlyDraggedLetter == null && CurrentDropHandTargetIndex == -1 && CurrentDropBoardSquareTarget == null)
            {
                // Cleared so the first Draw call after this renders the new tile instead of
                // returning early.
                HasBeenDrawn = false;
                BaseTilePosition = tilePosition;
                BasePickedHandTileIndex = pointedHandTileIndex;
                BasePickedBoardSquare = pointedBoardSquare;
                MobileTilePosition = new SKPoint(0, 0);

                TileLetter = letter;
                // A joker scores nothing, so its score text is a single space, which Draw later
                // treats as "no score".
                TileScore = isJoker ? " " : Points.GetLetterPoints(letter).ToString();

                double tileSide = TileSide();
                LetterFontSize = tileSide * TileDrawing.GetLetterTileWidthScale();
                ScoreFontSize = tileSide * TileDrawing.GetScoreTileWidthScale();

                CurrentlyDraggedLetter = new Pair<char, bool>(letter, isJoker);
                // The starting slot is also the first drop target, so releasing without moving
                // puts the letter back where it came from.
                CurrentDropHandTargetIndex = pointedHandTileIndex;
                CurrentDropBoardSquareTarget = pointedBoardSquare;

                if (pointedHandTileIndex > -1)
                {
                    BoardPage.PickLetterFromHand(pointedHandTileIndex);
                }

                if (pointedBoardSquare != null)
                {
                    BoardPage.TakeBackLetter(pointedBoardSquare, false);
                    // Starts the tap window checked in DropLetterOnBoard.
                    PickedLetterFromBoardTime = TimeUtils.CurrentTickTimeMillis();
                }

                // The initial update uses the pick-up target directly rather than hit-testing the
                // pointer position.
                return UpdateDrag(CurrentDropHandTargetIndex, CurrentDropBoardSquareTarget, pointedX, pointedY);
            }

            return null;
        }

        /// <summary>
        /// The pointer offsets are relative to BaseTilePosition. For example, a base of (100, 400)
        /// and a pointer of (12, -30) are tested at (112, 370).
        /// </summary>
        public SKPoint UpdateDrag(double pointedX, double pointedY)
        {
            double boardX = BaseTilePosition.X + pointedX;
            double boardY = BaseTilePosition.Y + pointedY;

            int handIndex = GetHandTileIndexAt(boardX, boardY);
            Square boardSquare = GetBoardSquareAt(boardX, boardY);

            // cancels the tap detection as soon as the tile picked on the board is dragged out of its square
            if (WasPickedFromBoard && !BasePickedBoardSquare.Equals(boardSquare))
            {
                // Zero is the "no tap" marker checked by isPressTap.
                PickedLetterFromBoardTime = 0;
            }

            return UpdateDrag(handIndex, boardSquare, pointedX, pointedY);
        }

        /// <summary>
        /// Returns null outside the square board area or when the grid reports an invalid square.
        /// </summary>
        private static Square GetBoardSquareAt(double pointedX, double pointedY)
        {
            // gets the screen 0, 0 position fo the board
            SKPoint boardPosition = BoardPage.GetAbsoluteBoardPosition();

            if (pointedX < boardPosition.X || pointedX > boardPosition.X + LayoutTool.GetBoardSide() || pointedY < boardPosition.Y || pointedY > boardPosition.Y + LayoutTool.GetBoardSide())
            {
                return null;
            }

            // calculates the relative position in the board
            double deltaX = pointedX - boardPosition.X;
            double deltaY = pointedY - boardPosition.Y;

            // collects the position in the grid
            Square boardSquare = BoardGrid.GetSquareAtCoords(deltaX, deltaY);

            if (!boardSquare.IsValid)
            {
                return null;
            }

            return boardSquare;
        }

        /// <summary>
        /// Returns -1 unless the point lies in the hand row and right of its left edge. Points past
        /// the last slot clamp to the last index, so with 7 letters and side 40, x = 300 gives
        /// index 6.
        /// </summary>
        private static int GetHandTileIndexAt(double x, double y)
        {
            // relative y of the currently dragged tile
            double relativeTouchY = y - BoardPage.HandYPosition;
            double tileSide = TileSide();

            // if the tile is above the hand it isn't considered
            if (relativeTouchY < 0 || relativeTouchY > tileSide)
            {
                return -1;
            }

            // relative x of the currently dragged tile
            double relativeTouchX = x - BoardPage.HandXPosition;

            // if the x position is to the left of the hand then the tile is not considered
            if (relativeTouchX < 0)
            {
                return -1;
            }

            // gets the index where the tile would intersect the hand
            int handIndex = (int)(relativeTouchX / tileSide);
            return Math.Min(handIndex, BoardPage.StoredPulledLettersNumber - 1);
        }

        /// <summary>
        /// While the pointer is over nothing, the target falls back to the origin slot, so
        /// releasing there returns the letter home.
        /// </summary>
        private SKPoint UpdateDrag(int pointedHandTileIndex, Square pointedBoardSquare, double pointedX, double pointedY)
        {
            // only updates the target if the new target is a hand tile or a board tile to avoid a void target that prevents the letter from being dropped
            if (pointedHandTileIndex >= 0 || pointedBoardSquare != null)
            {
                DragLetterOn(pointedHandTileIndex, pointedBoardSquare);
            }
            // if no target, return to the drag original position
            else
            {
                if (WasPickedFromBoard)
                {
                    CurrentDropBoardSquareTarget = BasePickedBoardSquare;
                    CurrentDropHandTargetIndex = -1;
                }
                else if (WasPickedFromHand)
                {
                    CurrentDropBoardSquareTarget = null;
                    CurrentDropHandTargetIndex = BasePickedHandTileIndex;
                }
            }

            return GetViewPosition(pointedX, pointedY);
        }

        /// <summary>
        /// The hand target is also stored in BasePickedHandTileIndex, so a later fallback returns
        /// the letter to the slot it last opened rather than its original one.
        /// </summary>
        private void DragLetterOn(int pointedHandTileIndex, Square pointedBoardSquare)
        {
            // adapts the hand to display space for the currently dragged letter
            if (pointedHandTileIndex != -1)
            {
                // During the first move over the hand, the current target is -1, so room is made
                // from the nearest free slot instead.
                int finalDropHandTargetIndex = CurrentDropHandTargetIndex != -1 ? CurrentDropHandTargetIndex : GetClosestHandLettersHole(pointedHandTileIndex);

                IEnumerable<int> affectedLetterIndexes = BoardPage.HandLetters.MakeRoomAround(pointedHandTileIndex, finalDropHandTargetIndex);
                BoardPage.UpdateHandUi(affectedLetterIndexes);

                // makes sure the currently dragged tile stays the same regardless of hand changes
                BasePickedHandTileIndex = pointedHandTileIndex;
            }

            CurrentDropHandTargetIndex = pointedHandTileIndex;
            CurrentDropBoardSquareTarget = pointedBoardSquare;
        }

        /// <summary>
        /// Searches outward from tileIndex, right before left at each distance, for an empty hand
        /// slot. At least one slot is expected to be free while a letter is held.
        /// </summary>
        private static int GetClosestHandLettersHole(int tileIndex)
        {
            // This is the greatest distance to either end of the hand, so every slot gets checked.
            int maxOffsetToEval = Math.Max(BoardPage.StoredPulledLettersNumber - tileIndex - 1, tileIndex);

            for (int i = 0; i <= maxOffsetToEval; i++)
            {
                int rightIndex = tileIndex + i;
                int leftIndex = tileIndex - i;

                // checks if dragged over tile is in the hand bounds to avoid crashes
                if (rightIndex < BoardPage.StoredPulledLettersNumber)
                {
                    // checks if there isn't a letter at the right offset to take this place
                    if (BoardPage.HandLetters.GetLetterAt(rightIndex) == null)
                    {
                        return rightIndex;
                    }
                }

                // check if the left target is in the hand before trying to see if a letter occupies the spot
                if (leftIndex >= 0)
                {
                    // checks that there isn't a letter at the left offset to take this place
                    if (BoardPage.HandLetters.GetLetterAt(leftIndex) == null)
                    {
                        return leftIndex;
                    }
                }
            }

            // This point is only reached if the hand has no empty slot.
            AssertTool.ShouldNotBeCalled();
            return -1;
        }

        /// <summary>
        /// Outside a running round or the pause between rounds, the drag is dropped without placing
        /// the letter.
        /// </summary>
        public void EndDrag()
        {
            // letters are only dropped while a round is running or between two rounds
            if (BoardPage.TrainingManager.IsRoundRunning || BoardPage.TrainingManager.IsBetweenTwoRounds)
            {
                if (CurrentlyDraggedLetter != null && (CurrentDropHandTargetIndex != -1 || CurrentDropBoardSquareTarget != null))
                {
                    // if dropping in hand
                    if (CurrentDropHandTargetIndex != -1)
                    {
                        DropLetterOnHand(CurrentDropHandTargetIndex);
                    }
                    else
                    {
                        DropLetterOnBoard(CurrentDropBoardSquareTarget);
                    }

                    ResetDragVars();
                    // Forces a redraw so the tile disappears.
                    HasBeenDrawn = false;
                }
            }
            else
            {
                ResetDragVars();
                HasBeenDrawn = false;
            }
        }

        /// <summary>
        /// Does nothing for -1 or an occupied slot. A joker goes back into the hand as a blank, not
        /// as its chosen letter.
        /// </summary>
        private void DropLetterOnHand(int handTileIndex)
        {
            if (handTileIndex != -1)
            {
                // checks if the letter hasn't already been overwritten (for example if it is dropped on top of another one)
                if (BoardPage.HandLetters.GetLetterAt(handTileIndex) == null)
                {
                    // if it is still null then it was successfully dropped
                    // the hand list is updated
                    BoardPage.HandLetters.ReplaceLetterAt(handTileIndex, CurrentlyDraggedLetter.second ? ' ' : CurrentlyDraggedLetter.first);

                    BoardPage.UpdateHandUi();
                }
            }
        }

        /// <summary>
        /// When a drop is refused, the letter goes to BasePickedHandTileIndex. For a tile taken
        /// from the board, that index is -1, so DropLetterOnHand ignores it.
        /// </summary>
        private void DropLetterOnBoard(Square boardSquare)
        {
            // prevent the player from dropping a letter on the board if it is not allowed
            if (!BoardPage.CanDropLetterOnBoard())
            {
                DropLetterOnHand(BasePickedHandTileIndex);
                BoardPage.DisplayTileDroppedOnBoardDialog();
                return;
            }

            // prevent the letter from being entered on the board if it isn't allowed
            if (!BoardPage.TryEnterOnlineModeWord())
            {
                DropLetterOnHand(BasePickedHandTileIndex);
                return;
            }

            if (boardSquare != null)
            {
                // If the target already holds a letter the player placed, that letter is moved to
                // the origin square or sent back to the hand, which frees the target.
                if (BoardPage.Board.GetBoardLetter(boardSquare).IsUserAdded)
                {
                    // if the letter comes from the board then it is directly replaced to avoid the letter duplication glitch
                    if (WasPickedFromBoard)
                    {
                        BoardPage.DropLetterOnBoard(BoardPage.Board.GetBoardLetter(boardSquare).Letter, BoardPage.Board.GetBoardLetter(boardSquare).IsJoker, BasePickedBoardSquare);
                        BoardPage.Board.RemoveTile(boardSquare);
                    }
                    else
                    {
                        BoardPage.TakeBackLetter(boardSquare, true);
                    }
                }

                // if the letter drop failed then it returns to where it was picked
                if (!BoardPage.Board.IsFree(boardSquare))
                {
                    AssertTool.AssertIsTrue(WasPickedFromBoard || WasPickedFromHand);

                    if (WasPickedFromBoard)
                    {
                        // Recursion ends because the origin square was freed when the letter was
                        // picked up.
                        DropLetterOnBoard(BasePickedBoardSquare);
                    }
                    else if (WasPickedFromHand)
                    {
                        DropLetterOnHand(BasePickedHandTileIndex);
                    }
                }
                // if the letter is successfully dropped then it is added on the board
                else
                {
                    BoardPage.DropLetterOnBoard(CurrentlyDraggedLetter.first, CurrentlyDraggedLetter.second, boardSquare);

                    // automatically selects the letter if it was picked from or dropped after being picked out of the board (if it is in in the time frame) or dropped from the board
                    bool isPressTap = PickedLetterFromBoardTime != 0 && TimeUtils.CurrentTickTimeMillis() - (PickedLetterFromBoardTime + MAX_TILE_CLICK_DETECT_TIME_MS) < 0;
                    bool isTapAJoker = CurrentlyDraggedLetter.second;
                    // Captured before ResetDragVars runs in EndDrag, although the branches below
                    // use it right away.
                    bool wasPickedFromHand = WasPickedFromHand;

                    // shows the as letter chooser dialog if the letter is a joker and was it directly dropped from the hand or tapped from the board
                    if ((isPressTap && isTapAJoker) || (wasPickedFromHand && isTapAJoker))
                    {
                        BoardPage.ChooseJokerLetterFromDrag(boardSquare);
                    }
                    // if the letter is simply tapped out from the board then it is selected for the user to be praised for his skillz
                    else if (isPressTap)
                    {
                        BoardPage.BoardCaseClicked(new SquareMove(boardSquare, DirectionHelper.Direction.HORIZONTAL), BoardTileFingerAction.VALID, true);
                    }
                }
            }
        }

        /// <summary>
        /// Reset drag progress vars
        /// </summary>
        private void ResetDragVars()
        {
            CurrentDropHandTargetIndex = -1;
            CurrentlyDraggedLetter = null;
            CurrentDropBoardSquareTarget = null;
            BasePickedBoardSquare = null;
            BasePickedHandTileIndex = -1;
        }

        /// <summary>
        /// The HasBeenDrawn flag skips repeated draws until a drag starts, moves or ends.
        /// </summary>
        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            if (HasBeenDrawn)
            {
                return;
            }

            base.Draw(canvas, baseWidth, baseHeight);

            // does not draw on invalid sized canvas
            if (IsDragging && baseWidth > 0 && baseHeight > 0)
            {
                // get necessary dimensions for drawing
                double tileSide = TileSide();
                double radius = tileSide / 15f;
                // On desktop the tile is drawn at the view origin. On mobile it is offset by
                // MobileTilePosition.
                double xPos = PlatformTool.IsMobile ? MobileTilePosition.X : 0f; // shouldn't depend on the user finger position
                double yPos = PlatformTool.IsMobile ? MobileTilePosition.Y : 0; // shouldn't depend on the user finger position

                // draws the tile background
                canvas.DrawRoundRect(xPos, yPos, tileSide, tileSide, radius, PlatformTool.IsDesktop ? 1.0 : 0.0, SKColors.Black, GetLetterTileColor.ToSKColor());

                // gets the letter and how to draw the score
                char letter = TileLetter != ' ' || PlatformTool.IsMobile ? TileLetter : '?';
                bool isScoreEmpty = TileScore.Equals(" ");

                if (letter != ' ')
                {
                    // gets the letter position from the base constant in the current view
                    SKPoint letterPos = BaseTileDrawing.GetStaticLetterPosition(letter, LetterFontSize, BaseTileDrawing.GetStaticBaseLetterLeftPosition(tileSide), BaseTileDrawing.GetStaticBaseLetterTopPosition(tileSide));
                    SKPoint letterFinalPos = new SKPoint(letterPos.X + MobileTilePosition.X, letterPos.Y + MobileTilePosition.Y); // takes a consideration the user finger position on the hand

                    // draws the letter
                    canvas.DrawText(letter.ToString(), letterFinalPos, LetterFontSize, isScoreEmpty ? jokerTileTextColor.ToSKColor() : SKColors.Black, TextTool.GetFont(true, false));

                    // draws the score if needed
                    if (!isScoreEmpty)
                    {
                        // gets the score position from the base constant in the current view
                        SKPoint scorePos = BaseTileDrawing.GetScorePosition(TileScore, ScoreFontSize, tileSide);
                        SKPoint scoreFinalPos = new SKPoint(scorePos.X + MobileTilePosition.X, scorePos.Y + MobileTilePosition.Y); // takes a consideration the user finger position on the hand

                        // draws the score
                        canvas.DrawText(TileScore, scoreFinalPos, ScoreFontSize, SKColors.Black, TextTool.GetFont(false, false));
                    }
                }
            }

            HasBeenDrawn = true;
        }

        /// <summary>
        /// Centres the tile on the pointer. For example, a base of (100, 400), a pointer of (12,
        /// 30) and a side of 40 give (92, 410).
        /// </summary>
        private SKPoint GetViewPosition(double pointedX, double pointedY)
        {
            double tileSide = TileSide();

            double x = (float)(BaseTilePosition.X + pointedX - tileSide * 0.5);
            double y = (float)(BaseTilePosition.Y + pointedY - tileSide * 0.5);

            return new SKPoint((float)x, (float)y);
        }

        public void UpdatePosition(SKPoint viewPosition)
        {
            MobileTilePosition = viewPosition;
            HasBeenDrawn = false;
        }
    }
}
