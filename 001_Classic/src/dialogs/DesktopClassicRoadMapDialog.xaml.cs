/*
 * Builds the desktop road map (score sheet) dialog for a classic two-player game from a snapshot
 * of the client's round results. Each turn gets a grid row showing draw, word, position, points,
 * penalties, running total and remaining time, and a leftover-letters row is added once the game
 * has ended. With IncludeSumup the grid has 37 columns: the left player's block at 0–14, a
 * per-player statistics block at 16–20 and the right player's block from 22; without it a single
 * 17-column block is used. NewInstance constructs the dialog with its computed title and then
 * calls Init and AdjustSize; the constructor takes the snapshot first, so RoundResults is set
 * before Init. Update refreshes the title, retakes the snapshot and then calls the base Update,
 * while scores, hands, forfeits and time settings are read live from the static ClassicClient.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Classic.pages;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.pages;
using Classic.connection;
using Classic.utils;
using static TalreLia.tools.TextTool;
using static TalreLia.pages.BasePage;
using System;

namespace Classic.dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DesktopClassicRoadMapDialog : DesktopRoadMapDialog, IRoadMapDialog
	{
		private const int LEFT_TIME_ROW_WIDTH_SCALE = 3;

		private const int NUMBER_ROW_WIDTH_SCALE = 3;

		/// <summary>
		/// Copy of ClassicClient.RoundsResults keyed by round number; HandleRows reads keys
		/// 1..Count in order, so the keys must run from 1 without gaps or the lookup throws
		/// KeyNotFoundException.
		/// </summary>
		protected Dictionary<int, ClassicRoundResult> RoundResults { get; set; }

		protected OnlinePlayer LeftPlayer { get; }

		protected OnlinePlayer RightPlayer { get; }

		public bool IncludeSumup { get; }

		public bool IsRanked { get; }

		private static BoardPage BoardPage
		{
			get
			{
				// The cast throws InvalidCastException when the current page is not a BoardPage,
				// so IsGameEnded can only be read while the board page is current.
				return (BoardPage) TalreLia.tools.PlatformDependant.CurrentPage;
			}
		}

		protected static ClassicClient ClassicClient
		{
			get
			{
				// Same cast rule: every static helper here assumes the current client is a
				// ClassicClient.
				return (ClassicClient) CurrentClient;
			}
		}

		public DesktopClassicRoadMapDialog(OnlinePlayer leftPlayer, OnlinePlayer rightPlayer, bool includeSumup, bool isRanked, string title, string dialogTag) : base(null, dialogTag, title)
		{
			InitializeComponent();
			LeftPlayer = leftPlayer;
			RightPlayer = rightPlayer;
			IncludeSumup = includeSumup;
			IsRanked = isRanked;
			// Taken last, so RoundResults is already filled when NewInstance calls Init on the new
			// instance.
			UpdateClassicClientData();
		}

		private static string GetTitle(bool includeSumup, OnlinePlayer leftPlayer, OnlinePlayer rightPlayer, bool isRanked)
		{
			// The pair is only read for the per-player title and only once the game has ended.
			Pair<GameResultPlayerState, GameResultPlayerState> playerResultState = GetPlayersResultState(leftPlayer, rightPlayer);
			// The per-player sheet shows the name, the result once the game has ended, then rank
			// and rating change when ranked, e.g. "Feuille de route de <name> (victoire) | <rank>
			// (+7)"; the match sheet has a fixed title.
			if (!includeSumup)
			{
				return "Feuille de route de " + leftPlayer.TruncatedName + (ClassicClient.IsGameEnded ? GetPlayerStateTitleText(playerResultState.first) : "") + GetPlayerEloTitleText(leftPlayer, isRanked);
			}
			return "Feuille de match";
		}

		protected static string GetPlayerEloTitleText(IOnlinePlayer player, bool isRanked)
		{
			if (isRanked)
			{
				// Null when no rating change is recorded for this player, which drops the
				// parenthesised part below.
				int? eloEvol = !ClassicClient.PlayersEloEvol.ContainsKey(player.Id) ? null : new int?(ClassicClient.PlayersEloEvol[player.Id]);
				// The sign is written by hand and the magnitude comes from Math.Abs, so -12 gives
				// "-12", 7 gives "+7" and 0 gives "+0".
				string eloEvolStr = !eloEvol.HasValue ? "" : (eloEvol.GetValueOrDefault() >= 0 & eloEvol.HasValue ? "+" : "-") + Math.Abs(eloEvol.Value).ToString();
				// With no recorded change the text is just " | <rank>".
				return " | " + player.RankStr + (string.IsNullOrWhiteSpace(eloEvolStr) ? "" : " (" + eloEvolStr + ")");
			}
			return "";
		}

		private static string GetPlayerStateTitleText(GameResultPlayerState resultPlayerState)
		{
			// Only EQUALITY, WIN and FORFEIT have their own text; LOSS and any other state,
			// DEFAULT included, fall through to the defeat label.
			switch (resultPlayerState)
			{
				case GameResultPlayerState.EQUALITY:
					return " (match nul)";
				case GameResultPlayerState.WIN:
					return " (victoire)";
				case GameResultPlayerState.FORFEIT:
					return " (abandon)";
			}
			return " (défaite)";
		}

		private void UpdateClassicClientData()
		{
			// The Dictionary constructor copies the entries, so later changes to the client's
			// results stay hidden until Update runs again.
			RoundResults = new Dictionary<int, ClassicRoundResult>(ClassicClient.RoundsResults);
		}

		public void Update()
		{
			// The snapshot must be retaken before Update(null) so the rebuild reads current
			// rounds; the title uses live client state and does not depend on the snapshot.
			UpdateTitle();
			UpdateClassicClientData();
			Update(null);
		}

		protected virtual void UpdateTitle()
		{
			base.UpdateTitle(GetTitle(IncludeSumup, LeftPlayer, RightPlayer, IsRanked));
		}

		protected override DialogManager.DialogWidth DialogWidth
		{
			get
			{
				// The per-player sheet has 17 columns and fits the WIDE size.
				if (!IncludeSumup)
				{
					return DialogManager.DialogWidth.WIDE;
				}
				// The sumup layout needs the wider VERY_WIDE size for its 37 columns.
				return DialogManager.DialogWidth.VERY_WIDE;
			}
		}

		public static DesktopClassicRoadMapDialog NewInstance(OnlinePlayer leftPlayer, OnlinePlayer rightPlayer, bool includeSumup, bool isRanked)
		{
			// The title is computed up front because the base constructor takes it; Init and
			// AdjustSize then run in that order on the constructed dialog.
			DesktopClassicRoadMapDialog classicRoadMapDialog = new DesktopClassicRoadMapDialog(leftPlayer, rightPlayer, includeSumup, isRanked, GetTitle(includeSumup, leftPlayer, rightPlayer, isRanked), "desktop_classic_road_map_dialog");
			classicRoadMapDialog.Init();
			classicRoadMapDialog.AdjustSize();
			return classicRoadMapDialog;
		}

		/// <summary>
		/// Left empty: TitleRowsNumber is 1, so only the header row sits above the turns.
		/// </summary>
		protected override void AddOverTitleRows(Grid grid)
		{
		}

		protected override void AddTitleColumns(Grid grid)
		{
			// Headers go on row 0 at even columns; x steps by 2 to skip the odd separator columns.
			// With sumup the loop runs twice, for the left block (0–14) and the right block
			// (22–36). Without sumup a single pass writes 9 headers at columns 0–16, Temps
			// included.
			int x = 0;
			int size = IncludeSumup ? 2 : 1;
			for (int i = 0; i < size; i++)
			{
				AddTitleColumn(grid, "Cp", x, 0, true, false, null, GameResultPlayerState.LOSS);
				x+=2;
				AddTitleColumn(grid, "Tirage", x, 0, true, false, null, GameResultPlayerState.LOSS);
				x += 2;
				AddTitleColumn(grid, "Mot", x, 0, true, false, null, GameResultPlayerState.LOSS);
				x += 2;
				AddTitleColumn(grid, "Place", x, 0, true, false, null, GameResultPlayerState.LOSS);
				x += 2;
				AddTitleColumn(grid, "Pts", x, 0, true, false, null, GameResultPlayerState.LOSS);
				x += 2;
				AddTitleColumn(grid, "Pén.", x, 0, true, false, null, GameResultPlayerState.LOSS);
				x += 2;
				AddTitleColumn(grid, "Cumul", x, 0, true, false, null, GameResultPlayerState.LOSS);
				x += 2;
				if (!IncludeSumup)
				{
					AddTitleColumn(grid, "Temps", x, 0, true, false, null, GameResultPlayerState.LOSS);
					x += 2;
				}
				AddTitleColumn(grid, "Tps restant", x, 0, true, false, null, GameResultPlayerState.LOSS);
				x += 2;
				// The first pass also writes the player-name headers at 16 and 20 with an empty
				// header at 18 between them, each name carrying the player's colour and result
				// state; a missing right player gets an empty name in gray.
				if (IncludeSumup && i == 0)
				{
					Pair<GameResultPlayerState, GameResultPlayerState> playerResultState = GetPlayersResultState(LeftPlayer, RightPlayer);
					AddTitleColumn(grid, LeftPlayer.TruncatedName, x, 0, true, false, ClassicClient.GetPlayerColor(LeftPlayer.Id), playerResultState.first, true);
					x += 2;
					AddTitleColumn(grid, "", x, 0, true, false, null, GameResultPlayerState.LOSS);
					x += 2;
					AddTitleColumn(grid, (RightPlayer != null) ? RightPlayer.TruncatedName : "", x, 0, true, false, (RightPlayer != null) ? ClassicClient.GetPlayerColor(RightPlayer.Id) : Microsoft.Maui.Graphics.Colors.Gray, playerResultState.second, true);
					x += 2;
				}
			}

		}

		protected static Pair<GameResultPlayerState, GameResultPlayerState> GetPlayersResultState(IOnlinePlayer leftPlayer, IOnlinePlayer rightPlayer)
		{
			List<string> winnerPlayersIds = ClassicClient.IsGameEnded ? ClassicClient.GetWinnerPlayersIds() : null;
			// A single winner id gives WIN, checked before the forfeit test, and several winner
			// ids give EQUALITY. Before the game ends the winner list is null, so a player has no
			// result (DEFAULT) unless they forfeited.
			GameResultPlayerState leftPlayerState = GetGameResultPlayerState(winnerPlayersIds, leftPlayer.Id, ClassicClient.IsForfeit(leftPlayer.Id));
			// With no right player the pair's second slot is LOSS.
			GameResultPlayerState rightPlayerState = rightPlayer != null ? GetGameResultPlayerState(winnerPlayersIds, rightPlayer.Id, ClassicClient.IsForfeit(rightPlayer.Id)) : GameResultPlayerState.LOSS;
			return new Pair<GameResultPlayerState, GameResultPlayerState>(leftPlayerState, rightPlayerState);
		}

		protected override Color RoadmapBackgroundColor
		{
			get
			{
				return ClassicColors.desktopRoadMapBackgroundColor;
			}
		}

		/// <summary>
		/// One title row and no over-title row, then one row per turn or summary line.
		/// </summary>
		protected override RowDefinitionCollection GetRowDefinitions()
		{
			RowDefinitionCollection rowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = ROUND_ITEM_HEIGHT } };
			// Example: 12 turns on a finished game without sumup give 1 header row plus 13 rows.
			for (int i = 0; i < RowsNumber; i++)
			{
				rowDefinitions.Add(new RowDefinition(){Height = ROUND_ITEM_HEIGHT});
			}
			return rowDefinitions;
		}

		protected override bool ShouldAdditionalRoadMapLabelBeVisible
		{
			get
			{
				// True only when neither player has a round yet, the same case in which RowsNumber
				// is 0.
				return RoundsNumber == 0;
			}
		}

		protected override int RoundsNumber
		{
			get
			{
				// The longer of the two players' round counts, e.g. 5 for left and 4 for right
				// gives 5; a missing right player counts as 0.
				return Math.Max(GetRoundsNumber(LeftPlayer.Id), (RightPlayer != null) ? GetRoundsNumber(RightPlayer.Id) : 0);
			}
		}

		protected override int TitleRowsNumber
		{
			get
			{
				return 1;
			}
		}

		protected override int RowsNumber
		{
			get
			{
				// No rounds yet gives no data rows, even with sumup.
				if (RoundsNumber <= 0)
				{
					return 0;
				}
				// Example with sumup: 5 rounds during play give max(5, 9) = 9; 12 rounds after the
				// end give max(13, 11) = 13.
				return Math.Max(PlayerRoadmapRowsNumber, IncludeSumup ? GameSumupRowsNumber : 0);
			}
		}

		protected virtual int PlayerRoadmapRowsNumber
		{
			get
			{
				// The extra row at game end holds the Reliquat line written by HandleRows.
				return RoundsNumber + (IsGameEnded ? 1 : 0);
			}
		}

		protected virtual int GameSumupRowsNumber
		{
			get
			{
				// Nine statistic lines from HandleSumupRows (Score through Lettres jouées), plus a
				// blank line and Reliquat once the game has ended.
				return 9 + (IsGameEnded ? 2 : 0);
			}
		}

		protected static bool IsGameEnded
		{
			get
			{
				// Read from the board page's training manager, whereas GetTitle and
				// GetPlayersResultState read ClassicClient.IsGameEnded.
				return BoardPage.TrainingManager.State == State.GAME_ENDED;
			}
		}

		protected override ColumnDefinitionCollection GetColumnDefinitions()
		{
			// Data columns sit at even indices with star widths and 1-unit separator columns at
			// odd indices, matching the x += 2 steps used when filling the grid. The first 13
			// entries are shared by both layouts.
			ColumnDefinitionCollection newColumnDefinitions = new ColumnDefinitionCollection();
			// Relative weights of the shared block: turn number 1, draw 4, word 4, place 1.5,
			// points 2, penalty 2, total 2.5.
			newColumnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(1.0, GridUnitType.Star)});
			newColumnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
			newColumnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(4.0, GridUnitType.Star)});
			newColumnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
			newColumnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(4.0, GridUnitType.Star)});
			newColumnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
			newColumnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(1.5, GridUnitType.Star)});
			newColumnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
			newColumnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(2.0, GridUnitType.Star)});
			newColumnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
			newColumnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(2.0, GridUnitType.Star)});
			newColumnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
			newColumnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(2.5, GridUnitType.Star)});
			ColumnDefinitionCollection columnDefinitions = newColumnDefinitions;
			// Without sumup, Temps is added at 14 and Tps restant follows at 16, giving 17
			// columns.
			if (!IncludeSumup)
			{
				columnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
				columnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(3.0, GridUnitType.Star)});
			}
			columnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
			columnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(3.0, GridUnitType.Star)});
			// With sumup, Tps restant is at 14, the statistics block at 16–20 is set off by 3-unit
			// columns at 15 and 21, and the right player's block repeats the shared widths from 22
			// to 36.
			if (IncludeSumup)
			{
				columnDefinitions.Add(new ColumnDefinition(){Width = 3.0});
				columnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(3.0, GridUnitType.Star)});
				columnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
				columnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(3.0, GridUnitType.Star)});
				columnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
				columnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(3.0, GridUnitType.Star)});
				columnDefinitions.Add(new ColumnDefinition(){Width = 3.0});
				columnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(1.0, GridUnitType.Star)});
				columnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
				columnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(4.0, GridUnitType.Star)});
				columnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
				columnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(4.0, GridUnitType.Star)});
				columnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
				columnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(1.5, GridUnitType.Star)});
				columnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
				columnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(2.0, GridUnitType.Star)});
				columnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
				columnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(2.0, GridUnitType.Star)});
				columnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
				columnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(2.5, GridUnitType.Star)});
				columnDefinitions.Add(new ColumnDefinition(){Width = 1.0});
				columnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(3.0, GridUnitType.Star)});
			}
			return columnDefinitions;
		}

		protected override void HandleVerticalSeparators(Grid grid)
		{
			// Separators go on each odd column, mirroring GetColumnDefinitions; the two calls
			// passing 3 instead of 1 are columns 15 and 21, the 3-unit columns around the
			// statistics block.
			int columnIndex = 1;
			CreateVerticalSeparator(grid, columnIndex, 1);
			columnIndex += 2;
			CreateVerticalSeparator(grid, columnIndex, 1);
			columnIndex += 2;
			CreateVerticalSeparator(grid, columnIndex, 1);
			columnIndex += 2;
			CreateVerticalSeparator(grid, columnIndex, 1);
			columnIndex += 2;
			CreateVerticalSeparator(grid, columnIndex, 1);
			columnIndex += 2;
			CreateVerticalSeparator(grid, columnIndex, 1);
			columnIndex += 2;
			if (!IncludeSumup)
			{
				CreateVerticalSeparator(grid, columnIndex, 1);
				columnIndex += 2;
			}
			CreateVerticalSeparator(grid, columnIndex, 1);
			columnIndex += 2;
			if (IncludeSumup)
			{
				CreateVerticalSeparator(grid, columnIndex, 3);
				columnIndex += 2;
				CreateVerticalSeparator(grid, columnIndex, 1);
				columnIndex += 2;
				CreateVerticalSeparator(grid, columnIndex, 1);
				columnIndex += 2;
				CreateVerticalSeparator(grid, columnIndex, 3);
				columnIndex += 2;
				CreateVerticalSeparator(grid, columnIndex, 1);
				columnIndex += 2;
				CreateVerticalSeparator(grid, columnIndex, 1);
				columnIndex += 2;
				CreateVerticalSeparator(grid, columnIndex, 1);
				columnIndex += 2;
				CreateVerticalSeparator(grid, columnIndex, 1);
				columnIndex += 2;
				CreateVerticalSeparator(grid, columnIndex, 1);
				columnIndex += 2;
				CreateVerticalSeparator(grid, columnIndex, 1);
				columnIndex += 2;
				CreateVerticalSeparator(grid, columnIndex, 1);
				columnIndex += 2;
			}
		}

		protected override void HandleRows(Grid grid)
		{
			// Walks the rounds in key order, keeping running totals and remaining clocks for two
			// ids: playerId and playerBonusesId. Rounds by the left or right player get a row,
			// while rounds by any other id still feed the totals. After the rounds, a finished
			// game adds a Reliquat row per player, and the statistics block is drawn last.
			int playerTotal = 0;
			int playerBonusesTotal = 0;
			// Clocks are in milliseconds like TimeMs and the 60000 bonus, e.g. a PlayerTime of
			// 1500 starts at 1,500,000; delayed games start at 0.
			int time1 = ClassicClient.IsDelayedGame ? 0 : ClassicClient.TimeSettings.PlayerTime * 1000;
			int time2 = ClassicClient.IsDelayedGame ? 0 : ClassicClient.TimeSettings.PlayerTime * 1000;
			bool player1Bonused = false;
			bool player2Bonused = false;
			int roundIndex = 0;
			// Spectators follow the left player; otherwise the local player's own id is used, even
			// when they are the right player.
			string playerId = ClassicClient.IsSpectatingOrWaitingForNewGame ? LeftPlayer.Id : ClassicClient.PlayerId;
			// When RightPlayer is null this id is null; for a local right player it is the left
			// player's id.
			string playerBonusesId = ClassicClient.IsSpectatingOrWaitingForNewGame ? RightPlayer?.Id : (playerId.Equals(LeftPlayer.Id) ? RightPlayer?.Id : LeftPlayer.Id);
			for (int j = 1; j <= RoundResults.Count; j++)
			{
				ClassicRoundResult result = RoundResults[j];
				bool isLeft = result.PlayerId.Equals(LeftPlayer.Id);
				bool isRight = RightPlayer != null && result.PlayerId.Equals(RightPlayer.Id);
				// Every round is scored for both ids, whoever played it, so whatever ComputeScore
				// credits or charges to the other player lands in that player's running total.
				playerTotal += result.ComputeScore(playerId, ClassicClient.Settings, ClassicClient.IsDelayedGame);
				playerBonusesTotal += result.ComputeScore(playerBonusesId, ClassicClient.Settings, ClassicClient.IsDelayedGame);
				if (isLeft | isRight)
				{
					// The right player's cells start at column 22, the first column of the right
					// block in the sumup layout.
					int  i = isRight ? 22 : 0;
					// Row 0 is the header, so roundIndex counts displayed rows below it.
					int displayedRowIndex = TitleRowsNumber + roundIndex;
					// Cp shows the displayed row number, so in sumup a left turn and a right turn
					// drawn on one row share it.
					AddItemColumn(grid, (roundIndex + 1).ToString(), LabelType.BOLD, i, displayedRowIndex, Alignment.CENTER);
					i += 2;
					string tirageText = GetTirageText(result);
					AddItemColumn(grid, tirageText, LabelType.REGULAR, i, displayedRowIndex);
					i += 2;
					GetPlayedWord(result, out FormattedString wordText, out FormattedString posText, out FormattedString ptsText);
					AddItemColumn(grid, wordText, LabelType.SPANNABLE, i, displayedRowIndex);
					i += 2;
					AddItemColumn(grid, posText, LabelType.REGULAR, i, displayedRowIndex, Alignment.END);
					i += 2;
					AddItemColumn(grid, ptsText, LabelType.REGULAR, i, displayedRowIndex, Alignment.END);
					i += 2;
					// Only a directly preceding round by another player counts; if that round was
					// wrongly contested, the contest penalty is shown on this row.
					ClassicRoundResult prevResult = j > 1 && !RoundResults[j - 1].PlayerId.Equals(result.PlayerId) ? RoundResults[j - 1] : null;
					string penaltyText4Display1 = "";
					if (prevResult != null && prevResult.HasBeenWronglyContested)
					{
						// Math.Abs makes the sign of the setting irrelevant, and a zero penalty
						// shows nothing.
						int penaltyPoints = Math.Abs(ClassicClient.ContestPenaltyPoints);
						penaltyText4Display1 += ((penaltyPoints > 0) ? ("-" + penaltyPoints) : "");
					}
					string penaltyText4Display2 = result.AdditionalMinuteTriggered ? "-" + Math.Abs(ClassicClient.AdditionalMinutePenaltyPoints) : "";
					// Example: a contest penalty of 5 and an additional minute with penalty 10
					// give "-5/-10"; either penalty alone shows without the slash.
					string hyphen = (!string.IsNullOrEmpty(penaltyText4Display1) && !string.IsNullOrEmpty(penaltyText4Display2)) ? "/" : "";
					string penaltyText = penaltyText4Display1 + hyphen + penaltyText4Display2;
					AddItemColumn(grid, penaltyText, LabelType.REGULAR, i, displayedRowIndex, Alignment.END);
					i += 2;
					// Cumul shows the running total of whichever tracked id played this round.
					AddItemColumn(grid, (result.PlayerId.Equals(playerId) ? playerTotal : playerBonusesTotal).ToString(), LabelType.REGULAR, i, displayedRowIndex, Alignment.END);
					i += 2;
					int totalRoundTime = result.TimeMs;
					// The Temps column exists only in the 17-column layout.
					if (!IncludeSumup)
					{
						AddItemColumn(grid, TimeTool.FormatMsToHourMinSec((float)totalRoundTime, true, true), LabelType.REGULAR, i, displayedRowIndex, Alignment.END);
						i += 2;
					}
					// Remaining time drops by the round's duration and gains 60000 ms when the
					// additional minute was triggered, clamped at 0. Example: 10,000 left and a
					// 30,000 ms round with the minute give max(0, 40,000) = 40,000.
					if (result.PlayerId.Equals(playerId))
					{
						time1 = Math.Max(0, time1 - totalRoundTime + (result.AdditionalMinuteTriggered ? 60000 : 0));
					}
					else
					{
						time2 = Math.Max(0, time2 - totalRoundTime + (result.AdditionalMinuteTriggered ? 60000 : 0));
					}
					// The flag is sticky: once a player has had the additional minute, all of
					// their later remaining times are wrapped in parentheses.
					if (result.PlayerId.Equals(playerId))
					{
						player1Bonused |= result.AdditionalMinuteTriggered;
					}
					else
					{
						player2Bonused |= result.AdditionalMinuteTriggered;
					}
					bool minuteBonused = result.PlayerId.Equals(playerId) ? player1Bonused : player2Bonused;
					int millis = result.PlayerId.Equals(playerId) ? time1 : time2;
					string text = (minuteBonused ? "(" : "") + TimeTool.FormatMsToHourMinSec(millis, true, true) + (minuteBonused ? ")" : "");
					AddItemColumn(grid, text, LabelType.REGULAR, i, displayedRowIndex, Alignment.END);
					i += 2;
					// In sumup a left round stays on the same row when the next round is not the
					// left player's; a right round, the last round or a following left round moves
					// to the next row. The j >= Count test also keeps RoundResults[j + 1] from
					// being read past the last key.
					if (!IncludeSumup || j >= RoundResults.Count || RoundResults[j + 1].PlayerId.Equals(LeftPlayer.Id) || isRight)
					{
						roundIndex++;
					}
				}
			}
			if (IsGameEnded)
			{
				// One pass per present player, on the row after the last turn; the right player's
				// cells again start at 22.
				for (int i2 = 0; i2 < ((RightPlayer != null) ? 2 : 1); i2++)
				{
					string player = (i2 == 0) ? LeftPlayer.Id : RightPlayer.Id;
					int i3 = (i2 == 0) ? 0 : 22;
					int displayedRowIndex2 = TitleRowsNumber + roundIndex;
					// Blank cells for Cp, Place and the time columns (14, plus 16 without sumup).
					List<int> columnsIndices = new List<int>
					{
						i3,
						6 + i3,
						14 + i3
					};
					if (!IncludeSumup)
					{
						columnsIndices.Add(16 + i3);
					}
					foreach (int columnsIndice in columnsIndices)
					{
						AddItemColumn(grid, "", LabelType.REGULAR, columnsIndice, displayedRowIndex2);
					}
					// Reliquat sits under Tirage, the hand under Mot, points gained under Pts,
					// points lost under Pén. and the final score in bold under Cumul.
					AddItemColumn(grid, "Reliquat", LabelType.REGULAR, 2 + i3, displayedRowIndex2);
					AddItemColumn(grid, GetCurrentReliquateHandLetters(player), LabelType.REGULAR, 4 + i3, displayedRowIndex2);
					AddItemColumn(grid, GetReliquatePointsToAddStr(player), LabelType.REGULAR, 8 + i3, displayedRowIndex2, Alignment.END);
					AddItemColumn(grid, GetReliquatePointsToRemoveStr(player), LabelType.REGULAR, 10 + i3, displayedRowIndex2, Alignment.END);
					AddItemColumn(grid, ((int)ClassicClient.GetScore(player, -1)).ToString(), LabelType.BOLD, 12 + i3, displayedRowIndex2, Alignment.END);
				}
			}
			if (IncludeSumup)
			{
				HandleSumupRows(grid);
			}
		}

		protected static FormattedString GetCurrentReliquateHandLetters(string playerId)
		{
			HandLetters playerHand = ClassicClient.GetCurrentHandLetters(playerId);
			// An empty hand shows "-"; the string converts implicitly to FormattedString.
			return (playerHand.LettersNumber > 0 ? playerHand.AlphaSortedHandLettersStringQuestionMark : "-");
		}

		protected static string GetReliquatePointsToAddStr(string playerId)
		{
			// Players who forfeited or won by forfeit get nothing; otherwise the bonus appears
			// only when some player ran out of letters, as the other players' leftover points.
			if (((!ClassicClient.IsForfeit(playerId) && !ClassicClient.WonByForfeit(playerId)) & ClassicClient.SomePlayerRanOutOfLettersAtGameEnd))
			{
				return "+" + ClassicClient.GetOtherPlayersReliquatePoints(playerId);
			}
			return "";
		}

		protected static string GetReliquatePointsToRemoveStr(string playerId)
		{
			// Unlike the bonus, this is shown whether or not anyone ran out of letters; only
			// forfeit outcomes suppress it.
			bool playerToRemove = !ClassicClient.IsForfeit(playerId) && !ClassicClient.WonByForfeit(playerId);
			HandLetters playerHand = ClassicClient.GetCurrentHandLetters(playerId);
			if (!playerToRemove)
			{
				return "";
			}
			return "-" + playerHand.HandPoints;
		}

		protected static void GetPlayedWord(ClassicRoundResult roundResult, out FormattedString wordOrRejectedLetters, out FormattedString positionStr, out FormattedString pointsStr, bool wordInBold = false)
		{
			// Fills the Mot, Place and Pts cells for one round. A validated word is drawn with its
			// jokers coloured, in bold when it is a scrabble or wordInBold is set. A rightly
			// contested word has all three cells wrapped in parentheses, e.g. 24 points shows
			// "(24)".
			if (roundResult.HasWordBeenValidated)
			{
				NewWord word = roundResult.BuildNewWord;
				bool wrongField = roundResult.HasBeenRightlyContested;
				wordOrRejectedLetters = GetJokerColoredWord(DefaultPlainTextFontType, word, IsGameEnded, ItemFontSize, wordInBold || word.IsScrabble);
				if (wrongField)
				{
					// The spans are inserted at both ends, so the parentheses wrap the coloured
					// word without rebuilding it.
					wordOrRejectedLetters.Spans.Insert(0, new Span {Text = "(", FontSize = ItemFontSize, FontFamily = GetFont(DefaultPlainTextFontType, CustomFontWeight.BOLD)});
					wordOrRejectedLetters.Spans.Add(new Span {Text = ")", FontSize = ItemFontSize, FontFamily = GetFont(DefaultPlainTextFontType, CustomFontWeight.BOLD)});
				}
				positionStr = (wrongField ? "(" : "") + word.PositionString + (wrongField ? ")" : "");
				pointsStr = (wrongField ? "(" : "") + word.Points + (wrongField ? ")" : "");
				return;
			}
			// Anything other than a validated word leaves Place and Pts empty, and Mot shows the
			// letter exchange, a forfeit marker or nothing.
			pointsStr = "";
			positionStr = "";
			if (roundResult.HasLettersBeenSwitched)
			{
				// The exchanged letters themselves appear only when private information may be
				// shown, with spaces written as '?'; otherwise only their count is given.
				if (CanDisplayPrivateInformation(roundResult))
				{
					wordOrRejectedLetters = MakeBoldAndItalicAndRed(DefaultPlainTextFontType, "&&-" + string.Join("", roundResult.SwitchedLetters).Replace(' ', '?') + "&&", ItemFontSize);
					return;
				}
				wordOrRejectedLetters = MakeBoldAndItalicAndRed(DefaultPlainTextFontType, "&&- " + HandlePlural(roundResult.SwitchedLetters.Count(), "lettre") + "&&", ItemFontSize);
				return;
			}
			else
			{
				if (roundResult.ForfeitedDuringItsTurn)
				{
					wordOrRejectedLetters = MakeBold(DefaultPlainTextFontType, "//Abandon//", ItemFontSize);
					return;
				}
				wordOrRejectedLetters = "";
				return;
			}
		}

		private static bool CanDisplayPrivateInformation(ClassicRoundResult roundResult)
		{
			// Draws and exchanged letters are private: shown after the game, to spectators or
			// players waiting for a new game, and for the local player's own rounds.
			return IsGameEnded || ClassicClient.IsSpectatingOrWaitingForNewGame || IsMyRound(roundResult);
		}

		private static bool IsMyRound(ClassicRoundResult classicRoundResult)
		{
			return ClassicClient.PlayerId.Equals(classicRoundResult.PlayerId);
		}

		private void HandleSumupRows(Grid grid)
		{
			// Writes the statistics block in columns 16 (left value), 18 (label) and 20 (right
			// value), starting at row 1 under the name headers. It writes nine lines, plus a blank
			// line and Reliquat after the game ends, matching GameSumupRowsNumber; the right
			// column stays empty without a right player.
			int row = 1;
			int firstColumn = 16;
			int middleColumn = firstColumn + 2;
			int rightColumn = middleColumn + 2;
			// The invariant culture keeps the score's formatting independent of the device locale.
			AddItemColumn(grid, ClassicClient.GetScore(LeftPlayer.Id).ToString(CultureInfo.InvariantCulture), LabelType.REGULAR, firstColumn, row, Alignment.END);
			AddItemColumn(grid, "Score", LabelType.REGULAR, middleColumn, row, Alignment.END);
			AddItemColumn(grid, (RightPlayer != null) ? ClassicClient.GetScore(RightPlayer.Id).ToString(CultureInfo.InvariantCulture) : "", LabelType.REGULAR, rightColumn, row, Alignment.END);
			row++;
			AddItemColumn(grid, GetScrabblesNumber(LeftPlayer.Id).ToString(), LabelType.REGULAR, firstColumn, row, Alignment.END);
			AddItemColumn(grid, "Scrabbles", LabelType.REGULAR, middleColumn, row, Alignment.END);
			AddItemColumn(grid, (RightPlayer != null) ? GetScrabblesNumber(RightPlayer.Id).ToString() : "", LabelType.REGULAR, rightColumn, row, Alignment.END);
			row++;
			AddItemColumn(grid, GetUsedJokersText(LeftPlayer.Id), LabelType.REGULAR, firstColumn, row, Alignment.END);
			AddItemColumn(grid, "Jokers", LabelType.REGULAR, middleColumn, row, Alignment.END);
			AddItemColumn(grid, (RightPlayer != null) ? GetUsedJokersText(RightPlayer.Id) : "", LabelType.REGULAR, rightColumn, row, Alignment.END);
			row++;
			AddItemColumn(grid, GetUsedExpensiveLettersText(LeftPlayer.Id), LabelType.REGULAR, firstColumn, row, Alignment.END);
			AddItemColumn(grid, "Lettres chères", LabelType.REGULAR, middleColumn, row, Alignment.END);
			AddItemColumn(grid, (RightPlayer != null) ? GetUsedExpensiveLettersText(RightPlayer.Id) : "", LabelType.REGULAR, rightColumn, row, Alignment.END);
			row++;
			AddItemColumn(grid, GetSumupRoundsNumber(LeftPlayer.Id).ToString(), LabelType.REGULAR, firstColumn, row, Alignment.END);
			AddItemColumn(grid, "Coups", LabelType.REGULAR, middleColumn, row, Alignment.END);
			AddItemColumn(grid, (RightPlayer != null) ? GetSumupRoundsNumber(RightPlayer.Id).ToString() : "", LabelType.REGULAR, rightColumn, row, Alignment.END);
			row++;
			AddItemColumn(grid, GetRejectsNumber(LeftPlayer.Id).ToString(), LabelType.REGULAR, firstColumn, row, Alignment.END);
			AddItemColumn(grid, "Nb rejets", LabelType.REGULAR, middleColumn, row, Alignment.END);
			AddItemColumn(grid, (RightPlayer != null) ? GetRejectsNumber(RightPlayer.Id).ToString() : "", LabelType.REGULAR, rightColumn, row, Alignment.END);
			row++;
			AddItemColumn(grid, GetContestsNumber(LeftPlayer.Id).ToString(), LabelType.REGULAR, firstColumn, row, Alignment.END);
			AddItemColumn(grid, "Contestations", LabelType.REGULAR, middleColumn, row, Alignment.END);
			AddItemColumn(grid, (RightPlayer != null) ? GetContestsNumber(RightPlayer.Id).ToString() : "", LabelType.REGULAR, rightColumn, row, Alignment.END);
			row++;
			AddItemColumn(grid, GetPenaltiesAmount(LeftPlayer.Id, ClassicClient.IsDelayedGame).ToString(), LabelType.REGULAR, firstColumn, row, Alignment.END);
			AddItemColumn(grid, "Pénalités", LabelType.REGULAR, middleColumn, row, Alignment.END);
			AddItemColumn(grid, (RightPlayer != null) ? GetPenaltiesAmount(RightPlayer.Id, ClassicClient.IsDelayedGame).ToString() : "", LabelType.REGULAR, rightColumn, row, Alignment.END);
			row++;
			AddItemColumn(grid, GetPlayedLettersNumber(LeftPlayer.Id).ToString(), LabelType.REGULAR, firstColumn, row, Alignment.END);
			AddItemColumn(grid, "Lettres jouées", LabelType.REGULAR, middleColumn, row, Alignment.END);
			AddItemColumn(grid, (RightPlayer != null) ? GetPlayedLettersNumber(RightPlayer.Id).ToString() : "", LabelType.REGULAR, rightColumn, row, Alignment.END);
			row++;
			if (IsGameEnded)
			{
				AddItemColumn(grid, "", LabelType.REGULAR, firstColumn, row, Alignment.END);
				AddItemColumn(grid, "", LabelType.REGULAR, middleColumn, row, Alignment.END);
				AddItemColumn(grid, "", LabelType.REGULAR, rightColumn, row, Alignment.END);
				row++;
				AddItemColumn(grid, GetReliquateLettersText(LeftPlayer.Id), LabelType.REGULAR, firstColumn, row, Alignment.END);
				AddItemColumn(grid, "Reliquat", LabelType.REGULAR, middleColumn, row, Alignment.END);
				AddItemColumn(grid, (RightPlayer != null) ? GetReliquateLettersText(RightPlayer.Id) : "", LabelType.REGULAR, rightColumn, row, Alignment.END);
			}
		}

		protected int GetScrabblesNumber(string playerId)
		{
			// Only validated words that were not rightly contested count; jokers, expensive
			// letters and played letters below use the same filter.
			return RoundResults.Values.Count((ClassicRoundResult roundResult) => roundResult.PlayerId.Equals(playerId) && roundResult.HasWordBeenValidated && !roundResult.HasBeenRightlyContested && roundResult.Word.IsScrabble);
		}

		protected int GetRoundsNumber(string playerId)
		{
			return RoundResults.Values.Count((roundResult) => roundResult.PlayerId.Equals(playerId));
		}

		protected int GetSumupRoundsNumber(string playerId)
		{
			// Counting stops at the player's first round whose time expired. After the game ends,
			// skipped rounds count only when a later non-skipped round follows, so trailing skips
			// are dropped; during play every skip counts. Example: play, skip, skip, play, skip
			// gives 4 after the end and 5 during play.
			int roundsNumber = 0;
			int scipippedRoundsNumber = 0;
			foreach (ClassicRoundResult roundResult in RoundResults.Values.Where((roundResult) => roundResult.PlayerId.Equals(playerId)))
			{
				if (roundResult.HasTimeExpired)
				{
					return roundsNumber;
				}
				if (!roundResult.HasRoundBeenSkipped)
				{
					roundsNumber += 1 + scipippedRoundsNumber;
					scipippedRoundsNumber = 0;
				}
				else if (IsGameEnded)
				{
					scipippedRoundsNumber++;
				}
				else
				{
					roundsNumber++;
				}
			}
			return roundsNumber;
		}

		protected string GetUsedJokersText(string playerId)
		{
			// The result is the count followed by the replacement letters, e.g. two jokers played
			// as E and A give "2 (EA)"; no joker gives "0".
			List<char> usedJokerReplacements = new List<char>();
			foreach (ClassicRoundResult roundResult in RoundResults.Values.Where((roundResult) => roundResult.PlayerId.Equals(playerId) && roundResult.HasWordBeenValidated && !roundResult.HasBeenRightlyContested && roundResult.Word.DidUseJoker(roundResult.LettersOnBoardYetIndices)))
			{
				usedJokerReplacements.AddRange(roundResult.Word.GetUsedJokerReplacementLetters(roundResult.LettersOnBoardYetIndices));
			}
			return usedJokerReplacements.Count + (usedJokerReplacements.Any() ? " (" + string.Join("", usedJokerReplacements) + ")" : "");
		}

		protected string GetUsedExpensiveLettersText(string playerId)
		{
			List<char> expensiveLetters = new List<char>();
			foreach (ClassicRoundResult roundResult in RoundResults.Values.Where((roundResult) => roundResult.PlayerId.Equals(playerId) && roundResult.HasWordBeenValidated && !roundResult.HasBeenRightlyContested))
			{
				expensiveLetters.AddRange(roundResult.Word.GetExpensiveLettersFromHand(roundResult.LettersOnBoardYetIndices));
			}
			// The letters are sorted before joining, so the text reads "count (letters)" in char
			// order, or "0" when there are none.
			expensiveLetters.Sort();
			return expensiveLetters.Count + (expensiveLetters.Any() ? " (" + string.Join("", expensiveLetters) + ")" : "");
		}

		protected int GetRejectsNumber(string playerId)
		{
			// A round counts as a reject when its letters were exchanged.
			return RoundResults.Values.Count((ClassicRoundResult roundResult) => roundResult.PlayerId.Equals(playerId) && roundResult.HasLettersBeenSwitched);
		}

		protected int GetContestsNumber(string playerId)
		{
			// Counts the opponent's rounds that were wrongly contested; rounds played by this
			// player never count here.
			return RoundResults.Values.Count((ClassicRoundResult roundResult) => !roundResult.PlayerId.Equals(playerId) && roundResult.HasBeenWronglyContested);
		}

		protected int GetPenaltiesAmount(string playerId, bool isDelayedGame)
		{
			// Sums over all rounds: the player's own rounds add their own penalties under the game
			// settings, and other players' rounds add what ComputeOtherPlayerPenaltiesAmount
			// derives from the contest penalty.
			return RoundResults.Values.Sum((ClassicRoundResult roundResult) => roundResult.PlayerId.Equals(playerId) ? roundResult.ComputePlayerPenaltiesAmount(ClassicClient.Settings, isDelayedGame) : roundResult.ComputeOtherPlayerPenaltiesAmount(ClassicClient.ContestPenaltyPoints));
		}

		protected int GetPlayedLettersNumber(string playerId)
		{
			// Counts hand letters placed in words that stood, using the same filter as the
			// scrabble count.
			return RoundResults.Values.Where((roundResult) => roundResult.PlayerId.Equals(playerId) && roundResult.HasWordBeenValidated && !roundResult.HasBeenRightlyContested).Sum((roundResult) => roundResult.HandWordLettersUsed.Count);
		}

		protected static string GetReliquateLettersText(string playerId)
		{
			HandLetters playerHand = ClassicClient.GetCurrentHandLetters(playerId);
			// An empty hand shows "-"; otherwise the count and the sorted letters, as in "2 (EK)".
			if (playerHand.LettersNumber <= 0)
			{
				return "-";
			}
			return playerHand.LettersNumber + " (" + playerHand.AlphaSortedHandLettersStringQuestionMark + ")";
		}

		protected override StoredMoveResult GetStoredMoveResultAt(int roundIndex)
		{
			// Rows come from RoundResults in HandleRows, so this base lookup is not meant to be
			// reached here; the call is flagged and null returned.
			AssertTool.ShouldNotBeCalled();
			return null;
		}

		protected override string GetSumUpText()
		{
			// The match summary lives in the grid's statistics block, so there is no separate
			// text.
			return "";
		}

		protected static string GetTirageText(ClassicRoundResult roundResult)
		{
			// Empty when the draw belongs to another player and is still private; see
			// CanDisplayPrivateInformation.
			if (!CanDisplayPrivateInformation(roundResult))
			{
				return "";
			}
			return roundResult.HandLetters.HandLettersStringQuestionMark;
		}
	}
}
