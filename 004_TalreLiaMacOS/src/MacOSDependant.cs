/*
 * Supplies the macOS implementation of PlatformDependant. It reads version strings from the
 * bundle's Info dictionary, builds folders under the user's home, reads a device id from the
 * hardware registry, and controls the window and cursor through AppKit. It also starts external
 * apps, folders and files through Process. Members that do not apply on desktop either do nothing
 * or call AssertTool and return a default. Window is read through the AppDelegate, and CurrentPage
 * through the Forms navigation stack.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using AppKit;
using TalreLia.connection;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Foundation;
using Xamarin.Forms;

namespace TalreLia.MacOS
{
	public class MacOSDependant : PlatformDependant
	{
		public override string ContractedAppName => Options.ContractedAppName;
		public override string OnlineModeVersion => Options.BattleVersion;

		public override string AppVersion
		{
			get
			{
				var value = NSBundle.MainBundle.InfoDictionary["CFBundleVersion"];
				// Returns an empty string when the bundle has no CFBundleVersion entry.
				return value?.ToString() ?? "";
			}
		}

		public override string AppVersionString =>
			(NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"]).ToString();

		private string BattleVersionStr => "-battle_" + OnlineModeVersion;

		/// <summary>
		/// Personal resolves to the user's home folder on macOS, so this is the Documents folder
		/// inside it.
		/// </summary>
		public override string BaseAppParentFolder => Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Documents");

		public override int CpuHash
		{
			get
			{
				// Not used on this platform, so callers get 0 after the AssertTool check.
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

		private string MacStoredId { get; set; }
		/// <summary>
		/// Computed once and cached. An empty result is non-null, so a failed lookup is cached too
		/// and ioreg is not run again.
		/// </summary>
		public override string UniqueId => MacStoredId ?? (MacStoredId = ComputeMacId());

		/// <summary>
		/// Runs ioreg -l and returns the serial from the first line mentioning
		/// IOPlatformSerialNumber. It returns an empty string when there is no output, anything on
		/// standard error, or no such line.
		/// </summary>
		private static string ComputeMacId()
		{
			// The command to run
			var startInfo = new ProcessStartInfo
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				FileName = "/usr/sbin/ioreg",
				Arguments = "-l"
			};

			// Create the process
			var process = new Process {StartInfo = startInfo};
			process.Start();

			// Read the output
			var output = process.StandardOutput.ReadToEnd();
			string error = process.StandardError.ReadToEnd();
			process.WaitForExit();

			if (!string.IsNullOrEmpty(output) && string.IsNullOrEmpty(error))
			{
				using (var readStream = new StringReader(output))
				{
					var line = readStream.ReadLine();
					while (line != null)
					{
						const string PREFIX = "IOPlatformSerialNumber";
						if (line.Contains(PREFIX))
						{
							// Splitting a line of the form "IOPlatformSerialNumber" = "value" on
							// quotes gives the prefix, the key, " = " and the value. For example,
							// the line | "IOPlatformSerialNumber" = "XYZ" yields "XYZ" at index 3.
							string[] rep = line.Split('\"');
							return rep[3];
						}

						line = readStream.ReadLine();
					}
				}
			}

			return "";
		}

		public override string OsType => "macos";
		public override string DeviceType => "desktop";
		public override string DeviceName => NSHost.Current.Name;
		public override string DeviceModel => "PC Mac";
		public override string StorePlatform => "";

		public override string DownloadFileStorageFolderPath => Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Downloads");

		public override BasePage CurrentPage
		{
			get
			{
				try
				{
					// The top of the navigation stack is the visible page. The result is null if
					// that page is not a BasePage, and any failure, such as no main page or an
					// empty stack, also yields null.
					return Application.Current.MainPage.Navigation
						.NavigationStack.Last() as BasePage;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		public override double ResizeGripPosition(BoardPage boardPage) =>
			LayoutTool.ResizeGripPosition(boardPage) + GetResizeGripPositionOffset;

		public override double GetResizeGripPositionOffset => 0;

		public override void CloseApp()
		{
			NSApplication.SharedApplication.Terminate(null);
		}

		public override string GetFileFullPath(string fileName)
		{
			return Path.Combine(NSBundle.MainBundle.BundlePath, "Contents/Resources/" + fileName);
		}

		public override string OpenFilePicker(string title, string initialFolder = null, params string[] extensions)
		{
			var panel = new NSOpenPanel {
				Title = "Importer",
				ShowsResizeIndicator = true,
				ShowsHiddenFiles = false,
				AllowsMultipleSelection = false,
				CanChooseDirectories = false,
				AllowedFileTypes = extensions
			};
			// RunModal returns 1 when the user confirms, and cancelling gives null.
			if (panel.RunModal() == 1)
				return panel.Url.Path;
			return null;
		}

		// https://forums.developer.apple.com/thread/35020
		private void OpenFileInFinder(string filePath)
		{
			// Runs the bundled open_command.sh script with the quoted path, and blocks until it
			// exits.
			var startInfo = new ProcessStartInfo
			{
				UseShellExecute = true,
				RedirectStandardOutput = false,
				RedirectStandardError = false,
				FileName = GetFileFullPath("open_command.sh"),
				Arguments = "\"" + filePath + "\""
			};

			// Create the process
			var process = new Process {StartInfo = startInfo};
			process.Start();
			process.WaitForExit();
		}

		public override string OpenFileSaver(string defaultFileName, string extension)
		{
			AssertTool.NotImplemented();
			return null;
		}

		public override bool IsSomeInstanceOpenYet()
		{
			var process = Process.GetCurrentProcess();
			// The current process is counted too, so more than one match means another instance is
			// running.
			return Process.GetProcessesByName(process.ProcessName).Length > 1;
		}

		public override void DisplayDelayedGameNotification(string subtitle, string text, DgNotificationType type,
			int? matchId = null)
		{
			AssertTool.ShouldNotBeCalled(); // On remplace par les DgPopins qu'on laisse jusqu'à l'action de l'utilisateur
		}

		public override void DisplayNotification(string title, string subtitle, string text)
		{
			AssertTool.ShouldNotBeCalled(); // On ne se sert pas des notifications sur desktop
		}

		public override void HideNotification(bool yourTurn)
		{
			AssertTool.ShouldNotBeCalled(); // On ne se sert pas des notifications sur desktop
		}

		/// <summary>
		/// Assumes the application delegate is the AppDelegate set in Main, whose MainWindow is the
		/// CustomNSWindow.
		/// </summary>
		public virtual NSWindow Window => ((AppDelegate) NSApplication.SharedApplication.Delegate).MainWindow;

		public override void UpdateWindowTitle(string title)
		{
			if (Window != null)
				Window.Title = title;
		}

		public override void BringWindowToFront()
		{
			NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
		}

		public override void UpdateCursorStyle(bool resizeStyle)
		{
			if (resizeStyle)
				NSCursor.ResizeLeftRightCursor.Set();
			else
				NSCursor.ArrowCursor.Set();
		}

		public override void InitResizeRightPanelFeature()
		{
		} // Fonctionne nativement sur desktop

		public override void ClearResizeRightPanelFeature()
		{
		} // Fonctionne nativement sur desktop

		public override IxroNixProcessState TryRunIxroNixLauncher()
		{
			// An empty install folder means not installed. Otherwise Lanceur.app inside it is
			// started, and a start failure is logged and reported as RunError.
			string ixronixRep = BasePage.FileTool.GetIxroNix8RepInstall();
			if (string.IsNullOrEmpty(ixronixRep))
				return IxroNixProcessState.NotInstalled;
			string fullPath = Path.Combine(ixronixRep, "Lanceur.app");
			var info = new ProcessStartInfo(fullPath);
			try
			{
				Process.Start(info);
			}
			catch (Exception e)
			{
				Logger.Log("D8 launcher problem: " + e);
				return IxroNixProcessState.RunError;
			}

			return IxroNixProcessState.Success;
		}

		public override IxroNixProcessState TryRunTeamViewer()
		{
			// The bundled copy is tried first. Only RunError falls back to the copy in the IxroNix
			// install folder, and InstallRequired is returned to the caller unchanged.
			IxroNixProcessState state = TryRunEmbeddedTeamViewer();
			if (state == IxroNixProcessState.RunError)
				return TryRunD8TeamViewer();
			return state;
		}

		private IxroNixProcessState TryRunEmbeddedTeamViewer()
		{
			string packageZipName = GetFileFullPath(Path.Combine("hotline", ".Hotline.app.zip"));
			string executablePath = GetFileFullPath(Path.Combine("hotline", "Hotline.app"));
			// If the unpacked app is missing, the zip is handed to the open script and the caller
			// is told an install is required, without starting anything.
			if (!FileTool.DoesFolderExist(executablePath))
			{
				OpenFileInFinder(packageZipName);
				return IxroNixProcessState.InstallRequired;
			}

			return StartTeamViewerProcess(executablePath);
		}

		private static IxroNixProcessState TryRunD8TeamViewer()
		{
			string ixronixRep = BasePage.FileTool.GetIxroNix8RepInstall();
			// Without an install folder there is no fallback copy, so RunError is returned.
			if (string.IsNullOrEmpty(ixronixRep))
			{
				Logger.Log("Ixronix TeamViewer problem");
				return IxroNixProcessState.RunError;
			}

			string exePath = Path.Combine(ixronixRep, "Hotline.app");
			return StartTeamViewerProcess(exePath);
		}

		private static IxroNixProcessState StartTeamViewerProcess(string executablePath)
		{
			var info = new ProcessStartInfo(executablePath);
			try
			{
				Process.Start(info);
			}
			catch (Exception e)
			{
				Logger.Log("TeamViewer run problem: " + e);
				return IxroNixProcessState.RunError;
			}
			return IxroNixProcessState.Success;
		}

		public override void OpenNewVersionPage()
		{
			// Captured when the dialog is built, and reused by the button callback to close the
			// app.
			BasePage basePage = BasePage.PlatformDependant.CurrentPage;
			BaseDialog dialog = BaseAskDialog.NewInstanceCrossToQuit("Mise à jour",
				AppName + " //doit être fermé pour être mis à jour//." +
				"\n\nEn cliquant sur 'Mettre à jour', " + AppName + " sera fermé et la page de Téléchargement" +
				" de la RenneTo sera ouverte.\n" +
				"Cliquez sur l'image '" + AppName + "' afin " + "de télécharger la nouvelle version, puis installez-là.",
				AppName.ToLower() + "_update_dialog", true);
			((BaseAskDialog) dialog).SetButton(BaseAskDialog.ButtonType.Action, "Mettre à jour", () =>
			{
				OpenWebPage("https://www.renneto.example/logiciels.php");
				basePage.CloseApp();
			});
			basePage.ShowDialog(dialog);
		}

		public override void OpenWebPage(string url)
		{
			Device.OpenUri(new Uri(url));
		}

		public override void SetShadow(BindableObject bindableObject, bool inverseHorizontal = false, int offset = 5, int radius = 16)
		{
		}

		public override void RemoveShadow(BindableObject bindableObject)
		{
		}

		public override void AskRetrieveAndSendLogFile(BasePage basePage)
		{
			// Nothing is sent on macOS. RetrieveAndSendLogFile only opens the log folder and
			// returns null on success, or an error message that is shown in a dialog.
			string error = RetrieveAndSendLogFile();
			if (error != null)
				// Erreur sinon dossier log ouvert
				basePage.ShowDialog(BaseOkDialog.NewInstance(error, "open_log_folder_error_dialog", true));
		}

		protected override string RetrieveAndSendLogFile()
		{
			return OpenFolder(Paths.LogDirectoryPath);
		}

		private static string OpenFolder(string folderPath)
		{
			string error = null;
			// The folder is opened with the system open command and a quoted path. A missing
			// folder is reported as a message and no process is started.
			if (Directory.Exists(folderPath)) {
				var info = new ProcessStartInfo {
					Arguments = "\"" + folderPath + "\"",
					FileName = "open"
				};
				Process.Start(info);
			}
			else {
				error = "Le dossier n'existe pas.";
			}
			return error;
		}

		/// <summary>
		/// One TalreLiaPaths instance is created with this object and reused.
		/// </summary>
		public override BasePaths Paths { get; } = new TalreLiaPaths();
	}
}
