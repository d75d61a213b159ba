/*
 * Shows the current word's score in a small rounded badge at a corner of the insertion tile on a
 * 15x15 board. DrawScore stores the position, direction and score, and EraseScore sets the score
 * to -1 to hide it; neither draws, so the badge changes on the next Draw. Draw clamps the indexes
 * so the badge stays on the board. It sizes the badge from the tile width and places it on the
 * tile's top-right corner for horizontal words and its bottom-left corner for vertical ones.
 * Nothing is shown while the board page reports a pause.
 */
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using TalreLia.board;
using TalreLia.tools;
using TalreLia.utils;

using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace TalreLia.uiutils.drawing
{
	public sealed class WordScoreTopViewDrawing : BoardTopViewDrawing
	{
		#region Getters/Setters -------------------------------
		/// <summary>
		/// The inserted word direction
		/// </summary>
		private DirectionHelper.Direction WordDirection { get; set; }

		/// <summary>
		/// The index in the line of the control (where the user wants to insert)
		/// </summary>
		private int LineIndex { get; set; }

		/// <summary>
		/// The index in the col of the control (where the user wants to insert)
		/// </summary>
		private int ColIndex { get; set; }

        /// <summary>
        /// The score of the current word
        /// </summary>
        private int Score { get; set; } = -1;
        #endregion Getters/Setters -------------------------------

        public void DrawScore(int lineIndex, int colIndex, DirectionHelper.Direction wordDirection, int score)
		{
			LineIndex = lineIndex;
            ColIndex = colIndex;
			WordDirection = wordDirection;
			Score = score;
		}

        public void EraseScore()
		{
			Score = -1;
		}

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            // With no board page, the score is still drawn.
            if (BoardPage == null || !BoardPage.IsGameInPause)
            {
                // Draw word score
                if (Score > -1)
                {
                    double tileWidth = GetTileSide(baseWidth, baseHeight);

                    // Horizontal badges sit on the tile's right edge, so columns are clamped to
                    // 0..13; vertical ones sit on the left edge, so 1..14. A horizontal word at
                    // column 14 draws at 13.
                    int currentColIndex = System.Math.Min(ColIndex, 15 - (int)(WordDirection == DirectionHelper.Direction.HORIZONTAL ? 2 : 1));
                    currentColIndex = System.Math.Max(currentColIndex, (int)(WordDirection == DirectionHelper.Direction.VERTICAL ? 1 : 0));

                    int currentLineIndex = System.Math.Min(LineIndex, 15 - (int)(WordDirection == DirectionHelper.Direction.VERTICAL ? 2 : 1));
                    currentLineIndex = System.Math.Max(currentLineIndex, (int)(WordDirection == DirectionHelper.Direction.HORIZONTAL ? 1 : 0));

                    double insertTilePositionX = LayoutTool.GetTilePositionInBoard(tileWidth, currentColIndex);
                    double insertTilePositionY = LayoutTool.GetTilePositionInBoard(tileWidth, currentLineIndex);

                    // On a non-mobile device with tileWidth 40, a score of 120 gives a 30x20
                    // badge, and a score of 99 gives 24x20.
                    double displayWidth = tileWidth * ((Score > 99 ? 0.75 : 0.6) + (PlatformTool.IsMobile ? 0.15 : 0.0));
                    double displayHeight = tileWidth * (0.5 + (PlatformTool.IsMobile ? 0.10 : 0.0));

                    // Horizontal: x is the tile's right edge minus half the badge width, y is its
                    // top edge minus half the height, so the badge is centered on the top-right
                    // corner. Vertical: centered on the bottom-left corner.
                    int displayPositionX = (int)System.Math.Round(insertTilePositionX + (WordDirection == DirectionHelper.Direction.HORIZONTAL ? tileWidth - displayWidth * 0.5 : -(displayWidth * 0.5)));
                    int displayPositionY = (int)System.Math.Round(insertTilePositionY + (WordDirection == DirectionHelper.Direction.HORIZONTAL ? -(displayHeight * 0.5) : tileWidth - displayHeight * 0.5));

                    // The text takes 80% of the badge height, or 70% on Android.
                    double textHeight = displayHeight * (0.8 - (PlatformTool.IsAndroid ? 0.1 : 0.0));
                    double textWidth = TextTool.GetNumberExtent(Score.ToString(), textHeight, true);

                    // Text is centered horizontally by its measured width, and the baseline sits
                    // one text height below the badge top.
                    SKPoint textPosition = new SKPoint((float)(displayPositionX + 0.5 * (displayWidth - textWidth)), (float)(displayPositionY + textHeight));
                    SKPoint displayPosition = new SKPoint(textPosition.X, textPosition.Y);

                    // Corner radius is a tenth of the tile width, with a 1-wide black outline
                    // around a translucent white fill.
                    canvas.DrawRoundRect(displayPositionX, displayPositionY, displayWidth, displayHeight, tileWidth * 0.1, 1.0, Microsoft.Maui.Graphics.Colors.Black.ToSKColor(), utils.Colors.veryBitTransparentWhite.ToSKColor());
                    canvas.DrawText(Score.ToString(), displayPosition, textHeight, Microsoft.Maui.Graphics.Colors.Black.ToSKColor(), TextTool.GetFont());
                }
            }
        }
    }
}
