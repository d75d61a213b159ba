/*
 * Converts strings to a compact ASCII form and back by chaining UTF-8 encoding, GZip compression
 * and Base64 encoding. UncompressString reverses CompressString step by step, so only strings that
 * came out of CompressString can be read back.
 */
using System.IO.Compression;

namespace TalreLia.tools;

public static class ZipStrTool
{
    public static string CompressString(string toCompress)
    {
        return Convert.ToBase64String(Compress(System.Text.Encoding.UTF8.GetBytes(toCompress)));
    }

    public static string UncompressString(string toDecompress)
    {
        // Convert.FromBase64String throws a FormatException when the input is not valid Base64.
        byte[] b = Decompress(Convert.FromBase64String(toDecompress));
        return System.Text.Encoding.UTF8.GetString(b);
    }
    
    static byte[] Compress(byte[] bytes)  
    {  
    	using (var memoryStream = new MemoryStream())  
    	{  
    		// The GZip stream must be disposed before ToArray is called, because disposing writes
    		// the final compressed block and trailer; reading earlier would give truncated data.
    		using (var gZipStream = new GZipStream(memoryStream, CompressionLevel.Optimal)) {  
    			gZipStream.Write(bytes, 0, bytes.Length);  
    		}  
    		return memoryStream.ToArray();  
    	}  
    }  

    static byte[] Decompress(byte[] bytes)  
    {  
    	using (var memoryStream = new MemoryStream(bytes))  
    	{  
    		using (var outputStream = new MemoryStream())  
    		{  
    			using (var decompressStream = new GZipStream(memoryStream, CompressionMode.Decompress))  
    				decompressStream.CopyTo(outputStream);  
                
    			return outputStream.ToArray();  
    		}  
    	}  
    }  
}
