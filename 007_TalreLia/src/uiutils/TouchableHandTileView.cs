/*
 * Handles touches on the hand's letter tiles. Depending on the platform and whether a word is
 * being entered, a touch either starts a letter drag or selects a run of hand tiles to insert from
 * the word's current board square. Sliding sideways within the tile row extends the selection left
 * or right, highlighting the hand tiles and the matching free board squares. On release,
 * FinishInsertLetters either opens or updates ChooseJokerLetterDialog while blank tiles still lack
 * a chosen letter, or adds the letters through BoardPage.TryAddLetter. The selected indices and
 * chosen joker letters are shared across these calls and emptied by ClearInsertLettersLists.
 */
using System;
using System.Collections.Generic;
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils.tilelayout;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using SkiaSharp;

namespace TalreLia.uiutils
{
    public class TouchableHandTileView : TouchableTileView
    {
        private static BoardPage BoardPage => (BoardPage)PlatformDependant.CurrentPage;
        private static TrainingManager TrainingManager => BoardPage.TrainingManager;
        private static HandLetters HandLetters => BoardPage.HandLetters;

        private static Grid HandLettersLayout => BoardPage.HandLettersLayout;

        /// <summary>
        /// Joker letters chosen so far for the current insertion. FinishInsertLetters compares
        /// their count with the number of blank tiles selected.
        /// </summary>
        private readonly CustomList<char> jokerLettersToInsert = new CustomList<char>();
        /// <summary>
        /// Hand indices selected for insertion, in selection order, starting with the touched tile.
        /// A leftward selection holds them in descending order.
        /// </summary>
        private readonly CustomList<int> tilesToInsertIndices = new CustomList<int>();

        /// <summary>
        /// -1 means no touch is in progress, and OnTouchHandReferential then ignores events.
        /// </summary>
        private int baseTouchedTileIndex = -1;
        /// <summary>
        /// Direction of the last MOVE selection. SetStoredTilesUntouched walks back the same way.
        /// </summary>
        private bool selectingLettersTowardsRight = true;

