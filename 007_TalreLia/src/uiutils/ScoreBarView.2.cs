/*
 * Gradient score bar whose best and secondary best percentages are passed to its drawer together.
 */
using TalreLia.uiutils.drawing;
using SkiaSharp;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils;

public sealed class ScoreBarView : GradientViewLayout<ScoreBarViewDrawing>, IScoreBarView {
    public void SetBestScorePercent(float bestScorePercent, float secondaryScorePercent) {
        Drawer.BestScorePercent = bestScorePercent;
        Drawer.SecondaryBestScorePercent = secondaryScorePercent;
    }
}
