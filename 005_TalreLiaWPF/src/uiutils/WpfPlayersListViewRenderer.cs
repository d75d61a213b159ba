/*
 * Keeps the players list from selecting an item on right presses, and clears any selection after
 * each left release.
 */
using Xamarin.Forms.Platform.WPF;
using Xamarin.Forms;
using System.Windows.Controls;
using System.Windows.Input;
using TalreLia.tools;

namespace TalreLia.WPF.uiutils
{
	public class WpfPlayersListViewRenderer : ListViewRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
		{
			base.OnElementChanged(e);

			Control.PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
			Control.PreviewMouseRightButtonDown += OnMouseRightButtonDown;
		}

		private static void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true; // prevent item selection when right clicking
		}

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// The unselect goes through the UI-thread delay helper with zero delay rather than
			// running inside the preview handler, so every left release still ends with nothing
			// selected.
			DelayTool.DelayUiThreadAction(0, () => (Control as System.Windows.Controls.ListView).UnselectAll());
		}
	}
}
