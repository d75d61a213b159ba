// Stand-in for SkiaSharp.Views.Maui.Controls' SKCanvasView (package SkiaSharp.Views.Maui.Controls, not
// served here): a MAUI view whose InvalidateSurface paints at once on a raster SkiaSharp surface of
// the view's size and hands it to OnPaintSurface, which raises PaintSurface.
using System;
using Microsoft.Maui.Controls;
using SkiaSharp;

namespace SkiaSharp.Views.Maui.Controls;

public class SKCanvasView : View
{
	public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

	/// <summary>
	/// Paints the view now on a new surface of Width x Height pixels; a view not laid out yet
	/// (no size) has nothing to paint.
	/// </summary>
	public void InvalidateSurface()
	{
		var width = (int)Math.Ceiling(Width);
		var height = (int)Math.Ceiling(Height);
		if (width <= 0 || height <= 0)
			return;
		var info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
		using var surface = SKSurface.Create(info);
		surface.Canvas.Clear(SKColors.Transparent);
		OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
		surface.Canvas.Flush();
	}

	protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
	{
		PaintSurface?.Invoke(this, e);
	}
}
