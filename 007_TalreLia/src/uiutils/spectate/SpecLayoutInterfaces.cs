/*
 * Spectate layouts: a history entry updated from a round's number, result and points dictionary,
 * and a player panel updated from a player's info that raises Clicked.
 */
using TalreLia.connection.clientserver;
using System;
using System.Collections.Generic;

namespace TalreLia.uiutils.spectate;

public interface IBaseSpecHistoryLayout : Microsoft.Maui.IView
{

    public void Update(int roundNum, BaseRoundResult roundResult, Dictionary<string, float> roundPoints);

}

public interface IBaseSpecPlayerLayout : Microsoft.Maui.IView
{

    public void Update(BaseSpecPlayerInfo specPlayerInfo, bool isPlayerFollowed);

    public event EventHandler Clicked;

}
