/*
 * A canvas view that passes a new AnagramsLayoutBackgroundDrawing to its SKBaseCanvasView base
 * when it is built, so each view gets its own drawing object.
 */
using TalreLia.tools;
using TalreLia.uiutils.drawing;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Transform = Microsoft.Maui.Controls.Shapes.Transform;

namespace TalreLia.uiutils
{
    public class AnagramLayoutBackground : SKBaseCanvasView<AnagramsLayoutBackgroundDrawing>
    {
        public AnagramLayoutBackground() : base(new AnagramsLayoutBackgroundDrawing())
        {
        }
    }
}
