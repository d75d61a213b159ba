/*
 * Reads a whole stream into memory and reinterprets its bytes as 32-bit integers, and declares a
 * bitmap loader whose base version is not implemented.
 */
using SkiaSharp;
using System;
using System.IO;
using System.Net.Http;

namespace TalreLia.tools;

public class StreamTool
{
	public static int[] GetInts(Stream stream)
	{
		var buffer = new byte[16 * 1024];
		byte[] byteArray;

		using (var ms = new MemoryStream())
		{
			int read;

			while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
			{
				ms.Write(buffer, 0, read);
			}

			byteArray = ms.ToArray();
		}

		// Bytes are copied raw, so each int takes the platform's byte order. A trailing remainder
		// under four bytes is dropped, so 10 bytes give 2 ints.
		var ints = new int[byteArray.Length / 4];
		Buffer.BlockCopy(byteArray, 0, ints, 0, ints.Length * 4);
		return ints;
	}

	public virtual SKBitmap GetBitmapFromFile(string filePath)
	{
		// A subclass has to override this; the base version only flags the call and returns null.
		AssertTool.ShouldNotBeCalled();
		return null;
	}
}
