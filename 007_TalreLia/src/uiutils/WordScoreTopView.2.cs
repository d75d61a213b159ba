/*
 * Shows a word's score on the board's top layer: DrawScore passes line, column, direction and
 * score to the drawing object, and EraseScore clears it. Each call then redraws.
 */
using TalreLia.board;
using TalreLia.connection;
using TalreLia.uiutils.drawing;
using System.Diagnostics.CodeAnalysis;

namespace TalreLia.uiutils;

public sealed partial class WordScoreTopView : BoardTopView<WordScoreTopViewDrawing>, IWordScoreTopView
{
    public void DrawScore(int lineIndex, int colIndex, DirectionHelper.Direction direction,
                          [NotNull] int score)
    {
        Drawing!.DrawScore(lineIndex, colIndex, direction, score);
        Redraw();
    }

    public void EraseScore()
    {
        Drawing!.EraseScore();
        Redraw();
    }
}
