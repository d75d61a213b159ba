// Stands in for Apple's UIKit (the Mac host is not on these machines): only the members the code
// calls. UIApplication.Main plays the host's part (see MacHost.cs): no key press ever arrives
// here, so PressesBegan is never called by the stand-in.
using Foundation;
using Microsoft.Maui;

namespace UIKit
{
	public class UIApplication : NSObject
	{
		private UIApplication()
		{
		}

		public static UIApplication SharedApplication { get; private set; }

		/// <summary>
		/// Starts the app with an instance of delegateType and runs its loop until the app quits;
		/// principalClassName is not used (the stock application class).
		/// </summary>
		public static void Main(string[] args, string principalClassName, Type delegateType)
		{
			SharedApplication = new UIApplication();
			MacHost.Run(() => (MauiUIApplicationDelegate)Activator.CreateInstance(delegateType)!, SharedApplication);
		}
	}

	public class UIPressesEvent : NSObject
	{
	}

	public class UIPress : NSObject
	{
		public UIKey Key { get; init; }
	}

	public class UIKey : NSObject
	{
		public UIKeyboardHidUsage KeyCode { get; init; }

		public UIKeyModifierFlags ModifierFlags { get; init; }

		public string Characters { get; init; } = "";
	}

	[Flags]
	public enum UIKeyModifierFlags : long
	{
		AlphaShift = 1 << 16,
		Shift = 1 << 17,
		Control = 1 << 18,
		Alternate = 1 << 19,
		Command = 1 << 20,
		NumericPad = 1 << 21
	}

	/// <summary>
	/// USB HID keyboard usage codes.
	/// </summary>
	public enum UIKeyboardHidUsage : long
	{
		KeyboardA = 4,
		KeyboardE = 8,
		KeyboardN = 17,
		KeyboardQ = 20,
		KeyboardReturnOrEnter = 40,
		KeyboardEscape = 41,
		KeyboardDeleteOrBackspace = 42,
		KeyboardSpacebar = 44,
		KeyboardF1 = 58,
		KeyboardF2 = 59,
		KeyboardF3 = 60,
		KeyboardF4 = 61,
		KeyboardF5 = 62,
		KeyboardF6 = 63,
		KeyboardF7 = 64,
		KeyboardF8 = 65,
		KeyboardF9 = 66,
		KeyboardF10 = 67,
		KeyboardF11 = 68,
		KeyboardF12 = 69,
		KeyboardRightArrow = 79,
		KeyboardLeftArrow = 80,
		KeyboardDownArrow = 81,
		KeyboardUpArrow = 82,
		KeypadEnter = 88
	}
}
