// ReSharper disable RedundantUsingDirective

using CommunityToolkit.Maui;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Extensions.Logging;
using Plugin.Maui.Audio;
using CALVINEX.Gestures;
using Microsoft.Maui.LifecycleEvents;
#if WINDOWS
using Microsoft.UI.Xaml;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml.Input;
#endif
using Encoding = System.Text.Encoding;
using CodePagesEncodingProvider = System.Text.CodePagesEncodingProvider;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls.Hosting;
using Microsoft.Maui.Controls.Compatibility.Hosting;

namespace TalreLia;

public static class MauiProgram
{
#if WINDOWS
  public static Microsoft.Maui.MauiWinUIWindow MainWindow { get; set; } = null!;
#endif

  public static MauiApp CreateMauiApp() => CreateMauiApp<App>();

  /// <summary>
  /// TApp: the program's Application (TalreLia's App, or Classic's).
  /// </summary>
  public static MauiApp CreateMauiApp<TApp>() where TApp : class, IApplication
  {
    var builder = MauiApp.CreateBuilder();

    builder
        .UseMauiApp<TApp>()
        .UseSkiaSharp()
        .ConfigureFonts(fonts =>
        {
          fonts.AddFont("Roboto-Bold.ttf", "RobotoBold");
          fonts.AddFont("Roboto-BoldItalic.ttf", "RobotoBoldItalic");
          fonts.AddFont("Roboto-Italic.ttf", "RobotoItalic");
          fonts.AddFont("Roboto-Regular.ttf", "RobotoRegular");
        });

#if WINDOWS
    builder.ConfigureLifecycleEvents(events =>
    {
      events.AddWindows(windows =>
      {
        windows.OnWindowCreated(window =>
        {
          MainWindow = window as Microsoft.Maui.MauiWinUIWindow;
        });
      });
    });
#endif

    builder.Services.AddSingleton(AudioManager.Current);

    builder.UseMauiCompatibility();

    builder.UseMauiCommunityToolkit();

    builder.ConfigureMRGestures();

#if WINDOWS
    // Handle Windows key events at the platform level for better performance
    builder.ConfigureLifecycleEvents(events =>
    {
      events.AddWindows(windowsLifecycleBuilder =>
      {
        windowsLifecycleBuilder.OnWindowCreated(window =>
        {
          try
          {
            // Assigned again here because this second OnWindowCreated handler also runs; both
            // handlers store the same window, so either one alone keeps MainWindow set.
            MainWindow = window as Microsoft.Maui.MauiWinUIWindow;
            
            // Subscribe to window-level key events (WinUI keyboard events)
            if (window.Content != null)
            {
              // Keys are routed only when the window content already exists at creation time; if
              // Content is null, no key handler is attached for this window.
              window.Content.KeyDown += Windows_KeyDown;
            }
          }
          catch (Exception ex)
          {
            Logger.Log("ConfigureLifecycleEvents::OnWindowCreated error: " + ex);
          }

          // Fix for window not closing on Windows (VirtualClosing event)
          // See https://github.com/dotnet/maui/issues/6060
          try 
          {
            // The chain goes from the WinUI window to its HWND, then to a WindowId, then to the
            // AppWindow, which is the object that raises the cancellable Closing event.
            var appWindow = WinRT.Interop.WindowNative.GetWindowHandle(window);
            var windowId = Microsoft.UI.Win32Interop.GetWindowIdFromWindow(appWindow);
            var nativeAppWindow = Microsoft.UI.Windowing.AppWindow.GetFromWindowId(windowId);
            nativeAppWindow.Closing += (s, e) =>
            {
              // Cancel system close to allow graceful shutdown
              e.Cancel = true;
              PlatformDependant.CurrentPage.OnAppClosing();
            };
          }
          catch (Exception ex)
          {
             // Kept in a separate try from the key hookup, so a failure here leaves keyboard
             // handling in place and is only logged.
             Logger.Log("ConfigureLifecycleEvents::OnWindowCreated error: " + ex);
          }
        });
      });
    });
#endif

    // Register encoding provider for iso-8859-1 (and other encodings)
    // https://learn.microsoft.com/en-us/dotnet/api/system.text.codepagesencodingprovider
    Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    RegisterGlobalExceptionHandlers();

    return builder.Build();
  }

  private static void RegisterGlobalExceptionHandlers()
  {
    try
    {
      // Removing before adding keeps a single subscription if this method runs more than once, so
      // each crash is logged only once.
      AppDomain.CurrentDomain.UnhandledException -= LogUnhandledException;
      AppDomain.CurrentDomain.UnhandledException += LogUnhandledException;

      TaskScheduler.UnobservedTaskException -= LogUnobservedTaskException;
      TaskScheduler.UnobservedTaskException += LogUnobservedTaskException;
    }
    catch (Exception ex)
    {
      Logger.LogCrash("RegisterGlobalExceptionHandlers", ex);
    }
  }

  private static void LogUnhandledException(object sender, UnhandledExceptionEventArgs e)
  {
    if (e.ExceptionObject is Exception ex)
    {
      Logger.LogCrash("AppDomain.UnhandledException", ex);
    }
    else
    {
      // ExceptionObject may be a non-Exception object, so it is logged through its string form
      // instead.
      Logger.LogCrash("AppDomain.UnhandledException", e.ExceptionObject.ToString());
    }
  }

