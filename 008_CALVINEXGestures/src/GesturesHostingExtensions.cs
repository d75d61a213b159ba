using Microsoft.Maui.Hosting;

namespace CALVINEX.Gestures;

/// <summary>
/// Set-up calls of the gestures library. The gesture-aware controls use their base controls'
/// handlers and no platform recogniser is built here, so there is nothing to register.
/// </summary>
public static class GesturesHostingExtensions
{
    public static MauiAppBuilder ConfigureMRGestures(this MauiAppBuilder builder) => builder;

    public static MauiApp UseMauiGestures(this MauiApp app) => app;
}
