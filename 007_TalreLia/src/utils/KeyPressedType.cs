namespace TalreLia.utils
{
    /// <summary>
    /// Keyboard keys the pages react to, as translated by the platform layer.
    /// </summary>
    public enum KeyPressedType
    {
        UP_ARROW,
        DOWN_ARROW,
        LEFT_ARROW,
        RIGHT_ARROW,
        CTRL_A,
        CTRL_E,
        CTRL_N,
        BACKSPACE,
        SPACE,
        ENTER,
        ESCAPE,
        TAB,
        F1,
        F2,
        F3,
        F4,
        F5,
        F6,
        F7,
        F8,
        F9,
        F10,
        F11,
        F12
    }
}
