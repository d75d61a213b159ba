/*
 * Mac implementation of PlatformDependant: device identity, version strings, window title, folder
 * opening and launching of helper apps. UniqueId is the hardware serial from MacIdHelper, computed
 * once and cached. CpuHash, VolumeHash, MachineGuid and the notification methods are not meant to
 * be called on this platform and go to AssertTool.ShouldNotBeCalled. Helper apps are started with
 * shell execute, and launch exceptions are logged and mapped to IxroNixProcessState values instead
 * of being thrown.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.Code;

public class MacOsDependant : PlatformDependant
{
    private const string HOTLINE_EXE_FILE_NAME = "Hotline.app.zip";

    /// <summary>
    /// Cache behind UniqueId; stays null until UniqueId is first read.
    /// </summary>
    private string MacStoredId { get; set; }

    public override string ContractedAppName => Options.ContractedAppName;

    public override string OnlineModeVersion => Options.BattleVersion;

    /// <summary>
    /// Falls back to an empty string when the bundle lacks the key, whereas AppVersionString below
    /// has no such fallback.
    /// </summary>
    public override string AppVersion => Foundation.NSBundle.MainBundle.InfoDictionary["CFBundleVersion"]?.ToString() ?? "";
    public override string AppVersionString => Foundation.NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"].ToString();
    /// <summary>
    /// For example, an OnlineModeVersion of "2" gives "-battle_2".
    /// </summary>
    private string BattleVersionStr => "-battle_" + OnlineModeVersion;

    public override int CpuHash
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return 0;
        }
    }

    public override int VolumeHash
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return 0;
        }
    }

    public override string MachineGuid
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return null;
        }
    }

    /// <summary>
    /// Because of ??=, the serial is read once per instance. GetMacId returns an empty string, not
    /// null, on failure, so an empty id is cached too and the lookup is not retried.
    /// </summary>
    public override string UniqueId => MacStoredId ??= ComputeMacId();

    private static string ComputeMacId()
    {
        return MacIdHelper.GetMacId();
    }

    public override string OsType => "macos";
    public override string OsTypeStr => "macOS";

    public override string DeviceType => "desktop";
    public override string DeviceName => Environment.MachineName;

    public override string DeviceModel => "PC Mac";

    /// <summary>
    /// A Downloads subfolder of the documents special folder.
    /// </summary>
    public override string DownloadFileStorageFolderPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Downloads");

    /// <summary>
    /// The offset is always 0, so this equals the shared LayoutTool position.
    /// </summary>
    public override double ResizeGripPosition()
    {
        return LayoutTool.ResizeGripPosition() + GetResizeGripPositionOffset();
    }

    public override double GetResizeGripPositionOffset()
    {
        return 0;
    }

    /// <summary>
    /// Runs open_command.sh from the app directory with the path as its single argument, blocks
    /// until the script exits, then logs whatever it wrote to standard error.
    /// </summary>
    private void OpenFileInFinder(string filePath)
    {
        var applicationProcess = new System.Diagnostics.Process();
        applicationProcess.StartInfo.UseShellExecute = false;
        applicationProcess.StartInfo.RedirectStandardOutput = false;
        applicationProcess.StartInfo.RedirectStandardError = false;
        applicationProcess.StartInfo.FileName = Path.Combine(BasePaths.AppDirectoryPath, "open_command.sh");
        applicationProcess.StartInfo.ArgumentList.Add(filePath);
        applicationProcess.StartInfo.RedirectStandardError = true;
        applicationProcess.Start();
        applicationProcess.WaitForExit();

        var stderr = applicationProcess.StandardError.ReadToEnd();
        Logger.Log(stderr);
    }

    /// <summary>
    /// The current process is included in the list, so a count above one means another copy with
    /// the same process name is running.
    /// </summary>
    public override bool IsSomeInstanceOpenYet()
    {
        var processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
        return System.Diagnostics.Process.GetProcessesByName(processName).Length > 1;
    }

    public override void DisplayNotification(string title, string subtitle, string text)
    {
        // Not supported
        AssertTool.ShouldNotBeCalled();
    }

    public override void HideNotification()
    {
        // Not supported
        AssertTool.ShouldNotBeCalled();
    }

    public override void UpdateWindowTitle(string title)
    {
        // App.Current is null before the application has launched; only the first window gets the
        // title.
        if (App.Current != null) // to avoid error when application is not already launched
        {
            var window = App.Current.Windows.FirstOrDefault();
            if (window != null)
                window.Title = title;
        }
    }
    public override void BringWindowToFront()
    {
        // Not supported on Mac
    }

    public override IxroNixProcessState TryRunIxroNixLauncher()
    {
        var pathInstall = BasePage.FileTool.GetIxroNix8RepInstall();
        // A null or empty install path is reported as not installed, and no launch is attempted.
        if (string.IsNullOrEmpty(pathInstall))
            return IxroNixProcessState.D8NotInstalled;

        var processInfo = new System.Diagnostics.ProcessStartInfo(Path.Combine(pathInstall, "Lanceur.app")) { UseShellExecute = true };
        try
        {
            System.Diagnostics.Process.Start(processInfo);
        }
        catch (Exception ex)
        {
            Logger.Log("D8 launcher problem: " + ex);
            return IxroNixProcessState.Problem;
        }

        return IxroNixProcessState.Success;
    }
    /// <summary>
    /// The bundled tool is tried first. Only Problem falls back to the copy under the IxroNix8
    /// install; UncompressWait and Success are returned unchanged.
    /// </summary>
    public override IxroNixProcessState TryRunTeamViewer()
    {
        var processState = TryRunEmbeddedTeamViewer();
        return processState == IxroNixProcessState.Problem ? TryRunD8TeamViewer() : processState;
    }

    private static IxroNixProcessState TryRunD8TeamViewer()
    {
        var pathInstall = BasePage.FileTool.GetIxroNix8RepInstall();
        if (string.IsNullOrEmpty(pathInstall))
        {
            Logger.Log("Ixronix TeamViewer problem");
            return IxroNixProcessState.Problem;
        }

        return StartTeamViewerProcess(Path.Combine(pathInstall, "Hotline.app"));
    }

    private IxroNixProcessState TryRunEmbeddedTeamViewer()
    {
        // The zipped app and its unpacked folder both live in the app directory. When the folder
        // is missing, the zip is opened for unpacking and UncompressWait is returned, so nothing
        // is launched on this call.
        var pkgPathFile = Path.Combine(BasePaths.AppDirectoryPath, HOTLINE_EXE_FILE_NAME);
        var targetInstallAppFolder = Path.Combine(BasePaths.AppDirectoryPath, "Hotline.app");
        if (!FileTool.DoesFolderExist(targetInstallAppFolder))
        {
            OpenFileInFinder(pkgPathFile);
            return IxroNixProcessState.UncompressWait;
        }

        return StartTeamViewerProcess(targetInstallAppFolder);
    }

    private static IxroNixProcessState StartTeamViewerProcess(string executablePath)
    {
        // Shared by the bundled and IxroNix8 copies: any exception from starting the app is logged
        // and becomes Problem.
        var processInfo = new System.Diagnostics.ProcessStartInfo(executablePath) { UseShellExecute = true };
        try
        {
            System.Diagnostics.Process.Start(processInfo);
        }
        catch (Exception ex)
        {
            Logger.Log("TeamViewer run problem: " + ex);
            return IxroNixProcessState.Problem;
        }

        return IxroNixProcessState.Success;
    }

    public override void OpenNewVersionPage(BasePage basePage)
    {
        var dialog = dialogs.SimpleAskDialog.NewInstanceCrossToQuit(basePage, "Mise à jour",
            "TalreLia //doit être fermé pour être mis à jour//.\n\n" +
            "En cliquant sur 'Mettre à jour', TalreLia sera fermé et la page de Téléchargement de la RenneTo sera ouverte.\n" +
            "Cliquez sur l'image 'TalreLia' afin de télécharger la nouvelle version, puis installez-là.", "talrelia_update_dialog", true);
        // The positive button opens the download page first and then closes the app.
        dialog.SetButton(dialogs.BaseAskDialog.ButtonType.POSITIVE, "Mettre à jour", () =>
        {
            OpenWebPage("https://www.renneto.example/logiciels.php");
            basePage.CloseApp();
        }, false);
        basePage.ShowDialog(dialog);
    }

    public override void AskRetrieveAndSendLogFile(BasePage basePage)
    {
        // A null result means the folder was opened; any other value is an error message shown in
        // a dialog.
        var result = RetrieveAndSendLogFile();
        if (result != null)
            basePage.ShowDialog(dialogs.BaseOkDialog.NewInstance(basePage, result, "open_log_folder_error_dialog", true));
    }

    protected override string RetrieveAndSendLogFile()
    {
        return OpenFolder(FileTool.GetLogFolderPathToOpen());
    }

    /// <summary>
    /// Returns null on success, or an error message when the folder does not exist. The folder is
    /// opened by running the system open command with the path as its argument.
    /// </summary>
    private static string OpenFolder(string folderPath)
    {
        const string errorMessageDirectoryDoesNotExist = "Le dossier n'existe pas.";
        string error = null;
        if (Directory.Exists(folderPath))
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { ArgumentList = { folderPath }, FileName = "open" });
        else
            error = errorMessageDirectoryDoesNotExist;
        return error;
    }
}
