using System.Runtime.CompilerServices;
using Microsoft.Maui.Layouts;
using TalreLia.classes;
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.utils;

namespace TalreLia.dialogs;

public partial class JoinRoomDialog : BaseDialogWithTitle
{
    /// <summary>
    /// Static, so the last received list carries over to the next dialog instance. Despite the
    /// initializer it is null until Update runs. The null checks below treat null as "still
    /// connecting".
    /// </summary>
    private static IEnumerable<GameRoomTransfer> Rooms { get; set; } = null!;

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
            // Matching is case-insensitive, and rooms with a null Name never match. The filtered
            // rooms keep the order they arrived in. Only the unfiltered list is sorted.
            var filteredRooms = Rooms == null
                ? new GameRoomTransfer[0]
                : Rooms.Where(room => room.Name?.CaseInsensitiveContains(searchString) == true).ToArray();
            DisplayListView(filteredRooms.Length > 0);

            RoomsListViewVar.ItemsSource = from room in filteredRooms
                select new OnlineRoomInfosListViewItemViewModel {Infos = room};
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
                select new OnlineRoomInfosListViewItemViewModel {Infos = room};
        }
    }

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);

        InitializeComponent();

        InitPlaceHolder();

        UpdateMessage();

        InitSearchEntry();

        InitRoomsListView();
    }

    private void InitPlaceHolder()
    {
        PlaceHolderLabelVar.UpdateIfSmaller(delegate(Label label)
        {
            label.Text = GetString("Connecting");
            label.TextColor = GetColor("TextLabel");
        });
    }

    private void UpdateMessage() => ExplanationLabelVar.UpdateMessage(GetString(nameof(OnlineLabelDescription.JoinRoom)));

    private void InitSearchEntry() => SearchEntryVar.TextChanged += SearchEntryVarOnTextChanged;

    private void InitRoomsListView()
    {
        ListViewPlaceholderLayoutVar.HeightRequest = 130;
        RoomsListViewVar.SelectionChanged += RoomsListView_OnSelectionChanged;
    }

    private void RoomsListView_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        var listView = (CollectionView) Utils.RequireNotNull(sender)!;
        var model = (OnlineRoomInfosListViewItemViewModel?) listView.SelectedItem;
        RoomsListView_OnItemTapped(Utils.RequireNotNull(model)!);
    }

    private static void RoomsListView_OnItemTapped(OnlineRoomInfosListViewItemViewModel model)
    {
        var userIdUsedToJoin = UserUtils.UserId;
        // Reconnect is offered when the current user id is already among the room's players.
        var reconnect = model.Infos!.Players.Any(player => Equals(player.UserId, userIdUsedToJoin));

        AskJoinRoomConfirmation(model.Infos, reconnect);
    }

    private static void AskJoinRoomConfirmation(GameRoomTransfer roomTransfer, bool canReconnect)
    {
        var roomName = roomTransfer.Name!.TempEllipsis();
        var isInGame = roomTransfer.IsInProgress;
        var message1 = GetString("QuestionReconnect", roomName);
        var message2 = GetString("QuestionJoin", roomName);
        // Reconnect wording takes priority. For a new join, an extra sentence is appended when the
        // game is already in progress.
        var dialogPromptMessage = canReconnect
            ? message1
            : isInGame
                ? $"{message2} {GetString("QuestionJoinInProgress")}"
                : message2;
        StopMusic();

        ShowDialog<ConfirmationDialog>(dialogArgs: new ConfirmationDialogArgs
        {
            Message = dialogPromptMessage,
            PositiveButtonName = canReconnect ? XamlResources.Reconnect : XamlResources.Join,
            PositiveButtonAction = _ =>
            {
                var clientServer = ConnectionUtils.RequireClientServer();
                var userId = UserUtils.UserId;
                var userName = UserUtils.UserName;
                var clientData = new JoinRoomClientData(roomTransfer.Name!, userId, userName);

                clientServer.UniThreadSendWaitHandleClientData(clientData);
            },
            NegativeButtonName = XamlResources.Cancel,
            NegativeButtonAction = _ => { }
        });
    }

    private void DisplayListView(bool anyRoom)
    {
        ListViewPlaceholderLayoutVar.IsVisible = !anyRoom;
        // A null list shows "connecting". An empty list shows "no room found".
        if (!anyRoom)
            PlaceHolderLabelVar.Text = GetString(Rooms == null ? nameof(XamlResources.Connecting) : nameof(XamlResources.NoRoomFoundPlaceholder));
    }

    public override void Show(Grid mainLayout)
    {
        base.Show(mainLayout);
        // Shows the last known rooms at once, filtered by any text still in the search entry.
        Update(Rooms);

        UpdateTitle();
        UpdateTitleLayout();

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
        InformationDialogUtils.DismissErrorDialog(this);
        InformationDialogUtils.DismissNeutralDialog(this);

        // Closing the dialog also asks the server to close its room server.
        ConnectionUtils.TryCallServer(server => server.CloseRoomServer());

        base.Dismiss(page);
    }

    private class RoomSortComparer : IComparer<GameRoomTransfer>
    {
        /// <summary>
        /// Sorts by ascending SortKey. Both arguments must be non-null.
        /// </summary>
        public int Compare(GameRoomTransfer? x, GameRoomTransfer? y) => x!.SortKey.CompareTo(y!.SortKey);
    }
}
