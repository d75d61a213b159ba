/*
 * Abstract keyboard dialog that adds a row of square hand tiles above the inherited keyboard.
 * Subclasses supply the tile count, the row layout, each tile and the keyboard click handling.
 * Each layout pass sizes the row from the same width the base class computes, then sizes every row
 * tile to width divided by the tile count. Tiles are created and added only on the first pass;
 * later passes reuse them by child index.
 */
using TalreLia.uiutils;
using TalreLia.uiutils.tilelayout;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;


namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract partial class RowAndKeyboardDialog : KeyboardDialog
{
    protected abstract int RowTilesNumber { get; }
    protected abstract CustomStackLayout RowTilesLayout { get; }
    protected abstract IHandTileLayout InstantiateHandTile(int letter);
    protected abstract void ClickOnKeyboardTile(IReliquateLetterTileLayout keyboardTileLayout, char letter);

    protected RowAndKeyboardDialog(string dialogId, LeftOrRight displayToTheLeftOrRight = LeftOrRight.DEFAULT) : base(dialogId, false, displayToTheLeftOrRight)
    {
        InitializeComponent();
    }

    /// <summary>
    /// Square tiles of side width / RowTilesNumber add that fraction of the width to the height;
    /// with 7 tiles the ratio grows by 1/7.
    /// </summary>
    protected override double VariableItemsHeightRatio => base.VariableItemsHeightRatio + 1D / RowTilesNumber;

    public double RowTileSide => GetLettersRowTileSide(ComputeVariableItemWidth(VariableItemsHeightRatio, AdditionalItemsFixedHeight));

    protected override void UpdateLayout(bool isFirstTime)
    {
        // The row is sized before the base layout pass; on configuration changes the order is
        // reversed.
        UpdateRowLayout(isFirstTime);
        base.UpdateLayout(isFirstTime);
    }

    public override void OnConfigurationChanged()
    {
        base.OnConfigurationChanged();
        UpdateRowLayout(false);
    }

    private void UpdateRowLayout(bool isFirstTime)
    {
        var availableWidth = ComputeVariableItemWidth(VariableItemsHeightRatio, AdditionalItemsFixedHeight);
        RowTilesLayout.WidthRequest = availableWidth;
        InitRowLetters(isFirstTime, availableWidth);
    }

    private double GetLettersRowTileSide(double availableWidth)
    {
        return availableWidth / RowTilesNumber;
    }

    private void InitRowLetters(bool isFirstTime, double availableWidth)
    {
        var rowTileSide = GetLettersRowTileSide(availableWidth);
        for (var i = 0; i < RowTilesNumber; i++)
        {
            IHandTileLayout handTileLayout;
            if (isFirstTime)
            {
                handTileLayout = InstantiateHandTile(i);
                // The interface is not statically a View, so the cast passes through object.
                RowTilesLayout.Children.Add((View)(object)handTileLayout);
            }
            else
            {
                // Reuse assumes the layout's children are exactly the tiles added on the first
                // pass, in index order.
                handTileLayout = (IHandTileLayout)RowTilesLayout.Children[i];
            }
            ((View)(object)handTileLayout).WidthRequest = rowTileSide;
            ((View)(object)handTileLayout).HeightRequest = rowTileSide;

            InitRowTile(handTileLayout);
        }
    }

    protected virtual void InitRowTile(IHandTileLayout tileLayout)
    {
        tileLayout.UpdateTileLayout();
    }

    protected override void InitKeyboardTile(IKeyboardTileLayout tileLayout, int stillLettersNumber)
    {
        ((IReliquateLetterTileLayout)tileLayout).StillLettersNumber = stillLettersNumber;
        base.InitKeyboardTile(tileLayout, stillLettersNumber);
    }

    protected override IKeyboardTileLayout InstantiateKeyboardTile(char tileLetter)
    {
        IReliquateLetterTileLayout keyboardTileLayout = new ReliquateDialogTileLayout(this, tileLetter, true);
        // The handler captures this tile and its letter, so every click reports its own tile.
        keyboardTileLayout.Clicked += (sender, args) => ClickOnKeyboardTile(keyboardTileLayout, tileLetter);
        return keyboardTileLayout;
    }
}
