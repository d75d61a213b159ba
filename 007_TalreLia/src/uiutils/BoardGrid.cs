/*
 * Builds a square grid of tile views, one cell per board square. Subclasses create the cells
 * through InstantiateTile and refresh them through UpdateTile, while this class turns raw pointer
 * events on the whole grid into board clicks. Init must run first: it sizes the rows and columns,
 * fills Children in row-major order and wires the Down, Panning and Up handlers, which share the
 * IsClicking flag with OnClickDown and OnClickUp. UpdateUi later resizes rows, columns and tiles
 * only when the tile side has changed. The coordinate helpers map a point to a square by dividing
 * the board side evenly.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using CALVINEX.Gestures;
using Microsoft.Maui.Controls;

namespace TalreLia.uiutils;

/**
 * Generic class that provides the grid tools for each tile move.
 * Grid definition is done here (creation of rows and columns definition, horizontal and vertical spacing...)
 */
public abstract class BoardGrid : CALVINEX.Gestures.Grid
{
    protected abstract void UpdateTile(View tile);
    protected abstract View InstantiateTile(BoardPage boardPage, int lineIndex, int colIndex, Color? tileTextColor = null);

    /// <summary>
    /// Resolves the current page on each access and is null when another page is shown, which
    /// UpdateUi checks before touching the layout.
    /// </summary>
    private static BoardPage BoardPage => PlatformDependant.CurrentPage as BoardPage;
    
    /// <summary>
    /// Tile side last applied to the row and column definitions; UpdateUi compares against it to
    /// skip resizes that change nothing.
    /// </summary>
    private double LastUsedTileSide { get; set; }

