/*
 * Loads a bitmap on macOS by finding the named image in the main app bundle and converting it to a
 * SkiaSharp bitmap.
 */
using AppKit;
using TalreLia.MacOS.tools;
using TalreLia.tools;
using Foundation;
using SkiaSharp;
using SkiaSharp.Views.Mac;

namespace TalreLia.MacOS.tools
{
    public class MacStreamTool : StreamTool
    {
        public override SKBitmap GetBitmapFromFile(string filePath)
        {
            NSImage imageBG = NSBundle.MainBundle.ImageForResource(filePath);
            return imageBG.ToSKBitmap();
        }
    }
}
