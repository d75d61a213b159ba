// Stand-in for SkiaSharp.Views.Maui.Controls.Hosting's UseSkiaSharp (package
// SkiaSharp.Views.Maui.Controls, not served here): SKCanvasView paints by itself (see
// SKCanvasView.cs), so there is no handler to register.
using Microsoft.Maui.Hosting;

namespace SkiaSharp.Views.Maui.Controls.Hosting;

public static class AppHostBuilderExtensions
{
	public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder)
	{
		return builder;
	}
}
