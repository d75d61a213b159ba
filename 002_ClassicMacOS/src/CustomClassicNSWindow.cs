/*
 * The Mac app's main window, which turns keyboard input into game commands for the current page.
 * FlagsChanged records the modifier state. KeyUp then sends a released letter, accent-stripped and
 * uppercased, to the ClassicPage, or maps other keys and Ctrl/Command shortcuts to a
 * KeyPressedType for the BasePage. A repeat of the same letter within 60 ms is dropped and logged,
 * and closing the window becomes an app-closing request.
 */
using System;
using AppKit;
using Classic.pages;
using Classic.utils;
using CoreGraphics;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Foundation;

#nullable enable

namespace Classic.MacOS
{
    public class CustomClassicNSWindow : NSWindow
    {
        /// <summary>
        /// Minimum gap in milliseconds before the same letter is accepted again.
        /// </summary>
        const long SECURITY_ENTERED_LETTER_DELAY_MS = 60;

        private static BasePage BasePage => BasePage.PlatformDependant.CurrentPage;

        private static ClassicPage? ClassicPage => BasePage as ClassicPage;

        public CustomClassicNSWindow(CGRect rect, NSWindowStyle style, NSBackingStore bufferingType, bool deferCreation) 
            : base(rect, style, bufferingType, deferCreation)
        {
            // The handler returns false, so the window never closes itself.
            WindowShouldClose += DoesWindowShouldClose;
        }

        private long LastEnteredLetterTime { get; set; }

        private char LastEnteredLetter { get; set; }

        /// <summary>
        /// Acts on key release. Plain letters take the first path and return, and every other key,
        /// including letters held with Ctrl or Command, falls through to GetKeyPressedType.
        /// </summary>
        public override void KeyUp(NSEvent e)
        {
            base.KeyUp(e);
            string? characterIgnoringModifiers = e.CharactersIgnoringModifiers;

            // Only one-character letters without Ctrl or Command qualify, so '?' and Ctrl+A go to
            // the mapping below.
            if(!IsCtrlKeyPressed && !string.IsNullOrEmpty(characterIgnoringModifiers) && characterIgnoringModifiers.Length == 1 && char.IsLetter(characterIgnoringModifiers[0]))
            {
                string log = e.Characters + " / " + (IsShiftKeyPressed ? "shift+": "") + e.CharactersIgnoringModifiers;
                long milis = TimeUtils.CurrentTickTimeMillis();

                // Letters are normalized first, so 'é' and 'E' both become 'E' and count as the
                // same letter for the repeat check.
                char c = char.ToUpper(TextTool.RemoveAccentuation((characterIgnoringModifiers[0]).ToString())[0]);
                // Example: 'E' accepted at 1000 ms and 'e' at 1040 ms gives a gap of 40, which is
                // not above 60, so it is dropped. At 1070 ms the gap is 70 and it passes. A
                // different letter always passes, including the first one, since LastEnteredLetter
                // starts as '\0'.
                if(c != LastEnteredLetter || (milis - LastEnteredLetterTime) > SECURITY_ENTERED_LETTER_DELAY_MS)
                {
                    LastEnteredLetterTime = milis;
                    LastEnteredLetter = c;
                    (ClassicPage)?.KeyPressed(c, IsShiftKeyPressed, IsCtrlKeyPressed);
                }
                else
                    Logger.LogKeyboard(log + " prevented | " + LastEnteredLetterTime + "/" + milis);
                // Letters never reach the key-code mapping below.
                return;
            }

            KeyPressedType? keyPressedType = GetKeyPressedType(e);
            if(keyPressedType != null)
                BasePage?.KeyPressed(keyPressedType.Value, IsShiftKeyPressed, IsCtrlKeyPressed);
        }

        private static bool DoesWindowShouldClose(NSObject sender)
        {
            // prevent closing window, let application close instead
            BasePage.OnAppClosing();
            return false;
        }

        /// <summary>
        /// Returning true marks every key equivalent as handled, so AppKit goes no further with it.
        /// </summary>
        public override bool PerformKeyEquivalent(NSEvent theEvent)
        {
            // https://stackoverflow.com/questions/33195388/osx-system-bell-when-presenting-sheetwith-esc-returncancel
            // CTRL+M can also crash application
            return true;
        }

        /// <summary>
        /// Updated only by FlagsChanged, so it holds the modifiers from the latest modifier change.
        /// </summary>
        private NSEventModifierMask ModifierKey { get; set; }

        public override void FlagsChanged(NSEvent theEvent)
        {
            base.FlagsChanged(theEvent);
            ModifierKey = theEvent!.ModifierFlags;
        }

        private bool IsShiftKeyPressed => ModifierKey.HasFlag(NSEventModifierMask.ShiftKeyMask);

        /// <summary>
        /// Command counts as Ctrl, so Command+A and Ctrl+A map alike.
        /// </summary>
        private bool IsCtrlKeyPressed => ModifierKey.HasFlag(NSEventModifierMask.ControlKeyMask) || ModifierKey.HasFlag(NSEventModifierMask.CommandKeyMask);

        /// <summary>
        /// Key codes are checked first. Only when none match is the unmodified character looked at,
        /// and null means the key is ignored.
        /// </summary>
        private KeyPressedType? GetKeyPressedType(NSEvent e)
        {
            switch(e.KeyCode)
            {
                case 51:
                    return KeyPressedType.Back;
                case 49:
                    return KeyPressedType.GripingWordTieDown;
                case 36:
                    return KeyPressedType.Validation;
                case 53:
                    return KeyPressedType.Escape;
                case 48:
                    return KeyPressedType.SelectCell;
                case 122:
                    return KeyPressedType.ShowRoadMap;
                case 120:
                    return KeyPressedType.TransformsMode;
                case 99:
                    return KeyPressedType.SortAlpha;
                case 118:
                    return KeyPressedType.SortOther;
                case 97:
                    return KeyPressedType.GripingTileOnBoard;
                case 98:
                    return KeyPressedType.GripingTileOnBoardTieDown;
                case 100:
                    return KeyPressedType.GripingTileHand;
                case 101:
                    return KeyPressedType.GripingTileHandTieDown;
                case 102:
                    return KeyPressedType.GripingWord;
                case 123:
                    return KeyPressedType.ArrowLeft;
                case 124:
                    return KeyPressedType.ArrowRight;
                case 126:
                    return KeyPressedType.ArrowUp;
                case 125:
                    return KeyPressedType.ArrowDown;
            }
            string? characterIgnoringModifiers = e.CharactersIgnoringModifiers;
            // Only single characters are mapped: 'a', 'e', 'n' and 'q' need Ctrl or Command, while
            // '?' works alone.
            if(!string.IsNullOrEmpty(characterIgnoringModifiers) && characterIgnoringModifiers.Length == 1)
            {
                switch(characterIgnoringModifiers[0])
                {
                    case 'a':
                        return IsCtrlKeyPressed ? KeyPressedType.SelectAll : (KeyPressedType?) null;
                    case 'e':
                        return IsCtrlKeyPressed ? KeyPressedType.ShowExchangeDialog : (KeyPressedType?) null;
                    case 'n':
                        return IsCtrlKeyPressed ? KeyPressedType.StartNewTurn : (KeyPressedType?) null;
                    case 'q':
                        return IsCtrlKeyPressed ? KeyPressedType.Quit : (KeyPressedType?) null;
                    case '?':
                        return KeyPressedType.Help;
                }
            }
            return null;
        }
    }
}
