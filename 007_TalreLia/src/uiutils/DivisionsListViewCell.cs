/*
 * Builds the cell layout for one division: a horizontal stack of fixed height 30 holding a single
 * bold label.
 */
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils;

public class DivisionsListViewCell : TournamentListViewCell
{ 
    public static StackLayout GetDivisionsListViewCell()
    {
        var divisionLabel = new CustomBoldLabel();
        var cell = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 30
        };
        // The label text follows the Division property of the binding context, which is the
        // display text when bound to a division item model.
        divisionLabel.SetBinding(Label.TextProperty, new Binding("Division"));
        divisionLabel.Margin = new Thickness(0, 0, 10, 0);
        // Phones get font size 16, other devices 20.
        var fontSize = PlatformTool.IsPhone ? 16 : 20;
        divisionLabel.FontSize = fontSize;
        divisionLabel.VerticalTextAlignment = TextAlignment.Center;
        divisionLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
        divisionLabel.VerticalOptions = LayoutOptions.Center;
        cell.Children.Add(divisionLabel);
        return cell;
    }
}
