/*
 * Supplies the Classic mode's dialogs and dialog cleanup to the shared connected-menu base by
 * overriding its hooks. Room-settings requests open either the matchmaking start dialog or the
 * live/delayed start dialog, and the page-based overload funnels into the first overload. The
 * static helpers read the shared online client from BasePage and close dialogs looked up by string
 * id. The null-conditional calls skip any dialog that is not open.
 */
using System.Collections.Generic;
using Classic.dialogs;
using Classic.pages;
using Classic.connection.serverbackup;
using TalreLia.dialogs;
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.pages;
using TalreLia.tools;

namespace Classic.connection
{
	public class ClassicConnectedMenu : ConnectedMenu
	{
		/// <summary>
		/// Casts BasePage.OnlineClient on each access, so it throws InvalidCastException if the
		/// current online client is not a ClassicClient.
		/// </summary>
		private static ClassicClient ClassicClient
		{
			get { return (ClassicClient)BasePage.OnlineClient; }
		}
		
		protected override BaseDialog CreateRoomSettingsDialog(IClient client, int botLevel, bool isDelayedGame = false, bool isMatchmakingGame = false, params IOnlinePlayer[] playersToInvite)
		{
			// Matchmaking wins over every other argument: botLevel, isDelayedGame and
			// playersToInvite are ignored when it is set.
			if (isMatchmakingGame)
			{
				return ClassicMatchmakingStartDialog.NewInstance(client);
			}

			return ClassicLiveAndDelayedGameStartDialog.NewInstance(client, botLevel, isDelayedGame, playersToInvite);
		}
		
		/// <summary>
		/// Always opens a live, non-matchmaking start dialog with bot level 0 on the shared online
		/// client.
		/// </summary>
		protected override BaseDialog CreateRoomSettingsDialog(IGameStartDialogPage page, params OnlinePlayer[] playersToInvite)
			=> CreateRoomSettingsDialog(BasePage.OnlineClient, 0, false, false, playersToInvite);

		protected override ConnectedPlayersDialog CreateConnectedPlayersDialogInstance(bool invitation)
		{
			// The dialog starts with an empty player list.
			return ClassicConnectedPlayersDialog.NewInstance(new List<IRoomPlayerInfo>(), invitation);
		}

		public override void JoinBackupGameSuccessedMessageReceived()
		{
			// The base handling runs first, then the list dialogs left open from choosing a game
			// are closed.
			base.JoinBackupGameSuccessedMessageReceived();
			
			ConnectedMenuPage.FindDialogById("retrieved_matchs_list_dialog")?.Dismiss();
			ConnectedMenuPage.FindDialogById("mm_game_types_list_dialog")?.Dismiss();

			// The two progress dialogs are closed here only on macOS and iOS.
			if (PlatformTool.IsMacOs || PlatformTool.IsIos)
			{
				ConnectedMenuPage.FindDialogById("find_matchmaking_game_progress_dialog")?.Dismiss();
				ConnectedMenuPage.FindDialogById("local_bot_game_loading_progress_dialog")?.Dismiss();
			}
		}

		public static void RetrieveMatchsList()
		{
			// Returns without doing anything while ConnectedMenuPage.IsClicking is set.
			if (ConnectedMenuPage.IsClicking)
			{
				return;
			}

			if (BasePage.IsOnlineClientConnected)
			{
				// The background task is started with the connected client's player id.
				new ServerBackupMatchsListTask().DoInBackgroundAsync(ClassicClient.PlayerId);
			}
			else
			{
				ShowNotConnectedToServerDialog();
			}
		}

		public void InvitationDgReceived()
		{
			BasePage.PlatformDependant.MakeWindowBlink();
		}

		public static void ClientErrorWhileListeningMessages(BasePage page)
		{
			// Closes the invitation, invite, game-start and dg list dialogs on the given page;
			// each one that is not found is skipped.
			page.FindDialogById("invitation_received_dialog")?.Dismiss();
			page.FindDialogById("invite_battle_players_dialog")?.Dismiss();
			page.FindDialogById("classic_live_and_delayed_game_start_dialog")?.Dismiss();
			page.FindDialogById("classic_matchmaking_start_dialog")?.Dismiss();
			page.FindDialogById("dg_list_dialog")?.Dismiss();
		}
	}
}
