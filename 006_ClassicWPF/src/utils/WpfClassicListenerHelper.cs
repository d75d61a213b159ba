/*
 * Turns WPF key presses into calls on the current page and handles the window's closing event.
 * OnKeyDown first tries GetKeyPressedType for named keys and Ctrl shortcuts. If that returns
 * nothing, it forwards plain letter keys as characters, always with the current Shift and Ctrl
 * state.
 */
using TalreLia.pages;
using TalreLia.utils;
using System.ComponentModel;

namespace Classic.WPF.utils
{
    public static class WpfClassicListenerHelper
    {
        /// <summary>
        /// Read again on every access, so events always reach whatever page is current, and may
        /// find none.
        /// </summary>
        private static BasePage BasePage
        {
            get { return BasePage.PlatformDependant.CurrentPage; }
        }

        /// <summary>
        /// Ctrl+A maps to CtrlA. A alone gets no mapped type and is forwarded as the letter 'A'.
        /// Key.D1 has the two-character name "D1" and is dropped.
        /// </summary>
        public static void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var keyPressedName = GetKeyPressedType(e);
            var shiftDown = System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) ||
                            System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift);
            var ctrlDown = System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                           System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl);
            if (keyPressedName.HasValue)
            {
                // With no current page the key is dropped.
                BasePage?.KeyPressed(keyPressedName.Value, shiftDown, ctrlDown);
            }
            else
            {
                // The length check must come first: GetCharFromKey uses char.Parse, which throws
                // unless the key name is exactly one character.
                if (e.Key.ToString().Length == 1 && char.IsLetter(GetCharFromKey(e.Key)))
                {
                    BasePage?.KeyPressed(GetCharFromKey(e.Key), shiftDown, ctrlDown);
                }
            }
        }

        private static KeyPressedType? GetKeyPressedType(System.Windows.Input.KeyEventArgs e)
        {
            // Ctrl state is read here too, because A, E and N map to shortcuts only while Ctrl is
            // held.
            var ctrlDown = System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                           System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl);
            switch (e.Key)
            {
                case System.Windows.Input.Key.Back: return KeyPressedType.BackSpace;
                case System.Windows.Input.Key.Space: return KeyPressedType.Space;
                case System.Windows.Input.Key.Return: return KeyPressedType.Enter;
                case System.Windows.Input.Key.Escape: return KeyPressedType.Escape;
                case System.Windows.Input.Key.Tab: return KeyPressedType.Tab;
                case System.Windows.Input.Key.F1: return KeyPressedType.F1;
                case System.Windows.Input.Key.F2: return KeyPressedType.F2;
                case System.Windows.Input.Key.F3: return KeyPressedType.F3;
                case System.Windows.Input.Key.F4: return KeyPressedType.F4;
                case System.Windows.Input.Key.F6: return KeyPressedType.F6;
                case System.Windows.Input.Key.F7: return KeyPressedType.F7;
                case System.Windows.Input.Key.F8: return KeyPressedType.F8;
                case System.Windows.Input.Key.F9: return KeyPressedType.F9;
                // WPF reports F10, like Alt combinations, as Key.System with the real key in
                // SystemKey. Setting Handled stops the event from routing further.
                case System.Windows.Input.Key.System:
                    if (e.SystemKey == System.Windows.Input.Key.F10)
                    {
                        e.Handled = true;
                        return KeyPressedType.F10;
                    }

                    return null;
                // Without Ctrl these return null, so OnKeyDown forwards them as letters instead.
                case System.Windows.Input.Key.A: 
                    if (ctrlDown)
                        return KeyPressedType.CtrlA;
                    return null;
                case System.Windows.Input.Key.E: 
                    if (ctrlDown)
                        return KeyPressedType.CtrlE;
                    return null;
                case System.Windows.Input.Key.N: 
                    if (ctrlDown)
                        return KeyPressedType.CtrlN;
                    return null;
                case System.Windows.Input.Key.Left: return KeyPressedType.Left;
                case System.Windows.Input.Key.Right: return KeyPressedType.Right;
                case System.Windows.Input.Key.Up: return KeyPressedType.Up;
                case System.Windows.Input.Key.Down: return KeyPressedType.Down;
                case System.Windows.Input.Key.OemComma: return KeyPressedType.Comma;
                default: return null;
            }
        }

        private static char GetCharFromKey(System.Windows.Input.Key key)
        {
            return char.Parse(key.ToString());
        }

        /// <summary>
        /// Always cancels the WPF close, leaving the page's OnAppClosing to decide how the app
        /// ends.
        /// </summary>
        public static void OnAppClosing(object sender, CancelEventArgs e)
        {
            BasePage.OnAppClosing();
            e.Cancel = true;
        }
    }
}
