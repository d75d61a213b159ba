/*
 * Base for menu layouts; its constructor only loads the XAML-defined components.
 */
using TalreLia.uiutils;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public abstract partial class BaseMenuLayout
{
	public BaseMenuLayout() => InitializeComponent();
}
