/*
 * Canvas view whose drawing object holds the timer's text and color; the write-only properties
 * forward values to it and trigger a repaint.
 */
using TalreLia.uiutils.drawing;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.uiutils;

public class TimerView : SKBaseCanvasView<TimerViewDrawing>, ITimerView
{
    public TimerView() : base(new TimerViewDrawing()) { }

    public Color TextColor
    {
        set
        {
            // Equal values are skipped so repeated identical updates cause no redundant Invalidate
            // and repaint.
            if (ViewDrawing.TextColor != value)
            {
                ViewDrawing.TextColor = value;
                Invalidate();
            }
        }
    }
    
    public string Text
    {
        set
        {
            if (!ViewDrawing.Text.Equals(value))
            {
                ViewDrawing.Text = value;
                Invalidate();
            }            
        }
    }
}
