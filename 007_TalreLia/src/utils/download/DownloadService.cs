/*
 * Downloads a URL over FTP or HTTP into a temporary file, and moves it onto the target path only
 * if the transfer neither failed nor was cancelled. Each step reports back a Pair of error message
 * and cancelled flag: (null, false) means success, (null, true) means cancellation and (message,
 * false) means failure. Progress is reported on the UI thread as a fraction from 0 to 1.
 */
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui.Storage;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace TalreLia.utils.download
{
    public static class DownloadService
    {
        // Buffer for data to transfer
        private const int BUFFER_SIZE = 8 * 1024;

        /// <summary>
        /// The target folder must already exist, while the temporary folder is created on demand.
        /// The temporary file name is outputFileName with its extension text removed, so
        /// "update.exe" becomes "update". The temporary folder is deleted after the move, or after
        /// a failed or cancelled download.
        /// </summary>
        public static async Task<Pair<string, bool>> DownloadFileAsync(string url, string outputFilePath, string outputFileName, long fileSize, IProgress<double> progress, CancellationToken token)
        {
            string outputFolderPath = Directory.GetParent(outputFilePath).FullName;
            if (!FileTool.DoesFolderExist(outputFolderPath))
            {
                return new Pair<string, bool>("Le dossier \"" + outputFolderPath + " est introuvable.", false);
            }
            string tmpOutputFolderPath = BasePage.FileTool.BaseTmpFileStorageFolder;
            if (!FileTool.DoesFolderExist(tmpOutputFolderPath))
            {
                if(!FileTool.CreateDirectory(tmpOutputFolderPath))
                {
                    return new Pair<string, bool>("Le dossier temporaire de destination n'a pas pu être créé.", false);
                }                
            }
            string tmpOutputFilePath = System.IO.Path.Combine(tmpOutputFolderPath, outputFileName.Replace(Path.GetExtension(outputFileName), ""));
            Pair<string, bool> msgError_Cancelled;
            if (IsFtpFile(url))
            {
                msgError_Cancelled = await DownloadFtpFile(url, tmpOutputFilePath, fileSize, progress, token);
            }
            else
            {
                msgError_Cancelled = await DownloadHttpFile(url, tmpOutputFilePath, progress, token);
            }
            // An existing target is deleted first because File.Move does not overwrite.
            if (msgError_Cancelled.first == null && !msgError_Cancelled.second)
            {
                if (FileTool.DoesFileExist(outputFilePath))
                {
                    FileTool.TryDeleteFile(outputFilePath);
                }
                File.Move(tmpOutputFilePath, outputFilePath);
            }
            FileTool.TryDeleteFolder(tmpOutputFolderPath, true);

            return msgError_Cancelled;
        }

        private static bool IsFtpFile(string url)
        {
            return url.Substring(0, 6).Equals("ftp://");
        }

        /// <summary>
        /// GetResponse blocks synchronously with a 10000 ms timeout, and the server's ContentLength
        /// becomes the size used for progress. The finally block closes whichever of the stream and
        /// response were opened.
        /// </summary>
        private static async System.Threading.Tasks.Task<Pair<string, bool>> DownloadHttpFile(string url, string tmpOutputFilePath, IProgress<double> progress, CancellationToken token)
        {
            Stream stream = null;
            HttpWebResponse response = null;
            try
            {
                HttpWebRequest httpRequest = ConnectionTool.CreateHttpWebRequest(url);
                httpRequest.Timeout = 10000;
                response = (HttpWebResponse)httpRequest.GetResponse();
                stream = response.GetResponseStream();

                return await DownloadFileFromStream(stream, tmpOutputFilePath, response.ContentLength, progress, token);
            }
            catch (OperationCanceledException)
            {
                // Cancellation thrown by the token inside the read loop lands here and becomes
                // (null, true). Any other exception keeps only its message.
                return new Pair<string, bool>(null, true);
            }
            catch (Exception e)
            {
                return new Pair<string, bool>(e.Message, false);
            }
            finally
            {
                stream?.Close();
                response?.Close();
            }
        }

        /// <summary>
        /// Unlike the HTTP path, the expected size comes from the caller and not from the FTP
        /// response.
        /// </summary>
        private static async System.Threading.Tasks.Task<Pair<string, bool>> DownloadFtpFile(string url, string tmpOutputFilePath, long fileSize, IProgress<double> progress, CancellationToken token)
        {
            FtpWebResponse response = null;
            Stream responseStream = null;
            try
            {
                FtpWebRequest httpRequest = ConnectionTool.CreateFtpWebRequest(url);
                httpRequest.Method = WebRequestMethods.Ftp.DownloadFile;
                response = (FtpWebResponse)httpRequest.GetResponse();
                responseStream = response.GetResponseStream();

                return await DownloadFileFromStream(responseStream, tmpOutputFilePath, fileSize, progress, token);
            }
            catch (OperationCanceledException)
            {
                return new Pair<string, bool>(null, true);
            }
            catch (Exception e)
            {
                return new Pair<string, bool>(e.Message, false);
            }
            finally
            {
                response?.Close();
                responseStream?.Close();
            }
        }

        /// <summary>
        /// Copies the stream in 8 KiB chunks until a read returns 0. It checks the token before
        /// each read and passes it to every read and write. With fileSize 20480, two full reads
        /// give 16384 / 20480 = 0.8. A fileSize of 0 skips reporting to avoid dividing by zero, and
        /// a null progress skips it as well.
        /// </summary>
        private static async Task<Pair<string, bool>> DownloadFileFromStream(Stream inputStream, string tmpOutputFilePath, long fileSize, IProgress<double> progress, CancellationToken token)
        {
            if (inputStream == null)
            {
                return new Pair<string, bool>("Le stream de réponse est vide.", false);
            }

            // The file is opened with OpenOrCreate and FileShare.None, so no other handle can open
            // the temporary file during the copy.
            using (Stream fileStream = new FileStream(tmpOutputFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None, BUFFER_SIZE))
            {
                long totalRead = 0;
                byte[] buffer = new byte[BUFFER_SIZE];
                bool isMoreDataToRead = true;
                do
                {
                    token.ThrowIfCancellationRequested();

                    int read = await inputStream.ReadAsync(buffer, 0, buffer.Length, token);
                    if (read == 0)
                    {
                        isMoreDataToRead = false;
                    }
                    else
                    {
                        await fileStream.WriteAsync(buffer, 0, read, token);

                        totalRead += read;
                        if (fileSize != 0)
                        {
                            double percent = ((double)totalRead) / fileSize;
                            if (progress != null)
                            {
                                // Each report is posted to the UI thread with its own captured
                                // fraction, since percent is declared inside the loop.
                                PlatformDependant.RunOnUiThread(() => 
                                {
                                    progress.Report(percent);
                                });
                            }
                        }
                    }
                } while (isMoreDataToRead);
            }
            return new Pair<string, bool>(null, false);
        }
    }
}
