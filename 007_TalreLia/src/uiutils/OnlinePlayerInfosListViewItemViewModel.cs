/*
 * Row view model for one online player. Its display strings and colour are read live from the
 * wrapped IRoomPlayerInfo. Assigning a non-equal info raises change notifications for all five
 * bound properties; an equal one is ignored.
 */
using TalreLia.connection.clientserver;

namespace TalreLia.uiutils;

public class OnlinePlayerInfosListViewItemViewModel : ObservableProperty
{
	public string Name => RoomPlayerInfo.GetPlayer.LastName + " " + RoomPlayerInfo.GetPlayer.FirstName;

	public string Rank => RoomPlayerInfo.GetPlayer.RankStr;

	public string Club => RoomPlayerInfo.GetPlayer.Club;

	public virtual string RoomName => !RoomPlayerInfo.IsInRoom ? "" : RoomPlayerInfo.RoomName;

	/// <summary>
	/// Black means not in a room; otherwise the colour distinguishes playing from waiting.
	/// </summary>
	public virtual Color Color => !RoomPlayerInfo.IsInRoom ? Colors.Black : (RoomPlayerInfo.IsPlayingGame ? utils.Colors.inProgressRoomColor : utils.Colors.playerIdleRoomColor);

	private IRoomPlayerInfo roomPlayerInfo;
	public IRoomPlayerInfo RoomPlayerInfo
	{
		get => roomPlayerInfo;
		set
		{
			// Equals is called on the new value, so the setter needs a non-null value.
			if (value.Equals(roomPlayerInfo))
				return;
			roomPlayerInfo = value;
			PlayerInfoUpdated();
		}
	}

	private void PlayerInfoUpdated()
	{
		OnPropertyChanged(nameof(Name));
		OnPropertyChanged(nameof(Rank));
		OnPropertyChanged(nameof(Club));
		OnPropertyChanged(nameof(RoomName));
		OnPropertyChanged(nameof(Color));
	}
}
