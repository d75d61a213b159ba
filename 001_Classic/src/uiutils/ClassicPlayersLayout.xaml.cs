/*
 * Shows one tile per player in a grid over a drawn background, with two tiles per row and, on
 * desktop, a road-map button in a narrow middle column. Reset rebuilds every tile from a player
 * list. While a game is in progress it takes scores, colors and states from the current
 * ClassicClient; otherwise it shows blank tiles. Tiles are kept by player id in PlayerLayouts, and
 * the Update methods, HighlightPlayer and UpdateOffsetButtons look tiles up there and quietly
 * ignore ids that have no tile. The constructor runs InitContent before any Reset, since Reset
 * adds into ContentGrid.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Classic.connection;
using Classic.pages;
using Classic.uiutils.drawing;
using Classic.uiutils.wpf;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

#endregion

namespace Classic.uiutils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassicPlayersLayout : Grid
    {
        public const int HEIGHT = 70;
        public const int VERTICAL_PADDING = 10;
        /// <summary>
        /// Margin applied on all four sides: none on mobile, 3 elsewhere.
        /// </summary>
        public static readonly int AroundMargin = PlatformTool.IsMobile ? 0 : 3;

        /// <summary>
        /// Casts the current page without a check, so it throws if that page is not a ClassicPage;
        /// only the road-map button's click handler reads it.
        /// </summary>
        private static ClassicPage ClassicPage => (ClassicPage) PlatformDependant.CurrentPage;

        /// <summary>
        /// Holds the player tiles and the road-map button; it is created once in InitContent and
        /// emptied by Clear.
        /// </summary>
        private Grid ContentGrid { get; set; }

        /// <summary>
        /// Maps a player id to its tile; the placeholder tile is never stored here, so updates and
        /// highlighting skip it.
        /// </summary>
        private Dictionary<string, ClassicPlayerLayout> PlayerLayouts { get; } =
            new Dictionary<string, ClassicPlayerLayout>();

        public ClassicPlayersLayout()
        {
            InitializeComponent();

            if (PlatformTool.IsMobile)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand;
                VerticalOptions = LayoutOptions.FillAndExpand;
            }

            Margin = AroundMargin;

            InitContent();
        }

        private void InitContent()
        {
            // Reserves at least one tile row of height.
            MinimumHeightRequest = HEIGHT;

            // The background goes in first, at index 0, so ContentGrid, added below, is drawn over
            // it.
            HandleBackgroundView();

            ContentGrid = new Grid {HorizontalOptions = LayoutOptions.FillAndExpand};
            // Column 0 holds the left tile of each row.
            ContentGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});

            if (PlatformTool.IsDesktop)
            {
                // On desktop a fixed 30-unit middle column holds the road-map button, and
                // AddPlayerLayout shifts right-hand tiles past it.
                ContentGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(30)});
            }

            // The last column holds the right tile; both star columns share the remaining width
            // equally.
            ContentGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});

            if (PlatformTool.IsDesktop)
            {
                // Only one row is declared, sized to a tile; on mobile no row is declared at all.
                ContentGrid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(HEIGHT)});
                ContentGrid.ColumnSpacing = 5;
                ContentGrid.RowSpacing = 5;
                ContentGrid.Padding = VERTICAL_PADDING;
            }
            else
            {
                ContentGrid.ColumnSpacing = 5;
                ContentGrid.RowSpacing = 0;
            }

            Children.Add(ContentGrid);
        }

        private void HandleBackgroundView()
        {
            // WPF gets its own background type and every other platform gets the SkiaSharp canvas;
            // both receive this layout as the model whose property changes trigger a redraw.
            View backgroundView = PlatformTool.IsWpf
                ? (View) new WpfClassicPlayersLayoutBackground(this)
                : new ClassicPlayersLayoutBackground(this);

            backgroundView.HorizontalOptions = LayoutOptions.FillAndExpand;
            backgroundView.VerticalOptions = LayoutOptions.FillAndExpand;

            // Index 0 keeps the background beneath any children already added.
            Children.Insert(0, backgroundView);
        }

        /// <summary>
        /// Like ClassicPage, this is an unchecked cast of the shared current client.
        /// </summary>
        private static ClassicClient ClassicClient => (ClassicClient) TalreLia.pages.BasePage.CurrentClient;

        public void Reset(IEnumerable<OnlinePlayer> players)
        {
            // Drops all previous tiles and the road-map button before rebuilding, so calling Reset
            // again does not duplicate them.
            Clear();

            if (ClassicClient.IsGameInProgress)
            {
                // Null unless the game has ended; it is passed on so each player's result state
                // can be worked out.
                List<string> winnerPlayerIds = ClassicClient.IsGameEnded ? ClassicClient.GetWinnerPlayersIds() : null;

                Logger.TryLogLockInfo("ClassicClient.PersistentGamePlayersInfos", isStart: true);

                // Reads of PersistentGamePlayersInfos happen under a lock on that same dictionary,
                // so the ContainsKey check and the indexer read below see one consistent state
                // against other code locking it.
                lock (ClassicClient.PersistentGamePlayersInfos)
                {
                    Logger.TryLogLockInfo("ClassicClient.PersistentGamePlayersInfos", isStart: false);

                    foreach (OnlinePlayer player in players)
                    {
                        // Null entries are logged and skipped; the loop goes on with the rest.
                        if (player == null)
                        {
                            Logger.Log("ERROR: player null (" + players.Count() + ")");
                        }
                        else if (ClassicClient.PersistentGamePlayersInfos.ContainsKey(player.Id))
                        {
                            // Only players with an entry in PersistentGamePlayersInfos reach here;
                            // during a game the others get no tile.
                            ClassicPlayerLayout newLayout = new ClassicPlayerLayout(
                                player.Id,
                                (int)ClassicClient.GetScore(player.Id, -1),
                                ClassicClient.GetPlayerColor(player.Id),
                                ClassicClient.PersistentGamePlayersInfos[player.Id].PlayerGameState,
                                DesktopRoadMapDialog.GetGameResultPlayerState(winnerPlayerIds, player.Id,
                                    ClassicClient.IsForfeit(player.Id)),
                                ClassicClient.IsDelayedGame
                            );

                            AddPlayerLayout(player.Id, newLayout);
                        }
                    }
                }
            }
            else
            {
                // Outside a game, an empty player list gets a single placeholder tile so the grid
                // is not left empty.
                if (players.Any())
                {
                    foreach (OnlinePlayer onlinePlayer in players)
                    {
                        // Before a game, tiles carry no score, black color and default states.
                        ClassicPlayerLayout newLayout = new ClassicPlayerLayout(
                            onlinePlayer.Id,
                            null,
                            Microsoft.Maui.Graphics.Colors.Black,
                            default,
                            default,
                            ClassicClient.IsDelayedGame
                        );

                        AddPlayerLayout(onlinePlayer.Id, newLayout);
                    }
                }
                else
                {
                    AddPlaceholderLayout();
                }
            }

            // The road-map button is added after the tiles, so the first tile stays at
            // ContentGrid.Children[0] whenever one exists, which HighlightPlayer relies on.
            if (PlatformTool.IsDesktop)
            {
                CustomImageButton roadMapImgButton = new CustomImageButton
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 30,
                    HeightRequest = 30,
                    Padding = 3,
                    ImageSourceName = "road_map_icon"
                };

                roadMapImgButton.Clicked += delegate { ClassicPage.TryShowGameSumupDialog(); };

                Grid roadMapLayout = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                roadMapLayout.Add(roadMapImgButton, 0, 0);

                // Column 1, row 0 is the middle column between the first two tiles.
                ContentGrid.Add(roadMapLayout, 1, 0);
            }
        }

        private void AddPlayerLayout(string playerId, ClassicPlayerLayout playerLayout)
        {
            // Dictionary.Add throws on a duplicate id, so a player list that repeats an id stops
            // Reset partway through.
            PlayerLayouts.Add(playerId, playerLayout);

            // Position follows insertion count: the 1st tile goes to column 0 row 0, the 2nd to
            // column 1 row 0, the 3rd to column 0 row 1 and the 4th to column 1 row 1.
            int columnIndex = (PlayerLayouts.Count - 1) % 2;
            int rowIndex = (PlayerLayouts.Count - 1) / 2;

            // On desktop column 1 is the road-map column, so right-hand tiles move to column 2;
            // for example, the 2nd tile lands at column 2 row 0.
            if (PlatformTool.IsDesktop && columnIndex == 1)
            {
                columnIndex++;
            }

            ContentGrid.Add(playerLayout, columnIndex, rowIndex);
        }

        private void AddPlaceholderLayout()
        {
            ClassicPlayerLayout newLayout = new ClassicPlayerLayout(
                null,
                null,
                Microsoft.Maui.Graphics.Colors.Black,
                default,
                default,
                ClassicClient.IsDelayedGame
            );

            // Placed directly in the grid and not in PlayerLayouts, so no update method can reach
            // it.
            ContentGrid.Add(newLayout, 0, 0);
        }

        private void Clear()
        {
            PlayerLayouts.Clear();
            // Removes the road-map button as well as the tiles; the background view belongs to
            // this Grid, not ContentGrid, so it stays.
            ContentGrid.Children.Clear();
        }

        public void UpdateScore(string playerId, int score)
        {
            // Each Update method below does nothing for an id with no tile, such as one skipped
            // during Reset.
            if (PlayerLayouts.ContainsKey(playerId))
            {
                PlayerLayouts[playerId].UpdateScore(score);
            }
        }

        public void UpdatePlayer(string playerId)
        {
            if (PlayerLayouts.ContainsKey(playerId))
            {
                PlayerLayouts[playerId].UpdatePlayer(playerId);
            }
        }

        public void UpdatePlayerState(string playerId, PlayerGameState playerGameState,
            DesktopRoadMapDialog.GameResultPlayerState playerResultState)
        {
            if (PlayerLayouts.ContainsKey(playerId))
            {
                PlayerLayouts[playerId].UpdatePlayerState(playerGameState, playerResultState);
            }
        }

        public void UpdatePreGameState(string playerId, bool readyToPlay)
        {
            if (PlayerLayouts.ContainsKey(playerId))
            {
                PlayerLayouts[playerId].UpdatePreGameState(readyToPlay);
            }
        }

        public void UpdateColor(string playerId, Color playerColor)
        {
            if (PlayerLayouts.ContainsKey(playerId))
            {
                PlayerLayouts[playerId].UpdatePlayerColor(playerColor);
            }
        }

        public void UpdateTime(bool isDg, bool isPreMatch, string playerId, long timeMs, bool isAdditionalMinute,
            bool isMyTurn, int roundNum)
        {
            if (PlayerLayouts.ContainsKey(playerId))
            {
                PlayerLayouts[playerId].UpdateTime(isDg, isPreMatch, timeMs, isAdditionalMinute, isMyTurn, roundNum);
            }
        }

        public void HighlightPlayer(string playerIdToHighlight)
        {
            foreach (KeyValuePair<string, ClassicPlayerLayout> item in PlayerLayouts)
            {
                // True for the tile that was added first, since ContentGrid children follow
                // insertion order; the tile receives this flag along with its highlight state.
                bool isFirstOne = ContentGrid.Children[0] == item.Value;

                // A null id clears the highlight on every tile.
                item.Value.SetHighlighted(
                    playerIdToHighlight != null && item.Key.Equals(playerIdToHighlight),
                    isFirstOne
                );
            }
        }

        /// <summary>
        /// Same result as HighlightPlayer.
        /// </summary>
        public void ResetHighlights(string playerIdToHighlight)
        {
            HighlightPlayer(playerIdToHighlight);
        }

        public void UpdateOffsetButtons(string myId, string playerTurn, int roundNum)
        {
            foreach (KeyValuePair<string, ClassicPlayerLayout> item in PlayerLayouts)
            {
                // A tile counts as my turn only when it is my own tile and the turn belongs to me;
                // every other tile gets false.
                bool isMyTurn = item.Key.Equals(myId) && myId.Equals(playerTurn);
                item.Value.UpdateOffsetButtonsEnabling(isMyTurn, roundNum);
            }
        }
    }
}