        /// <summary>
        /// Empty hand slots, where the letter is null, are ignored. On desktop, or when no word is
        /// being entered, the touch may start a drag. Otherwise a fresh selection starts with just
        /// this tile, and the current board square is highlighted if valid.
        /// </summary>
        public void InitTouch(HighlightableHandTileLayout highlightableHandTileLayout, double x, double y)
        {
            baseTouchedTileIndex = BoardPage.GetIndexOfHandTile(highlightableHandTileLayout);
            AssertTool.AssertIsTrue(baseTouchedTileIndex >= 0);

            char? letter = HandLetters.GetLetterAt(baseTouchedTileIndex);
            if (letter != null)
            {
                if (PlatformTool.IsDesktop || !TrainingManager.IsEnteringWord)
                {
                    if (BoardPage.CanDragLetter())
                    {
                        SKPoint pos = GetAbsolutePosition(highlightableHandTileLayout);
                        BoardPage.DragHoverLayout.TryInitDragFromHand(baseTouchedTileIndex, pos, x, y,
                                                                       letter.Value);
                    }
                }
                else
                {
                    ClearInsertLettersLists();
                    highlightableHandTileLayout.SetTouched();
                    tilesToInsertIndices.Add(baseTouchedTileIndex);

                    if (TrainingManager.CurrentSquare.IsValid)
                    {
                        BoardPage.BoardLettersGrid.SetTouched(TrainingManager.CurrentSquare, true);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the hand's position on the page to the tile's layout position, giving page
        /// coordinates for the drag start.
        /// </summary>
        private static SKPoint GetAbsolutePosition(HighlightableHandTileLayout highlightableHandTileLayout)
        {
            double x = highlightableHandTileLayout.X + BoardPage.HandXPosition;
            double y = highlightableHandTileLayout.Y + BoardPage.HandYPosition;
            return new SKPoint((float)x, (float)y);
        }

        public void OnTouchHandReferential(double x, double y, TouchAction touchAction)
        {
            if (baseTouchedTileIndex >= 0)
            {
                // Tile i starts at i times the tile width, so x becomes relative to the touched
                // tile. For example, with width 50 and index 2, x=130 becomes 30.
                double x2 = x - baseTouchedTileIndex * LayoutTool.GetHandTileWidth();
                OnTouch(x2, y, touchAction);
            }
        }
        private void OnTouch(double x, double y, TouchAction touchAction)
        {
            // Any exception raised while handling an event is logged and swallowed, so it does not
            // escape the touch handler.
            try
            {
                if (BoardPage.DragHoverLayout.IsDragging)
                {
                    if (touchAction == TouchAction.MOVE)
                    {
                        BoardPage.DragHoverLayout.UpdateDrag(x, y);
                    }
                    else if (touchAction == TouchAction.UP || touchAction == TouchAction.CANCEL)
                    {
                        BoardPage.DragHoverLayout.EndDrag();
                        baseTouchedTileIndex = -1;
                    }
                }
                else
                {
                    AssertTool.AssertIsTrue(baseTouchedTileIndex >= 0);
                    char? letter = HandLetters.GetLetterAt(baseTouchedTileIndex);

                    if (letter != null)
                    {
                        if (touchAction == TouchAction.MOVE)
                        {
                            // Each MOVE rebuilds the selection from scratch: it first undoes the
                            // previous highlights, then reselects starting from the touched tile.
                            if (TrainingManager.IsEnteringWord && TrainingManager.CurrentSquare != null)
                            {
                                SquareMove wordSquare = new SquareMove(TrainingManager.CurrentSquare);

                                //set all previously touch as cancelled (in case of direction changes)
                                foreach (int tileToInsertIndex in tilesToInsertIndices)
                                {
                                    if (tileToInsertIndex >= 0 && tileToInsertIndex < HandLettersLayout.Children.Count)
                                    {
                                        ((HighlightableHandTileLayout)HandLettersLayout.Children[tileToInsertIndex]).
                                            SetUntouched();
                                    }

                                    // Walks the board squares in step with the old selection,
                                    // clearing each square's touched state and skipping occupied
                                    // squares.
                                    if (wordSquare.IsValid)
                                    {
                                        BoardPage.BoardLettersGrid.SetTouched(wordSquare, false);
                                        do
                                        {
                                            wordSquare.GoNext();
                                        } while (wordSquare.IsValid && !BoardPage.Board.IsFree(wordSquare));
                                    }
                                }

                                //set current square in selected state (in case of direction change)
                                if (TrainingManager.CurrentSquare.IsValid)
                                {
                                    BoardPage.BoardLettersGrid.SetSelected(TrainingManager.CurrentSquare, true);
                                }

                                tilesToInsertIndices.Clear();

                                double handTileSide = LayoutTool.GetHandTileWidth();
                                // The selection is rebuilt only while the finger stays within the
                                // tile row's height. Outside it, the list was just cleared, so the
                                // selection ends up empty.
                                if (y >= 0 && y < handTileSide)
                                {
                                    // The offset from the tile's centre sets direction and count,
                                    // where count = round(|offset|/width) + 1, negative for
                                    // leftward. For example, with width 50, x=110 gives offset 85
                                    // and round(1.7)+1 = 3 tiles to the right; x=10 gives -15 and
                                    // a count of -1, which selects only the touched tile.
                                    double offset = x - handTileSide*0.5;
                                    selectingLettersTowardsRight = offset > 0;

                                    int numberOfLettersToPull =
                                        (int) ((selectingLettersTowardsRight
                                              ? 1
                                              : -1)*
                                             (Math.Round(Math.Abs(offset)/handTileSide) +1));
                                    wordSquare = new SquareMove(TrainingManager.CurrentSquare);
                                    if (selectingLettersTowardsRight)
                                    {
                                        // Capped at StoredPulledLettersNumber. The loop stops
                                        // early when UpdateTouchedTile reports no free board
                                        // square is left.
                                        for (int i = baseTouchedTileIndex; i <
                                                                           Math.Min(
                                                                               baseTouchedTileIndex +
                                                                               numberOfLettersToPull,
                                                                               BoardPage.
                                                                                   StoredPulledLettersNumber);
                                             i++)
                                        {
                                            if (!UpdateTouchedTile(i, wordSquare, true))
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The loop runs down to index 0 at most and stops early
                                        // when the board runs out of free squares.
                                        for (int i = baseTouchedTileIndex; i > Math.Max(baseTouchedTileIndex + numberOfLettersToPull, -1); i--)
                                        {
                                            if (!UpdateTouchedTile(i, wordSquare, true))
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (touchAction == TouchAction.UP || touchAction == TouchAction.CANCEL)
                        {
                            // On UP or CANCEL, insertion is finished only if the release is within
                            // the row height. This bound is inclusive, unlike the MOVE check. Null
                            // means no joker letter is supplied.
                            if (TrainingManager.IsEnteringWord && TrainingManager.CurrentSquare != null &&
                                y >= 0 && y <= LayoutTool.GetHandTileWidth())
                            {
                                letter = null;
                                FinishInsertLetters(letter);
                            }

                            // The touch ends whatever the outcome.
                            baseTouchedTileIndex = -1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log("OnTouch ERROR : " + ex);
            }
        }

        public void FinishInsertLetters(char? jokerLetter)
        {
            // More than one tile requires simplified entry. A single tile must also pass
            // BoardPage.CanAddLetter. An empty selection passes both checks and inserts nothing.
            bool eligibleForInsertion = tilesToInsertIndices.Count <= 1 || BoardPage.IsSimplifiedEntryEnabled;

            bool allInsertedFromSingleTile = eligibleForInsertion && (tilesToInsertIndices.Count != 1 ||
                                                                      BoardPage.CanAddLetter(
                                                                          tilesToInsertIndices[0]));
            bool doSetUnTouched = true;
            if (allInsertedFromSingleTile)
            {
                if (jokerLetter != null)
                {
                    jokerLettersToInsert.Add(jokerLetter.Value);
                }

                // Counts blank tiles in the selection. When there are more blanks than chosen
                // joker letters, the dialog is shown or updated and the selection is kept.
                int jokerNum = 0;
                foreach (int tileIndex in tilesToInsertIndices)
                {
                    char? letter = HandLetters.GetLetterAt(tileIndex);
                    AssertTool.AssertNotNull(letter);
                    if (LettersHelper.IsJoker(letter.Value))
                    {
                        jokerNum++;
                    }
                }

                ChooseJokerLetterDialog chooseJokerLetterDialog = BoardPage.CurrentJokerLetterDialog;
                if (jokerNum > jokerLettersToInsert.Count)
                {
                    // The dialog receives null instead of the word when the word is a single
                    // letter.
                    string insertingWord = GetFormattedInsertingWord(tilesToInsertIndices);
                    if (chooseJokerLetterDialog == null)
                    {
                        chooseJokerLetterDialog = ChooseJokerLetterDialog.NewInstance(
                            BoardPage, this, insertingWord.Length == 1 ? null : insertingWord);
                        BoardPage.ShowDialog(chooseJokerLetterDialog);
                    }
                    else
                    {
                        chooseJokerLetterDialog.Update(insertingWord.Length == 1 ? null : insertingWord);
                    }

                    BoardPage.ShowToast("Choisissez le " + (jokerNum > 1
                                                               ? jokerLettersToInsert.IsEmpty ? "premier " : "second "
                                                               : "") + "joker", false, false, false);
                    // Keeps the hand and board highlights so the selection survives while the
                    // dialog is open.
                    doSetUnTouched = false;
                }
                else
                {
                    //la case vertes est devenue pour ses utilisateurs un outil incontournable : 
                    //ici lorsqu'on insere des lettres, on indique que le lien qu'on affiche en cas de saisie manuelle n'aura pas besoin d'etre affiche
                    if (tilesToInsertIndices.Count > 1 && tilesToInsertIndices.Count >= 4)
                    {
                        PreferencesHelper.StoreBooleanInPrefs(
                            ExplanationDialogHelper.GetKey(ExplanationDialogType.
                                                                INSERT_CONTIGUOUS_LETTERS_DIALOG), true);
                    }

                    // Tiles are added in selection order. Each call receives the shared joker
                    // letters list, and each tile is unhighlighted afterwards.
                    foreach (int index in tilesToInsertIndices)
                    {
                        BoardPage.TryAddLetter(index, jokerLettersToInsert);
                        ((HighlightableHandTileLayout)HandLettersLayout.Children[index]).SetUntouched();
                    }
                    ClearInsertLettersLists();

                    // Closes any open joker dialog once insertion completes.
                    chooseJokerLetterDialog?.Dismiss(null);
                }
            }
            else
            {
                // A rejected selection shows a warning only when several tiles were chosen without
                // simplified entry. Its highlights and lists are then cleared.
                if (!eligibleForInsertion)
                {
                    BoardPage.ShowToast("Activez la saisie simplifiée pour insérer plusieurs lettres d'un coup", false,
                                       false, false);
                }

                foreach (int index in tilesToInsertIndices)
                {
                    ((HighlightableHandTileLayout)HandLettersLayout.Children[index]).SetUntouched();
                }

                ClearInsertLettersLists();
            }

            // Clears the touched state of board tiles from StartSquare onward, calling GoNext
            // until the square is invalid. This covers more than just the selected squares.
            if (doSetUnTouched)
            {
                //unselect the word tiles
                SquareMove finalPosition = new SquareMove(TrainingManager.StartSquare);
                do
                {
                    ((BoardTileForegroundLayout) BoardPage.BoardLettersGrid.GetTileAt(finalPosition.LineIndex,
                                                                               finalPosition.ColIndex)).SetUntouched();
                    finalPosition.GoNext();
                } while (finalPosition.IsValid);
            }
        }

        /// <summary>
        /// Without a current square the lists are just cleared. Otherwise the selection is walked
        /// again from its first tile, in the last selection direction, with add=false.
        /// </summary>
        private void ResetTouchedTiles()
        {
            if (TrainingManager.CurrentSquare != null && !tilesToInsertIndices.IsEmpty)
            {
                SetStoredTilesUntouched(
                    tilesToInsertIndices[0],
                    new SquareMove(TrainingManager.CurrentSquare));
            }

            ClearInsertLettersLists();
        }

        /// <summary>
        /// This walk is not capped by the selection size; it runs until no free board square is
        /// left. UpdateTouchedTile leaves unselected tiles alone but still advances the board
        /// square for them.
        /// </summary>
        private void SetStoredTilesUntouched(int tileIndex, SquareMove wordSquare)
        {
            if (selectingLettersTowardsRight)
            {
                for (int i = tileIndex; i < BoardPage.StoredPulledLettersNumber; i++)
                {
                    if (!UpdateTouchedTile(i, wordSquare, false))
                    {
                        break;
                    }
                }
            }
            else
            {
                for (int i = tileIndex; i >= 0; i--)
                {
                    if (!UpdateTouchedTile(i, wordSquare, false))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ends any drag, cancels the board finger action, undoes the hand selection and closes the
        /// joker dialog, in that order.
        /// </summary>
        public void CancelCurrentWordInsertionAction()
        {
            BoardPage.DragHoverLayout.EndDrag();
            BoardPage.TryCancelFingerAction();
            ResetTouchedTiles();
            BoardPage.CurrentJokerLetterDialog?.Dismiss(null);
        }

        /// <summary>
        /// Drops the selection. The board is then refreshed from the current square only if letters
        /// remain in the hand and the square is valid.
        /// </summary>
        public void ChooseJokerDialogDismissed()
        {
            ResetTouchedTiles();
            if (HandLetters.LettersNumber > 0 && TrainingManager.CurrentSquare != null
                                                     && TrainingManager.CurrentSquare.IsValid)
            {
                BoardPage.UpdateBoardUi(TrainingManager.CurrentSquare);
            }
        }

        private void ClearInsertLettersLists()
        {
            tilesToInsertIndices.Clear();
            jokerLettersToInsert.Clear();
        }

        /// <summary>
        /// Selects or deselects a tile only when its membership differs from add, and sets the
        /// board square's touched state to match. It then advances the caller's wordSquare in place
        /// to the next free square. It returns false when the board ends, which stops the caller's
        /// loop. An empty hand slot returns true and does not advance the square.
        /// </summary>
        private bool UpdateTouchedTile(int tileIndex, SquareMove wordSquare, bool add)
        {
            if (HandLetters.GetLetterAt(tileIndex) != null)
            {
                if (add && !tilesToInsertIndices.Contains(tileIndex) || !add && tilesToInsertIndices.Contains(tileIndex))
                {
                    HighlightableHandTileLayout tile =
                        (HighlightableHandTileLayout) HandLettersLayout.Children[tileIndex];
                    if (add)
                    {
                        tile.SetTouched();
                        tilesToInsertIndices.Add(tileIndex);
                    }
                    else
                    {
                        tile.SetUntouched();
                        tilesToInsertIndices.Remove(tileIndex);
                    }

                    BoardPage.BoardLettersGrid.SetTouched(wordSquare, add);
                }
                
                do
                {
                    wordSquare.GoNext();
                } while (wordSquare.IsValid && !BoardPage.Board.IsFree(wordSquare));

                return wordSquare.IsValid;
            }

            return true;
        }

        /// <summary>
        /// Builds the word shown in the joker dialog. If a word is already in progress, its scored
        /// text is the prefix and the walk starts at the current square; otherwise the walk starts
        /// at the word's real start. For example, with an occupied "A" between free squares and a
        /// selection of T and a blank with no joker chosen, the result is "TA?".
        /// </summary>
        private string GetFormattedInsertingWord(IReadOnlyList<int> tilesToInsertIndices)
        {
            string word = "";

            //if it is a word insertion we need to use existing letters
            SquareMove boardSquare;
            if (TrainingManager.CurrentWord != null)
            {
                SquareMove start = BoardPage.Board.GetWordRealStartSquare(
                    TrainingManager.StartSquare);
                word = PointTools.ComputeScore(BoardPage.Board, start, new List<string>(),
                                               BoardPage.StoredGameSettings, BoardPage.StoredOdsNum).Word;
                boardSquare = new SquareMove(TrainingManager.CurrentSquare);
            }
            else
            {
                SquareMove touched = new SquareMove(TrainingManager.CurrentSquare);
                boardSquare = BoardPage.Board.GetWordRealStartSquare(touched);
            }

            // Free squares take the next selected hand letter. A blank shows the first chosen
            // joker letter once and "?" after that. Occupied squares show the board letter. The
            // walk continues until every selected tile is placed, then includes any trailing
            // occupied squares.
            int insertedLettersNumber = 0;
            bool jokerLetterAdded = false;
            do
            {
                AssertTool.AssertIsTrue(boardSquare.IsValid);
                if (BoardPage.Board.IsFree(boardSquare))
                {
                    char? letter = HandLetters.GetLetterAt(tilesToInsertIndices[insertedLettersNumber]);
                    AssertTool.AssertNotNull(letter);

                    if (letter == ' ')
                    {
                        if (!jokerLetterAdded && !jokerLettersToInsert.IsEmpty)
                        {
                            word += jokerLettersToInsert[0];
                            jokerLetterAdded = true;
                        }
                        else
                        {
                            word += "?";
                        }
                    }
                    else
                    {
                        word += letter;
                    }

                    insertedLettersNumber++;
                }
                else
                {
                    word += BoardPage.Board.GetBoardLetter(boardSquare);
                }

                boardSquare.GoNext();
            } while (insertedLettersNumber < tilesToInsertIndices.Count || (boardSquare.IsValid &&
                                                                           !BoardPage.Board.IsFree(boardSquare)));

            return word;
        }
    }
}
