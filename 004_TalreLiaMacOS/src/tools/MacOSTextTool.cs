using TalreLia.pages;
using TalreLia.tools;
using SkiaSharp;
using System.IO;

namespace TalreLia.MacOS.tools
{
	public class MacOSTextTool : TextTool
	{
		protected override SKTypeface CreateSkTypefaceFromAssetFont(string fontFilename)
		{
			string fontFullPath = BasePage.PlatformDependant.GetFileFullPath(fontFilename);

			SKTypeface typeface;
			// The font is copied into memory and rewound before SkiaSharp reads it, so the
			// typeface stays usable after the file stream is closed.
			using (FileStream fileStream = File.OpenRead(fontFullPath))
			{
				var memoryStream = new MemoryStream();
				fileStream.CopyTo(memoryStream);
				memoryStream.Flush();
				memoryStream.Position = 0;
				typeface = SKTypeface.FromStream(memoryStream);
			}

			return typeface;
		}
	}
}
