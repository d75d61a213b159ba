/*
 * Blends two colors: alpha is interpolated linearly, while each RGB channel is raised to the power
 * 2.2, interpolated, then raised to 1/2.2. A 0.5 blend of black and white gives red 0.5^(1/2.2) ≈
 * 0.73, i.e. 186 rather than 128. The result is built as a MAUI Color and converted back to
 * SKColor.
 */
using System;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace TalreLia.tools;

public static class ColorTool
{
    public static SKColor GetIntermediateColor(float fraction, SKColor startValue, SKColor endValue)
    {
        // from https://stackoverflow.com/a/38618371
        // brilliant
        float startA = startValue.Alpha / 255f;
        float startR = startValue.Red / 255f;
        float startG = startValue.Green / 255f;
        float startB = startValue.Blue / 255f;

        float endA = endValue.Alpha / 255f;
        float endR = endValue.Red / 255f;
        float endG = endValue.Green / 255f;
        float endB = endValue.Blue / 255f;
        
        startR = (float)(Math.Pow(startR, 2.2));
        startG = (float)(Math.Pow(startG, 2.2));
        startB = (float)(Math.Pow(startB, 2.2));

        endR = (float)(Math.Pow(endR, 2.2));
        endG = (float)(Math.Pow(endG, 2.2));
        endB = (float)(Math.Pow(endB, 2.2));

        // fraction is not clamped, so values outside 0–1 extrapolate beyond the two colors.
        var a = startA + fraction * (endA - startA);
        var r = startR + fraction * (endR - startR);
        var g = startG + fraction * (endG - startG);
        var b = startB + fraction * (endB - startB);

        var ai = (int)Math.Round(a * 255f);
        var ri = (int)Math.Round((float)Math.Pow(r, 1/2.2) * 255f);
        var gi = (int)Math.Round((float)Math.Pow(g, 1/2.2) * 255f);
        var bi = (int)Math.Round((float)Math.Pow(b, 1/2.2) * 255f);

        return Color.FromRgba(ri, gi, bi, ai).ToSKColor();
    }
}
