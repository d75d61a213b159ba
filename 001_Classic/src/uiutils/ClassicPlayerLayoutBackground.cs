/*
 * Wraps a SkiaSharp canvas that draws a clickable layout's background; it hands the model to its
 * drawing object and invalidates the canvas on every PropertyChanged the model raises, whatever
 * the property.
 */
using TalreLia.connection;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.uiutils;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using Microsoft.Maui.Controls;
using Classic.uiutils.drawing;
using TalreLia.tools;

namespace Classic.uiutils
{
    public class ClassicPlayerLayoutBackground : SKBaseCanvasView<ClassicPlayerLayoutBackgroundDrawing>
    {
        public ClassicPlayerLayoutBackground(IClassicClickableLayout model) :
            base(new ClassicPlayerLayoutBackgroundDrawing(model))
        {
            model.PropertyChanged += (sender, args) =>
            {
                Invalidate();
            };
        }
    }
}
