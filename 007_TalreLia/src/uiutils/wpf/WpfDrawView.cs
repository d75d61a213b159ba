/*
 * Base for views painted by a ViewDrawing. It holds the drawing and a redraw flag that raises a
 * ShouldDraw property change when the flag turns true.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public abstract class WpfDrawView<T> : CustomStackLayout, IBaseCanvasView
        where T : ViewDrawing
    {
        private bool shouldDraw;

        protected WpfDrawView(T viewDrawing)
        {
            ViewDrawing = viewDrawing;
        }
        
        public T ViewDrawing { get; }

        private bool ShouldDraw
        {
            set
            {
                if(shouldDraw != value)
                {
                    shouldDraw = value;
                    OnPropertyChanged();
                }
            }
        }

        public void Invalidate()
        {
            ShouldDraw = true;
        }
        
        public void HasBeenDrawn()
        {
            // Clears the field without notifying, so the next Invalidate sets it back to true and
            // notifies again. Repeated Invalidate calls before this one collapse into a single
            // notification.
            shouldDraw = false;
        }
    }
}
