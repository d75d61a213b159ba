using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Text;
using CommunityToolkit.Maui.Extensions;
using TalreLia.env;
using TalreLia.pages;
using TalreLia.utils;
using TalreLia.utils.localization;
using TalreLia.resx;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public partial class OnlineGamesListDialog : BaseDialogWithTitle
{
	protected override void Init(BasePage? basePage = null)
	{
		InitializeComponent();
		DialogMainLayout = DownloadedGamesListDialogMainLayoutVar;
		TitleLayout = DownloadedGamesListDialogTitleLayoutVar;
		DialogTitleLabel = DownloadedGamesListDialogTitleLabelVar;
		DialogMainScrollView = DownloadedGamesListDialogMainScrollViewVar;
		InitBottomButton();
		// Update text encoding definition to make the correspondence
		// between text encoded with another system and the current one:
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		base.Init(basePage);
	}

	private void InitBottomButton()
	{
		const double width = 200;
		// Calendar button:
		var calendarButton = new Button
		{
			Text = tournament.CalendarButton,
			WidthRequest = width,
			HeightRequest = GamePadding * 8,
			Resources = GetCommonResources(),
		};
		calendarButton.Clicked += OpenOnlineGamesCalendarAction;
		BottomButtonsGridVar.Add(calendarButton, 0, 0);
		// Update available space column sizes:
		BottomButtonsGridVar.ColumnDefinitions[0].Width = width;
		// The middle column takes the rest of the width; with a 1000 px width it is 1000 - 2 * 200
		// = 600 px, and it is held at 0 below 400 px.
		BottomButtonsGridVar.ColumnDefinitions[1].Width = Math.Max(0, GetPixellizedWidth() - width * 2);
		BottomButtonsGridVar.ColumnDefinitions[2].Width = width;
	}

	private void OpenOnlineGamesCalendarAction(object? sender, EventArgs e)
	{
		// Opening from the button passes no player, password or day.
		OpenOnlineGamesCalendarAction(null, null, null);
	}

	public static void OpenOnlineGamesCalendarAction(TournamentPlayer? player,
		string? password, DateTime? gamesDayDateTime)
	{
		BaseDialogWithTitle.ShowBaseDialog(new OnlineGameCalendarDialog(
			player: player,
			password: password,
			gamesDayDateTime: gamesDayDateTime));
	}

	private void UpdateTextLabel()
	{
		if (TextLabelVar == null) return;
		const double margin = 30;
		// Example: a 400 px wide page with 5 px padding gives 400 - 10 - 30 - 120 = 240 px.
		TextLabelVar.WidthRequest = PageMainLayout.Width - GamePadding * 2 - margin - 120;
		// Do not display a void label if no text is given
		TextLabelVar.IsVisible = !string.IsNullOrEmpty(TextLabelVar.Text);
	}

	private void PlayButton_OnClicked(DownloadedGameInfo gameInfo)
	{
		UnZipFile(gameInfo);
	}
	
	protected override void ClickOnCross()
	{
		// Closing cancels, removes the current road map, and asks for the next history update to
		// be animated before the page is reset.
		ClickOnCancelButton();
		PopCurrentRoadMap();
		IMovesHistory.AnimateNextUpdate = true;
		ResetPage();
	}
}
