using System.Threading;
using Microsoft.Maui.Graphics;
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.uiutils.drawing
{
    public class HighlightWordTopViewDrawing : BoardTopViewDrawing
    {
        /// <summary>
        /// Online highlights last 3 s. Offline, quiet highlights last 10 s and normal ones 1 s.
        /// </summary>
        private static int TotalHighlightTimeMs => BasePage.IsInOnlineMode ? 3000 : (BoardPage.ShouldHighlightTopQuietly ? 10000 : 1000);

        /// <summary>
        /// Only the normal offline highlight fades in, over 500 ms. The other modes appear at once.
        /// </summary>
        private static uint StartFadeInHighlightTimeMs => !BasePage.IsInOnlineMode && !BoardPage.ShouldHighlightTopQuietly ? 500u : 0u;

        private static uint EndFadeOutHighlightTimeMs => BasePage.IsInOnlineMode ? 250u : (BoardPage.ShouldHighlightTopQuietly ? 1000u : 500u);

        private IWord HighlightableWord { get; set; }

        private Color HighlightColor { get; set; }

        private CancellationTokenSource HighlightWordCancellationToken { get; set; }

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            // does not draw on invalid sized canvas
            if (baseHeight <= 0 || baseWidth <= 0)
            {
                return;
            }

            // draws a clear word highlight, without the flash
            if (HighlightableWord != null)
            {
                DrawWordHighlight(canvas, baseWidth, baseHeight);
            }
        }

        /// <summary>
        /// Cancels the pending fade-out and any running fade before new content is shown, so the
        /// old fade cannot hide the new highlight.
        /// </summary>
        public void Reset(IHighlightWordTopView baseView, IWord wordToHighlight = null, Color highlightColor = null)
        {
            HighlightWordCancellationToken?.Cancel();
            HighlightWordCancellationToken = new CancellationTokenSource();

            baseView.CancelFade();
            baseView.Opacity = 0;

            HighlightableWord = wordToHighlight;
            HighlightColor = highlightColor;
        }

        private void DrawWordHighlight(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            Square startSquare = HighlightableWord.StartingSquare;
            DirectionHelper.Direction direction = HighlightableWord.StartingSquare.Direction;
            int length = HighlightableWord.Word.Length;

            // convert the relative dimensions to real dimensions in the current view
            double tileSide = GetTileSide(baseWidth, baseHeight);

            // draws the word highlight with the word's color
            DrawCluePositionOrLength(canvas, startSquare, direction, length, tileSide, baseWidth, baseHeight, HighlightColor);
        }

        /// <summary>
        /// It is async void, so callers are not awaited. The token is captured right after the Reset,
        /// before the fade-in, so that a Reset during the fade-in stops this call's fade-out.
        /// </summary>
        public async void StartHighlightWord(IHighlightWordTopView baseView, IWord wordToHighlight, Color color)
        {
            Reset(baseView, wordToHighlight, color);
            // This highlight's token: a reset during the fade-in cancels the fade-out below.
            CancellationTokenSource cancellationTokenSource = HighlightWordCancellationToken;

            // asynchronous animation that fades in the clip
            if (StartFadeInHighlightTimeMs == 0)
            {
                baseView.Opacity = 1;
            }
            else
            {
                await baseView.FadeTo(1, StartFadeInHighlightTimeMs);
            }

            // launches the fade out after the highlight time
            if (!cancellationTokenSource.IsCancellationRequested)
            {
                DelayTool.DelayUiThreadAction(TotalHighlightTimeMs, async () =>
                {
                    await baseView.FadeTo(0, EndFadeOutHighlightTimeMs);
                }, cancellationTokenSource);
            }
        }
    }
}
