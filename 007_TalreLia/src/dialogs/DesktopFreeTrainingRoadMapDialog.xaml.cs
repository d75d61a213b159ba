/*
 * Defines the desktop road-map dialog for free-training history as a table laid out on a grid.
 * Content cells sit in even grid columns and thin separators in odd columns. The base dialog asks
 * this class for its column widths, its column headings, the headings that sit above groups of
 * columns, and the separators between columns. NewInstance creates the dialog, calls Init(null)
 * and then AdjustSize before returning it.
 */
using Microsoft.Maui.Controls.Xaml;

using TalreLia.pages;
using TalreLia.utils;

#pragma warning disable CA1416

namespace TalreLia.dialogs;
[XamlCompilation(XamlCompilationOptions.Compile)]

public partial class DesktopFreeTrainingRoadMapDialog : DesktopRoadMapDialog, IRoadMapDialog
{
    /// <summary>
    /// Hands the stored history, a dialog key and the French title to the base dialog, then loads
    /// the compiled XAML.
    /// </summary>
    public DesktopFreeTrainingRoadMapDialog(FreeTrainingMovesHistory storedMovesHistory)
        : base(storedMovesHistory, "desktop_free_training_road_map_dialog", "Feuille de route")
    {
        InitializeComponent();
    }

    protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.WIDE;

    /// <summary>
    /// Runs construction, Init(null) and AdjustSize in that order, so callers get a dialog whose
    /// size has already been adjusted.
    /// </summary>
    public static DesktopRoadMapDialog NewInstance(BasePage basePage, FreeTrainingMovesHistory storedMovesHistory)
    {
        DesktopFreeTrainingRoadMapDialog roadMapDialog = new DesktopFreeTrainingRoadMapDialog(storedMovesHistory);
        roadMapDialog.Init(null);
        roadMapDialog.AdjustSize();
        return roadMapDialog;
    }


    /// <summary>
    /// Each heading goes in an even column from 0 to 22, so that headings line up with the content
    /// columns defined in GetColumnDefinitions. Repeated labels such as Mot, Pos. and Score belong
    /// to different groups, which the over-title row tells apart.
    /// </summary>
    protected override void AddTitleColumns(Grid grid)
    {
        AddTitleColumn(grid, "Cp.", 0, 0);
        AddTitleColumn(grid, "Tirage", 2, 0);
        AddTitleColumn(grid, "Mot", 4, 0, false, false);
        AddTitleColumn(grid, "Pos.", 6, 0, false, false);
        AddTitleColumn(grid, "Score", 8, 0, false, false);
        AddTitleColumn(grid, "Nég.", 10, 0, false, false);
        AddTitleColumn(grid, "Mot", 12, 0, false, false);
        AddTitleColumn(grid, "Pos.", 14, 0, false, false);
        AddTitleColumn(grid, "Score", 16, 0, false, false);
        AddTitleColumn(grid, "Score", 18, 0, false, false);
        AddTitleColumn(grid, "Nég.", 20, 0, false, false);
        AddTitleColumn(grid, "Partie", 22, 0, false, false);
    }

    /// <summary>
    /// The numbers 7, 5 and 5 match the group widths counted from each start column: 4 through 10,
    /// 12 through 16, and 18 through 22.
    /// </summary>
    protected override void AddOverTitleRows(Grid grid)
    {
        AddTitleColumn(grid, "Votre mot", 4, 7, true, false);
        AddTitleColumn(grid, "Mot retenu", 12, 5, true, false);
        AddTitleColumn(grid, "Cumul", 18, 5, true, false);
    }

    /// <summary>
    /// Builds 23 columns, indices 0 to 22. Even indices are proportional star widths for content.
    /// Odd indices are absolute widths of 1 or 2 that hold separators. Adding, removing or
    /// reordering a column shifts every index used by the heading and separator methods.
    /// </summary>
    protected override ColumnDefinitionCollection GetColumnDefinitions()
    {
        ColumnDefinitionCollection columnDefinitions = [];

        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Absolute) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Absolute) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });

        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Absolute) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });

        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Absolute) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
        columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) });

        return columnDefinitions;
    }

    /// <summary>
    /// The second argument equals the absolute width of that odd column. Width-2 separators at 1,
    /// 3, 11 and 17 mark the group boundaries. The width-1 separators inside groups pass false.
    /// </summary>
    protected override void HandleVerticalSeparators(Grid grid)
    {
        CreateVerticalSeparator(grid, 1, 2);
        CreateVerticalSeparator(grid, 3, 2);
        CreateVerticalSeparator(grid, 5, 1, false);
        CreateVerticalSeparator(grid, 7, 1, false);
        CreateVerticalSeparator(grid, 9, 1, false);
        CreateVerticalSeparator(grid, 11, 2);
        CreateVerticalSeparator(grid, 13, 1, false);
        CreateVerticalSeparator(grid, 15, 1, false);
        CreateVerticalSeparator(grid, 17, 2);
        CreateVerticalSeparator(grid, 19, 1, false);
        CreateVerticalSeparator(grid, 21, 1, false);
    }
}
