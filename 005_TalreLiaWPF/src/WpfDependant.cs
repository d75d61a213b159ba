/*
 * Implements the Windows desktop side of PlatformDependant. Device identity comes from two hashes
 * exported by DeviceID.dll plus a machine GUID. Folders come from OS special folders and the
 * registry. WPF and Win32 dialogs handle file choice. External executables and Explorer are
 * started through Process. Window operations act on Application.Current.MainWindow and skip when
 * it is null, and several failures are logged through Logger rather than thrown. Shadows are
 * ignored, and the notification members are not expected to run here.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using TalreLia.connection;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.WPF.tools;
using TalreLia.WPF.utils;
using Microsoft.Win32;
using Xamarin.Forms;
using Application = System.Windows.Application;

namespace TalreLia.WPF
{
    public abstract class WpfDependant : PlatformDependant
    {
        public override string BaseAppParentFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// Separators are 5 units high on Windows 8 or later and hidden otherwise.
        /// </summary>
        public override int ListViewSeparatorHeight => (IsAtLeastWindows8) ? 5 : 0;

        public override string UniqueId => OldUniqueId;

        [DllImport("DeviceID.dll", EntryPoint = "getCpuHash", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getCpuHash();

        [DllImport("DeviceID.dll", EntryPoint = "getVolumeHash", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getVolumeHash();

        /// <summary>
        /// Compares the version reported by Environment.OSVersion. For example, 6.1 gives false,
        /// while 6.2 and 10.0 give true.
        /// </summary>
        private static bool IsAtLeastWindows8
        {
            get
            {
                Version version = Environment.OSVersion.Version;
                return version.Major > 6 || (version.Major == 6 && version.Minor > 1);
            }
        }

        public override string OsType => "windows";

        public override string OsTypeStr => "Windows";

        public override string DeviceType => "desktop";

        /// <summary>
        /// Each read calls into the native DLL again, and the value is not cached.
        /// </summary>
        public override int CpuHash => getCpuHash();

        public override int VolumeHash => getVolumeHash();

        /// <summary>
        /// Joins the two ints as text without a separator, so CpuHash 123 and VolumeHash -45 give
        /// "123-45". UniqueId returns this string.
        /// </summary>
        public string OldUniqueId => CpuHash + "" + VolumeHash;

        public override string MachineGuid => WpfFileTool.GetMachineGuidValue();
        public override string DeviceName => Environment.MachineName;
        public override string DeviceModel => "PC Windows";
        public override string StorePlatform => "";

        /// <summary>
        /// Adds a platform offset to the shared layout position. The offset is 6 when the window is
        /// maximized and 1 otherwise.
        /// </summary>
        public override double ResizeGripPosition(BoardPage boardPage)
        {
            return LayoutTool.ResizeGripPosition(boardPage) + GetResizeGripPositionOffset;
        }

        public override double GetResizeGripPositionOffset => BasePage.ScreenTool.IsWindowMaximized ? 6 : 1;

        public override string DownloadFileStorageFolderPath
        {
            get
            {
                string downloadsGuid = "{374DE290-123F-4565-9164-39C4925E467B}";
                string downloadFolder = null;
                try
                {
                    downloadFolder = Registry
                        .GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", downloadsGuid, string.Empty).ToString();
                }
                catch (Exception e)
                {
                    Logger.Log(e.ToString());
                }
                if (!string.IsNullOrEmpty(downloadFolder))
                {
                    return downloadFolder;
                }
                string downloadPath = Path.Combine(Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.Personal)).FullName, "Downloads");
                return downloadPath;
            }
        }

        public override void CloseApp()
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Resolves fileName against the folder holding the executing assembly, not the current
        /// working directory.
        /// </summary>
        public override string GetFileFullPath(string fileName)
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);
        }

        /// <summary>
        /// Builds one filter entry per extension and ends with an "All files" entry. For example,
        /// "pdf" becomes "Pdf files (*.pdf)|*.pdf|". Each extension must have at least one
        /// character because ext[0] is read. Returns the chosen path, or null when the dialog is
        /// cancelled.
        /// </summary>
        public override string OpenFilePicker(string title, string initialFolder = null, params string[] extensions)
        {
            string format = "";
            string[] extensionArr = extensions;
            foreach (string ext in extensionArr)
            {
                string tab = char.ToUpper(ext[0]) + ext.Substring(1).ToLower();
                format = format + tab + " files (*." + ext + ")|*." + ext + "|";
            }
            var openFileDialog = new OpenFileDialog
            {
                Title = title,
                Filter = format + "All files (*.*)|*.*",
                InitialDirectory = initialFolder
            };
            if (openFileDialog.ShowDialog() == true)
            {
                return openFileDialog.FileName;
            }
            return null;
        }

        /// <summary>
        /// AddExtension is false, so the path comes back exactly as typed, with no extension
        /// appended. Returns null on cancel.
        /// </summary>
        public override string OpenFileSaver(string defaultFileName, string extension)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = "Générer",
                Filter = extension + " files (*." + extension + ")|*." + extension,
                AddExtension = false,
                FileName = defaultFileName,
            };
            if (saveFileDialog.ShowDialog() == true)
            {
                return saveFileDialog.FileName;
            }
            return null;
        }

        /// <summary>
        /// The current process is counted too, so a count above 1 means another process with the
        /// same name is running.
        /// </summary>
        public override bool IsSomeInstanceOpenYet()
        {
            return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1;
        }

        public override void UpdateWindowTitle(string title)
        {
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Title = title;
            }
        }

        /// <summary>
        /// Returns false when the Release value could not be read. Otherwise the value is parsed as
        /// an int, and anything below 461808 requests an update.
        /// </summary>
        public override bool NeedsNetFrameworkVersionUpdate()
        {
            string registryValue = GetNetFrameworkRegistryValue();
            return registryValue != null && int.Parse(registryValue) < 461808;
        }

        /// <summary>
        /// Restores the window only when it is minimized. It does not activate or reorder the
        /// window.
        /// </summary>
        public override void BringWindowToFront()
        {
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                Application.Current.MainWindow.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// With resizeStyle true, loads the .cur file from the executable's folder and forces it
        /// over all elements. With false, the override is cleared and normal cursors return. If
        /// loading fails, the error is logged and the previous override stays.
        /// </summary>
        public override void UpdateCursorStyle(bool resizeStyle)
        {
            try
            {
                Cursor cursor = null;
                if (resizeStyle)
                {
                    cursor = new Cursor(new FileStream(DependencyService.Get<PlatformDependant>().GetFileFullPath("images/resize_cursor.cur"),
                        FileMode.Open, FileAccess.Read));
                }
                Mouse.OverrideCursor = cursor;
            }
            catch (Exception e)
            {
                Logger.Log(e.ToString());
            }
        }

        /// <summary>
        /// Must be paired with ClearResizeRightPanelFeature. Each Init call adds one more
        /// subscription of the same static handlers, and each Clear call removes one.
        /// </summary>
        public override void InitResizeRightPanelFeature()
        {
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.MouseMove += WpfMouseMoveHandler.OnMouseMove;
                Application.Current.MainWindow.PreviewMouseLeftButtonDown += WpfMouseMoveHandler.OnMouseClickDown;
                Application.Current.MainWindow.PreviewMouseLeftButtonUp += WpfMouseMoveHandler.OnMouseClickUp;
            }
        }

        public override void ClearResizeRightPanelFeature()
        {
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.MouseMove -= WpfMouseMoveHandler.OnMouseMove;
                Application.Current.MainWindow.PreviewMouseLeftButtonDown -= WpfMouseMoveHandler.OnMouseClickDown;
                Application.Current.MainWindow.PreviewMouseLeftButtonUp -= WpfMouseMoveHandler.OnMouseClickUp;
            }
        }

        /// <summary>
        /// Returns NotInstalled when the install folder lookup yields nothing. It returns Problem
        /// if starting Lanceur.exe throws, and Launched otherwise.
        /// </summary>
        public override PlatformDependant.IxroNixProcessState TryRunIxroNixLauncher()
        {
            string test = BasePage.FileTool.GetIxroNix8RepInstall();
            if (string.IsNullOrEmpty(test))
            {
                return IxroNixProcessState.NotInstalled;
            }
            ProcessStartInfo processStartInfo = new ProcessStartInfo(Path.Combine(test, "Lanceur.exe"));
            try
            {
                Process.Start(processStartInfo);
            }
            catch (Exception e)
            {
                Logger.Log("D8 launcher problem: " + e);
                return IxroNixProcessState.Problem;
            }
            return IxroNixProcessState.Launched;
        }

        /// <summary>
        /// Unlike the launcher, a missing application folder is reported as Problem rather than
        /// NotInstalled. Otherwise it starts components\Hotline.exe.
        /// </summary>
        public override PlatformDependant.IxroNixProcessState TryRunTeamViewer()
        {
            string appPath = BasePage.FileTool.GetAppRepInstall();
            if (string.IsNullOrEmpty(appPath))
            {
                return IxroNixProcessState.Problem;
            }
            ProcessStartInfo processStartInfo = new ProcessStartInfo(Path.Combine(appPath, "components", "Hotline.exe"));
            try
            {
                Process.Start(processStartInfo);
            }
            catch (Exception e)
            {
                Logger.Log("TeamViewer problem: " + e);
                return IxroNixProcessState.Problem;
            }
            return IxroNixProcessState.Launched;
        }

        // .NET Framework versions are defined here:
        // https://learn.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed#code-try-5
        // AKA 4.7.2 otherwise
        private static string GetNetFrameworkRegistryValue()
        {
            // Picks the 64-bit registry view on a 64-bit OS, so a 32-bit process reads the native
            // key instead of the redirected one.
            var subKey = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            string release = null;
            using (RegistryKey baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, subKey))
            {
                try
                {
                    using (RegistryKey ndpKey = baseRegistryKey.OpenSubKey($@"Software\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full"))
                    {
                        // If the subkey is absent, OpenSubKey returns null and the resulting
                        // exception is logged. The method then returns null.
                        release = ndpKey.GetValue("Release").ToString();
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(e.ToString());
                }
            }
            return release;
        }

        /// <summary>
        /// Captures the current page before the dialog opens, so the button callback acts on that
        /// same page. Confirming opens the download page first and then closes the app, so the
        /// browser is launched before shutdown.
        /// </summary>
        public override void OpenNewVersionPage()
        {
            BasePage currentPage = BasePage.PlatformDependant.CurrentPage;
            BaseAskDialog dialog = BaseAskDialog.NewInstanceCrossToQuit("Mise à jour",
                AppName + " //doit être fermé pour être mis à jour//.\n\nEn cliquant sur 'Mettre à jour', " + AppName
                + " sera fermé et la page de Téléchargement de la RenneTo sera ouverte.\nCliquez sur l'image '" + AppName
                + "' afin de télécharger la nouvelle version, puis installez-là.",
                AppName.ToLower() + "_update_dialog", true);
            dialog.SetButton(BaseAskDialog.ButtonType.Positive, "Mettre à jour", () =>
            {
                OpenWebPage("https://www.renneto.example/logiciels.php");
                currentPage.CloseApp();
            }, false);
            currentPage.ShowDialog(dialog);
        }

        public override void OpenWebPage(string url)
        {
            Device.OpenUri(new Uri(url));
        }

        /// <summary>
        /// Uses the HWND of the main window. With bInvert true, FlashWindow toggles the caption and
        /// taskbar highlight once.
        /// </summary>
        public override void MakeWindowBlink()
        {
            if (Application.Current.MainWindow != null)
            {
                System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow);
                FlashWindow(wih.Handle, true);
            }
        }

        [DllImport("user32")] public static extern int FlashWindow(IntPtr hwnd, bool bInvert);

        /// <summary>
        /// Prefixes the base file path with the relative "sounds" folder.
        /// </summary>
        protected override string GetSoundFilePath(string fileName)
        {
            return @"sounds\" + base.GetSoundFilePath(fileName);
        }

        /// <summary>
        /// No-op on this platform: no shadow is drawn, and RemoveShadow likewise does nothing.
        /// </summary>
        public override void SetShadow(BindableObject bindableObject, bool inverseHorizontal = false, int offset = 5, int radius = 16)
        {
        }

        public override void RemoveShadow(BindableObject bindableObject)
        {
        }

        /// <summary>
        /// A null result means the folder was opened. Any other result is an error message shown in
        /// an OK dialog.
        /// </summary>
        public override void AskRetrieveAndSendLogFile(BasePage basePage)
        {
            string result = RetrieveAndSendLogFile();
            if (result != null)
            {
                basePage.ShowDialog(BaseOkDialog.NewInstance(result, "open_log_folder_error_dialog", true));
            }
        }

        protected override string RetrieveAndSendLogFile()
        {
            return OpenFolder(Paths.LogDirectoryPath);
        }

        /// <summary>
        /// Opens the folder in Explorer, quoting the path so that spaces survive as one argument.
        /// Returns null on success, or a French "folder does not exist" message when the directory
        /// is missing.
        /// </summary>
        private static string OpenFolder(string folderPath)
        {
            string result = null;
            if (Directory.Exists(folderPath))
            {
                var startInfo = new ProcessStartInfo
                {
                    Arguments = "\"" + folderPath + "\"",
                    FileName = "explorer.exe"
                };
                Process.Start(startInfo);
            }
            else
            {
                result = "Le dossier n'existe pas.";
            }
            return result;
        }

        /// <summary>
        /// The three notification members route to AssertTool.ShouldNotBeCalled and display
        /// nothing.
        /// </summary>
        public override void DisplayNotification(string title, string subtitle, string text)
        {
            AssertTool.ShouldNotBeCalled();
        }

        public override void DisplayDelayedGameNotification(string subtitle, string text, DgNotificationType type, int? matchId = null)
        {
            AssertTool.ShouldNotBeCalled();
        }

        public override void HideNotification(bool yourTurn)
        {
            AssertTool.ShouldNotBeCalled();
        }
    }
}
