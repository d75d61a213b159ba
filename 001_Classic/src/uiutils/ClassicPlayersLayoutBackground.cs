/*
 * SkiaSharp canvas that draws the players-layout background and redraws it each time the given
 * model raises PropertyChanged.
 */
#region

using Classic.uiutils.drawing;
using TalreLia.uiutils;
using SkiaSharp;
using System.ComponentModel;

#endregion

namespace Classic.uiutils
{
    public class ClassicPlayersLayoutBackground :
        SKBaseCanvasView<ClassicPlayersLayoutBackgroundDrawing>
    {
        public ClassicPlayersLayoutBackground(INotifyPropertyChanged model)
            : base(new ClassicPlayersLayoutBackgroundDrawing())
        {
            model.PropertyChanged += delegate { Invalidate(); };
        }
    }
}
