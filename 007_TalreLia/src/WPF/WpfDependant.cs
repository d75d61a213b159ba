/*
 * Implements the Windows side of PlatformDependant. It covers device identity from a native
 * library and the registry, window handling, and launching external programs through hidden
 * cmd.exe processes that wait for exit and log standard error. Desktop shortcut setup is a chain
 * of background steps. TryCreateAppDataShortcut copies a PowerShell script and icon from the app
 * package. ScriptFileCopiedAction then fills the script's placeholders with the package name, app
 * id and app name and runs it to make a shortcut in the app data folder. That shortcut is copied
 * to the desktop once per app version. The Hotline executable is likewise copied from the package
 * in the background before it can be started.
 */
using System;
using CommunityToolkit.Maui.Core;
using TalreLia.Platforms.Windows.Code;
using Microsoft.UI.Windowing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Maui.Controls.PlatformConfiguration.WindowsSpecific;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.WPF.tools;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using WinRT;
using Process = System.Diagnostics.Process;
using AppWindow = Microsoft.UI.Windowing.AppWindow;
using Microsoft.Win32;
using SkiaSharp;
using Window = Microsoft.UI.Xaml.Window;
using TalreLia.dialogs;
using System.Diagnostics;

namespace TalreLia.WPF;

public abstract class WpfDependant : PlatformDependant
{
    /// <summary>
    /// File name of the packaged copy, looked up under the package's windows folder and then its
    /// root, and of the copy written to BasePaths.AppDirectoryPath.
    /// </summary>
    private const string HOTLINE_EXE_FILE_NAME = "Hotline.exe";
    /// <summary>
    /// Packaged script that is copied into FileTool.BaseAppDataSystemFolder, has its placeholders
    /// filled, and is run to create the app data shortcut.
    /// </summary>
    private const string POWERSHELL_SCRIPT_FILE_NAME = "create_app_data_shortcut.ps1";

