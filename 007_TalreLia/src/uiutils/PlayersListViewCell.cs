/*
 * Builds one player row as a horizontal stack: a bold name label, then a license number label,
 * then a ranking label. The labels are bound by path to Name, LicenseNumber and Ranking, which
 * PlayersListViewItemViewModel exposes. Font size depends on whether the device is a phone, and
 * all three labels share the default text color and vertical centering.
 */
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils;

public class PlayersListViewCell : TournamentListViewCell
{
    public static StackLayout GetPlayersListViewCell()
    {
        var nameLabel = new CustomBoldLabel() { };
        var licenseNumberLabel = new CustomRegularLabel() { };
        var rankingLabel = new CustomRegularLabel() { WidthRequest = 30 };
        // These bindings name only a path, so they resolve against whatever BindingContext the row
        // receives.
        nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
        licenseNumberLabel.SetBinding(Label.TextProperty, new Binding("LicenseNumber"));
        rankingLabel.SetBinding(Label.TextProperty, new Binding("Ranking"));
        
        // The license number gets 15 of horizontal margin on each side, and the ranking gets 10 on
        // its right only.
        licenseNumberLabel.Margin = new Thickness(15, 0);
        rankingLabel.Margin = new Thickness(0, 0, 10, 0);

        // Phones get 16 and every other device gets 20.
        var fontSize = PlatformTool.IsPhone ? 16 : 20;
        nameLabel.FontSize = fontSize;
        licenseNumberLabel.FontSize = fontSize;
        rankingLabel.FontSize = fontSize;

        nameLabel.TextColor = Colors.defaultTextColor;
        licenseNumberLabel.TextColor = Colors.defaultTextColor;
        rankingLabel.TextColor = Colors.defaultTextColor;

        nameLabel.VerticalTextAlignment = TextAlignment.Center;
        licenseNumberLabel.VerticalTextAlignment = TextAlignment.Center;
        rankingLabel.VerticalTextAlignment = TextAlignment.Center;

        // Only the name fills and expands, while the license and the 30-wide ranking keep start
        // alignment.
        nameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
        licenseNumberLabel.HorizontalOptions = LayoutOptions.Start;
        rankingLabel.HorizontalOptions = LayoutOptions.Start;

        nameLabel.VerticalOptions = LayoutOptions.Center;
        licenseNumberLabel.VerticalOptions = LayoutOptions.Center;
        rankingLabel.VerticalOptions = LayoutOptions.Center;

        // The row is a fixed 30 high, with children in the order name, license, ranking.
        var stackLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 30
        };
        stackLayout.Children.Add(nameLabel);
        stackLayout.Children.Add(licenseNumberLabel);
        stackLayout.Children.Add(rankingLabel);
        return stackLayout;
    }
}
