/*
 * Builds the mobile version of the classic road map dialog: a scrolling column with an optional
 * recap of per-player totals, then one card per round played by the left or right player, then
 * end-of-game leftover-letter cards once the game has ended. NewInstance constructs the dialog and
 * then calls the base Init and AdjustSize. InitRoundsLayout assembles the recap grid from
 * InitRecapContent and the rounds grid from CreateItems, and hands them to AddRoundsView inside a
 * ScrollView. Row counts and heights come from properties (RowsNumber, GameSumupRowsNumber,
 * RecapHeight, RoundsTotalHeight) that must agree with the number of items the builders add.
 * Delayed games get shorter round cards without time or penalty rows, and their recap has no
 * contest or penalty rows; card colors follow play order, not screen side.
 */
using System;
using System.Globalization;
using System.Linq;
using Classic.connection;
using Classic.tools;
using Classic.uiutils;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.wpf;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Label = Microsoft.Maui.Controls.Label;

namespace Classic.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobileClassicRoadMapDialog : DesktopClassicRoadMapDialog
    {
        #region Colors

        /// <summary>
        /// Two palettes: the First* colors go to the player who moves first and the Second* colors
        /// to the other one, as decided by IsFirstPlayerToPlay, so a palette follows play order
        /// rather than left or right placement.
        /// </summary>
        private static readonly Color FirstPlayerBackgroundColor = Color.FromArgb("6EB69F");
        private static readonly Color SecondPlayerBackgroundColor = Color.FromArgb("6EA9B6");
        private static readonly Color FirstPlayerLightColor = Color.FromArgb("C5FFD9");
        private static readonly Color SecondPlayerLightColor = Color.FromArgb("A1FEFF");
        private static readonly Color FirstPlayerSeparatorColor = Color.FromArgb("AFEAC2");
        private static readonly Color SecondPlayerSeparatorColor = Color.FromArgb("88E7FF");
        private static readonly Color FirstPlayerPenaltyTextColor = Color.FromArgb("316948");
        private static readonly Color SecondPlayerPenaltyTextColor = Color.FromArgb("00679B");

        #endregion

        /// <summary>
        /// Round card heights. Delayed games use 70, which is two inner rows of 25 plus 10 padding
        /// above and below. Live games use 95, because a third inner row holds the running total
        /// and the times (3 * 25 + 20).
        /// </summary>
        private const int MOBILE_ROUND_DG_ITEM_HEIGHT = 70;
        private const int MOBILE_ROUND_LG_ITEM_HEIGHT = 95;
        /// <summary>
        /// Leftover card heights: 45 is one inner row of 25 plus the 10 padding on each side. The
        /// sumup variant reuses 70 because it stacks two inner rows.
        /// </summary>
        private const int MOBILE_ROUND_LAST_ITEM_HEIGHT = 45;
        private const int MOBILE_ROUND_SUMUP_LAST_ITEM_HEIGHT = MOBILE_ROUND_DG_ITEM_HEIGHT;

        /// <summary>
        /// Gap between round cards; RoundsTotalHeight counts one such gap between each pair of
        /// cards.
        /// </summary>
        private const int ROUNDS_ROW_SPACING = 8;

        /// <summary>
        /// Height of every inner line in round, leftover and recap cards; the card heights above
        /// are built from multiples of it.
        /// </summary>
        private const int INSIDE_ROW_HEIGHT = 25;

        /// <summary>
        /// Recap rows are 33 high: the 25-high inner row plus 4 padding above and below it in
        /// CreateRecapItem. Rows are 4 apart.
        /// </summary>
        private const int RECAP_ROW_SPACING = 4;
        private const int RECAP_ITEM_PADDING = 4;
        private const int RECAP_ROW_HEIGHT = 33;

        private static int FontSize
        {
            get { return 16; }
        }

        private int RoundItemHeight
        {
            // Must pick the same height as CreateItem, which tests IsDelayedGame in the same way,
            // or the reserved rows would not fit the cards.
            get => ClassicClient.IsDelayedGame ? MOBILE_ROUND_DG_ITEM_HEIGHT : MOBILE_ROUND_LG_ITEM_HEIGHT;
        }

        /// <summary>
        /// Set once in the constructor; decides which displayed player gets the first-player
        /// palette and hand icon.
        /// </summary>
        private bool IsLeftPlayerTheFirstOne { get; }

        /// <summary>
        /// Tablets get a very wide dialog, phones the full screen.
        /// </summary>
        protected override DialogManager.DialogWidth DialogWidth
        {
            get
            {
                return PlatformTool.IsTablet
                    ? DialogManager.DialogWidth.VERY_WIDE
                    : DialogManager.DialogWidth.FULL_SCREEN;
            }
        }

        /// <summary>
        /// GetTitle is static because it is evaluated inside the base constructor call, before this
        /// instance exists.
        /// </summary>
        public MobileClassicRoadMapDialog(OnlinePlayer leftPlayer, OnlinePlayer rightPlayer, bool isLeftPlayerTheFirstOne, bool includeSumup, bool isRanked) :
            base(
                leftPlayer,
                rightPlayer,
                includeSumup,
                isRanked,
                GetTitle(includeSumup, isRanked, leftPlayer),
                "mobile_classic_road_map_dialog"
            )
        {
            InitializeComponent();
            IsLeftPlayerTheFirstOne = isLeftPlayerTheFirstOne;
        }

        /// <summary>
        /// Factory that runs the setup steps in order: the constructor, then the base Init, then
        /// AdjustSize. A dialog built with the constructor alone has had neither call.
        /// </summary>
        public static MobileClassicRoadMapDialog NewInstance(OnlinePlayer leftPlayer, OnlinePlayer rightPlayer, bool isLeftPlayerTheFirstOne, bool includeSumup, bool isRanked)
        {
            MobileClassicRoadMapDialog mobileClassicRoadMapDialog = new MobileClassicRoadMapDialog(leftPlayer, rightPlayer, isLeftPlayerTheFirstOne, includeSumup, isRanked);
            mobileClassicRoadMapDialog.Init();
            mobileClassicRoadMapDialog.AdjustSize();
            return mobileClassicRoadMapDialog;
        }

        protected override int TitleRowsNumber => 0; // No title for mobile

        /// <summary>
        /// Otherwise one row per displayed round; the end-of-game leftover row is added separately
        /// by BuildRowsDefinitions and RoundsTotalHeight.
        /// </summary>
        protected override int RowsNumber => RoundsNumber <= 0
            ? 0 // No row if no round
            : PlayerRoadmapRowsNumber;

        protected override int PlayerRoadmapRowsNumber => RoundsNumber;

        /// <summary>
        /// Counts only the rounds of the two displayed players, and only the left player's when
        /// there is no right player. For example, 6 left rounds and 5 right rounds give 11 rows.
        /// </summary>
        protected override int RoundsNumber => GetRoundsNumber(LeftPlayer.Id) + (RightPlayer != null ? GetRoundsNumber(RightPlayer.Id) : 0);
        /// <summary>
        /// Each term must match a row that InitRecapContent adds, or rows and items fall out of
        /// step. For example, an ended live game has 8 + 2 + 1 = 11 rows, and an unfinished delayed
        /// game has 8.
        /// </summary>
        protected override int GameSumupRowsNumber => 8 // Return 8 items: Vs, score, scrabbles, jokers, expensive letters, rounds, rejects and played letters
                                                      + (!ClassicClient.IsDelayedGame ? 2 : 0) // No contest and penalty if delayed game
                                                      + (IsGameEnded ? 1 : 0); // 1 for total letter left scoring

        /// <summary>
        /// Left empty because the mobile layout has no title row; the title still reaches the base
        /// class through the constructor.
        /// </summary>
        protected override void UpdateTitle() { }

        /// <summary>
        /// Sumup dialogs get a fixed recap title. Otherwise an unranked dialog names the left
        /// player's road map, and a ranked one shows the left player's name followed by the text
        /// from GetPlayerEloTitleText.
        /// </summary>
        private static string GetTitle(bool includeSumup, bool isRanked, IOnlinePlayer player)
        {
            return includeSumup ? "Récap" : (!isRanked ? "Feuille de route de " + player.TruncatedName : player.TruncatedName + DesktopClassicRoadMapDialog.GetPlayerEloTitleText(player, isRanked));
        }


        /// <summary>
        /// Rows plus the gaps between them; for 11 rows this is 33 * 11 + 4 * 10 = 403. It is used
        /// for both the outer grid row and the recap grid's HeightRequest.
        /// </summary>
        private int RecapHeight => RECAP_ROW_HEIGHT * GameSumupRowsNumber + RECAP_ROW_SPACING * (GameSumupRowsNumber - 1);
        /// <summary>
        /// Round cards, plus the end-of-game card heights, plus one spacing per gap between all
        /// cards. For 10 live rounds of an ended game without sumup: 10 * 95 + 45 + (10 + 1 - 1) *
        /// 8 = 1075. With sumup, two 70-high cards and one extra gap are counted instead.
        /// </summary>
        private int RoundsTotalHeight => RowsNumber * RoundItemHeight // Players rounds height
                                         + (IsGameEnded ? (IncludeSumup ? MOBILE_ROUND_SUMUP_LAST_ITEM_HEIGHT * 2 : MOBILE_ROUND_LAST_ITEM_HEIGHT) : 0) // If game is ended, add the last items height
                                         + ((RowsNumber + (IsGameEnded ? (IncludeSumup ? 2 : 1) : 0) - 1) * ROUNDS_ROW_SPACING); // Space between the players rounds

        /// <summary>
        /// Stacks the recap above the rounds in a single-column grid whose row heights are the
        /// computed totals. The grid is wrapped in a ScrollView so long games can be scrolled.
        /// </summary>
        protected override void InitRoundsLayout()
        {
            Grid grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 20,
                RowDefinitions = new RowDefinitionCollection()
            };

            // The recap row exists only in sumup mode, so the rounds row is index 1 with a recap
            // and index 0 without.
            if (IncludeSumup) grid.RowDefinitions.Add(new RowDefinition { Height = RecapHeight });

            grid.RowDefinitions.Add(new RowDefinition { Height = RoundsTotalHeight });

            Grid recapGrid = TryInitRecap();
            Grid roundsGrid = CreateItems();

            if (recapGrid != null) grid.Add(recapGrid, 0, 0);
            grid.Add(roundsGrid, 0, recapGrid != null ? 1 : 0);

            ScrollView scrollView = new ScrollView
            {
                Content = grid
            };

            AddRoundsView(scrollView);
        }

        /// <summary>
        /// Returns null when IncludeSumup is false; InitRoundsLayout relies on that null to put the
        /// rounds grid in row 0.
        /// </summary>
        private Grid TryInitRecap()
        {
            Grid recapGrid = null;
            if (IncludeSumup)
            {
                recapGrid = InitRecapGrid();
                InitRecapContent(recapGrid);
            }
            return recapGrid;
        }

        /// <summary>
        /// Row definitions come from BuildRecapRowsDefinitions, one per GameSumupRowsNumber, so the
        /// grid has exactly as many rows as InitRecapContent fills.
        /// </summary>
        private Grid InitRecapGrid()
        {
            return new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = RecapHeight,
                RowSpacing = RECAP_ROW_SPACING,
                RowDefinitions = BuildRecapRowsDefinitions
            };
        }

        /// <summary>
        /// Adds recap rows in a fixed order, each at the next row index, with the left value, the
        /// title and the right value. The right value stays empty when there is no right player.
        /// The rows added here must match the count in GameSumupRowsNumber.
        /// </summary>
        private void InitRecapContent(Grid recapGrid)
        {
            int itemIdx = 0;
            // The first state belongs to the left player and the second to the right one; they
            // pick the icons shown next to each name.
            Pair<GameResultPlayerState, GameResultPlayerState> gameResult = GetPlayersResultState(LeftPlayer, RightPlayer);
            View playersItem = CreateRecapPlayersItem(gameResult.first, LeftPlayer.TruncatedName, gameResult.second, RightPlayer != null ? RightPlayer.TruncatedName : "");
            recapGrid.Add(playersItem, 0, itemIdx++);

            View scoreItem = CreateRecapItem("Score",
                ClassicClient.GetScore(LeftPlayer.Id).ToString(CultureInfo.InvariantCulture),
                RightPlayer != null ? ClassicClient.GetScore(RightPlayer.Id).ToString(CultureInfo.InvariantCulture) : "");
            recapGrid.Add(scoreItem, 0, itemIdx++);

            View scrabblesItem = CreateRecapItem("Scrabbles",
                GetScrabblesNumber(LeftPlayer.Id).ToString(),
                RightPlayer != null ? GetScrabblesNumber(RightPlayer.Id).ToString() : "");
            recapGrid.Add(scrabblesItem, 0, itemIdx++);

            View jokerItem = CreateRecapItem("Jokers",
                GetUsedJokersText(LeftPlayer.Id),
                RightPlayer != null ? GetUsedJokersText(RightPlayer.Id) : "");
            recapGrid.Add(jokerItem, 0, itemIdx++);

            View expensiveLettersItem = CreateRecapItem("Lettres chères",
                GetUsedExpensiveLettersText(LeftPlayer.Id),
                RightPlayer != null ? GetUsedExpensiveLettersText(RightPlayer.Id) : "");
            recapGrid.Add(expensiveLettersItem, 0, itemIdx++);

            View difiItem = CreateRecapItem("Coups",
                GetSumupRoundsNumber(LeftPlayer.Id).ToString(),
                RightPlayer != null ? GetSumupRoundsNumber(RightPlayer.Id).ToString() : "");
            recapGrid.Add(difiItem, 0, itemIdx++);

            View rejectsItem = CreateRecapItem("Rejets",
                GetRejectsNumber(LeftPlayer.Id).ToString(),
                RightPlayer != null ? GetRejectsNumber(RightPlayer.Id).ToString() : "");
            recapGrid.Add(rejectsItem, 0, itemIdx++);

            // Contest and penalty rows appear only in live games, matching the 2 counted in
            // GameSumupRowsNumber. Inside this branch IsDelayedGame is false, and that is what
            // GetPenaltiesAmount receives.
            if (!ClassicClient.IsDelayedGame)
            {
                View contestsItem = CreateRecapItem("Contestations",
                    GetContestsNumber(LeftPlayer.Id).ToString(),
                    RightPlayer != null ? GetContestsNumber(RightPlayer.Id).ToString() : "");
                recapGrid.Add(contestsItem, 0, itemIdx++);

                View penaltiesItem = CreateRecapItem("Pénalités",
                    GetPenaltiesAmount(LeftPlayer.Id, ClassicClient.IsDelayedGame).ToString(),
                    RightPlayer != null ? GetPenaltiesAmount(RightPlayer.Id, ClassicClient.IsDelayedGame).ToString() : "");
                recapGrid.Add(penaltiesItem, 0, itemIdx++);
            }

            View playedLettersItem = CreateRecapItem("Lettres jouées",
                GetPlayedLettersNumber(LeftPlayer.Id).ToString(),
                RightPlayer != null ? GetPlayedLettersNumber(RightPlayer.Id).ToString() : "");
            recapGrid.Add(playedLettersItem, 0, itemIdx++);

            // The leftover row appears only once the game has ended, matching the final 1 in
            // GameSumupRowsNumber.
            if (IsGameEnded)
            {
                View reliquateLettersItem = CreateRecapItem("Reliquat", GetReliquateLettersText(LeftPlayer.Id),
                    RightPlayer != null ? GetReliquateLettersText(RightPlayer.Id) : "");
                recapGrid.Add(reliquateLettersItem, 0, itemIdx++);
            }
        }

        /// <summary>
        /// The players row uses names as values and an icon derived from each result state. It
        /// passes outlineOnly so its background is drawn as an outline rather than filled.
        /// </summary>
        private static View CreateRecapPlayersItem(GameResultPlayerState leftPlayerState, string leftValue, GameResultPlayerState rightPlayerState, string rightValue)
        {
            string leftIconName = GetIconFromState(leftPlayerState);
            string rightIconName = GetIconFromState(rightPlayerState);

            return CreateRecapItem("VS", leftValue, rightValue, leftIconName, rightIconName, true);
        }

        /// <summary>
        /// Win, draw and forfeit get an icon name. A loss or the default state returns null, which
        /// makes CreateRecapItem show a plain label instead of a Hug.
        /// </summary>
        private static string GetIconFromState(GameResultPlayerState playerState)
        {
            switch (playerState)
            {
                case GameResultPlayerState.EQUALITY: return "dg_draw_icon";
                case GameResultPlayerState.WIN: return "dg_won_icon";
                case GameResultPlayerState.FORFEIT: return "mobile_forfeit_icon";
                case GameResultPlayerState.DEFAULT: case GameResultPlayerState.LOSS: return null;
                // Any state other than the handled ones throws, so a new result state must be
                // mapped here first.
                default: throw new ArgumentOutOfRangeException(nameof(playerState), playerState, null);
            }
        }

        /// <summary>
        /// Builds one recap row from a three-column inner grid: the left value at the start, the
        /// title centered in an auto-width column, and the right value at the end. The two star
        /// columns share the remaining width equally. The 25-high inner row plus 4 padding on each
        /// side fills the 33-high outer grid, and the rounded background is inserted behind it.
        /// </summary>
        private static View CreateRecapItem(string title, string leftValue, string rightValue, string leftIconName = null, string rightIconName = null, bool outlineOnly = false)
        {
            Grid layout = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = INSIDE_ROW_HEIGHT,
                Padding = RECAP_ITEM_PADDING,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = INSIDE_ROW_HEIGHT }
                }
            };

            Grid innerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = INSIDE_ROW_HEIGHT,
                ColumnSpacing = 5,
                Padding = new Thickness(10, 0),
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star }, // Left value
                    new ColumnDefinition { Width = GridLength.Auto }, // Title
                    new ColumnDefinition { Width = GridLength.Star }, // Right value
                }
            };

            // Without an icon name the value is a plain bold single-line label; otherwise it is a
            // Hug carrying the icon. Either one aligns to the start of the left column.
            View leftView = leftIconName == null ? (View)new CustomFancyBoldLabel
            {
                FontSize = FontSize,
                Text = leftValue,
                TextColor = Colors.defaultTextColor,
                LineBreakMode = LineBreakMode.NoWrap,
                MaxLines = 1,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            } : new Hug(leftValue, Colors.defaultTextColor, FontSize, leftIconName, true, true)
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };

            CustomRegularLabel titleLabel = new CustomFancyRegularLabel
            {
                FontSize = FontSize,
                Text = title,
                TextColor = Colors.defaultTextColor,
                LineBreakMode = LineBreakMode.NoWrap,
                MaxLines = 1,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            // Same choice as the left value, aligned to the end of the right column.
            View rightView = rightIconName == null ? (View)new CustomFancyBoldLabel
            {
                FontSize = FontSize,
                Text = rightValue,
                TextColor = Colors.defaultTextColor,
                LineBreakMode = LineBreakMode.NoWrap,
                MaxLines = 1,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
            } : new Hug(rightValue, Colors.defaultTextColor, FontSize, rightIconName, true, true)
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
            };

            innerGrid.Add(leftView, 0, 0);
            innerGrid.Add(titleLabel, 1, 0);
            innerGrid.Add(rightView, 2, 0);
            layout.Add(innerGrid, 0, 0);


            Grid recapGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = RECAP_ROW_HEIGHT,
                Children = { layout },
            };
            InitRoundCornersBackground(recapGrid, Colors.mainMenuNewButtonBackgroundColor, outlineOnly);

            return recapGrid;
        }

        /// <summary>
        /// One row per displayed round at the current card height. When the game has ended, one
        /// more row is added, sized for the sumup or the plain leftover card.
        /// </summary>
        private RowDefinitionCollection BuildRowsDefinitions
        {
            get
            {
                RowDefinitionCollection rowsDefinitions = new RowDefinitionCollection();
                for (int i = 0; i < RowsNumber; i++)
                {
                    rowsDefinitions.Add(new RowDefinition
                    {
                        Height = RoundItemHeight
                    });
                }

                if (IsGameEnded)
                {
                    rowsDefinitions.Add(new RowDefinition
                    {
                        Height = IncludeSumup ? MOBILE_ROUND_SUMUP_LAST_ITEM_HEIGHT : MOBILE_ROUND_LAST_ITEM_HEIGHT
                    });
                }
                return rowsDefinitions;
            }
        }

        /// <summary>
        /// One 33-high row per recap item. The count comes from GameSumupRowsNumber, so it follows
        /// the same live, delayed and ended rules.
        /// </summary>
        private RowDefinitionCollection BuildRecapRowsDefinitions
        {
            get
            {
                RowDefinitionCollection rowsDefinitions = new RowDefinitionCollection();
                for (int i = 0; i < GameSumupRowsNumber; i++)
                {
                    rowsDefinitions.Add(new RowDefinition
                    {
                        Height = RECAP_ROW_HEIGHT
                    });
                }
                return rowsDefinitions;
            }
        }

        /// <summary>
        /// Walks every round result in order and builds a card only for rounds played by a
        /// displayed player. Along the way it keeps running scores and remaining clock times for
        /// both sides. After the rounds it appends one leftover card per displayed player if the
        /// game has ended.
        /// </summary>
        private Grid CreateItems()
        {
            Grid grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = RoundsTotalHeight,
                RowDefinitions = BuildRowsDefinitions,
                RowSpacing = ROUNDS_ROW_SPACING,
            };

            // Running totals. Every round adds each displayed player's ComputeScore result, even a
            // round played by someone else, so a card shows the total reached after that round.
            int leftCumul = 0;
            int rightCumul = 0;
            // Live-game clocks start at the player time multiplied by 1000 into milliseconds. In
            // delayed games they stay 0 and no time is displayed.
            int leftTimeMsLeft = ClassicClient.IsDelayedGame ? 0 : ClassicClient.TimeSettings.PlayerTime * 1000;
            int rightTimeMsLeft = ClassicClient.IsDelayedGame ? 0 : ClassicClient.TimeSettings.PlayerTime * 1000;

            string leftPlayerId = LeftPlayer.Id;
            string rightPlayerId = RightPlayer?.Id;

            // Counts only displayed cards. It is the grid row, and the number printed on the card
            // is this value plus one, so the numbering skips other players' rounds.
            int itemIterator = 0;

            // RoundResults is read with keys 1 through Count, not 0 through Count - 1.
            for (int i = 1; i <= RoundResults.Count; i++)
            {
                ClassicRoundResult roundResult = RoundResults[i];

                bool leftPlayerMatch = roundResult.PlayerId.Equals(leftPlayerId);
                // rightPlayerId is null when there is no right player, so in that case no round
                // matches the right side.
                bool rightPlayerMatch = rightPlayerId != null && roundResult.PlayerId.Equals(RightPlayer.Id);

                leftCumul += roundResult.ComputeScore(leftPlayerId, ClassicClient.Settings, ClassicClient.IsDelayedGame);
                rightCumul += roundResult.ComputeScore(rightPlayerId, ClassicClient.Settings, ClassicClient.IsDelayedGame);

                if (!leftPlayerMatch && !rightPlayerMatch) // Not one of the displayed players, only the cumuls are updated
                    continue;

                int cumul = leftPlayerMatch ? leftCumul : rightCumul;
                int timeMs = roundResult.TimeMs;

                // Removing player's round response time
                if (leftPlayerMatch)
                {
                    // Remaining time drops by this round's duration, gains 60000 ms when the round
                    // triggered the additional minute, and is floored at 0. For example, with
                    // 600000 ms left, a 45000 ms round that triggered the extra minute leaves
                    // 600000 - 45000 + 60000 = 615000.
                    leftTimeMsLeft = Math.Max(0, leftTimeMsLeft - timeMs + (roundResult.AdditionalMinuteTriggered ? 60000 : 0));
                }
                else
                {
                    rightTimeMsLeft = Math.Max(0, rightTimeMsLeft - timeMs + (roundResult.AdditionalMinuteTriggered ? 60000 : 0));
                }

                // Remaining time of whichever displayed player played this round, shown on its
                // card.
                int timeLeftMs = leftPlayerMatch ? leftTimeMsLeft : rightTimeMsLeft;

                // Conditional because first two rounds can't have a penalty
                ClassicRoundResult previousOpponentRound = i > 1 && !RoundResults[i - 1].PlayerId.Equals(roundResult.PlayerId) ? RoundResults[i - 1] : null;
                View item = CreateItem(itemIterator + 1, roundResult, cumul, timeLeftMs, previousOpponentRound, IsFirstPlayerToPlay(roundResult.PlayerId), IncludeSumup, rightPlayerMatch);
                grid.Add(item, 0, itemIterator);
                itemIterator++;
            }

            if (IsGameEnded)
            {
                // One leftover card per displayed player, left first and then right when present.
                // In sumup mode the bool tells CreateRoadmapRecapItem which side to indent;
                // otherwise null means no margin.
                for (int i = 0; i < (RightPlayer != null ? 2 : 1); i++)
                {
                    string playerId = (i == 0 ? leftPlayerId : rightPlayerId);
                    View item = CreateRoadmapRecapItem(playerId, IsFirstPlayerToPlay(playerId), IncludeSumup, IncludeSumup ? (bool?)(i == 0) : null);
                    grid.Add(item, 0, itemIterator);
                    itemIterator++;
                }
            }

            return grid;
        }

        /// <summary>
        /// When the left player moves first, only the left id matches. Otherwise only the right id
        /// matches, and with no right player nothing matches, so the left player then gets the
        /// second-player palette.
        /// </summary>
        private bool IsFirstPlayerToPlay(string playerId)
        {
            return IsLeftPlayerTheFirstOne ? LeftPlayer.Id.Equals(playerId) : RightPlayer != null && RightPlayer.Id.Equals(playerId);
        }

        /// <summary>
        /// Builds one round card: a 36-wide number column, a 1-wide separator and a content column,
        /// mirrored for right-player rounds so the number sits on the outer side. The content
        /// stacks the drawn letters and penalty, the played word with points and position, and in
        /// live games a row with the running total and times. In delayed games the running total
        /// moves into the letters row instead.
        /// </summary>
        private static View CreateItem(int roundNum, ClassicRoundResult roundResult, int cumul, int timeLeftMs, ClassicRoundResult previousOpponentRound, bool isFirstPlayerToPlay, bool isGameSumup, bool isRightPlayerRound)
        {
            bool isDelayedGame = ClassicClient.IsDelayedGame;
            int itemHeight = isDelayedGame ? MOBILE_ROUND_DG_ITEM_HEIGHT : MOBILE_ROUND_LG_ITEM_HEIGHT;
            // The 20 removed matches the 10 padding on each side of the content grid.
            int innerItemHeight = (int)(itemHeight - 20);

            Grid layout = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = itemHeight,
                ColumnSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection()
            };

            // Right-player cards reverse the column order, so content comes first and the number
            // is last; the Add calls below use the matching column indexes.
            if (isRightPlayerRound)
            {
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = 36 });
            }
            else
            {
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = 36 });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            CustomRegularLabel idLabel = new CustomRegularLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = FontSize,
                Text = (roundNum < 10 ? "0" : "") + roundNum,
                TextColor = Colors.defaultTextColor
            };

            BoxView separator = new BoxView
            {
                HeightRequest = itemHeight,
                WidthRequest = 1,
                BackgroundColor = isFirstPlayerToPlay ? FirstPlayerSeparatorColor : SecondPlayerSeparatorColor
            };

            Grid leftGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = innerItemHeight,
                Padding = 10,
                RowSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = INSIDE_ROW_HEIGHT },
                    new RowDefinition { Height = INSIDE_ROW_HEIGHT },
                }
            };

            // Third inner row for the running total and times, which only live games show; this is
            // why live cards are 95 high.
            if (!isDelayedGame)
            {
                leftGrid.RowDefinitions.Add(new RowDefinition { Height = INSIDE_ROW_HEIGHT });
            }

            // The second column holds the penalty in live games and the running total in delayed
            // ones, so it is 65 wide in delayed games instead of 35.
            Grid tileGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = INSIDE_ROW_HEIGHT,
                ColumnSpacing = 5,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star }, // Hand letters
                    new ColumnDefinition { Width = isDelayedGame ? 65 : 35 }, // Penalty icon
                }
            };

            Grid scrabblesGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = INSIDE_ROW_HEIGHT,
                ColumnSpacing = 5,
                ColumnDefinitions = new ColumnDefinitionCollection()
            };

            // The sumup layout has no position column, and its word column takes the free width.
            // The non-sumup layout gives the word a fixed 110 and keeps a 60-wide position column.
            if (isGameSumup)
            {
                scrabblesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star }); // Word
                scrabblesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 60 }); // Points
            }
            else
            {
                scrabblesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 110 }); // Word
                scrabblesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star }); // Points
                scrabblesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 60 }); // Position
            }

            Grid scoreGrid = null;
            if (!isDelayedGame)
            {
                scoreGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = INSIDE_ROW_HEIGHT,
                    ColumnSpacing = 5,
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = 55 }, // Cumul
                        new ColumnDefinition { Width = GridLength.Star }, // Round time
                        new ColumnDefinition { Width = 80 }, // Still time
                    }
                };
            }

            // A round with no drawn-letter text shows a dash, so the cell is never blank.
            string tirageText = GetTirageText(roundResult);
            tirageText = string.IsNullOrWhiteSpace(tirageText) ? "-" : tirageText;

            Hug scoreLabel = new Hug(tirageText, isFirstPlayerToPlay ? FirstPlayerLightColor : SecondPlayerLightColor, FontSize, GetPlayerHandIcon(isFirstPlayerToPlay))
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };
            tileGrid.Add(scoreLabel, 0, 0);

            // Penalties appear only on live-game cards. A null or empty text leaves the second
            // column of the letters row empty.
            if (!isDelayedGame)
            {
                string penaltyText = GetPenaltyText(roundResult, previousOpponentRound);

                if (!string.IsNullOrEmpty(penaltyText))
                {
                    CustomRegularLabel penaltyLabel = new CustomRegularLabel
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = penaltyText,
                        TextColor = isFirstPlayerToPlay ? FirstPlayerPenaltyTextColor : SecondPlayerPenaltyTextColor,
                        FontSize = FontSize
                    };

                    Grid penaltyLabelGrid = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        HeightRequest = INSIDE_ROW_HEIGHT,
                        Children =
                        {
                            penaltyLabel
                        }
                    };
                    InitRoundCornersBackground(penaltyLabelGrid, isFirstPlayerToPlay ? FirstPlayerLightColor : SecondPlayerLightColor);

                    tileGrid.Add(penaltyLabelGrid, 1, 0);
                }
            }

            // points is read without a null check here, while position is checked with the
            // null-conditional operator.
            GetPlayedWord(roundResult, out FormattedString formattedWord, out FormattedString position, out FormattedString points);
            string pointsStr = string.IsNullOrWhiteSpace(points.ToString()) ? null : points.ToString();
            string positionStr = string.IsNullOrWhiteSpace(position?.ToString()) ? null : position.ToString();

            // An empty word means the turn was passed; it is replaced by a bold, italic, red text
            // built by TextTool.
            formattedWord = string.IsNullOrWhiteSpace(formattedWord.ToString()) ? TextTool.MakeBoldAndItalicAndRed(TextTool.DefaultPlainTextFontType, "&&Tour passé&&", FontSize) : formattedWord;

            // Validated or forfeited rounds show the word as plain bold text taken from the
            // formatted string's ToString, which drops span formatting. Other rounds keep the
            // formatted spans.
            CustomLabel wordLabel = (roundResult.HasWordBeenValidated || roundResult.ForfeitedDuringItsTurn)
                ? (CustomLabel)new CustomBoldLabel
                {
                    Text = formattedWord.ToString()
                }
                : new CustomSpannableLabel
                {
                    SecureFormattedString = formattedWord,
                };
            wordLabel.FontSize = FontSize;
            wordLabel.TextColor = Colors.defaultTextColor;
            wordLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            wordLabel.VerticalOptions = LayoutOptions.Center;
            scrabblesGrid.Add(wordLabel, 0, 0);

            if (!string.IsNullOrEmpty(pointsStr))
            {
                Hug pointsHug = new Hug(pointsStr, Colors.defaultTextColor, FontSize, "roadmap_points_icon")
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };
                scrabblesGrid.Add(pointsHug, 1, 0);
            }

            // Position is added only outside sumup, where the third column exists.
            if (!isGameSumup && !string.IsNullOrEmpty(positionStr))
            {
                Hug positionHug = new Hug(positionStr, Colors.defaultTextColor, FontSize, "roadmap_position_icon")
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };
                scrabblesGrid.Add(positionHug, 2, 0);
            }

            // Running total after this round. It sits at the end of the letters row in delayed
            // games and first in the score row in live games.
            Hug cumulPointsLabel = new Hug(cumul.ToString(), Colors.defaultTextColor, FontSize, "roadmap_cumul_icon", true)
            {
                HorizontalOptions = isDelayedGame ? LayoutOptions.EndAndExpand : LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };

            if (isDelayedGame)
            {
                tileGrid.Add(cumulPointsLabel, 1, 0);
            }
            else
            {
                scoreGrid.Add(cumulPointsLabel, 0, 0);

                // Both the round duration and the remaining time are shown only when the round has
                // a positive duration.
                string roundTimeStr = roundResult.TimeMs > 0 ? GetFormattedTimeText(roundResult.TimeMs) : null;
                if (!string.IsNullOrEmpty(roundTimeStr))
                {
                    Hug roundTimeHug = new Hug(roundTimeStr, Colors.defaultTextColor, FontSize, "roadmap_round_time_icon")
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                    };
                    scoreGrid.Add(roundTimeHug, 1, 0);
                }

                string stillTimeStr = roundResult.TimeMs > 0 ? GetFormattedTimeText(timeLeftMs) : null;
                if (!string.IsNullOrEmpty(stillTimeStr))
                {
                    Hug stillTimeHug = new Hug(stillTimeStr, Colors.defaultTextColor, FontSize, "roadmap_still_time_icon")
                    {
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                    };
                    scoreGrid.Add(stillTimeHug, 2, 0);
                }
            }

            leftGrid.Add(tileGrid, 0, 0);
            leftGrid.Add(scrabblesGrid, 0, 1);

            if (!isDelayedGame)
            {
                leftGrid.Add(scoreGrid, 0, 2);
            }

            // Column 0 for right-player cards and 2 for left-player cards, matching the mirrored
            // column definitions.
            layout.Add(leftGrid, isRightPlayerRound ? 0 : 2, 0);
            layout.Add(separator, 1, 0);
            layout.Add(idLabel, isRightPlayerRound ? 2 : 0, 0);

            // In sumup, right-player cards get a 50 left margin and left-player cards a 50 right
            // margin, so the two players' cards sit staggered.
            Grid finalGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = itemHeight,
                Margin = new Thickness(isGameSumup && isRightPlayerRound ? 50 : 0, 0, isGameSumup && !isRightPlayerRound ? 50 : 0, 0),
                Children =
                {
                    layout
                }
            };
            InitRoundCornersBackground(finalGrid, isFirstPlayerToPlay ? FirstPlayerBackgroundColor : SecondPlayerBackgroundColor);

            return finalGrid;
        }

        /// <summary>
        /// Builds the end-of-game leftover card for one player: letters left in hand, points to
        /// add, points to remove, and the player's global score. Plain mode packs everything into
        /// one 45-high row with four columns. Sumup mode uses a 70-high card and moves points,
        /// penalty and score to a second row. isLeftPlayerRound is non-null only in sumup, where it
        /// picks the side of a 100 margin.
        /// </summary>
        private static View CreateRoadmapRecapItem(string playerId, bool isFirstPlayerToPlay, bool isSumup, bool? isLeftPlayerRound)
        {
            int itemHeight = isSumup ? MOBILE_ROUND_SUMUP_LAST_ITEM_HEIGHT : MOBILE_ROUND_LAST_ITEM_HEIGHT;
            int innerItemHeight = (int)(itemHeight - 20);

            Grid leftGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = innerItemHeight,
                Padding = 10,
                RowSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = INSIDE_ROW_HEIGHT }
                }
            };

            if (isSumup)
            {
                leftGrid.RowDefinitions.Add(new RowDefinition { Height = INSIDE_ROW_HEIGHT });
            }

            Grid tileGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = INSIDE_ROW_HEIGHT,
                ColumnSpacing = 5,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star }, // Hand letters
                }
            };

            // Plain mode keeps every value on the single row, hence three extra columns after the
            // hand letters.
            if (!isSumup)
            {
                tileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 }); // Points remaining
                tileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 35 }); // Penalty icon
                tileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 55 }); // Game cumul
            }

            Grid scrabblesGrid = null;
            // In sumup the second row puts two star columns around the penalty, so the points and
            // the score sit at opposite ends.
            if (isSumup)
            {
                scrabblesGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = INSIDE_ROW_HEIGHT,
                    ColumnSpacing = 5,
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = 35 }, // Penalty icon
                        new ColumnDefinition { Width = GridLength.Star },
                    }
                };
            }

            // Global score from the client, converted to int, rather than the running total built
            // in CreateItems.
            int reliquateScore = (int)ClassicClient.GetScore(playerId); // Global score

            Hug scoreLabel = new Hug(GetCurrentReliquateHandLetters(playerId).ToString(), isFirstPlayerToPlay ? FirstPlayerLightColor : SecondPlayerLightColor, FontSize, GetPlayerHandIcon(isFirstPlayerToPlay))
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };
            tileGrid.Add(scoreLabel, 0, 0);

            string pointsToAddStr = GetReliquatePointsToAddStr(playerId);
            // An empty text defaults to +0 here and -0 for the penalty below, so every cell shows
            // a value.
            pointsToAddStr = string.IsNullOrWhiteSpace(pointsToAddStr) ? "+0" : pointsToAddStr;
            Hug pointsHug = new Hug(pointsToAddStr, Colors.defaultTextColor, FontSize, "roadmap_points_icon")
            {
                HorizontalOptions = isSumup ? LayoutOptions.StartAndExpand : LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };
            (isSumup ? scrabblesGrid : tileGrid).Add(pointsHug, isSumup ? 0 : 1, 0);

            string penaltyText = GetReliquatePointsToRemoveStr(playerId);
            penaltyText = string.IsNullOrWhiteSpace(penaltyText) ? "-0" : penaltyText;
            CustomRegularLabel penaltyLabel = new CustomRegularLabel
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = penaltyText,
                TextColor = isFirstPlayerToPlay ? FirstPlayerPenaltyTextColor : SecondPlayerPenaltyTextColor,
                FontSize = FontSize
            };

            Grid penaltyLabelGrid = new Grid
            {
                HeightRequest = INSIDE_ROW_HEIGHT,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    penaltyLabel
                }
            };
            InitRoundCornersBackground(penaltyLabelGrid, isFirstPlayerToPlay ? FirstPlayerLightColor : SecondPlayerLightColor);

            (isSumup ? scrabblesGrid : tileGrid).Add(penaltyLabelGrid, isSumup ? 1 : 2, 0);

            Hug cumulPointsLabel = new Hug(reliquateScore.ToString(), Colors.defaultTextColor, FontSize, "roadmap_cumul_icon", true)
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };
            (isSumup ? scrabblesGrid : tileGrid).Add(cumulPointsLabel, isSumup ? 2 : 3, 0);

            leftGrid.Add(tileGrid, 0, 0);
            if (isSumup)
            {
                leftGrid.Add(scrabblesGrid, 0, 1);
            }

            // A left-player card gets a 100 right margin and a right-player card a 100 left
            // margin; null gives no margin at all.
            Grid finalGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = itemHeight,
                Margin = isLeftPlayerRound.HasValue ? new Thickness(isLeftPlayerRound.Value ? 0 : 100, 0, isLeftPlayerRound.Value ? 100 : 0, 0) : 0,
                Children =
                {
                    leftGrid
                }
            };
            InitRoundCornersBackground(finalGrid, isFirstPlayerToPlay ? FirstPlayerBackgroundColor : SecondPlayerBackgroundColor);

            return finalGrid;
        }

        /// <summary>
        /// The icon name follows play order: the first player gets the left variant and the other
        /// player the right variant, whichever side each is displayed on.
        /// </summary>
        private static string GetPlayerHandIcon(bool isFirstPlayerToPlay)
        {
            return "roadmap_" + (isFirstPlayerToPlay ? "left" : "right") + "_player_hand_icon";
        }

        /// <summary>
        /// Uses the WPF-specific background view on WPF and the common one elsewhere, stretches it
        /// over the grid, and inserts it at index 0. Inserting first puts it beneath the children
        /// the callers have already added, which is why each caller adds its content before calling
        /// this.
        /// </summary>
        private static void InitRoundCornersBackground(Grid layout, Color backgroundColor, bool outlineOnly = false)
        {
            View roundCornersBackgroundView = PlatformTool.IsWpf ?
                new WpfRoundCornersBackgroundView(backgroundColor, 4, outlineOnly) :
                (View)new RoundCornersBackgroundView(backgroundColor, 4, outlineOnly);
            roundCornersBackgroundView.HorizontalOptions = LayoutOptions.FillAndExpand;
            roundCornersBackgroundView.VerticalOptions = LayoutOptions.FillAndExpand;
            layout.Children.Insert(0, roundCornersBackgroundView);
        }

        private static string GetFormattedTimeText(int timeMs)
        {
            return TimeTool.FormatRoadmapMsToMinSec(timeMs);
        }

        /// <summary>
        /// Adds the contest penalty when the preceding opponent round was wrongly contested, and
        /// the additional-minute penalty when this round triggered it. Absolute values are used, so
        /// the sign of the client settings does not matter. For example, a contest penalty of 10
        /// and a minute penalty of 5 both applying give "-15". With no penalty it returns null, and
        /// no penalty cell is drawn.
        /// </summary>
        private static string GetPenaltyText(ClassicRoundResult roundResult, ClassicRoundResult previousOpponentRound)
        {
            int penaltyPointsToRemove = 0;
            // If previous opponent round has been wrongly contested, we remove points to the player sum up
            // (Opponent is not yet the current player here because we are iterating on previous players round results)
            if (previousOpponentRound != null && previousOpponentRound.HasBeenWronglyContested)
            {
                penaltyPointsToRemove = Math.Abs(ClassicClient.ContestPenaltyPoints);
            }

            // If penalty triggered by this round, we need to remove additional minute penalty points to player sum up.
            penaltyPointsToRemove += roundResult.AdditionalMinuteTriggered ? Math.Abs(ClassicClient.AdditionalMinutePenaltyPoints) : 0;

            return penaltyPointsToRemove <= 0 ? null : "-" + penaltyPointsToRemove;
        }
    }
}
