/*
 * Thin helpers over SharpZipLib. One writes a single file into a password-protected zip, one opens
 * the first entry of a zip stream as text, and one extracts a whole archive to a folder, turning
 * failures into an error message.
 */
using System;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using IOPath = System.IO.Path;

namespace TalreLia.tools
{
    public static class ZipTool
    {
        public static void ZipFile(string inputFilePath, string outputZipFilePath, string password)
        {
            using (var fsOut = System.IO.File.Create(outputZipFilePath))
            using (var zipStream = new ZipOutputStream(fsOut))
            {
                // The password is set before the entry is added, so it applies to that entry.
                zipStream.Password = password;

                // Only the file name is kept as the entry name, so the archive holds no directory
                // path.
                var fileName = IOPath.GetFileName(inputFilePath);
                var newEntry = new ZipEntry(fileName);
                zipStream.PutNextEntry(newEntry);

                // A 4 KB buffer is reused by StreamUtils.Copy for every chunk.
                var buffer = new byte[4096];
                using (var fs = System.IO.File.OpenRead(inputFilePath))
                {
                    StreamUtils.Copy(fs, zipStream, buffer);
                }

                zipStream.CloseEntry();
            }
        }

        public static System.IO.StreamReader UnzipSingleFile(System.IO.Stream inputStream)
        {
            var zipFile = new ZipFile(inputStream);
            // The loop returns on its first pass, giving a reader over the first entry only; an
            // archive with no entries returns null.
            foreach (ZipEntry zipEntry in zipFile)
            {
                return new System.IO.StreamReader(zipFile.GetInputStream(zipEntry));
            }
            return null;
        }

        /// <returns>Error message if any, else null.</returns>
        public static string UnzipFile(string zipFilePath, string outputPath)
        {
            // A missing file is reported as a message rather than raised as an exception.
            if (!FileTool.DoesFileExist(zipFilePath))
                return $"Le fichier {zipFilePath} n'existe pas.";

            try
            {
                // A null filter extracts every entry; any exception is returned as its message.
                new FastZip().ExtractZip(zipFilePath, outputPath, null);
            }
            catch (Exception e)
            {
                return e.Message;
            }

            return null;
        }
    }
}
