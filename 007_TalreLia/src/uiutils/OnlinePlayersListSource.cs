/*
 * Collection of player row view models, filled once from the given infos in enumeration order.
 * NewInstance constructs the collection and then calls Init, which builds each row through a
 * virtual factory.
 */
using System.Collections.ObjectModel;
using TalreLia.connection.clientserver;

namespace TalreLia.uiutils;

public class OnlinePlayersListSource:ObservableCollection<OnlinePlayerInfosListViewItemViewModel>
{
	private IEnumerable<IRoomPlayerInfo> PlayerInfos { get; }

	protected OnlinePlayersListSource(IEnumerable<IRoomPlayerInfo> playerInfos)
	{
		PlayerInfos = playerInfos;
	}

	public static OnlinePlayersListSource NewInstance(IEnumerable<IRoomPlayerInfo> playerInfos)
	{
		var source = new OnlinePlayersListSource(playerInfos);
		source.Init();
		return source;
	}

	/// <summary>
	/// Init runs after construction rather than in the constructor, so an override of the factory
	/// sees a fully built subclass.
	/// </summary>
	protected void Init()
	{
		foreach (IRoomPlayerInfo roomPlayerInfo in PlayerInfos)
		{
			Add(CreateOnlinePlayerInfosListViewItemViewModel(roomPlayerInfo));
		}
	}

	protected virtual OnlinePlayerInfosListViewItemViewModel CreateOnlinePlayerInfosListViewItemViewModel(IRoomPlayerInfo playerInfo)
		=> new OnlinePlayerInfosListViewItemViewModel{RoomPlayerInfo = playerInfo};
}
