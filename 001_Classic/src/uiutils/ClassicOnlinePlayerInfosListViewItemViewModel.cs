/*
 * Changes an online player's list entry for one case only. When a player is in a room that can be
 * neither joined nor invited, the entry shows "Partie en différé" as the room name and uses the
 * in-progress room color. In every other case the base values apply.
 */
using Microsoft.Maui.Controls;
using TalreLia.uiutils;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace Classic.uiutils
{
    public class ClassicOnlinePlayerInfosListViewItemViewModel : OnlinePlayerInfosListViewItemViewModel
    {
        public override string RoomName
        {
            get
            {
                if (RoomPlayerInfo.IsInRoom && !RoomPlayerInfo.IsJoinableOrInvitable)
                {
                    return "Partie en différé";
                }

                return base.RoomName;
            }
        }

        public override Color Color
        {
            get
            {
                // Same condition as RoomName, so the text and the color always switch together.
                if (RoomPlayerInfo.IsInRoom && !RoomPlayerInfo.IsJoinableOrInvitable)
                {
                    return Colors.inProgressRoomColor;
                }

                return base.Color;
            }
        }
    }
}