    public void Init(BoardPage page)
    {
        UpdateSpacing();
        LastUsedTileSide = LayoutTool.GetBoardTileSide();
        
        // Clearing first lets Init run again on the same grid without piling up definitions or
        // tiles.
        RowDefinitions.Clear();
        ColumnDefinitions.Clear();
        Children.Clear();
        
        // One loop adds both rows and columns: the board is square.
        for(var i=0; i<utils.Constants.BOARD_SIDE_TILES_NUMBER; i++) {
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(LastUsedTileSide) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(LastUsedTileSide) });
        }

        for (int i = 0; i < utils.Constants.BOARD_SIDE_TILES_NUMBER; i++)
        {
            for (int j = 0; j < utils.Constants.BOARD_SIDE_TILES_NUMBER; j++)
            {
                var view = InstantiateTile(page, i, j, BoardPage.GetForcedSquareTileColor(i, j));

                // Added with column j and row i while i is the outer loop, so Children index i * N
                // + j is line i, column j, the layout that GetTileAt and UpdateUi read back.
                this.Add(view, j, i);
            }
        }
        
        InitBoardClickDetection();
    }

    /// <summary>
    /// Set on a click down that the board page accepted; move and up events are forwarded to the
    /// tile view only while it is true.
    /// </summary>
    private bool IsClicking { get; set; }
    
    private void InitBoardClickDetection() {
        // Uses only the first touch and flags a right-button press so the page can tell the two
        // kinds of click apart.
        this.Down+= (sender, args) => {
            var x = args.Touches[0].X;
            var y = args.Touches[0].Y;
            
            OnClickDown(x, y, args.Sources[0] == TouchSource.Right);
        };

        this.Panning += (sender, args) => {
            if (IsClicking) {
                var boardWidth = Width;
                var boardHeight = Height;
                var x = args.Touches[0].X;
                var y = args.Touches[0].Y;

                // On desktop, leaving the grid bounds cancels the current word and clears
                // IsClicking, so later moves and the release are ignored until the next accepted
                // click down.
                if (PlatformTool.IsDesktop) {
                    if (x < 0 || y < 0 || x > boardWidth || y > boardHeight) {
                        BoardPage.TouchableBoardTileView.OnTouch(x, y, TouchableTileView.TouchAction.CANCEL);        // stops propagation of events to tile
                        IsClicking = false;
                        return;
                    }
                    BoardPage.TouchableBoardTileView.OnDesktopClickMove((float)x, (float)y);
                } else {
                    BoardPage.TouchableBoardTileView.OnTouch(x, y, TouchableTileView.TouchAction.MOVE);
                }
            }
        };

        this.Up += (sender, args) => {
            var x = args.Touches[0].X;
            var y = args.Touches[0].Y;
            // Touch input and non-right buttons end as a horizontal word; a right release either
            // ends a vertical word when that option is on, or cancels the word and hands the click
            // to the page.
            if (PlatformTool.IsMobile || args.Sources[0] != TouchSource.Right) {
                OnClickUp(x, y, true);
            } else {
                if (BoardPage.IsRightClickForVerticalWordEnabled) {
                    OnClickUp(x, y, false);
                } else {
                    BoardPage.TouchableBoardTileView.OnTouch((float)x, (float)y, TouchableTileView.TouchAction.CANCEL);       // cancel current word
                    BoardPage.OnBoardRightClick();
                }
            }
        };

        // On macOS the right button arrives as a secondary tap, which replays a full down-then-up
        // sequence at the tap position; existing recognizers are cleared so only this one remains.
        if(PlatformTool.IsMacOs) {
            var rightClickGestureRecognizer = new TapGestureRecognizer
            {
                Buttons = ButtonsMask.Secondary
            };
            rightClickGestureRecognizer.Tapped += (s, e) =>
            {
                var position = e.GetPosition(this);

                OnClickDown(position!.Value.X, position.Value.Y, true);
                if(BoardPage.IsRightClickForVerticalWordEnabled) 
                    OnClickUp(e, false);
                else
                {
                    BoardPage.TouchableBoardTileView.OnTouch((float)position.Value.X, (float)position.Value.Y, TouchableTileView.TouchAction.CANCEL);    // cancel current word
                    BoardPage.OnBoardRightClick();
                }
            };

            GestureRecognizers.Clear();
            GestureRecognizers.Add(rightClickGestureRecognizer);
        }
    }

    private void OnClickDown(double xInView, double yInView, bool isRightClick) {
        // The page decides whether the press starts a board interaction, and its answer becomes
        // IsClicking.
        IsClicking = BoardPage.OnBoardClickDown(xInView, yInView, isRightClick);
    }
    
    private void OnClickUp(TappedEventArgs e, bool isLeftClick) {
        var position = e.GetPosition(this);
        OnClickUp((float)position!.Value.X, (float)position.Value.Y, isLeftClick);
    }

    /// <summary>
    /// The direction passed to the tile view follows the button: left gives HORIZONTAL, right gives
    /// VERTICAL. While the game is paused nothing is sent and IsClicking keeps its value.
    /// </summary>
    private void OnClickUp(double xInView, double yInView, bool isLeftClick) {
        if (IsClicking && !BoardPage.IsGameInPause) {      // IsClicking allows to detect click down on whole Board layout
            // stops propagation of events to tile (useful on desktop OS)
            BoardPage.TouchableBoardTileView.OnTouch(xInView, yInView, TouchableTileView.TouchAction.UP, isLeftClick ? DirectionHelper.Direction.HORIZONTAL : DirectionHelper.Direction.VERTICAL);
            IsClicking = false;
        }
    }

    public void UpdateUi(bool updateSpacing = false) {
        if (updateSpacing)
        {
            UpdateSpacing();
        }

        if (BoardPage != null)      // check if board page is displayed
        {
            var boardTileSide = LayoutTool.GetBoardTileSide();
            // The 0.01 tolerance avoids rebuilding every row and tile for rounding noise between
            // layout passes.
            if (Math.Abs(boardTileSide - LastUsedTileSide) > 0.01)
            {
                LastUsedTileSide = boardTileSide;
                for (var i = 0; i < utils.Constants.BOARD_SIDE_TILES_NUMBER; i++)
                {
                    RowDefinitions[i].Height = new GridLength(boardTileSide);
                    ColumnDefinitions[i].Width = new GridLength(boardTileSide);
        
                    for (var j = 0; j < 15; j++)
                    {
                        // Same row-major index that Init produced, so child i * N + j is line i,
                        // column j.
                        var child = (View)Children[i * utils.Constants.BOARD_SIDE_TILES_NUMBER + j];
                        UpdateTile(child);
                    }
                }
            }            
        }
    }

    private void UpdateSpacing() {
        ColumnSpacing = RowSpacing = LayoutTool.BoardGridViewColumnSpacing;
    }

    public View GetTileAt(int lineIndex, int colIndex) {
        return (View)Children[lineIndex * utils.Constants.BOARD_SIDE_TILES_NUMBER + colIndex];
    }
    
    private View GetTileAt(Square square) {
        return (View)Children[square.LineIndex * utils.Constants.BOARD_SIDE_TILES_NUMBER + square.ColIndex];
    }

    public View GetTileAtCoords(double x, double y) {
        var square = GetSquareAtCoords(x, y);
        
        // Points past the right or bottom edge give an index of N or more and return null instead
        // of a tile.
        if (square.LineIndex >= utils.Constants.BOARD_SIDE_TILES_NUMBER || square.ColIndex >= utils.Constants.BOARD_SIDE_TILES_NUMBER)
        {
            return null;
        }
        
        return GetTileAt(square);
    }

    public static Square GetSquareAtCoords(double x, double y) {
        var boardSide = LayoutTool.GetBoardSide();
        var lineIndex = (int) (y * utils.Constants.BOARD_SIDE_TILES_NUMBER / boardSide);
        var colIndex = (int) (x * utils.Constants.BOARD_SIDE_TILES_NUMBER / boardSide);

        return new Square(lineIndex, colIndex);
    }
}
