/*
 * Collection of room row view models, one per GameRoomTransfer in list order. NewInstance fills it
 * once through Init, so later changes to the passed list do not add or remove rows.
 */
using System.Collections.ObjectModel;
using TalreLia.connection.clientserver;

namespace TalreLia.uiutils;

public class OnlineRoomsListSource:ObservableCollection<OnlineRoomInfosListViewItemViewModel>
{
	private List<GameRoomTransfer> Rooms { get; }

	private OnlineRoomsListSource(List<GameRoomTransfer> rooms)
	{
		Rooms = rooms;
	}

	public static OnlineRoomsListSource NewInstance(List<GameRoomTransfer> rooms)
	{
		var source = new OnlineRoomsListSource(rooms);
		source.Init();
		return source;
	}

	private void Init()
	{
		foreach (GameRoomTransfer gameRoomTransfer in Rooms)
		{
			Add(new OnlineRoomInfosListViewItemViewModel{GameRoomTransfer = gameRoomTransfer});
		}
	}
}
