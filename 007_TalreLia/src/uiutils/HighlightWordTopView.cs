using System.Threading.Tasks;
using TalreLia.board;
using TalreLia.tools;
using TalreLia.uiutils.drawing;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils;

/// <summary>
/// A list of words found which highlights the played words over the time
/// </summary>
public class HighlightWordTopView : BoardTopView<HighlightWordTopViewDrawing>, IHighlightWordTopView
{
    #region constructors

    public HighlightWordTopView() : base(new HighlightWordTopViewDrawing())
    {
    }

    #endregion

    public new double Opacity
    {
        set => base.Opacity = value;
    }

    public Task FadeTo(double opacity, uint timeMs)
    {
        return Microsoft.Maui.Controls.ViewExtensions.FadeTo(this, opacity, timeMs);
    }

    /// <summary>
    /// Stops all animations running on this view, including a FadeTo that is in progress.
    /// </summary>
    public void CancelFade()
    {
        this.CancelAnimations();
    }

    /// <summary>
    /// Resets the animations currently in process
    /// </summary>
    public void Reset()
    {
        // Clears the drawing's state without calling Invalidate.
        ViewDrawing.Reset(this);
    }

    public void HighlightWord(IWord word, Color color)
    {
        // The view is passed in so the drawing can animate it. The redraw then shows the start of
        // the highlight.
        ViewDrawing.StartHighlightWord(this, word, color);
        Invalidate();
    }
}
