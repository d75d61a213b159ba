/*
 * Builds the row template for the online players list. It has four single-line labels bound to
 * Name, Rank, Club and RoomName, all coloured by Color, in a four-column grid 30 units high.
 */
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.uiutils;

public class OnlinePlayerInfosListViewCell : TournamentListViewCell
{
	/// <summary>
	/// A new grid is built on each call, so every row gets its own label instances.
	/// </summary>
	public static Grid GetOnlinePlayerInfosListViewCell()
	{
		CustomBoldLabel playerNameLabel = new CustomBoldLabel
		{
			MaxLines = 1,
			LineBreakMode = LineBreakMode.TailTruncation
		};
		CustomRegularLabel rankLabel = new CustomRegularLabel
		{
			Margin = new Thickness(15, 0, 10, 0)
		};
		CustomRegularLabel clubLabel = new CustomRegularLabel
		{
			Margin = new Thickness(15, 0, 10, 0)
		};
		CustomBoldLabel roomNameLabel = new CustomBoldLabel
		{
			Margin = new Thickness(15, 0, 10, 0),
			MaxLines = 1,
			LineBreakMode = LineBreakMode.TailTruncation
		};

		// These paths have no source, so they resolve against each row's BindingContext; the names
		// match OnlinePlayerInfosListViewItemViewModel.
		playerNameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
		rankLabel.SetBinding(Label.TextProperty, new Binding("Rank"));
		clubLabel.SetBinding(Label.TextProperty, new Binding("Club"));
		roomNameLabel.SetBinding(Label.TextProperty, new Binding("RoomName"));

		// All four labels share one colour binding, so the whole row changes colour together when
		// the player's room state changes.
		playerNameLabel.SetBinding(Label.TextColorProperty, new Binding("Color"));
		rankLabel.SetBinding(Label.TextColorProperty, new Binding("Color"));
		clubLabel.SetBinding(Label.TextColorProperty, new Binding("Color"));
		roomNameLabel.SetBinding(Label.TextColorProperty, new Binding("Color"));

		// Phones use 16 and other devices use 20, applied to every column so the row stays
		// uniform.
		int fontSize = PlatformTool.IsPhone ? 16 : 20;
		playerNameLabel.FontSize = fontSize;
		rankLabel.FontSize = fontSize;
		clubLabel.FontSize = fontSize;
		roomNameLabel.FontSize = fontSize;

		playerNameLabel.VerticalTextAlignment = TextAlignment.Center;
		rankLabel.VerticalTextAlignment = TextAlignment.Center;
		clubLabel.VerticalTextAlignment = TextAlignment.Center;
		roomNameLabel.VerticalTextAlignment = TextAlignment.Center;

		// Only the name expands; with MaxLines 1 and tail truncation, long names end in an
		// ellipsis instead of wrapping past the 30-unit height.
		playerNameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
		rankLabel.HorizontalOptions = LayoutOptions.Fill;
		clubLabel.HorizontalOptions = LayoutOptions.Fill;
		roomNameLabel.HorizontalOptions = LayoutOptions.Fill;

		playerNameLabel.VerticalOptions = LayoutOptions.Center;
		rankLabel.VerticalOptions = LayoutOptions.Center;
		clubLabel.VerticalOptions = LayoutOptions.Center;
		roomNameLabel.VerticalOptions = LayoutOptions.Center;

		Grid grid = new Grid();
		grid.HorizontalOptions = LayoutOptions.FillAndExpand;
		grid.HeightRequest = 30;
		// Star widths split the row 1 : 0.3 : 0.4 : 0.7. On a 480-wide row the total of 2.4 stars
		// gives 200 per star, so the columns are 200, 60, 80 and 140.
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });

		grid.Add(playerNameLabel, 0, 0);
		grid.Add(rankLabel, 1, 0);
		grid.Add(clubLabel, 2, 0);
		grid.Add(roomNameLabel, 3, 0);

		return grid;
	}
}
