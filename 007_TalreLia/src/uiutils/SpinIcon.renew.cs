/*
 * Adds a private write-only setter that replaces the cancellation token source read by Init's
 * loop.
 */
using System.Timers;
using SkiaSharp.Views.Maui;
using TalreLia.pages;
using TalreLia.utils;
using Image = Microsoft.Maui.Controls.Image;

namespace TalreLia.uiutils;

public partial class SpinIcon
{   
    private CancellationTokenSource CancellationToken {
        set => cancellationToken = value;
    }
}
