// Stand-in for SkiaSharp.Views.Maui's SKPaintSurfaceEventArgs (package SkiaSharp.Views.Maui.Core,
// not served here): the surface being painted and its image info.
using System;
using SkiaSharp;

namespace SkiaSharp.Views.Maui;

public class SKPaintSurfaceEventArgs : EventArgs
{
	public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
	{
		Surface = surface;
		Info = info;
	}

	public SKSurface Surface { get; }

	public SKImageInfo Info { get; }
}
