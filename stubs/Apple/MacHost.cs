// The host's part of the Apple platform that these machines cannot have, for UIApplication.Main:
// a main loop running dispatched work on one thread (MAUI's dispatcher, MainThread and the
// synchronization context all post to it), the device services MAUI's Essentials take from the
// platform (device, display, files, preferences, network, app info, text to speech: a silent
// voice), and the opening of the app's window. No native view is made: each page shown is
// printed as one line "page: <type> \"<title>\"". Application.Quit (or Ctrl+C) stops the loop.
// MacHost.StartInBackground gives code run without UIApplication.Main (tests) the same services.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.Json;
using Foundation;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace UIKit
{
	public static class MacHost
	{
		private static readonly object StartLock = new();

		private static MainLoop Loop { get; set; }

		/// <summary>
		/// For code run without UIApplication.Main (tests): installs the platform services and
		/// runs the main loop on a background thread. Does nothing once the host runs.
		/// </summary>
		public static void StartInBackground()
		{
			lock (StartLock)
			{
				if (Loop != null)
					return;
				Loop = new MainLoop();
				InstallPlatformServices(Loop);
				using var started = new ManualResetEventSlim();
				new Thread(Loop.Run) { IsBackground = true, Name = "Main loop" }.Start();
				Loop.Dispatch(started.Set);
				started.Wait();
			}
		}

		internal static void Run(Func<MauiUIApplicationDelegate> createDelegate, UIApplication application)
		{
			lock (StartLock)
			{
				Loop = new MainLoop();
				InstallPlatformServices(Loop);
			}

			Console.CancelKeyPress += (_, e) =>
			{
				e.Cancel = true;
				Loop.Stop();
			};
			Loop.Dispatch(() =>
			{
				if (!createDelegate().FinishedLaunching(application, null))
					Loop.Stop();
			});
			Loop.Run();
		}

		/// <summary>
		/// Creates the application's window and shows its page, as the platform does once the app
		/// has launched.
		/// </summary>
		internal static void OpenWindow(IApplication mauiApplication, IMauiContext mauiContext)
		{
			if (mauiApplication is Microsoft.Maui.Controls.Application application)
			{
				application.PageAppearing += (_, page) => Console.WriteLine("page: " + page.GetType().Name + " \"" + page.Title + "\"");
				// A new window opens at the Mac's default size, before its page appears.
				application.ChildAdded += (_, e) => { if (e.Element is Microsoft.Maui.Controls.Window sizedWindow) (sizedWindow.Width, sizedWindow.Height) = (1200, 800); };
				if (application.Handler == null)
					application.Handler = new PlatformHost(Loop, mauiContext);
			}

			var window = mauiApplication.CreateWindow(new ActivationState(mauiContext));
			if (window is Microsoft.Maui.Controls.Window controlsWindow && controlsWindow.Handler == null)
				controlsWindow.Handler = new PlatformHost(Loop, mauiContext);
			window.Created();
			window.Activated();
			if ((window as Microsoft.Maui.Controls.Window)?.Page is Shell shell)
			{
				CreateShellContent(shell);
				shell.Navigated += (_, _) =>
				{
					CreateShellContent(shell);
					shell.CurrentPage?.SendAppearing();
				};
			}

			(window as Microsoft.Maui.Controls.Window)?.Page?.SendAppearing();
		}

		/// <summary>
		/// A shell's pages are made when shown, as the platform's shell view does.
		/// </summary>
		private static void CreateShellContent(Shell shell)
		{
			if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content && content.Page == null)
				content.GetOrCreateContent();
		}

		private static void InstallPlatformServices(MainLoop loop)
		{
			MacSystem.Install();
			// A Mac user always has these folders.
			foreach (var folder in new[] { Environment.SpecialFolder.MyDocuments, Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolder.ApplicationData })
				Directory.CreateDirectory(Environment.GetFolderPath(folder, Environment.SpecialFolderOption.DoNotVerify));
			// and the preferences folder of their Library (where the token's file is written).
			Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify), "Library", "Preferences"));
			DispatcherProvider.SetCurrent(new LoopDispatcherProvider(loop));
			SetPlatformImplementation(typeof(MainThread), "SetCustomImplementation",
				new Func<bool>(() => loop.IsLoopThread), new Action<Action>(action => loop.Dispatch(action)));
			SetPlatformImplementation(typeof(DeviceInfo), "SetCurrent", new MacDeviceInfo());
			SetPlatformImplementation(typeof(DeviceDisplay), "SetCurrent", new MacDeviceDisplay());
			SetPlatformImplementation(typeof(FileSystem), "SetCurrent", new MacFileSystem());
			SetPlatformImplementation(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(MacFileSystem.AppDataFolder, "preferences.json")));
			SetPlatformImplementation(typeof(Connectivity), "SetCurrent", new MacConnectivity());
			SetPlatformImplementation(typeof(AppInfo), "SetCurrent", new MacAppInfo());
			SetPlatformImplementation(typeof(TextToSpeech), "SetDefault", new SilentTextToSpeech());
			SetPlatformImplementation(typeof(Browser), "SetDefault", new MacBrowser());
			SetPlatformImplementation(typeof(Microsoft.Maui.ApplicationModel.Communication.Email), "SetDefault", new MacEmail());
			SetPlatformImplementation(typeof(Launcher), "SetDefault", new MacLauncher());
		}

		/// <summary>
		/// MAUI's Essentials take their platform implementation through an internal setter, which
		/// each platform's own build calls.
		/// </summary>
		private static void SetPlatformImplementation(Type essentialsType, string setterName, params object[] arguments)
		{
			essentialsType.GetMethod(setterName, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, arguments);
		}
	}

	/// <summary>
	/// Runs queued work in order on the thread that called Run, until Stop.
	/// </summary>
	internal sealed class MainLoop
	{
		private readonly BlockingCollection<Action> queue = new();
		private Thread loopThread;

		internal bool IsLoopThread => Thread.CurrentThread == loopThread;

		internal bool Dispatch(Action action)
		{
			if (queue.IsAddingCompleted)
				return false;
			try
			{
				queue.Add(action);
				return true;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}

		internal void Stop() => queue.CompleteAdding();

		internal void Run()
		{
			loopThread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(new LoopSynchronizationContext(this));
			foreach (var action in queue.GetConsumingEnumerable())
				action();
		}
	}

	internal sealed class LoopSynchronizationContext(MainLoop loop) : SynchronizationContext
	{
		public override void Post(SendOrPostCallback callback, object state) => loop.Dispatch(() => callback(state));

		public override void Send(SendOrPostCallback callback, object state)
		{
			if (loop.IsLoopThread)
				callback(state);
			else
				using (var done = new ManualResetEventSlim())
				{
					loop.Dispatch(() =>
					{
						try { callback(state); }
						finally { done.Set(); }
					});
					done.Wait();
				}
		}

		public override SynchronizationContext CreateCopy() => this;
	}

	internal sealed class LoopDispatcherProvider(MainLoop loop) : IDispatcherProvider
	{
		private readonly LoopDispatcher dispatcher = new(loop);

		public IDispatcher GetForCurrentThread() => dispatcher;
	}

	internal sealed class LoopDispatcher(MainLoop loop) : IDispatcher
	{
		public bool IsDispatchRequired => !loop.IsLoopThread;

		public bool Dispatch(Action action) => loop.Dispatch(action);

		public bool DispatchDelayed(TimeSpan delay, Action action)
		{
			var timer = new LoopTimer(loop) { Interval = delay, IsRepeating = false };
			timer.Tick += (_, _) => action();
			timer.Start();
			return true;
		}

		public IDispatcherTimer CreateTimer() => new LoopTimer(loop);
	}

	internal sealed class LoopTimer(MainLoop loop) : IDispatcherTimer
	{
		private Timer timer;

		public TimeSpan Interval { get; set; }

		public bool IsRepeating { get; set; } = true;

		public bool IsRunning => timer != null;

		public event EventHandler Tick;

		public void Start()
		{
			Stop();
			var period = IsRepeating ? Interval : Timeout.InfiniteTimeSpan;
			timer = new Timer(_ => loop.Dispatch(() =>
			{
				if (!IsRepeating)
					Stop();
				Tick?.Invoke(this, EventArgs.Empty);
			}), null, Interval, period);
		}

		public void Stop()
		{
			timer?.Dispose();
			timer = null;
		}
	}

	/// <summary>
	/// The platform side of the application and of its window: it gives them the app's services
	/// (MauiContext) and quitting the application stops the loop; nothing is native, so the other
	/// commands change nothing more.
	/// </summary>
	internal sealed class PlatformHost(MainLoop loop, IMauiContext mauiContext) : IElementHandler
	{
		public object PlatformView => null;

		public IElement VirtualView { get; private set; }

		public IMauiContext MauiContext { get; private set; } = mauiContext;

		public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

		public void SetVirtualView(IElement view) => VirtualView = view;

		public void UpdateValue(string property)
		{
		}

		public void Invoke(string command, object args)
		{
			if (command == "Terminate")
				loop.Stop();
		}

		public void DisconnectHandler() => VirtualView = null;
	}

	internal sealed class MacDeviceInfo : IDeviceInfo
	{
		public string Model => "Mac";
		public string Manufacturer => "Apple";
		public string Name => Environment.MachineName;
		public string VersionString => Environment.OSVersion.Version.ToString();
		public Version Version => Environment.OSVersion.Version;
		public DevicePlatform Platform => DevicePlatform.MacCatalyst;
		public DeviceIdiom Idiom => DeviceIdiom.Desktop;
		public DeviceType DeviceType => DeviceType.Physical;
	}

	/// <summary>
	/// No screen here: a 1440 x 900 display at one pixel per unit.
	/// </summary>
	internal sealed class MacDeviceDisplay : IDeviceDisplay
	{
		public bool KeepScreenOn { get; set; }

		public DisplayInfo MainDisplayInfo => new(1440, 900, 1, DisplayOrientation.Landscape, DisplayRotation.Rotation0);

		public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
	}

	/// <summary>
	/// App data in the user's data folder under the program's name, the cache in the temporary
	/// folder, and the app package files beside the program (NSBundle.MainBundle).
	/// </summary>
	internal sealed class MacFileSystem : IFileSystem
	{
		private static string AppName => Assembly.GetEntryAssembly()?.GetName().Name ?? "App";

		internal static string AppDataFolder => Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppName)).FullName;

		public string CacheDirectory => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), AppName + "-cache")).FullName;

		public string AppDataDirectory => AppDataFolder;

		public Task<Stream> OpenAppPackageFileAsync(string filename) =>
			Task.FromResult<Stream>(File.OpenRead(Path.Combine(NSBundle.MainBundle.ResourcePath, filename)));

		public Task<bool> AppPackageFileExistsAsync(string filename) =>
			Task.FromResult(File.Exists(Path.Combine(NSBundle.MainBundle.ResourcePath, filename)));
	}

	/// <summary>
	/// Preferences kept in one JSON file, each shared name apart; values as invariant text.
	/// </summary>
	internal sealed class FilePreferences(string filePath) : IPreferences
	{
		private readonly object fileLock = new();

		private Dictionary<string, Dictionary<string, string>> Load() =>
			File.Exists(filePath)
				? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(filePath)) ?? new()
				: new();

		private void Update(Action<Dictionary<string, Dictionary<string, string>>> change)
		{
			lock (fileLock)
			{
				var all = Load();
				change(all);
				File.WriteAllText(filePath, JsonSerializer.Serialize(all));
			}
		}

		public bool ContainsKey(string key, string sharedName = null)
		{
			lock (fileLock)
				return Load().TryGetValue(sharedName ?? "", out var values) && values.ContainsKey(key);
		}

		public void Remove(string key, string sharedName = null) => Update(all => all.GetValueOrDefault(sharedName ?? "")?.Remove(key));

		public void Clear(string sharedName = null) => Update(all => all.Remove(sharedName ?? ""));

		public void Set<T>(string key, T value, string sharedName = null) => Update(all =>
		{
			if (!all.TryGetValue(sharedName ?? "", out var values))
				all[sharedName ?? ""] = values = new();
			if (value == null)
				values.Remove(key);
			else
				values[key] = value is DateTime dateTime ? dateTime.ToBinary().ToString(CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
		});

		public T Get<T>(string key, T defaultValue, string sharedName = null)
		{
			string text;
			lock (fileLock)
			{
				if (!Load().TryGetValue(sharedName ?? "", out var values) || !values.TryGetValue(key, out text))
					return defaultValue;
			}

			var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (type == typeof(DateTime))
				return (T)(object)DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture));
			return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}

	internal sealed class MacConnectivity : IConnectivity
	{
		public IEnumerable<ConnectionProfile> ConnectionProfiles =>
			NetworkInterface.GetIsNetworkAvailable() ? new[] { ConnectionProfile.Ethernet } : Array.Empty<ConnectionProfile>();

		public NetworkAccess NetworkAccess => NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None;

		public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
	}

	/// <summary>
	/// Names and versions as NSBundle.MainBundle gives them.
	/// </summary>
	internal sealed class MacAppInfo : IAppInfo
	{
		public string PackageName => Assembly.GetEntryAssembly()?.GetName().Name ?? "";
		public string Name => PackageName;
		public string VersionString => NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"]?.ToString() ?? "";
		public Version Version => Version.TryParse(VersionString, out var version) ? version : new Version(0, 0);
		public string BuildString => NSBundle.MainBundle.InfoDictionary["CFBundleVersion"]?.ToString() ?? "";
		public void ShowSettingsUI()
		{
		}
		public AppTheme RequestedTheme => AppTheme.Light;
		public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
		public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
	}

	/// <summary>
	/// No sound here: a Mac's French voices are listed, and speaking ends at once.
	/// </summary>
	internal sealed class SilentTextToSpeech : ITextToSpeech
	{
		public Task<IEnumerable<Locale>> GetLocalesAsync() => Task.FromResult(new[] { ("FR", "Thomas"), ("CA", "Amélie") }.Select(voice =>
			(Locale)Activator.CreateInstance(typeof(Locale), BindingFlags.Instance | BindingFlags.NonPublic, null,
				["fr", voice.Item1, voice.Item2, "com.apple.voice.compact.fr-" + voice.Item1 + "." + voice.Item2], null)!));

		public Task SpeakAsync(string text, SpeechOptions options = null, CancellationToken cancelToken = default) => Task.CompletedTask;
	}
}
