/*
 * Draws a CustomImageButton into a plain NSView and drives its hover and click look. Each redraw
 * reuses that view as the background and clears its children. It then adds the image, scaled to
 * fit inside the padding and centred, and lays a full-size overlay on top whose tint follows the
 * model's enabled, hover and clicked state. UpdateTrackingAreas creates a MacMouseHandler with
 * UpdateOverLayer as its callback. Every native mouse override forwards to that handler, so it
 * must exist before events arrive.
 */
using System;
using System.ComponentModel;
using AppKit;
using CoreGraphics;
using TalreLia.MacOS.uiutils;
using TalreLia.MacOS.utils;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.drawing;
using TalreLia.utils;
using Foundation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.MacOS;
using NSMenu = AppKit.NSMenu;
using NSMenuItem = AppKit.NSMenuItem;

namespace TalreLia.MacOS.uiutils
{
	public class MacImageButtonRenderer : ViewRenderer<CustomImageButton, NSView>
	{
		NSView canvas;
		
		private MacMouseHandler MacMouseHandler { get; set; }
		private CustomImageButton model;
		
		/// <summary>
		/// Subclasses override this to get a translucent white fill and a one-point black border.
		/// </summary>
		protected virtual bool HasWhiteBackground => false;
		private bool AreCornersRounded => model.AreCornersRounded;
		
		protected override void OnElementChanged(ElementChangedEventArgs<CustomImageButton> e)
		{
			base.OnElementChanged(e);
			model = e.NewElement;

			if (model != null)
			{
				canvas = new NSView();
				SetNativeControl(canvas);
				model.SourcePropertyChanged += ImageSourceChanged;
				UpdateDrawing();
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			// Only size changes trigger a redraw here, as the layout depends on Width and Height.
			if (e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == VisualElement.HeightProperty.PropertyName)
				UpdateDrawing();
		}

		public override void UpdateTrackingAreas()
		{
			base.UpdateTrackingAreas();
			// A new handler is made on each refresh, sized to the current element.
			if (model.Width > 0 && model.Height > 0)
				MacMouseHandler = MacMouseHandler.CreateTrackingArea(this, model.Width, model.Height, UpdateOverLayer,
					NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways);
		}

		private void ImageSourceChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			model.IsClicked = false; //a disappearing UI component could still be marked as clicked (if disappeared while clicked) so when revived
			//the component shows as clicked but it's not
			UpdateDrawing();
		}

		private void UpdateDrawing()
		{
			var imageSourceName = model.ImageSourceName;
			if (imageSourceName != null)
				UpdateImage(imageSourceName);
		}

		private void UpdateImage(string imageSourceName)
		{
			if (model.Width > 0 && model.Height > 0)
			{
				// Passing canvas makes CreateRectangle restyle the native control itself rather
				// than make a new view.
				var background = CreateRectangle(true, canvas);
				if (HasWhiteBackground && background.Layer != null)
				{
					background.Layer.BorderWidth = 1;
					background.Layer.BorderColor = Color.Black.ToCGColor();
				}

				// Clearing old children drops the previous image and overlay, since the canvas is
				// reused on every redraw.
				if (background.Subviews != null)
				{
					foreach (var view in background.Subviews)
						view.RemoveFromSuperview();
				}

				if (imageSourceName.Length > 0)
				{
					var image = NSImage.ImageNamed(imageSourceName);
					try
					{
						var imageWidth = (double)image.Size.Width;
						var imageHeight = (double)image.Size.Height;
						var targetWidth = model.Width - model.Padding.HorizontalThickness;
						var availableHeight = model.Height - model.Padding.VerticalThickness;

						// Compares height-to-width ratios to pick the limiting side. Example: a
						// 100x60 area with no padding and a 200x100 image give 0.6 > 0.5, so width
						// limits, the height becomes 50 and the image sits at left 0, bottom 5.
						var isWidthTheLimitingFactor = availableHeight / targetWidth > imageHeight / imageWidth;
						double targetHeight;
						if (isWidthTheLimitingFactor)
						{
							targetHeight = targetWidth * imageHeight / imageWidth;
						}
						else
						{
							targetHeight = availableHeight;
							targetWidth = targetHeight * imageWidth / imageHeight;
						}

						var left = (model.Width - targetWidth) * 0.5;
						var bottom = (model.Height - targetHeight) * 0.5;

						var imageView = new NSImageView(new CGRect(left, bottom, targetWidth, targetHeight)) {Image = image};
						background.AddSubview(imageView);
					}
					catch (Exception e)
					{
						// On failure the error is logged and the button is still drawn with its
						// overlay, just without an image.
						Logger.Log("UpdateImage failed (" + imageSourceName + "): " + e);
					}
				}
				// The overlay is added last so it sits above the image.
				OverLayerView = CreateRectangle(false);
				OverLayerView.Frame = new CGRect(0, 0, model.Width, model.Height);
				background.AddSubview(OverLayerView);
				UpdateOverLayer();
			}
		}

