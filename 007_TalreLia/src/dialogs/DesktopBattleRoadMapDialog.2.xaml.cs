/*
 * Road-map dialog for battle games, built on the desktop road-map grid. It overrides every
 * grid-filling hook and Update, and none of them calls the base version.
 */
using TalreLia.connection.clientserver;
using TalreLia.utils;
using System.Collections.Generic;
using Grid = Microsoft.Maui.Controls.Grid;
using TalreLia.pages;

namespace TalreLia.dialogs;

public partial class DesktopBattleRoadMapDialog : DesktopRoadMapDialog, IRoadMapDialog
{
    #region Champs et accesseurs

    private Dictionary<int, BattleRoundResult>? RoundResults { set { } }
    private Dictionary<int, Dictionary<string, float>>? RoundPoints { set { } }
    private List<OnlinePlayer>? Players { set { } }

    #endregion

    #region Mise à jour

    private void UpdateBattleClientData()
    {
        
    }
    public override void Update(IMovesHistory movesHistory)
    {
    }
    #endregion

    #region Remplissage
    protected override void AddOverTitleRows(Grid grid)
    {
    }
    protected override void AddTitleColumns(Grid grid)
    {
    }

    // Mise en forme des lignes

    protected override void HandleVerticalSeparators(Grid grid)
    {
    }
    /// <summary>
    /// Because the base is not called here, the inherited row formatting does not run for this
    /// dialog.
    /// </summary>
    protected override void HandleRows(Grid grid)
    {
    }
    #endregion
}