  private static void LogUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
  {
    Logger.LogCrash("TaskScheduler.UnobservedTaskException", e.Exception);
  }

#if WINDOWS
  /// <summary>
  /// Handle Windows-specific key events for better performance
  /// These events fire on the Windows window, on the UI thread, with minimal latency
  /// </summary>
  private static void Windows_KeyDown(object sender, KeyRoutedEventArgs e)
  {
    // Check modifier keys state
    var isCtrlKeyPressed = IsKeyDown(Windows.System.VirtualKey.Control) || IsKeyDown(Windows.System.VirtualKey.LeftControl) || IsKeyDown(Windows.System.VirtualKey.RightControl);
    var isShiftKeyPressed = IsKeyDown(Windows.System.VirtualKey.Shift) || IsKeyDown(Windows.System.VirtualKey.LeftShift) || IsKeyDown(Windows.System.VirtualKey.RightShift);
    var isAltKeyPressed = IsKeyDown(Windows.System.VirtualKey.Menu) || IsKeyDown(Windows.System.VirtualKey.LeftMenu) || IsKeyDown(Windows.System.VirtualKey.RightMenu);
    
    // Handle special keys
    var key = GetKeyPressedType(e.Key, isShiftKeyPressed, isCtrlKeyPressed, isAltKeyPressed);
    // A mapped special key or Ctrl shortcut wins; the plain-letter branch below only runs when no
    // mapping applies.
    if (key != null)
    {
      PlatformDependant.CurrentPage?.KeyPressed(key.Value, isShiftKeyPressed, isCtrlKeyPressed);
      // Marking the event handled stops WinUI from routing it further, so focused controls don't
      // also act on the key.
      e.Handled = true;
    }
    else if (!isCtrlKeyPressed && !isAltKeyPressed)
    {
      // Handle alphabetic keys when no ctrl/alt is pressed
      if ((int)e.Key >= (int)Windows.System.VirtualKey.A && (int)e.Key <= (int)Windows.System.VirtualKey.Z)
      {
        // Virtual-key codes for A to Z are contiguous, so for example VirtualKey.C gives 'A' + 2 =
        // 'C'; the letter is always uppercase and Shift is passed separately.
        var letter = (char)('A' + ((int)e.Key - (int)Windows.System.VirtualKey.A));
        PlatformDependant.CurrentPage?.KeyPressed(letter, isShiftKeyPressed);
        e.Handled = true;
      }
    }
  }
  
  /// <summary>
  /// Check if a key is currently pressed
  /// </summary>
  private static bool IsKeyDown(Windows.System.VirtualKey key)
  {
    var state = InputKeyboardSource.GetKeyStateForCurrentThread(key);
    // HasFlag is needed because the state can combine Down with Locked, as with a toggled key.
    return state.HasFlag(Windows.UI.Core.CoreVirtualKeyStates.Down);
  }
  
  /// <summary>
  /// Map Windows VirtualKey to KeyPressedType enum
  /// </summary>
  private static KeyPressedType? GetKeyPressedType(Windows.System.VirtualKey key, bool isShiftKeyPressed, bool isCtrlKeyPressed, bool isAltKeyPressed)
  {
    return key switch
    {
      Windows.System.VirtualKey.Back => KeyPressedType.BACKSPACE,
      Windows.System.VirtualKey.Space => KeyPressedType.SPACE,
      Windows.System.VirtualKey.Enter => KeyPressedType.ENTER,
      Windows.System.VirtualKey.Escape => KeyPressedType.ESCAPE,
      Windows.System.VirtualKey.Tab => isAltKeyPressed ? null : KeyPressedType.TAB,
      Windows.System.VirtualKey.F1 => KeyPressedType.F1,
      Windows.System.VirtualKey.F2 => KeyPressedType.F2,
      Windows.System.VirtualKey.F3 => KeyPressedType.F3,
      Windows.System.VirtualKey.F4 => KeyPressedType.F4,
      Windows.System.VirtualKey.F5 => KeyPressedType.F5,
      Windows.System.VirtualKey.F6 => KeyPressedType.F6,
      Windows.System.VirtualKey.F7 => KeyPressedType.F7,
      Windows.System.VirtualKey.F8 => KeyPressedType.F8,
      Windows.System.VirtualKey.F9 => KeyPressedType.F9,
      Windows.System.VirtualKey.F10 => KeyPressedType.F10,
      Windows.System.VirtualKey.F11 => KeyPressedType.F11,
      Windows.System.VirtualKey.F12 => KeyPressedType.F12,
      Windows.System.VirtualKey.A => isCtrlKeyPressed ? KeyPressedType.CTRL_A : null,
      Windows.System.VirtualKey.E => isCtrlKeyPressed ? KeyPressedType.CTRL_E : null,
      Windows.System.VirtualKey.N => isCtrlKeyPressed ? KeyPressedType.CTRL_N : null,
      Windows.System.VirtualKey.Left => KeyPressedType.LEFT_ARROW,
      Windows.System.VirtualKey.Right => KeyPressedType.RIGHT_ARROW,
      Windows.System.VirtualKey.Up => KeyPressedType.UP_ARROW,
      Windows.System.VirtualKey.Down => KeyPressedType.DOWN_ARROW,
      _ => null
    };
  }
#endif
}
