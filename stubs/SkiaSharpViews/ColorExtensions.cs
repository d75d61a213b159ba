// Stand-in for SkiaSharp.Views.Maui's colour extensions (package SkiaSharp.Views.Maui.Core, not
// served here): MAUI Color <-> SkiaSharp SKColor, 8 bits a channel.
using Microsoft.Maui.Graphics;
using SkiaSharp;

namespace SkiaSharp.Views.Maui;

public static class SKMauiColorExtensions
{
	public static SKColor ToSKColor(this Color color)
	{
		color.ToRgba(out byte red, out byte green, out byte blue, out byte alpha);
		return new SKColor(red, green, blue, alpha);
	}

	public static Color ToMauiColor(this SKColor color)
	{
		return Color.FromRgba(color.Red, color.Green, color.Blue, color.Alpha);
	}
}
