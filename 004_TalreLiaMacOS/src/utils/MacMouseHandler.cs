/*
 * Turns AppKit mouse events on a tracked view into IButton state: hover, pressed, and primary or
 * alternative click. CreateTrackingArea sets up the view's enter and exit tracking. The handler it
 * returns holds an optional callback, run after state changes.
 */
using System;
using AppKit;
using CoreGraphics;
using TalreLia.uiutils;
using Foundation;

namespace TalreLia.MacOS.utils
{
	public class MacMouseHandler
	{
		public static MacMouseHandler CreateTrackingArea(NSView view, double width, double height,
			Action action = null, NSTrackingAreaOptions options = NSTrackingAreaOptions.ActiveAlways |
																  NSTrackingAreaOptions.MouseEnteredAndExited)
		{
			foreach (NSTrackingArea trackingArea in view.TrackingAreas()) {
				view.RemoveTrackingArea(trackingArea);
			}
			
			// Inset by one point at the origin and shortened by one in each size. For example,
			// bounds at 0,0 of 100 by 40 give a rect at 1,1 of 99 by 39.
			var frame = new CGRect(view.Bounds.X + 1, view.Bounds.Y + 1, width - 1, height - 1);
			
			view.AddTrackingArea(new NSTrackingArea(frame, options, view, null));
			
			return new MacMouseHandler(action);
		}

		private Action Action { get; }

		private MacMouseHandler(Action action = null)
		{
			Action = action;
		}

		public void MouseEntered(NSEvent theEvent, IButton model)
		{
			model.IsMouseOver = true;
			Action?.Invoke();
		}

		public void MouseDown(NSEvent theEvent, IButton model)
		{
			if (model.IsButtonEnabled) {
				model.IsClicked = true;
				Action?.Invoke();
			}
		}

		public void MouseUp(NSEvent theEvent, IButton model, bool triggerOnlyIfClickedDown = true)
		{
			// By default a click is sent only if the press began on this view while it was
			// enabled, because only MouseDown sets IsClicked.
			if (!triggerOnlyIfClickedDown || model.IsClicked) {
				model.IsClicked = false;
				model.SendClicked();
			}
			
			Action?.Invoke();
		}

		public void OnMouseRightButtonDown(NSEvent theEvent, IButton model)
		{
			if (model.IsButtonEnabled && model.IsAlternativeClickEnabled) {
				model.IsClicked = true;
				Action?.Invoke();
			}
		}

		public void OnMouseRightButtonUp(NSEvent theEvent, IButton model, bool triggerOnlyIfClickedDown = true)
		{
			if (model.IsAlternativeClickEnabled && (!triggerOnlyIfClickedDown || model.IsClicked)) {
				model.IsClicked = false;
				model.SendAlternativeClicked();
			}
			
			Action?.Invoke();
		}

		public void MouseExited(NSEvent theEvent, IButton model)
		{
			model.IsMouseOver = false;
			// Clearing IsClicked here means a press dragged off the view and released elsewhere
			// sends no click.
			model.IsClicked = false;
			
			Action?.Invoke();
		}
	}
}
