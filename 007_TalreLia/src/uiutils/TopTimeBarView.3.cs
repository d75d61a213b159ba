/*
 * Forwards time-bar settings to TopTimeBarDrawing through DoInMainThreadNoWait. Reset zeroes the
 * milliseconds percent, and the write-only properties set the total time, badge visibility and
 * word-entry state, none of which can be read back here.
 */
using TalreLia.global;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils;

public sealed class TopTimeBarView : GradientViewLayout<TopTimeBarViewDrawing>, ITopTimeView
{
    public void Reset()
    {
        DoInMainThreadNoWait(() => { TopTimeBarDrawing.MillisecondsPercent = 0; });
    }

    public int TotalTimeMs
    {
        set => DoInMainThreadNoWait(() => TopTimeBarDrawing.TotalTimeMs = value);
    }

    public bool Show
    {
        set => DoInMainThreadNoWait(() => TopTimeBarDrawing.ShowTimeBadge = value);
    }

    public bool IsEnteringWord
    {
        set => DoInMainThreadNoWait(() => TopTimeBarDrawing.EnteringWord = value);
    }
}
