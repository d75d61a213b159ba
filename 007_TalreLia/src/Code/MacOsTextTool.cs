/*
 * Loads a font file from the app bundle's resource folder as a SkiaSharp typeface, buffering it in
 * memory so the file can close before returning.
 */
using TalreLia.tools;
using SkiaSharp;

namespace TalreLia.Code;

public class MacOsTextTool : TextTool
{
	protected override SKTypeface CreateSkTypefaceFromAssetFont(string fontFilename)
	{
		string fontFullPath = Path.Combine(Foundation.NSBundle.MainBundle.ResourcePath, fontFilename);

		SKTypeface typeface;
		using (FileStream fileStream = File.OpenRead(fontFullPath))
		{
			var memoryStream = new MemoryStream();
			fileStream.CopyTo(memoryStream);
			memoryStream.Flush();
			// Rewinding lets FromStream read from the first byte.
			memoryStream.Position = 0;
			typeface = SKTypeface.FromStream(memoryStream);
		}

		return typeface;
	}
}
