/*
 * Builds a desktop road-map table for a battle game. Each round gets a row with the hand, the best
 * word, who found the top and the time, the sub-top word when the top was missed, and a found mark
 * and points for each player or team. A totals row is added as well. Round results, round points
 * and the sorted player list are copied from the battle client at construction and again on each
 * Update. The base dialog calls the overrides below, which must share one layout: 27 fixed
 * columns, then four columns per player or team.
 */
using TalreLia.battle;
using TalreLia.connection.clientserver;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.dialogs
{
    public partial class DesktopBattleRoadMapDialog : DesktopRoadMapDialog, IRoadMapDialog
    {
        const double PLAYER_FOUND_TOP_ROW_WIDTH_SCALE = 1.5d;
        const double PLAYER_POINTS_ROW_WIDTH_SCALE = 1.5d;

        /// <summary>
        /// Keyed by 1-based round number: HandleRows reads key 1 for round index 0, so keys 1
        /// through RoundsNumber must be present.
        /// </summary>
        Dictionary<int, BattleRoundResult> RoundResults { get; set; }
        /// <summary>
        /// Per round, points keyed by player id or, in team mode, by team id; an id missing from a
        /// round counts as zero points in the player columns.
        /// </summary>
        Dictionary<int, Dictionary<string, float>> RoundPoints { get; set; }
        /// <summary>
        /// Kept sorted with OnlinePlayerSortComparer; outside team mode this order sets the
        /// left-to-right order of the player column groups.
        /// </summary>
        List<OnlinePlayer> Players { get; set; }


        public DesktopBattleRoadMapDialog(ToppingMovesHistory storedMovesHistory) : base(storedMovesHistory, "desktop_battle_road_map_dialog", "Feuille de route")
        {
            // Runs before the data copy so the layout exists before any of the snapshot-driven
            // overrides are used.
            InitializeComponent();
            UpdateBattleClientData();
        }

        /// <summary>
        /// Casts the shared client, so the dialog may only be used while the client is a
        /// BattleClient; any other client type throws InvalidCastException here.
        /// </summary>
        BattleClient BattleClient => (BattleClient)BasePage.Client;

        /// <summary>
        /// Takes new collections from the client so drawing works on a snapshot that later client
        /// changes do not alter; the copies are shallow, so the result and player objects are still
        /// shared.
        /// </summary>
        void UpdateBattleClientData()
        {
            RoundResults = new Dictionary<int, BattleRoundResult>(BattleClient.RoundsResults);
            RoundPoints = new Dictionary<int, Dictionary<string, float>>(BattleClient.RoundsPoints);
            Players = new List<OnlinePlayer>(BasePage.Client.PersistentGamePlayersInfos.Select((player) => player.Value.Player));
            // Sorting happens on the copied list, leaving the client's own player infos untouched.
            Players.Sort(new BoardPage.OnlinePlayerSortComparer());
        }

        /// <summary>
        /// The snapshot is refreshed before base.Update so that anything the base triggers reads
        /// the current rounds and players, not the ones from construction.
        /// </summary>
        public override void Update(IMovesHistory movesHistory)
        {
            UpdateBattleClientData();
            base.Update(movesHistory);
        }

        protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.VERY_WIDE;

        /// <summary>
        /// Builds the dialog and runs Init and AdjustSize on it before handing it back to the
        /// caller.
        /// </summary>
        public static DesktopBattleRoadMapDialog? NewInstance(BasePage? basePage, ToppingMovesHistory storedMovesHistory)
        {
            DesktopBattleRoadMapDialog dialog = new(storedMovesHistory);
            dialog.Init(null);
            dialog.AdjustSize();
            return dialog;
        }

        /// <summary>
        /// Group headers above the column titles, with start column and span matching the column
        /// groups: for example "Mot retenu" starts at 4 and spans 5, covering word, position,
        /// points and their two separators (4 to 8).
        /// </summary>
        protected override void AddOverTitleRows(Grid grid)
        {
            AddTitleColumn(grid, "Mot retenu", 4, 5, true, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Top trouvé", 10, 3, true, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Temps", 14, 3, true, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Sous-top trouvé", 18, 9, true, false, null, GameResultPlayerState.DEFAULT, false);
            // The first player or team group starts at 28 and each group advances by 4: tops
            // column, thin separator, points column, then the next group's thick separator.
            int column = 28;
            foreach (string playerOrTeamId in SortedPlayerOrTeamIds)
            {
                AddTitleColumn(grid, GetPlayerOrTeamName(playerOrTeamId), column, 3, true, false, GetPlayerOrTeamColor(playerOrTeamId), GameResultPlayerState.DEFAULT, false);
                column += 4;
            }
        }

        string GetPlayerOrTeamName(string playerOrTeamId)
        {
            // Outside team mode the name comes from the snapshot list; FirstOrDefault gives null
            // if the id is not in Players.
            return PlayInTeam
                ? BattleClient.GetTeamName(playerOrTeamId)
                : Players.Where((player) => player.Id.Equals(playerOrTeamId)).Select((player) => player.CompleteName).FirstOrDefault();
        }
        static Color GetPlayerOrTeamColor(string playerOrTeamId)
        {
            // Team colours are looked up by team id, which here is "1" or "2" from
            // SortedPlayerOrTeamIds.
            return !PlayInTeam
                ? BasePage.Client.GetPlayerColor(playerOrTeamId)
                : BattleGameRoom.TeamsColor[playerOrTeamId];
        }

        /// <summary>
        /// Column titles sit on the even indices and separators use the odd ones, so these indices
        /// must match GetColumnDefinitions and HandleVerticalSeparators.
        /// </summary>
        protected override void AddTitleColumns(Grid grid)
        {
            AddTitleColumn(grid, "Cp.", 0, 0, false, true, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Tirage", 2, 0, false, true, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Mot", 4, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Pos.", 6, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Pts", 8, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Joueur", 10, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Pts", 12, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Coup", 14, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Cumul", 16, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Mot", 18, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Pos.", 20, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Pts", 22, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Joueur", 24, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
            AddTitleColumn(grid, "Tps", 26, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
            int column = 28;
            // Each player or team gets a "Cps" title over its tops count and a "Pts" title two
            // columns further right over its points.
            foreach (string playerOrTeamId in SortedPlayerOrTeamIds)
            {
                AddTitleColumn(grid, "Cps", column, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
                AddTitleColumn(grid, "Pts", column + 2, 0, false, false, null, GameResultPlayerState.DEFAULT, false);
                column += 4;
            }
        }

        /// <summary>
        /// The extra label is shown only when no round can be displayed.
        /// </summary>
        protected override bool ShouldAdditionalRoadMapLabelBeVisible => RoundsNumber == 0;

        /// <summary>
        /// Only rounds present in all three sources are drawn: with 5 results, 4 point entries and
        /// 5 stored moves, 4 rows are shown.
        /// </summary>
        protected override int RoundsNumber => Math.Min(Math.Min(RoundResults.Count, RoundPoints.Count), base.RoundsNumber);

        /// <summary>
        /// Adds one row for the totals line; with no rounds nothing is drawn, not even totals.
        /// </summary>
        protected override int RowsNumber => RoundsNumber > 0 ? RoundsNumber + 1 : 0;

        /// <summary>
        /// Star widths share the free space in proportion (a 4-star word column gets four times a
        /// 1-star round column), while separators use fixed widths of 1 or 2.
        /// </summary>
        protected override ColumnDefinitionCollection GetColumnDefinitions()
        {
            ColumnDefinitionCollection result = new()
            {
                new ColumnDefinition() { Width = new(1, GridUnitType.Star) },   // 00: Round number
                new ColumnDefinition() { Width = new(2) },                      // 01: Vertical separator
                new ColumnDefinition() { Width = new(4, GridUnitType.Star) },   // 02: Hand
                new ColumnDefinition() { Width = new(2) },                      // 03: Vertical separator
                new ColumnDefinition() { Width = new(4, GridUnitType.Star) },   // 04: Word
                new ColumnDefinition() { Width = new(1) },                      // 05: Vertical separator
                new ColumnDefinition() { Width = new(1.5, GridUnitType.Star) }, // 06: Word position
                new ColumnDefinition() { Width = new(1) },                      // 07: Vertical separator
                new ColumnDefinition() { Width = new(2, GridUnitType.Star) },   // 08: Word points
                new ColumnDefinition() { Width = new(2) },                      // 09: Vertical separator
                new ColumnDefinition() { Width = new(3, GridUnitType.Star) },   // 10: Player that found the top
                new ColumnDefinition() { Width = new(1) },                      // 11: Vertical separator
                new ColumnDefinition() { Width = new(1.5, GridUnitType.Star) }, // 12: Points of the player that found the top
                new ColumnDefinition() { Width = new(2) },                      // 13: Vertical separator
                new ColumnDefinition() { Width = new(3, GridUnitType.Star) },   // 14: Round time
                new ColumnDefinition() { Width = new(1) },                      // 15: Vertical separator
                new ColumnDefinition() { Width = new(3, GridUnitType.Star) },   // 16: Cumulated time
                new ColumnDefinition() { Width = new(2) },                      // 17: Vertical separator
                new ColumnDefinition() { Width = new(4, GridUnitType.Star) },   // 18: Sub-top word
                new ColumnDefinition() { Width = new(1) },                      // 19: Vertical separator
                new ColumnDefinition() { Width = new(1.5, GridUnitType.Star) }, // 20: Sub-top word position
                new ColumnDefinition() { Width = new(1) },                      // 21: Vertical separator
                new ColumnDefinition() { Width = new(2, GridUnitType.Star) },   // 22: Sub-top word points
                new ColumnDefinition() { Width = new(1) },                      // 23: Vertical separator
                new ColumnDefinition() { Width = new(3, GridUnitType.Star) },   // 24: Sub-top word found by
                new ColumnDefinition() { Width = new(1) },                      // 25: Vertical separator
                new ColumnDefinition() { Width = new(3, GridUnitType.Star) },   // 26: Sub-top word found after
            };
            // Appends four columns per player or team; with 27 fixed columns (0 to 26) the first
            // group takes 27 to 30 and the second 31 to 34. The relative numbers in the trailing
            // comments count within a group.
            foreach (string clm in SortedPlayerOrTeamIds)
            {
                result.Add(new ColumnDefinition() { Width = new(2) });                     // 01: Vertical separator
                result.Add(new ColumnDefinition() { Width = new(1.5, GridUnitType.Star) }); // 02: Nb of top
                result.Add(new ColumnDefinition() { Width = new(1) });                     // 03: Vertical separator
                result.Add(new ColumnDefinition() { Width = new(1.5, GridUnitType.Star) }); // 04: Points
            }
            return result;
        }

        /// <summary>
        /// Thickness 2 marks boundaries between column groups and 1 separates columns inside a
        /// group, matching the fixed widths given in GetColumnDefinitions.
        /// </summary>
        protected override void HandleVerticalSeparators(Grid grid)
        {
            CreateVerticalSeparator(grid, 1, 2, true);
            CreateVerticalSeparator(grid, 3, 2, true);
            CreateVerticalSeparator(grid, 5, 1, false);
            CreateVerticalSeparator(grid, 7, 1, false);
            CreateVerticalSeparator(grid, 9, 2, true);
            CreateVerticalSeparator(grid, 11, 1, false);
            CreateVerticalSeparator(grid, 13, 2, true);
            CreateVerticalSeparator(grid, 15, 1, false);
            CreateVerticalSeparator(grid, 17, 2, true);
            CreateVerticalSeparator(grid, 19, 1, false);
            CreateVerticalSeparator(grid, 21, 1, false);
            CreateVerticalSeparator(grid, 23, 1, false);
            CreateVerticalSeparator(grid, 25, 1, false);
            // Column 27 is the thick separator in front of the first player group; column + 2 is
            // the thin one between its tops and points.
            int column = 27;
            foreach (string clm in SortedPlayerOrTeamIds)
            {
                CreateVerticalSeparator(grid, column, 2, true);
                CreateVerticalSeparator(grid, column + 2, 1, false);
                column += 4;
            }
        }

        static bool PlayInTeam => BasePage.Client.PlayInTeam;

        /// <summary>
        /// Recomputed on every access; team mode always yields the two team ids, otherwise the
        /// player ids in the sorted snapshot order.
        /// </summary>
        IEnumerable<string> SortedPlayerOrTeamIds => PlayInTeam
            ? [1.ToString(), 2.ToString()]
            : Players.Select((player) => player.Id).ToList();

        protected override void HandleRows(Grid grid)
        {

            // Sums, across rounds, the points of the first best player, shown in the totals row
            // under the top finder's points.
            float teamSectionTotalPoints = 0f;
            // Overwritten each round with the client's cumulative time, so after the loop it holds
            // the value for the last displayed round.
            int teamCumulSpentTimeMs = 0;
            // Per player or team: count of rounds with a found word (top or sub-top) and total
            // points, both read again for the totals row.
            Dictionary<string, Pair<int, float>> playerOrTeamFoundTopsAndPoints = [];
            foreach (string playerOrTeamId in SortedPlayerOrTeamIds)
            {
                playerOrTeamFoundTopsAndPoints[playerOrTeamId] = new(0, 0);
            }

            for (int roundIndex = 0; roundIndex < RoundsNumber; roundIndex++)
            {
                // Stored moves are 0-based, while the round maps use trueRoundNumber.
                StoredMoveResult storedMoveResult = GetStoredMoveResultAt(roundIndex);
                int trueRoundNumber = roundIndex + 1;
                BattleRoundResult roundResult = RoundResults[trueRoundNumber];
                Dictionary<string, float> roundPoints = RoundPoints[trueRoundNumber];
                // Round rows begin one below TitleRowsNumber because that row is kept for the
                // totals line.
                int rowIndex = TitleRowsNumber + roundIndex + 1;
                // Flags the last round row, passed as the line-style argument of every cell in
                // that row.
                bool lineStyle = roundIndex == RoundsNumber - 1;

                AddItemColumn(grid, trueRoundNumber.ToString(), LabelType.BOLD, 0, rowIndex, TextAlignment.End, lineStyle, null, null, 1);
                AddItemColumn(grid, storedMoveResult.GetHandLettersText(false, 0d).ToString(), LabelType.REGULAR, 2, rowIndex, TextAlignment.Start, lineStyle, null, null, 1);
                AddItemColumn(grid, TextTool.GetJokerColoredWord(storedMoveResult.BestWord, true, DesktopRoadMapDialog.ItemFontSize, storedMoveResult.BestWord.IsScrabble, null), LabelType.SPANNABLE, 4, rowIndex, TextAlignment.Start, lineStyle, null, null, 1);
                AddItemColumn(grid, storedMoveResult.BestWord.PositionString, LabelType.REGULAR, 6, rowIndex, TextAlignment.End, lineStyle, null, null, 1);
                AddItemColumn(grid, storedMoveResult.BestWord.Points.ToString(), LabelType.REGULAR, 8, rowIndex, TextAlignment.End, lineStyle, null, null, 1);

                // The finder's name is shown only when the top was found.
                string? topPlayer = roundResult.HasTopBeenFound ? roundResult.BestPlayerIds[0] : null;
                // The points are taken whenever there is a best player, even in rounds where only
                // a sub-top was found, so those points also go into the section total.
                float topPlayerPoints = roundResult.BestPlayerIds.Any() ? roundPoints[roundResult.BestPlayerIds[0]] : 0f;
                // Zero points leave the cell empty rather than showing "0".
                string topPlayerPointsText = topPlayerPoints > 0 ? FormatBattlePoints(topPlayerPoints) : "";
                teamSectionTotalPoints += topPlayerPoints;
                OnlinePlayer? topOnlinePlayer = topPlayer != null ? BasePage.Client.GetOnlinePlayerFromId(topPlayer) : null;
                // The local player's name is drawn in bold.
                bool isLocalPlayer = topOnlinePlayer != null && BasePage.Client.PlayerId.Equals(topPlayer);
                AddItemColumn(grid, topOnlinePlayer != null ? topOnlinePlayer.CompleteName : "", isLocalPlayer ? LabelType.BOLD : LabelType.REGULAR, 10, rowIndex, TextAlignment.Start, lineStyle, topPlayer != null ? BasePage.Client.GetPlayerColor(topPlayer) : null, null, 1);
                AddItemColumn(grid, topPlayerPointsText, LabelType.REGULAR, 12, rowIndex, TextAlignment.Center, lineStyle, null, null, 1);

                // When the top was missed, the full round time is shown: a RoundTime of 90 gives
                // 90 * 1000 = 90000 ms.
                int topTimeMs = roundResult.HasTopBeenFound ? roundResult.TimeMs : BattleClient.TimeSettings.RoundTime * 1000;
                teamCumulSpentTimeMs = BattleClient.GetCumulTimeMs(trueRoundNumber);
                AddItemColumn(grid, TimeTool.FormatMsToHourMinSec(topTimeMs, true, true), LabelType.REGULAR, 14, rowIndex, TextAlignment.End, lineStyle, null, null, 1);
                AddItemColumn(grid, TimeTool.FormatMsToHourMinSec(teamCumulSpentTimeMs, true, true), LabelType.REGULAR, 16, rowIndex, TextAlignment.End, lineStyle, null, null, 1);

                // Sub-top word data
                OnlineWord? foundWord = roundResult.Word;
                // Sub-top columns are filled only when a word was found but it was not the top;
                // otherwise they stay empty.
                bool shouldFoundWordColumnsBeShown = foundWord != null && !roundResult.HasTopBeenFound;
                FormattedString topWordText = shouldFoundWordColumnsBeShown ? TextTool.GetJokerColoredWord(foundWord!, true, DesktopRoadMapDialog.ItemFontSize, foundWord!.IsScrabble, null) : new FormattedString();
                string topWordPositionText = shouldFoundWordColumnsBeShown ? foundWord!.PositionString : "";
                string topWordPointsText = shouldFoundWordColumnsBeShown ? foundWord!.Points.ToString() : "";
                string? foundTopBy = shouldFoundWordColumnsBeShown ? roundResult.BestPlayerIds[0] : null;
                // -1 marks "no time" and makes the time cell empty below.
                int foundTopAt = shouldFoundWordColumnsBeShown ? roundResult.TimeMs : -1;
                OnlinePlayer? foundTopByOnlinePlayer = foundTopBy != null ? BasePage.Client.GetOnlinePlayerFromId(foundTopBy) : null;
                bool isLocalPlayer1 = foundTopByOnlinePlayer != null && BasePage.Client.PlayerId.Equals(foundTopBy);
                AddItemColumn(grid, topWordText, LabelType.SPANNABLE, 18, rowIndex, TextAlignment.Start, lineStyle, null, null, 1);
                AddItemColumn(grid, topWordPositionText, LabelType.REGULAR, 20, rowIndex, TextAlignment.End, lineStyle, null, null, 1);
                AddItemColumn(grid, topWordPointsText, LabelType.REGULAR, 22, rowIndex, TextAlignment.End, lineStyle, null, null, 1);
                AddItemColumn(grid, foundTopByOnlinePlayer != null ? foundTopByOnlinePlayer.CompleteName : "", isLocalPlayer1 ? LabelType.BOLD : LabelType.REGULAR, 24, rowIndex, TextAlignment.Start, lineStyle, foundTopBy != null ? BasePage.Client.GetPlayerColor(foundTopBy) : null, null, 1);
                AddItemColumn(grid, foundTopAt > -1 ? TimeTool.FormatMsToHourMinSec(foundTopAt, true, true) : "", LabelType.REGULAR, 26, rowIndex, TextAlignment.End, lineStyle, null, null, 1);

                // Data for each player
                int column = 28;
                foreach (string playerOrTeamId in SortedPlayerOrTeamIds)
                {
                    bool playerFoundWord;
                    // In team mode a team counts as having found the word if any of its members is
                    // among the best players; the loop stops at the first match.
                    if (PlayInTeam)
                    {
                        playerFoundWord = false;
                        foreach (string teamPlayerId in BattleClient.GetTeamPlayerIds(playerOrTeamId))
                        {
                            if (roundResult.BestPlayerIds.Contains(teamPlayerId))
                            {
                                playerFoundWord = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        playerFoundWord = roundResult.BestPlayerIds.Contains(playerOrTeamId);
                    }
                    // "x" marks a top found and "(x)" a sub-top found by this player or team.
                    bool playerFoundTop = roundResult.HasTopBeenFound && playerFoundWord;
                    bool playerFoundTopPlus = !roundResult.HasTopBeenFound && playerFoundWord;
                    // Reads points under the player or team id; an absent id gives 0 and the cell
                    // stays empty.
                    float playerPoints = roundPoints.ContainsKey(playerOrTeamId) ? roundPoints[playerOrTeamId] : 0;
                    AddItemColumn(grid, playerFoundTop ? "x" : playerFoundTopPlus ? "(x)" : "", LabelType.REGULAR, column, rowIndex, TextAlignment.Center, lineStyle, null, null, 1);
                    AddItemColumn(grid, playerPoints > 0 ? FormatBattlePoints(playerPoints) : "", LabelType.REGULAR, column + 2, rowIndex, TextAlignment.Center, lineStyle, null, null, 1);
                    column += 4;

                    // The pair is modified through the reference held by the dictionary; a found
                    // word counts for one whether it is a top or a sub-top.
                    Pair<int, float> foundTopsAndPoints = playerOrTeamFoundTopsAndPoints[playerOrTeamId];
                    foundTopsAndPoints.first += playerFoundWord ? 1 : 0;
                    foundTopsAndPoints.second += playerPoints;
                }
            }
            // The totals line is added only when at least one round row exists, matching
            // RowsNumber.
            if (RoundsNumber > 0)
            {
                // Totals row
                int topRow = TitleRowsNumber;
                // Every fixed column except 12 and 16 gets an empty cell so the totals line is
                // styled across the whole width; 12 and 16 carry the totals below.
                int[] additionalColumns = [ 0, 2, 4, 6, 8, 10, 14, 18, 20, 22, 24, 26 ];
                foreach (int additionalColumn in additionalColumns)
                {
                    AddItemColumn(grid, "", LabelType.REGULAR, additionalColumn, topRow, TextAlignment.Start, false, null, Microsoft.Maui.Graphics.Colors.Black, 2);
                }
                // The total of the top finders' points, for example 6 + 4.5 = 10.5 over two
                // rounds.
                AddItemColumn(grid, FormatBattlePoints(teamSectionTotalPoints), LabelType.BOLD , 12, topRow, TextAlignment.Center, false, null, Microsoft.Maui.Graphics.Colors.Black, 2);
                // The cumulative time of the last displayed round, not a sum of the per-round
                // times.
                AddItemColumn(grid, TimeTool.FormatMsToHourMinSec(teamCumulSpentTimeMs, true, true), LabelType.BOLD, 16, topRow, TextAlignment.End, false, null, Microsoft.Maui.Graphics.Colors.Black, 2);
                int column = 28;
                // Each player or team total is drawn in its own colour, at the same columns as its
                // per-round cells.
                foreach (string playerOrTeamId in SortedPlayerOrTeamIds)
                {
                    Pair<int, float> playerFoundTopsAndPoints = playerOrTeamFoundTopsAndPoints[playerOrTeamId];
                    Color playerOrTeamColor = GetPlayerOrTeamColor(playerOrTeamId);
                    AddItemColumn(grid, playerFoundTopsAndPoints.first.ToString(), LabelType.BOLD, column, topRow, TextAlignment.Center, false, playerOrTeamColor, Microsoft.Maui.Graphics.Colors.Black, 2);
                    AddItemColumn(grid, FormatBattlePoints(playerFoundTopsAndPoints.second), LabelType.BOLD, column + 2, topRow, TextAlignment.Center, false, playerOrTeamColor, Microsoft.Maui.Graphics.Colors.Black, 2);
                    column += 4;
                }
            }
        }

        /// <summary>
        /// Whole values get no decimals and others get one: 12f prints without a fraction, 2.5f
        /// with one decimal place.
        /// </summary>
        private static string FormatBattlePoints(float points)
        {
            return TextTool.FloatToString(points, points == Math.Floor(points) ? 0 : 1);
        }

        /// <summary>
        /// Assumes the dialog's history is a ToppingMovesHistory, as given to the constructor; the
        /// index is 0-based.
        /// </summary>
        protected override StoredMoveResult GetStoredMoveResultAt(int roundIndex) => ((ToppingMovesHistory)MovesHistory).Get(roundIndex);
        /// <summary>
        /// This dialog shows no sum-up text.
        /// </summary>
        protected override string GetSumUpText() => "";
    }
}
