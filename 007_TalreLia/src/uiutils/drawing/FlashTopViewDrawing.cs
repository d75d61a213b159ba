using System.Threading;

using TalreLia.tools;
using TalreLia.utils;

using SkiaSharp.Views.Maui;

namespace TalreLia.uiutils.drawing
{
    /// <summary>
    /// Full-view overlay that shows either a coloured flash or a countdown number. The flash takes
    /// priority.
    /// </summary>
    public class FlashTopViewDrawing : BoardTopViewDrawing
    {
        private const uint FLASH_FADE_IN_TIME = 25; // ms
        private const int FLASH_TOTAL_TIME = 100; // ms
        private const uint FLASH_FADE_OUT_TIME = 300; // ms

        /// <summary>
        /// -1 means no countdown is shown.
        /// </summary>
        public int CountdownSec { get; set; } = -1;

        private Microsoft.Maui.Graphics.Color FlashColor { get; set; }

        private CancellationTokenSource FlashCancellationToken { get; set; }

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            // does not draw on invalid sized canvas
            if (baseHeight <= 0 || baseWidth <= 0)
            {
                return;
            }

            // shows a flash for errors or other stuff
            if (FlashColor != null)
            {
                canvas.DrawRect(0, 0, baseWidth, baseHeight, FlashColor.ToSKColor());
            }

            // shows a countdown
            else if (CountdownSec > -1)
            {
                // The font size is half the view width.
                double fontSize = baseWidth / 3f * 1.5f;

                SkiaSharp.SKPoint textPosition = GetCountdownTextPosition(baseWidth, baseHeight, CountdownSec, fontSize);
                SkiaSharp.SKPoint textSkPosition = new SkiaSharp.SKPoint(textPosition.X, textPosition.Y);

                canvas.DrawText(CountdownSec.ToString(), textSkPosition, fontSize, SkiaSharp.SKColors.Red, TextTool.GetFont(true, false));
            }
        }

        private static SkiaSharp.SKPoint GetCountdownTextPosition(double viewWidth, double viewHeight, int sec, double fontSize)
        {
            double extent = TextTool.GetNumberExtent(sec.ToString(), fontSize, true);
            double height = fontSize / 1.37; // conversion rate between font size and height for a font size ranging from 3 to 80

            // the x pos of the countdown shouldn't depend on the view as the grid cannot be displayed that close to the border
            double baseXPos = (viewWidth - extent) * 0.5 + viewWidth / 169.78;

            // the y pos of the countdown is calculated from an average pulled on various screens
            double baseYPos = (viewHeight - height) * 0.5 - viewHeight / 8.9 + viewHeight * (PlatformTool.IsDesktop ? 0.48 : 0.35);

            return new SkiaSharp.SKPoint((float)baseXPos, (float)baseYPos);
        }

        /// <summary>
        /// Cancels any pending fade-out from an earlier flash before replacing the state, so an old
        /// timer cannot hide the new content.
        /// </summary>
        public void Reset(IFlashTopView baseView, Microsoft.Maui.Graphics.Color flashColor = null, int countdownSec = -1)
        {
            FlashCancellationToken?.Cancel();
            FlashCancellationToken = new CancellationTokenSource();

            baseView.Opacity = 0;
            FlashColor = flashColor;
            CountdownSec = countdownSec;
        }

        public void ShowRedFlash(IFlashTopView baseView)
        {
            ShowFlash(baseView, Microsoft.Maui.Graphics.Colors.Red);
        }

        public void ShowGreenFlash(IFlashTopView baseView)
        {
            ShowFlash(baseView, Microsoft.Maui.Graphics.Colors.Green);
        }

        public void ShowCountdown(IFlashTopView baseView, int countdownSec)
        {
            Reset(baseView, null, countdownSec);
            baseView.Opacity = 1;
        }

        /// <summary>
        /// It is async void, so callers do not wait and exceptions are not returned to them. The
        /// token is read after the await, so a Reset made during the fade-in stops the scheduled
        /// fade-out.
        /// </summary>
        private async void ShowFlash(IFlashTopView baseView, Microsoft.Maui.Graphics.Color flashColor)
        {
            Reset(baseView, flashColor);

            // asynchronous animation that fades in the color
            await baseView.FadeTo(0.3, FLASH_FADE_IN_TIME);

            // launches the fade out after a small delay of a given time
            CancellationTokenSource cancellationTokenSource = FlashCancellationToken;
            if (!cancellationTokenSource.IsCancellationRequested)
            {
                DelayTool.DelayUiThreadAction(FLASH_TOTAL_TIME, async () =>
                {
                    await baseView.FadeTo(0, FLASH_FADE_OUT_TIME);
                }, cancellationTokenSource);
            }
        }
    }
}
