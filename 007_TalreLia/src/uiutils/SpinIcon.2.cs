/*
 * Spinner that keeps rotating its image a full turn while visible, driven by a background loop
 * that runs until Stop cancels its token.
 */
using System.Timers;
using Microsoft.Maui.ApplicationModel;
using SkiaSharp.Views.Maui;
using TalreLia.pages;
using TalreLia.utils;
using Image = Microsoft.Maui.Controls.Image;

namespace TalreLia.uiutils;

public partial class SpinIcon : CustomStackLayout {
    private CancellationTokenSource cancellationToken;

    public SpinIcon() {
        InitializeComponent();
        cancellationToken = new CancellationTokenSource();
        Init();
    }
    
    public void Init() {
        new Thread(async () => {
            while (!cancellationToken.Token.IsCancellationRequested) {
                if (!await MainThread.InvokeOnMainThreadAsync(() => IsVisible)) {
                    continue;
                }
                await MainThread.InvokeOnMainThreadAsync(async () => {
                    await SpinIconImage.RotateTo(360, Constants.SpinDuration);
                    // Resetting to 0 lets the next RotateTo(360) animate a full turn; left at 360
                    // it would not move.
                    SpinIconImage.Rotation = 0;
                });
            }
        }).Start();
    }

    /// <summary>
    /// This cancellation is permanent, so a later Init loop ends at once unless the token source is
    /// replaced.
    /// </summary>
    public void Stop() {
        cancellationToken.Cancel();
    }
}
