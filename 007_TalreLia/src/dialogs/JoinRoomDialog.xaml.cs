using System.Runtime.CompilerServices;
using Microsoft.Maui.Layouts;
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;

namespace TalreLia.dialogs;

public partial class JoinRoomDialog : BaseDialogWithTitle
{
    public const string DIALOG_ID = "join_room_dialog";

    /// <summary>
    /// Static, so the last received list is shared with the dialog instance that is open. Each new
    /// dialog starts from the list it is given, then Update replaces it. The null checks below
    /// treat null as "still connecting".
    /// </summary>
    private static IEnumerable<GameRoomTransfer> Rooms { get; set; } = null!;

    private JoinRoomDialog(IEnumerable<GameRoomTransfer> rooms)
        : base("Rejoindre " + (BasePage.Connector.IsRoomNameArena ? "une arène" : "un match"), DIALOG_ID, true)
    {
        InitializeComponent();
        Rooms = rooms;
    }

    protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.MID_WIDE;

    public static JoinRoomDialog NewInstance(BasePage basePage, List<GameRoomTransfer> rooms)
    {
        var dialog = new JoinRoomDialog(rooms);
        dialog.Init(basePage);
        dialog.AdjustSize();
        return dialog;
    }

    private void SearchEntryVarOnTextChanged(object? sender, TextChangedEventArgs e) => UpdateFilteredRoomsListView(e.NewTextValue);

    private void UpdateFilteredRoomsListView(string searchString)
    {
        var placeholderLayout = ListViewPlaceholderLayoutVar;

        placeholderLayout.IsVisible = false;

        if (string.IsNullOrEmpty(searchString))
        {
            UpdateFilteredRoomsListView();
        }
        else
        {
            // Matching is case-insensitive, on the room name or a player's name; rooms with a null
            // Name never match by name. The filtered rooms keep the order they arrived in. Only the
            // unfiltered list is sorted.
            var filteredRooms = Rooms == null
                ? new GameRoomTransfer[0]
                : Rooms.Where(room => room.Name?.Contains(searchString, StringComparison.OrdinalIgnoreCase) == true || room.ContainsPlayer(searchString)).ToArray();
            DisplayListView(filteredRooms.Length > 0);

            RoomsListViewVar.ItemsSource = from room in filteredRooms
                select new OnlineRoomInfosListViewItemViewModel {GameRoomTransfer = room};
        }
    }

