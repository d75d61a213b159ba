/*
 * Provides a list row and its view model for one player. The row places three labels side by side,
 * bound to the model's Name, LicenseNumber, Elo and Color. The model works out those values from a
 * ClassicOnlinePlayer. Assigning a different player through Player raises change notifications for
 * all four derived properties, and that is what refreshes a bound row. PlayerUpdated can also be
 * called directly when data on the same player object changes.
 */
using System;
using Microsoft.Maui.Controls;
using TalreLia.uiutils;
using TalreLia.tools;
using TalreLia.pages;
using TalreLia.utils;
using TalreLia.connection.clientserver;
using Classic.utils;
using Classic.connection;
using Colors = TalreLia.utils.Colors;

namespace Classic.uiutils
{
    public class ClassicDgPlayersListViewCell : ContentView
    {
        public ClassicDgPlayersListViewCell()
        {
            CustomBoldLabel usernameLabel = new CustomBoldLabel();
            CustomRegularLabel licenseLabel = new CustomRegularLabel();
            // The Elo column gets a fixed width, narrower on mobile, so values line up across rows
            // while the name label takes the remaining space.
            CustomRegularLabel eloLabel = new CustomRegularLabel { WidthRequest = PlatformTool.IsMobile ? 40 : 50 };

            var stackLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 30
            };

            usernameLabel.SetBinding(Label.TextProperty, "Name");
            licenseLabel.SetBinding(Label.TextProperty, "LicenseNumber");
            eloLabel.SetBinding(Label.TextProperty, "Elo");

            // All three labels bind to the same Color, so the whole row changes color at once when
            // the player's connection state changes.
            usernameLabel.SetBinding(Label.TextColorProperty, "Color");
            licenseLabel.SetBinding(Label.TextColorProperty, "Color");
            eloLabel.SetBinding(Label.TextColorProperty, "Color");

            licenseLabel.Margin = new Thickness(15, 0);
            eloLabel.Margin = new Thickness(0, 0, 10, 0);

            // The font size is read once, at construction, so a later screen change does not
            // resize rows that already exist.
            int fontSize = BasePage.ScreenTool.IsTinyScreen() ? 16 : 20;
            usernameLabel.FontSize = fontSize;
            licenseLabel.FontSize = fontSize;
            eloLabel.FontSize = fontSize;

            usernameLabel.VerticalTextAlignment = TextAlignment.Center;
            licenseLabel.VerticalTextAlignment = TextAlignment.Center;
            eloLabel.VerticalTextAlignment = TextAlignment.Center;

            usernameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            licenseLabel.HorizontalOptions = LayoutOptions.Start;
            eloLabel.HorizontalOptions = LayoutOptions.Start;

            usernameLabel.VerticalOptions = LayoutOptions.Center;
            licenseLabel.VerticalOptions = LayoutOptions.Center;
            eloLabel.VerticalOptions = LayoutOptions.Center;

            stackLayout.Children.Add(usernameLabel);
            stackLayout.Children.Add(licenseLabel);
            stackLayout.Children.Add(eloLabel);
            Content = stackLayout;
        }
    }

    public class ClassicDgPlayersListViewItemViewModel : ObservableProperty
    {
        private ClassicOnlinePlayer player;

        public string Name => Player.CompleteInvertedName;

        /// <summary>
        /// Shows "NL" only when the id is neither a licensed player nor a bot; licensed players and
        /// bots show their raw PlayerId.
        /// </summary>
        public string LicenseNumber =>
            !OnlinePlayer.IsPlayerLicencie(Player.PlayerId) && !OnlineBotHelper.IsBot(Player.PlayerId) ? "NL" : Player.PlayerId;

        public int? Elo => Player.Elo;

        /// <summary>
        /// Computed from the client's connection state each time it is read, so a change shows only
        /// after PlayerUpdated raises a notification for Color.
        /// </summary>
        public Color Color => BasePage.CurrentClient.IsConnected(Player.PlayerId) ? ClassicColors.connectedDgPlayerColor : Colors.defaultTextColor;

        public ClassicOnlinePlayer Player
        {
            get
            {
                return player;
            }

            set
            {
                // Setting a player equal to the current one returns early and raises no
                // notifications.
                if (value.Equals(player))
                {
                    return;
                }

                player = value;
                PlayerUpdated();
            }
        }

        /// <summary>
        /// Notifies the four derived properties only, not Player itself, so a binding directly on
        /// Player is not refreshed by this call.
        /// </summary>
        public void PlayerUpdated()
        {
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(LicenseNumber));
            OnPropertyChanged(nameof(Elo));
            OnPropertyChanged(nameof(Color));
        }
    }
}
