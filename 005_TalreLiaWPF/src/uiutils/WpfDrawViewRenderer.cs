/*
 * Base renderer for views that own a ViewDrawing. It creates a WPF Canvas as the native control,
 * wraps it in a WpfCanvas, and redraws through the view's drawing whenever any of the element's
 * properties changes.
 */
using System.ComponentModel;
using System.Windows.Controls;
using SkiaSharp;
using TalreLia.uiutils;
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf;
using Xamarin.Forms.Platform.WPF;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    public abstract class WpfDrawViewRenderer<T, S> : ViewRenderer<T, Canvas> where T : WpfDrawView<S> where S : ViewDrawing {
        protected WpfCanvas? wpfCanvas;

        protected override void OnElementChanged(ElementChangedEventArgs<T> e) {
            base.OnElementChanged(e);

            Canvas canvas = new Canvas();
            SetNativeControl(canvas);
            wpfCanvas = new WpfCanvas(canvas);
            e.NewElement.PropertyChanged += (Draw);
        }

        private void Draw(object? sender, PropertyChangedEventArgs e) {
            T view = (T)sender!;
            view.HasBeenDrawn();
            // Xamarin.Forms reports -1 until layout assigns a size, so drawing waits for real
            // dimensions. HasBeenDrawn is still called every time.
            if(view.Width != -1 && view.Height != -1) {
                view.ViewDrawing.Draw(wpfCanvas!, view.Width, view.Height);
            }
        }
    }
}
