/*
 * Canvas view base whose drawing must be a BoardTopViewDrawing; it adds nothing else.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils;

public abstract class BoardTopView<T> : SKBaseCanvasView<T> where T : BoardTopViewDrawing
{
    protected BoardTopView(T viewDrawing) : base(viewDrawing)
    {}
}
