using UIKit;
using Foundation;
using Microsoft.Maui.Controls;
using TalreLia;
using TalreLia.Code;
using TalreLia.utils;
using Microsoft.Maui.Hosting;
using TalreLia.tools;

namespace TalreLia;

/// <summary>
/// Registers the Mac implementations of the platform services, so DependencyService lookups in
/// shared code get these classes.
/// </summary>
[Register("AppDelegate")]
public class AppDelegate : MauiUIApplicationDelegate
{
    protected override MauiApp CreateMauiApp()
    {
        var mauiApp = MauiProgram.CreateMauiApp();

        DependencyService.Register<MacOsDependant>();
        DependencyService.Register<MacOsFileTool>();
        DependencyService.Register<MacOsScreenTool>();
        DependencyService.Register<MacOsSecurityTool>();
        DependencyService.Register<MacOsTextTool>();

        return mauiApp;
    }

    public override bool FinishedLaunching(UIApplication application, NSDictionary launchOptions) {
        Sentry.SentrySdk.Init(configureOptions);

        bool isFinishedLaunching = base.FinishedLaunching(application, launchOptions);

        if (!isFinishedLaunching) {
            return false;
        }

        return true;
    }

    private static void configureOptions(Sentry.SentryOptions options) {
        #if DEBUG
            options.Dsn = "https://00000000000000000000000000000000@o0.ingest.us.sentry.io/0";
        #elif RELEASE
            options.AutoSessionTracking = true;
            options.IsGlobalModeEnabled = false;
            options.EnableWatchdogTerminationTracking = false;
            options.Dsn = "https://00000000000000000000000000000000@o0.ingest.us.sentry.io/0";
        #endif
    }

    /// <summary>
    /// Base handling runs only when no press carried a key. Any keyboard press is consumed here,
    /// even one that maps to nothing.
    /// </summary>
    public override void PressesBegan(NSSet<UIPress> presses, UIPressesEvent evt)
    {
        if (!HandleKeyPress(presses))
            base.PressesBegan(presses, evt);
    }

    private static bool HandleKeyPress(NSSet<UIPress> presses)
    {
        var pressHandled = false;
        foreach (UIPress press in presses)
        {
            if (press.Key == null)
                continue;

            // Set before any mapping is tried, so keys that are neither a shortcut nor a letter
            // still count as handled and never reach the base class.
            pressHandled = true;

            // These are exact comparisons. Control or Command count only when pressed alone:
            // Control+Shift sets neither flag. Shift counts only when it is the sole modifier.
            var controlModifierKey = press.Key.ModifierFlags is UIKeyModifierFlags.Control or UIKeyModifierFlags.Command;
            var shiftModifierKey = press.Key.ModifierFlags == UIKeyModifierFlags.Shift;

            var keyPressedType = GetKeyPressedType(press.Key.KeyCode, controlModifierKey);
            if (keyPressedType != null)
            {
                PlatformDependant.CurrentPage?.KeyPressed((KeyPressedType)keyPressedType, shiftModifierKey, controlModifierKey);
                continue;
            }

            // Keys with no special meaning are passed on only when the first typed character is an
            // ASCII letter, sent in upper case. Digits, punctuation and empty Characters are
            // ignored.
            if (press.Key.Characters.Length > 0 && char.IsAsciiLetter(press.Key.Characters[0]))
            {
                PlatformDependant.CurrentPage?.KeyPressed(char.ToUpper(press.Key.Characters[0]), shiftModifierKey);
            }
        }

        return pressHandled;
    }

    /// <summary>
    /// Returns null when the key has no special meaning, and the caller then tries it as a letter.
    /// HID usages name physical key positions, not typed characters, so both the A and the Q
    /// positions give CTRL_A. Without Control or Command, those letter keys return null and are
    /// sent as plain letters.
    /// </summary>
    private static KeyPressedType? GetKeyPressedType(UIKeyboardHidUsage keyCode, bool isCtrlKeyPressed)
    {
        switch (keyCode)
        {
            case UIKeyboardHidUsage.KeyboardA: return isCtrlKeyPressed ? KeyPressedType.CTRL_A : null;
            case UIKeyboardHidUsage.KeyboardQ: return isCtrlKeyPressed ? KeyPressedType.CTRL_A : null;
            case UIKeyboardHidUsage.KeyboardE: return isCtrlKeyPressed ? KeyPressedType.CTRL_E : null;
            case UIKeyboardHidUsage.KeyboardN: return isCtrlKeyPressed ? KeyPressedType.CTRL_N : null;
            case UIKeyboardHidUsage.KeyboardDeleteOrBackspace: return KeyPressedType.BACKSPACE;
            case UIKeyboardHidUsage.KeyboardSpacebar: return KeyPressedType.SPACE;
            case UIKeyboardHidUsage.KeyboardReturnOrEnter: return KeyPressedType.ENTER;
            case UIKeyboardHidUsage.KeypadEnter: return KeyPressedType.ENTER;
            case UIKeyboardHidUsage.KeyboardEscape: return KeyPressedType.ESCAPE;
            case UIKeyboardHidUsage.KeyboardF1: return KeyPressedType.F1;
            case UIKeyboardHidUsage.KeyboardF2: return KeyPressedType.F2;
            case UIKeyboardHidUsage.KeyboardF3: return KeyPressedType.F3;
            case UIKeyboardHidUsage.KeyboardF4: return KeyPressedType.F4;
            case UIKeyboardHidUsage.KeyboardF5: return KeyPressedType.F5;
            case UIKeyboardHidUsage.KeyboardF6: return KeyPressedType.F6;
            case UIKeyboardHidUsage.KeyboardF7: return KeyPressedType.F7;
            case UIKeyboardHidUsage.KeyboardF8: return KeyPressedType.F8;
            case UIKeyboardHidUsage.KeyboardF9: return KeyPressedType.F9;
            case UIKeyboardHidUsage.KeyboardF10: return KeyPressedType.F10;
            case UIKeyboardHidUsage.KeyboardF11: return KeyPressedType.F11;
            case UIKeyboardHidUsage.KeyboardF12: return KeyPressedType.F12;
            case UIKeyboardHidUsage.KeyboardLeftArrow: return KeyPressedType.LEFT_ARROW;
            case UIKeyboardHidUsage.KeyboardRightArrow: return KeyPressedType.RIGHT_ARROW;
            case UIKeyboardHidUsage.KeyboardUpArrow: return KeyPressedType.UP_ARROW;
            case UIKeyboardHidUsage.KeyboardDownArrow: return KeyPressedType.DOWN_ARROW;
            default: return null;
        }
    }
}
