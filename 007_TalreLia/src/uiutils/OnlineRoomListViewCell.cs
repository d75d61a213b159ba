/*
 * Builds the row template for the online rooms list. The room name sits above three icon-and-label
 * pairs for game mode, time and player count. That block is wrapped in a frame coloured by
 * BorderColor. A 25-unit strip overlays the top edge, showing the join/observe status on the left
 * and a lock icon on the right for private rooms.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.uiutils;

public class OnlineRoomListViewCell : TournamentListViewCell
{
	public const int ROOM_ITEM_HEIGHT = 80;

	public static Grid GetOnlineRoomListViewCell()
	{
		bool isPhone = PlatformTool.IsPhone;

		// Phones use 18 for the name and 16 for details; other devices use 20 and 18.
		int fontSizeMain = isPhone ? 18 : 20;
		int fontSizeSub = isPhone ? 16 : 18;

		CustomBoldLabel roomNameLabel = new CustomBoldLabel
		{
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			VerticalOptions = LayoutOptions.Center,
			FontSize = fontSizeMain,
			VerticalTextAlignment = TextAlignment.Center,
			Margin = 5d,
		};

		CustomRegularLabel gameTypeLabel = new CustomRegularLabel
		{
			VerticalOptions = LayoutOptions.Center,
			FontSize = fontSizeSub,
			VerticalTextAlignment = TextAlignment.Center,
			Margin = 5d,
		};

		CustomRegularLabel gameTimerLabel = new CustomRegularLabel
		{
			VerticalOptions = LayoutOptions.Center,
			FontSize = fontSizeSub,
			VerticalTextAlignment = TextAlignment.Center,
			Margin = 5d,
		};

		CustomRegularLabel playersLabel = new CustomRegularLabel
		{
			VerticalOptions = LayoutOptions.Center,
			FontSize = fontSizeSub,
			VerticalTextAlignment = TextAlignment.Center,
			Margin = 5d,
		};

		// These path bindings resolve against the row's BindingContext and match
		// OnlineRoomInfosListViewItemViewModel's properties.
		roomNameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
		gameTypeLabel.SetBinding(Label.TextProperty, new Binding("GameMode"));
		gameTimerLabel.SetBinding(Label.TextProperty, new Binding("TimeMode"));
		playersLabel.SetBinding(Label.TextProperty, new Binding("Players"));

		CustomImage gameTypeImage = new CustomImage
		{
			VerticalOptions = LayoutOptions.Center,
			ImageSourceName = "tile_icon",
			WidthRequest = 20,
			HeightRequest = 20,
			Margin = new Thickness(0, 0, 5, 0),
		};

		CustomImage gameTimerImage = new CustomImage
		{
			VerticalOptions = LayoutOptions.Center,
			ImageSourceName = "chrono_icon",
			WidthRequest = 20,
			HeightRequest = 20,
			Margin = new Thickness(0, 0, 5, 0),
		};

		CustomImage playersImage = new CustomImage
		{
			VerticalOptions = LayoutOptions.Center,
			ImageSourceName = "join_room_icon",
			WidthRequest = 20,
			HeightRequest = 20,
			Margin = new Thickness(0, 0, 5, 0),
		};

		CustomStackLayout gameTypeLayout = new CustomStackLayout
		{
			Orientation = StackOrientation.Horizontal,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			Children = { gameTypeImage, gameTypeLabel },
		};

		CustomStackLayout gameTimerLayout = new CustomStackLayout
		{
			Orientation = StackOrientation.Horizontal,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			Children = { gameTimerImage, gameTimerLabel },
		};

		CustomStackLayout playersLayout = new CustomStackLayout
		{
			Orientation = StackOrientation.Horizontal,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			Children = { playersImage, playersLabel },
		};

		// Three equal star columns give mode, time and players a third of the width each, with
		// each pair centred in its column.
		Grid subGrid = new Grid
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand,
			ColumnDefinitions = {
				new ColumnDefinition() { Width = GridLength.Star },
				new ColumnDefinition() {Width = GridLength.Star},
				new ColumnDefinition() {Width = GridLength.Star},
			}
		};

		subGrid.Add(gameTypeLayout, 0, 0);
		subGrid.Add(gameTimerLayout, 1, 0);
		subGrid.Add(playersLayout, 2, 0);

		// The 3-unit margin insets this platform-coloured block inside globalLayout. The parent's
		// bound background shows around it as a frame.
		StackLayout globalBorderLayout = new CustomStackLayout
		{
			Orientation = StackOrientation.Vertical,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand,
			Margin = 3d,
			BackgroundColor = BasePage.PlatformDependant.RoomItemListBackgroundColor,
			Children = { roomNameLabel, subGrid }
		};

		StackLayout globalLayout = new CustomStackLayout
		{
			Orientation = StackOrientation.Horizontal,
			Children = { globalBorderLayout }
		};

		// Binding the outer background to BorderColor turns the 3-unit margin into a frame that
		// changes colour with the room's game state.
		globalLayout.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BorderColor"));

		var joinOrObserveLabel = new CustomRegularLabel
		{
			FontSize = fontSizeSub,
			TextColor = Microsoft.Maui.Graphics.Colors.White,
			VerticalOptions = LayoutOptions.CenterAndExpand,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			HorizontalTextAlignment = TextAlignment.Center,
			VerticalTextAlignment = TextAlignment.Center
		};

		joinOrObserveLabel.SetBinding(Label.TextProperty, new Binding("JoinOrObserve"));

		var lockImage = new CustomImage
		{
			HorizontalOptions = LayoutOptions.Center,
			ImageSourceName = "locked_icon"
		};

		// A fixed 140 width keeps the status tab the same size whether it reads "Partie en cours"
		// or "En attente".
		var lockedLayout = new Grid
		{
			WidthRequest = 140
		};

		lockedLayout.Children.Add(joinOrObserveLabel);

		// The tab shares the frame's colour, so it reads as part of the border.
		lockedLayout.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BorderColor"));

		// The transparent stripe fills the star column, pushing the status tab left and the lock
		// right while leaving the frame visible between them.
		BoxView verticalStripe = new BoxView
		{
			BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent
		};

		var privateLayout = new Grid
		{
			Margin = 4d
		};

		privateLayout.Children.Add(lockImage);

		// The lock column is hidden unless the room is not public.
		privateLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRoomPrivate"));

		Grid joinOrObserveGrid = new Grid
		{
			Padding = new Thickness(0, 5, 5, 5)
		};

		// Start alignment with a 25-unit height pins this strip to the top of the row rather than
		// stretching it over the whole frame.
		Grid joinOrObserve = new Grid
		{
			VerticalOptions = LayoutOptions.Start,
			ColumnDefinitions =
			{
				new ColumnDefinition{Width = GridLength.Auto},
				new ColumnDefinition{Width = GridLength.Star},
				new ColumnDefinition{Width = GridLength.Auto},
			},
			HeightRequest = 25,
		};

		joinOrObserve.Add(lockedLayout, 0, 0);
		joinOrObserve.Add(verticalStripe, 1, 0);
		joinOrObserve.Add(privateLayout, 2, 0);

		// Both children go into the single default cell and overlap. The strip is added last, so
		// it draws over the frame's top edge.
		joinOrObserveGrid.Add(globalLayout);
		joinOrObserveGrid.Add(joinOrObserve);

		return joinOrObserveGrid;
	}
}
