/*
 * Runs one file download with optional progress UI and reports the outcome through dialogs and
 * callbacks. DoInBackgroundAsync shows the progress dialog on the UI thread and awaits Run, which
 * hands the URL, target path, size, dialog and cancellation token to DownloadService. It then
 * passes the resulting (error message, cancelled) pair to OnPostExecute on the UI thread. The
 * progress dialog and the download share one CancellationTokenSource, so cancelling in the dialog
 * stops the transfer. In quiet mode no dialog is created, and only the callbacks and the log
 * report the result.
 */
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace TalreLia.utils.download
{
    public class DownloadFileWithProgressTask
    {
        /// <summary>
        /// A TALRELIA download is later started as an executable, while LICENCIES_FILE replaces the
        /// licensed players file.
        /// </summary>
        public enum DownloadFileType { TALRELIA, LICENCIES_FILE}

        /// <summary>
        /// The progress dialog is built here, before any download starts, and only when not quiet.
        /// Otherwise ProgressDialog stays null, which DownloadService treats as no progress
        /// reporting.
        /// </summary>
        public DownloadFileWithProgressTask(OnlineVersionInfo versionInfo, DownloadFileType fileType, bool isDebug, Action successCallback = null, Action failureCallback = null, Action finallyCallback = null, bool quiet = false)
        {
            FileType = fileType;
            VersionInfo = versionInfo;
            CancellationTokenSource = new CancellationTokenSource();
            IsDebug = isDebug;
            SuccessCallback = successCallback;
            FailureCallback = failureCallback;
            FinallyCallback = finallyCallback;
            Quiet = quiet;
            if (!quiet)
            {
                ProgressDialog = DownloadProgressDialog.NewInstance(BasePage, fileType, CancellationTokenSource);
            }
        }

        private bool IsDebug { get; }

        private DownloadFileType FileType { get; }

        private CancellationTokenSource CancellationTokenSource { get; }

        private OnlineVersionInfo VersionInfo { get; }

        private DownloadProgressDialog ProgressDialog { get; }

        private Action SuccessCallback { get; }

        private Action FailureCallback { get; }

        private Action FinallyCallback { get; }

        private bool Quiet { get; }

        /// <summary>
        /// This is read on every access, so dialogs and paths use whichever page is current at that
        /// moment.
        /// </summary>
        private static BasePage BasePage => PlatformDependant.CurrentPage;

        /// <summary>
        /// The path is recomputed on each read. Run and the success dialog both read it, so they
        /// name the same file as long as the page's folders stay the same.
        /// </summary>
        private string DownloadedFilePath
        {
            get
            {
                switch (this.FileType)
                {
                    case DownloadFileType.TALRELIA:
                        return Path.Combine(BasePage.PlatformDependant.DownloadFileStorageFolderPath, VersionInfo.GetOutputFileName(FileType));
                    case DownloadFileType.LICENCIES_FILE:
                        return IsDebug ? DevFolderLicenciesFilePath : BasePage.FileTool.LicensedPlayersEditableFilePath;
                    default:
                        AssertTool.ShouldNotBeCalled();
                        return null;                   
                }
                
            }
        }

        /// <summary>
        /// A fixed absolute path that replaces the editable licence file path only when IsDebug is
        /// set.
        /// </summary>
        public static string DevFolderLicenciesFilePath => @"D:\Jalrebex\Documents\Dev\MAUI\TalreLia\TalreLia\Resources\Raw\files\licencies.db";

        private void OnPreExecute()
        {
            if (!Quiet)
            {
                BasePage.ShowDialog(ProgressDialog);
            }
        }

        /// <summary>
        /// FinallyCallback runs first whatever the outcome. Cancellation is checked before the
        /// error message, so a cancelled run shows the cancelled dialog even if a message is
        /// present. On success, SuccessCallback waits for the player to press the dialog button,
        /// while in quiet mode it runs at once.
        /// </summary>
        private void OnPostExecute(string errorMessage, bool hasBeenCancelled)
        {
            BaseAskDialog dialog;
            FinallyCallback?.Invoke();
            if (!Quiet)
            {
                ProgressDialog?.Dismiss(null);

                if (hasBeenCancelled)
                {
                    FailureCallback?.Invoke();
                    dialog = BaseOkDialog.NewInstance(BasePage, "Le téléchargement a été annulé.", "download_cancelled_dialog", true);
                }
                else if (errorMessage != null)
                {
                    FailureCallback?.Invoke();
                    string label = "Un problème est survenu lors du téléchargement du fichier. Erreur : " + errorMessage;
                    if (this.FileType == DownloadFileType.TALRELIA)
                    {
                        label += "\n\nSi le problème persiste, vous pouvez télécharger manuellement la nouvelle version de " + PlatformDependant.AppName + ".";
                    }
                    dialog = SimpleAskDialog.NewInstance(BasePage, label, "download_new_version_error_dialog", true);
                    // The negative button closes the dialog with no action. Only TALRELIA
                    // downloads get a second button, which opens the new version page.
                    dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, (this.FileType == DownloadFileType.TALRELIA) ? "Retour" : "OK", null, false);
                    if (this.FileType == DownloadFileType.TALRELIA)
                    {
                        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Télécharger", () =>
                        {
                            BasePage.PlatformDependant.OpenNewVersionPage(BasePage);
                        }, false);
                    }
                }
                else
                {
                    string label = (this.FileType == DownloadFileType.TALRELIA) ? "Cliquez sur \"Installer\" puis suivez les instructions.\n\nSi l'installation échoue, vous pouvez la lancer manuellement avec le fichier téléchargé : " + DownloadedFilePath : "La base de données des licencié(e)s a bien été mise à jour.";
                    dialog = BaseOkDialog.NewInstance(BasePage, label, "install_talrelia_update_dialog", false);
                    ((BaseOkDialog)dialog).SetOkRunnable(() =>
                    {
                        dialog.Dismiss(null);
                        if (this.FileType == DownloadFileType.TALRELIA)
                        {
                            BasePage.PlatformDependant.TryStartExecutable(DownloadedFilePath);
                            BasePage.CloseApp();
                            KillProcesses();
                        }
                        SuccessCallback?.Invoke();
                    }, (this.FileType == DownloadFileType.TALRELIA) ? "Installer" : "OK");
                }
                BasePage.ShowDialog(dialog);
            }
            else
            {
                // Quiet mode shows nothing. Errors are only logged, and a cancellation is reported
                // through FailureCallback alone.
                if (hasBeenCancelled || errorMessage != null)
                {
                    FailureCallback?.Invoke();
                    if (errorMessage != null)
                    {
                        Logger.Log(errorMessage);
                    }
                }
                else
                {
                    SuccessCallback?.Invoke();
                }
            }

        }

        /// <summary>
        /// Runs on Windows only. It ends every other process named TalreLia.WPF and then the
        /// current one, logging any exception instead of throwing it.
        /// </summary>
        private static void KillProcesses()
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }

            try
            {
                Process currentProcess = Process.GetCurrentProcess();
                Process[] processesWithSameName = Process.GetProcessesByName("TalreLia.WPF");
                foreach (Process process in processesWithSameName)
                {
                    if (currentProcess.Id != process.Id)
                    {
                        process.Kill();
                    }
                }
                currentProcess.Kill();
            }
            catch(Exception ex) 
            {
                Logger.Log(ex.ToString());
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await it or observe its exceptions. Any
        /// exception from Run becomes an error message with cancelled set to false, so
        /// OnPostExecute still runs.
        /// </summary>
        public async void DoInBackgroundAsync()
        {
            PlatformDependant.RunOnUiThread(OnPreExecute);
            Pair<string, bool> errorMessageAndCancelled;
            try
            {
                errorMessageAndCancelled = await Run();
            }
            catch (Exception ex)
            {
                errorMessageAndCancelled = new Pair<string, bool>(ex.ToString(), false);
            }

            PlatformDependant.RunOnUiThread(()=> OnPostExecute(errorMessageAndCancelled.first, errorMessageAndCancelled.second));
        }

        /// <summary>
        /// The licence file's folder is created first because DownloadService returns an error when
        /// the target folder is missing. The folder for TALRELIA downloads is not created here.
        /// </summary>
        private async System.Threading.Tasks.Task<Pair<string, bool>> Run()
        {
            if (this.FileType == DownloadFileType.LICENCIES_FILE)
            {
                FileTool.CreateDirectory(Path.GetDirectoryName(DownloadedFilePath));
            }
                
            return await DownloadService.DownloadFileAsync(
                VersionInfo.DownloadUrl, 
                DownloadedFilePath,
                VersionInfo.GetOutputFileName(FileType),
                VersionInfo.FileSize,
                ProgressDialog,
                CancellationTokenSource.Token
                );            
        }
    }

    
}
