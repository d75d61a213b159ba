/*
 * Forwards mouse input on the main layout to whichever page is current, in the control's own
 * coordinates. A press of either button starts a click, and while it lasts, moves and a leave
 * reach the page; leaving also ends the click. A right release only ends the click and is not
 * passed on.
 */
using Xamarin.Forms.Platform.WPF;
using System.Windows.Input;
using System.Windows;
using TalreLia.pages;
using TalreLia.uiutils;
using Xamarin.Forms;
using Point = System.Windows.Point;

namespace TalreLia.WPF.uiutils
{
	public class WpfMainLayoutViewRenderer : LayoutRenderer
	{
		/// <summary>
		/// Read on every event, so input always goes to the page that is current at that moment.
		/// </summary>
		private static BasePage BasePage => BasePage.PlatformDependant.CurrentPage;

		/// <summary>
		/// Static, so all main layout renderers share one click state.
		/// </summary>
		private static bool IsClicking { get; set; }

		protected override void OnElementChanged(ElementChangedEventArgs<Layout> e)
        {
			base.OnElementChanged(e);

			var nativeElement = Control;

			nativeElement.PreviewMouseLeftButtonDown += MouseLeftButtonDown;
			nativeElement.PreviewMouseLeftButtonUp += MouseLeftButtonUp;
			nativeElement.PreviewMouseRightButtonDown += MouseRightButtonDown;
			nativeElement.PreviewMouseRightButtonUp += MouseRightButtonUp;
			nativeElement.PreviewMouseMove += MouseMove;
			nativeElement.MouseLeave += MouseLeave;
        }

		private void MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			IsClicking = true;

			Point point = e.GetPosition(Control);

			BasePage.OnLeftClickDown(point.X, point.Y);
		}

		private void MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			IsClicking = false;

			Point point = e.GetPosition(Control);

			BasePage.OnLeftClickUp(point.X, point.Y);
		}

		private void MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			IsClicking = true;

			Point point = e.GetPosition(Control);

			BasePage.OnRightClickDown(point.X, point.Y);
        }

		private void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			IsClicking = false;
		}

		private void MouseLeave(object sender, MouseEventArgs e)
		{
			if (IsClicking)
			{
				Point point = e.GetPosition(Control);

				BasePage.OnMouseLeave(point.X, point.Y);
				IsClicking = false;
			}
		}

		private void MouseMove(object sender, MouseEventArgs e)
		{
			if (IsClicking)
			{
				Point point = e.GetPosition(Control);
				BasePage.OnMouseMove(point.X, point.Y);
			}
		}
    }
}
