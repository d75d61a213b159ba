/*
 * Base renderer for Skia canvas views. Any property change on the Forms element invalidates the
 * native canvas, so the drawing is repainted with the new values.
 */
using System.ComponentModel;
using TalreLia.uiutils;
using TalreLia.uiutils.drawing;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms.Platform.MacOS;

namespace TalreLia.MacOS.uiutils
{
	public class MacDrawViewRenderer<S> : SKCanvasViewRenderer
		where S : ViewDrawing
	{
		protected override void OnElementChanged(ElementChangedEventArgs<SKCanvasView> e)
		{
			base.OnElementChanged(e);

			if (e.NewElement != null)
				e.NewElement.PropertyChanged += Draw;
		}

		private void Draw(object sender, PropertyChangedEventArgs e)
		{
			var canvasView = (SKBaseCanvasView<S>) sender;
			canvasView.Invalidate();
		}
	}
}