    private void UpdateFilteredRoomsListView()
    {
        var placeholderLayout = ListViewPlaceholderLayoutVar;

        placeholderLayout.IsVisible = false;

        var anyRoom = Rooms != null && Rooms.Any();
        DisplayListView(anyRoom);

        if (anyRoom)
        {
            var roomSortComparer = new RoomSortComparer();

            RoomsListViewVar.ItemsSource = from room in Rooms.OrderBy(room => room, roomSortComparer)
                select new OnlineRoomInfosListViewItemViewModel {GameRoomTransfer = room};
        }
    }

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);

        InitPlaceHolder();

        UpdateMessage();

        InitSearchEntry();

        InitRoomsListView();
    }

    private void InitPlaceHolder()
    {
        PlaceHolderLabelVar.Text = "Connexion en cours...";
    }

    private void UpdateMessage() => ExplanationLabelVar.FormattedText = TextTool.MakeBold(
        "Choisissez " + (BasePage.Connector.IsRoomNameArena ? "l'arène" : "le match") + " à rejoindre ou à observer. Vous pouvez chercher par nom ou par joueur.",
        GetMessageFontSize());

    private void InitSearchEntry() => SearchEntryVar.TextChanged += SearchEntryVarOnTextChanged;

    private void InitRoomsListView()
    {
        ListViewPlaceholderLayoutVar.HeightRequest = 130;
        RoomsListViewVar.ItemTemplate = new DataTemplate(OnlineRoomListViewCell.GetOnlineRoomListViewCell);
        RoomsListViewVar.SelectionChanged += RoomsListView_OnSelectionChanged;
    }

    private void RoomsListView_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // The clearing event below has no selection and is ignored.
        if (e.CurrentSelection.Count != 1)
            return;
        var model = (OnlineRoomInfosListViewItemViewModel) e.CurrentSelection[0];
        RoomsListView_OnItemTapped(model);
        // Cleared so that tapping the same room again raises SelectionChanged again.
        DelayTool.DelayUiThreadAction(50, () => RoomsListViewVar.SelectedItem = null);
    }

    private static void RoomsListView_OnItemTapped(OnlineRoomInfosListViewItemViewModel model)
    {
        var userIdUsedToJoin = BasePage.Client.PlayerId;
        // Reconnect is offered when the current user id is among the room's disconnected players.
        var reconnect = model.GameRoomTransfer.CanReconnect(userIdUsedToJoin);

        AskJoinRoomConfirmation(model.GameRoomTransfer, reconnect);
    }

    private static void AskJoinRoomConfirmation(GameRoomTransfer roomTransfer, bool canReconnect)
    {
        var roomName = roomTransfer.Name!;
        var isInGame = roomTransfer.IsGameInProgress;
        var thisRoom = BasePage.Connector.IsRoomNameArena ? "cette arène" : "ce match";
        // A game in progress or a room full of players can only be observed; a room full of
        // spectators can only be joined as a player.
        var canSpectateOnly = isInGame || roomTransfer.IsFullOfPlayers;
        var canPlayOnly = !isInGame && roomTransfer.IsFullOfSpecs;
        // Reconnect wording takes priority. For a new join, the question says what is possible.
        var dialogPromptMessage = canReconnect
            ? "Voulez-vous vous reconnecter à " + thisRoom + "\u00A0?"
            : canSpectateOnly
                ? "Voulez-vous observer " + thisRoom + "\u00A0?"
                : canPlayOnly
                    ? "Voulez-vous rejoindre " + thisRoom + " en tant que joueur\u00A0?"
                    : "Voulez-vous observer ou rejoindre " + thisRoom + "\u00A0?";

        var dialog = SimpleAskDialog.NewInstanceCrossToQuit(BasePage, roomName, dialogPromptMessage, "join_room_confirmation_dialog");
        if (canReconnect)
        {
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Se reconnecter", () => BasePage.Client.TryJoinRoom(roomTransfer.Id, false));
        }
        else
        {
            if (!canPlayOnly)
                dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Observer", () => BasePage.Client.TryJoinRoom(roomTransfer.Id, true));
            if (!canSpectateOnly)
                dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Rejoindre", () => BasePage.Client.TryJoinRoom(roomTransfer.Id, false));
        }
        BasePage.ShowDialog(dialog);
    }

    private void DisplayListView(bool anyRoom)
    {
        ListViewPlaceholderLayoutVar.IsVisible = !anyRoom;
        RoomsListViewVar.IsVisible = anyRoom;
        // A null list shows "connecting". An empty list shows "no room found".
        if (!anyRoom)
            PlaceHolderLabelVar.Text = Rooms == null ? "Connexion en cours..." : "Aucune partie trouvée";
    }

    public override void Show(Grid mainLayout)
    {
        base.Show(mainLayout);
        // Shows the last known rooms at once, filtered by any text still in the search entry.
        Update(Rooms);

        SearchEntryVar.Focus();
    }

    public void Update(IEnumerable<GameRoomTransfer> rooms)
    {
        Rooms = rooms;
        // The current search text is re-applied so a new list from the server keeps the user's
        // filter.
        UpdateFilteredRoomsListView(SearchEntryVar.Text);
    }

    public override void Dismiss(BasePage? page = null)
    {
        // Closing the dialog also stops the room list updates from the server.
        BasePage.Client?.UnsubscribeFromRoomsListUpdate();

        base.Dismiss(page);
    }

    private class RoomSortComparer : IComparer<GameRoomTransfer>
    {
        /// <summary>
        /// Rooms waiting for players come first, then by name. Both arguments must be non-null.
        /// </summary>
        public int Compare(GameRoomTransfer? x, GameRoomTransfer? y) =>
            x!.IsGameInProgress != y!.IsGameInProgress
                ? x.IsGameInProgress.CompareTo(y.IsGameInProgress)
                : string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
    }

    protected override Grid MainDialogLayout => DialogMainLayoutVar;
    protected override Label DialogTitleLabel => DialogTitleLabelVar;
    protected override Grid CrossToQuitLayout => TitleLayoutVar;
}
