/*
 * Shows the top-word clue bar: a narrow hide button followed by four equal-width slots for points,
 * start position, direction and length. Init sizes the controls from the controls-area width and
 * picks font sizes by device type. Each clue button's click handler forwards the request to the
 * current page, cast to ToppingPage. RevealClue replaces a slot's button with a label showing the
 * value, and ResetClueButtons restores the buttons.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Layouts;

namespace TalreLia.templates;

public partial class ClueButtonsLayout : Grid
{
	/// <summary>
	/// The cast throws if the current page is not a ToppingPage, so every click handler depends on
	/// this layout being hosted on one.
	/// </summary>
	private static ToppingPage ToppingPage => (ToppingPage)PlatformDependant.CurrentPage;

	public ClueButtonsLayout()
	{
		InitializeComponent();
	}

	public void Init()
	{
		// The margin is subtracted five times, once for each control in the row.
		double availableWidth = LayoutTool.GetControlsAreaWidthWithoutRightButtons() - BoardPage.HandControlButtonsMargin.HorizontalThickness * 5;
		// The hide button takes a fifth of the width, capped at 40. For example, 300 available
		// gives min(60, 40) = 40, so each clue slot gets (300 - 40) / 4 = 65.
		double backButtonWidth = Math.Min(availableWidth / 5, 40);
		double eachButtonWidth = (availableWidth - backButtonWidth) / 4;
		HideCluesButtonVar.WidthRequest = backButtonWidth;
		TopWordPointsClueLayoutVar.WidthRequest = eachButtonWidth;
		TopWordStartPositionClueLayoutVar.WidthRequest = eachButtonWidth;
		TopWordDirectionClueButtonVar.WidthRequest = eachButtonWidth;
		TopWordLengthClueLayoutVar.WidthRequest = eachButtonWidth;
		
		bool isPhone = PlatformTool.IsPhone;
		TopWordPointsClueLabelVar.FontSize = isPhone ? 16 : 19;
		TopWordStartPositionClueLabelVar.FontSize = isPhone ? 16 : 19;
		TopWordLengthClueLabelVar.FontSize = isPhone ? 16 : 19;
	}

	public void RevealClue(ClueType clueType, NewWord topWord, List<ClueType> revealedClues)
	{
		switch (clueType)
		{
			case ClueType.POINTS:
                int points = topWord.Points;
				// Gives "1 pt" for one point and "3 pts" for three; zero also gets the singular
				// form.
				TopWordPointsClueLabelVar.Text = points + " pt" + (points > 1 ? "s" : "");
				TopWordPointsClueLabelVar.IsVisible = true;
				TopWordPointsClueButtonVar.IsVisible = false;
				break;
			case ClueType.POSITION:
				SquareMove startingSquare = topWord.StartingSquare;
				// The position text depends on whether the direction is already known, so its
				// format changes with the order of reveals.
				TopWordStartPositionClueLabelVar.Text =
					revealedClues.Contains(ClueType.DIRECTION) ? startingSquare.ToString() : startingSquare.ToStringLineFirst();
				TopWordStartPositionClueLabelVar.IsVisible = true;
				TopWordStartPositionClueButtonVar.IsVisible = false;
				break;
			case ClueType.DIRECTION:
				// The direction slot has no label: its button stays visible and only its image
				// changes.
				string buttonImage = topWord.StartingSquare.Direction == DirectionHelper.Direction.HORIZONTAL ? "direction_horizontal_clue_icon" : "direction_vertical_clue_icon";
				TopWordDirectionClueButtonVar.ImageSourceName = buttonImage;
				// If the position was revealed first, its label is rewritten in the
				// direction-aware format, so both reveal orders end with the same text.
				if (revealedClues.Contains(ClueType.POSITION))
				{
					TopWordStartPositionClueLabelVar.Text = topWord.StartingSquare.ToString();
				}
				break;
			case ClueType.LENGTH:
                int length = topWord.Word.Length;
				TopWordLengthClueLabelVar.Text = length.ToString();
				TopWordLengthClueLabelVar.IsVisible = true;
				TopWordLengthClueButtonVar.IsVisible = false;
				break;
			default:
				AssertTool.NotImplemented();
				break;
		}
	}

#pragma warning disable IDE1006 // Naming Styles
	private void HideCluesButtonVar_OnClicked(object sender, EventArgs e)
    {
		ToppingPage.HideClues();
    }

	private void TopWordPointsClueButton_OnClicked(object sender, EventArgs e)
    {
        ToppingPage.TryRevealClue(ClueType.POINTS);
    }

	private void TopWordStartPositionClueButton_OnClicked(object sender, EventArgs e)
    {
		ToppingPage.TryRevealClue(ClueType.POSITION);
    }

	private void TopWordDirectionClueButton_OnClicked(object sender, EventArgs e)
    {
		ToppingPage.TryRevealClue(ClueType.DIRECTION);
    }

	private void TopWordLengthClueButton_OnClicked(object sender, EventArgs e)
    {
		ToppingPage.TryRevealClue(ClueType.LENGTH);
    }
#pragma warning restore IDE1006 // Naming Styles

	public void ResetClueButtons()
	{
		TopWordPointsClueButtonVar.IsVisible = true;
		TopWordStartPositionClueButtonVar.IsVisible = true;
		TopWordLengthClueButtonVar.IsVisible = true;
		TopWordPointsClueLabelVar.IsVisible = false;
		TopWordStartPositionClueLabelVar.IsVisible = false;
		TopWordLengthClueLabelVar.IsVisible = false;
		// Only the image is reset here, because the direction button is never hidden.
		TopWordDirectionClueButtonVar.ImageSourceName = "direction_clue_button_background";
	}
}
