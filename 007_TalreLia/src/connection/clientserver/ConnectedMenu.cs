/*
 * Builds the client's online menu and answers the server messages that touch it. Init adds three
 * buttons to the given layout: create a room, join a room, and connected players. Each button has
 * a help button that opens an explanation dialog. The action handlers first check the connection,
 * then open a dialog with an empty list and subscribe the client to the matching list updates.
 * InitAudioPlayers must run before any invitation arrives, because the invitation path plays the
 * notification sound. Subclasses supply the room settings dialog through the abstract
 * CreateRoomSettingsDialog.
 */
using System.Collections.Generic;

namespace TalreLia.connection.clientserver
{
    using System;
    using System.Collections.Generic;
    using dialogs;
    using tools;
    using pages;
    using Code.uiutils;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using uiutils;

    #nullable enable
    public abstract class ConnectedMenu
    { // Seul le client est concerné par cette classe
        /// <summary>
        /// The cast runs on every access, so the platform's current page must implement
        /// IConnectedMenuPage whenever a handler fires, or an InvalidCastException is thrown.
        /// </summary>
        protected static IConnectedMenuPage ConnectedMenuPage =>
            (IConnectedMenuPage)PlatformDependant.CurrentPage;
        private CustomStackLayout CreateRoomButtonLayout { get; set; }
        private CustomStackLayout ConnectedPlayersButton { get; set; }
        private CustomStackLayout JoinRoomButton { get; set; }
        private CustomAudioPlayer NotificationPlayer { get; set; }

        /// <summary>
        /// Méthode à appeller lors de la création de la page parente afin d'initialiser l'audioPlayer.
        /// </summary>
        public void InitAudioPlayers()
        {
            // Until this runs NotificationPlayer is null, and PlayNotification would throw on the
            // first invitation.
            NotificationPlayer = CustomAudioPlayer.Create("invitation_notification.mp3");
        }

        private void PlayNotification()
        {
            NotificationPlayer.Play();
        }

        public void Init(VerticalStackLayout buttonsLayout)
        {
            InitButtons(buttonsLayout);
        }

        private void InitButtons(VerticalStackLayout buttonsLayout)
        {
            // The label follows the mode's wording: "une arène" when IsRoomNameArena, otherwise
            // "un match". The join button and the create-room help text use the same rule.
            CreateRoomButtonLayout = MenuPage.CreateMenuButtonWithHelp("Créer " + (BasePage.Connector.IsRoomNameArena ? "une arène" : "un match"),
                "create_room_icon", CreateRoomButton_OnClicked,CreateRoomInfoButton_OnClicked);

            JoinRoomButton = MenuPage.CreateMenuButtonWithHelp("Rejoindre " + (BasePage.Connector.IsRoomNameArena ? "une arène" : "un match"),
                "join_room_icon", JoinRoomButton_OnClicked,JoinRoomInfoButton_OnClicked);

            ConnectedPlayersButton = MenuPage.CreateMenuButtonWithHelp("Joueurs connectés", "connected_players_icon",
                ConnectedPlayersButton_OnClicked, ConnectedPlayersInfoButton_OnClicked);

            // Marges pour séparer le bouton des joueurs connectés des boutons 'créer' et 'rejoindre'
            ConnectedPlayersButton.Margin = new Thickness(
                ConnectedPlayersButton.Margin.Left,
                20,
                ConnectedPlayersButton.Margin.Right,
                ConnectedPlayersButton.Margin.Bottom
            ); 

            // On a server build the three buttons are hidden, but they are still added below, so
            // the properties always hold live controls.
            if (BasePage.Connector.IsServer)
            {
                CreateRoomButtonLayout.IsVisible = false;
                JoinRoomButton.IsVisible = false;
                ConnectedPlayersButton.IsVisible = false;
            }

            // The order of insertion is the order shown on screen: create, join, then connected
            // players.
            buttonsLayout.Children.Add(CreateRoomButtonLayout);
            buttonsLayout.Children.Add(JoinRoomButton);
            buttonsLayout.Children.Add(ConnectedPlayersButton);
        }

        protected static IClient? Client => BasePage.Client;
        protected static bool IsClientConnected => BasePage.IsClientConnected;
        private static Connector Connector => BasePage.Connector;

        private static void CreateRoomInfoButton_OnClicked(object? sender, EventArgs e)
        {
            // Each help dialog gets its own id string, which the page can use to find or dismiss
            // it.
            ConnectedMenuPage.ShowDialog(BaseOkDialog.NewInstance((BasePage)ConnectedMenuPage, "Créez " + 
                (BasePage.Connector.IsRoomNameArena ? "une arène" : "un match" ) + " pour pouvoir inviter d'autres joueurs et jouer en mode " + 
                Connector.ModeName, "create_room_button_explanation_dialog"));
        }

