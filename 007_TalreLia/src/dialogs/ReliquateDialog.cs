/*
 * A letter-keyboard dialog built on KeyboardDialog under the id "reliquate_dialog". The private
 * constructor means instances come only from NewInstance, which initialises and sizes them. The
 * tile hooks build one ReliquateDialogTileLayout per letter and set each tile's StillLettersNumber
 * before the base initialisation runs. The overall still-number tile is read back as the last
 * child of the letters grid, and the title layout doubles as the cross-to-quit layout.
 */
using CommunityToolkit.Maui.Core.Extensions;
using TalreLia.pages;
using TalreLia.uiutils.tilelayout;
using TalreLia.utils;
using Microsoft.Maui.Controls.Xaml;
using static TalreLia.tools.LayoutTool;
using Thickness = Microsoft.Maui.Thickness;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ReliquateDialog : KeyboardDialog
{
    private ReliquateDialog() : base("reliquate_dialog", true)
    {
        InitializeComponent();
    }

    protected override double AdditionalItemsFixedHeight => 45;

    public static ReliquateDialog NewInstance()
    {
        ReliquateDialog dialog = new ReliquateDialog();
        dialog.Init();
        dialog.AdjustSize();
        return dialog;
    }

    protected override IReliquateDialogOverallStillNumberTileLayout GetStillNumberTileLayout()
    {
        // Last() throws if the grid has no children, and the cast throws if the last child does
        // not implement this interface.
        return (IReliquateDialogOverallStillNumberTileLayout)LettersKeyboardGrid.Children.Last();
    }
    
    protected override void InitKeyboardTile(IKeyboardTileLayout tileLayout, int stillLettersNumber)
    {
        ((IReliquateLetterTileLayout)tileLayout).StillLettersNumber = stillLettersNumber;
        // The count is assigned before the base initialisation of the tile.
        base.InitKeyboardTile(tileLayout, stillLettersNumber);
    }

    protected override IKeyboardTileLayout InstantiateKeyboardTile(char tileLetter)
    {
        return new TalreLia.uiutils.tilelayout.ReliquateDialogTileLayout(this, tileLetter, true);
    }

    protected override Grid MainDialogLayout => ReliquateDialogMainLayoutVar;

    protected override Grid LettersKeyboardGrid => ReliquateDialogLettersKeyboardGridVar;

    protected override Grid CrossToQuitLayout => ReliquateDialogTitleLayoutVar;
}
