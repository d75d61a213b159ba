/*
 * Builds a list cell for an online room as a padded vertical stack. The first row shows the room
 * name followed by lock and bot icons, which are shown or hidden by IsRoomPrivate and IsBotRoom.
 * Below it, a three-column grid shows game mode, time mode and players, each behind a 15-unit
 * icon. Every value, including the background color, is bound by RoomTransferModel property name,
 * so the cell shows whichever model is set as its binding context. Sizes depend on
 * PlatformTool.IsMobile: mobile gets height 80 and fonts 16/14, other platforms get 40 and 20/18.
 */
using TalreLia.tools;
using TalreLia.utils;
using Xamarin.Forms;

namespace TalreLia.uiutils
{
    public class MobileOnlineRoomListViewCell : TournamentListViewCell
    {
        /// <summary>
        /// Static, so it is evaluated once when the class is first used; the outer stack's
        /// HeightRequest uses it, and the 10-unit padding lies inside that height.
        /// </summary>
        public static readonly int RoomItemHeight = PlatformTool.IsMobile ? 80 : 40;

        public MobileOnlineRoomListViewCell()
        {
            // When adding a binding for a new property in the code,  
            // don't forget to add the change notification or the 
            // field will not refresh when notifying the changes.  
            var fontSize = PlatformTool.IsMobile ? 16 : 20;
            // The detail labels use this size, 2 units below the name's font on either platform.
            var smallFontSize = PlatformTool.IsMobile ? 14 : 18;
            // 1st line
            var nameLabel = new CustomBoldLabel
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = fontSize,
                VerticalTextAlignment = Alignment.CENTER,
                TextColor = Colors.defaultTextColor,
            };
            // Visibility is bound on this wrapper grid rather than on the image, so a public room
            // hides the whole wrapper while the image keeps its fixed 20x20 size.
            var gridRoomLocked = new Grid
            {
                Children =
                {
                    new CustomImage
                    {
                        HeightRequest = 20,
                        WidthRequest = 20,
                        HorizontalOptions = LayoutOptions.Center,
                        ImageSourceName = "mobile_locked_icon",
                    },
                },
            };
            // nameof keeps the path in step with renames of the model property, but the path is
            // still resolved at runtime against the cell's binding context.
            gridRoomLocked.SetBinding(IsVisibleProperty, new Binding(nameof(RoomTransferModel.IsRoomPrivate)));
            // Same pattern as the lock icon: this wrapper is visible only while IsBotRoom is true.
            var gridIaGame = new Grid
            {
                Children =
                {
                    new CustomImage
                    {
                        HeightRequest = 20,
                        WidthRequest = 20,
                        HorizontalOptions = LayoutOptions.Center,
                        ImageSourceName = "mobile_bot_icon",
                    },
                },
            };
            gridIaGame.SetBinding(IsVisibleProperty, new Binding(nameof(RoomTransferModel.IsBotRoom)));

            // Children are ordered name, lock icon, bot icon; the bottom margin of 5 separates
            // this row from the detail grid.
            var nameStackLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 5),
                Children =
                {
                    nameLabel,
                    gridRoomLocked,
                    gridIaGame,
                }
            };
            // 2nd line
            var gameModeLabel = new CustomRegularLabel
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = smallFontSize,
                VerticalTextAlignment = Alignment.CENTER,
                TextColor = Colors.defaultTextColor,
            };
            var roomTimeLabel = new CustomRegularLabel
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = smallFontSize,
                VerticalTextAlignment = Alignment.CENTER,
                TextColor = Colors.defaultTextColor,
            };
            // Holds the Players text, placed after the players icon in gridPlayers.
            var playersGrid = new CustomRegularLabel
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = smallFontSize,
                VerticalTextAlignment = Alignment.CENTER,
                TextColor = Colors.defaultTextColor,
            };
            // Per the note at the top of the constructor, the model must raise change
            // notifications for each of these names, or a row will not refresh when the value
            // changes.
            nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(RoomTransferModel.Name)));
            gameModeLabel.SetBinding(Label.TextProperty, new Binding(nameof(RoomTransferModel.GameMode)));
            roomTimeLabel.SetBinding(Label.TextProperty, new Binding(nameof(RoomTransferModel.TimeMode)));
            playersGrid.SetBinding(Label.TextProperty, new Binding(nameof(RoomTransferModel.Players)));
            var gameModeImage = new CustomImage
            {
                VerticalOptions = LayoutOptions.Center,
                ImageSourceName = "mobile_tile_icon",
                WidthRequest = 15,
                HeightRequest = 15,
                Margin = new Thickness(0, 0, 5, 0),
            };
            var timerImage = new CustomImage
            {
                VerticalOptions = LayoutOptions.Center,
                ImageSourceName = "mobile_chrono_icon",
                WidthRequest = 15,
                HeightRequest = 15,
                Margin = new Thickness(0, 0, 5, 0),
            };
            var playersImage = new CustomImage
            {
                VerticalOptions = LayoutOptions.Center,
                ImageSourceName = "mobile_players_icon",
                WidthRequest = 15,
                HeightRequest = 15,
                Margin = new Thickness(0, 0, 5, 0),
            };
            // 3rd line
            var modeGridLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    gameModeImage,
                    gameModeLabel,
                },
            };
            var gridTimeLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    timerImage,
                    roomTimeLabel,
                },
            };
            var gridPlayers = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    playersImage,
                    playersGrid,
                },
            };
            // Global grid
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };
            // Columns share the width 0.9 : 0.7 : 1 out of 2.6 stars; for example, 260 units of
            // width split into 90, 70 and 100. Children.Add takes the column, then the row.
            grid.Children.Add(modeGridLayout, 0, 0);
            grid.Children.Add(gridTimeLayout, 1, 0);
            grid.Children.Add(gridPlayers, 2, 0);

            // Background grid
            StackLayout stackLayout = new CustomStackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = RoomItemHeight,
                Padding = 10,
                Margin = new Thickness(0, 3),
                Children =
                {
                    nameStackLayout,
                    grid,
                },
            };
            // Each row's background comes from its model's MobileRoomColor; the stack's vertical
            // margin of 3 leaves a gap between rows.
            stackLayout.SetBinding(BackgroundColorProperty, new Binding(nameof(RoomTransferModel.MobileRoomColor)));
            View = stackLayout;
        }
    }
}
