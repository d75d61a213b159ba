/*
 * Builds the More menu from XAML, gives its buttons layout to the base menu, and opens the score
 * dialog from the score button.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.env;
using TalreLia.solver;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public partial class MoreMenuLayout: BaseMenuLayout
{
	public MoreMenuLayout()
	{
		InitializeComponent();
		MenuButtonsLayout = MenuButtonsLayoutVar;
	}

	private void MoreMenuScoreButton_OnClicked(object? sender, EventArgs e)
	{
		ShowScoreDialog();
	}
}