        private static void ConnectedPlayersInfoButton_OnClicked(object? sender, EventArgs e)
        {
            ConnectedMenuPage.ShowDialog(BaseOkDialog.NewInstance((BasePage)ConnectedMenuPage, "Vous pouvez voir la liste des joueurs connectés et " +
                "les inviter à jouer.", "invite_players_info_button_explanation_dialog"));
        }

        private static void JoinRoomInfoButton_OnClicked(object? sender, EventArgs e)
        {
            ConnectedMenuPage.ShowDialog(BaseOkDialog.NewInstance((BasePage)ConnectedMenuPage,
                BasePage.Connector.IsRoomNameArena
                    ? "Vous pouvez rejoindre une arène déjà créée par d'autres joueurs. Seules les arènes 'ouvertes' sont accessibles " +
                      "(les arènes 'privées' requièrent une invitation de la part du maître de l'arène)."
                    : "Vous pouvez rejoindre un match déjà créé par d'autres joueurs. Seuls les matchs 'ouverts' sont accessibles " +
                      "(les matchs 'privés' requièrent une invitation de la part du maître du match).",
                "join_room_info_button_explanation_dialog"));
        }

        public static void ClickOnDiscordButton()
        {
            // The dialog only leaves the app if the user picks the positive button; the negative
            // button gets no action and just closes the dialog.
            BaseAskDialog dialog = SimpleAskDialog.NewInstance((BasePage)ConnectedMenuPage,
                "Vous pouvez, de manière optionnelle, rejoindre le serveur audio Discord qui vous permettra de communiquer vocalement avec les autres joueurs également présents sur Discord.\n\n" +
                "Si vous validez, vous allez être redirigé vers le serveur Discord de la Fédération dans votre navigateur.",
                "discord_redirection_dialog");
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", null);
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Continuer", ()=>
            {
                // Opens the voice server's invitation page in the platform browser.
                BasePage.PlatformDependant.OpenWebPage("https://discord.gg/invite-example");
            });
            ConnectedMenuPage.ShowDialog(dialog);
        }

        public void CreateRoomButton_OnClicked(object? sender, EventArgs e)
        {
            // A click already in progress and a missing connection both end in the not-connected
            // dialog, with no room dialog opened.
            if (ConnectedMenuPage.IsClicking || !IsClientConnected)
            {
                ShowNotConnectedToServerDialog();
                return;
            }

            // Called with no arguments, so params gives an empty array and the room starts with
            // nobody invited.
            ShowGameStartDialog(); // Sans invité
        }

        public void ShowGameStartDialog(params OnlinePlayer[] playersToInvite)
        {
            // Delegates to the abstract factory, so each mode decides which settings dialog is
            // built for the given invitees.
            ConnectedMenuPage.ShowDialog(CreateRoomSettingsDialog(ConnectedMenuPage, playersToInvite));
        }

        /// <summary>
        /// Classic's form: the room settings dialog for a client, a bot level (0: none), a delayed or
        /// matchmaking game.
        /// </summary>
        public void ShowGameStartDialog(IClient client, int botLevel, bool isDelayedGame, bool isMatchmakingGame, params IOnlinePlayer[] playersToInvite)
        {
            // The virtual overload below drops the bot level and the delayed and matchmaking
            // flags. It keeps only the invitees that are OnlinePlayer instances and falls back to
            // the mode's usual dialog, so modes with bots must override it.
            ConnectedMenuPage.ShowDialog(CreateRoomSettingsDialog(client, botLevel, isDelayedGame, isMatchmakingGame, playersToInvite));
        }

        /// <summary>
        /// Modes without bots or delayed games show their usual settings dialog.
        /// </summary>
        protected virtual BaseDialog CreateRoomSettingsDialog(IClient client, int botLevel, bool isDelayedGame = false, bool isMatchmakingGame = false, params IOnlinePlayer[] playersToInvite)
            => CreateRoomSettingsDialog(ConnectedMenuPage, playersToInvite.OfType<OnlinePlayer>().ToArray());

        /// <summary>
        /// Passes the virtual factory, so a subclass's own connected-players dialog is used, while
        /// the static button handler below passes none and gets the default instance.
        /// </summary>
        public void ClickOnConnectedPlayersButton() => ShowPlayersDialog(false, CreateConnectedPlayersDialogInstance);

        /// <summary>
        /// The list a mode shows for its connected players; it starts empty.
        /// </summary>
        protected virtual ConnectedPlayersDialog CreateConnectedPlayersDialogInstance(bool invitation) =>
            ConnectedPlayersDialog.NewInstance((BasePage)ConnectedMenuPage, new List<RoomPlayerInfo>(), invitation);

        public void ClickOnWordVerifButton() => ((BasePage)ConnectedMenuPage).ShowCheckWordDialog();

