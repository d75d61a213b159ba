/*
 * Draws a score bar in layers: the gradient base, then a fill as wide as Scale times the width,
 * then markers at two percentages, and finally a black outline on top. The fill colour is blended
 * between the first gradient colour and the final right colour by the same Scale.
 */
using TalreLia.tools;
using TalreLia.utils;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils.drawing;

public class ScoreBarViewDrawing : GradientViewDrawing
{
    private float BestScorePercent { get; set; }

    private float SecondaryScorePercent { get; set; }

    protected override Microsoft.Maui.Graphics.Color LeftColor => Colors.boardTripleWordTileColor;

    protected override Microsoft.Maui.Graphics.Color FinalColor => Colors.startTimerColor;

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);

        if (baseWidth <= 0 || baseHeight <= 0)
            return;

        if (Scale > 0)
        {
            SKColor scoreFillColor = ColorTool.GetIntermediateColor(Scale, ColorsGradient[0], FinalRightColor);
            // The fill starts 1 unit in, leaving the border line free. For a width of 200 and a
            // Scale of 0.5, the computed width is 99 and the rect is 98 wide. Math.Max keeps the
            // value at least 1, so a tiny Scale gives a zero-width rect.
            double scoreFillWidth = Math.Max(1, baseWidth * Scale - 1);
            canvas.DrawRect(1, 1, scoreFillWidth - 1, baseHeight - 2, scoreFillColor);
        }

        if (BestScorePercent > 0)
        {
            // Percentages run from 0 to 100, so 25 on a 200-unit bar puts the line at 50. The
            // secondary marker is drawn only when the best marker is.
            double bestScorePosition = BestScorePercent / 100f * baseWidth;
            canvas.DrawLine(bestScorePosition, 0, bestScorePosition, baseHeight, 1, SKColors.Black);

            if (SecondaryScorePercent > 0)
            {
                double secondaryScorePosition = SecondaryScorePercent / (double)100 * baseWidth;
                canvas.DrawLine(secondaryScorePosition, 0, secondaryScorePosition, baseHeight, 1, SKColors.DarkGray);
            }
        }

        canvas.DrawStrokedRect(0, 0, baseWidth, baseHeight, 1, SKColors.Black);
    }

    public void SetBestScorePercent(float bestScorePercent, float secondaryScorePercent)
    {
        BestScorePercent = bestScorePercent;
        SecondaryScorePercent = secondaryScorePercent;
    }
}