		private void UpdateOverLayer()
		{
			if (model != null)
			{
				// Tinted when disabled without the enabled look, or when enabled and hovered or
				// pressed; otherwise transparent.
				if (!model.IsButtonEnabled && !model.DisplayEnabledLayoutIfDisabled || model.IsButtonEnabled && (model.IsMouseOver || model.IsClicked))
				{
					OverLayerView.Layer.BackgroundColor = GetBackgroundColor(false).ToCGColor();
				}
				else
				{
					OverLayerView.Layer.BackgroundColor = Color.Transparent.ToCGColor();
				}
			}
		}

		private NSView OverLayerView { get; set; }

		private NSView CreateRectangle(bool isBackground, NSView view = null)
		{//no need to be lazy as used only twice at init
			var color = GetBackgroundColor(isBackground);
			var rect = view ?? new NSView();
			rect.WantsLayer = true;
			if (rect.Layer != null)
			{
				rect.Layer.BackgroundColor = color.ToCGColor();
				rect.Layer.CornerRadius = AreCornersRounded ? DialogBackgroundViewDrawing.DialogBackgroundCornerRadius : 0;
			}
			return rect;
		}

		/// <summary>
		/// The background is translucent white or transparent; the overlay uses ClickColor when
		/// pressed or shown as disabled, else HoverColor.
		/// </summary>
		private Color GetBackgroundColor(bool isBackground)
		{
			return isBackground 
				       ? (HasWhiteBackground ? Colors.bitTransparentWhite : Color.Transparent) 
				       : (model.IsClicked || (!model.IsButtonEnabled && !model.DisplayEnabledLayoutIfDisabled)
					       ? model.ClickColor 
					       : model.HoverColor);
		}

		public override void MouseEntered(NSEvent theEvent)
		{
			base.MouseEntered(theEvent);
			MacMouseHandler.MouseEntered(theEvent, Element);
		}

		public override void MouseDown(NSEvent theEvent)
		{
			base.MouseDown(theEvent);
			// Inside a list cell on macOS, a release is sent to the handler ahead of the press,
			// with the clicked-down requirement turned off.
			if (PlatformTool.IsMacOs && IsInListView)
				MacMouseHandler.MouseUp(theEvent, Element, false);
			MacMouseHandler.MouseDown(theEvent, Element);
		}

		/// <summary>
		/// Walks up through View parents until it finds a ViewCell; reaching the top, or the first
		/// ancestor that is not a View, ends the search with false.
		/// </summary>
		private bool IsInListView
		{
			get {
				Element element = Element;
				while (element != null)
				{
					if (element is ViewCell)
						return true;
					if (element is View)
						element = element.Parent;
					else
						return false;
				}
				return false;
			}
		}

		public override void MouseUp(NSEvent theEvent)
		{
			base.MouseUp(theEvent);
			MacMouseHandler.MouseUp(theEvent, Element, Element.TriggerOnlyIfClickedDown);
		}

		public override void RightMouseDown(NSEvent theEvent)
		{
			base.RightMouseDown(theEvent);
			MacMouseHandler.OnMouseRightButtonDown(theEvent, Element);
		}

		public override void RightMouseUp(NSEvent theEvent)
		{
			base.RightMouseUp(theEvent);
			MacMouseHandler.OnMouseRightButtonUp(theEvent, Element, Element.TriggerOnlyIfClickedDown);
		}
		
		/// <summary>
		/// The base handler is not called on exit.
		/// </summary>
		public override void MouseExited(NSEvent theEvent)
		{
			MacMouseHandler.MouseExited(theEvent, Element);
		}
	}
}
