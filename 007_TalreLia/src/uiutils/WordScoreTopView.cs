using TalreLia.board;
using TalreLia.uiutils.drawing;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using static TalreLia.board.DirectionHelper;

namespace TalreLia.uiutils;

/**
 * Cette vue réserve une zone dans le haut du GameView pour l'affichage de la marque d'un mot et de sa position.
 * Cette zone est transparente. On utilise une vue séparée de GameView (pour rappel, GameView étend SKCanvasView)
 * car l'efficacité de SKCanvasView dépend de sa taille. L'inconvénient est qu'il faut positionner le TextView
 * par dessus GameView et donc décaler cette zone en conséquence. Le void DisplayScore(...) de GameView établit le lien
 * entre les deux vues.
 */
public sealed class WordScoreTopView : BoardTopView<WordScoreTopViewDrawing>, IWordScoreTopView
{
    /// <summary>
    /// The drawing object holds the score state, and this view only forwards calls to it and
    /// invalidates.
    /// </summary>
    public WordScoreTopView() : base(new WordScoreTopViewDrawing()) { }

    /// <summary>
    /// Each update is followed by Invalidate so the canvas repaints with the new score.
    /// </summary>
    public void DrawScore(int lineIndex, int colIndex, Direction direction, int score)
    {
        ViewDrawing.DrawScore(lineIndex, colIndex, direction, score);
        Invalidate();
    }

    public void EraseScore()
    {
        ViewDrawing.EraseScore();
        Invalidate();
    }
}
