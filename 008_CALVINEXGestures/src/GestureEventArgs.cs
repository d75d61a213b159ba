using Microsoft.Maui.Graphics;

namespace CALVINEX.Gestures;

/// <summary>
/// What pressed or released the control: a finger, or a mouse button.
/// </summary>
public enum TouchSource
{
    Touch,
    Left,
    Right
}

/// <summary>
/// A finger or button went down or up. Touches[i] (position relative to the control) was made by
/// Sources[i].
/// </summary>
public class DownUpEventArgs : EventArgs
{
    public DownUpEventArgs(Point[] touches, TouchSource[] sources)
    {
        Touches = touches;
        Sources = sources;
    }

    public Point[] Touches { get; }
    public TouchSource[] Sources { get; }
}

/// <summary>
/// A pan in progress or ended; Touches holds the current positions relative to the control.
/// </summary>
public class PanEventArgs : EventArgs
{
    public PanEventArgs(Point[] touches)
    {
        Touches = touches;
    }

    public Point[] Touches { get; }
}

public class TapEventArgs : EventArgs { }

public class LongPressEventArgs : EventArgs { }

public class SwipeEventArgs : EventArgs { }

public class PinchEventArgs : EventArgs { }

public class RotateEventArgs : EventArgs { }

public class MouseEventArgs : EventArgs { }

public class ScrollWheelEventArgs : EventArgs { }
