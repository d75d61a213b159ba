using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.dialogs;

/// Feuille de route : topping.
/// Affichée sur ordinateurs (dimensions fixes).
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DesktopToppingRoadMapDialog : DesktopRoadMapDialog, IRoadMapDialog
{
    public DesktopToppingRoadMapDialog(IMovesHistory toppingMovesHistory) : base(toppingMovesHistory,
        "desktop_topping_road_map_dialog", "Feuille de route")
    {
        InitializeComponent();
    }

    
    /// Largeur de la fenêtre.
    protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.VERY_WIDE;


    /// Instance de cet objet.
    /// <param name="basePage">Page principale de l'application</param>
    /// <param name="storedMovesHistory">Historique des coups de la manche</param>
    public static DesktopRoadMapDialog NewInstance(BasePage basePage, ToppingMovesHistory storedMovesHistory)
    {
        // The dialog is built with the topping history, then Init lays out the grid and AdjustSize
        // applies the VERY_WIDE width, so sizing follows content creation.
        DesktopToppingRoadMapDialog dialog = new(storedMovesHistory);
        dialog.Init(null);
        dialog.AdjustSize();
        return dialog;
    }

    /// Ajoute les colonnes associées au contenu (après les colonnes 'standards') si les éléments sont remplis.
    protected override Pair<long, int> AddAdditionColumns(Microsoft.Maui.Controls.Grid grid,
        StoredMoveResult moveResult, int roundIndex, long playerTotalTimeMs, bool hasTopped, bool isLastRow)
    {
        // A spent time of -1 means unknown: the move time and the running total are then both left
        // blank instead of showing a negative duration.
        long spentTime = GetSpentTime(moveResult);
        string spentTimeStr = spentTime != -1 ? TimeTool.FormatMsToHourMinSec(spentTime) : "";
        // The running total is the player's total before this move plus this move's time, e.g.
        // 95000 ms so far and 12000 ms now gives 107000 ms, shown as the new total.
        string spractStr = spentTime != -1 ? TimeTool.FormatMsToHourMinSec(playerTotalTimeMs + spentTime) : "";
        // A penalty is shown only when the player did not top and a penalty is known; the stored
        // value is in seconds, so it is multiplied by 1000 before formatting, e.g. 30 s becomes
        // 30000 ms.
        string penaltyTimeStr = !hasTopped && GetPenaltyTime(moveResult) != -1
            ? TimeTool.FormatMsToHourMinSec(GetPenaltyTime(moveResult) * 1000, false, false)
            : "";

        // Data columns use even indexes and odd indexes hold separators; the row is offset by
        // TitleRowsNumber so round 0 lands just below the title rows.
        AddItemColumn(grid, spentTimeStr, LabelType.REGULAR, 4, TitleRowsNumber + roundIndex,
            TextAlignment.End, isLastRow);
        AddItemColumn(grid, spractStr, LabelType.REGULAR, 6, TitleRowsNumber + roundIndex,
            TextAlignment.End, isLastRow);

        AddItemColumn(grid, penaltyTimeStr, LabelType.REGULAR, 8, TitleRowsNumber + roundIndex,
            TextAlignment.End, isLastRow);
        
        // Column 10 under the "?" title is always written empty here, which keeps the cell and its
        // last-row styling in place.
        AddItemColumn(grid, "", LabelType.REGULAR, 10, TitleRowsNumber + roundIndex,
            TextAlignment.Center, isLastRow);
        // Column 12, titled "A", gets an "x" only on rounds where the player did not top.
        AddItemColumn(grid, hasTopped ? "" : "x", LabelType.REGULAR, 12, TitleRowsNumber + roundIndex,
            TextAlignment.Center, isLastRow);
        
        // Returns the spent time, which may be -1, together with the next free column index, 14,
        // where the player's word columns start; changing the columns above means updating this
        // index too.
        return new(spentTime, 14);
    }

    /// Ajoute les colonnes de titre.
    protected override void AddTitleColumns(Microsoft.Maui.Controls.Grid grid)
    {
        // Title indexes must match the even data columns from GetColumnDefinitions and the cells
        // filled in AddAdditionColumns.
        AddTitleColumn(grid, "Cp.", 0, 0, false, true);
        AddTitleColumn(grid, "Tirage", 2, 0, false, true);
        AddTitleColumn(grid, "Coup", 4, 0, false, false);
        AddTitleColumn(grid, "Cumul", 6, 0, false, false);
        AddTitleColumn(grid, "Tps", 8, 0, false, false);
        AddTitleColumn(grid, "?", 10, 0, false, false);
        AddTitleColumn(grid, "A", 12, 0, false, false);
        AddTitleColumn(grid, "Mot", 14, 0, false, false);
        AddTitleColumn(grid, "Pos.", 16, 0, false, false);
        AddTitleColumn(grid, "Score", 18, 0, false, false);
        AddTitleColumn(grid, "Nég.", 20, 0, false, false);
        
        // From column 22 the same titles repeat for the retained word, so the over-title row is
        // what tells the two groups apart.
        AddTitleColumn(grid, "Mot", 22, 0, false, false);
        AddTitleColumn(grid, "Pos.", 24, 0, false, false);
        AddTitleColumn(grid, "Score", 26, 0, false, false);
        AddTitleColumn(grid, "Score", 28, 0, false, false);
        AddTitleColumn(grid, "Nég.", 30, 0, false, false);
        AddTitleColumn(grid, "Partie", 32, 0, false, false);
    }

    /// <summary>
    /// Each over-title starts at a column and spans a number of grid columns, separators included;
    /// for example "Votre mot" starts at 14 and spans 7, covering 14 to 20, the word, position,
    /// score and negative.
    /// </summary>
    protected override void AddOverTitleRows(Microsoft.Maui.Controls.Grid grid)
    {
        AddTitleColumn(grid, "Temps", 4, 3, true, false);
        AddTitleColumn(grid, "Pénalité", 8, 5, true, false);
        AddTitleColumn(grid, "Votre mot", 14, 7, true, false);
        AddTitleColumn(grid, "Mot retenu", 22, 5, true, false);
        AddTitleColumn(grid, "Cumul", 28, 5, true, false);
    }

    /// Renvoie un tableau de largeurs de colonne (en unité carré).
    protected override ColumnDefinitionCollection GetColumnDefinitions()
    {
        // Star widths share the space left after the fixed-width separators; a separator of width
        // 2 marks a group boundary and width 1 sits inside a group, matching
        // HandleVerticalSeparators.
        ColumnDefinitionCollection colsDefs = new();
        
        // Index de la colonne 0: Numéro du coup.
        colsDefs.Add(new() {Width = new(1, GridUnitType.Star)});
        // Index de la colonne 1: Séparateur.
        colsDefs.Add(new() {Width = 2});
        
        // Index de la colonne 2: Tirage de la manche.
        colsDefs.Add(new() {Width = new(4, GridUnitType.Star)});
        // Index de la colonne 3: Séparateur.
        colsDefs.Add(new() {Width = 2});
        
        // Index de la colonne 4: Durée du coup.
        colsDefs.Add(new() {Width = new(3, GridUnitType.Star)});
        // Index de la colonne 5: Séparateur.
        colsDefs.Add(new() {Width = 1});
        
        // Index de la colonne 6: Cumul de la durée.
        colsDefs.Add(new() {Width = new(3, GridUnitType.Star)});
        // Index de la colonne 7: Séparateur.
        colsDefs.Add(new() {Width = 2});

        // Index de la colonne 8: Pénalité éventuelle.
        colsDefs.Add(new() {Width = new(2, GridUnitType.Star)});
        // Index de la colonne 9: Séparateur.
        colsDefs.Add(new() {Width = 1});
        
        // Index de la colonne 10: Colonne '?'.
        colsDefs.Add(new() {Width = new(1, GridUnitType.Star)});
        // Index de la colonne 11: Séparateur.
        colsDefs.Add(new() {Width = 1});
        
        // Index de la colonne 12: Type de fin de topping.
        colsDefs.Add(new() {Width = new(1, GridUnitType.Star)});
        // Index de la colonne 13: Séparateur.
        colsDefs.Add(new() {Width = 2});
        
        // Index de la colonne 14: Mot du joueur.
        colsDefs.Add(new() {Width = new(4, GridUnitType.Star)});
        // Index de la colonne 15: Séparateur.
        colsDefs.Add(new() {Width = 1});
        
        // Index de la colonne 16: Position du mot associée.
        colsDefs.Add(new() {Width = new(1.5, GridUnitType.Star)});
        // Index de la colonne 17: Séparateur.
        colsDefs.Add(new() {Width = 1});

        // Index de la colonne 18: Score du mot.
        colsDefs.Add(new() {Width = new(2, GridUnitType.Star)});
        // Index de la colonne 19: Séparateur.
        colsDefs.Add(new() {Width = 1});
        
        // Index de la colonne 20: Score de négatif.
        colsDefs.Add(new() {Width = new(2, GridUnitType.Star)});
        // Index de la colonne 21: Séparateur.
        colsDefs.Add(new() {Width = 2});
        
        // Index de la colonne 22: Mot retenu.
        colsDefs.Add(new() {Width = new(4, GridUnitType.Star)});
        // Index de la colonne 23: Séparateur.
        colsDefs.Add(new() {Width = 1});
        
        // Index de la colonne 24: Position du mot retenu.
        colsDefs.Add(new() {Width = new(1.5, GridUnitType.Star)});
        // Index de la colonne 25: Séparateur.
        colsDefs.Add(new() {Width = 1});
        
        // Index de la colonne 26: Score du mot retenu.
        colsDefs.Add(new() {Width = new(2, GridUnitType.Star)});
        // Index de la colonne 27: Séparateur.
        colsDefs.Add(new() {Width = 2});
        
        // Index de la colonne 28: Score cumulé.
        colsDefs.Add(new() {Width = new(2.5, GridUnitType.Star)});
        // Index de la colonne 29: Séparateur.
        colsDefs.Add(new() {Width = 1});
        
        // Index de la colonne 30: Négatif cumulé.
        colsDefs.Add(new() {Width = new(2.5, GridUnitType.Star)});
        // Index de la colonne 31: Séparateur.
        colsDefs.Add(new() {Width = 1});
        
        // Index de la colonne 32: Score de la partie.
        colsDefs.Add(new() {Width = new(2.5, GridUnitType.Star)});

        return colsDefs;
    }


    /// <returns>Le temps du coup (-1 si inconnu).</returns>
    private static int GetSpentTime(StoredMoveResult moveResult)
    {
        // The cast assumes every move in this history is a ToppingStoredMoveResult; any other type
        // throws InvalidCastException.
        return ((ToppingStoredMoveResult)moveResult).SpentTimeMs;
    }
    
    private static int GetPenaltyTime(StoredMoveResult moveResult)
    {
        // This value is in seconds, unlike SpentTimeMs, and -1 means unknown.
        return ((ToppingStoredMoveResult) moveResult).PenaltiesTotalTimeSec;
    }

    /// Gère les séparateurs des colonnes.
    protected override void HandleVerticalSeparators(Microsoft.Maui.Controls.Grid grid)
    {
        // The second argument repeats the separator width from GetColumnDefinitions; false is
        // passed only for the width-1 separators inside a group.
        CreateVerticalSeparator(grid, 1, 2);
        CreateVerticalSeparator(grid, 3, 2);
        CreateVerticalSeparator(grid, 5, 1, false);
        CreateVerticalSeparator(grid, 7, 2);
        CreateVerticalSeparator(grid, 9, 1, false);
        CreateVerticalSeparator(grid, 11, 1, false);
        CreateVerticalSeparator(grid, 13, 2);
        CreateVerticalSeparator(grid, 15, 1, false);
        CreateVerticalSeparator(grid, 17, 1, false);
        CreateVerticalSeparator(grid, 19, 1, false);
        CreateVerticalSeparator(grid, 21, 2);
        CreateVerticalSeparator(grid, 23, 1, false);
        CreateVerticalSeparator(grid, 25, 1, false);
        CreateVerticalSeparator(grid, 27, 2);
        CreateVerticalSeparator(grid, 29, 1, false);
        CreateVerticalSeparator(grid, 31, 1, false);
    }

    /// Renvoie le résultat de coup au tour choisi.
    /// <param name="roundIndex">Tour de la manche correspondant à l'élément à récupérer</param>
    protected override StoredMoveResult GetStoredMoveResultAt(int roundIndex)
    {
        // MovesHistory is cast to ToppingMovesHistory, so this dialog needs a topping history even
        // though the constructor accepts any IMovesHistory.
        return ((ToppingMovesHistory) MovesHistory).Get(roundIndex);
    }

    /// Renvoie la synthèse de la manche.
    protected override string GetSumUpText()
    {
        var toppingMovesHistory = (ToppingMovesHistory)MovesHistory;
        
        // The found-scrabble text can span several lines; line breaks become " | " so the whole
        // summary stays on one line.
        return $"""
                {ToppingMobileRoadMapDialog.GetAverageTimeByRoundText()} | {MobileRoadMapDialog.GetFoundsTopsText(toppingMovesHistory)} | {MobileRoadMapDialog.GetFoundsScrabbleText(toppingMovesHistory).Replace("\n", " | ")} | {MobileRoadMapDialog.GetScoreDifferenceText(true)}
                """;
    }
}
