/*
 * Room menu for battle mode, opening the topping game-start dialog to create a room.
 */
using TalreLia.dialogs;

namespace TalreLia.connection.clientserver;

public class BattleConnectedMenu : ConnectedMenu {
    
    protected override BaseDialog CreateRoomSettingsDialog(IGameStartDialogPage page, params OnlinePlayer[] playersToInvite) =>
        ToppingGameStartDialog.NewInstanceCreateRoom(page, playersToInvite);
}
