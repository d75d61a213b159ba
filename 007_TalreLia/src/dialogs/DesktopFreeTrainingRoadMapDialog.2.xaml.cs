/*
 * Road-map dialog for free training. It adds a localized history title and extra vertical lines to
 * the base grid.
 */
using TalreLia.utils;

namespace TalreLia.dialogs;

public partial class DesktopFreeTrainingRoadMapDialog : DesktopRoadMapDialog, IRoadMapDialog
{
    #region Remplissage

    // Remplissage des colonnes de titre
    protected override void AddTitleColumns(Grid grid)
    {
        base.AddTitleColumns(grid);
    }

    protected override void AddOverTitleRows(Grid grid)
    {
        // The title label is placed at position 0, 0 of the grid.
        AddOverTitleRowLabel(Config.Language.DialogFreeTrainingHistoryTitle, grid, 0, 0);
    }

    // Mise en forme des lignes
    protected override void HandleVerticalSeparators(Grid grid)
    {
        base.HandleVerticalSeparators(grid);
        // Runs after the base separators and uses the grid's current CurrentRow and Columns.
        HandleVerticalLines(grid, CurrentRow, Columns);
    }
    #endregion
}
