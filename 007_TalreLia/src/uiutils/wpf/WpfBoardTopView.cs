/*
 * Abstract WPF draw view limited to drawings derived from BoardTopViewDrawing.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public abstract class WpfBoardTopView<T> : WpfDrawView<T> where T : BoardTopViewDrawing
    {
        protected WpfBoardTopView(T viewDrawing) : base(viewDrawing)
        { }
    }
}
