/*
 * Lets the user choose an opponent for a delayed game from two sources: players currently
 * connected, given at creation or pushed later through UpdateConnectedPlayers, and players
 * returned by a server name search, fed in through UpdateRequestedPlayers. Typing in the name
 * entry cancels the pending search token and schedules a players-list request one second later.
 * Each update rebuilds FilteredPlayers from both sources, sorts it and shows either the list or a
 * placeholder. Tapping a row opens a confirmation dialog, and confirming dismisses this dialog and
 * passes the player's id to the menu page. Dismissing unsubscribes the client from room
 * player-info updates.
 */
using Classic.connection;
using Classic.pages;
using Classic.uiutils;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Classic.dialogs {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassicDgPlayersDialog : BaseDialogWithTitle {
        public const string DIALOG_ID = "classic_dg_players_dialog";

        /// <summary>
        /// Canceled at the start of every text change and replaced only when the new text qualifies
        /// for a server search.
        /// </summary>
        private CancellationTokenSource SendRequestCancelToken { get; set; }
        /// <summary>
        /// Static, so every instance shares it; the constructor and UpdateConnectedPlayers replace
        /// it, and IsConnected and the filter read it.
        /// </summary>
        private static IEnumerable<ClassicOnlinePlayer> ConnectedPlayersInfo { get; set; }
        /// <summary>
        /// Also static; the constructor gives it a new empty list, and UpdateRequestedPlayers
        /// clears and refills it in place.
        /// </summary>
        private static List<ClassicOnlinePlayer> RetrievedPlayersInfo { get; set; }
        private readonly List<ClassicOnlinePlayer> FilteredPlayers = new List<ClassicOnlinePlayer>();
        /// <summary>
        /// Both the list and its placeholder get this fraction of the default screen height,
        /// converted from pixels to dp.
        /// </summary>
        private static double ListViewHeightScale => 2 / 3d;

        protected ClassicDgPlayersDialog(IEnumerable<ClassicOnlinePlayer> connectedPlayersInfo) : base("Choisissez votre adversaire", DIALOG_ID) {
            InitializeComponent();
            ConnectedPlayersInfo = connectedPlayersInfo;
            RetrievedPlayersInfo = new List<ClassicOnlinePlayer>();
        }

        public static ClassicDgPlayersDialog NewInstance(IEnumerable<ClassicOnlinePlayer> connectedPlayersInfo) {
            ClassicDgPlayersDialog baseDialog = new ClassicDgPlayersDialog(connectedPlayersInfo);
            baseDialog.Init();
            baseDialog.AdjustSize();
            return baseDialog;
        }

        private void LastNameEntryEntryVar_OnTextChanged(object sender, TextChangedEventArgs e) {
            string search = e.NewTextValue;
            SendRequestCancelToken?.Cancel();
            // A search needs at least two characters and no leading whitespace: "ab" schedules a
            // request, but "a" and " ab" fall to the else branch.
            if (!string.IsNullOrWhiteSpace(search) && search.Length >= 2 && !char.IsWhiteSpace(search[0])) {
                SendRequestCancelToken = new CancellationTokenSource();
                DelayTool.DelayAction(1000, () => ((ClassicClient) BasePage.CurrentClient).SendPlayersListRequest(search), SendRequestCancelToken);
            } else {
                // Passing an empty list clears earlier search results and rebuilds the view, so
                // only connected players matching the short text remain.
                UpdateRequestedPlayers(new List<SimpleEloPlayer>());
            }
        }

        private void PlayersListUpdated() {
            UpdateFilteredPlayersListView(LastNameEntryVar.Text ?? "");
        }

        private void UpdateFilteredPlayersListView(string searchString) {
            FilteredPlayers.Clear();
            // Search results for players who are already connected are dropped here, because their
            // connected entry may be added below, which avoids showing the same player twice. The
            // remaining results are added whatever the search string is.
            List<ClassicOnlinePlayer> notConnectedPlayers = RetrievedPlayersInfo.Where(player => !IsConnected(player.Id)).ToList();
            foreach (ClassicOnlinePlayer notConnectedPlayer in notConnectedPlayers) {
                FilteredPlayers.Add(notConnectedPlayer);
            }
            // Matching is case- and accent-insensitive. Licensed players match on LastName and
            // non-licensed players match on Id. An empty or blank search keeps every connected
            // player except the current one and bots.
            searchString = TextTool.RemoveDiacritics(searchString.ToLower());
            foreach (ClassicOnlinePlayer player in ConnectedPlayersInfo) {
                // Do not display the player being us, and bots
                if (!player.Id.Equals(BasePage.CurrentClient.PlayerId) && (!OnlineBotHelper.IsBot(player.Id))) {
                    if (string.IsNullOrWhiteSpace(searchString) || (!player.IsNotLicencie && !string.IsNullOrWhiteSpace(player.LastName) && TextTool.RemoveDiacritics(player.LastName.ToLower()).Contains(TextTool.RemoveDiacritics(searchString.ToLower())))
                        || (player.IsNotLicencie && !string.IsNullOrWhiteSpace(player.Id) && TextTool.RemoveDiacritics(player.Id.ToLower()).Contains(TextTool.RemoveDiacritics(searchString.ToLower())))
                    ) {
                        FilteredPlayers.Add(player);
                    }
                }
            }
            // The sort mixes search results and connected players into one order.
            FilteredPlayers.Sort(new PlayersSortComparer());
            UpdateFilteredPlayersListView();
        }

        public void UpdateRequestedPlayers(IEnumerable<SimpleEloPlayer> players) {
            RetrievedPlayersInfo.Clear();
            foreach (SimpleEloPlayer player in players) {
                // Search results carry only first name, last name, identifier and Elo, and the
                // three nulls fill the fields a SimpleEloPlayer lacks.
                RetrievedPlayersInfo.Add(new ClassicOnlinePlayer(player.FirstName, player.LastName, player.Identifier, null, null, null, player.Elo));
            }
            PlayersListUpdated();
        }

        private static bool IsConnected(string playerId) {
            return ConnectedPlayersInfo.Any(player => player.Id.Equals(playerId));
        }

        private void UpdateFilteredPlayersListView() {
            PlayersListViewVar.ItemsSource = ClassicDgPlayersListSource.NewInstance(FilteredPlayers);
            DisplayListView(FilteredPlayers.Count > 0);
        }

        protected override void Init(BasePage basePage = null) {
            base.Init();
            InitNameEntry();
            InitPlayersListView();
            InitPlaceHolder();
            InitMessage();
            InitSeparators();
            // Rebuilding with an empty search shows the connected players before anything is
            // typed.
            UpdateFilteredPlayersListView("");
        }

        private void InitSeparators() {
            if (PlatformTool.IsMobile) {
                TopSeparatorVar.IsVisible = false;
                BottomSeparatorVar.IsVisible = false;
            }
        }

        private void InitPlaceHolder() {
            ListViewPlaceholderLayoutVar.HeightRequest = ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height) * ListViewHeightScale;
            PlaceHolderLabelVar.FontSize = PlatformTool.IsMobile ? 16 : 20;
            PlaceHolderLabelVar.Text = "Aucun joueur";
        }

        private void InitMessage() {
            ExplanationLabelVar.FontSize = GetTinyMessageFontSize();
            ExplanationLabelVar.Text = "Choisissez parmi les joueurs actuellement connectés (en bleu), ou entrez les premières lettres du nom du joueur";
        }

        private void InitNameEntry() {
            LastNameEntryVar.FontSize = BasePage.ScreenTool.IsTinyScreen() ? 17 : 19;
            LastNameEntryVar.TextChanged += LastNameEntryEntryVar_OnTextChanged;
            if (PlatformTool.IsMobile) {
                LastNameEntryVar.HeightRequest = 35;
                LastNameEntryVar.ReturnType = ReturnType.Done;
                if (PlatformTool.IsIos) {
                    LastNameEntryVar.Completed += (sender, args) => LastNameEntryVar.Unfocus();
                } else if (PlatformTool.IsAndroid) {
                    LastNameEntryVar.ReturnButtonAction = () => LastNameEntryVar.Unfocus();
                }
            }
        }

        private void InitPlayersListView() {
            PlayersListViewVar.SelectionChanged += PlayersListView_OnItemTapped;
            PlayersListViewVar.ItemTemplate = new DataTemplate(typeof(ClassicDgPlayersListViewCell));
            PlayersListViewVar.HeightRequest = ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height) * ListViewHeightScale;
            // FilteredPlayers is still empty at this point, so the placeholder shows until Init
            // rebuilds the list at its end.
            UpdateFilteredPlayersListView();
        }

        private void PlayersListView_OnItemTapped(object sender, SelectionChangedEventArgs e) {
            // Only a single selection is handled, so the empty selection left when the item is
            // reset to null below is skipped.
            if (e.CurrentSelection.Count == 1) {
                ClassicDgPlayersListViewItemViewModel itemViewModel = e.CurrentSelection[0] as ClassicDgPlayersListViewItemViewModel;
                // Cleared after a short delay so the same player can be tapped again.
                DelayTool.DelayUiThreadAction(50, () => PlayersListViewVar.SelectedItem = null);
                AssertTool.AssertNotNull(itemViewModel);
                ClassicOnlinePlayer tappedPlayer = itemViewModel.Player;
                AskPlayerConfirmation(this, tappedPlayer);
            }
        }

        /// <summary>
        /// Static, so the dialog to close on confirmation is passed in explicitly.
        /// </summary>
        private static void AskPlayerConfirmation(BaseDialog baseDialog, ClassicOnlinePlayer player) {
            BaseAskDialog confirmationDialog = SimpleAskDialog.NewInstance(BasePage,
                "Êtes-vous sûr de vouloir inviter " + player.CompleteName + " à jouer une partie en différé\u00A0?",
                "sure_to_invite_dg_player_dialog"
            );
            confirmationDialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", null);
            confirmationDialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Confirmer", () => {
                // Closes the players dialog first, then hands the chosen PlayerId to the menu
                // page; the cast requires the current page to be a ClassicMenuPage.
                baseDialog.Dismiss(">positive_button");
                ((ClassicMenuPage) BasePage).ChooseOpponentForDelayedGame(player.PlayerId);
            });
            BasePage.ShowDialog(confirmationDialog);
        }

        private void DisplayListView(bool anyPlayer) {
            PlayersListViewVar.IsVisible = anyPlayer;
            ListViewPlaceholderLayoutVar.IsVisible = !anyPlayer;
        }

        public override void Show(Grid mainLayout) {
            base.Show(mainLayout);
            if (PlatformTool.IsDesktop) {
                // On desktop the name entry receives focus 100 ms after the dialog is shown, so
                // the user can start typing at once.
                DelayTool.DelayUiThreadAction(100, () => LastNameEntryVar.Focus());
            }
        }

        public void UpdateConnectedPlayers(IEnumerable<IRoomPlayerInfo> connectedPlayerInfos) {
            // The room info is rebuilt into ClassicOnlinePlayer objects, and then the list is
            // filtered again with the entry's current text (an empty string when it is null).
            ConnectedPlayersInfo = ClassicOnlinePlayer.BuildList(connectedPlayerInfos);
            PlayersListUpdated();
        }

        public override void Dismiss(BasePage page = null) {
            // The client may be null, and in that case the unsubscribe step is skipped while
            // unfocusing and dismissing still happen.
            if (BasePage.CurrentClient != null) {
                BasePage.CurrentClient.UnsubscribeFromRoomPlayerInfosListUpdate();
            }
            LastNameEntryVar.Unfocus();
            base.Dismiss(page);
        }

        protected override Grid MainDialogLayout => AllLicenciesPlayerDialogMainLayoutVar;

        protected override Label DialogTitleLabel => AllLicenciesPlayerDialogTitleLabelVar;

        protected override StackLayout CrossToQuitStackLayout => AllLicenciesPlayerDialogTitleLayoutVar;

        /// <summary>
        /// Orders players by LastName and then by FirstName, using ordinal comparison. Ordinal
        /// comparison is case-sensitive, so "Zola" sorts before "arnaud" because uppercase code
        /// points are lower. A null name sorts before any non-null one.
        /// </summary>
        private class PlayersSortComparer : IComparer<ClassicOnlinePlayer> {
            public int Compare(ClassicOnlinePlayer player1, ClassicOnlinePlayer player2) {
                AssertTool.AssertNotNull(player1);
                AssertTool.AssertNotNull(player2);
                int nameComparison = string.Compare(player1.LastName, player2.LastName, StringComparison.Ordinal);
                if (nameComparison == 0) {
                    return string.Compare(player1.FirstName, player2.FirstName, StringComparison.Ordinal);
                }
                return nameComparison;
            }
        }
    }
}
