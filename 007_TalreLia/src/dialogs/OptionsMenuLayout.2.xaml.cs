using System.Diagnostics.CodeAnalysis;
using TalreLia.env;
using TalreLia.solver;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public partial class OptionsMenuLayout: BaseMenuLayout
{
	/// <summary>
	/// The XAML buttons layout is handed to the base menu, which manages the buttons.
	/// </summary>
	public OptionsMenuLayout()
	{
		InitializeComponent();
		MenuButtonsLayout = MenuButtonsLayoutVar;
	}
}
