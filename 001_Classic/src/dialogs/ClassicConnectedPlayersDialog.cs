using System.Collections.Generic;
using Classic.uiutils;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.uiutils;

namespace Classic.dialogs
{
    /// <summary>
    /// TalreLia's connected players dialog over Classic's players: its rows are Classic's, which
    /// label and colour the players of deferred games.
    /// </summary>
    public class ClassicConnectedPlayersDialog : ConnectedPlayersDialog
    {
        protected ClassicConnectedPlayersDialog(IEnumerable<IRoomPlayerInfo> roomPlayerInfos, bool isInvitation) : base(roomPlayerInfos, isInvitation)
        {
        }

        /// <summary>
        /// Use this rather than the constructor, since Init and AdjustSize must run after it.
        /// </summary>
        public static ClassicConnectedPlayersDialog NewInstance(List<IRoomPlayerInfo> roomPlayerInfos, bool invitation)
        {
            ClassicConnectedPlayersDialog dialog = new ClassicConnectedPlayersDialog(roomPlayerInfos, invitation);
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }

        protected override OnlinePlayersListSource CreatePlayersListSource(List<IRoomPlayerInfo> playerInfos) => ClassicOnlinePlayersListSource.NewInstance(playerInfos);
    }
}
