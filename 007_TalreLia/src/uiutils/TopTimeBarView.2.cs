/*
 * Forwards time-bar state to its drawing object: Reset and the write-only TotalTimeMs, Show and
 * IsEnteringWord setters pass straight through without calling Redraw here.
 */
using TalreLia.board;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils;

public sealed class TopTimeBarView : GradientViewLayout<TopTimeBarViewDrawing>, ITopTimeView
{
    public void Reset()
        => Drawing!.Reset();

    public int TotalTimeMs
    {
        set => Drawing!.TotalTimeMs = value;
    }

    public bool Show
    {
        set => Drawing!.Show = value;
    }

    public bool IsEnteringWord
    {
        set => Drawing!.IsEnteringWord = value;
    }
}
