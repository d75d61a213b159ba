/*
 * Shows the online players other than the local one, filters them by typed text and turns a tap on
 * a row into an invite, join, spectate or reconnect confirmation. The dialog has two modes:
 * invitation mode only invites into the local client's room, while browsing mode can also join the
 * tapped player's room. NewInstance builds it and runs Init, which wires the search entry and
 * list, writes the explanation and fills the first unfiltered list. The player collection is
 * static, so Update replaces it for every instance and refreshes the message and the filtered
 * rows. Dismiss unsubscribes from player list updates before closing.
 */
using TalreLia.connection.clientserver;
using TalreLia.uiutils;
using System.Collections.Generic;
using System.Linq;
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public partial class ConnectedPlayersDialog : BaseDialogWithTitle
{

    /// <summary>
    /// The same identifier is passed to the base dialog in both modes.
    /// </summary>
    public const string DIALOG_ID = "invite_battle_players_dialog";

    /// <summary>
    /// Protected, so outside callers go through NewInstance, which also runs Init and AdjustSize.
    /// Only the title depends on the mode.
    /// </summary>
    protected ConnectedPlayersDialog(IEnumerable<IRoomPlayerInfo> roomPlayerInfos, bool isInvitation) : base(
        isInvitation ? "Inviter des joueurs" : "Joueurs connectés", DIALOG_ID, true, LeftOrRight.DEFAULT)
    {
        InitializeComponent();
        // Assigns a static property, so a new dialog replaces the collection that any earlier
        // instance reads.
        RoomPlayerInfos = roomPlayerInfos;
        IsInvitation = isInvitation;
    }

    private bool IsInvitation { get; }
    private static IEnumerable<IRoomPlayerInfo> RoomPlayerInfos { get; set; }
    /// <summary>
    /// On a phone the list takes one third of the default screen height; elsewhere it takes two
    /// thirds.
    /// </summary>
    private static double ListViewHeightScale => (PlatformTool.IsPhone ? 1.0 : 2.0) / 3;

    /// <summary>
    /// Reused across searches: it is cleared and refilled in place on each filter pass.
    /// </summary>
    private List<IRoomPlayerInfo> FilteredPlayerInfos { get; } = new();

    protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.MID_WIDE;

    /// <summary>
    /// Init fills the views before AdjustSize runs.
    /// </summary>
    public static ConnectedPlayersDialog NewInstance(BasePage basePage, IEnumerable<RoomPlayerInfo> roomPlayerInfos, bool invitation)
    {
        ConnectedPlayersDialog connectedPlayersDialog
            = new ConnectedPlayersDialog(roomPlayerInfos, invitation);
        connectedPlayersDialog.Init();
        connectedPlayersDialog.AdjustSize();

        return connectedPlayersDialog;
    }

    /// <summary>
    /// Each text change re-filters the full collection, not the rows already shown.
    /// </summary>
    private void SearchEntryVarOnTextChanged(object sender, TextChangedEventArgs e)
    {
        string newText = e.NewTextValue;
        UpdateFilteredPlayersListView(newText);
    }

    private void ConnectedPlayersListUpdated()
    {
        UpdateMessage();
        // The entry text can be null before anything is typed; an empty string means no filter.
        UpdateFilteredPlayersListView(SearchEntryVar.Text ?? "");
    }

    /// <summary>
    /// Builds the rows in this order: clear, skip the local player, skip non-matching entries when
    /// the search text is non-empty, sort, then rebind the view. Every player must be an
    /// OnlinePlayer, or the cast throws InvalidCastException.
    /// </summary>
    private void UpdateFilteredPlayersListView(string searchString)
    {
        FilteredPlayerInfos.Clear();
        foreach (IRoomPlayerInfo info in RoomPlayerInfos)
        {
            OnlinePlayer onlinePlayer = (OnlinePlayer)info.GetPlayer;
            // Excludes the local player by id, so a player can never be offered themselves.
            if (onlinePlayer.Id.Equals(BasePage.Client.PlayerId))
            {
                continue;
            }

            if (!string.IsNullOrEmpty(searchString)
                && !RoomPlayerInfoMatchesString(onlinePlayer, info, searchString))
            {
                continue;
            }

            FilteredPlayerInfos.Add(info);
        }

        // Sorting happens after filtering, so the comparer only orders the kept rows.
        FilteredPlayerInfos.Sort(new ConnectedPlayersListSortComparer());
        UpdateFilteredPlayersListView();

        return;

        // Case-insensitive match on any field. Diacritics are stripped from both sides for names,
        // club, ranking and room name, so "eleonore" finds "Éléonore". The id is only lowercased,
        // without that stripping. A robot has no last name, club or ranking.
        bool RoomPlayerInfoMatchesString(OnlinePlayer onlinePlayer, IRoomPlayerInfo info, string forSearchString)
            => onlinePlayer.Id.ToLower().Contains(forSearchString.ToLower())
               || TextTool.RemoveDiacritics(onlinePlayer.FirstName.ToLower())
                   .Contains(TextTool.RemoveDiacritics(forSearchString.ToLower()))
               || TextTool.RemoveDiacritics((onlinePlayer.LastName ?? "").ToLower())
                   .Contains(TextTool.RemoveDiacritics(forSearchString.ToLower()))
               || TextTool.RemoveDiacritics((onlinePlayer.Club ?? "").ToLower())
                   .Contains(TextTool.RemoveDiacritics(forSearchString.ToLower()))
               || TextTool.RemoveDiacritics((onlinePlayer.Ranking ?? "").ToLower())
                   .Contains(TextTool.RemoveDiacritics(forSearchString.ToLower()))
               || info.RoomName != null && TextTool.RemoveDiacritics(info.RoomName.ToLower())
                   .Contains(TextTool.RemoveDiacritics(forSearchString.ToLower()));
    }

    /// <summary>
    /// Rebinds the current filtered list without re-filtering. During Init it runs once while the
    /// list is still empty, so the placeholder shows until the first real filter pass.
    /// </summary>
    private void UpdateFilteredPlayersListView()
    {
        PlayersListViewVar.ItemsSource = CreatePlayersListSource(FilteredPlayerInfos);
        // With zero matching rows, the placeholder replaces the list.
        DisplayListView(FilteredPlayerInfos.Count > 0);
    }

    /// <summary>
    /// The list rows; Classic's dialog gives its own rows (deferred games labelled and coloured).
    /// </summary>
    protected virtual OnlinePlayersListSource CreatePlayersListSource(List<IRoomPlayerInfo> playerInfos)
        => OnlinePlayersListSource.NewInstance(playerInfos);

    /// <summary>
    /// The list is built twice. InitPlayersListView binds the empty filtered list, and the final
    /// call fills it with every player except the local one. UpdateMessage must run after the base
    /// Init, because it reads the connector through BasePage.
    /// </summary>
    protected override void Init(BasePage basePage = null)
    {
        base.Init(basePage);
        InitSearchEntry();
        InitPlayersListView();
        InitPlaceHolder();
        UpdateMessage();
        UpdateFilteredPlayersListView("");
    }

    private void InitPlaceHolder()
    {
        // Uses the same height formula as the list view, so switching between list and placeholder
        // keeps the dialog the same height.
        ListViewPlaceholderLayoutVar.HeightRequest = ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height)
                                                     * ListViewHeightScale;
        PlaceHolderLabelVar.FontSize = PlatformTool.IsPhone ? 18 : 20;
        PlaceHolderLabelVar.Text = "Aucun joueur";
    }

    private void UpdateMessage()
    {
        // Counts come from the whole collection, not the filtered rows, and the local player is
        // included. For example, five entries with two in a room give five connected players, two
        // of them in an arena or match. The arena or match wording follows IsRoomNameArena.
        ExplanationLabelVar.FormattedText = TextTool.MakeBold(
            "Il y a actuellement //"
            + TextTool.HandlePlural(PlayersNumber, true, "joueur", "connecté")  // joueur(s) connecté(s)
            + "//, dont //" + PlayersInArenaNumber + " dans "    // X joueur(s) connecté(s), dont X dans une arène
            + (BasePage.Connector.IsRoomNameArena ? "une arène" : "un match")
            + "//.\nCliquez sur un joueur pour l'inviter à jouer ou le rejoindre.\n\n"
            + "Vous pouvez rechercher des joueurs par nom, prénom, club, série, numéro de licence ou nom "
            + (BasePage.Connector.IsRoomNameArena ? "d'arène" : "de match")
            + " :",
            GetMessageFontSize()
        );
    }

    /// <summary>
    /// Re-enumerates the static collection on each read.
    /// </summary>
    private static int PlayersNumber => RoomPlayerInfos.Count();
    
    private static int PlayersInArenaNumber => RoomPlayerInfos.Count(info => info.IsInRoom);

    private void InitSearchEntry()
    {
        SearchEntryVar.FontSize = GetMessageFontSize();
        // The handler is attached once per instance, during Init.
        SearchEntryVar.TextChanged += SearchEntryVarOnTextChanged;
    }

    private void InitPlayersListView()
    {
        // Rows are only built through the template, from the view models that
        // CreatePlayersListSource produces.
        PlayersListViewVar.SelectionChanged += PlayersListView_OnSelectionChanged;
        PlayersListViewVar.ItemTemplate = new DataTemplate(OnlinePlayerInfosListViewCell.GetOnlinePlayerInfosListViewCell);
        PlayersListViewVar.HeightRequest = ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height)
                                           * ListViewHeightScale;
        UpdateFilteredPlayersListView();
    }

    /// <summary>
    /// Reacts only when exactly one item is selected. The delayed reset then clears the selection,
    /// so tapping the same row again fires the event again. The reset itself raises an empty
    /// selection, which the count check ignores.
    /// </summary>
    private void PlayersListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.CurrentSelection.Count != 1)
        {
            return;
        }

        object selectedItem = e.CurrentSelection[0];
        // A selected item of another type becomes null here, and the tap handler then returns
        // without acting.
        var model = selectedItem as OnlinePlayerInfosListViewItemViewModel;

        PlayersListView_OnItemTapped(model);

        DelayTool.DelayUiThreadAction(50, () => PlayersListViewVar.SelectedItem = null);
    }

    /// <summary>
    /// In browsing mode the checks run in a fixed order: private room, full room, target not in a
    /// room (offer an invite), game in progress with no spectator slot, then join. In invitation
    /// mode the local room must not be full and the target must not already be in a room.
    /// Reconnection skips every blocking check in browsing mode.
    /// </summary>
    private void PlayersListView_OnItemTapped(OnlinePlayerInfosListViewItemViewModel model)
    {
        if (model == null)
        {
            return;
        }

        IRoomPlayerInfo onlineInfo = model.RoomPlayerInfo;
        // Computed once from the local player id and used by every browsing check.
        bool canReconnect = onlineInfo.CanReconnect(BasePage.Client.PlayerId);
        if (!IsInvitation)
        {
            // A private room blocks joining unless the player can reconnect or SecurityTool grants
            // the local player access to private rooms.
            if (!canReconnect
                && onlineInfo.IsInRoom
                && !onlineInfo.IsRoomPublic
                && !SecurityTool.CanJoinPrivateRoom(BasePage.Client.PlayerId)
                )
            {
                string privateRoomWarning = "Ce joueur est dans "
                    + (
                        BasePage.Connector.IsRoomNameArena
                            ? "une arène privée"
                            : "un match privé"
                    )
                    + ".\nUne invitation de la part du maître "    // Une invitation de la part du maître de l'arène/du match
                    + (
                        BasePage.Connector.IsRoomNameArena
                            ? "de l'arène est requise pour la rejoindre"
                            : "du match est requise pour le rejoindre"
                    )
                    + ".";
                BaseDialog.BasePage.ShowDialog(
                    BaseOkDialog.NewInstance(BaseDialog.BasePage,
                    privateRoomWarning,
                    "room_is_private_dialog"));
                return;
            }

            // A room full of both players and spectators blocks any new entry, whichever role is
            // wanted.
            if (!canReconnect
                && onlineInfo.IsInRoom
                && onlineInfo.IsRoomFull)
            {
                // On interdit d'entrer si la room est pleine
                BaseDialog.BasePage.ShowDialog(
                    BaseOkDialog.NewInstance(BaseDialog.BasePage, 
                        "Vous ne pouvez pas rejoindre ce joueur car son "
                        + (BasePage.Connector.IsRoomNameArena ? "arène" : "match")
                        + " accueille déjà le nombre maximal de joueurs et de spectateurs.",
                        "room_is_full_dialog"));
                return;
            }

            // A player outside any room cannot be joined, so even browsing mode offers an
            // invitation instead.
            if (!onlineInfo.IsInRoom)
            {
                AskInvite(onlineInfo);
                return;
            }

            // With a game in progress only spectating is possible unless reconnecting, so having no
            // spectator slots left blocks joining. AskJoin asserts that this case has been ruled out.
            if (!canReconnect
                && onlineInfo.IsPlayingGame 
                && onlineInfo.IsRoomFullOfSpecs)
            {
                BaseDialog.BasePage.ShowDialog(
                    BaseOkDialog.NewInstance(BaseDialog.BasePage, 
                        "Vous ne pouvez pas rejoindre ce joueur car une partie est déjà en cours, et l'arène accueille déjà le nombre maximal de spectateurs.",
                        "room_is_full_of_specs_dialog"));
                return;
            }
            
            AskJoin(onlineInfo, canReconnect);
        }
        else
        {
            // This checks the local client's own room, not the tapped player's room.
            if (BasePage.Client.IsGameRoomFull)
            {
                BaseDialog.BasePage.ShowDialog(
                    BaseOkDialog.NewInstance(BaseDialog.BasePage,
                        "Vous ne pouvez pas inviter de nouveaux joueurs car "
                        + (BasePage.Connector.IsRoomNameArena ? "l'arène est pleine" : "le match est plein")
                        + $" ({BasePage.Connector.MaxPlayersNumber} joueurs et {BasePage.Connector.MaxSpecsNumber} spectateurs maximum).",  
                        "game_room_is_full_dialog"));
                return;
            }
            
            // A player already in any room, including the local one, cannot be invited.
            if (onlineInfo.IsInRoom)
            {
                BaseDialog.BasePage.ShowDialog(
                    BaseOkDialog.NewInstance(BaseDialog.BasePage,
                        $"Vous ne pouvez pas inviter ce joueur car il est déjà dans {BasePage.Connector.ARoomString}.",
                        "player_in_room_yet_dialog"));
                return;
            }

            AskInvite(onlineInfo);
        }
    }

    /// <summary>
    /// When the local client is not in a room yet, the message says the invitation is sent once the
    /// room is created. Confirming sends the invite and closes this players dialog too.
    /// </summary>
    private void AskInvite(IRoomPlayerInfo roomPlayerInfo)
    {
        string askToInviteMessage =
            $"Voulez-vous inviter //{roomPlayerInfo.GetPlayer.CompleteName}// à jouer\u00A0?"
            + (BasePage.Client.IsInRoom
                    ? ""
                    : ("\nL'invitation sera envoyée une fois "
                        + (
                            BasePage.Connector.IsRoomNameArena
                            ? "l'arène créée."   // créée
                            : "le match créé."   // créé
                        )
                      )
            );
        
        BaseAskDialog inviteDialog = SimpleAskDialog.NewInstanceCrossToQuit(BaseDialog.BasePage,
            "Inviter", askToInviteMessage,
            "invite_player_dialog");
        
        inviteDialog.SetButton(BaseAskDialog.ButtonType.POSITIVE,
            "Inviter",
            () =>
            {
                // The player must be an OnlinePlayer for this cast; the filter pass already relies
                // on this.
                BasePage.Client.InvitePlayerToPlay((OnlinePlayer)roomPlayerInfo.GetPlayer);
                Dismiss(null);
            });
        BaseDialog.BasePage.ShowDialog(inviteDialog);
    }

    /// <summary>
    /// The asserts restate what the caller ruled out before calling. The mode flags then decide the
    /// buttons. A game in progress or full player slots allow spectating only. No game and full
    /// spectator slots allow playing only. For example, no game, player slots full and spectator
    /// slots free gives just the Observer button.
    /// </summary>
    private void AskJoin(IRoomPlayerInfo roomPlayerInfo, bool canReconnect)
    {
        AssertTool.AssertIsTrue(canReconnect || !roomPlayerInfo.IsPlayingGame || !roomPlayerInfo.IsRoomFullOfSpecs);
        AssertTool.AssertIsTrue(canReconnect || !roomPlayerInfo.IsRoomFull);

        bool canSpectateOnly = roomPlayerInfo.IsPlayingGame || roomPlayerInfo.IsRoomFullOfPlayers;
        bool canPlayOnly = !roomPlayerInfo.IsPlayingGame && roomPlayerInfo.IsRoomFullOfSpecs;

        string askToJoinMessage;
        BaseAskDialog dialog;
        // Reconnecting offers a single action that rejoins as a player, because the second
        // TryJoinRoom argument is false.
        if (canReconnect)
        {
            askToJoinMessage =
                $"//{roomPlayerInfo.GetPlayer.CompleteName}// est dans {BasePage.Connector.TheRoomString} //{roomPlayerInfo.RoomName}//.\nVoulez-vous vous reconnecter à "
                + (BasePage.Connector.IsRoomNameArena ? "cette arène" : "ce match")
                + "\u00A0?";

            dialog = SimpleAskDialog.NewInstanceCrossToQuit(BaseDialog.BasePage,
                roomPlayerInfo.RoomName,
                askToJoinMessage,
                "reconnect_to_room_dialog"
            );
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE,
                "Se reconnecter",
                () =>
                {
                    BasePage.Client.TryJoinRoom(roomPlayerInfo.RoomId, false);
                    Dismiss(null);
                });
            BaseDialog.BasePage.ShowDialog(dialog);
            return;
        }

        askToJoinMessage =
            "//" + roomPlayerInfo.GetPlayer.CompleteName + "// est dans "
            + (
                BasePage.Connector.IsRoomNameArena
                    ? "l'arène"     // dans l'arène
                    : "le match"    // dans le match
            )
            + " //" + roomPlayerInfo.RoomName + "//" + ".\n"
            + (canSpectateOnly
                ? "Voulez-vous observer " + (BasePage.Connector.IsRoomNameArena ? "cette arène" : "ce match") + "\u00A0?"
                : (canPlayOnly
                    ? "Voulez-vous rejoindre " + (BasePage.Connector.IsRoomNameArena ? "cette arène" : "ce match") +
                      " en tant que joueur\u00A0?"
                    : (
                        "Voulez-vous observer ou rejoindre "
                        + (BasePage.Connector.IsRoomNameArena ? "cette arène" : "ce match")
                        + "\u00A0?"
                    )
                )
            );

        dialog = SimpleAskDialog.NewInstanceCrossToQuit(BaseDialog.BasePage,
            roomPlayerInfo.RoomName,
            askToJoinMessage,
            "spectate_or_join_player_dialog"
        );
        // Observer passes true to TryJoinRoom, the only call here that does. It is shown unless
        // only playing is possible.
        if (!canPlayOnly)
        {
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE,
                "Observer",
                () =>
                {
                    BasePage.Client.TryJoinRoom(roomPlayerInfo.RoomId, true);
                    Dismiss(null);
                });
        }

        // Rejoindre joins as a player and is shown unless only spectating is possible.
        if (!canSpectateOnly)
        {
            dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL,
                "Rejoindre",
                () =>
                {
                    BasePage.Client.TryJoinRoom(roomPlayerInfo.RoomId, false);
                    Dismiss(null);
                });
        }

        BaseDialog.BasePage.ShowDialog(dialog);
    }

    /// <summary>
    /// Exactly one of the list and the placeholder is visible at a time.
    /// </summary>
    private void DisplayListView(bool anyPlayer)
    {
        PlayersListViewVar.IsVisible = anyPlayer;
        ListViewPlaceholderLayoutVar.IsVisible = !anyPlayer;
    }

    public override void Show(Grid mainLayout)
    {
        base.Show(mainLayout);
        // Focus is requested half a second after the base Show, not during it.
        DelayTool.DelayUiThreadAction(500, () => SearchEntryVar.Focus());
    }

    /// <summary>
    /// Receives a new player collection and redraws the message and rows, keeping the current
    /// search text.
    /// </summary>
    public void Update(IEnumerable<IRoomPlayerInfo> roomPlayerInfos)
    {
        RoomPlayerInfos = roomPlayerInfos;
        ConnectedPlayersListUpdated();
    }

    /// <summary>
    /// Each confirmed invite, join or reconnect passes through here, so closing always unsubscribes
    /// from player list updates and releases the search entry's focus.
    /// </summary>
    public override void Dismiss(BasePage page = null)
    {
        BasePage.Client.UnsubscribeFromRoomPlayerInfosListUpdate();
        SearchEntryVar.Unfocus();
        base.Dismiss(page);
    }

    /// <summary>
    /// These overrides give the base dialog the layout, title label and close-cross container
    /// declared in this dialog's XAML.
    /// </summary>
    protected override Microsoft.Maui.Controls.Grid MainDialogLayout => DialogMainLayoutVar;

    protected override Microsoft.Maui.Controls.Label DialogTitleLabel => DialogTitleLabelVar;

    protected override Microsoft.Maui.Controls.Grid CrossToQuitLayout => TitleLayoutVar;

}