    /// <summary>
    /// Native helpers from DeviceID.dll feed CpuHash and VolumeHash; the 16-bit CPU result widens
    /// to an int from 0 to 65535.
    /// </summary>
    [DllImport("DeviceID.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern ushort getCpuHash();
    
    [DllImport("DeviceID.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern uint getVolumeHash32();

    [DllImport("user32")]
    public static extern int SetForegroundWindow(IntPtr hwnd);

    /// <summary>
    /// With bInvert true this flashes the window once; BringWindowToFront and MakeWindowBlink both
    /// call it.
    /// </summary>
    [DllImport("user32")]
    public static extern int FlashWindow(IntPtr hwnd, bool bInvert);

    /// <summary>
    /// The unique id is the OldUniqueId string built from the two hardware hashes, not MachineGuid.
    /// </summary>
    public override string UniqueId => OldUniqueId;
    public override string OsType => "windows";
    public override string OsTypeStr => "Windows";
    public override string DeviceType => "desktop";
    public override int CpuHash => getCpuHash();

    public override int VolumeHash
    {
        get
        {
            // Splits the 32-bit native hash into halves and adds them, with the low 16 bits read
            // as signed and the high 16 bits as unsigned. For example, 0x0001FFFF gives -1 + 1 =
            // 0, and 0x00020003 gives 3 + 2 = 5, so the result lies between -32768 and 98302.
            ulong coded = getVolumeHash32();
            int result = (short) (coded & 0xffff);
            int result2 = (int) (coded >> 16);
            return result + result2;
        }
    }

    /// <summary>
    /// Decimal strings joined with no separator; for example, CpuHash 1234 and VolumeHash -5 give
    /// "1234-5".
    /// </summary>
    public string OldUniqueId => CpuHash + "" + VolumeHash;
    /// <summary>
    /// Read from HKLM through reg.exe; null when the query fails or its output cannot be parsed.
    /// </summary>
    public override string MachineGuid => WpfFileTool.GetMachineGuidValue();

    public override string DeviceName => Environment.MachineName;

    public override string DeviceModel => "PC Windows";

    public override double ResizeGripPosition()
    {
        // The shared layout grip position, shifted by this platform's offset of -1.
        return LayoutTool.ResizeGripPosition() + GetResizeGripPositionOffset();
    }

    public override double GetResizeGripPositionOffset()
    {
        return -1;
    }

    public override string DownloadFileStorageFolderPath
    {
        get
        {
            string path = null;
            try
            {
                // Registry.GetValue returns null when the Shell Folders key itself is missing, so
                // ToString throws and the exception is logged. A missing value yields the
                // empty-string default instead. Both cases leave path empty and fall through to
                // the fallback.
                path = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "{374DE290-123F-4565-9164-39C4925E467B}", string.Empty).ToString();
            }
            catch (Exception e)
            {
                Logger.Log(e + "");
            }

            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }

            // Fallback is a Downloads folder inside the parent of BaseAppParentFolder; for
            // example, C:\A\B gives C:\A\Downloads.
            return Path.Combine(Directory.GetParent(BaseAppParentFolder).FullName, "Downloads");
        }
    }
    
    public override void CloseApp()
    {
        // Base cleanup runs first because Kill ends the process at once and nothing after it runs.
        base.CloseApp();
        Process.GetCurrentProcess().Kill();
    }
    
    /// <summary>
    /// Scans every drive's "Program Files\WindowsApps" for the first folder whose name contains the
    /// TalreLia package name. Returns null if none is found. Enumeration order decides which folder
    /// wins when several versions are installed.
    /// </summary>
    public static string GetInstallFolder()
    {
        return GetInstallFolder(AppType.TALRELIA);
    }

    private static string GetInstallFolder(AppType appType)
    {
        foreach (var drive in DriveInfo.GetDrives())
        {
            string windowsAppFolder = Path.Combine(
                drive.Name,
                "Program Files",
                "WindowsApps"
            );

            if (FileTool.DoesFolderExist(windowsAppFolder))
            {
                foreach (var folder in Directory.GetDirectories(windowsAppFolder)
                             .ToList()
                             .Where(folderPath => new DirectoryInfo(folderPath).Name
                                 .Contains(AppTypeHelper.GetPackageNameFromApp(appType))))
                {
                    // The loop body returns immediately, so only the first match on the first
                    // drive that has one is used. The private overload lets
                    // AdjustPowershellScriptFile search for CurrentAppType.
                    return folder;
                }
            }
        }

        return null;
    }
    
    public override bool IsSomeInstanceOpenYet()
    {
        // The current process is in the list, so a count above one means another process with the
        // same name is running.
        return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1;
    }
    
    public override void UpdateWindowTitle(string title)
    {
        if (Microsoft.Maui.Controls.Application.Current != null)
        {
            // Only the first MAUI window is retitled; with no application or no window the call
            // does nothing.
            var window = Microsoft.Maui.Controls.Application.Current.Windows.FirstOrDefault();
            if (window != null)
            {
                window.Title = title;
            }
        }
    }
    
    public override void BringWindowToFront()
    {
        if (MauiProgram.MainWindow != null)
        {
            // Does nothing when MauiProgram.MainWindow is null; otherwise activates the window and
            // then flashes it.
            MauiProgram.MainWindow.Activate();
            FlashWindow(MauiProgram.MainWindow.WindowHandle, true);
        }
    }

    public override void InitCursorStyleUpdate(View separator)
    {
        // Handler is null until the view has a platform handler, in which case a null MAUI context
        // is passed.
        separator.SetCustomCursor(CursorIcon.Resize, separator.Handler?.MauiContext);
    }
    
    /// <summary>
    /// Returns D8NotInstalled when the IxroNix8 registry path is missing. Success only means no
    /// exception escaped, because TryStartExecutable logs its own failures and a missing
    /// Lanceur.exe is skipped silently.
    /// </summary>
    public override IxroNixProcessState TryRunIxroNixLauncher()
    {
        string d8Folder = BasePage.FileTool.GetIxroNix8RepInstall();
        if (string.IsNullOrEmpty(d8Folder))
        {
            return IxroNixProcessState.D8NotInstalled;
        }

        string d8LauncherFile = Path.Combine(d8Folder, "Lanceur.exe");
        
        try
        {
            // TryStartExecutable waits for the hidden cmd.exe to exit, so this call blocks the
            // caller until then.
            TryStartExecutable(d8LauncherFile);
        }
        catch (Exception e)
        {
            Logger.Log("D8 launcher problem: " + e);
            return IxroNixProcessState.Problem;
        }

        return IxroNixProcessState.Success;
    }
    
    /// <summary>
    /// Destination of the packaged Hotline copy; its existence decides whether the run method below
    /// can start anything.
    /// </summary>
    private static string HotlineExeFilePath => 
        Path.Combine(BasePaths.AppDirectoryPath, HOTLINE_EXE_FILE_NAME);
    
    public override void TryInitTeamViewer()
    {
        // Runs on a background task that is not awaited, so the caller returns at once.
        Task.Run(async () =>
        {
            var appWindowFolder = BasePaths.AppDirectoryPath;
            if (!FileTool.DoesFolderExist(appWindowFolder))
            {
                FileTool.CreateDirectory(appWindowFolder);
            }

            // An existing file is kept as is: the copy only happens when the file is absent, so it
            // is never refreshed from the package.
            if (!FileTool.DoesFileExist(HotlineExeFilePath))
            {
                Stream streamReader = null;
                
                try
                {
                    // The packaged file is looked for under windows\ first, then at the package
                    // root; if both fail, the error is logged and nothing is written.
                    streamReader = await FileSystem.OpenAppPackageFileAsync(Path.Combine("windows", HOTLINE_EXE_FILE_NAME));
                }
                catch (Exception)
                {
                    try
                    {
                        streamReader = await FileSystem.OpenAppPackageFileAsync(HOTLINE_EXE_FILE_NAME);
                    }
                    catch (Exception e)
                    {
                        Logger.Log("TryInitTeamViewer error 1: " + e);
                    }
                }

                if (streamReader != null)
                {
                    try
                    {
                        // FileMode.Create creates or truncates the target, and the using
                        // declaration disposes the output before the source stream is closed
                        // below.
                        await using var outputFileStream = new FileStream(HotlineExeFilePath, FileMode.Create);
                        await streamReader.CopyToAsync(outputFileStream);
                    }
                    catch (Exception e)
                    {
                        Logger.Log("TryInitTeamViewer error 2: " + e);
                    }
                    
                    streamReader.Close();
                }
            }
        });
    }
    
    public override IxroNixProcessState TryRunTeamViewer()
    {
        // Returns Problem while the background copy above has not produced the file yet.
        if (!FileTool.DoesFileExist(HotlineExeFilePath))
        {
            return IxroNixProcessState.Problem;
        }

        try
        {
            // TryStartExecutable catches and logs its own errors, so Success here means only that
            // no exception escaped.
            TryStartExecutable(HotlineExeFilePath);
        }
        catch (Exception e)
        {
            Logger.Log("TeamViewer problem: " + e);
            return IxroNixProcessState.Problem;
        }

        return IxroNixProcessState.Success;
    }
    
    public override void OpenNewVersionPage(BasePage basePage)
    {
        var dialog = SimpleAskDialog.NewInstanceCrossToQuit(basePage,
            "Mise à jour",
            "TalreLia //doit être fermé pour être mis à jour//.\n\nEn cliquant sur 'Mettre à jour', TalreLia sera fermé et la page de " +
            "Téléchargement de la RenneTo sera ouverte.\n" +
            "Cliquez sur l'image 'TalreLia' afin de télécharger la nouvelle version, puis installez-là.",
            "talrelia_update_dialog");
        
        // Only when the positive button is chosen is the web page opened, and then the app is
        // closed.
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Mettre à jour", () =>
        {
            OpenWebPage("https://www.softwarehub.example/logiciels.php");
            basePage.CloseApp();
        }, false);

        basePage.ShowDialog(dialog);
    }
    
    public override void MakeWindowBlink()
    {
        try
        {
            // Casts the first window's native view to MauiWinUIWindow to get its handle. With no
            // window, no handler or another view type, the exception is swallowed and nothing
            // flashes.
            FlashWindow(((MauiWinUIWindow) Microsoft.Maui.Controls.Application.Current.Windows[0].Handler.PlatformView).WindowHandle, true);
        }
        catch (Exception)
        {
        }
    }
    
    public override void AskRetrieveAndSendLogFile(BasePage basePage)
    {
        // A non-null result is an error message, for example when the log folder does not exist;
        // success shows nothing.
        var message = RetrieveAndSendLogFile();
        if (message != null)
        {
            basePage.ShowDialog(BaseOkDialog.NewInstance(basePage, message, "open_log_folder_error_dialog"));
        }
    }
    
    protected override string RetrieveAndSendLogFile()
    {
        // Opens the log folder in Explorer and passes on OpenFolder's result: null on success, an
        // error message when the folder is missing.
        string folderPath = FileTool.GetLogFolderPathToOpen();
        return OpenFolder(folderPath);
    }
    
    public override void TryCreateBaseAppDataSystemFolder()
    {
        if (!FileTool.DoesFolderExist(FileTool.BaseAppDataSystemFolder))
        {
            // The path is wrapped in quotes so spaces survive cmd.exe parsing.
            string cmd = "mkdir \"" + FileTool.BaseAppDataSystemFolder + "\"";
            Process process = new Process
            {
                StartInfo =
                {
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    FileName = "cmd.exe",
                    Arguments = "/c " + cmd
                }
            };
            process.Start();
            // Waits for cmd.exe to finish before reading standard error; only non-blank error
            // output is logged, and the exit code is not checked.
            process.WaitForExit();
            string error = process.StandardError.ReadToEnd();
            if (!string.IsNullOrWhiteSpace(error))
            {
                Logger.Log("TryCreateBaseAppDataSystemFolder error: " + error);
            }
        }
    }
    
    public override void TryStartExecutable(string filePath)
    {
        try
        {
            // A missing file is skipped without logging, and any exception is logged and not
            // rethrown, so callers never see a failure from here.
            if (FileTool.DoesFileExist(filePath))
            {
                Process process = new Process
                {
                    StartInfo =
                    {
                        CreateNoWindow = true,
                        RedirectStandardError = true,
                        FileName = "cmd.exe",
                        Arguments = "/c " + $"\"{filePath}\""
                    }
                };
                process.Start();
                process.WaitForExit();
                string error = process.StandardError.ReadToEnd();
                if (!string.IsNullOrWhiteSpace(error))
                {
                    Logger.Log("StartExecutable error: " + error);
                }
            }
        }
        catch (Exception exception)
        {
            Logger.Log("StartExecutable error: " + exception);
        }
    }
    
    private static string OpenFolder(string folderPath)
    {
        string error = null;
        if (Directory.Exists(folderPath))
        {
            // explorer.exe is started without waiting for it; error stays null here and is set
            // only when the folder is missing.
            Process.Start(new ProcessStartInfo 
            {
                Arguments = folderPath,
                FileName = "explorer.exe"
            });
        }
        else
        {
            error = "Le dossier n'existe pas.";
        }

        return error;
    }

    /// <summary>
    /// Names derive from AppName: an AppName of Foo gives Foo.ico and Foo.lnk. The icon, script and
    /// app data shortcut all live in FileTool.BaseAppDataSystemFolder, while the desktop copy goes
    /// to the user's Desktop.
    /// </summary>
    private string AppIconFileName => AppName + ".ico";
    private static string PowershellScriptFilePath => 
        Path.Combine(FileTool.BaseAppDataSystemFolder, POWERSHELL_SCRIPT_FILE_NAME);
    private string AppIconFilePath => 
        Path.Combine(FileTool.BaseAppDataSystemFolder, AppIconFileName);
    private string ShortcutFileName => AppName + ".lnk";
    private string AppDataShortcutFilePath => 
        Path.Combine(FileTool.BaseAppDataSystemFolder, ShortcutFileName);
    private string DesktopShortcutFilePath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), ShortcutFileName);
    
    private static bool HasDesktopShortcutBeenCreatedYet
    {
        // The preference key embeds AppVersion, so each new version starts with false and copies
        // the desktop shortcut once more.
        get => PreferencesHelper
            .GetBooleanFromPrefs($"has_desktop_shortcut_been_created_yet_{BasePage.PlatformDependant.AppVersion}");
        set => PreferencesHelper
            .StoreBooleanInPrefs($"has_desktop_shortcut_been_created_yet_{BasePage.PlatformDependant.AppVersion}", value);
    }

    public override void ForceCreateDesktopShortcut()
    {
        // Clearing the flag makes TryCreateDesktopShortcut copy again from the existing app data
        // shortcut. If that file is missing, the copy fails, is logged, and the flag stays false.
        HasDesktopShortcutBeenCreatedYet = false;
        TryCreateDesktopShortcut();
    }
    
    public override void TryCreateAppDataShortcut()
    {
        // Background task that is not awaited: it copies the script and icon, then hands off to
        // ScriptFileCopiedAction, which starts one more task.
        Task.Run(async () =>
        {
            // Ensures BasePaths.AppDirectoryPath exists; when it already existed, the previous
            // script in FileTool.BaseAppDataSystemFolder is deleted first.
            var appWindowFolder = BasePaths.AppDirectoryPath;
            if (!FileTool.DoesFolderExist(appWindowFolder))
            {
                FileTool.CreateDirectory(appWindowFolder);
            }
            else
            {
                FileTool.TryDeleteFile(PowershellScriptFilePath);
            }
            
            Stream scriptStreamReader = null;
            try
            {
                scriptStreamReader = await FileSystem.OpenAppPackageFileAsync(
                    Path.Combine("windows", POWERSHELL_SCRIPT_FILE_NAME));
            }
            catch (Exception)
            {
                try
                {
                    scriptStreamReader =
                        await FileSystem.OpenAppPackageFileAsync(POWERSHELL_SCRIPT_FILE_NAME);
                }
                catch (Exception e)
                {
                    Logger.Log("TryCreateAppDataShortcut Script error: " + e);
                }
            }

            // The script is rewritten on every call because FileMode.Create truncates. This
            // matters because AdjustPowershellScriptFile replaces its placeholders in place, and a
            // fresh copy restores them.
            if (scriptStreamReader != null)
            {
                var outputFileStream = new FileStream(PowershellScriptFilePath, FileMode.Create);
                try
                {
                    await scriptStreamReader.CopyToAsync(outputFileStream);
                    scriptStreamReader.Close();
                }
                finally
                {
                    await outputFileStream.DisposeAsync();
                }
            }
            
            // Unlike the script, the icon is copied only when absent and is never refreshed.
            if (!FileTool.DoesFileExist(AppIconFilePath))
            {
                Stream iconStreamReader = null;
                try
                {
                    iconStreamReader =
                        await FileSystem.OpenAppPackageFileAsync(Path.Combine("windows", AppIconFileName));
                }
                catch (Exception)
                {
                    try
                    {
                        iconStreamReader = 
                            await FileSystem.OpenAppPackageFileAsync(AppIconFileName);
                    }
                    catch (Exception e)
                    {
                        Logger.Log("TryCreateAppDataShortcut AppIcon error: " + e);
                    }
                }

                if (iconStreamReader != null)
                {
                    var outputFileStream = new FileStream(AppIconFilePath, FileMode.Create);
                    try
                    {
                        await iconStreamReader.CopyToAsync(outputFileStream);
                        iconStreamReader.Close();
                    }
                    finally
                    {
                        await outputFileStream.DisposeAsync();
                    }
                }
            }
            
            // Runs even when the script or icon could not be copied; each later step logs its own
            // failure.
            ScriptFileCopiedAction();
        });
    }
    
    private bool AdjustPowershellScriptFile()
    {
        // Both the install folder and the app id taken from its name must be non-blank; otherwise
        // the script is left untouched and false stops the chain.
        var installFolder = GetInstallFolder(CurrentAppType);
        if (!string.IsNullOrWhiteSpace(installFolder))
        {
            var appId = GetAppId(installFolder);
            if (!string.IsNullOrWhiteSpace(appId))
            {
                string contents = FileTool.ReadFile(PowershellScriptFilePath);
                // These are plain literals, not interpolation: every occurrence of the tokens
                // $appPackage, $appId and $appName in the script text is replaced. No token is a
                // prefix of another, so the order of replacements does not matter.
                contents = contents.Replace("$appPackage", AppTypeHelper.GetPackageNameFromApp(CurrentAppType));
                contents = contents.Replace("$appId", appId);
                contents = contents.Replace("$appName", AppName);
                FileTool.WriteIntoFile(PowershellScriptFilePath, contents, false);
                return true;
            }

            Logger.Log("AdjustPowershellScriptFile error: appId is invalid");
        }
        else
        {
            Logger.Log("AdjustPowershellScriptFile error: install folder should exist");
        }

        return false;
    }
    
    private static string GetAppId(string installFolderPath)
    {
        string[] split = new DirectoryInfo(installFolderPath).Name.Split("__");
        if (split.Length != 2)
        {
            return null;
        }

        return split[1];
    }

    private void TryCreateAppDataShortcutViaPowerShell()
    {
        try
        {
            // The old shortcut is deleted first; if it still exists afterwards, the script is not
            // run.
            FileTool.TryDeleteFile(AppDataShortcutFilePath);
            if (!FileTool.DoesFileExist(AppDataShortcutFilePath))
            {
                // ExecutionPolicy Bypass applies only to this one PowerShell invocation of the
                // copied script.
                string cmd = $"powershell -ExecutionPolicy Bypass -File \"{PowershellScriptFilePath}\"";
                Process process = new Process
                {
                    StartInfo =
                    {
                        CreateNoWindow = true,
                        RedirectStandardError = true,
                        FileName = "cmd.exe",
                        Arguments = "/c " + cmd
                    }
                };
                process.Start();
                process.WaitForExit();
                string error = process.StandardError.ReadToEnd();
                // Success is judged only by empty standard error; then the new app data shortcut
                // is copied to the desktop if that has not yet been done for this version.
                if (string.IsNullOrWhiteSpace(error))
                {
                    TryCreateDesktopShortcut();
                }
                else
                {
                    Logger.Log("TryCreateAppDataShortcutViaPowerShell error: " + error);
                }
            }
        }
        catch (Exception e)
        {
            Logger.Log("TryCreateAppDataShortcutViaPowerShell error: " + e);
        }
    }
    
    private void TryCreateDesktopShortcut()
    {
        if (!HasDesktopShortcutBeenCreatedYet)
        {
            // File.Copy without overwrite throws when the target exists, so an old desktop
            // shortcut is deleted first. The flag is set only after a successful copy.
            FileTool.TryDeleteFile(DesktopShortcutFilePath);
            
            try
            {
                File.Copy(AppDataShortcutFilePath, DesktopShortcutFilePath);
                HasDesktopShortcutBeenCreatedYet = true;
            }
            catch (Exception e)
            {
                Logger.Log("TryCreateDesktopShortcut error: " + e);
            }
        }
    }

    public override void DisplayNotification(string title, string subtitle, string text)
    {
        AssertTool.ShouldNotBeCalled();
    }

    public override void HideNotification()
    {
        AssertTool.ShouldNotBeCalled();
    }

    private void ScriptFileCopiedAction()
    {
        // The adjustment and PowerShell run happen on their own background task; any exception is
        // logged and ends the chain.
        Task.Run(() =>
        {
            try
            {
                if (AdjustPowershellScriptFile())
                {
                    TryCreateAppDataShortcutViaPowerShell();
                }
            }
            catch (Exception e)
            {
                Logger.Log("ScriptFileCopiedAction error: " + e);
            }
        });
    }

    public enum CursorIcon
    {
        Resize,
        Arrow
    }
}
