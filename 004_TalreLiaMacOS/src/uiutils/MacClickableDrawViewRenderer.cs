/*
 * Adds mouse interaction to drawn canvas views whose Forms element is an IButton. When the element
 * changes or AppKit refreshes tracking areas, a transparent child view sized to the model is
 * rebuilt over the native view. That child's mouse overrides forward each event to a
 * MacMouseHandler, which updates the model's hover and pressed state and sends clicks.
 */
using AppKit;
using CoreGraphics;
using TalreLia.MacOS.utils;
using TalreLia.uiutils;
using TalreLia.uiutils.drawing;
using SkiaSharp.Views.Forms;
using Xamarin.Forms.Platform.MacOS;

namespace TalreLia.MacOS.uiutils
{
	public class MacClickableDrawViewRenderer<S> : MacDrawViewRenderer<S>
		where S : ViewDrawing
	{
		private IButton Model { get; set; }
		private ClickableDrawViewTrackingView TrackingView { get; set; }

		protected override void OnElementChanged(ElementChangedEventArgs<SKCanvasView> e)
		{
			base.OnElementChanged(e);

			// The new element must implement IButton or this cast throws. A null element leaves
			// Model null and skips the overlay.
			Model = (IButton) e.NewElement;
			UpdateTrackingView();
		}

		public override void UpdateTrackingAreas()
		{
			base.UpdateTrackingAreas();
			UpdateTrackingView();
		}

		private void UpdateTrackingView()
		{
			// Nothing is built until the model has a positive width and height. The previous
			// overlay is removed first so that only one stays on the view.
			if (Model != null && Model.GetWidth > 0 && Model.GetHeight > 0) {
				TrackingView?.RemoveFromSuperview();
				TrackingView = new ClickableDrawViewTrackingView(Model, new CGRect(0, 0, Model.GetWidth, Model.GetHeight));
				NativeView.AddSubview(TrackingView);
			}
		}
		
		#region ClickableDrawViewTrackingView
		private class ClickableDrawViewTrackingView : NSView
		{
			private MacMouseHandler MacMouseHandler { get; }
			private IButton Model { get; }

			public ClickableDrawViewTrackingView(IButton model, CGRect frame) : base(frame)
			{
				Model = model;
				// CreateTrackingArea clears any existing tracking areas on this view before adding
				// its own.
				MacMouseHandler = MacMouseHandler.CreateTrackingArea(this, model.GetWidth, model.GetHeight);
			}
			
			public override void MouseEntered(NSEvent theEvent)
			{
				base.MouseEntered(theEvent);
				MacMouseHandler.MouseEntered(theEvent, Model);
			}

			public override void MouseDown(NSEvent theEvent)
			{
				base.MouseDown(theEvent);
				MacMouseHandler.MouseDown(theEvent, Model);
			}

			public override void MouseUp(NSEvent theEvent)
			{
				base.MouseUp(theEvent);
				MacMouseHandler.MouseUp(theEvent, Model);
			}
			
			public override void RightMouseDown(NSEvent theEvent)
			{
				base.RightMouseDown(theEvent);
				MacMouseHandler.OnMouseRightButtonDown(theEvent, Model);
			}
			
			public override void RightMouseUp(NSEvent theEvent)
			{
				base.RightMouseUp(theEvent);
				MacMouseHandler.OnMouseRightButtonUp(theEvent, Model);
			}

			public override void MouseExited(NSEvent theEvent)
			{
				base.MouseExited(theEvent);
				MacMouseHandler.MouseExited(theEvent, Model);
			}
		}
		#endregion
	}
}
