/*
 * Shows a ranking as a dialog: a header row, then one row per entry in PlayerRanks, each a
 * three-column grid of rank, ELO and player name added to RankingLayoutVar. NewInstance builds the
 * dialog, sets its positive button, then calls Init, which fills the rows, and AdjustSize, in that
 * order. The button asks BasePage for the other ranking (top players or the asker's own position)
 * and then dismisses this dialog. Player names come from the licences database first, then from
 * the bot helper, and otherwise the raw id is shown in parentheses.
 */
using System;
using System.Collections.Generic;
using TalreLia.connection.clientserver;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using static TalreLia.pages.BasePage;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayersRankingDialog : BaseAskDialog
    {
        /// <summary>
        /// Rows are shown in list order and are not sorted here; InitRanking relies on equal ranks
        /// being next to each other to hide repeats.
        /// </summary>
        private List<PlayerRank> PlayerRanks { get; }
        /// <summary>
        /// True when the dialog lists the best players. It picks the button label and which ranking
        /// the switch requests.
        /// </summary>
        private bool IsTopRanking { get; }
        /// <summary>
        /// The row whose PlayerId equals this id gets a bold name.
        /// </summary>
        private string AskerPlayerId { get; }

        protected PlayersRankingDialog(List<PlayerRank> playerRanks, bool isTopRanking, string askerPlayerId) : base("Classement", null, "player_ranks_dialog")
        {
            InitializeComponent();
            // Stored before Init runs from NewInstance, because InitRanking reads these values.
            PlayerRanks = playerRanks;
            IsTopRanking = isTopRanking;
            AskerPlayerId = askerPlayerId;
        }

        public static PlayersRankingDialog NewInstance(List<PlayerRank> playerRanks, bool isTopRanking, string askerPlayerId)
        {
            var dialog = new PlayersRankingDialog(playerRanks, isTopRanking, askerPlayerId);
            // The label names the other ranking, so the top-players dialog offers "Votre
            // classement" and the other one offers "Meilleurs joueurs".
            dialog.SetButton(ButtonType.POSITIVE, isTopRanking ? "Votre classement" : "Meilleurs joueurs", () => dialog.SwitchPlayersRanking());
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }

        private void SwitchPlayersRanking()
        {
            // Requests the opposite of the ranking currently shown, then closes this dialog.
            BasePage.RetrieveRanking(!IsTopRanking);
            Dismiss(">SwitchPlayersRanking");
        }

        protected override void Init(TalreLia.pages.BasePage basePage = null)
        {
            base.Init(basePage);
            InitRanking();
        }

        private void InitRanking()
        {
            var titleLayout = CreateTitleLayout();
            RankingLayoutVar.Children.Add(titleLayout);
            // The lookup is loaded once and shared by every row instead of once per row.
            var players = DatabaseTool.GetPlayersFromLicenciesDatabase();
            for (var i = 0; i < PlayerRanks.Count; i++)
            {
                var playerRank = PlayerRanks[i];
                // The rank is shown only on the first row of a run of equal ranks. For ranks 1, 2,
                // 2, 4 the column shows 1, 2, blank, 4. When i is 0 the check short-circuits, so
                // index i - 1 is never read.
                var displayRank = i == 0 || !PlayerRanks[i - 1].Rank.Equals(playerRank.Rank);
                var playerLayout = CreatePlayerLayout(players, playerRank, displayRank);
                RankingLayoutVar.Children.Add(playerLayout);
            }
        }

        private static Grid CreateTitleLayout()
        {
            // The header is taller than a player row (25 against 20) and has a bottom margin of
            // 15. Its columns use the same 0.6:0.6:3 star ratios as the rows so they line up. The
            // name column gets 3/4.2, about 71% of the width.
            var layout = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 25, Margin = new Thickness(0, 0, 0, 15) };
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            // Font drops from 17 to 15 on tiny screens, both here and in every player row.
            int fontSize = BasePage.ScreenTool.IsTinyScreen() ? 15 : 17;
            var rankLabel = new CustomBoldLabel { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Text = "Rang", FontSize = fontSize, VerticalTextAlignment = TextAlignment.Center, MaxLines = 1, LineBreakMode = LineBreakMode.TailTruncation, TextColor = Colors.defaultTextColor };
            var eloLabel = new CustomBoldLabel { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Text = "ELO", FontSize = fontSize, VerticalTextAlignment = TextAlignment.Center, MaxLines = 1, LineBreakMode = LineBreakMode.TailTruncation, TextColor = Colors.defaultTextColor };
            var playerLabel = new CustomBoldLabel { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Text = "Joueur", FontSize = fontSize, VerticalTextAlignment = TextAlignment.Center, MaxLines = 1, LineBreakMode = LineBreakMode.TailTruncation, TextColor = Colors.defaultTextColor };
            layout.Add(rankLabel, 0, 0);
            layout.Add(eloLabel, 1, 0);
            layout.Add(playerLabel, 2, 0);
            return layout;
        }

        private Grid CreatePlayerLayout(IReadOnlyDictionary<string, OnlinePlayer> players, PlayerRank playerRank, bool displayRank)
        {
            var layout = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 20 };
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            int fontSize = BasePage.ScreenTool.IsTinyScreen() ? 15 : 17;
            var rankLabel = new CustomBoldLabel { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Text = playerRank.Rank.ToString(), FontSize = fontSize, VerticalTextAlignment = TextAlignment.Center, MaxLines = 1, LineBreakMode = LineBreakMode.TailTruncation, TextColor = Colors.defaultTextColor };
            var eloLabel = new CustomBoldLabel { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Text = playerRank.Elo.ToString(), FontSize = fontSize, VerticalTextAlignment = TextAlignment.Center, MaxLines = 1, LineBreakMode = LineBreakMode.TailTruncation, TextColor = Colors.defaultTextColor };
            CustomLabel playerLabel;
            // Only the asker's own name is bold. The rank and ELO labels are bold on every row.
            if (playerRank.PlayerId.Equals(AskerPlayerId))
            {
                playerLabel = new CustomBoldLabel();
            }
            else
            {
                playerLabel = new CustomRegularLabel();
            }
            playerLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            playerLabel.VerticalOptions = LayoutOptions.Center;
            playerLabel.Text = GetPlayerLabel(players, playerRank);
            playerLabel.FontSize = fontSize;
            playerLabel.VerticalTextAlignment = TextAlignment.Center;
            playerLabel.MaxLines = 1;
            playerLabel.LineBreakMode = LineBreakMode.TailTruncation;
            playerLabel.TextColor = Colors.defaultTextColor;
            // When the rank is hidden, column 0 stays empty. The rank label is still built but is
            // never added.
            if (displayRank) layout.Add(rankLabel, 0, 0);
            layout.Add(eloLabel, 1, 0);
            layout.Add(playerLabel, 2, 0);
            return layout;
        }

        private static string GetPlayerLabel(IReadOnlyDictionary<string, OnlinePlayer> players, PlayerRank playerRank)
        {
            // Lookup order: licences database, then bot ids with " (robot)" added. Any other id
            // "abc" is shown as "(abc)".
            if (players.ContainsKey(playerRank.PlayerId))
            {
                return players[playerRank.PlayerId].CompleteName;
            }
            if (OnlineBotHelper.IsBot(playerRank.PlayerId))
            {
                return OnlineBotHelper.GetBotName(playerRank.PlayerId) + " (robot)";
            }

            return "(" + playerRank.PlayerId + ")";
        }

        protected override Grid MainDialogLayout => PlayersRankingDialogMainLayoutVar;
        protected override Label DialogTitleLabel => PlayersRankingDialogTitleLabelVar;
        protected override Grid ButtonsGrid => PlayersRankingDialogButtonsGridVar;
        /// <summary>
        /// No message label, which matches the null message passed to the base constructor.
        /// </summary>
        protected override CustomSpannableLabel MessageLabel => null;
        protected override Grid CrossToQuitLayout => PlayersRankingDialogTitleLayoutVar;
    }
}
