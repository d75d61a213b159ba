/*
 * Extends the image renderer so a custom image with a named source gets its bitmap loaded through
 * the image button renderer, and the native control scales bitmaps in high quality.
 */
using TalreLia.uiutils;
using System.Windows.Controls;
using Xamarin.Forms;

namespace TalreLia.WPF.uiutils
{
    using Xamarin.Forms.Platform.WPF;
    using global::System.Windows;

    public class WpfCustomImageRenderer : ImageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Image> e)
        {
            base.OnElementChanged(e);

            if (e?.NewElement != null)
            {
                // The cast expects every element given to this renderer to be a CustomImage; any
                // other Image type makes it throw.
                var customImage = (CustomImage)e.NewElement;
                if (!string.IsNullOrEmpty(customImage.ImageSourceName))
                    ImageButtonViewRenderer.TryLoadBitmap(customImage.ImageSourceName);
            }

            // with big images this greatly improves loading and zooming (see ImageScaleControl)
            System.Windows.Media.RenderOptions.SetBitmapScalingMode(Control, System.Windows.Media.BitmapScalingMode.HighQuality);
        }
    }
}
