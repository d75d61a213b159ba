/*
 * Base for gradient canvases; Scale is write-only and forwards to the drawer.
 */
using TalreLia.pages;
using TalreLia.uiutils.drawing;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils;

public abstract class GradientViewLayout<T> : SKBaseCanvasView<T>, IGradientView where T : GradientViewDrawing
{
    
    public float Scale {
        set => Drawer.Scale = value;
    }
}
