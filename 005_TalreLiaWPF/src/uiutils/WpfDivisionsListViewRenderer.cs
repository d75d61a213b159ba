/*
 * Adjusts a list view so right presses never select an item, a left release clears the selection,
 * and the vertical scroll bar stays hidden.
 */
using System.Windows.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;
using System.Windows.Input;
using TalreLia.tools;

namespace TalreLia.WPF.uiutils
{
	public class WpfDivisionsListViewRenderer : ListViewRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
		{
			base.OnElementChanged(e);

			Control.PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
			Control.PreviewMouseRightButtonDown += OnMouseRightButtonDown;
			e.NewElement.VerticalScrollBarVisibility = Xamarin.Forms.ScrollBarVisibility.Never;
		}

		private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true; // prevent item selection when right clicking
		}

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Every left release ends with nothing selected; the unselect goes through the
			// UI-thread delay helper with zero delay rather than running inside the preview
			// handler.
			DelayTool.DelayUiThreadAction(0, () => (Control as System.Windows.Controls.ListView).UnselectAll());
		}
	}
}
