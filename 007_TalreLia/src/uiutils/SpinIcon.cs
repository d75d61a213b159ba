/*
 * Busy indicator that shows, on Windows, a spinner image rotated by an async loop, and on other
 * platforms a running ActivityIndicator. Init must be called to start the rotation, and on desktop
 * it also centers the icon vertically. Stop cancels the loop, which exits after the current turn
 * finishes.
 */
using TalreLia.tools;

namespace TalreLia.uiutils
{
    public class SpinIcon : CustomStackLayout
    {
        private CancellationTokenSource CancellationToken { get; set; }
        private Image DesktopImage { get; }

        public SpinIcon()
        {
            if (PlatformTool.IsWindows)
            {
                DesktopImage = new CustomImage
                {
                    ImageSourceName = "spinner_icon"
                };
                Children.Add(DesktopImage);
            }
            else
            {
                Children.Add(new ActivityIndicator
                {
                    Color = Colors.Black,
                    IsRunning = true
                });
            }
        }

        public void Init()
        {
            if (PlatformTool.IsDesktop)
            {
                VerticalOptions = LayoutOptions.Center;
            }

            // Only the Windows image needs a loop, because the ActivityIndicator animates itself.
            if (DesktopImage != null)
            {
                CancellationToken = new CancellationTokenSource();
                Task.Run(StartRotateImage);
            }
        }

        private async Task StartRotateImage()
        {
            while (!CancellationToken.IsCancellationRequested)
            {
                // Each turn rotates to 360 over 2.5 seconds at constant speed, then snaps back to
                // 0 instantly so the next turn starts from the same angle.
                await DesktopImage.RotateTo(360, 2500, Easing.Linear);
                await DesktopImage.RotateTo(0, 0);
            }
        }

        public void Stop()
        {
            // Does nothing if Init never created a token source.
            CancellationToken?.Cancel();
        }
    }
}
