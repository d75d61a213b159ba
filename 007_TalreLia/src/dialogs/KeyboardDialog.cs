/*
 * Builds a letter keyboard inside a dialog: a grid of square tiles for A to Z, an optional joker
 * tile and an optional tile showing how many letters are still in the pool, all fed from
 * BoardPage.GetStillLetters(). Init builds the grid's rows, columns and tiles once.
 * OnConfigurationChanged runs the same path with isFirstTime false, which resizes and refreshes
 * the existing children instead of adding new ones. The keyboard width comes from
 * ComputeVariableItemWidth, which fits the screen, and the tile side is derived from that width.
 * Subclasses supply the grid, the tile views and the per-tile update.
 */
using TalreLia.pages;
using TalreLia.uiutils.tilelayout;
using TalreLia.utils;
using TalreLia.tools;
using TalreLia.uiutils.tilelayout;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract partial class KeyboardDialog : BaseDialog, IRowOrKeyboardDialog
{
    /// <summary>
    /// Grid is 6 columns by 5 rows, giving 30 cells: 26 letters, the joker and the pool-count tile
    /// fit with room to spare.
    /// </summary>
    protected const int KEYBOARD_DIALOG_COLUMNS_NUMBER = 6;
    private const int KEYBOARD_DIALOG_ROWS_NUMBER = 5;
    private const double KEYBOARD_DIALOG_TILES_SPACING = 5.0;

    /// <summary>
    /// Static and cast from BasePage, so the letter pool is only readable while the current page is
    /// a BoardPage.
    /// </summary>
    private static BoardPage BoardPage => (BoardPage)BasePage;
    protected virtual double AdditionalItemsFixedHeight => 0;
    protected virtual bool IsJokerTileIncluded => true;
    /// <summary>
    /// Read as (column, row), because InitStillOverallNumberTile passes first as the column and
    /// second as the row to Grid.Add. The default (5, 4) is the last cell of the last row.
    /// Returning null skips the tile.
    /// </summary>
    protected virtual Pair<int,int> StillOverallNumberTilePosition => new Pair<int, int>(5, 4);
    /// <summary>
    /// Height of the variable items per unit of keyboard width. At 25/30, the keyboard is checked
    /// as about 0.83 times as tall as it is wide.
    /// </summary>
    protected virtual double VariableItemsHeightRatio => 25.0 / 30.0;
    public double TileSide => GetKeyboardDialogTileSide(ComputeVariableItemWidth(VariableItemsHeightRatio,
        AdditionalItemsFixedHeight));

    /// <summary>
    /// Keyboard width plus the dialog's horizontal content padding. It is both the reported dialog
    /// width and the width applied in AdjustSize.
    /// </summary>
    private double ComputeWidth => ComputeVariableItemWidth(VariableItemsHeightRatio, AdditionalItemsFixedHeight)
                                   + LayoutTool.DialogContentPadding.HorizontalThickness;
    protected abstract Grid LettersKeyboardGrid { get; }

    #region constructors

    protected KeyboardDialog(string dialogId, bool addCrossToQuit = false,
        LeftOrRight displayToTheLeftOrRight = LeftOrRight.DEFAULT) : base(dialogId, addCrossToQuit,
        displayToTheLeftOrRight)
    {
        InitializeComponent();
    }

    #endregion

    #region init

    protected override void Init(BasePage basePage = null)
    {
        base.Init(basePage);
        // true here makes the grid definitions and tiles get created. Every later update only
        // reuses them.
        UpdateLayout(true);
    }

    /// <summary>
    /// needed to set the size of the dialog
    /// </summary>
    public override double GetDialogWidth => ComputeWidth;

    protected abstract IKeyboardTileLayout InstantiateKeyboardTile(char tileLetter);

    #region update size

    protected virtual void UpdateLayout(bool isFirstTime)
    {
        UpdateKeyboardLayout(isFirstTime);

    }

    /// <summary>
    /// Passing false assumes Init already built the grid, since the update then indexes existing
    /// row definitions and children.
    /// </summary>
    public override void OnConfigurationChanged()
    {
        base.OnConfigurationChanged();
        //got the need to do a full recalculation when resizing and rotate
        UpdateKeyboardLayout(false);
    }

    private void UpdateKeyboardLayout(bool isFirstTime)
    {
        double keyboardWidth = ComputeVariableItemWidth(VariableItemsHeightRatio, AdditionalItemsFixedHeight);
        LettersKeyboardGrid.WidthRequest = keyboardWidth;
        InitKeyboardLetters(isFirstTime, keyboardWidth);
    }

    #endregion

    private void InitKeyboardLetters(bool isFirstTime, double availableWidth)
    {
        var tileSide = GetKeyboardDialogTileSide( availableWidth);
        // putting the modification of the size of the children cells here
        LettersKeyboardGrid.ColumnSpacing = LettersKeyboardGrid.RowSpacing = KEYBOARD_DIALOG_TILES_SPACING;

        //set the size of the columns
        UpdateRowColumnSize(isFirstTime, tileSide);

        // One entry per letter still in the pool, repeats included. Per-letter counts and the
        // overall total are both taken from this list.
        var lettersPull = BoardPage.GetStillLetters();
        // now we need to add the letters into the keyboard grid
        InitKeyboardPureLetters(isFirstTime, lettersPull);
        InitAdditionalTiles(isFirstTime, lettersPull);
    }

    protected void InitKeyboardPureLetters(bool isFirstTime, List<char> lettersPull)
    {
        char currentLetter = 'A';
        int currentRow= 0, currentColumn = 0;

        for (; currentRow < KEYBOARD_DIALOG_ROWS_NUMBER; currentRow++)
        {
            currentColumn = 0;
            // Fills rows in order: A-F, G-L, M-R, S-X, then Y and Z in row 4. After Z,
            // currentLetter is past 'Z' and currentColumn is 2.
            for (; currentColumn < KEYBOARD_DIALOG_COLUMNS_NUMBER && currentLetter <= 'Z'; currentLetter++, currentColumn++)
            {
                InitKeyboardLetter(isFirstTime, currentLetter, currentRow, currentColumn, lettersPull);
            }

            // Breaking here keeps currentRow at 4 instead of letting the loop raise it to 5. The
            // joker therefore lands right after Z, at row 4, column 2.
            if (currentLetter >= 'Z')
            {
                break;
            }
        }

       

        // last letter = joker
        if (IsJokerTileIncluded)
        {
            // A space stands for the joker, so its count is the number of space entries in the
            // pool.
            InitKeyboardLetter(isFirstTime, ' ', currentRow, currentColumn, lettersPull);
        }
    }


    //this is just for the letter
    private void InitKeyboardLetter(bool isFirstTime, char letter, int rowIndex, int columnIndex, List<char> lettersPull)
    {
        IKeyboardTileLayout tileLayout;
        
        // New tiles are added in row-major order, so on later passes a tile's child index equals
        // row * 6 + column.
        if (isFirstTime)
        {
            tileLayout = InstantiateKeyboardTile(letter);
            //then we put in into the keyboard layout
            LettersKeyboardGrid.Add((View)tileLayout, columnIndex, rowIndex);
        }
        else
        { //get existing one
            // Example: the joker at row 4, column 2 is child 26, the 27th added. The pool-count
            // tile is added after it and is not fetched through this index.
            tileLayout = (IKeyboardTileLayout)LettersKeyboardGrid.Children[rowIndex * KEYBOARD_DIALOG_COLUMNS_NUMBER + columnIndex];
        }

        //update tile
        InitKeyboardTile(tileLayout, lettersPull.Count(c => c == letter));
    }

    protected virtual void InitAdditionalTiles(bool isFirstTime, List<char>lettersPull)
    {
        // The pool-count tile shows lettersPull.Count, the whole pool including jokers.
        if (StillOverallNumberTilePosition != null)
        {
            InitStillOverallNumberTile(isFirstTime, lettersPull);
        }
    }

    protected void InitStillOverallNumberTile(bool isFirstTime,List<char> lettersPull)
    {
        IReliquateDialogOverallStillNumberTileLayout overallStillNumberTileLayout;
        //then the last obe, the indication of number letters still in the pool
        if (isFirstTime)
        {
            overallStillNumberTileLayout = InstantiateOverallStillLettersNumberTile();
            //then we put in into the keyboard layout
            LettersKeyboardGrid.Add((View)overallStillNumberTileLayout, StillOverallNumberTilePosition.first,
                StillOverallNumberTilePosition.second);
        }
        else
        { //get existing one
            // On resize the base class cannot find this tile itself, so a subclass that shows it
            // must override GetStillNumberTileLayout.
            overallStillNumberTileLayout = GetStillNumberTileLayout();
        }

        //at the last place
        overallStillNumberTileLayout.StillLettersNumberInBag = lettersPull.Count;
    }

    protected virtual IReliquateDialogOverallStillNumberTileLayout GetStillNumberTileLayout()
    {
        // The base version calls AssertTool.ShouldNotBeCalled and returns null.
        AssertTool.ShouldNotBeCalled();
        return null;
    }

    

    private IReliquateDialogOverallStillNumberTileLayout InstantiateOverallStillLettersNumberTile()
    {
        return new ReliquateDialogOverallStillNumberTileLayout(this );
    }

    /// <summary>
    /// The base ignores stillLettersNumber and only refreshes the tile. Overrides can use the
    /// count.
    /// </summary>
    protected virtual void InitKeyboardTile(IKeyboardTileLayout tileLayout, int stillLettersNumber)
    {
        tileLayout.UpdateTileLayout();
    }


    private void UpdateRowColumnSize(bool isFirstTime, double tileSide)
    {
        //row size
        for (int currentRow = 0; currentRow < KEYBOARD_DIALOG_ROWS_NUMBER; currentRow++)
        {
            RowDefinition rowDef;
            if (isFirstTime)
            {
                // Auto is replaced at once by the absolute tile side below. Every cell ends up a
                // square of tileSide.
                rowDef = new RowDefinition { Height = GridLength.Auto };
                LettersKeyboardGrid.RowDefinitions.Add(rowDef);
            }
            else
            {
                rowDef = LettersKeyboardGrid. RowDefinitions[currentRow];
            }
            rowDef.Height = new GridLength(tileSide, GridUnitType.Absolute);
        }
        //column size
        for (int currentColumn = 0; currentColumn < KEYBOARD_DIALOG_COLUMNS_NUMBER; currentColumn++)
        {
            ColumnDefinition colDef;
            if (isFirstTime)
            {
                colDef = new ColumnDefinition { Width = GridLength.Auto };
                LettersKeyboardGrid.ColumnDefinitions.Add(colDef);
            }
            else
            {
                colDef = LettersKeyboardGrid.ColumnDefinitions[currentColumn];
            }
            colDef.Width = new GridLength(tileSide, GridUnitType.Absolute);
        }
        
       
    }

    #endregion

    #region size

    protected override void AdjustSize()
    {
        if (!PlatformTool.IsWindows)
        {
            // Only non-Windows platforms get an explicit width request on the main layout.
            MainDialogLayout.WidthRequest = ComputeWidth;
        }
    }

    public static double ComputeVariableItemWidth(double variableItemsHeightRatio, double additionalItemsHeight)
    {
        //unless the resolution is changed, this call will not change the value
        // the available width must be taken into consideration
        // portrait: no concern with the width at it always employ al available space, so must calculaté the height
        // landscape: more concern with the height, so must calculate this one around 9/16 of the hieht
        var screenWidthDP =
            ScreenTool.PxToDp((int)(BasePage.ScreenTool.GetDefaultResolutionPx().Width)) -
            marginAroundDialog.HorizontalThickness * 2 ;
        // Caps the keyboard at 600 dp on phones and 400 dp elsewhere, or less if the screen is
        // narrower.
        var widthWhenEnoughSpace = PlatformTool.IsPhone ? 600 : 400;//ipad is more rectangle in shape
        var availableWidth = Math.Min(screenWidthDP, widthWhenEnoughSpace);

        var overalDialogPadding = LayoutTool.DialogContentPadding;
        // x = height availble
        var screenHeightDP = ScreenTool.PxToDp((int)(BasePage.ScreenTool.GetDefaultResolutionPx().Height)) -
                             marginAroundDialog.VerticalThickness - overalDialogPadding.VerticalThickness - additionalItemsHeight;
        // Worked example: a 400 dp cap with 20 dp of horizontal padding leaves 380. At a ratio of
        // 25/30, that needs about 316.7 dp of height.
        var normalWidthAvailable = availableWidth - overalDialogPadding.HorizontalThickness;
        var normalHeight = variableItemsHeightRatio * normalWidthAvailable;

        // When that height does not fit, the width shrinks in proportion. With 250 dp free, the
        // factor is 250 / 316.7 ≈ 0.79, and 380 becomes 300.
        if (normalHeight > screenHeightDP)
        {
            var reducedRatio = screenHeightDP / normalHeight;
            normalWidthAvailable *= (reducedRatio);
        }

        // On iOS, a further 20 dp is taken off the result.
        var result = normalWidthAvailable - (PlatformTool.IsIos ? 20 : 0);//ios inside 20, dont know why
        return result;
    }

    private static double GetKeyboardDialogTileSide(double availableWidth)
    {
        // Removes the five 5 dp gaps between six columns and splits the rest. A width of 325 gives
        // (325 − 25) / 6 = 50 per tile.
        return (availableWidth - ((KEYBOARD_DIALOG_COLUMNS_NUMBER - 1) * KEYBOARD_DIALOG_TILES_SPACING ))/ KEYBOARD_DIALOG_COLUMNS_NUMBER;
    }

    #endregion


    #region events

    /// <summary>
    /// No-op hook for subclasses that react to a tile being pressed.
    /// </summary>
    public virtual void KeyPressed(char letter)
    {
    }

    #endregion
}
