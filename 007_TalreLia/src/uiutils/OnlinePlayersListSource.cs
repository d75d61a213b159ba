using System.Collections.ObjectModel;
using TalreLia.connection.clientserver;

namespace TalreLia.uiutils;

/// <summary>
/// List of player view models built once from the given player infos; later changes to that list
/// are not reflected.
/// </summary>
public class OnlinePlayersListSource:ObservableCollection<OnlinePlayerInfosListViewItemViewModel>
{
	private List<RoomPlayerInfo> PlayerInfos { get; }

	private OnlinePlayersListSource(List<RoomPlayerInfo> playerInfos)
	{
		PlayerInfos = playerInfos;
	}

	/// <summary>
	/// Factory so the collection is filled right after construction, with one view model per entry
	/// in order.
	/// </summary>
	public static OnlinePlayersListSource NewInstance(List<RoomPlayerInfo> playerInfos)
	{
		var source = new OnlinePlayersListSource(playerInfos);
		source.Init();
		return source;
	}

	private void Init()
	{
		foreach (RoomPlayerInfo roomPlayerInfo in PlayerInfos)
		{
			Add(new OnlinePlayerInfosListViewItemViewModel{RoomPlayerInfo = roomPlayerInfo});
		}
	}
}
