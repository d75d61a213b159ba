/*
 * Paints the board page's background according to whether the window size is valid. A valid size
 * gets the secondary colour plus separator lines in the primary colour between the board, the
 * scores area and the hand letters area, placed from LayoutTool measurements. An invalid size gets
 * the board's triple-word tile colour with "TAILLE INVALIDE" centred in bold.
 */
using TalreLia.pages;
using TalreLia.tools;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace TalreLia.uiutils.drawing
{
    public class WindowResizeViewDrawing : ViewDrawing
    {
        /// <summary>
        /// The current page is cast to BoardPage. The property is read only in the valid-size
        /// branch, so the invalid branch draws without it.
        /// </summary>
        private static BoardPage BoardPage => (BoardPage)BasePage.PlatformDependant.CurrentPage;

        private const int LINES_THICKNESS = 4;

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            if (baseHeight > 0 && baseWidth > 0)
            {
                bool validSize = BasePage.ScreenTool.IsWindowSizeValid;

                canvas.DrawRect(0, 0, baseWidth, baseHeight, (validSize ? BasePage.PlatformDependant.SecondaryColor :
                    utils.Colors.boardTripleWordTileColor).ToSKColor());

                if (validSize)
                {
                    // The vertical separator sits at x = boardSide and runs the full height.
                    int boardSide = LayoutTool.GetContainerBoardSide(BoardPage);

                    // line between board and scores container.
                    canvas.DrawLine(boardSide, 0, boardSide, baseHeight, LINES_THICKNESS,
                        BasePage.PlatformDependant.PrimaryColor.ToSKColor());

                    // line between scores container and hand letters container.
                    int scoresAndLettersSeparationLineHeight = LayoutTool.GetAboveHandLettersHeight(BoardPage) +
                        LayoutTool.GetHandLettersContainerHeight();
                    // When the letters sit above or below the board, the line spans the board's
                    // width from x 0; otherwise it spans the column to the right of the board.
                    double scoresAndLettersSeparationLinePosBeginX = BoardPage.AreLettersAboveOrBelowBoard ? 0 : boardSide;
                    double scoresAndLettersSeparationLinePosEndX = BoardPage.AreLettersAboveOrBelowBoard ? boardSide : baseWidth;
                    // The height is measured from the top when the letters are above the board and
                    // from the bottom otherwise; with baseHeight 800 and height 150, the line is
                    // at y 150 or 650.
                    double scoresAndLettersSeparationLinePosBeginY = BoardPage.AreLettersAboveBoard ?
                        scoresAndLettersSeparationLineHeight : baseHeight - scoresAndLettersSeparationLineHeight;
                    double scoresAndLettersSeparationLinePosEndY = scoresAndLettersSeparationLinePosBeginY;
                    canvas.DrawLine(scoresAndLettersSeparationLinePosBeginX, scoresAndLettersSeparationLinePosBeginY,
                        scoresAndLettersSeparationLinePosEndX, scoresAndLettersSeparationLinePosEndY, LINES_THICKNESS,
                        BasePage.PlatformDependant.PrimaryColor.ToSKColor());
                }
                else
                {
                    const string invalidSizeText = "TAILLE INVALIDE";
                    const int textSize = 30;

                    // The text is measured with the same font type, size and weight it is drawn
                    // with, so centring is exact: width 1000 and text 300 give x 350. The text
                    // size stands in for its height when centring vertically.
                    double invalidSizeTextWidth = BasePage.TextTool.GetTextExtent(TextTool.DefaultPlainTextFontType,
                        invalidSizeText, textSize, TextTool.CustomFontWeight.BOLD, false);
                    canvas.DrawText(TextTool.DefaultPlainTextFontType, invalidSizeText,
                        new SkiaSharp.SKPoint((float)((baseWidth - invalidSizeTextWidth) / 2),
                        (float)((baseHeight - textSize) / 2)), textSize, SkiaSharp.SKColors.Black,
                        TextTool.GetFont(TextTool.DefaultPlainTextFontType, TextTool.CustomFontWeight.BOLD, false));
                }
            }
        }
    }
}
