/*
 * Sorts room players by their complete inverted name, compared by ordinal character codes so the
 * order ignores culture and is case-sensitive.
 */
using System;
using System.Collections.Generic;
using TalreLia.tools;

namespace TalreLia.connection.clientserver
{
    public class ConnectedPlayersListSortComparer : IComparer<IRoomPlayerInfo>
    {
        public virtual int Compare(IRoomPlayerInfo playerInfo1, IRoomPlayerInfo playerInfo2)
        {
            AssertTool.AssertNotNull(playerInfo1);
            AssertTool.AssertNotNull(playerInfo2);

            string name1 = playerInfo1.GetPlayer.CompleteInvertedName;
            string name2 = playerInfo2.GetPlayer.CompleteInvertedName;

            // Ordinal order compares raw character codes, so every uppercase ASCII letter sorts
            // before any lowercase one: "Zed" comes before "abe".
            return string.Compare(name1, name2,StringComparison.Ordinal);
        }
    }
}
