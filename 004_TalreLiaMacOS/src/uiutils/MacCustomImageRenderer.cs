/*
 * Shows a CustomImage through a native NSImageView, loading the named image from the app's
 * resources and reloading it whenever the element reports a source change. Before display, the
 * image's size is set from the element's size, Aspect and Scale.
 */
using System;
using System.ComponentModel;
using CoreGraphics;
using AppKit;
using TalreLia.MacOS.uiutils;
using TalreLia.uiutils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.MacOS;
using Color = Xamarin.Forms.Color;

namespace TalreLia.MacOS.uiutils
{
	public class MacCustomImageRenderer : ViewRenderer<CustomImage, NSImageView>
	{
		NSImageView imageView;
		
		private CustomImage Model { get; set; }
		
		protected override void OnElementChanged(ElementChangedEventArgs<CustomImage> e)
		{
			base.OnElementChanged(e);
			Model = e.NewElement;

			if (Model != null)
			{
				imageView = new NSImageView();
				SetNativeControl(imageView);
				Model.SourcePropertyChanged += ImageSourceChanged;
				UpdateDrawing();
			}
		}

		private void ImageSourceChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			UpdateDrawing();
		}

		private void UpdateDrawing()
		{
			var imageSourceName = Model?.ImageSourceName;
			if (imageSourceName != null)
				UpdateImage(imageSourceName);
		}

		private void UpdateImage(string imageSourceName)
		{
			// An empty name keeps whatever image is already shown.
			if (imageSourceName.Length > 0)
			{
				imageView.Image = NSImage.ImageNamed(imageSourceName);
				if (imageView.Image != null && Model != null && Model.Width > 0 && Model.Height > 0)
					imageView.Image.Size = GetAdjustedSize(imageView.Image); //creates a scaling issue otherwise
			}
		}

		/// <summary>
		/// Fill stretches the image to the element, AspectFit keeps the image ratio and fits inside
		/// it, and AspectFill keeps the ratio and covers it; any other value throws. Example: a
		/// 200x100 image (ratio 2) on a 100x100 element gives 100x50 for AspectFit and 200x100 for
		/// AspectFill, each then multiplied by Scale.
		/// </summary>
		private CGSize GetAdjustedSize(NSImage image)
		{
			double width;
			double height;
			if (Model.Aspect == Aspect.Fill)
			{
				width = Model.Width;
				height = Model.Height;
			}
			else
			{
				var imageRatioWH = image.Size.Width/image.Size.Height;
				var canvasRatioWH = Model.Width/Model.Height;
				if (Model.Aspect == Aspect.AspectFit)
				{
					if (imageRatioWH > canvasRatioWH)
					{
						width = Model.Width;
						height = width/imageRatioWH;
					}
					else if (imageRatioWH < canvasRatioWH)
					{
						height = Model.Height;
						width = height*imageRatioWH;
					}
					else
					{
						width = Model.Width;
						height = Model.Height;
					}
				}
				else if (Model.Aspect == Aspect.AspectFill)
				{
					if (imageRatioWH > canvasRatioWH)
					{
						height = Model.Height;
						width = height*imageRatioWH;
					}
					else if (imageRatioWH < canvasRatioWH)
					{
						width = Model.Width;
						height = width/imageRatioWH;
					}
					else
					{
						width = Model.Width;
						height = Model.Height;
					}
				}
				else
					throw new Exception("Aspect should be Fill, AspectFill or AspectFit");
			}

			return new CGSize(width*Model.Scale, height*Model.Scale);
		}
	}
}
