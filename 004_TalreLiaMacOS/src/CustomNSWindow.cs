/*
 * Routes keyboard input from the main window into the Forms pages, and turns the close button into
 * a request to the current page. FlagsChanged stores the latest modifier flags, and KeyUp reads
 * them for shift and control state. A single letter typed without Command or Control passes a
 * repeat filter and goes only to a TrainingPage. Other keys are mapped by GetKeyPressedType to a
 * KeyPressedType for the current page. PerformKeyEquivalent claims every key equivalent as
 * handled.
 */
using System;
using AppKit;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Foundation;

namespace TalreLia.MacOS
{
	public class CustomNSWindow : NSWindow
	{
		/// <summary>
		/// Time in milliseconds within which a second release of the same letter is dropped as a
		/// duplicate.
		/// </summary>
		private const long SECURITY_ENTERED_LETTER_DELAY_MS = 60;

		private static BasePage BasePage => BasePage.PlatformDependant.CurrentPage;
		private static TrainingPage TrainingPage => BasePage as TrainingPage;

		public CustomNSWindow(CoreGraphics.CGRect rect, NSWindowStyle style, NSBackingStore bufferingType, bool deferCreation) :
			base(rect, style, bufferingType, deferCreation)
		{
			WindowShouldClose += DoesWindowShouldClose;
		}
		private long LastEnteredLetterTime { get; set; }
		private char LastEnteredLetter { get; set; }

		#pragma warning disable IDE0060 // Supprimer le paramètre inutilisé
		public override void KeyUp(NSEvent e)
		{
			// https://developer.apple.com/library/content/documentation/Cocoa/Conceptual/EventOverview/MonitoringEvents/MonitoringEvents.html#//apple_ref/doc/uid/10000060i-CH4-SW5
			// https://stackoverflow.com/questions/608188/flags-changed-for-cmd-sft-key-events
			// https://stackoverflow.com/questions/15071635/osx-1-8-detecting-key-stroke-for-key-code
			// https://github.com/xamarin/Xamarin.Forms/issues/1100

			base.KeyUp(e);

			string characters = e.CharactersIgnoringModifiers;
			
			// With Command or Control held, a letter counts as a shortcut and falls through to
			// GetKeyPressedType instead.
			bool isLetter = !IsCtrlKeyPressed && !string.IsNullOrEmpty(characters)
											 && characters.Length == 1 && char.IsLetter(characters[0]);
			if (isLetter) {
				string keysLog = e.Characters + " / " + (IsShiftKeyPressed ? "shift+" : "") +
								 e.CharactersIgnoringModifiers;
				long time = TimeUtils.CurrentTickTimeMillis();
				char currentLetter = char.ToUpper(characters[0].ToString().RemoveAccentuation()[0]);
				
				// A different letter always passes, and the same letter passes only after more
				// than 60 ms. Example: 'A' at 1000 ms is sent. 'A' at 1040 ms (40 ≤ 60) is dropped
				// and logged. 'A' at 1070 ms is sent, because the dropped key did not update the
				// time and 70 > 60.
				if (currentLetter != LastEnteredLetter || time - LastEnteredLetterTime > SECURITY_ENTERED_LETTER_DELAY_MS) {
					LastEnteredLetterTime = time;
					LastEnteredLetter = currentLetter;
					// Null when the current page is not a TrainingPage. The letter is then
					// ignored, but it is still recorded for the repeat filter.
					TrainingPage?.KeyPressed(currentLetter, IsShiftKeyPressed, IsCtrlKeyPressed);
				}
				else {
					keysLog += " prevented | " + LastEnteredLetterTime + "/" + time;
					Logger.LogKeyboard(keysLog);
				}
			}
			else {
				var input = GetKeyPressedType(e);
				if (input != null) {
					BasePage?.KeyPressed(input.Value, IsShiftKeyPressed, IsCtrlKeyPressed);
				}
			}
		}
		
		private static bool DoesWindowShouldClose(NSObject sender)
		{
			BasePage.OnAppClosing();
			// Returning false keeps the window open, leaving whether the app closes to the page.
			return false;
		}
		
		public override bool PerformKeyEquivalent(NSEvent theEvent) => true;

		private NSEventModifierMask ModifierKey { get; set; }
		
		public override void FlagsChanged(NSEvent theEvent)
		{
			base.FlagsChanged(theEvent);
			// Stored so that KeyUp, which runs later, reports the modifiers as of the last flags
			// change.
			ModifierKey = theEvent.ModifierFlags;
		}
		
		private bool IsShiftKeyPressed => (ModifierKey & NSEventModifierMask.ShiftKeyMask) != 0;
		/// <summary>
		/// Command and Control are treated alike, so either one triggers the shortcuts below.
		/// </summary>
		private bool IsCtrlKeyPressed => ((ModifierKey & NSEventModifierMask.CommandKeyMask) != 0 ||
										  (ModifierKey & NSEventModifierMask.ControlKeyMask) != 0);

		// https://stackoverflow.com/questions/3202629/where-can-i-find-a-list-of-mac-virtual-key-codes
		// https://stackoverflow.com/questions/32446978/swift-how-to-get-keycode-for-each-key
		// https://stackoverflow.com/questions/2503000/adding-support-for-cocoa-command-keys-to-one-app
		private KeyPressedType? GetKeyPressedType(NSEvent e)
		{
			switch (e.KeyCode) {
				case 51: return KeyPressedType.Back;
				case 49: return KeyPressedType.Space;
				case 36: return KeyPressedType.Enter;
				case 53: return KeyPressedType.Escape;
				case 48: return KeyPressedType.Tab;
				case 122: return KeyPressedType.InstructionDialog1;
				case 120: return KeyPressedType.InstructionDialog2;
				case 99: return KeyPressedType.InstructionDialog3;
				case 118: return KeyPressedType.InstructionDialog4;
				case 96: return KeyPressedType.JokerDialog5;
				case 97: return KeyPressedType.JokerDialog6;
				case 98: return KeyPressedType.JokerDialog7;
				case 100: return KeyPressedType.JokerDialog8;
				case 101: return KeyPressedType.JokerDialog9;
				case 123: return KeyPressedType.ArrowLeft;
				case 124: return KeyPressedType.ArrowRight;
				case 126: return KeyPressedType.ArrowUp;
				case 125: return KeyPressedType.ArrowDown;
				default:
					// Keys without a fixed code are matched by character. Here a, e, n and q are
					// commands only with Command or Control held, '?' needs no modifier, and any
					// other character yields null.
					string characters = e.CharactersIgnoringModifiers;
					if (!string.IsNullOrEmpty(characters) && characters.Length == 1) {
						char c = characters[0];
						switch (c) {
							case 'a': return IsCtrlKeyPressed ? KeyPressedType.ForceMatch : (KeyPressedType?) null;
							case 'e': return IsCtrlKeyPressed ? KeyPressedType.MatchesInQuicklyMode : (KeyPressedType?) null;
							case 'n': return IsCtrlKeyPressed ? KeyPressedType.NewMatch : (KeyPressedType?) null;
							case 'q': return IsCtrlKeyPressed ? KeyPressedType.Quit : (KeyPressedType?) null;
							case '?': return KeyPressedType.InstructionDialog;
						}
					}
					break;
			}
			return null;
		}
	}
}
