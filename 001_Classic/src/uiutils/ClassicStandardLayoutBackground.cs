/*
 * SkiaSharp canvas that draws a standard layout background for a Grid and redraws whenever that
 * Grid raises PropertyChanged.
 */
#region

using Classic.uiutils.drawing;
using TalreLia.uiutils;
using SkiaSharp;
using Microsoft.Maui.Controls;

#endregion

namespace Classic.uiutils
{
    public class ClassicStandardLayoutBackground :
        SKBaseCanvasView<ClassicStandardLayoutBackgroundDrawing>
    {
        public ClassicStandardLayoutBackground(Grid model)
            : base(new ClassicStandardLayoutBackgroundDrawing(model))
        {
            model.PropertyChanged += delegate { Invalidate(); };
        }
    }
}