        private static void ConnectedPlayersButton_OnClicked(object? sender, EventArgs e)
        {
            ShowPlayersDialog(false);
        }

        /// <summary>
        /// The dialog is shown before the subscription starts, so the list updates that follow fill
        /// the empty list it opens with. When createDialog is null, or returns null, a default
        /// ConnectedPlayersDialog is built instead.
        /// </summary>
        private static void ShowPlayersDialog(bool invitation, Func<bool, ConnectedPlayersDialog>? createDialog = null)
        {
            if (!ConnectedMenuPage.IsClicking && IsClientConnected)
            {
                // Si 'invitation' est 'true', cela signifie que la demande a été faite
                // depuis le dialogue 'GameStartDialog' sinon (false),
                // depuis le 'MenuPage' (via le bouton 'joueurs connectés').
                ConnectedMenuPage.ShowDialog(createDialog?.Invoke(invitation) ?? ConnectedPlayersDialog.NewInstance((BasePage)ConnectedMenuPage, 
                    new List<RoomPlayerInfo>(), invitation));
                // Subscribing happens only on the connected path; the not-connected branch below
                // neither shows the list nor subscribes.
                Client!.SubscribeToRoomPlayerInfosListUpdate();
                return;
            }

            ShowNotConnectedToServerDialog();
        }

        public static void ShowNotConnectedToServerDialog()
        {
            ConnectedMenuPage.ShowDialog(BaseOkDialog.NewInstance((BasePage)ConnectedMenuPage, 
                "Vous n'êtes pas connecté au serveur.", "not_connected_to_server_dialog"));
        }

        public static void JoinRoomButton_OnClicked(object? sender, EventArgs e)
        {
            if (ConnectedMenuPage.IsClicking || !IsClientConnected)
            {
                ShowNotConnectedToServerDialog();
                return;
            }

            // The join dialog opens with no rooms; the rooms appear once the subscription on the
            // next line starts sending room-list updates.
            JoinRoomDialog dialog = JoinRoomDialog.NewInstance((BasePage)ConnectedMenuPage, new List<GameRoomTransfer>());
            ConnectedMenuPage.ShowDialog(dialog);
            Client!.SubscribeToRoomsListUpdate();
        }

        /// <summary>
        /// Shows one invitation prompt at a time, found by its dialog id. Accepting first closes
        /// any open "invite_battle_players_dialog" so that no invite flow is left behind the joined
        /// room. Declining sends the inviter's id back through the client.
        /// </summary>
        public void InvitationReceived(OnlinePlayer inviterPlayer)
        {
            BaseAskDialog? dialog;

            // Si on a déjà une invitation en cours, on ignore la suivante.
            // Cela empêche de spammer le joueur de fenêtres d'invitations.
            if (ConnectedMenuPage.FindDialogById("invitation_received_dialog") != null)
            {
                return;
            }
            
            // The sound and the window blink come only after the duplicate check, so a second
            // invitation arriving while the first is open makes no noise.
            PlayNotification();
            BasePage.PlatformDependant.MakeWindowBlink();
            // The false argument is passed with the dialog id; the buttons set below close the
            // dialog themselves through Dismiss.
            dialog = SimpleAskDialog.NewInstance((BasePage)ConnectedMenuPage,
                "Invitation reçue", "Vous avez été invité à jouer avec //" + inviterPlayer.CompleteName + "//.",
                "invitation_received_dialog", false);
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Décliner", () =>
            {
                Client!.DeclineInvitation(inviterPlayer.Id);
                dialog.Dismiss();
            });
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Accepter", () =>
            {
                ConnectedMenuPage.FindDialogById("invite_battle_players_dialog")?.Dismiss();
                Client!.AcceptInvitation(inviterPlayer);
                dialog.Dismiss();
            });
            ConnectedMenuPage.ShowDialog(dialog);
        }

        /// <summary>
        /// Each of these handlers closes a dialog by its id; the null-conditional call makes it a
        /// no-op when that dialog isn't open.
        /// </summary>
        public static void RoomCantBeJoinedMessageReceived()
        {
            ConnectedMenuPage.FindDialogById("join_room_dialog")?.Dismiss();
        }

        public static void JoinBackupGameFailedMessageReceived()
        {
            ConnectedMenuPage.FindDialogById("join_backup_game_progress_dialog")?.Dismiss();
        }

        // Nécessaire pour nettoyer le dialog du join.
        public virtual void JoinBackupGameSuccessedMessageReceived() 
        {
            // Virtual so that a mode can add its own steps on a successful rejoin, on top of
            // closing the progress dialog.
            ConnectedMenuPage.FindDialogById("join_backup_game_progress_dialog")?.Dismiss();
        }

        protected abstract BaseDialog CreateRoomSettingsDialog(IGameStartDialogPage page,
            params OnlinePlayer[] playersToInvite);
    }
}
