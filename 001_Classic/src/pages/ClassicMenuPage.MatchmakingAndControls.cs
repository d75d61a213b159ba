/*
 * Reacts to matchmaking server messages for delayed games by closing the search dialogs and
 * opening the next step. It also passes player invitations to the connected-menu helper and maps
 * the base page's layout properties onto XAML-generated elements. Each handler calls its base
 * implementation first and then finds dialogs by string id, so these ids must match the ones the
 * dialogs were shown with. When a match is found, the progress dialog text changes at once, and
 * the join runs 2.5 seconds later on the UI thread.
 */
using System.Collections.Generic;
using Classic.connection;
using Classic.dialogs;
using Classic.uiutils;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Classic.pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassicMenuPage : MenuPage, IConnectedMenuPage, IGameStartDialogPage
    {
        /// <summary>
        /// The sequence is cast to IEnumerable&lt;MatchmakingGameSettings&gt; for the list dialog,
        /// so the object passed in must implement that interface or the cast throws
        /// InvalidCastException.
        /// </summary>
        public override void MatchmakingGameTypesFoundMessageReceived(IEnumerable<GlobalGameSettings> gamesSettings)
        {
            base.MatchmakingGameTypesFoundMessageReceived(gamesSettings);
            ((ProgressDialog)FindDialogById("find_matchmaking_game_progress_dialog"))?.Dismiss();
            ShowDialog(MatchmakingGameTypesListDialog.NewInstance((IEnumerable<MatchmakingGameSettings>)gamesSettings));
        }
        /// <summary>
        /// On a search error, all three dialogs of the search flow (progress, start, game-type
        /// list) are closed so the error box is the only one left.
        /// </summary>
        public override void MatchmakingGameFindingErrorMessageReceived(string errorMessage)
        {
            base.MatchmakingGameFindingErrorMessageReceived(errorMessage);
            FindDialogById("find_matchmaking_game_progress_dialog")?.Dismiss();
            FindDialogById("classic_matchmaking_start_dialog")?.Dismiss();
            FindDialogById("mm_game_types_list_dialog")?.Dismiss();

            // The fixed French text comes first, then a blank line, then the error text received
            // from the server.
            var message = "Un problème est survenu lors de la recherche de partie en différé.\n\n" + errorMessage;
            ShowDialog(BaseOkDialog.NewInstance(message, "matchmaking_game_finding_error_dialog"));
        }
        /// <summary>
        /// When no game of the requested type exists, the start dialog is reopened for that same
        /// type so the user can create the game, and the explanation box is shown after it.
        /// </summary>
        public override void NoMatchmakingGameTypeFoundMessageReceived(MatchmakingGameType gameType)
        {
            base.NoMatchmakingGameTypeFoundMessageReceived(gameType);
            // Stale search dialogs are cleared before the start dialog is reopened, so only one
            // start dialog is open.
            FindDialogById("find_matchmaking_game_progress_dialog")?.Dismiss();
            FindDialogById("classic_matchmaking_start_dialog")?.Dismiss();
            FindDialogById("mm_game_types_list_dialog")?.Dismiss();
            ShowDialog(ClassicMatchmakingStartDialog.NewInstance(BasePage.CurrentClient, gameType));
            ShowDialog(BaseOkDialog.NewInstance("Aucune partie correspondant à ces paramètres n'a été trouvée, vous pouvez donc créer votre propre partie en différé.", "no_mm_game_found_dialog"));
        }
        public override void MatchmakingGameFoundMessageReceived(int matchId)
        {
            base.MatchmakingGameFoundMessageReceived(matchId);
            // Only the dialog text changes here; the dialog stays open while the delayed join
            // below is pending.
            UpdateMatchmakingProgressDialog();
            // The join, and the closing of the start and type-list dialogs, wait 2500 ms on the UI
            // thread, and the lambda captures matchId for that later call.
            DelayTool.DelayUiThreadAction(2500, () =>
            {
                ((ClassicClient)BasePage.CurrentClient).JoinBackupGame(matchId, true);
                FindDialogById("classic_matchmaking_start_dialog")?.Dismiss();
                FindDialogById("mm_game_types_list_dialog")?.Dismiss();
                // The progress dialog is dismissed here only on macOS and iOS; on other platforms
                // this handler leaves it open.
                if (TalreLia.tools.PlatformTool.IsMacOs || TalreLia.tools.PlatformTool.IsIos)
                {
                    FindDialogById("find_matchmaking_game_progress_dialog")?.Dismiss();
                }
            });
        }
        /// <summary>
        /// The as-cast means nothing happens when the progress dialog is absent or is not a
        /// BaseAskDialog.
        /// </summary>
        private void UpdateMatchmakingProgressDialog()
        {
            (FindDialogById("find_matchmaking_game_progress_dialog") as BaseAskDialog)?.UpdateTitleAndMessage(
                "Match trouvé",
                "Un match a été trouvé !\nEn attente de connexion...");
        }
        /// <summary>
        /// The page handles the invitation in its base class first, then lets the connected menu
        /// react.
        /// </summary>
        public override void InvitationReceived(OnlinePlayer inviterPlayer)
        {
            base.InvitationReceived(inviterPlayer);
            ConnectedMenu.InvitationReceived(inviterPlayer);
        }
        public override void InvitationDgMessageReceived(int matchId, OnlinePlayer inviterPlayer, GlobalGameSettings settings)
        {
            base.InvitationDgMessageReceived(matchId, inviterPlayer, settings);
            // The delayed-games layout is refreshed before the connected menu is told, so it
            // already lists the new invited game.
            UpdateDelayedGamesLayout();
            ConnectedMenu.InvitationDgReceived();
        }
        private void ChooseMatchmakingForDelayedGame()
        {
            // Opens the game start dialog through the connected menu with the online client
            // instead of the current client.
            ConnectedMenu.ShowGameStartDialog(BasePage.OnlineClient, 0, true, true);
        }
        /// <summary>
        /// Public so other code can send the chosen opponent id; CurrentClient must be a
        /// ClassicClient or the cast throws.
        /// </summary>
        public void ChooseOpponentForDelayedGame(string opponentId)
        {
            ((ClassicClient)BasePage.CurrentClient).ChooseDelayedGameOpponent(opponentId);
        }
        /// <summary>
        /// The connected part of the menu (rooms, invitations, connected players), as BattleMenuPage
        /// has its own.
        /// </summary>
        private ClassicConnectedMenu ConnectedMenu { get; } = new ClassicConnectedMenu();

        /// <summary>
        /// Audio players for the connected menu are set up after the base page's own players.
        /// </summary>
        protected override void InitAudioPlayers()
        {
            base.InitAudioPlayers();

            ConnectedMenu.InitAudioPlayers();
        }
        /// <summary>
        /// These buttons are settable properties, unlike the expression-bodied ones below that
        /// return XAML fields.
        /// </summary>
        private CustomStackLayout PlayDelayedGameButton { get; set; }
        private CustomStackLayout RetrieveMatchButton { get; set; }
        private CustomStackLayout TrainingButton { get; set; }
        private CustomStackLayout RankingButton { get; set; }
        private CustomStackLayout UpdateButton { get; set; }

        /// <summary>
        /// Each override returns the XAML element with the same name plus a Var suffix, so the base
        /// page can use these elements.
        /// </summary>
        protected override MainLayout MainLayout => MainLayoutVar;
        protected override Grid MainGrid => MainGridVar;
        protected override AbsoluteLayout MainAbsoluteLayout => MainAbsoluteLayoutVar;
        protected override VerticalStackLayout ButtonsLayout => ButtonsLayoutVar;
        protected override CustomLabel KeyExpirationExtensionMessageLabel => KeyExpirationExtensionMessageLabelVar;
        /// <summary>
        /// On mobile the round CheckWordMobileButton is returned; on other platforms the XAML
        /// check-word button is returned.
        /// </summary>
        protected override View CheckWordButton => PlatformTool.IsMobile ? (View)CheckWordMobileButton : CheckWordButtonVar;
        protected override HorizontalStackLayout TopRightButtonsBar => TopRightButtonsBarVar;
        protected override CustomImageGridButton HotlineButton => HotlineButtonVar;
        protected override CustomImageGridButton DisableActivationKeyButton => DisableActivationKeyButtonVar;
        protected override CustomImageButton SettingsButton => SettingsButtonVar;
        protected override CustomImageGridButton AboutButton => AboutButtonVar;
        protected override CustomImageGridButton QuitAppButton => QuitAppButtonVar;
        private NewRoundButton CheckWordMobileButton { get; set; }
        private CustomImageButton MobileRankingButton => MobileRankingButtonVar;
        private CustomImageButton MobileConnectedPlayersButton => MobileConnectedPlayersButtonVar;
        private CustomImageButton WordVerifButton => WordVerifButtonVar;
        private MainMenuNewButton PlayFreelyNewButton { get; set; }
        private MainMenuNewButton IamLicensedNewButton { get; set; }
        private MainMenuNewButton IamNotLicensedNewButton { get; set; }
        private MainMenuNewButton ConnectionNewButton { get; set; }
        private MainMenuNewButton TrainingNewButton { get; set; }
        private MainMenuNewButton CreateRoomNewButton { get; set; }
        private MainMenuNewButton JoinRoomNewButton { get; set; }
        private MainMenuNewButton RetrieveMatchNewButton { get; set; }
        private MainMenuNewButton UnlockButton { get; set; }
        protected override CustomStackLayout BottomBar => BottomBarVar;
        private CustomCheckBox MaintenanceRankedMatchCheckBox { get; set; }
        private CustomCheckBox RennetoServerMaintenanceCheckBox { get; set; }
        protected override BoxView MenuBackgroundOpacityView => MenuBackgroundOpacityViewVar;
        protected override Grid RightMenuPanelOverallGrid => RightMenuPanelOverallGridVar;
        protected override Grid RightMenuPanelGrid => RightMenuPanelGridVar;
    }
}
