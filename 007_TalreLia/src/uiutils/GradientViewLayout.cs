/*
 * Base canvas view for gradient drawings that forwards a write-only Scale to its drawing object.
 */
using TalreLia.uiutils.drawing;
using System;

namespace TalreLia.uiutils;

/// <summary>
/// A layout allowing drawing gradient
/// </summary>
public abstract class GradientViewLayout<T> : SKBaseCanvasView<T>, IGradientView where T : GradientViewDrawing 
{
    #region constructors

    protected GradientViewLayout(T viewDrawing) : base(viewDrawing)
    {
    }

    #endregion

    public float Scale
    {
        set
        {
            // Differences up to 0.001 are ignored, so nearly equal scales trigger no redraw.
            if (Math.Abs(ViewDrawing.Scale - value) > 0.001)                
            {
                ViewDrawing.Scale = value;
                Invalidate();
            }
        }
    }
}
