/*
 * Turns WPF key presses and window-closing requests into calls on the current page. Named keys and
 * Ctrl shortcuts become KeyPressedType values, which go to any page. Single letter keys are
 * forwarded only when the current page is a TrainingPage. Closing is always cancelled and handed
 * to the page.
 */
using System.ComponentModel;
using System.Windows.Input;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.WPF.utils
{
    public static class WpfListenerHelper
    {
        /// <summary>
        /// Read again on every access, so the handlers follow page changes without resubscribing.
        /// </summary>
        private static BasePage BasePage => BasePage.PlatformDependant.CurrentPage;

        /// <summary>
        /// Null whenever the current page is not a TrainingPage, and the letter path then does
        /// nothing.
        /// </summary>
        private static TrainingPage TrainingPage => BasePage as TrainingPage;

        public static void OnKeyDown(object sender, KeyEventArgs e)
        {
            KeyPressedType? keyType = GetKeyPressedType(e.Key);
            // Modifier state is read from the live keyboard rather than from the event arguments.
            bool shiftKeyDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            bool controlKeyDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            if (keyType is { } keyTypeNotNull)
            {
                BasePage?.KeyPressed(keyTypeNotNull, shiftKeyDown, controlKeyDown);
            }
            else if (e.Key.ToString().Length == 1)
            {
                // The enum name is uppercase, so Key.Q gives 'Q' whether or not Shift is held.
                // Shift is passed separately.
                char ch = GetCharFromKey(e.Key);
                if (char.IsLetter(ch))
                {
                    TrainingPage?.KeyPressed(ch, shiftKeyDown, controlKeyDown);
                }
            }
        }

        private static KeyPressedType? GetKeyPressedType(Key key)
        {
            switch (key)
            {
                case Key.Back:
                    return KeyPressedType.BackSpace;
                case Key.Space:
                    return KeyPressedType.Space;
                case Key.Return:
                    return KeyPressedType.Enter;
                case Key.Escape:
                    return KeyPressedType.Escape;
                case Key.Tab:
                    return KeyPressedType.Tabulation;

                case Key.F1:
                    return KeyPressedType.F1Key;
                case Key.F2:
                    return KeyPressedType.F2Key;
                case Key.F3:
                    return KeyPressedType.F3Key;
                case Key.F4:
                    return KeyPressedType.F4Key;
                case Key.F6:
                    return KeyPressedType.F6Key;
                case Key.F7:
                    return KeyPressedType.F7Key;
                case Key.F8:
                    return KeyPressedType.F8Key;
                case Key.F9:
                    return KeyPressedType.F9Key;

                // A, E and N count as shortcuts only with Ctrl. Without Ctrl they return null and
                // fall through to the letter path. For example, plain E reaches TrainingPage as
                // 'E'.
                case Key.A:
                    if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        return null;
                    }
                    return KeyPressedType.SelectAll;
                case Key.E:
                    if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        return null;
                    }
                    return KeyPressedType.EditNewTour;
                case Key.N:
                    if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        return null;
                    }
                    return KeyPressedType.MakeNewTour;

                case Key.Left:
                    return KeyPressedType.LeftArrow;
                case Key.Right:
                    return KeyPressedType.RightArrow;
                case Key.Up:
                    return KeyPressedType.UpArrow;
                case Key.Down:
                    return KeyPressedType.DownArrow;
                case Key.OemComma:
                    return KeyPressedType.Comma;
            }
            return null;
        }

        private static char GetCharFromKey(Key key)
        {
            return char.Parse(key.ToString());
        }

        /// <summary>
        /// The window is never closed by the event itself. Cancel is always set, and
        /// BasePage.OnAppClosing decides what happens next.
        /// </summary>
        public static void OnAppClosing(object sender, CancelEventArgs e)
        {
            BasePage.OnAppClosing();
            e.Cancel = true;
        }
    }
}
