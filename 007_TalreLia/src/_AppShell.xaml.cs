/*
 * Code-behind for the app shell, whose constructor only loads its XAML layout.
 */
using TalreLia.pages;

namespace TalreLia;

public partial class AppShell : Shell
{
	public AppShell()
	{
		InitializeComponent();
	}
}
