/*
 * Creates an online players list source that wraps each IRoomPlayerInfo in the Classic item view
 * model.
 */
using System.Collections.Generic;
using TalreLia.uiutils;
using TalreLia.connection.clientserver;
using Microsoft.Maui.Controls;

namespace Classic.uiutils
{
    public class ClassicOnlinePlayersListSource : OnlinePlayersListSource
    {
        protected ClassicOnlinePlayersListSource(List<IRoomPlayerInfo> playerInfos) : base(playerInfos)
        {
        }

        public static ClassicOnlinePlayersListSource NewInstance(List<IRoomPlayerInfo> playerInfos)
        {
            // Init runs after the constructor has finished, so any virtual call it makes, such as
            // to the overridden item factory below, sees a fully built object.
            ClassicOnlinePlayersListSource instance = new ClassicOnlinePlayersListSource(playerInfos);
            instance.Init();
            return instance;
        }

        protected override OnlinePlayerInfosListViewItemViewModel CreateOnlinePlayerInfosListViewItemViewModel(IRoomPlayerInfo playerInfo)
            => new ClassicOnlinePlayerInfosListViewItemViewModel { RoomPlayerInfo = playerInfo };
    }
}
