/*
 * Builds an on-screen keyboard in KeyboardStackLayout. It caps the available width, creates one
 * inner StackLayout, and builds a letter pool from a default set plus each keyboard letter
 * repeated by its frequency. It then adds a remaining-letters tile showing the pool size, sets
 * each tile's side and fixes each row layout's size on pre-draw. The build reruns on configuration
 * change and on AdjustSize, clearing old children first. Subclasses hook in through
 * InitAdditionalTiles, InitKeyboardTile and KeyPressed.
 */
using TalreLia.game;
using TalreLia.pages;
using TalreLia.uiutils.tilelayout;
using TalreLia.uiutils;
using TalreLia.utils;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace TalreLia.dialogs;

public abstract partial class KeyboardDialog
    : BaseDialog, IRowOrKeyboardDialog
{
    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
        
        InitializeComponent();

        MainLayout.BackgroundColor = SKColors.Transparent.ToMauiColor();

        UpdateLayout(true);
    }

    protected virtual void UpdateLayout(bool isFirstTime) => UpdateKeyboardLayout(isFirstTime);

    public override void OnConfigurationChanged() => UpdateLayout(false);

    private void UpdateKeyboardLayout(bool isFirstTime)
    {
        var availableWidth = MainLayout.MaximumWidthRequest;

        // A positive width wider than KeyboardTileLayout.MaxWidth is capped to it. A NaN,
        // negative or zero width is passed on unchanged.
        if (!availableWidth.IsNaNOrNegativeOrZero() && availableWidth > KeyboardTileLayout.MaxWidth)
        {
            availableWidth = KeyboardTileLayout.MaxWidth;
        }
        InitKeyboardLetters(isFirstTime, availableWidth);
    }

    private void InitKeyboardLetters(bool isFirstTime, double availableWidth)
    {
        var stackLayout = new StackLayout
        {
            WidthRequest = availableWidth,
            MaximumWidthRequest = availableWidth,
            HorizontalOptions = LayoutOptions.Center,
            Padding = DefaultPadding,
            Spacing = DefaultSpacing
        };

        // Clearing makes each rebuild start empty. The new StackLayout is then the last child,
        // which InitStillOverallNumberTile uses as its parent.
        KeyboardStackLayout.Children.Clear();
        KeyboardStackLayout.Children.Add(stackLayout);

        const bool hasTray = false;
        var lettersPull = LettersGenerator.GenerateDefaultLettersSet(EnumerableExtension.MaxLettersNumber, hasTray);

        InitKeyboardPureLetters(isFirstTime, lettersPull);
        InitAdditionalTiles(isFirstTime, lettersPull);

        // Tiles get KeyboardTileLayout.MaxWidth as their side, not the capped availableWidth.
        UpdateRowColumnSize(isFirstTime, KeyboardTileLayout.MaxWidth);

        OnSizeChanged(false);
    }

    protected void InitKeyboardPureLetters(bool isFirstTime, List<char> lettersPull)
    {
        // [..^1] drops each string's last character. The rows are walked column by column up to
        // the longest row's length, skipping rows that are already exhausted.
        char[][] rowStartParts = ["1234567890: "[..^1].ToCharArray(), "qwertyuiop".ToCharArray(), "asdfghjklm".ToCharArray(), "zxcvbnԀݴ "[..^1].ToCharArray()];
        var rowCount = rowStartParts.Select(array => array.Length).Max();
        var deepnessPerRow = rowStartParts.Select(start => start.Length).ToArray();

        for (var index = 0; index < rowCount; index++)
        {
            for (var row = 0; row < rowStartParts.Length; row++) {
                if (index < deepnessPerRow[row])
                    InitKeyboardLetter(isFirstTime, rowStartParts[row][index], row, index, lettersPull);
            }
        }
    }

    private void InitKeyboardLetter(bool isFirstTime, char letter, int rowIndex, int columnIndex,
        List<char> lettersPull)
    {
        // Every keyboard entry whose letter equals the key adds that letter Frequency times to the
        // pool; a key with no entry adds nothing.
        foreach (var character in DrivenGame.TextManager.Keyboard.Letters!)
        {
            if (character.Letter is { } characterLetter && characterLetter == letter)
            {
                for (var index = 0; index < character.Frequency; index++)
                    lettersPull.Add(letter);
            }
        }
    }

    protected virtual void InitAdditionalTiles(bool isFirstTime, List<char> lettersPull)
    {
        InitStillOverallNumberTile(isFirstTime, lettersPull);
    }
    
    protected void InitStillOverallNumberTile(bool isFirstTime, List<char> lettersPull)
    {
        // The count is read after all keys have been added, so it covers the default set plus the
        // added frequencies.
        var stillLettersNumber = lettersPull.Count;
        var parentLayout = KeyboardStackLayout.Children.LastOrDefault() as StackLayout;
        var tileLayout =
            new KeyboardRemainingLettersTileLayout(stillLettersNumber, DrivenGame.TextManager.Keyboard);
        tileLayout.TapAction = () => DrivenGame.TextManager.Keyboard.RemainingLetter!.PlaySound();
        parentLayout!.Children.Add(tileLayout);

        InitKeyboardTile(tileLayout, stillLettersNumber);
    }

    protected virtual void InitKeyboardTile(IKeyboardTileLayout tileLayout, int stillLettersNumber)
    {
        // Do nothing
    }

    private void UpdateRowColumnSize(bool isFirstTime, double tileSide)
    {
        // Every child must be a StackLayout, and each of its children a KeyboardTileLayout, or
        // Cast throws.
        foreach (var stackLayout in KeyboardStackLayout.Children.Cast<StackLayout>())
        {
            foreach (var tileLayout in stackLayout.Children.Cast<KeyboardTileLayout>())
                tileLayout.TileSquareRealSideDouble = tileSide;

            (isFirstTime ? OnFirstPreDrawForcingDrawing : OnPreDrawForcingDrawing)(
                stackLayout, delegate
                {
                    // On pre-draw, the current WidthRequest and measured Height, truncated to
                    // whole numbers, become fixed requests before re-measuring; a height of 123.6
                    // becomes 123.
                    var layout = stackLayout;
                    int width = (int)layout.WidthRequest;
                    int height = (int)layout.Height;

                    layout.WidthRequest = width;
                    layout.HeightRequest = height;
                    ((IView)layout).InvalidateMeasure();
                }
            );
        }
    }

    protected override void AdjustSize() => UpdateKeyboardLayout(false);

    public virtual void KeyPressed(char letter)
    {
    }
}
