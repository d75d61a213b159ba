/*
 * Base for gradient-drawn views whose scale is stored in the drawing. A new scale causes a redraw
 * only if it differs from the current one by more than 0.001, so a change from 0.5 to 0.5005 is
 * ignored.
 */
using TalreLia.uiutils.drawing;
using System;

namespace TalreLia.uiutils.wpf
{
    public abstract class WpfGradientView<T> : WpfDrawView<T>, IGradientView
        where T : GradientViewDrawing
    {
        protected WpfGradientView(T viewDrawing) : base(viewDrawing)
        {
        }

        public float Scale
        {
            set
            {
                if(Math.Abs(ViewDrawing.Scale - value) > 0.001)
                {
                    ViewDrawing.Scale = value;
                    Invalidate();
                }
            }
        }

        bool IGradientView.IsVisible
        {
            get => IsVisible;
            set => IsVisible = value;
        }
    }
}
