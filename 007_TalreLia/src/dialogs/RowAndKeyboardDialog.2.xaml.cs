/*
 * Lays out a row of hand tiles above a keyboard, on top of the KeyboardDialog layout. On each
 * layout pass the row is rebuilt first, then the base class lays out the keyboard, which calls
 * back into InitKeyboardTile. A configuration change runs the base handling first, then forces a
 * full first-time rebuild of the row.
 */
using TalreLia.data;
using TalreLia.dataaccess.header;
using TalreLia.language;
using TalreLia.logic;
using TalreLia.logic.tournament.progress;
using TalreLia.uiutils;
using TalreLia.uiutils.tilelayout;

using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract partial class RowAndKeyboardDialog : KeyboardDialog {

    /// <summary>
    /// The row is laid out before the base layout, which also lays out the keyboard.
    /// </summary>
    protected override void UpdateLayout(bool isFirstTime) {
        UpdateRowLayout(isFirstTime);
        base.UpdateLayout(isFirstTime);
    }

    public override void OnConfigurationChanged() {
        base.OnConfigurationChanged();

        UpdateRowLayout(true);
    }

    /// <summary>
    /// Does nothing until myGame is set, so layout passes before a game is attached are skipped.
    /// </summary>
    private void UpdateRowLayout(bool isFirstTime) {
        if (myGame == null) {
            return;
        }

        // The first matching mode wins, so a wide portrait game uses blankCell32 even if other
        // flags are set too.
        double availableWidth_ThreeUnits = myGame.IsWidePortrait ? blankCell32.Width :
            myGame.IsShortPortraitTournamentMode ? blankCell08.Width :
            myGame.IsShortPortrait ? blankCell25.Width :
            (blankCell38.Width - offsetBetweenArrows38.Width);
        
        InitRowLetters(isFirstTime, availableWidth_ThreeUnits);
    }
    
    private void InitRowLetters(bool isFirstTime, double availableWidth) {
        allCurrentLetters = SortedCurrentLetters;
        // The hand tiles get Value_1 on a first-time build or at session start, and Value_0 on
        // every later rebuild.
        allBlankTile08.NotPlayablePossibility = isFirstTime || RootLogicalPage == RootLogicalPage.SessionStart
            ? LetterValue.Value_1 : LetterValue.Value_0;
        allBlankTile08.SetCurrentLetters();
        
        InitRowTile(allBlankTile08);
    }
    /// <summary>
    /// An empty hook that subclasses override to configure the row's tile layout.
    /// </summary>
    protected virtual void InitRowTile(IHandTileLayout tileLayout) {
    }

    protected override void InitKeyboardTile(IKeyboardTileLayout tileLayout, int stillLettersNumber) {
        tileLayout.NotPlayablePossibility = LetterValue.Value_1;
        // In wide landscape the keyboard spans the whole tile grid; otherwise it gets the
        // blankCell08 width.
        tileLayout.SetAvailableWidth(myGame.IsWideLandscape ? tileGrid.Width : blankCell08.Width, stillLettersNumber, true);

        // When the desired size is zero, the tile calculates its own; a nonzero desired font size
        // or line height replaces the tile's value.
        if (DesiredFontSize == 0) {
            tileLayout.FontSizeCalculation();
        }

        if (DesiredFontSize != 0) {
            tileLayout.Text_Size = DesiredFontSize;
        }

        if (DesiredLineHeight == 0) {
            tileLayout.LineHeightCalculation();
        }

        if (DesiredLineHeight != 0) {
            tileLayout.LineHeight = DesiredLineHeight;
        }
    }
}
