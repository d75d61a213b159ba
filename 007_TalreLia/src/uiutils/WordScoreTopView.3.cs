/*
 * Shows one word score on the board's top view. DrawScore stores the score with the line, column
 * and direction it belongs to, and EraseScore sets the score to 0; both go through
 * DoInMainThreadNoWait.
 */
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.global;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils;

public sealed class WordScoreTopView : BoardTopView<WordScoreTopViewDrawing>, IWordScoreTopView
{
    public void DrawScore(int lineIndex, int colIndex, DirectionHelper.Direction direction, int score)
    {
        DoInMainThreadNoWait(() =>
        {
            WordScoreTopBorderDrawing.DisplayedScore = score;
            WordScoreTopBorderDrawing.ClickedNextGameLine = lineIndex;
            WordScoreTopBorderDrawing.ClickedNextGameColumn = colIndex;
            WordScoreTopBorderDrawing.ClickedNextGameDirection = direction;
        });
    }

    public void EraseScore()
    {
        DoInMainThreadNoWait(() => { WordScoreTopBorderDrawing.DisplayedScore = 0; });
    }
}
