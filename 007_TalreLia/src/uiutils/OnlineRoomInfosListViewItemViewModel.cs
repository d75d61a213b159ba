/*
 * Row view model for one game room. It derives its status text, mode, time, player count, border
 * colour and privacy flag from a GameRoomTransfer. Assigning a non-equal transfer notifies all
 * seven bound properties.
 */
using TalreLia.connection.clientserver;
using TalreLia.pages;

namespace TalreLia.uiutils;

public class OnlineRoomInfosListViewItemViewModel : ObservableProperty
{
	public string JoinOrObserve => GameRoomTransfer.IsGameInProgress ? "Partie en cours" : "En attente";

	public string Name => GameRoomTransfer.Name;

	public string GameMode => TrainingPage.GetCompleteGameModeDisplayName(true, true, GameRoomTransfer.GameSettings, GameRoomTransfer.IsJokerGame);

	public string TimeMode => GetTimeStr;

	/// <summary>
	/// Example: three player ids in a team game give "3 (équipe)".
	/// </summary>
	public string Players => GameRoomTransfer.PlayerIds.Count + " (" + (GameRoomTransfer.PlayInTeam ? "équipe" : "solo") + ")";

	public Color BorderColor => GameRoomTransfer.IsGameInProgress ? utils.Colors.inProgressRoomColor : utils.Colors.spectateIdleRoomColor;

	public bool IsRoomPrivate => !GameRoomTransfer.IsPublic;

	private GameRoomTransfer roomTransfer;
	public GameRoomTransfer GameRoomTransfer
	{
		get => roomTransfer;
		set
		{
			if (value.Equals(roomTransfer))
				return;
			roomTransfer = value;
			RoomInfoUpdated();
		}
	}

	/// <summary>
	/// For an integer TimeSec of 150, minutes is 2 and seconds is 30, giving "2 min 30 s". For 45
	/// it gives " 45 s" with a leading space, for 120 "2 min", and for 0 an empty string.
	/// </summary>
	private string GetTimeStr
	{
		get
		{
			var timeInSec = GameRoomTransfer.TimeSec;
			var minutes = timeInSec / 60;
			var seconds = (timeInSec - minutes * 60) % 60;

			return (minutes > 0 ? minutes + " min" : "") + (seconds > 0 ? " " + seconds + " s" : "");
		}
	}

	private void RoomInfoUpdated()
	{
		OnPropertyChanged(nameof(JoinOrObserve));
		OnPropertyChanged(nameof(Name));
		OnPropertyChanged(nameof(GameMode));
		OnPropertyChanged(nameof(TimeMode));
		OnPropertyChanged(nameof(Players));
		OnPropertyChanged(nameof(BorderColor));
		OnPropertyChanged(nameof(IsRoomPrivate));
	}
}
